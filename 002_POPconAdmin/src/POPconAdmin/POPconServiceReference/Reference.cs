// The data the service's IWCFServiceP exchanges, as the admin program sees it: each type carries
// the data contract name and namespace of the service's type (plain classes with public fields,
// serialized by inference), so a configuration travels both ways without loss.
namespace POPconAdmin.POPconServiceReference
{
    [System.Runtime.Serialization.DataContract(Name = "Settings_with_Licensing", Namespace = "http://schemas.datacontract.org/2004/07/Seldenix")]
    public partial class Settings_with_Licensing
    {
        [System.Runtime.Serialization.DataMember] public string License_Key;
        [System.Runtime.Serialization.DataMember] public int License_State;
        [System.Runtime.Serialization.DataMember] public System.DateTime License_AV_end_date;
    }

    [System.Runtime.Serialization.DataContract(Name = "POPconConfiguration", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class POPconConfiguration : Settings_with_Licensing
    {
        [System.Runtime.Serialization.DataMember] public string Postmaster;
        [System.Runtime.Serialization.DataMember] public string NotificationSender;
        [System.Runtime.Serialization.DataMember] public string SMTP_Server;
        [System.Runtime.Serialization.DataMember] public int SMTP_Port;
        [System.Runtime.Serialization.DataMember] public string SMTP_HELO_Hostname;
        [System.Runtime.Serialization.DataMember] public bool SMTP_AllowStartTLS;
        [System.Runtime.Serialization.DataMember] public int SMTP_retry_time;
        [System.Runtime.Serialization.DataMember] public string Internal_source_IP;
        [System.Runtime.Serialization.DataMember] public int Max_Threads;
        [System.Runtime.Serialization.DataMember] public cPOP3_IMAP_Properties[] POP3_IMAP_Hosts;
        [System.Runtime.Serialization.DataMember] public string[] Header_Names;
        [System.Runtime.Serialization.DataMember] public bool[] Enabled_Headers;
        [System.Runtime.Serialization.DataMember] public bool inform_postmaster_badmail;
        [System.Runtime.Serialization.DataMember] public bool inform_postmaster_toolarge;
        [System.Runtime.Serialization.DataMember] public bool Allow_Internals_log;
        [System.Runtime.Serialization.DataMember] public bool Enable_Antispam;
        [System.Runtime.Serialization.DataMember] public int Antispam_Mode;
        [System.Runtime.Serialization.DataMember] public string Spam_Operator;
        [System.Runtime.Serialization.DataMember] public string SpamSubjectTag;
        [System.Runtime.Serialization.DataMember] public string[] Spamservers;
        [System.Runtime.Serialization.DataMember] public cWhiteBlackList OwnWhitelist;
        [System.Runtime.Serialization.DataMember] public cWhiteBlackList OwnBlacklist;
        [System.Runtime.Serialization.DataMember] public int Enable_Antivirus;
        [System.Runtime.Serialization.DataMember] public int AV_Deliver_or_Divert;
        [System.Runtime.Serialization.DataMember] public string Virus_Operator;
        [System.Runtime.Serialization.DataMember] public cDisRule[] Rules;
        [System.Runtime.Serialization.DataMember] public int ArchiveMode;
        [System.Runtime.Serialization.DataMember] public string ArchiveFolder;
        [System.Runtime.Serialization.DataMember] public bool ArchiveDontArchiveSpam;
        [System.Runtime.Serialization.DataMember] public bool Enable_Filter_Recipient_Start;
        [System.Runtime.Serialization.DataMember] public string Filter_Recipient_Start;
        [System.Runtime.Serialization.DataMember] public bool Enable_Drop_Recipients;
        [System.Runtime.Serialization.DataMember] public string[] Drop_Recipients;
        [System.Runtime.Serialization.DataMember] public bool Enable_DomainReplacement;
        [System.Runtime.Serialization.DataMember] public cExchanged_Domains[] Exchanged_Domains;
        [System.Runtime.Serialization.DataMember] public string AD_LDAP_Path;
        [System.Runtime.Serialization.DataMember] public bool NotifyOnLicenseExpired;
        [System.Runtime.Serialization.DataMember] public string LicenseNotificationEmail;
        [System.Runtime.Serialization.DataMember] public int SMTP_Timeout;
        [System.Runtime.Serialization.DataMember] public bool SMTP_UseCertificate;
        [System.Runtime.Serialization.DataMember] public bool inform_postmaster_spam;
        [System.Runtime.Serialization.DataMember] public bool inform_postmaster_unknown;
        [System.Runtime.Serialization.DataMember] public string External_IP;
        [System.Runtime.Serialization.DataMember] public bool Remove_ReadReceiptRequests;
        [System.Runtime.Serialization.DataMember] public bool Remove_Sensitivity;
        [System.Runtime.Serialization.DataMember] public bool Enable_Eventlog;
        [System.Runtime.Serialization.DataMember] public string Alert_Email;
        [System.Runtime.Serialization.DataMember] public bool Alert_POP3_offline;
        [System.Runtime.Serialization.DataMember] public int Alert_POP3_offline_minutes;
        [System.Runtime.Serialization.DataMember] public bool Alert_POP3_error;
        [System.Runtime.Serialization.DataMember] public int Alert_POP3_error_count;
        [System.Runtime.Serialization.DataMember] public bool Alert_Exchange_offline;
        [System.Runtime.Serialization.DataMember] public int Alert_Exchange_offline_minutes;
        [System.Runtime.Serialization.DataMember] public bool Alert_Exchange_error;
        [System.Runtime.Serialization.DataMember] public int Alert_Exchange_error_count;
        [System.Runtime.Serialization.DataMember] public bool Alert_Service_offline;
        [System.Runtime.Serialization.DataMember] public bool Alert_Postmaster_too;
        [System.Runtime.Serialization.DataMember] public int Logfileoption;
        [System.Runtime.Serialization.DataMember] public int Max_Logfile_Length;
        [System.Runtime.Serialization.DataMember] public int Max_Logfile_Age;
    }

    [System.Runtime.Serialization.DataContract(Name = "cPOP3_IMAP_Properties", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cPOP3_IMAP_Properties
    {
        [System.Runtime.Serialization.DataMember] public string AccountID;
        [System.Runtime.Serialization.DataMember] public string Displayname;
        [System.Runtime.Serialization.DataMember] public bool Is_enabled;
        [System.Runtime.Serialization.DataMember] public string Server;
        [System.Runtime.Serialization.DataMember] public int Port;
        [System.Runtime.Serialization.DataMember] public string Username;
        [System.Runtime.Serialization.DataMember] public string Password;
        [System.Runtime.Serialization.DataMember] public bool SSL;
        [System.Runtime.Serialization.DataMember] public bool STLS;
        [System.Runtime.Serialization.DataMember] public bool IMAP_not_POP;
        [System.Runtime.Serialization.DataMember] public int Timeout;
        [System.Runtime.Serialization.DataMember] public bool DontMarkAsRead;
        [System.Runtime.Serialization.DataMember] public int AuthMethod;
        [System.Runtime.Serialization.DataMember] public string OAuth2Provider;
        [System.Runtime.Serialization.DataMember] public string AccessToken;
        [System.Runtime.Serialization.DataMember] public string RefreshToken;
        [System.Runtime.Serialization.DataMember] public System.DateTime TokenExpiry;
        [System.Runtime.Serialization.DataMember] public int Leave_Mail_on_Host;
        [System.Runtime.Serialization.DataMember] public int Leave_Mail_on_Host_days;
        [System.Runtime.Serialization.DataMember] public int maxnrinonepass;
        [System.Runtime.Serialization.DataMember] public int Schedule_secs;
        [System.Runtime.Serialization.DataMember] public System.DateTime Last_download;
        [System.Runtime.Serialization.DataMember] public bool Limit_to_workhours;
        [System.Runtime.Serialization.DataMember] public int Workhour_start_hour;
        [System.Runtime.Serialization.DataMember] public int Workhour_start_minutes;
        [System.Runtime.Serialization.DataMember] public int Workhour_end_hour;
        [System.Runtime.Serialization.DataMember] public int Workhour_end_minutes;
        [System.Runtime.Serialization.DataMember] public string Forward_all_to;
        [System.Runtime.Serialization.DataMember] public string AcceptedDomains;
        [System.Runtime.Serialization.DataMember] public bool Distribute;
        [System.Runtime.Serialization.DataMember] public bool Reroute_unknown;
        [System.Runtime.Serialization.DataMember] public string Reroute_unknown_to;
    }

    [System.Runtime.Serialization.DataContract(Name = "cExchanged_Domains", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cExchanged_Domains
    {
        [System.Runtime.Serialization.DataMember] public string OldDomain;
        [System.Runtime.Serialization.DataMember] public string NewDomain;
    }

    [System.Runtime.Serialization.DataContract(Name = "cWhiteBlackList", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cWhiteBlackList
    {
        [System.Runtime.Serialization.DataMember] public string[] Senders;
        [System.Runtime.Serialization.DataMember] public string[] Recipients;
        [System.Runtime.Serialization.DataMember] public string[] Subjects;
        [System.Runtime.Serialization.DataMember] public string[] Attachements;
        [System.Runtime.Serialization.DataMember] public string[] Headers;
        [System.Runtime.Serialization.DataMember] public string[] Mailtexts;
    }

    [System.Runtime.Serialization.DataContract(Name = "cDisRule", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cDisRule
    {
        [System.Runtime.Serialization.DataMember] public string Name;
        [System.Runtime.Serialization.DataMember] public cDisRuleIF[] DisRuleIFs;
        [System.Runtime.Serialization.DataMember] public cDisRuleDisRuleIFCon connected_by;
        [System.Runtime.Serialization.DataMember] public cDisRuleeTHEN THEN;
        [System.Runtime.Serialization.DataMember] public string THEN_Parameter;
        [System.Runtime.Serialization.DataMember] public bool Stop_Rule_Processing_here;
    }

    [System.Runtime.Serialization.DataContract(Name = "cDisRule.DisRuleIFCon", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public enum cDisRuleDisRuleIFCon
    {
        [System.Runtime.Serialization.EnumMember] eOR,
        [System.Runtime.Serialization.EnumMember] eAND
    }

    [System.Runtime.Serialization.DataContract(Name = "cDisRule.eTHEN", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public enum cDisRuleeTHEN
    {
        [System.Runtime.Serialization.EnumMember] eRedirectTo,
        [System.Runtime.Serialization.EnumMember] eCopyTo,
        [System.Runtime.Serialization.EnumMember] eDrop
    }

    [System.Runtime.Serialization.DataContract(Name = "cDisRuleIF", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cDisRuleIF
    {
        [System.Runtime.Serialization.DataMember] public bool Invert;
        [System.Runtime.Serialization.DataMember] public cDisRuleIFeIFtype IFtype;
        [System.Runtime.Serialization.DataMember] public string IF_Parameter;
        [System.Runtime.Serialization.DataMember] public bool CheckTextIfSmaller;
        [System.Runtime.Serialization.DataMember] public int CheckTextIfSmallerThan;
    }

    [System.Runtime.Serialization.DataContract(Name = "cDisRuleIF.eIFtype", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public enum cDisRuleIFeIFtype
    {
        [System.Runtime.Serialization.EnumMember] eTOcontains,
        [System.Runtime.Serialization.EnumMember] eFROMcontains,
        [System.Runtime.Serialization.EnumMember] eSUBJECTcontains,
        [System.Runtime.Serialization.EnumMember] eAttachementnamed,
        [System.Runtime.Serialization.EnumMember] eTEXTcontains,
        [System.Runtime.Serialization.EnumMember] eHEADERcontains
    }

    [System.Runtime.Serialization.DataContract(Name = "cMessage_already_downloaded", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cMessage_already_downloaded
    {
        [System.Runtime.Serialization.DataMember] public string UID;
        [System.Runtime.Serialization.DataMember] public System.DateTime firstseen;
        [System.Runtime.Serialization.DataMember] public string from;
        [System.Runtime.Serialization.DataMember] public string to;
        [System.Runtime.Serialization.DataMember] public string subject;
        [System.Runtime.Serialization.DataMember] public bool redownload;
        [System.Runtime.Serialization.DataMember] public bool deleted;
    }
}
