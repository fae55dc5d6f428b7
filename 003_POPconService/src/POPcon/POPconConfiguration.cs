using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using POPconService;

namespace POPcon
{
    /// <summary>
    /// All settings of the service. They are stored in popcon.config beside the executable as
    /// ccXML profile sections: one section for the settings themselves, one per account
    /// ("Account0", ...), per domain pair, per own list and per rule ("Rule0", written by
    /// cDisRule). Each public field is stored under its own name, so nothing is lost between
    /// LoadSettings and SaveSettings.
    /// </summary>
    public class POPconConfiguration : Seldenix.Settings_with_Licensing
    {
        /// <summary>Internal_source_IP value meaning "let the system choose the local address".</summary>
        public const string SIP_DEFAULT = "(default)";

        public string Postmaster = "postmaster@localhost";
        public string NotificationSender = "postmaster@localhost";
        public string SMTP_Server = "localhost";
        public int SMTP_Port = 25;
        public string SMTP_HELO_Hostname = "";
        public bool SMTP_AllowStartTLS = true;
        /// <summary>Minutes between two passes of the retry folder.</summary>
        public int SMTP_retry_time = 15;
        public string Internal_source_IP = SIP_DEFAULT;
        public int Max_Threads = 4;
        public cPOP3_IMAP_Properties[] POP3_IMAP_Hosts = new cPOP3_IMAP_Properties[0];
        /// <summary>Headers that may name recipients; Enabled_Headers[i] switches Header_Names[i] on.</summary>
        public string[] Header_Names = { "To", "Cc", "Delivered-To", "X-Original-To", "Envelope-To", "X-Envelope-To", "Resent-To", "Received" };
        public bool[] Enabled_Headers = { true, true, false, false, false, false, false, false };
        public bool inform_postmaster_badmail = true;
        public bool inform_postmaster_toolarge = true;
        public bool Allow_Internals_log = false;
        public bool Enable_Antispam = false;
        /// <summary>0 tag the subject and redirect to Spam_Operator, 1 only tag, 2 drop.</summary>
        public int Antispam_Mode = 1;
        public string Spam_Operator = "";
        public string SpamSubjectTag = "[SPAM]";
        public string[] Spamservers = { "zen.spamhaus.org", "bl.spamcop.net" };
        public cWhiteBlackList OwnWhitelist = new cWhiteBlackList();
        public cWhiteBlackList OwnBlacklist = new cWhiteBlackList();
        public int Enable_Antivirus = 0;
        /// <summary>0 badmail and notice, 1 redirect to Virus_Operator, 2 deliver, 3 delete.</summary>
        public int AV_Deliver_or_Divert = 0;
        public string Virus_Operator = "";
        public cDisRule[] Rules = new cDisRule[0];
        /// <summary>0 off, 1 one folder, 2 by month, 3 by day, 4 by account.</summary>
        public int ArchiveMode = 0;
        public string ArchiveFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\archive";
        public bool ArchiveDontArchiveSpam = true;
        public bool Enable_Filter_Recipient_Start = false;
        public string Filter_Recipient_Start = "";
        public bool Enable_Drop_Recipients = false;
        public string[] Drop_Recipients = new string[0];
        public bool Enable_DomainReplacement = false;
        public cExchanged_Domains[] Exchanged_Domains = new cExchanged_Domains[0];
        /// <summary>LDAP path of the directory that knows the mailboxes; empty for the machine's own domain.</summary>
        public string AD_LDAP_Path = "";
        public bool NotifyOnLicenseExpired = false;
        public string LicenseNotificationEmail = "";
        // Settings the admin window shows that the service keeps without acting on them.
        public int SMTP_Timeout = 90;
        public bool SMTP_UseCertificate = false;
        public bool inform_postmaster_spam = false;
        public bool inform_postmaster_unknown = false;
        public string External_IP = SIP_DEFAULT;
        public bool Remove_ReadReceiptRequests = false;
        public bool Remove_Sensitivity = false;
        public bool Enable_Eventlog = false;
        public string Alert_Email = "";
        public bool Alert_POP3_offline = false;
        public int Alert_POP3_offline_minutes = 60;
        public bool Alert_POP3_error = false;
        public int Alert_POP3_error_count = 3;
        public bool Alert_Exchange_offline = false;
        public int Alert_Exchange_offline_minutes = 60;
        public bool Alert_Exchange_error = false;
        public int Alert_Exchange_error_count = 3;
        public bool Alert_Service_offline = false;
        public bool Alert_Postmaster_too = false;
        /// <summary>See POPconLogWriter: 1 one log a day, else one file of Max_Logfile_Length lines.</summary>
        public int Logfileoption = 0;
        public int Max_Logfile_Length = 10000;
        public int Max_Logfile_Age = 30;

