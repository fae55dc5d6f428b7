// The data the service's IWCFServiceP exchanges, as the admin program sees it: each type carries
// the data contract name and namespace of the service's type (plain classes with public fields,
// serialized by inference), so a configuration travels both ways without loss. Properties, so that
// the edit dialogs' PropertyGrid shows them; the account's categories choose what each dialog shows.
namespace POPconAdmin.POPconServiceReference
{
    [System.Runtime.Serialization.DataContract(Name = "Settings_with_Licensing", Namespace = "http://schemas.datacontract.org/2004/07/Seldenix")]
    public partial class Settings_with_Licensing
    {
        /// <summary>
        /// The data contract serializer matches each member by its property name, since no
        /// DataMember sets a Name, so renaming any property here breaks the exchange with the
        /// service. By default it writes base-type members first and then each type's members in
        /// alphabetical order, so reordering lines changes nothing on the wire.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string License_Key { get; set; }
        [System.Runtime.Serialization.DataMember] public int License_State { get; set; }
        /// <summary>
        /// Being a non-nullable DateTime, this arrives as DateTime.MinValue rather than null when
        /// the incoming data holds no value for it.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public System.DateTime License_AV_end_date { get; set; }
    }

    [System.Runtime.Serialization.DataContract(Name = "POPconConfiguration", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class POPconConfiguration : Settings_with_Licensing
    {
        /// <summary>
        /// Derives from Settings_with_Licensing, so its contract carries the three license members
        /// ahead of its own. A configuration sent back to the service therefore returns the license
        /// values it was received with unless the program changes them.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string Postmaster { get; set; }
        [System.Runtime.Serialization.DataMember] public string NotificationSender { get; set; }
        [System.Runtime.Serialization.DataMember] public string SMTP_Server { get; set; }
        [System.Runtime.Serialization.DataMember] public int SMTP_Port { get; set; }
        [System.Runtime.Serialization.DataMember] public string SMTP_HELO_Hostname { get; set; }
        [System.Runtime.Serialization.DataMember] public bool SMTP_AllowStartTLS { get; set; }
        [System.Runtime.Serialization.DataMember] public int SMTP_retry_time { get; set; }
        [System.Runtime.Serialization.DataMember] public string Internal_source_IP { get; set; }
        [System.Runtime.Serialization.DataMember] public int Max_Threads { get; set; }
        /// <summary>
        /// None of this class's properties has an initializer. Arrays and strings missing from the
        /// incoming data stay null, and numbers and flags stay zero or false, so code reading them
        /// must allow for null.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public cPOP3_IMAP_Properties[] POP3_IMAP_Hosts { get; set; }
        /// <summary>
        /// Header_Names and Enabled_Headers are separate arrays. Nothing in this type keeps their
        /// lengths equal, so code that pairs them by index must check both bounds.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string[] Header_Names { get; set; }
        [System.Runtime.Serialization.DataMember] public bool[] Enabled_Headers { get; set; }
        [System.Runtime.Serialization.DataMember] public bool inform_postmaster_badmail { get; set; }
        [System.Runtime.Serialization.DataMember] public bool inform_postmaster_toolarge { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Allow_Internals_log { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Enable_Antispam { get; set; }
        [System.Runtime.Serialization.DataMember] public int Antispam_Mode { get; set; }
        [System.Runtime.Serialization.DataMember] public string Spam_Operator { get; set; }
        [System.Runtime.Serialization.DataMember] public string SpamSubjectTag { get; set; }
        [System.Runtime.Serialization.DataMember] public string[] Spamservers { get; set; }
        /// <summary>
        /// Whitelist and blacklist share the cWhiteBlackList shape. Either can be null if the
        /// service sends none, because no instance is created here.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public cWhiteBlackList OwnWhitelist { get; set; }
        [System.Runtime.Serialization.DataMember] public cWhiteBlackList OwnBlacklist { get; set; }
        /// <summary>
        /// An int, unlike the bool Enable_Antispam above. Each member's type has to match the
        /// service's member for the value to deserialize, so it cannot be changed to bool here
        /// alone.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int Enable_Antivirus { get; set; }
        [System.Runtime.Serialization.DataMember] public int AV_Deliver_or_Divert { get; set; }
        [System.Runtime.Serialization.DataMember] public string Virus_Operator { get; set; }
        /// <summary>
        /// The rules are kept in this array's order, so the order shown here is the order in which
        /// they are sent back.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public cDisRule[] Rules { get; set; }
        [System.Runtime.Serialization.DataMember] public int ArchiveMode { get; set; }
        [System.Runtime.Serialization.DataMember] public string ArchiveFolder { get; set; }
        [System.Runtime.Serialization.DataMember] public bool ArchiveDontArchiveSpam { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Enable_Filter_Recipient_Start { get; set; }
        [System.Runtime.Serialization.DataMember] public string Filter_Recipient_Start { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Enable_Drop_Recipients { get; set; }
        [System.Runtime.Serialization.DataMember] public string[] Drop_Recipients { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Enable_DomainReplacement { get; set; }
        /// <summary>
        /// Each entry holds an OldDomain and NewDomain pair. Enable_DomainReplacement is a separate
        /// flag, so the list travels even while replacement is switched off.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public cExchanged_Domains[] Exchanged_Domains { get; set; }
        [System.Runtime.Serialization.DataMember] public string AD_LDAP_Path { get; set; }
        [System.Runtime.Serialization.DataMember] public bool NotifyOnLicenseExpired { get; set; }
        [System.Runtime.Serialization.DataMember] public string LicenseNotificationEmail { get; set; }
        [System.Runtime.Serialization.DataMember] public int SMTP_Timeout { get; set; }
        [System.Runtime.Serialization.DataMember] public bool SMTP_UseCertificate { get; set; }
        [System.Runtime.Serialization.DataMember] public bool inform_postmaster_spam { get; set; }
        [System.Runtime.Serialization.DataMember] public bool inform_postmaster_unknown { get; set; }
        [System.Runtime.Serialization.DataMember] public string External_IP { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Remove_ReadReceiptRequests { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Remove_Sensitivity { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Enable_Eventlog { get; set; }
        [System.Runtime.Serialization.DataMember] public string Alert_Email { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Alert_POP3_offline { get; set; }
        [System.Runtime.Serialization.DataMember] public int Alert_POP3_offline_minutes { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Alert_POP3_error { get; set; }
        [System.Runtime.Serialization.DataMember] public int Alert_POP3_error_count { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Alert_Exchange_offline { get; set; }
        [System.Runtime.Serialization.DataMember] public int Alert_Exchange_offline_minutes { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Alert_Exchange_error { get; set; }
        [System.Runtime.Serialization.DataMember] public int Alert_Exchange_error_count { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Alert_Service_offline { get; set; }
        [System.Runtime.Serialization.DataMember] public bool Alert_Postmaster_too { get; set; }
        /// <summary>
        /// Logfileoption and the two length and age limits are plain ints. Their units and allowed
        /// ranges are not checked anywhere in this type.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int Logfileoption { get; set; }
        [System.Runtime.Serialization.DataMember] public int Max_Logfile_Length { get; set; }
        [System.Runtime.Serialization.DataMember] public int Max_Logfile_Age { get; set; }
    }

    [System.Runtime.Serialization.DataContract(Name = "cPOP3_IMAP_Properties", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cPOP3_IMAP_Properties
    {
        /// <summary>
        /// Browsable(false) hides the value from the PropertyGrid but not from serialization. The
        /// account's ID is sent back unchanged after an edit, which lets the service recognise the
        /// account.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Browsable(false)] public string AccountID { get; set; } = "";
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public string Displayname { get; set; } = "";
        /// <summary>
        /// The data contract serializer builds objects without running constructors or property
        /// initializers. The defaults in this class apply only to accounts created with new in the
        /// program, not to accounts received from the service.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public bool Is_enabled { get; set; } = true;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public string Server { get; set; } = "";
        /// <summary>
        /// 110 is the default for a newly created account. IMAP_not_POP does not change it, so
        /// switching a new account to IMAP leaves the port at 110 until it is edited.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public int Port { get; set; } = 110;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public string Username { get; set; } = "";
        /// <summary>
        /// PasswordPropertyText only masks the value in the grid. The contract still carries it as
        /// a plain string member, like AccessToken and RefreshToken below.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] [System.ComponentModel.PasswordPropertyText(true)] public string Password { get; set; } = "";
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public bool SSL { get; set; } = false;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public bool STLS { get; set; } = false;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public bool IMAP_not_POP { get; set; } = false;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public int Timeout { get; set; } = 60;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public bool DontMarkAsRead { get; set; } = false;
        /// <summary>
        /// A plain int with default 0. No enum in this file restricts it, so the grid accepts any
        /// number.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public int AuthMethod { get; set; } = 0;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public string OAuth2Provider { get; set; } = "";
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] [System.ComponentModel.PasswordPropertyText(true)] public string AccessToken { get; set; } = "";
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] [System.ComponentModel.PasswordPropertyText(true)] public string RefreshToken { get; set; } = "";
        /// <summary>
        /// Hidden from the grid, so a token's expiry reaches the service only as it was received,
        /// or as DateTime.MinValue for a new account.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Browsable(false)] public System.DateTime TokenExpiry { get; set; } = System.DateTime.MinValue;
        /// <summary>
        /// An int rather than a bool. Leave_Mail_on_Host_days (default 14) is a separate member
        /// that travels whatever this holds.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public int Leave_Mail_on_Host { get; set; } = 0;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public int Leave_Mail_on_Host_days { get; set; } = 14;
        /// <summary>
        /// The default of 100 for a new account is carried as a plain int. This type does not check
        /// it for zero or negative values.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public int maxnrinonepass { get; set; } = 100;
        /// <summary>
        /// 600 seconds, that is 10 minutes between runs for a new account. The value is shown in
        /// seconds, so entering 5 means five seconds, not five minutes.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Schedule")] public int Schedule_secs { get; set; } = 600;
        /// <summary>
        /// Hidden from the grid but still serialized, so the last download time received from the
        /// service is sent back as it came.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Browsable(false)] public System.DateTime Last_download { get; set; } = System.DateTime.MinValue;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Schedule")] public bool Limit_to_workhours { get; set; } = false;
        /// <summary>
        /// The work window is held as four separate ints. The defaults give 08:00 (start hour 8,
        /// minutes 0) to 18:00 (end hour 18, minutes 0), and nothing here checks that hours stay
        /// within 0 to 23 or that the start falls before the end.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Schedule")] public int Workhour_start_hour { get; set; } = 8;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Schedule")] public int Workhour_start_minutes { get; set; } = 0;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Schedule")] public int Workhour_end_hour { get; set; } = 18;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Schedule")] public int Workhour_end_minutes { get; set; } = 0;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public string Forward_all_to { get; set; } = "";
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public string AcceptedDomains { get; set; } = "";
        /// <summary>
        /// Distribute, Reroute_unknown and Reroute_unknown_to each travel independently, so a
        /// target address is kept even while rerouting is off.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public bool Distribute { get; set; } = false;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public bool Reroute_unknown { get; set; } = false;
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Category("Account")] public string Reroute_unknown_to { get; set; } = "";
    }

    [System.Runtime.Serialization.DataContract(Name = "cExchanged_Domains", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cExchanged_Domains
    {
        [System.Runtime.Serialization.DataMember] public string OldDomain { get; set; } = "";
        [System.Runtime.Serialization.DataMember] public string NewDomain { get; set; } = "";
    }

    [System.Runtime.Serialization.DataContract(Name = "cWhiteBlackList", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cWhiteBlackList
    {
        /// <summary>
        /// Empty arrays make a new list safe to enumerate. A list received from the service can
        /// still hold null in any of these, because the serializer skips initializers.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string[] Senders { get; set; } = new string[0];
        [System.Runtime.Serialization.DataMember] public string[] Recipients { get; set; } = new string[0];
        [System.Runtime.Serialization.DataMember] public string[] Subjects { get; set; } = new string[0];
        [System.Runtime.Serialization.DataMember] public string[] Attachements { get; set; } = new string[0];
        [System.Runtime.Serialization.DataMember] public string[] Headers { get; set; } = new string[0];
        [System.Runtime.Serialization.DataMember] public string[] Mailtexts { get; set; } = new string[0];
    }

    [System.Runtime.Serialization.DataContract(Name = "cDisRule", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public partial class cDisRule
    {
        [System.Runtime.Serialization.DataMember] public string Name { get; set; } = "";
        /// <summary>
        /// ArrayEditor lets the PropertyGrid open a collection dialog for the conditions. Items
        /// added there are created with new cDisRuleIF, so they get that class's defaults.
        /// </summary>
        [System.Runtime.Serialization.DataMember] [System.ComponentModel.Editor(typeof(System.ComponentModel.Design.ArrayEditor), typeof(System.Drawing.Design.UITypeEditor))] public cDisRuleIF[] DisRuleIFs { get; set; } = new cDisRuleIF[0];
        /// <summary>
        /// A new rule combines its conditions with eAND unless changed.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public cDisRuleDisRuleIFCon connected_by { get; set; } = cDisRuleDisRuleIFCon.eAND;
        /// <summary>
        /// Without an initializer, a new rule's action is the enum's zero value, eRedirectTo, the
        /// first member of cDisRuleeTHEN.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public cDisRuleeTHEN THEN { get; set; }
        /// <summary>
        /// The only place the action's target or argument is held. It starts empty for a new rule,
        /// and nothing here requires it for eRedirectTo or eCopyTo.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string THEN_Parameter { get; set; } = "";
        [System.Runtime.Serialization.DataMember] public bool Stop_Rule_Processing_here { get; set; }
    }

    /// <summary>
    /// The contract name keeps the service's nested enum name while the type here is a top-level
    /// enum. The name must stay as written for values to bind. Enum members go on the wire by
    /// member name, so renaming one breaks the exchange.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "cDisRule.DisRuleIFCon", Namespace = "http://schemas.datacontract.org/2004/07/POPcon")]
    public enum cDisRuleDisRuleIFCon
    {
        [System.Runtime.Serialization.EnumMember] eOR,
        [System.Runtime.Serialization.EnumMember] eAND
    }

    /// <summary>
    /// Reordering these members does not change what is sent, since members are written by name. It
    /// does change which one is zero, and so the default THEN of a new cDisRule.
    /// </summary>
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
        [System.Runtime.Serialization.DataMember] public bool Invert { get; set; }
        /// <summary>
        /// A new condition defaults to eSUBJECTcontains rather than to the enum's zero value,
        /// eTOcontains.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public cDisRuleIFeIFtype IFtype { get; set; } = cDisRuleIFeIFtype.eSUBJECTcontains;
        [System.Runtime.Serialization.DataMember] public string IF_Parameter { get; set; } = "";
        /// <summary>
        /// The flag and the int limit are separate members. The limit is kept and sent even while
        /// CheckTextIfSmaller is false.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public bool CheckTextIfSmaller { get; set; }
        [System.Runtime.Serialization.DataMember] public int CheckTextIfSmallerThan { get; set; }
    }

    /// <summary>
    /// Like the other enums here, the dotted contract name must match the service's nested enum,
    /// and values are matched by member name, so eAttachementnamed keeps its spelling.
    /// </summary>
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
        /// <summary>
        /// No initializers in this class, so the strings of a new instance are null, and firstseen
        /// is DateTime.MinValue until the service fills them.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string UID { get; set; }
        [System.Runtime.Serialization.DataMember] public System.DateTime firstseen { get; set; }
        [System.Runtime.Serialization.DataMember] public string from { get; set; }
        [System.Runtime.Serialization.DataMember] public string to { get; set; }
        [System.Runtime.Serialization.DataMember] public string subject { get; set; }
        /// <summary>
        /// The redownload and deleted flags are ordinary members, sent and received like the rest.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public bool redownload { get; set; }
        [System.Runtime.Serialization.DataMember] public bool deleted { get; set; }
    }
}
