/*
 * A distribution rule: a list of conditions joined by AND or OR, plus one action (redirect, copy
 * or drop) with a parameter. It is read from a registry key with numbered subkeys, or from a
 * profile section with "IF<n>" subsections, and written back to the profile. Apply tests the
 * conditions on a QueuedEmail, performs the action and reports whether later rules should be
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using POPconService.Resources;


namespace POPcon
{
    public class cDisRule
    {
        public string Name;
        public enum DisRuleIFCon { eOR, eAND };
        /// <summary>
        /// The parameterless constructor leaves this null, so it must be filled before Apply,
        /// copying or WriteToProfile.
        /// </summary>
        public cDisRuleIF[] DisRuleIFs;
        public DisRuleIFCon connected_by;
        public enum eTHEN { eRedirectTo, eCopyTo, eDrop };
        public eTHEN THEN;
        /// <summary>
        /// Address text used as the new recipients for redirect and copy. Drop ignores it.
        /// </summary>
        public string THEN_Parameter;
        public bool Stop_Rule_Processing_here;

        public cDisRule()
        {
            Name = "";
            connected_by = DisRuleIFCon.eAND;
            THEN = eTHEN.eRedirectTo;
            THEN_Parameter = "";
            Stop_Rule_Processing_here = false;
        }

        /// <summary>
        /// Condition c is stored in the subkey named c+1, so the count "nRuleIFs" and subkeys
        /// "1".."n" must agree. A missing stop flag counts as true here, while the parameterless
        /// constructor sets false.
        /// </summary>
        public cDisRule(RegistryKey regkey)
        {
            Name = RegUtils.UTF7ToUnicode(RegUtils.RegGetString(regkey, "Name", "noname"));
            connected_by = (DisRuleIFCon)(RegUtils.RegGetInt(regkey, "connected_by", 0));
            THEN = (eTHEN)(RegUtils.RegGetInt(regkey, "THEN", 0));
            THEN_Parameter = RegUtils.RegGetString(regkey, "THEN_Parameter", "");
            Stop_Rule_Processing_here = RegUtils.RegGetBool(regkey, "Stop_Rule_Processing_here", true);
            int nIFs = RegUtils.RegGetInt(regkey, "nRuleIFs", 0);
            DisRuleIFs = new cDisRuleIF[nIFs];
            for (int c = 0; c < nIFs; c++)
            {
                RegistryKey subkey = regkey.OpenSubKey((c + 1).ToString());
                cDisRuleIF DisRIF = new cDisRuleIF(subkey);
                DisRuleIFs[c] = DisRIF;
                subkey.Close();
            }
        }

        /// <summary>
        /// Deep copy: conditions are cloned, so editing the copy leaves the source rule unchanged.
        /// </summary>
        public cDisRule(cDisRule copyfrom)
        {
            Name = copyfrom.Name;
            DisRuleIFs = new cDisRuleIF[copyfrom.DisRuleIFs.Length];
            for (int i = 0; i < copyfrom.DisRuleIFs.Length; i++)
            {
                DisRuleIFs[i] = new cDisRuleIF(copyfrom.DisRuleIFs[i]);
            }
            connected_by = copyfrom.connected_by;
            THEN = copyfrom.THEN;
            THEN_Parameter = copyfrom.THEN_Parameter;
            Stop_Rule_Processing_here = copyfrom.Stop_Rule_Processing_here;
        }

        public override string ToString()
        {
            if ((Name != null) && (Name != ""))
            {
                return (Name);
            }
            return ("?");
        }

        public bool Edit()
        {
            return (false);
        }

        /// <summary>
        /// Condition sections are numbered from zero, e.g. "&lt;section&gt;IF0", unlike the
        /// one-based registry subkeys. Name is decoded from the UTF-7 form that WriteToProfile
        /// stores.
        /// </summary>
        public void ReadFromProfile(ccXML.ccXML_File profile, string section)
        {
            Name = RegUtils.UTF7ToUnicode(profile.GetValue(section, "Name", "noname"));
            connected_by = (DisRuleIFCon)(profile.GetValue(section, "connected_by", 0));
            THEN = (eTHEN)(profile.GetValue(section, "THEN", 0));
            THEN_Parameter = profile.GetValue(section, "THEN_Parameter", "");
            Stop_Rule_Processing_here = profile.GetValue(section, "Stop_Rule_Processing_here", true);
            int nIFs = profile.GetValue(section, "nRuleIFs", 0);
            DisRuleIFs = new cDisRuleIF[nIFs];
            for (int c = 0; c < nIFs; c++)
            {
                cDisRuleIF DisRIF = new cDisRuleIF();
                DisRIF.ReadFromProfile(profile, section + "IF" + c.ToString());
                DisRuleIFs[c] = DisRIF;
            }
        }

        public void WriteToProfile(ccXML.ccXML_File profile, string section)
        {
            profile.SetValue(section, "Name", RegUtils.UnicodeToUTF7(Name));
            profile.SetValue(section, "connected_by", (int)connected_by);
            profile.SetValue(section, "THEN", (int)THEN);
            profile.SetValue(section, "THEN_Parameter", THEN_Parameter);
            profile.SetValue(section, "Stop_Rule_Processing_here", Stop_Rule_Processing_here);
            profile.SetValue(section, "nRuleIFs", DisRuleIFs.Count());
            for (int c = 0; c < DisRuleIFs.Count(); c++)
            {
                DisRuleIFs[c].WriteToProfile(profile, section + "IF" + c.ToString());
            }
        }

        public bool Apply(QueuedEmail msg, out string whatdiditdo, List<QueuedEmail> Queue)
        {
            bool result;
            // AND starts from true and OR from false. With no conditions, an AND rule fires and an
            // OR rule never does.
            if (connected_by == DisRuleIFCon.eAND) { result = true; } else { result = false; }
            whatdiditdo = "";
            foreach (cDisRuleIF ifr in DisRuleIFs)
            {
                if (connected_by == DisRuleIFCon.eAND)
                {
                    // Every condition is checked, because &= and |= do not stop early.
                    // File-loading checks still run after the outcome is settled.
                    result &= ifr.Check(msg);
                }
                else
                {
                    result |= ifr.Check(msg);
                }
            }
            if (result)
            {
                switch (THEN)
                {
                    // Redirect replaces recipients. Copy duplicates the file and adds the copy to
                    // the caller's Queue. Drop marks the message done and deletes its files.
                    case eTHEN.eRedirectTo: msg.recipients = THEN_Parameter; whatdiditdo = string.Format(Strings.str93, Name, THEN_Parameter); break;
                    case eTHEN.eCopyTo: QueuedEmail qq = new QueuedEmail(msg); qq.recipients = THEN_Parameter; Queue.Add(qq); whatdiditdo = string.Format(Strings.str94, Name, THEN_Parameter); break;
                    case eTHEN.eDrop: msg.done = true; msg.Delete_File(); whatdiditdo = string.Format(Strings.str95, Name); break;
                }
                // The stop flag is returned only when the rule fired. A rule that did not fire
                // always lets processing go on.
                return (Stop_Rule_Processing_here);
            }
            return false;
        }
    }
}