        static string Filename
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\popcon.config"; }
        }

        /// <summary>
        /// Reads popcon.config; what it lacks keeps its default. bClearLogin asks for the login data
        /// in clear text, which is how this file holds it. A reload keeps the running accounts'
        /// Last_download.
        /// </summary>
        public void LoadSettings(bool bClearLogin)
        {
            ccXML.ccXML_File profile = new ccXML.ccXML_File(Filename);
            cPOP3_IMAP_Properties[] running = POP3_IMAP_Hosts;
            Read_Fields(profile, "Settings", this);

            POP3_IMAP_Hosts = new cPOP3_IMAP_Properties[profile.GetValue("Settings", "nAccounts", 0)];
            for (int i = 0; i < POP3_IMAP_Hosts.Length; i++)
            {
                POP3_IMAP_Hosts[i] = Read_Fields(profile, "Account" + i, new cPOP3_IMAP_Properties());
                foreach (cPOP3_IMAP_Properties old in running)
                {
                    if (old.AccountID == POP3_IMAP_Hosts[i].AccountID) POP3_IMAP_Hosts[i].Last_download = old.Last_download;
                }
            }
            Exchanged_Domains = new cExchanged_Domains[profile.GetValue("Settings", "nExchanged_Domains", 0)];
            for (int i = 0; i < Exchanged_Domains.Length; i++)
            {
                Exchanged_Domains[i] = Read_Fields(profile, "Exchanged_Domains" + i, new cExchanged_Domains());
            }
            OwnWhitelist = Read_Fields(profile, "OwnWhitelist", new cWhiteBlackList());
            OwnBlacklist = Read_Fields(profile, "OwnBlacklist", new cWhiteBlackList());
            Rules = new cDisRule[profile.GetValue("Settings", "nRules", 0)];
            for (int i = 0; i < Rules.Length; i++)
            {
                Rules[i] = new cDisRule();
                Rules[i].ReadFromProfile(profile, "Rule" + i);
            }
        }

        public override void SaveSettings()
        {
            ccXML.ccXML_File profile = new ccXML.ccXML_File();
            Write_Fields(profile, "Settings", this);
            profile.SetValue("Settings", "nAccounts", POP3_IMAP_Hosts.Length);
            for (int i = 0; i < POP3_IMAP_Hosts.Length; i++)
            {
                Write_Fields(profile, "Account" + i, POP3_IMAP_Hosts[i]);
            }
            profile.SetValue("Settings", "nExchanged_Domains", Exchanged_Domains.Length);
            for (int i = 0; i < Exchanged_Domains.Length; i++)
            {
                Write_Fields(profile, "Exchanged_Domains" + i, Exchanged_Domains[i]);
            }
            Write_Fields(profile, "OwnWhitelist", OwnWhitelist);
            Write_Fields(profile, "OwnBlacklist", OwnBlacklist);
            profile.SetValue("Settings", "nRules", Rules.Length);
            for (int i = 0; i < Rules.Length; i++)
            {
                Rules[i].WriteToProfile(profile, "Rule" + i);
            }
            profile.Write_to_file(Filename);
        }

