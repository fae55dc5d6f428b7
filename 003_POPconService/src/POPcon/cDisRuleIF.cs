/*
 * A single rule condition: which message field to test, the search text, an optional inversion and
 * an optional size limit for body searches. Check lowercases the search text and does a
 * case-insensitive substring test on the chosen field of a QueuedEmail. Values come from a
 * registry key, a profile section or a copy, and go back only to the profile.
 */
using System;
using Microsoft.Win32;

namespace POPcon
{
    public class cDisRuleIF
    {
        public enum eIFtype
        {
            eTOcontains,
            eFROMcontains,
            eSUBJECTcontains,
            eAttachementnamed,
            eTEXTcontains,
            eHEADERcontains
        }
        /// <summary>
        /// Applied after the test. A body search skipped because of the size limit therefore gives
        /// true when inverted.
        /// </summary>
        public bool Invert;
        public eIFtype IFtype;
        public string IF_Parameter;
        public bool CheckTextIfSmaller;
        /// <summary>
        /// In kilobytes. For example, 100 means 102400 bytes, and a message of exactly that size is
        /// not searched because the test is strictly less.
        /// </summary>
        public int CheckTextIfSmallerThan;

        public cDisRuleIF()
        {
            CheckTextIfSmaller = false;
            CheckTextIfSmallerThan = 0;
            Invert = false;
            IFtype = eIFtype.eSUBJECTcontains;
            IF_Parameter = "";
        }

        public cDisRuleIF(RegistryKey regkey)
        {
            IFtype = (eIFtype)(RegUtils.RegGetInt(regkey, "IFtype", 0));
            // A missing value becomes "unknown", which then serves as the search text.
            IF_Parameter = RegUtils.RegGetString(regkey, "IF_Parameter", "unknown");
            Invert = RegUtils.RegGetBool(regkey, "Invert", false);
            CheckTextIfSmaller = RegUtils.RegGetBool(regkey, "CheckTextIfSmaller", false);
            CheckTextIfSmallerThan = RegUtils.RegGetInt(regkey, "CheckTextIfSmallerThan", 0);
        }

        public cDisRuleIF(cDisRuleIF copyfrom)
        {
            Invert = copyfrom.Invert;
            IFtype = copyfrom.IFtype;
            IF_Parameter = copyfrom.IF_Parameter;
            CheckTextIfSmaller = copyfrom.CheckTextIfSmaller;
            CheckTextIfSmallerThan = copyfrom.CheckTextIfSmallerThan;
        }

        /// <summary>
        /// Builds the localized description, with the NOT word put first when inverted.
        /// </summary>
        public override string ToString()
        {
            string output = "";
            if (Invert)
            {
                output += POPconService.Resources.Strings.strRuleNOT + " ";
            }
            switch (IFtype)
            {
                case eIFtype.eTOcontains: output += string.Format(POPconService.Resources.Strings.strRuleCondRecipient, IF_Parameter); break;
                case eIFtype.eFROMcontains: output += string.Format(POPconService.Resources.Strings.strRuleCondSender, IF_Parameter); break;
                case eIFtype.eSUBJECTcontains: output += string.Format(POPconService.Resources.Strings.strRuleCondSubject, IF_Parameter); break;
                case eIFtype.eAttachementnamed: output += string.Format(POPconService.Resources.Strings.strRuleCondAttachementname, IF_Parameter); break;
                case eIFtype.eTEXTcontains: output += string.Format(POPconService.Resources.Strings.strRuleCondText, IF_Parameter); break;
                case eIFtype.eHEADERcontains: output += string.Format(POPconService.Resources.Strings.strRuleCondHeader, IF_Parameter); break;
            }
            return (output);
        }

        public bool Check(QueuedEmail msg)
        {
            bool output = false;
            string tmp = IF_Parameter;
            tmp = tmp.ToLower();
            switch (IFtype)
            {
                // Tests original_recipients, so a redirect by an earlier rule does not change what
                // this condition sees.
                case eIFtype.eTOcontains: output = (msg.original_recipients.ToLower().IndexOf(tmp) > -1); break;
                case eIFtype.eFROMcontains: output = (msg.sender.ToLower().IndexOf(tmp) > -1); break;
                case eIFtype.eSUBJECTcontains: output = (msg.Subject.ToLower().IndexOf(tmp) > -1); break;
                // Attachment, text and header checks each reload the message file from disk.
                case eIFtype.eAttachementnamed: output = (msg.Get_Attachement_Names().ToLower().IndexOf(tmp) > -1); break;
                case eIFtype.eTEXTcontains:
                    if (!CheckTextIfSmaller || msg.GetSize() < CheckTextIfSmallerThan * 1024)
                    {
                        output = msg.Found_String_in_Text(tmp);
                    }
                    else { output = false; }
                    break;
                case eIFtype.eHEADERcontains: output = msg.Found_String_in_Header(tmp); break;
            }
            if (Invert) { return (!output); }
            return (output);
        }
        public bool Edit()
        {
            return (false);
        }

        public void ReadFromProfile(ccXML.ccXML_File profile, string section)
        {
            // Enum values are cast from stored integers, so their order must match what
            // WriteToProfile stores.
            IFtype = (eIFtype)(profile.GetValue(section, "IFtype", 0));
            IF_Parameter = profile.GetValue(section, "IF_Parameter", "unknown");
            Invert = profile.GetValue(section, "Invert", false);
            CheckTextIfSmaller = profile.GetValue(section, "CheckTextIfSmaller", false);
            CheckTextIfSmallerThan = profile.GetValue(section, "CheckTextIfSmallerThan", 0);
        }

        public void WriteToProfile(ccXML.ccXML_File profile, string section)
        {
            profile.SetValue(section, "IFtype", (int)IFtype);
            profile.SetValue(section, "IF_Parameter", IF_Parameter);
            profile.SetValue(section, "Invert", Invert);
            profile.SetValue(section, "CheckTextIfSmaller", CheckTextIfSmaller);
            profile.SetValue(section, "CheckTextIfSmallerThan", CheckTextIfSmallerThan);
        }
    }
}
