/*
 * Defines numeric message and resource identifiers as public static int fields on the partial
 * POPconLogWriter class. The IDS_ values are what callers pass as MessageID to the Write and build
 * overloads in the other part of the class. There, ibuild turns a number N into the resource key
 * "str" + N and formats the text it finds with up to five arguments. The fields are static and not
 * const, so they are read at run time and cannot serve as case labels in a switch. Assigning to
 * one changes the lookup for every caller that reads it afterwards.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace POPconService
{
    public partial class POPconLogWriter
    {
        /// <summary>
        /// Values start at 1, so Write(IDS_HELLO) makes ibuild look up resource key "str1". A
        /// number with no matching resource yields the text "unknown log code [1]" rather than an
        /// exception.
        /// </summary>
        public static int IDS_HELLO = 1;
        /// <summary>
        /// IDC_, IDD_ and IDR_ fields share one integer space with the IDS_ fields. Passing one of
        /// them to Write looks up the string resource with the same number, not a separate table.
        /// </summary>
        public static int IDC_TRIGGER = 2;
        public static int IDS_COULDNOTCREATESERVICE = 3;
        public static int IDS_FAILURE = 4;
        public static int IDS_COULDNOTOPENSERVICE = 5;
        public static int IDS_STARTEDSUCCESSFULLY = 6;
        public static int IDS_SUCCESS = 7;
        public static int IDS_ALREADYRUNNING = 8;
        public static int IDS_WARNING = 9;
        public static int IDS_COULDNOTSTART = 10;
        public static int IDS_COULDNOTOPENSERVICEMANAGER = 11;
        public static int IDS_FAILEDTOSTOP = 12;
        public static int IDS_REMOVEDSUCCESSFULLY = 13;
        public static int IDS_COULDNOTREMOVE = 14;
        public static int IDS_POPCONCONFIGURATION = 15;
        public static int IDS_NOTREGISTERED = 16;
        public static int IDS_EVALENDED = 17;
        public static int IDS_EVALHALFOVER = 18;
        public static int IDS_SERVICESTARTED = 19;
        public static int IDS_COULDNOTINITSOCKETS = 20;
        public static int IDS_STARTING = 21;
        /// <summary>
        /// Each field carries an explicit number rather than depending on its position, so
        /// reordering these declarations changes no resource key, while editing a number does.
        /// </summary>
        public static int IDS_EVALENDMAIL1 = 22;
        public static int IDS_EVALENDMAIL2 = 23;
        public static int IDS_EVALENDMAIL3 = 24;
        public static int IDS_EVALENDMAIL4 = 25;
        public static int IDS_EVALENDMAIL5 = 26;
        public static int IDS_EVALHALFMAIL2 = 27;
        public static int IDS_EVALHALFMAIL3 = 28;
        public static int IDS_SERVICEEXIT = 29;
        public static int IDS_RETRIEVALTRIGGERED = 30;
        public static int IDS_COULDNOTLOADRASAPI = 31;
        public static int IDS_DIALUPFAILED = 32;
        public static int IDS_TRIALENDEDNOPOP = 33;
        public static int IDS_NOPOPDEF = 34;
        /// <summary>
        /// Related messages are spread out: IDS_POLLMSG is 35, while IDS_POLLMSG2, IDS_POLLMSG3 and
        /// IDS_POLLMSG4 are 76, 96 and 256, so a variant's number cannot be derived from its base
        /// message.
        /// </summary>
        public static int IDS_POLLMSG = 35;
        public static int IDS_POPDENIEDCON = 36;
        public static int IDS_POPBADUSER = 37;
        public static int IDS_POPBADPASS = 38;
        public static int IDS_POPBADLIST = 39;
        public static int IDS_POPNOMESS = 40;
        public static int IDS_POPREADMSG = 41;
        public static int IDS_POPBADRETR = 42;
        public static int IDS_POPDELETING = 43;
        public static int IDS_POPBADDELE = 44;
        public static int IDS_RETRIEVALOK = 45;
        public static int IDS_RETRIEVALFAILED = 46;
        public static int IDS_HANGUPFAILED = 47;
        public static int IDS_TRANSFERTRIGGERED = 48;
        public static int IDS_NOSMTP = 49;
        public static int IDS_SMTPNOANSWER = 50;
        public static int IDS_SMTPNAHELO = 51;
        public static int IDS_MAILFROM = 52;
        /// <summary>
        /// IDS_ALREADYSENT and the next field both hold 53, so either name makes ibuild read the
        /// same resource str53 and log identical text.
        /// </summary>
        public static int IDS_ALREADYSENT = 53;
        public static int IDS_SENDERDENIED = 53;
        public static int IDS_NOLOCALRECIPIENTS = 54;
        public static int IDS_SMTPNAMAIL = 55;
        public static int IDS_FORWARDEDTO = 56;
        public static int IDS_SMTPNARCPT = 57;
        public static int IDS_SMTPNADATA = 58;
        public static int IDS_SMTPNAEOD = 59;
        public static int IDS_TRANSFEREND = 60;
        public static int IDS_TRANSFERFAILED = 61;
        public static int IDS_LOADINGTEMPMSG = 62;
        public static int IDS_ERRORLOADINGMSG = 63;
        public static int IDS_POPCONSTARTING = 64;
        public static int IDS_REGISTEREDOK = 65;
        public static int IDS_REGISTRATION = 66;
        public static int IDS_REGISTEREDNOK = 67;
        public static int IDS_TIMEOUTMSG = 68;
        public static int IDS_CONNECTIONDENIED = 69;
        public static int IDS_TIMEOUTHOST = 70;
        public static int IDS_GREETING = 71;
        public static int IDS_ALREADYSENT2 = 72;
        public static int IDS_MESSAGEBUFFERFULL = 73;
        public static int IDS_POSTMASTERBAD = 74;
        public static int IDS_CONFIGINCOMPLETE = 75;
        public static int IDS_POLLMSG2 = 76;
        public static int IDS_PURCHASEURL = 77;
        public static int IDS_FILEERROR = 78;
        public static int IDS_VIRUSCHECK = 79;
        public static int IDS_NOVIRUSSCAN = 80;
        public static int IDS_VIRUSFOUND = 81;
        public static int IDS_VIRWARNSUBJ = 82;
        public static int IDS_VIRWARNT1 = 83;
        public static int IDS_VIRWARNT2 = 84;
        public static int IDS_POPREADMSG1 = 85;
        public static int IDS_RULE_F_RECIPIENTS = 86;
        public static int IDS_RULE_F_SENDER = 87;
        public static int IDS_RULE_F_SUBJECT = 88;
        public static int IDS_RULE_F_ATTACHEMENT = 89;
        public static int IDS_RULENAMESHORT = 90;
        public static int IDS_RULENOTENOUGHIF = 91;
        public static int IDS_RULENOT = 92;
        public static int IDS_RULEAPPFORWARD = 93;
        public static int IDS_RULEAPPCOPY = 94;
        public static int IDS_RULEAPPDROP = 95;
        public static int IDS_POLLMSG3 = 96;
        public static int IDS_DISTRIBUTNODOM = 97;
        /// <summary>
        /// Holds 97, the same value as IDS_DISTRIBUTNODOM, so both names resolve to resource str97.
        /// </summary>
        public static int IDS_VIRUSFOUND1 = 97;
        public static int IDS_CONCLOSED = 98;
        public static int IDS_STRING99 = 99;
        /// <summary>
        /// IDD_ABOUTBOX and IDS_RULE_F_TEXT are both 100; written to the log, either one reads
        /// str100.
        /// </summary>
        public static int IDD_ABOUTBOX = 100;
        public static int IDS_RULE_F_TEXT = 100;
        public static int IDS_RULE_F_TEXT2 = 101;
        public static int IDS_DIASPAMWHEN = 102;
        public static int IDS_DIANOTSPAMWHEN = 103;
        /// <summary>
        /// Shares 103 with IDS_DIANOTSPAMWHEN, so both read str103.
        /// </summary>
        public static int IDD_PROP_POP3 = 103;
        public static int IDS_SPAMFOUNDBLACK = 104;
        public static int IDS_SPAMFOUNDWHITE = 105;
        public static int IDS_MSGTOOLARGE = 106;
        public static int IDD_INSTALL = 110;
        public static int IDD_RULE = 111;
        public static int IDD_RULEIF = 112;
        public static int IDD_SPAMLISTPROP_ENGLISH = 114;
        public static int IDS_SPAMFOUND = 115;
        public static int IDS_SPAMREPLY = 116;
        /// <summary>
        /// IDC_HAND and IDC_HAND_OK repeat 116, the value of IDS_SPAMREPLY, so all three map to
        /// str116.
        /// </summary>
        public static int IDC_HAND = 116;
        public static int IDC_HAND_OK = 116;
        public static int IDD_BLACKLIST = 117;
        public static int IDD_WHITELIST = 118;
        public static int IDD_WHITEBLACKPROP = 119;
        public static int IDD_ADDDOMEXCH = 121;
        public static int IDD_LISTEDIT = 123;
        public static int IDD_ADD = 124;
        public static int IDD_PROP_INFOCOM = 126;
        public static int IDR_MAINFRAME = 128;
        public static int IDD_POP3 = 132;
        public static int IDD_PROP_SMTP = 133;
        public static int IDD_PROP_SCHEDULE = 134;
        public static int IDD_ADD_TIME = 135;
        public static int IDD_ADDDOMAIN = 136;
        public static int IDD_ADD_MULTITIME = 137;
        /// <summary>
        /// Shares 137 with IDD_ADD_MULTITIME.
        /// </summary>
        public static int IDC_HAND_CC = 137;
        public static int IDD_PROP_LICENSE = 138;
        public static int IDD_ENTERLICENSE = 139;
        public static int IDD_WELCOME = 140;
        public static int IDD_EVALEND = 142;
        public static int IDD_ENTERLICENSE1 = 143;
        public static int IDD_PROP_DIALUP = 144;
        public static int IDD_REBOOT = 145;
        public static int IDD_PROP_GENERAL = 146;
        public static int IDD_PROP_ANTIVIRUS = 147;
        public static int IDD_PROP_RULES = 148;
        public static int IDD_PROP_SEND = 149;
        public static int IDD_PROP_SPAM = 150;
        public static int IDD_SPAMLIST = 151;
        public static int IDD_PROP_ADVANCED = 152;
        public static int IDD_PROP_SMTP1 = 153;
        /// <summary>
        /// Shares 153 with IDD_PROP_SMTP1.
        /// </summary>
        public static int IDD_PROP_ARCHIVE = 153;
        /// <summary>
        /// Values jump from 153 to 200 here, and no field in this file carries a number in between.
        /// Write with such a number logs the unknown-code text unless a resource with that key
        /// exists.
        /// </summary>
        public static int IDS_FTPMSG1 = 200;
        public static int IDS_FTPMSG2 = 201;
        public static int IDS_FTPMSG3 = 202;
        public static int IDS_FTPMSG4 = 203;
        public static int IDS_FTPMSG5 = 204;
        public static int IDS_FTPMSG6 = 205;
        public static int IDS_NOBUFFER = 206;
        public static int IDS_NOFILE = 207;
        public static int IDS_KILLEDMSG = 208;
        public static int IDS_CYCLEENDS = 209;
        public static int IDS_CYCLESTARTS = 210;
        public static int IDS_SMTPNAAUTH = 211;
        public static int IDS_SMTPOUTTRIGGER = 212;
        public static int IDS_SMTPIN = 213;
        public static int IDS_EXSTOPPEDACCEPTING = 214;
        public static int IDS_VIRWARNT3 = 215;
        public static int IDS_VIRWARNT4 = 216;
        public static int IDS_VIRWARNT5 = 217;
        public static int IDS_VIRWARNT6 = 218;
        public static int IDS_CONVERTOLDTMP = 219;
        public static int IDS_VIRWARNREPLY = 220;
        public static int IDS_NOAVUPDATE = 221;
        public static int IDS_EXPIRED = 222;
        public static int IDS_EMAILSONSERVER = 223;
        public static int IDS_SPAMCHECK = 224;
        public static int IDS_SPAMMSGFROM = 225;
        public static int IDS_NOSPAM = 226;
        public static int IDS_SPAMFOUND1 = 227;
        public static int IDS_ISSPAM = 228;
        public static int IDS_SPAMSRVDIS = 229;
        public static int IDS_FORWARDEDTOUNKNOWN = 230;
        public static int IDS_SPAMFOUNDBLACK1 = 231;
        public static int IDS_SPAMFOUNDWHITE2 = 232;
        /// <summary>
        /// Shares 232 with IDS_SPAMFOUNDWHITE2, so both read str232.
        /// </summary>
        public static int IDS_SPAMFOUNDWHITE1 = 232;
        public static int IDS_BADLOCALIP = 233;
        public static int IDS_TRANSFERTRIGGERED1 = 234;
        public static int IDS_POPBADIMAP = 235;
        public static int IDS_POPDENIEDCON2 = 236;
        public static int IDS_SMTPDENIEDCON = 237;
        public static int IDS_POPIMAPDENIEDCON = 238;
        public static int IDS_NOLICENSESERVER = 239;
        public static int IDS_CONFIGCHANGED = 240;
        public static int IDS_RULE_F_HEADER = 241;
        public static int IDS_ALLRCPTREFUSED = 242;
        public static int IDS_RCPTREFUSED = 243;
        /// <summary>
        /// The reaction messages come in pairs: IDS_ERRREACT0 to 3 are 244 to 247 and their A forms
        /// are 248 to 251. The fourth pair sits apart at 253 and 254, after IDS_RCPTREFUSED2.
        /// </summary>
        public static int IDS_ERRREACT0 = 244;
        public static int IDS_ERRREACT1 = 245;
        public static int IDS_ERRREACT2 = 246;
        public static int IDS_ERRREACT3 = 247;
        public static int IDS_ERRREACT0A = 248;
        public static int IDS_ERRREACT1A = 249;
        public static int IDS_ERRREACT2A = 250;
        public static int IDS_ERRREACT3A = 251;
        public static int IDS_RCPTREFUSED2 = 252;
        public static int IDS_ERRREACT4 = 253;
        public static int IDS_ERRREACT4A = 254;
        public static int IDS_ERR4 = 255;
        public static int IDS_POLLMSG4 = 256;
        public static int IDS_AVPASSSTART = 257;
        public static int IDS_AVPASSFOUND = 258;
        public static int IDS_AVPASSNOFOUND = 259;
        public static int IDS_AVPASSPOSITION = 260;
        public static int IDS_READPICKUP = 261;
        public static int IDS_ARCHIVEPASSSTART = 262;
        public static int IDS_MAILFROMTOSUBJECT = 263;
        public static int IDS_RETRIEVALFAILED1 = 264;
        public static int IDS_TRANSFERFAILED2 = 265;
        public static int IDS_SENDERDENIED2 = 266;
        public static int IDS_TRANSFERFAILED3 = 267;
        public static int IDS_ERRORLOADINGMSG2 = 268;
        public static int IDS_OLDSTYLELOG = 269;
        public static int IDS_RETRIEVALFAILED2 = 270;
        public static int IDS_IGNORENONLOCAL = 271;
        public static int IDS_ERRINFOCOMDAT = 272;
        /// <summary>
        /// Numbering jumps from 272 to 285 for this last field, the highest value declared; no
        /// field here carries 273 to 284.
        /// </summary>
        public static int IDS_VC2017REDISTNOTINSTALLED = 285;
    }
}