        /// <summary>
        /// Takes over the settings of the former version from HKLM\SOFTWARE\POPcon (values named
        /// like the fields, accounts under "Accounts\1".."n", rules under "Rules\1".."n", with the
        /// counts nAccounts and nRules), then writes popcon.config.
        /// </summary>
        public void Import_Settings_from_Registry()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\POPcon"))
            {
                if (key != null)
                {
                    Read_Fields(key, this);
                    POP3_IMAP_Hosts = new cPOP3_IMAP_Properties[RegUtils.RegGetInt(key, "nAccounts", 0)];
                    for (int i = 0; i < POP3_IMAP_Hosts.Length; i++)
                    {
                        using (RegistryKey sub = key.OpenSubKey("Accounts\\" + (i + 1)))
                        {
                            POP3_IMAP_Hosts[i] = Read_Fields(sub, new cPOP3_IMAP_Properties());
                        }
                        if (POP3_IMAP_Hosts[i].AccountID == "")
                        {
                            POP3_IMAP_Hosts[i].AccountID = Guid.NewGuid().ToString("N");
                        }
                    }
                    Rules = new cDisRule[RegUtils.RegGetInt(key, "nRules", 0)];
                    for (int i = 0; i < Rules.Length; i++)
                    {
                        using (RegistryKey sub = key.OpenSubKey("Rules\\" + (i + 1)))
                        {
                            Rules[i] = new cDisRule(sub);
                        }
                    }
                }
            }
            SaveSettings();
        }

        public void Set_Logwriter_Config(POPconLogWriter log)
        {
            log.Logfileoption = Logfileoption;
            log.Max_Logfile_Length = Max_Logfile_Length;
            log.Max_Logfile_Age = Max_Logfile_Age;
        }

        /// <summary>
        /// Writes each public field of a simple type, string array or bool array as an entry of
        /// the section; arrays as a count plus one entry per element.
        /// </summary>
        static void Write_Fields(ccXML.ccXML_File profile, string section, object o)
        {
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = f.GetValue(o);
                if (value is string s) profile.SetValue(section, f.Name, s);
                else if (value is int n) profile.SetValue(section, f.Name, n);
                else if (value is bool b) profile.SetValue(section, f.Name, b);
                else if (value is DateTime d) profile.SetValue(section, f.Name, d);
                else if (value is string[] sa)
                {
                    profile.SetValue(section, f.Name + "_Count", sa.Length);
                    for (int i = 0; i < sa.Length; i++) profile.SetValue(section, f.Name + i, sa[i]);
                }
                else if (value is bool[] ba)
                {
                    profile.SetValue(section, f.Name + "_Count", ba.Length);
                    for (int i = 0; i < ba.Length; i++) profile.SetValue(section, f.Name + i, ba[i]);
                }
            }
        }

        /// <summary>The counterpart of Write_Fields; an entry that is missing keeps the field's default.</summary>
        static T Read_Fields<T>(ccXML.ccXML_File profile, string section, T o)
        {
            object defaults = Activator.CreateInstance(o.GetType());
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = f.GetValue(defaults);
                if (value is string s) value = profile.GetValue(section, f.Name, s);
                else if (value is int n) value = profile.GetValue(section, f.Name, n);
                else if (value is bool b) value = profile.GetValue(section, f.Name, b);
                else if (value is DateTime d) value = profile.GetValue(section, f.Name, d);
                else if (value is string[] sa)
                {
                    string[] read = new string[profile.GetValue(section, f.Name + "_Count", sa.Length)];
                    for (int i = 0; i < read.Length; i++) read[i] = profile.GetValue(section, f.Name + i, i < sa.Length ? sa[i] : "");
                    value = read;
                }
                else if (value is bool[] ba)
                {
                    bool[] read = new bool[profile.GetValue(section, f.Name + "_Count", ba.Length)];
                    for (int i = 0; i < read.Length; i++) read[i] = profile.GetValue(section, f.Name + i, i < ba.Length && ba[i]);
                    value = read;
                }
                else continue;
                f.SetValue(o, value);
            }
            return o;
        }

        /// <summary>Reads the fields of a simple type from registry values of the same name.</summary>
        static T Read_Fields<T>(RegistryKey key, T o)
        {
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = f.GetValue(o);
                if (value is string s) f.SetValue(o, RegUtils.RegGetString(key, f.Name, s));
                else if (value is int n) f.SetValue(o, RegUtils.RegGetInt(key, f.Name, n));
                else if (value is bool b) f.SetValue(o, RegUtils.RegGetBool(key, f.Name, b));
            }
            return o;
        }
    }
}
