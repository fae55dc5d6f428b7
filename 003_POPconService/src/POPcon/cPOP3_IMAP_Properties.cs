using System;
using System.IO;

namespace POPcon
{
    /// <summary>
    /// One POP3 or IMAP account, polled every Schedule_secs seconds.
    /// </summary>
    public class cPOP3_IMAP_Properties
    {
        public string AccountID = "";
        public string Displayname = "";
        public bool Is_enabled = true;
        public string Server = "";
        public int Port = 110;
        public string Username = "";
        public string Password = "";
        public bool SSL = false;
        public bool STLS = false;
        public bool IMAP_not_POP = false;
        public int Timeout = 60;
        public bool DontMarkAsRead = false;
        /// <summary>0 password, 1 OAuth2 with AccessToken/RefreshToken of OAuth2Provider ("Google" or "Microsoft").</summary>
        public int AuthMethod = 0;
        public string OAuth2Provider = "";
        public string AccessToken = "";
        public string RefreshToken = "";
        public DateTime TokenExpiry = DateTime.MinValue;
        /// <summary>0 delete after download, 1 leave on the server, 2 delete after Leave_Mail_on_Host_days.</summary>
        public int Leave_Mail_on_Host = 0;
        public int Leave_Mail_on_Host_days = 14;
        public int maxnrinonepass = 100;
        public int Schedule_secs = 600;
        /// <summary>Start of the last run; a reload of the settings keeps the running value.</summary>
        public DateTime Last_download = DateTime.MinValue;
        public bool Limit_to_workhours = false;
        public int Workhour_start_hour = 8;
        public int Workhour_start_minutes = 0;
        public int Workhour_end_hour = 18;
        public int Workhour_end_minutes = 0;
        public string Forward_all_to = "";
        /// <summary>Comma separated domains whose recipients this account delivers.</summary>
        public string AcceptedDomains = "";
        public bool Distribute = false;
        public bool Reroute_unknown = false;
        public string Reroute_unknown_to = "";

        /// <summary>The display name with every character a folder name cannot hold replaced by '_'.</summary>
        public string get_folder_safe_account_name_for_archive()
        {
            string name = Displayname.Trim() == "" ? AccountID : Displayname.Trim();
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name.Replace('\\', '_').Replace(':', '_');
        }
    }
}
