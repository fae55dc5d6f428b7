/*
 * Runs a Windows service that polls configured POP3 and IMAP accounts, a pickup folder and a retry
 * folder, and relays each collected message to one SMTP server. Start_Threads loads settings and
 * licensing, then starts a main loop thread and an antivirus thread. ServiceMain hands accounts
 * and folders to thread-pool workers, each holding a numbered slot in curThreads. A worker
 * collects messages into a list of QueuedEmail, runs spam checks, virus scans, distribution rules
 * and archiving on that list, then sends each message per recipient and sorts SMTP failures into
 * retry, badmail or toolarge handling. The main loop, the workers and the WCF admin interface
 * share state through static fields, chiefly Config, Log, License and known_MessageIDs. A
 * per-account history of downloaded UIDs decides what is fetched next and what is deleted from the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using Chilkat;
using Microsoft.Win32;
using POPconAV;
using POPcon;
using Seldenix;

namespace POPconService
{
	/// <summary>
	/// Used both by the service control manager, through OnStart and OnStop, and by the WCF host,
	/// which creates its own PService instances to serve IWCFServiceP calls; the interface methods
	/// therefore reach the running service only through static fields, never through instance
	/// fields such as curThreads.
	/// </summary>
	public class PService : ServiceBase, IWCFServiceP
    {
        public static string Program_Versionstring;
        /// <summary>
        /// The running configuration. Start_Threads creates it, ServiceMain reloads the same object
        /// when Distribution_Reread_Settings is set, and workers and WCF methods read it.
        /// ServiceMain also overwrites Max_Threads, and the triggers and the scheduler write
        /// Last_download on its account entries.
        /// </summary>
        public static POPconConfiguration Config;
        /// <summary>
        /// Scanner shared by the thread started in Start_Threads and by workers calling Scan_File;
        /// it stays null until Start_Threads runs, and the WCF config methods check for that.
        /// </summary>
        protected static cAV_Worker AV_Worker = null;
        /// <summary>
        /// Opened in ServiceMain and rebuilt there when it is missing, has faulted or after a long
        /// stall; OnStop closes it and clears it.
        /// </summary>
        public static ServiceHost WCFserviceHost = null;
        /// <summary>
        /// Set by SaveConfig after an admin client has stored settings; at the start of its next
        /// pass ServiceMain reloads Config and clears the flag.
        /// </summary>
        public static bool Distribution_Reread_Settings = false;
        /// <summary>
        /// Created in Start_Threads from Config. It gates the PRO features (more than one worker,
        /// anti-spam, antivirus, distribution rules), and ServiceMain revalidates it online every
        /// 40 hours.
        /// </summary>
        public static P_Licensing License;
        protected Thread P_thread_Main;
        protected Thread P_thread_AV_Worker;
        /// <summary>
        /// Created unsignalled in Start_Threads and set only by OnStop. The main loop waits on it
        /// between launches, and it is passed by reference to the AV worker and to every Scan_File
        /// call.
        /// </summary>
        protected ManualResetEvent P_shutdownEventMain;
        /// <summary>
        /// Service log. Start_Threads creates it before anything else; workers and WCF log readers
        /// share this one instance.
        /// </summary>
        public static POPconLogWriter Log;
        /// <summary>
        /// Record of deliveries by Message-ID, recipient and subject, used to drop recipients who
        /// already got a copy. ServiceMain replaces this initial instance with the one read from
        /// file, prunes it every 15 minutes and saves it on exit.
        /// </summary>
        public static cknown_MessageIDs known_MessageIDs = new cknown_MessageIDs();
        /// <summary>
        /// Caches the download history of one account for the admin browsing calls; it holds
        /// whichever account was read last, so switching between two accounts rereads the file each
        /// time.
        /// </summary>
        private static cMessages_already_downloaded cache_Mad = null;

        #region Service Handling
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Slots of running workers. Each entry has a unique thread_number starting at 1 and an
        /// account_id, which is either the account's ID or the tag "pickup_folder" or
        /// "retry_folder"; ServiceMain uses these to run at most one worker per account and per
        /// folder.
        /// </summary>
        private List<ThreadParameters> curThreads = new List<ThreadParameters>();
        /// <summary>
        /// Guards adds to curThreads by the main loop and removals by finishing workers.
        /// </summary>
        private object lock_ct = new object();

        /// <summary>
        /// Runs for the service process and also for every instance the WCF host creates.
        /// </summary>
        public PService()
        {
            ServiceName = "POPconService";

            InitializeComponent();
        }
        #region OnStart / OnStop    
        /// <summary>
        /// Returns once Start_Threads has started both threads, so the service control manager sees
        /// the start complete while the work goes on on those threads.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Start_Threads();
        }

        protected override void OnStop()
        {
            POPconLogWriter.debuglog("OnStop");
            // The WCF host is closed first, so admin calls stop before the threads are told to
            // end.
            if (WCFserviceHost != null)
            {
                WCFserviceHost.Close();
                WCFserviceHost = null;
            }

            // Setting the event wakes the main loop from its timed waits and signals the AV
            // thread. Each Join gives up after 10 seconds, so OnStop returns within about 20
            // seconds even if a thread keeps running.
            P_shutdownEventMain.Set();
            P_thread_Main.Join(10000);
            P_thread_AV_Worker.Join(10000);
        }

        /// <summary>
        /// Converts the UID list of an older installation into per-account download histories, so
        /// that mail already fetched is not fetched again. Start_Threads calls it only when
        /// popcon.config is missing, right after the registry import, and it matches entries
        /// against Config.POP3_IMAP_Hosts as they stand at that point.
        /// </summary>
        public void Import_msgidstmp()
        {
            POPconLogWriter.debuglog("Import_msgidstmp()");

            try
            {
                // Looks for msguids.tmp under the 32-bit Program Files folder, then on the same
                // path with C: replaced by D:, then next to the service executable. If none
                // exists, the import ends after three debug lines.
                string filename = Environment.GetEnvironmentVariable("PROGRAMFILES(X86)") + "\\POPcon\\msguids.tmp";

                if (!File.Exists(filename))
                {
                    POPconLogWriter.debuglog("File does not exist: " + filename);
                    filename = filename.Replace("C:", "D:");
                    if (!File.Exists(filename))
                    {
                        POPconLogWriter.debuglog("File does not exist: " + filename);
                        filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\msguids.tmp";
                        if (!File.Exists(filename))
                        {
                            POPconLogWriter.debuglog("File does not exist: " + filename);
                            return;
                        }
                    }
                }

                // File layout as read here: an Int32 version, an Int32 entry count, then for each
                // entry a length-prefixed string of the form server!username!uid followed by an
                // Int32 timestamp.
                using (BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open)))
                {
                    int version = reader.ReadInt32();
                    int nr = reader.ReadInt32();
                    POPconLogWriter.debuglog("Number of messages: " + nr.ToString());
                    List<cMessages_already_downloaded> madList = new List<cMessages_already_downloaded>();
                    for (int i = 0; i < nr; i++)
                    {
                        string raw = reader.ReadString();
                        // The entry is trimmed and split at its first two '!' characters. An entry
                        // with fewer than two '!' makes Substring throw; the catch logs it, and
                        // because the files are written only after the loop, nothing at all is
                        // imported.
                        raw = Regex.Replace(" " + raw, "^[\\w\\.@\\-\\+=|\\\\<>#$*;_%^&{}\\[\\]:,\\?/()~!`]", "").Trim();
                        string server = raw.Substring(0, raw.IndexOf("!")).Trim();
                        raw = raw.Substring(raw.IndexOf("!") + 1);
                        string username = raw.Substring(0, raw.IndexOf("!")).Trim();
                        raw = raw.Substring(raw.IndexOf("!") + 1);
                        string uid = raw.Trim();
                        // The stored value is seconds since the Unix epoch. Multiplying by
                        // 10,000,000 ticks per second and adding the tick count of the epoch gives
                        // a DateTime, so 0 maps to the epoch itself and 86400 to one day later.
                        long ticks = (reader.ReadInt32() * 10000000L) + 621355968000000000L;
                        DateTime firstseen = new DateTime(ticks);

                        string AccountID = "";
                        // An entry is kept only when both server and username match a configured
                        // account exactly and case-sensitively; the first such account supplies
                        // the AccountID, and entries without a match are dropped.
                        foreach (cPOP3_IMAP_Properties account in Config.POP3_IMAP_Hosts)
                        {
                            if (account.Username == username && account.Server == server)
                            {
                                AccountID = account.AccountID;
                                break;
                            }
                        }
                        if (AccountID != "")
                        {
                            // Imported entries get placeholder sender, subject and recipients and
                            // take firstseen from the file, so age-based deletion and pruning in
                            // Process_POPIMAP treat them like mail downloaded at that time.
                            cMessage_already_downloaded mad = new cMessage_already_downloaded();
                            mad.UID = uid;
                            mad.redownload = false;
                            mad.deleted = false;
                            mad.firstseen = firstseen;
                            mad.from = "unknown (POPcon v3.x)";
                            mad.subject = "unknown (POPcon v3.x)";
                            mad.to = "unknown (POPcon v3.x)";
                            // Entries are grouped by AccountID; a history object is created the
                            // first time an account appears, and later entries for it are appended
                            // to that same object.
                            int madpos = -1;
                            for (int i2 = 0; i2 < madList.Count; i2++)
                            {
                                if (AccountID == madList[i2].AccountID)
                                {
                                    madpos = i2;
                                    break;
                                }
                            }
                            if (madpos < 0)
                            {
                                madpos = madList.Count;
                                madList.Add(new cMessages_already_downloaded(AccountID));
                            }
                            madList[madpos].msgs.Add(mad);
                        }
                    }

                    // Each account's history is written only after all entries were read without
                    // an exception.
                    for (int j = 0; j < madList.Count; j++)
                    {
                        madList[j].Write_to_file();
                    }
                }
            }
            catch (Exception ex)
            {
                POPconLogWriter.exceptionlog(ex.ToString());
            }
        }

        /// <summary>
        /// The order matters. Log must exist before the settings configure it. Config must exist
        /// before License, which is built from it, and before Import_msgidstmp. P_shutdownEventMain
        /// must be created before the AV thread's lambda reads it.
        /// </summary>
        public void Start_Threads()
        {
            Thread.CurrentThread.Name = "POPcon Main Thread";
            Log = new POPconLogWriter();

            Program_Versionstring = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

            Log.Write(21, Program_Versionstring);

            Config = new POPconConfiguration();
            // Without popcon.config, settings are first imported from the registry and the older
            // UID list is converted; LoadSettings(true) then runs in every case.
            if (!File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\popcon.config"))
            {
                Config.Import_Settings_from_Registry();
                Import_msgidstmp();
            }
            Config.LoadSettings(true);
            Config.Set_Logwriter_Config(Log);

            // A failed license check at start only writes log entry 11; the service goes on, and
            // PRO features are later decided by Licensed_as_PRO.
            License = new P_Licensing("STD", "PRO", (Settings_with_Licensing)Config);
            if (!License.At_Program_Start())
            {
                Log.Write(11);
            }

            // The main loop runs ServiceMain on a dedicated thread named for the logs.
            ThreadStart Job_Main = new ThreadStart(ServiceMain);
            P_shutdownEventMain = new ManualResetEvent(false);
            P_thread_Main = new Thread(Job_Main);
            P_thread_Main.Name = "POPcon main";

            AV_Worker = new cAV_Worker();
            AV_Worker.License = License;
            AV_Worker.Config = Config;
            // The lambda reads the P_shutdownEventMain field when the thread runs and passes it by
            // reference, so the AV thread uses the same event that OnStop sets.
            P_thread_AV_Worker = new Thread(() => AV_Worker.Execute(ref P_shutdownEventMain));
            P_thread_AV_Worker.Name = "POPcon antivirus scan";

            // Both threads are foreground threads created here; OnStop later joins them with a
            // timeout.
            P_thread_Main.Start();
            P_thread_AV_Worker.Start();
        }
        #endregion
        #endregion

        #region Interface implementations

        /// <summary>
        /// Returns a fresh configuration loaded from storage, not the running Config, for an admin
        /// client. As a side effect the log writer is configured from it, and the AV worker
        /// receives this copy together with the current license.
        /// </summary>
        public POPconConfiguration LoadConfig()
        {
            POPconConfiguration config = new POPconConfiguration();
            config.LoadSettings(false);
            config.Set_Logwriter_Config(Log);
            if (AV_Worker != null)
            {
                AV_Worker.SetLicense(License);
                AV_Worker.UpdateConfig(config);
            }
            return config;
        }
        /// <summary>
        /// Stores the client's configuration. The log writer and the AV worker are then refreshed
        /// from the running Config, which still holds the previous settings until ServiceMain sees
        /// Distribution_Reread_Settings and reloads it.
        /// </summary>
        public void SaveConfig(POPconConfiguration config)
        {
            config.SaveSettings();
            Config.Set_Logwriter_Config(Log);
            if (AV_Worker != null)
            {
                AV_Worker.SetLicense(License);
                AV_Worker.UpdateConfig(Config);
            }
            Log.Write(POPconLogWriter.IDS_CONFIGCHANGED);
            Distribution_Reread_Settings = true;
        }
        public string getVersion()
        {
            return Program_Versionstring;
        }
        /// <summary>
        /// Admin clients poll this to follow the log; Log keeps track of which line comes next.
        /// </summary>
        public string getNextLogLine()
        {
            return Log.getNextLogLine();
        }
        public void Reconnect_to_log()
        {
            Log.Reconnect_to_log();
        }
        /// <summary>
        /// Always rereads the account's history into cache_Mad. An admin client calls this first
        /// and then pages through getMessage_already_downloaded with indices 0 to count-1 against
        /// the same snapshot.
        /// </summary>
        public int getCountMessages_already_downloaded(string AccountID)
        {
            cache_Mad = new cMessages_already_downloaded(AccountID);
            cache_Mad.Read_from_file();
            return cache_Mad.msgs.Count;
        }
        /// <summary>
        /// Rereads the history only when the cache holds another account. An index at or beyond the
        /// end returns null; a negative index throws from the list indexer.
        /// </summary>
        public cMessage_already_downloaded getMessage_already_downloaded(string AccountID, int msgnum)
        {
            if (cache_Mad == null || AccountID != cache_Mad.AccountID)
            {
                cache_Mad = new cMessages_already_downloaded(AccountID);
                cache_Mad.Read_from_file();
            }

            if (msgnum >= cache_Mad.msgs.Count)
            {
                return null;
            }
            return cache_Mad.msgs[msgnum];
        }
        /// <summary>
        /// Flags the entry with this UID as redownload, so the account's next poll fetches it again
        /// with a new Message-ID. The history is written back even when no entry matches.
        /// </summary>
        public void redownload_Message_already_downloaded(string AccountID, string UID)
        {
            if (cache_Mad == null || AccountID != cache_Mad.AccountID)
            {
                cache_Mad = new cMessages_already_downloaded(AccountID);
                cache_Mad.Read_from_file();
            }

            // UIDs are compared exactly; only the first matching entry is flagged.
            cMessage_already_downloaded mad = cache_Mad.msgs.Find(m => m.UID == UID);
            if(mad != null)
            {
                mad.redownload = true;
            }
            cache_Mad.Write_to_file();
        }
        /// <summary>
        /// Moving Last_download back by one day makes every account whose Schedule_secs is 86400 or
        /// less due on the next scheduling pass. Disabled accounts and accounts outside their work
        /// hours are still skipped.
        /// </summary>
        public void TriggerAll()
        {
            POPconLogWriter.debuglog("WCF Trigger()");
            foreach (cPOP3_IMAP_Properties prop in Config.POP3_IMAP_Hosts)
            {
                prop.Last_download = DateTime.Now.AddDays(-1);
            }
        }
        /// <summary>
        /// Like TriggerAll, but only for the first account with this ID; an unknown ID changes
        /// nothing.
        /// </summary>
        public void Trigger(string AccountID)
        {
            POPconLogWriter.debuglog("WCF Trigger(" + AccountID + ")");
            foreach (cPOP3_IMAP_Properties prop in Config.POP3_IMAP_Hosts)
            {
                if (prop.AccountID == AccountID)
                {
                    prop.Last_download = DateTime.Now.AddDays(-1);
                    break;
                }
            }
        }
        /// <summary>
        /// Requires Start_Threads to have created AV_Worker already.
        /// </summary>
        public string get_av_version()
        {
            return AV_Worker.GetCurrentVersion();
        }
        #endregion

        #region Program Operation

        #region Utility functions

        /// <summary>
        /// Writes every .NET Framework entry under the NDP key, read from the 32-bit registry view,
        /// to the debug log for support purposes. Any failure, including a missing NDP key, ends
        /// the listing with one debug line.
        /// </summary>
        private static void DebugListDotNetVersion()
        {
            POPconLogWriter.debuglog("Finding installed .NET versions:");
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey ndpKey = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
                {
                    foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                    {
                        if (versionKeyName.StartsWith("v"))
                        {
                            RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                            string version = (string)versionKey.GetValue("Version", "");
                            string sp = versionKey.GetValue("SP", "").ToString();
                            string install = versionKey.GetValue("Install", "").ToString();
                            // A key with Install set to "1" is logged with its version only;
                            // otherwise, if a Version value exists, the key is logged with its
                            // version and service pack. Sub-keys are listed afterwards in either
                            // case.
                            if (!string.IsNullOrEmpty(install) && install == "1")
                            {
                                POPconLogWriter.debuglog(versionKeyName + " " + version);
                            }
                            else if (!string.IsNullOrEmpty(version))
                            {
                                POPconLogWriter.debuglog(versionKeyName + " " + version + " SP" + sp);
                            }

                            foreach (string subKeyName in versionKey.GetSubKeyNames())
                            {
                                DebugListDotNetVersionSubKeys(versionKey, subKeyName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                POPconLogWriter.debuglog("Error finding installed .NET versions: " + ex.ToString());
            }
        }

        /// <summary>
        /// Logs the sub-key's full registry path with its version and service pack, and skips
        /// sub-keys that have no Version value.
        /// </summary>
        private static void DebugListDotNetVersionSubKeys(RegistryKey parentKey, string subkeyName)
        {
            using (RegistryKey subKey = parentKey.OpenSubKey(subkeyName))
            {
                string version = (string)subKey.GetValue("Version", "");
                if (!string.IsNullOrEmpty(version))
                {
                    string sp = subKey.GetValue("SP", "").ToString();
                    POPconLogWriter.debuglog(parentKey.Name + "\\" + subkeyName + " " + version + " SP" + sp);
                }
            }
        }

        /// <summary>
        /// Looks through the installer dependency keys for a display name containing "Visual C++",
        /// "Redistributable", "x64" and "2015-". Other Visual C++ redistributables it finds go to
        /// the debug log prefixed with "---". Returns false when the key is missing, nothing
        /// matches or any exception occurs.
        /// </summary>
        public static bool IsVC2017Redistx64installed()
        {
            POPconLogWriter.debuglog("Finding installed VC++ 2017 Redist x64:");
            try
            {
                string dbkud = @"SOFTWARE\Classes\Installer\Dependencies";
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(dbkud))
                {

                    if (key == null)
                    {
                        POPconLogWriter.debuglog("VC++ 2017 Redist x64 is NOT installed");
                        return false;
                    }

                    // Sub-key names containing "dotnet" or "microsoft", compared in lower case,
                    // are skipped without opening them.
                    foreach (var keyName in key.GetSubKeyNames().Where(p => !p.ToLower().Contains("dotnet") && !p.ToLower().Contains("microsoft")))
                    {
                        using (RegistryKey dkey = Registry.LocalMachine.OpenSubKey(dbkud + "\\" + keyName))
                        {
                            // Keys without a DisplayName value are skipped; the first matching
                            // name ends the search with true.
                            string cur = dkey.GetValue("DisplayName")?.ToString();
                            if (string.IsNullOrEmpty(cur))
                                continue;
                            if (cur.Contains("Visual C++") && cur.Contains("Redistributable") && cur.Contains("x64") && cur.Contains("2015-"))
                            {
                                POPconLogWriter.debuglog("Necessary VC++ Redist IS installed: " + cur);
                                return true;
                            }
                            else if (cur.Contains("Visual C++") && cur.Contains("Redistributable"))
                            {
                                POPconLogWriter.debuglog("---" + cur);
                            }
                        }
                    }
                }
                POPconLogWriter.debuglog("VC++ 2017 Redist x64 is NOT installed");
            }
            catch (Exception ex)
            {
                POPconLogWriter.debuglog("Error finding installed VC++ 2017 Redist x64: " + ex.ToString());
            }
            return false;
        }

        #endregion



        /// <summary>
        /// Main scheduler loop on its own thread. It keeps the WCF host alive, runs housekeeping on
        /// fixed intervals, and hands work to thread-pool workers through
        /// GetThreadNumber_and_add_to_list and Worker_thread until P_shutdownEventMain is set. It
        /// never waits for workers; each worker frees its own slot. An exception outside the inner
        /// try, such as one from License or the settings reload, leaves the loop through the outer
        /// catch and ends scheduling while the process keeps running.
        /// </summary>
        public void ServiceMain()
        {
            POPconLogWriter.debuglog("ServiceMain");

            try
            {
                // Only the two WaitOne calls near the end of a pass set this; the loop is left
                // through those breaks.
                bool shutdown = false;

                if(WCFserviceHost != null)
                {
                    WCFserviceHost.Close();
                }
                // Opened before the startup checks, so admin clients can connect while those run.
                WCFserviceHost = new ServiceHost(typeof(PService));
                WCFserviceHost.Open();

                // All interval timestamps start now, so the first license revalidation, trial
                // warning, pruning, pickup scan and retry scan each come only after a full
                // interval.
                DateTime lastWCFservice = DateTime.Now;
                DateTime lastTimeCheck = DateTime.Now;
                DateTime lastJobCheck = DateTime.Now;
                DateTime lastJobPickup = DateTime.Now;
                DateTime lastRetryPickup = DateTime.Now;

                DateTime last_remove_old_entries = DateTime.Now;

                // Replaces the instance from the field initializer with the one stored on file,
                // pruned before any worker starts.
                known_MessageIDs = new cknown_MessageIDs();
                known_MessageIDs.Read_from_file();
                known_MessageIDs.remove_old_entries();
                // The first online license check runs before any mail work, and its 40-hour timer
                // starts from here.
                License.Validate_license_online();
                DateTime lastCheckLicense = DateTime.Now;

                DebugListDotNetVersion();

                // A missing runtime is only logged; the service keeps running.
                if (!IsVC2017Redistx64installed())
                {
                    Log.Write(POPconLogWriter.IDS_VC2017REDISTNOTINSTALLED);
                }
                    while (true)
                {
                    // The reload happens at the start of a pass while workers may still be reading
                    // Config, because the same object is reloaded.
                    if (Distribution_Reread_Settings)
                    {
                        POPconLogWriter.debuglog("POPconAdmin tells us to re-read settings");
                        Config.LoadSettings(true);
                        Config.Set_Logwriter_Config(Log);
                        Distribution_Reread_Settings = false;
                    }

                    // Online revalidation every 40 hours; each timestamp below is reset only when
                    // its action has run.
                    if ((DateTime.Now - lastCheckLicense).TotalHours > 40)
                    {
                        License.Validate_license_online();
                        lastCheckLicense = DateTime.Now;
                    }

                    // Trial warning check every 5 minutes.
                    if ((DateTime.Now - lastTimeCheck).TotalMinutes > 5)
                    {
                        License.Maybe_warn_about_5_days_trial_left();
                        lastTimeCheck = DateTime.Now;
                    }

                    // Message-ID pruning and saving every 15 minutes, so a crash loses at most
                    // that span of delivery records.
                    if ((DateTime.Now - last_remove_old_entries).TotalMinutes > 15)
                    {
                        known_MessageIDs.remove_old_entries();
                        known_MessageIDs.Write_to_file();
                        last_remove_old_entries = DateTime.Now;
                    }

                    // lastWCFservice is reset at the end of every pass, so the 5-minute test only
                    // fires when a single pass took longer than that, for example after the
                    // machine resumed from sleep. A missing or faulted host is rebuilt on any
                    // pass. If rebuilding fails, the host stays null and the next pass tries
                    // again.
                    if ((DateTime.Now - lastWCFservice).TotalMinutes > 5 || WCFserviceHost == null || WCFserviceHost.State == CommunicationState.Faulted)
                    {
                        POPconLogWriter.debuglog("Recreating service host because comm state faulted or longer than 5 minutes out sleeping");
                        try
                        {
                            if (WCFserviceHost != null)
                            {
                                WCFserviceHost.Close();
                            }
                            WCFserviceHost = new ServiceHost(typeof(PService));
                            WCFserviceHost.Open();
                        }
                        catch (Exception ex)
                        {
                            WCFserviceHost = null;
                            POPconLogWriter.exceptionlog("Exception recreating wcf service after sleeping: " + ex.ToString());
                        }
                    }
                    lastWCFservice = DateTime.Now;

                    // Without a PRO license, Max_Threads in the running Config is set to 1 on
                    // every pass, so only one account or folder is worked on at a time.
                    if (!License.Licensed_as_PRO())
                    {
                        Config.Max_Threads = 1;
                    }

                    #region Abarbeiten der POP3 Hosts

                    try
                    {
                        // All slots are busy: the loop waits 5 seconds when several slots exist or
                        // 0.3 seconds with one, then starts a new pass. The shutdown event is
                        // checked only by the waits at the end of a pass.
                        if (curThreads.Count() >= Config.Max_Threads)
                        {
                            // no more threads available
                            if (Config.Max_Threads > 1)
                                Thread.Sleep(5000);
                            else
                                Thread.Sleep(300);
                            continue;
                        }

                        // Every 15 seconds, unless a pickup worker is already running, each *.eml
                        // in the pickup folder next to the executable is renamed to name.eml.msg.
                        // A file still held open elsewhere fails to move, is logged, and is tried
                        // again 15 seconds later. The continue starts a new pass, so the slot
                        // limit is checked before anything else is scheduled.
                        if ((DateTime.Now - lastJobPickup).TotalSeconds > 15)
                        {
                            lastJobPickup = DateTime.Now;
                            if (!curThreads.Exists(r => r.account_id == "pickup_folder"))
                            {
                                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                folder += "\\pickup";
                                Directory.CreateDirectory(folder);
                                DirectoryInfo d = new DirectoryInfo(folder);
                                foreach (FileInfo f in d.GetFiles("*.eml"))
                                {
                                    string newfilename = folder + "\\" + f.Name + ".msg";
                                    // An existing name.eml.msg means an earlier copy with that
                                    // name has not been processed yet; the new .eml waits for a
                                    // later scan.
                                    if (!File.Exists(newfilename))
                                    {
                                        POPconLogWriter.debuglog("Found: " + f.FullName + " -> " + newfilename);
                                        try
                                        {
                                            File.Move(f.FullName, newfilename);
                                        }
                                        catch (Exception ex)
                                        {
                                            POPconLogWriter.debuglog("Exception when moving this file: " + ex.Message.ToString());
                                        }
                                    }
                                }
                                // Also counts .msg files left by earlier scans, for example ones a
                                // previous pickup worker could not delete.
                                if (Directory.GetFiles(folder, "*.msg").Count() > 0)
                                {
                                    ThreadParameters p = GetThreadNumber_and_add_to_list(null);
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(Worker_thread), p);
                                    continue;
                                }
                            }
                        }

                        // Every SMTP_retry_time minutes, unless a retry worker is running, a retry
                        // worker starts when the retry folder holds any *.eml. Orphaned queue
                        // files moved there by workers also end up in this folder.
                        if ((DateTime.Now - lastRetryPickup).TotalMinutes > Config.SMTP_retry_time)
                        {
                            lastRetryPickup = DateTime.Now;
                            if (!curThreads.Exists(r => r.account_id == "retry_folder"))
                            {
                                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                folder += "\\retry";
                                Directory.CreateDirectory(folder);
                                if (Directory.GetFiles(folder, "*.eml").Count() > 0)
                                {
                                    ThreadParameters p = GetThreadNumber_and_add_to_list(null, true);
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(Worker_thread), p);
                                    continue;
                                }
                            }
                        }

                        // lastJobCheck is set only once before the loop, so this 3-second wait
                        // holds back account polling only during the first 15 seconds after start.
                        if ((DateTime.Now - lastJobCheck).TotalSeconds < 15)
                        {
                            Thread.Sleep(3000);
                            continue;
                        }

                        // Starts due accounts one per iteration until the slots are full. Each
                        // time it picks the enabled account with the oldest Last_download that is
                        // inside its work hours, has no worker running and whose Schedule_secs has
                        // passed. Example: with two free slots and A polled 10 minutes ago, B 20
                        // minutes ago, both on a 5-minute schedule, B starts first and A half a
                        // second later.
                        do
                        {
                            if (curThreads.Count() >= Config.Max_Threads)
                            {
                                break;
                            }
                            // Starting one day ahead lets any due account beat the initial value;
                            // prop_to_use stays null when no account is due.
                            DateTime latest_date = DateTime.Now.AddDays(1);
                            cPOP3_IMAP_Properties prop_to_use = null;
                            foreach (cPOP3_IMAP_Properties prop in Config.POP3_IMAP_Hosts)
                            {
                                if (prop.Is_enabled)
                                {
                                    // Both ends are compared against the time of day, and the
                                    // window does not wrap past midnight. With 22:00 to 06:00, the
                                    // time 23:00 is not before 22:00 but is after 06:00, so it is
                                    // skipped; such an account is never polled.
                                    if (prop.Limit_to_workhours)
                                    {
                                        if (DateTime.Now.TimeOfDay < new TimeSpan(prop.Workhour_start_hour, prop.Workhour_start_minutes, 0))
                                        {
                                            continue;
                                        }
                                        if (DateTime.Now.TimeOfDay > new TimeSpan(prop.Workhour_end_hour, prop.Workhour_end_minutes, 0))
                                        {
                                            continue;
                                        }
                                    }
                                    string this_account_id = prop.AccountID;
                                    if (!curThreads.Exists(r => r.account_id == this_account_id))
                                    {
                                        // Due means at least Schedule_secs since the last launch.
                                        // Among due accounts only a strictly earlier Last_download
                                        // replaces the current choice, so on a tie the account
                                        // listed first wins.
                                        if ((DateTime.Now - prop.Last_download).TotalSeconds >= prop.Schedule_secs && prop.Last_download < latest_date)
                                        {
                                            latest_date = prop.Last_download;
                                            prop_to_use = prop;
                                        }
                                    }
                                }
                            }
                            if (prop_to_use == null)
                            {
                                break;
                            }
                            // Stamping the time at launch makes the next run due Schedule_secs
                            // after this start, however long the download takes.
                            prop_to_use.Last_download = DateTime.Now;
                            ThreadParameters t = GetThreadNumber_and_add_to_list(prop_to_use);
                            ThreadPool.QueueUserWorkItem(new WaitCallback(Worker_thread), t);

                            // Waits half a second between launches; a set shutdown event ends this
                            // loop and, just below, the main loop.
                            shutdown = P_shutdownEventMain.WaitOne(new TimeSpan(0, 0, 0, 0, 500), true);
                        } while (!shutdown);

                        // When no account is due, the loop falls through to a 5-second wait before
                        // the next pass.
                        if (shutdown)
                            break;

                        // wait at least 5 seconds
                        shutdown = P_shutdownEventMain.WaitOne(new TimeSpan(0, 0, 0, 5, 0), true);

                        if (shutdown)
                            break;

                    }
#pragma warning disable CA1031 // Do not catch general exception types
                    catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
                    {
                        // An error in a pass is logged and the next pass starts; slots taken
                        // before the error stay with their workers, which release them.
                        POPconLogWriter.exceptionlog("Exception in main loop: " + ex.ToString());
                    }

                    #endregion
                }
                // Reached only after shutdown. The record is pruned and saved once more, so
                // deliveries since the last 15-minute save are kept.
                known_MessageIDs.remove_old_entries();
                known_MessageIDs.Write_to_file();
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
            {
                POPconLogWriter.exceptionlog("Exception in ServiceMain: " + ex.ToString());
            }
            POPconLogWriter.debuglog("Exiting main loop");
        }

        /// <summary>
        /// Takes the lowest free slot number, starting at 1, and adds it to curThreads under
        /// lock_ct before the worker is queued, so the main loop sees the account or folder as busy
        /// at once. Example: with slots 1 and 3 taken, 1 is found in use, 2 is free and is
        /// returned. A null account marks a folder worker, tagged by retry_not_pickup. The number
        /// also names the worker's queue folder queue\&lt;n&gt; and its log letter.
        /// </summary>
        private ThreadParameters GetThreadNumber_and_add_to_list(cPOP3_IMAP_Properties account, bool retry_not_pickup = false)
        {
            int ThreadID = 1;

            ThreadParameters tp = new ThreadParameters();

            lock (this.lock_ct)
            {
                bool found;

                // The scan restarts from the top after each hit because the list is unordered;
                // with k slots taken it runs at most k+1 times.
                do
                {
                    found = false;
                    foreach (ThreadParameters p in curThreads)
                    {
                        if (p.thread_number == ThreadID)
                        {
                            found = true;
                            ThreadID++;
                            break;
                        }
                    }
                }
                while (found);

                // Each slot carries the account, the folder flag, the tag tested by ServiceMain
                // and the running Config.
                tp.thread_number = ThreadID;
                tp.account = account;
                tp.retry_not_pickup = retry_not_pickup;
                if (account == null)
                {
                    if (retry_not_pickup)
                        tp.account_id = "retry_folder";
                    else
                        tp.account_id = "pickup_folder";
                }
                else
                    tp.account_id = account.AccountID;
                tp.config = Config;
                curThreads.Add(tp);
            }

            POPconLogWriter.debuglog(string.Format("--Starting thread {0} --", ThreadName_from_number(ThreadID)));
            return tp;
        }

        /// <summary>
        /// Called from Worker_thread's finally block, so the slot is freed whether the worker
        /// finishes or throws. Single needs exactly one match, which the unique numbering provides.
        /// </summary>
        private void Remove_Thread_number_from_list(int thread_number)
        {
            POPconLogWriter.debuglog(string.Format("--Ending thread {0} --", ThreadName_from_number(thread_number)));
            lock (this.lock_ct)
            {
                ThreadParameters p = this.curThreads.Single(r => r.thread_number == thread_number);
                curThreads.Remove(p);
            }
        }

        /// <summary>
        /// Maps slot 1 to "A", 2 to "B" and so on; only 1 to 26 are valid, and a larger number
        /// makes Substring throw.
        /// </summary>
        private static string ThreadName_from_number(int ThreadID)
        {
            return "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Substring(ThreadID - 1, 1);
        }

        /// <summary>
        /// Work for one slot. It collects messages from the slot's account, the retry folder or the
        /// pickup folder into New_Prepared_Queue, then runs anti-spam, antivirus, distribution
        /// rules and archiving on that list, and finally delivers over SMTP. A QueuedEmail's done
        /// flag marks it finished. The SMTP loop keeps taking the first entry not done, and
        /// postmaster notices created along the way are appended to the same list and sent in the
        /// same run.
        /// </summary>
        private void Worker_thread(object obj)
        {
            // The slot number also names this thread and the queue folder the worker uses.
            int thread_number = ((ThreadParameters)obj).thread_number;
            try
            {
                List<QueuedEmail> New_Prepared_Queue = new List<QueuedEmail>();

                cPOP3_IMAP_Properties account = ((ThreadParameters)obj).account;

                Thread.CurrentThread.Name = ThreadName_from_number(thread_number);

                string threadname = "";
                if (account == null)
                {
                    threadname = "Pickup folder";
                    if (((ThreadParameters)obj).retry_not_pickup)
                    {
                        threadname = "Retry folder";
                    }
                }
                else
                {
                    threadname = account.Displayname;
                }
                // Log entries 210 and 209 mark the start and end of the run with the account's
                // display name or the folder name.
                Log.Write(210, threadname);

                Program_Versionstring = "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);


                POPconLogWriter.debuglog("starting thread " + thread_number.ToString() + ": " + threadname + " on POPcon " + Program_Versionstring);

                // Only the worker holding slot n writes to queue\n, so any file found there now
                // was left by an earlier run. Such files go to the retry folder before new mail is
                // downloaded into the queue folder.
                if (account != null)
                {
                    string queuefolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    queuefolder += "\\queue";
                    Directory.CreateDirectory(queuefolder);
                    queuefolder += "\\" + thread_number.ToString();
                    Directory.CreateDirectory(queuefolder);

                    string retryfolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    retryfolder += "\\retry";
                    Directory.CreateDirectory(retryfolder);

                    DirectoryInfo d = new DirectoryInfo(queuefolder);
                    foreach (FileInfo f in d.GetFiles("*.*"))
                    {
                        string newfilename = retryfolder + "\\" + f.Name;
                        // On a name clash the file gets a random name ending in .msg. If moving
                        // fails, the file is deleted, and a failed delete is ignored.
                        if (File.Exists(newfilename))
                        {
                            newfilename = retryfolder + "\\" + Path.GetRandomFileName() + ".msg";
                        }
                        POPconLogWriter.debuglog("moving orphaned queued msg file " + f.FullName + " to " + newfilename);
                        try
                        {
                            File.Move(f.FullName, newfilename);
                        }
                        catch
                        {
                            POPconLogWriter.debuglog("failed moving orphaned queued msg file " + f.FullName + " to " + newfilename);
                            try
                            {
                                File.Delete(f.FullName);
                            }
                            catch { }
                        }
                    }

                    New_Prepared_Queue.AddRange(Process_POPIMAP(account, thread_number));
                    Thread.Sleep(100);
                }
                else
                {
                    // The original retry file is deleted once Import_File returns, even when it
                    // returned null. Only an exception, such as a malformed X-POPcon-NextRetry
                    // header, leaves the file for a later retry worker.
                    if (((ThreadParameters)obj).retry_not_pickup)
                    {
                        string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        folder += "\\retry";
                        Directory.CreateDirectory(folder);
                        string[] files = Directory.GetFiles(folder, "*.eml");
                        // Log entry 275 reports how many retry files were found.
                        if (files.Count() > 0)
                            Log.Write(275, files.Count().ToString());
                        foreach (string f in files)
                        {
                            try
                            {
                                QueuedEmail q = Import_File(f, thread_number);
                                if (q != null)
                                {
                                    New_Prepared_Queue.Add(q);
                                }
                                File.Delete(f);
                            }
#pragma warning disable CA1031 // Do not catch general exception types
                            catch
#pragma warning restore CA1031 // Do not catch general exception types
                            {
                            }
                        }
                    }
                    else
                    {
                        // Pickup works the same way on the *.msg files claimed by ServiceMain,
                        // except that Import_File is called outside the try here; only the delete
                        // is guarded.
                        string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        folder += "\\pickup";
                        Directory.CreateDirectory(folder);
                        string[] files = Directory.GetFiles(folder, "*.msg");
                        if (files.Count() > 0)
                            Log.Write(261, files.Count().ToString());

                        foreach (string f in files)
                        {
                            QueuedEmail q = Import_File(f, thread_number);
                            if (q != null)
                            {
                                New_Prepared_Queue.Add(q);
                            }
                            try
                            {
                                File.Delete(f);
                            }
#pragma warning disable CA1031 // Do not catch general exception types
                            catch
#pragma warning restore CA1031 // Do not catch general exception types
                            {
                            }
                        }
                    }
                }

                #region Anti-Spam
                // Anti-spam runs only with a PRO license, anti-spam enabled and at least one
                // message collected. Check_Messages_for_Spam can mark a message as spam, tag or
                // redirect it, or set done to drop it.
                if (License.Licensed_as_PRO())
                {
                    if (Config.Enable_Antispam && New_Prepared_Queue.Count > 0)
                    {
                        Check_Messages_for_Spam(New_Prepared_Queue);
                        Thread.Sleep(100);
                    }
                }
                #endregion

                #region Antivirus

                // Scanning needs a PRO license and Enable_Antivirus other than 0. When
                // Licensestate() is 2 and AV_end_date has passed, the whole batch goes on
                // unscanned after log entry 280.
                if (License.Licensed_as_PRO() && Config.Enable_Antivirus != 0 && New_Prepared_Queue.Count > 0)
                {
                    Log.Write(257);

                    if (License.Licensestate() == 2 && License.AV_end_date < DateTime.Now)
                    {
                        POPconLogWriter.debuglog("AV expired: " + License.AV_end_date);
                        Log.Write(280);
                    }
                    else
                    {
                        // The bound is re-read on every iteration, so badmail notices appended in
                        // case 0 are scanned as well when the loop reaches them.
                        for (int i = 0; i < New_Prepared_Queue.Count; i++)
                        {
                            Log.Write(260, (i + 1).ToString());

                            bool safe = false;
                            string result = "";

                            // Scan_File reports through safe and result. Only when safe comes back
                            // true is the message handled by AV_Deliver_or_Divert below, with
                            // result logged next to subject and sender; false lets it pass
                            // unchanged after log entry 259.
                            AV_Worker.Scan_File(New_Prepared_Queue[i].filename, ref P_shutdownEventMain, out safe, out result);
                            Thread.Sleep(100);

                            if (!safe)
                            {
                                Log.Write(259);
                                continue;
                            }

                            Log.Write(258, result, New_Prepared_Queue[i].Subject, New_Prepared_Queue[i].sender);

                            // Case 0 moves the file to badmail and drops it from delivery,
                            // optionally notifying the postmaster. Case 1 redirects it to
                            // Virus_Operator. Case 3 deletes it. Case 2 and any other value
                            // deliver it unchanged.
                            switch (Config.AV_Deliver_or_Divert)
                            {
                                case 0:
                                    string movedto = New_Prepared_Queue[i].Move_to_Badmail();

                                    Log.Write(250);
                                    if (Config.inform_postmaster_badmail)
                                    {
                                        // inform postmaster
                                        Dictionary<string, string> reps = new Dictionary<string, string>();
                                        // Placeholders that Import_File fills into the
                                        // badmail.email template. $reason$ is the resource string
                                        // str258 formatted with the three values logged above, and
                                        // $filename$ is the path Move_to_Badmail returned.
                                        reps.Add("$postmaster$", Config.Postmaster);
                                        reps.Add("$notificationsender$", Config.NotificationSender);
                                        reps.Add("$curdate$", Email_Utilities.GetRFC822Date(DateTime.Now));
                                        reps.Add("$computername$", Environment.MachineName);
                                        reps.Add("$reason$", string.Format(POPconService.Resources.Strings.str258, result, New_Prepared_Queue[i].Subject, New_Prepared_Queue[i].sender));
                                        reps.Add("$filename$", movedto);

                                        // The template name is a relative path resolved against
                                        // the process's current directory. Import_File queues a
                                        // filled-in copy, and the notice gets the postmaster as
                                        // its only recipient.
                                        QueuedEmail q = Import_File("badmail.email", thread_number, reps);
                                        if (q != null)
                                        {
                                            q.recipients = Config.Postmaster;
                                            New_Prepared_Queue.Add(q);
                                        }
                                    }
                                    // done keeps the message out of archiving and sending.
                                    New_Prepared_Queue[i].done = true;
                                    New_Prepared_Queue[i].Delete_File();

                                    break;
                                case 1:
                                    // forward to operator
                                    Log.Write(251, Config.Virus_Operator);
                                    // Redirecting replaces every original recipient with
                                    // Virus_Operator.
                                    New_Prepared_Queue[i].recipients = Config.Virus_Operator;
                                    break;
                                case 3:
                                    // just delete it
                                    New_Prepared_Queue[i].done = true;
                                    New_Prepared_Queue[i].Delete_File();
                                    Log.Write(249);
                                    break;
                                case 2:
                                    /* nothing special here, just transfer the virus
                                     * for information and testing purposes */
                                    break;
                            }
                        }
                    }
                }
                #endregion

                #region SMTP

                // When nothing was collected, no SMTP connection is made. Log entry 234 names the
                // server and its resolved IPv4 address.
                if (New_Prepared_Queue.Count > 0)
                {
                    Log.Write(234, Config.SMTP_Server, Seldenix.Utilities_DNS.Get_IPv4_from_Hostname(Config.SMTP_Server));

                    // Distribution rules (PRO only) run on each message in turn. Apply receives
                    // tNew_Prepared_Queue and can append generated messages to it; returning true
                    // stops further rules, but only when the rule also produced a log line. The
                    // original message is appended after whatever its rules generated.
                    if (License.Licensed_as_PRO())
                    {
                        bool rule_triggered = false;
                        List<QueuedEmail> tNew_Prepared_Queue = new List<QueuedEmail>();
                        foreach (QueuedEmail prepmail in New_Prepared_Queue)
                        {
                            bool rule_mail_triggered = false;
                            foreach (cDisRule rule in Config.Rules)
                            {
                                string logline = "";
                                bool dontapplynext = rule.Apply(prepmail, out logline, tNew_Prepared_Queue);

                                if (logline != "")
                                {
                                    // Log entry 278 is written once per batch and 279 once per
                                    // message, before the first rule line that concerns it.
                                    if (!rule_triggered)
                                        Log.Write(278);
                                    rule_triggered = true;

                                    if (!rule_mail_triggered)
                                        Log.Write(279, prepmail.sender, prepmail.recipients, prepmail.Subject);
                                    rule_mail_triggered = true;

                                    Log.Write(logline);

                                    if (dontapplynext)
                                        break;
                                }
                            }
                            // later rules might change the mail, so use this seperated list
                            tNew_Prepared_Queue.Add(prepmail);
                        }

                        // The rule output, including generated messages, replaces the batch.
                        New_Prepared_Queue = new List<QueuedEmail>();
                        New_Prepared_Queue.AddRange(tNew_Prepared_Queue);
                    }

                    // Archiving runs only when at least one message is neither spam nor done, so a
                    // batch made up only of spam is not archived even with ArchiveDontArchiveSpam
                    // off. Inside, spam is skipped only when that option is set.
                    int nonspamcount = 0;
                    // archive
                    foreach (QueuedEmail prepmail in New_Prepared_Queue)
                    {
                        if (((prepmail.Is_Spam == false) && (prepmail.done == false)))
                        {
                            nonspamcount++;
                        }
                    }
                    if (nonspamcount > 0 && Config.ArchiveMode != 0)
                    {
                        Log.Write(262, nonspamcount.ToString());
                        foreach (QueuedEmail prepmail in New_Prepared_Queue)
                        {
                            if (Config.ArchiveDontArchiveSpam && prepmail.Is_Spam)
                                continue;

                            if (prepmail.done)
                                continue;

                            string targetfolder = Config.ArchiveFolder;
                            // Mode 1 uses ArchiveFolder itself. Mode 2 adds a year-month subfolder
                            // and mode 3 a year-month-day subfolder, with month and day padded to
                            // two digits (month 3 becomes "03"). Mode 4 adds one folder per
                            // account, or "manual" for pickup, retry and notice mail. Any other
                            // nonzero value uses ArchiveFolder itself.
                            switch (Config.ArchiveMode)
                            {
                                case 2:
                                    targetfolder += "\\" + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0');
                                    break;
                                case 3:
                                    targetfolder += "\\" + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + DateTime.Now.Day.ToString().PadLeft(2, '0');
                                    break;
                                case 4:
                                    if (prepmail.account != null)
                                        targetfolder += "\\" + prepmail.account.get_folder_safe_account_name_for_archive();
                                    else
                                        targetfolder += "\\manual";
                                    break;
                            }

                            prepmail.Copy_to_Archive(targetfolder);
                        }
                    }

                    // One SMTP client serves the whole batch. STARTTLS is not required but is used
                    // when possible if SMTP_AllowStartTLS is set. A configured Internal_source_IP
                    // other than the default becomes the client's local address.
                    MailMan mailer = new MailMan();
                    mailer.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                    mailer.ReadTimeout = 90;
                    mailer.SmtpHost = Config.SMTP_Server;
                    mailer.SmtpPort = Config.SMTP_Port;
                    mailer.StartTLS = false;
                    mailer.StartTLSifPossible = Config.SMTP_AllowStartTLS;
                    mailer.HeloHostname = Config.SMTP_HELO_Hostname;
                    if (Config.Internal_source_IP != "" && Config.Internal_source_IP != POPconConfiguration.SIP_DEFAULT)
                    {
                        mailer.ClientIpAddress = Config.Internal_source_IP;
                    }

                    int sendcount = 0;
                    while (true)
                    {
                        Thread.Sleep(10);

                        // The client is rebuilt whenever sendcount+1 is a multiple of 50, which
                        // opens a fresh SMTP session before about every 50th message that has
                        // recipients. sendcount grows only for messages with recipients, so while
                        // it stays at 49, 99 and so on, the rebuild repeats on every pass.
                        if ((sendcount + 1) % 50 == 0)
                        {
                            mailer.CloseSmtpConnection();
                            mailer = new MailMan();
                            mailer.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                            mailer.ReadTimeout = 90;
                            mailer.SmtpHost = Config.SMTP_Server;
                            mailer.SmtpPort = Config.SMTP_Port;
                            mailer.StartTLS = false;
                            mailer.StartTLSifPossible = Config.SMTP_AllowStartTLS;
                            mailer.HeloHostname = Config.SMTP_HELO_Hostname;
                            if (Config.Internal_source_IP != "" && Config.Internal_source_IP != POPconConfiguration.SIP_DEFAULT)
                            {
                                mailer.ClientIpAddress = Config.Internal_source_IP;
                            }
                        }

                        // Takes the first entry not yet done; the loop ends only once every entry
                        // in the list is done.
                        QueuedEmail prepmail = null;
                        foreach (QueuedEmail cur_prepmail in New_Prepared_Queue)
                        {
                            if (cur_prepmail.done)
                            {
                                continue;
                            }
                            else
                            {
                                prepmail = cur_prepmail;
                                break;
                            }
                        }
                        // An empty remainder, not a count, ends the send loop, so messages
                        // appended during sending are handled too.
                        if (prepmail == null)
                            break;



                        string cur_file = prepmail.filename;

                        Mime mime_to_send1 = new Mime();
                        mime_to_send1.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                        // If the file cannot be loaded or its headers cannot be applied, the
                        // message goes to badmail after log entry 273; the badmail folder next to
                        // the executable is created first.
                        try
                        {
                            mime_to_send1.LoadMimeFile(cur_file);
                            prepmail.Apply_Headers(mime_to_send1);
                        }
#pragma warning disable CA1031 // Do not catch general exception types
                        catch
#pragma warning restore CA1031 // Do not catch general exception types
                        {
                            Log.Write(273, cur_file);
                            // Badmail....
                            Directory.CreateDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\badmail");
                            Log.Write(250);
                            prepmail.Move_to_Badmail();
                            continue;
                        }

                        byte[] byte_mime_to_send = null;
                        try
                        {
                            // If the MIME bytes cannot be produced, the message is handled the
                            // same way, with " (mime part)" added to the logged file name.
                            byte_mime_to_send = mime_to_send1.GetMimeBytes();
                        }
#pragma warning disable CA1031 // Do not catch general exception types
                        catch
#pragma warning restore CA1031 // Do not catch general exception types
                        {
                            Log.Write(273, cur_file + " (mime part)");
                            // Badmail....
                            Directory.CreateDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\badmail");
                            Log.Write(250);
                            prepmail.Move_to_Badmail();
                            continue;
                        }
                        Log.Write(52, prepmail.sender);

                        bool AtleastOneRcptSucceeded = false;

                        // The recipients come from the queued message as the header reader,
                        // Forward_all_to, rules or the spam and virus handling left them. An empty
                        // list falls back to the postmaster.
                        List<string> Recipient_Mailaddresses_from_Mail = Email_Utilities.Parse_Mailaddresses_to_List(prepmail.recipients);
                        if (Recipient_Mailaddresses_from_Mail.Count < 1)
                        {
                            Log.Write(POPconLogWriter.IDS_NOLOCALRECIPIENTS);
                            Recipient_Mailaddresses_from_Mail.Add(Config.Postmaster);
                        }
                        // remove duplicates (happens if the To and Cc headers were set by Exchange to the same address)
                        Recipient_Mailaddresses_from_Mail = Recipient_Mailaddresses_from_Mail.Distinct().ToList();

                        POPconLogWriter.debuglog("remove recipients that already received this email...");

                        // Distinct compares strings exactly, so addresses differing only in letter
                        // case are both still here. Any recipient already recorded in
                        // known_MessageIDs with this Message-ID and subject is dropped, so a
                        // message fetched again is not delivered twice to the same address.
                        List<string> to_final = new List<string>();
                        foreach (string curr in Recipient_Mailaddresses_from_Mail)
                        {
                            if (known_MessageIDs.is_known(prepmail.Message_ID, curr, prepmail.Subject))
                            {
                                Log.Write(POPconLogWriter.IDS_ALREADYSENT2, prepmail.Message_ID, curr);
                                POPconLogWriter.debuglog("remove: " + curr);
                            }
                            else
                            {
                                to_final.Add(curr);
                                POPconLogWriter.debuglog("ok: " + curr);
                            }
                        }
                        Recipient_Mailaddresses_from_Mail.Clear();
                        Recipient_Mailaddresses_from_Mail.AddRange(to_final);

                        // Recipients matching the Filter_Recipient_Start regular expression are
                        // removed. Regex.IsMatch finds a match anywhere in the address, so the
                        // pattern needs its own ^ to test only the start.
                        if (Config.Enable_Filter_Recipient_Start)
                        {
                            List<string> dont_filter_rcpts = new List<string>();
                            foreach (string curr in Recipient_Mailaddresses_from_Mail)
                            {
                                // this matches if the start of the recipient mailaddress contains any of the 
                                // strings defined in the wildcard setting (e.g. only the manager)
                                if (Regex.IsMatch(curr, Config.Filter_Recipient_Start))
                                {
                                    POPconLogWriter.debuglog("remove because RegEx match: " + curr);
                                }
                                else
                                {
                                    dont_filter_rcpts.Add(curr);
                                }
                            }
                            Recipient_Mailaddresses_from_Mail.Clear();
                            Recipient_Mailaddresses_from_Mail.AddRange(dont_filter_rcpts);
                        }


                        // Drop_Recipients holds whole addresses compared without case; a match
                        // removes only that recipient.
                        if (Config.Enable_Drop_Recipients)
                        {
                            // filter list and remove the item - superfluous device copying
                            List<string> dont_drop_rcpts = new List<string>();
                            foreach (string curr in Recipient_Mailaddresses_from_Mail)
                            {
                                bool drop = false;
                                foreach (string drop_host in Config.Drop_Recipients)
                                {
                                    if (curr.ToLower() == drop_host.ToLower())
                                    {
                                        POPconLogWriter.debuglog("remove because in Drop_Recipients: " + curr);
                                        drop = true;
                                        break;
                                    }
                                }
                                if (!drop)
                                {
                                    dont_drop_rcpts.Add(curr);
                                }
                            }
                            Recipient_Mailaddresses_from_Mail.Clear();
                            Recipient_Mailaddresses_from_Mail.AddRange(dont_drop_rcpts);
                        }

                        // The whole address is lowercased even when no mapping applies. Mappings
                        // are applied one after another, so they chain: with old1→new1 and
                        // new1→new2, an address at old1 ends up at new2. The test is a plain
                        // substring, so a mapping also rewrites longer domains that begin with the
                        // old domain.
                        // The addresses as known_MessageIDs checked them, for those the replacement changes.
                        Dictionary<string, string> checked_address = new Dictionary<string, string>();
                        if (Config.Enable_DomainReplacement && Config.Exchanged_Domains.Count() > 0)
                        {
                            List<string> cur_rep = new List<string>();
                            foreach (string rcpt in Recipient_Mailaddresses_from_Mail)
                            {
                                string new_rcpt = rcpt.ToLower();
                                foreach (cExchanged_Domains dom in Config.Exchanged_Domains)
                                {
                                    new_rcpt = new_rcpt.Replace("@" + dom.OldDomain.ToLower(), "@" + dom.NewDomain.ToLower());
                                }
                                cur_rep.Add(new_rcpt);
                                // Maps each rewritten address back to the address as filtered
                                // above, so the success record stores the address that is_known
                                // checked.
                                checked_address[new_rcpt] = rcpt;
                            }
                            Recipient_Mailaddresses_from_Mail.Clear();
                            Recipient_Mailaddresses_from_Mail.AddRange(cur_rep);
                        }

                        // Counts messages that reached sending with at least one recipient; this
                        // count drives the rebuild every 50 above.
                        if (Recipient_Mailaddresses_from_Mail.Count > 0)
                        {
                            sendcount++;
                        }

                        // Holds the final target of each send attempt, so several unknown
                        // recipients rerouted to the same address get one copy.
                        List<string> already_sent = new List<string>();
                        foreach (string cur_recipient_orig in Recipient_Mailaddresses_from_Mail)
                        {
                            // cur_recipient may be rerouted below, while cur_recipient_orig keeps
                            // the address used for the success record.
                            string cur_recipient = cur_recipient_orig;

                            if (already_sent.Exists(s => s == cur_recipient))
                            {
                                POPconLogWriter.debuglog("Already sent to " + cur_recipient);
                                continue;
                            }

                            // For mail without an account (pickup, retry, notices), every address
                            // without an AD mailbox is rerouted. For account mail this happens
                            // only when the account has both Distribute and Reroute_unknown set.
                            // The target is the account's Reroute_unknown_to, or the postmaster
                            // when that is empty or there is no account.
                            if ((prepmail.account == null && Exchange_AD.Mailaddress_exists_in_AD_with_Mailbox(cur_recipient) == false) || (prepmail.account != null && prepmail.account.Distribute && prepmail.account.Reroute_unknown == true && Exchange_AD.Mailaddress_exists_in_AD_with_Mailbox(cur_recipient) == false))
                            {
                                string to = "";
                                if (prepmail.account != null)
                                {
                                    to = prepmail.account.Reroute_unknown_to;
                                }
                                if (to == "")
                                {
                                    to = Config.Postmaster;
                                }

                                Log.Write(POPconLogWriter.IDS_FORWARDEDTOUNKNOWN, cur_recipient, to);

                                POPconLogWriter.debuglog("Rerouting because account=" + (prepmail.account != null).ToString() + " and address not in AD");
                                cur_recipient = to;
                            }
                            else
                            {
                                Log.Write(POPconLogWriter.IDS_FORWARDEDTO, cur_recipient);
                            }

                            mailer.ClearSmtpSessionLog();
                            // Every recipient gets its own SMTP transaction with the same envelope
                            // sender and MIME bytes; the session log is cleared first, so the
                            // error parsed below belongs to this attempt only.
                            bool success = mailer.SendMimeBytes(prepmail.sender, cur_recipient, byte_mime_to_send);

                            if (!success)
                            {
                                // The first error answer in the session is matched below by
                                // substring against known server texts. The first branch that
                                // matches decides, so moving a text between lists changes how it
                                // is handled.
                                string errortext = Chilkat_Utilities.get_smtp_first_error_in_answers_from_mailman(mailer);

                                // With Allow_Internals_log set, the whole SMTP session goes to the
                                // debug log.
                                if (Config.Allow_Internals_log)
                                {
                                    POPconLogWriter.debuglog("SMTP log: " + mailer.SmtpSessionLog);
                                }

                                // Lost connection: the message goes to the retry folder, is marked
                                // done, its queue file is deleted, and the remaining recipients
                                // are not tried. Recipients that already succeeded are in
                                // known_MessageIDs, so a retried copy with the same Message-ID
                                // skips them.
                                if (errortext.IndexOf("[no connection]") >= 0)
                                {
                                    Log.Write(50, errortext);
                                    Log.Write(248);
                                    prepmail.Move_to_Retry();
                                    prepmail.done = true;
                                    prepmail.Delete_File();
                                    break;
                                }
                                else if (errortext.IndexOf("550 5.1.1") >= 0  // Outlook-ähnliche Lösung auch bei Sendmail...
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("User unknown") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("Recipient unknown") >= 0)
                                    || (errortext.IndexOf("550 5.7.1 Requested action not taken: mailbox not available") >= 0)
                                    || (errortext.IndexOf("550 Invalid recipient/sender mailing address") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("INVALID RECIPIENT") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Unable to relay for") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Relaying denied") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("Relaying denied") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("No such user") >= 0)
                                    || (errortext.IndexOf("550 5.5.0") >= 0 && errortext.IndexOf("no such recipient") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("No such recipient") >= 0)
                                    || (errortext.IndexOf("451 4.1.8") >= 0 && errortext.IndexOf("does not resolve") >= 0)

                                    // ISA-Server
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("is not a valid mailbox") >= 0)
                                    // Gateway/eTrust
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("eTrust SCM for SMTP") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("Unknown user") >= 0)
                                    || (errortext.IndexOf("551") >= 0 && errortext.IndexOf("This system is not configured to relay mail from") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("Recipient not allowed") >= 0)

                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("Recipient not accepted") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("Recipient rejected") >= 0)
                                    || (errortext.IndexOf("450") >= 0 && errortext.IndexOf("is temporarily unavailable, try later") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("cannot receive mail") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Unable to deliver to") >= 0)
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("rejected for policy reasons") >= 0)
                                    || (errortext.IndexOf("501") >= 0 && errortext.IndexOf("This system is not configured to relay mail from") >= 0)
                                    // Telekom
                                    || errortext.IndexOf("550 Blocked") >= 0
                                    || errortext.IndexOf("550 Recipient not here") >= 0
                                    || errortext.IndexOf("554 Recipient unknown") >= 0
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Unable to relay") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("Address unknown") >= 0)
                                    || errortext.IndexOf("550 Rule imposed mailbox access") >= 0
                                    || errortext.IndexOf("550 5.7.1 Unable to deliver to") >= 0  // Telekom SmarTrap....
                                    || (errortext.IndexOf("550 5.7") >= 0 && errortext.IndexOf("Unable to relay") >= 0)
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("Recipient address rejected") >= 0))
                                {
                                    // Recipient-level rejection: it is only logged, and the next
                                    // recipient is tried. If every recipient ends here, the
                                    // fallback after the loop redirects the message to the
                                    // postmaster.
                                    Log.Write(252, cur_recipient, errortext);
                                }
                                else if (errortext.IndexOf("501") >= 0 && errortext.IndexOf("Invalid Address") >= 0)
                                {
                                    // Invalid address: the message is moved to badmail, and a
                                    // notice is queued when inform_postmaster_badmail is set and
                                    // the message is not itself a warning. Unlike the other
                                    // badmail branches there is no break, so the remaining
                                    // recipients are still sent the bytes already loaded.
                                    Log.Write(252, cur_recipient, errortext);
                                    string mfbad = prepmail.Move_to_Badmail();
                                    Log.Write(250, mfbad);
                                    // The is_warning_or_error_mail check stops a failing notice or
                                    // redirected message from producing a notice of its own, so
                                    // failures cannot multiply.
                                    if ((prepmail.is_warning_or_error_mail == false) && (Config.inform_postmaster_badmail == true))
                                    {
                                        // inform postmaster
                                        Dictionary<string, string> reps_in_file = new Dictionary<string, string>();
                                        reps_in_file.Add("$postmaster$", Config.Postmaster);
                                        reps_in_file.Add("$notificationsender$", Config.NotificationSender);
                                        reps_in_file.Add("$curdate$", Email_Utilities.GetRFC822Date(DateTime.Now));
                                        reps_in_file.Add("$computername$", Environment.MachineName);
                                        reps_in_file.Add("$reason$", string.Format(POPconService.Resources.Strings.str252, cur_recipient, errortext));
                                        reps_in_file.Add("$filename$", mfbad);

                                        // The reason text is the resource string str252 formatted
                                        // with the recipient and the server's answer.
                                        QueuedEmail q = Import_File("badmail.email", thread_number, reps_in_file);

                                        if (q != null)
                                        {
                                            q.recipients = Config.Postmaster;
                                            New_Prepared_Queue.Add(q);
                                        }
                                    }
                                }
                                else if (errortext.IndexOf("553 5.1.8") >= 0
                                    || errortext.IndexOf("553 #5.1.8") >= 0
                                    || (errortext.IndexOf("550 Access denied") >= 0)    // Exchange
                                    || errortext.IndexOf("Sender address rejected") >= 0  // Lotus
                                    || errortext.IndexOf("554 5.1.0") >= 0  // Lotus
                                    || errortext.IndexOf("501 Blocked by Filter") >= 0  // Telekom
                                    || errortext.IndexOf("501 Syntax") >= 0
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("rejected for policy reasons") >= 0)
                                    || (errortext.IndexOf("553") >= 0 && errortext.IndexOf("not allowed") >= 0)
                                    )
                                {
                                    // Sender or submission rejected: badmail, an optional notice,
                                    // and no further recipients.
                                    Log.Write(266, errortext);
                                    string mfbad = prepmail.Move_to_Badmail();
                                    Log.Write(250, mfbad);

                                    if ((prepmail.is_warning_or_error_mail == false) && (Config.inform_postmaster_badmail == true))
                                    {
                                        // inform postmaster
                                        Dictionary<string, string> reps_in_file = new Dictionary<string, string>();
                                        reps_in_file.Add("$postmaster$", Config.Postmaster);
                                        reps_in_file.Add("$notificationsender$", Config.NotificationSender);
                                        reps_in_file.Add("$curdate$", Email_Utilities.GetRFC822Date(DateTime.Now));
                                        reps_in_file.Add("$computername$", Environment.MachineName);
                                        reps_in_file.Add("$reason$", string.Format(POPconService.Resources.Strings.str266, errortext));
                                        reps_in_file.Add("$filename$", mfbad);

                                        QueuedEmail q = Import_File("badmail.email", thread_number, reps_in_file);

                                        if (q != null)
                                        {
                                            q.recipients = Config.Postmaster;
                                            New_Prepared_Queue.Add(q);
                                        }
                                    }
                                    break;
                                }
                                else if (errortext.IndexOf("552 4.3.1") >= 0
                                    || errortext.IndexOf("552 Message size") >= 0
                                    || errortext.IndexOf("552 Exceeded maximum message size") >= 0  // Panda
                                    || errortext.IndexOf("550 5.7.1 Mail to big") >= 0  // Telekom
                                    || errortext.IndexOf("552 5.3.4 Message size exceeds") >= 0
                                    || errortext.IndexOf("550 5.7.1 Mail too big") >= 0
                                    || errortext.IndexOf("552 5.3.4 Error: message file too big") >= 0
                                    )
                                {
                                    // Too large: the file is moved with Move_to_Toolarge, a notice
                                    // from the toolarge.email template is queued when
                                    // inform_postmaster_toolarge is set, and no further recipients
                                    // are tried. This template gets no $reason$ placeholder.
                                    string mftoolarge = prepmail.Move_to_Toolarge();
                                    Log.Write(106, mftoolarge);

                                    if ((prepmail.is_warning_or_error_mail == false) && (Config.inform_postmaster_toolarge == true))
                                    {
                                        // inform postmaster
                                        Dictionary<string, string> reps_in_file = new Dictionary<string, string>();
                                        reps_in_file.Add("$postmaster$", Config.Postmaster);
                                        reps_in_file.Add("$notificationsender$", Config.NotificationSender);
                                        reps_in_file.Add("$curdate$", Email_Utilities.GetRFC822Date(DateTime.Now));
                                        reps_in_file.Add("$computername$", Environment.MachineName);
                                        reps_in_file.Add("$filename$", mftoolarge);

                                        QueuedEmail q = Import_File("toolarge.email", thread_number, reps_in_file);

                                        if (q != null)
                                        {
                                            q.recipients = Config.Postmaster;
                                            New_Prepared_Queue.Add(q);
                                        }
                                    }
                                    break;
                                }
                                else if (errortext.IndexOf("550 Your message was not delivered for policy reasons") >= 0  // Telekom
                                    || errortext.IndexOf("550 5.7.1 Rejected - message has spam signature") >= 0
                                    || errortext.IndexOf("421 4.1.0 Dropping connection due to an error on this server") >= 0 // Spamcheck
                                    || errortext.IndexOf("551 Receive of data is denied") >= 0 // Business-to-Business
                                    || errortext.IndexOf("500 One or more mail data lines were too long") >= 0 // Postfix
                                    || errortext.IndexOf("451 Requested action aborted: SMTP server looping detected") >= 0 // Postfix
                                    || errortext.IndexOf("552 saprouter:") >= 0
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("could not be processed") >= 0)
                                    || (errortext.IndexOf("451") >= 0 && errortext.IndexOf("Virus") >= 0) // mail2web
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("Message is not RFC compliant") >= 0)    // GMX
                                    || (errortext.IndexOf("552") >= 0 && errortext.IndexOf("found inside") >= 0)    // GMX
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("Administrative prohibition") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("email was rejected") >= 0)
                                    || (errortext.IndexOf("550 5") >= 0 && errortext.IndexOf("violates our security policy") >= 0)
                                    || (errortext.IndexOf("5.7.1") >= 0 && errortext.IndexOf("violates our security policy") >= 0)
                                    || (errortext.IndexOf("554 5.7.1") >= 0 && errortext.IndexOf("appears to be unsolicited") >= 0)
                                    || (errortext.IndexOf("500") >= 0 && errortext.IndexOf("This email was rejected") >= 0)
                                    || (errortext.IndexOf("500") >= 0 && errortext.IndexOf("Message rejected") >= 0)
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("Too many Received: headers") >= 0)
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("######## INVALID RECIPIENT") >= 0) // 1und1
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("######## SPAM EMAIL NOT ACCEPTED") >= 0) // 1und1
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("spam rejection") >= 0)  // Scanmail/eTrust
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("invalid content") >= 0)  // Scanmail/eTrust
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("Invalid content") >= 0)  // Scanmail/eTrust
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("rejected due to") >= 0)  // Scanmail/eTrust
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("Invalid message Content") >= 0)  // Scanmail/eTrust
                                    || (errortext.IndexOf("554") >= 0 && errortext.IndexOf("Invalid message content") >= 0)  // Scanmail/eTrust
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("IP has been found on a block list") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("has been blocked by") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Blocked by") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("rejected due to content") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("rejected as spam") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Missing purported responsible address") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Sender ID (PRA)") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Rejected - listed") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Sender ID") >= 0 && errortext.IndexOf("Not Permitted") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Message rejected") >= 0)
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("blocked using") >= 0) // Unknown Server
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("External client with IP") >= 0) // Domino
                                    || (errortext.IndexOf("550 5.7.1") >= 0 && errortext.IndexOf("Mail from IP banned") >= 0) // Domino
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("MANUAL BLACKLIST") >= 0) // 1und1
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("BLOCKED IP") >= 0) // 1und1
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("SPOOFED IP") >= 0) // 1und1
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("SPOOFED DOMAIN") >= 0) // 1und1
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("SPF_FAIL") >= 0) // 1und1
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("DNS BLACKLIST") >= 0) // 1und1
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("DNS RHS BLACKLIST") >= 0) // 1und1
                                    || (errortext.IndexOf("550") >= 0 && errortext.IndexOf("SPAM EMAIL") >= 0) // 1und1
                                    || (errortext.IndexOf("554 5.7.1") >= 0 && errortext.IndexOf("Message cannot be accepted") >= 0)
                                    || (errortext.IndexOf("552 5.3.4") >= 0 && errortext.IndexOf("Header size exceeds fixed maximum") >= 0) // unknown server
                                    || (errortext.IndexOf("551") >= 0 && errortext.IndexOf("Receive of data is denied") >= 0) // Telekom
                                    || (errortext.IndexOf("552") >= 0 && errortext.IndexOf("Rejected by eTrust") >= 0) // Telekom
                                    || (errortext.IndexOf("552") >= 0 && errortext.IndexOf("Rejected by CA") >= 0) // Telekom
                                    || (errortext.IndexOf("Requested action not taken: message refused") >= 0 && errortext.IndexOf("message/partial") >= 0) // Virginmedia
                                    )
                                {
                                    // some policy
                                    Log.Write(59, errortext);

                                    // Content or policy rejection, including blocklisting of the
                                    // sending address: badmail, an optional notice with the
                                    // server's text as reason, and no further recipients.
                                    string mfbad = prepmail.Move_to_Badmail();
                                    Log.Write(250, mfbad);

                                    if ((prepmail.is_warning_or_error_mail == false) && (Config.inform_postmaster_badmail == true))
                                    {
                                        // inform postmaster
                                        Dictionary<string, string> reps_in_file = new Dictionary<string, string>();
                                        reps_in_file.Add("$postmaster$", Config.Postmaster);
                                        reps_in_file.Add("$notificationsender$", Config.NotificationSender);
                                        reps_in_file.Add("$curdate$", Email_Utilities.GetRFC822Date(DateTime.Now));
                                        reps_in_file.Add("$computername$", Environment.MachineName);
                                        reps_in_file.Add("$reason$", string.Format(POPconService.Resources.Strings.str59, errortext));
                                        reps_in_file.Add("$filename$", mfbad);

                                        QueuedEmail q = Import_File("badmail.email", thread_number, reps_in_file);

                                        if (q != null)
                                        {
                                            q.recipients = Config.Postmaster;
                                            New_Prepared_Queue.Add(q);
                                        }
                                    }
                                    break;
                                }
                                else if (errortext.IndexOf("Hop count exceeded") >= 0 || errortext.IndexOf("Too many hops") >= 0)
                                {
                                    // some policy
                                    Log.Write(59, errortext);

                                    // A mail loop reported by the server is handled exactly like a
                                    // policy rejection.
                                    string mfbad = prepmail.Move_to_Badmail();
                                    Log.Write(250, mfbad);

                                    if ((prepmail.is_warning_or_error_mail == false) && (Config.inform_postmaster_badmail == true))
                                    {
                                        // inform postmaster
                                        Dictionary<string, string> reps_in_file = new Dictionary<string, string>();
                                        reps_in_file.Add("$postmaster$", Config.Postmaster);
                                        reps_in_file.Add("$notificationsender$", Config.NotificationSender);
                                        reps_in_file.Add("$curdate$", Email_Utilities.GetRFC822Date(DateTime.Now));
                                        reps_in_file.Add("$computername$", Environment.MachineName);
                                        reps_in_file.Add("$reason$", string.Format(POPconService.Resources.Strings.str59, errortext));
                                        reps_in_file.Add("$filename$", mfbad);

                                        QueuedEmail q = Import_File("badmail.email", thread_number, reps_in_file);

                                        if (q != null)
                                        {
                                            q.recipients = Config.Postmaster;
                                            New_Prepared_Queue.Add(q);
                                        }
                                    }
                                    break;
                                }
                                else if (errortext.IndexOf("451 4.7.1 Please try again later") >= 0)
                                {
                                    // Temporary deferral: the message goes to the retry folder, as
                                    // for a lost connection.
                                    Log.Write(59, errortext);
                                    Log.Write(248);
                                    prepmail.Move_to_Retry();
                                    prepmail.done = true;
                                    prepmail.Delete_File();
                                    break;
                                }
                                else if (errortext.IndexOf("452 4.3.1 Insufficient system resources") >= 0 || (errortext.IndexOf("451") >= 0 && errortext.IndexOf("Temporary server error") >= 0))
                                {
                                    // Resource shortage or temporary server error on the receiving
                                    // side: the same retry handling.
                                    Log.Write(59, errortext);
                                    Log.Write(248);
                                    prepmail.Move_to_Retry();
                                    prepmail.done = true;
                                    prepmail.Delete_File();
                                    break;
                                }
                                else
                                {
                                    // Any other error: badmail, plus a postmaster notice for every
                                    // message that is not itself a warning, regardless of
                                    // inform_postmaster_badmail; no further recipients.
                                    Log.Write(59, errortext);

                                    if (Config.Allow_Internals_log)
                                    {
                                        POPconLogWriter.debuglog("SMTP log: " + mailer.SmtpSessionLog);
                                    }

                                    string mfbad = prepmail.Move_to_Badmail();
                                    Log.Write(250, mfbad);

                                    if (prepmail.is_warning_or_error_mail == false)
                                    {
                                        // inform postmaster
                                        Dictionary<string, string> reps_in_file = new Dictionary<string, string>();
                                        reps_in_file.Add("$postmaster$", Config.Postmaster);
                                        reps_in_file.Add("$notificationsender$", Config.NotificationSender);
                                        reps_in_file.Add("$curdate$", Email_Utilities.GetRFC822Date(DateTime.Now));
                                        reps_in_file.Add("$computername$", Environment.MachineName);
                                        reps_in_file.Add("$reason$", string.Format(POPconService.Resources.Strings.str59, errortext));
                                        reps_in_file.Add("$filename$", mfbad);

                                        QueuedEmail q = Import_File("badmail.email", thread_number, reps_in_file);

                                        if (q != null)
                                        {
                                            q.recipients = Config.Postmaster;
                                            New_Prepared_Queue.Add(q);
                                        }
                                    }
                                    break;
                                }
                            }
                            else
                            {
                                POPconLogWriter.debuglog("Message transfered ok");
                                AtleastOneRcptSucceeded = true;
                                // The record uses the address before domain replacement, the same
                                // one is_known was asked about, so a later copy of this message is
                                // filtered for this recipient.
                                known_MessageIDs.add(prepmail.Message_ID, checked_address.ContainsKey(cur_recipient_orig) ? checked_address[cur_recipient_orig] : cur_recipient_orig, prepmail.Subject);
                            }
                            already_sent.Add(cur_recipient);
                        }


                        // No recipient accepted the message and it is not done, for example all
                        // were rejected or filtering left none. A first failure redirects it to
                        // the postmaster and flags it as a warning, leaving it open so the send
                        // loop takes it again at once; if that also fails, the flag sends it to
                        // badmail. Example: X and Y both rejected with 550, so the message goes to
                        // the postmaster; the postmaster rejects too, so it goes to badmail.
                        if (AtleastOneRcptSucceeded != true && prepmail.done == false)
                        {
                            Log.Write(242);
                            if (prepmail.is_warning_or_error_mail)
                            {
                                string mfbad = prepmail.Move_to_Badmail();
                                Log.Write(250, mfbad);
                            }
                            else
                            {
                                Log.Write(251, Config.Postmaster);
                                //  weiterleiten Operator
                                prepmail.recipients = Config.Postmaster;
                                prepmail.is_warning_or_error_mail = true;
                            }
                        }
                        else
                        {
                            // At least one recipient accepted it, or an earlier branch had already
                            // marked it done: the queue file is deleted and the message is
                            // finished.
                            prepmail.done = true;
                            prepmail.Delete_File();
                        }
                    }

                    // Closes the session once every entry is done.
                    mailer.CloseSmtpConnection();
                }
                #endregion

                Log.Write(209, threadname);
                POPconLogWriter.debuglog("ending thread " + thread_number.ToString() + ": " + threadname);
            }
            finally
            {
                // Runs even when the worker throws, so the slot and the account's busy mark are
                // always released.
                Remove_Thread_number_from_list(thread_number);
            }
        }

        /// <summary>
        /// Exchanges the account's refresh token for a new access token at the Google or Microsoft
        /// token endpoint with a form-encoded POST. A 200 answer that carries access_token stores
        /// the token, sets TokenExpiry to UTC now plus expires_in seconds (3600 gives one hour),
        /// and replaces the refresh token only when a new one came back. Any other status, an
        /// answer without access_token, an unknown provider or an exception returns false and
        /// leaves the account unchanged.
        /// </summary>
        private bool RefreshAccessToken(ref cPOP3_IMAP_Properties account)
        {
            try
            {
                string refreshToken = account.RefreshToken;

                // Set the appropriate client ID and secret based on the OAuth2 provider
                string clientId;
                string clientSecret = null;

                if (account.OAuth2Provider == "Google")
                {
                    clientId = Email_Utilities.GoogleClientID;
                    clientSecret = Email_Utilities.GoogleClientSecret;
                }
                else if (account.OAuth2Provider == "Microsoft")
                {
                    clientId = Email_Utilities.MicrosoftClientID;
                    clientSecret = Email_Utilities.MicrosoftClientSecret;
                }
                else
                {
                    // Unsupported OAuth2 provider
                    throw new Exception("Unsupported OAuth2 provider.");
                }

                Dictionary<string, string> parameters = new Dictionary<string, string>
                        {
                            { "client_id", clientId },
                            { "grant_type", "refresh_token" },
                            { "refresh_token", refreshToken },
                            { "client_secret", clientSecret }
                        };

                string tokenEndpoint;

                if (account.OAuth2Provider == "Google")
                {
                    tokenEndpoint = "https://oauth2.googleapis.com/token";
                }
                else if (account.OAuth2Provider == "Microsoft")
                {
                    tokenEndpoint = "https://login.microsoftonline.com/common/oauth2/v2.0/token";
                }
                else
                {
                    throw new Exception("Unsupported OAuth2 provider.");
                }

                // Use Chilkat Http class
                Chilkat.Http http = new Chilkat.Http();
                Chilkat.HttpRequest request = new Chilkat.HttpRequest();
                request.HttpVerb = "POST";
                request.Path = tokenEndpoint;

                foreach (var param in parameters)
                {
                    request.AddParam(param.Key, param.Value);
                }

                // A null response or any status other than 200 returns false before the body is
                // read.
                Chilkat.HttpResponse response = http.PostUrlEncoded(tokenEndpoint, request);

                if (response == null)
                {
                    return false;
                }

                if (response.StatusCode != 200)
                {
                    return false;
                }

                Chilkat.JsonObject json = new Chilkat.JsonObject();
                json.Load(response.BodyStr);
                string newAccessToken = json.StringOf("access_token");
                string newRefreshToken = json.StringOf("refresh_token");
                int newExpiresIn = json.IntOf("expires_in");

                // Fields missing from the JSON come back empty or 0, so an answer without
                // access_token counts as a failure.
                if (!string.IsNullOrEmpty(newAccessToken))
                {
                    account.AccessToken = newAccessToken;
                    account.TokenExpiry = DateTime.UtcNow.AddSeconds(newExpiresIn);

                    if (!string.IsNullOrEmpty(newRefreshToken))
                    {
                        account.RefreshToken = newRefreshToken;
                    }
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads new messages of one account into queue\&lt;thread_number&gt; and returns them
        /// as QueuedEmail entries. It also maintains the account's UID history: which messages to
        /// fetch, which to delete from the server and which entries to forget. Entries missing on
        /// the server are marked deleted, new UIDs or ones flagged redownload are fetched up to
        /// maxnrinonepass per run, server deletion follows Leave_Mail_on_Host, and the pruned
        /// history is written back. An early return or exception before that write leaves the
        /// history file as it was.
        /// </summary>
        private List<QueuedEmail> Process_POPIMAP(cPOP3_IMAP_Properties account, int thread_number)
        {
            Log.Write(256, account.Displayname);
            List<QueuedEmail> New_Prepared_Queue = new List<QueuedEmail>();

            try
            {
                // Each slot has its own queue folder, queue\<thread_number>, next to the
                // executable.
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                folder += "\\queue";
                Directory.CreateDirectory(folder);
                folder = folder + "\\" + thread_number.ToString();
                Directory.CreateDirectory(folder);

                // IMAP
                if (account.IMAP_not_POP)
                {
                    Imap IMAPmailman = new Imap();
                    IMAPmailman.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                    IMAPmailman.Ssl = account.SSL;
                    IMAPmailman.Port = account.Port;
                    IMAPmailman.ReadTimeout = account.Timeout;
                    IMAPmailman.PeekMode = account.DontMarkAsRead;

                    cMessages_already_downloaded cmsgs = new cMessages_already_downloaded(account.AccountID);
                    cmsgs.Read_from_file();

                    bool success = IMAPmailman.Connect(account.Server);
                    if (success != true)
                    {
                        Log.Write(36, account.Server);
                        return New_Prepared_Queue;
                    }

                    success = false;
                    // AuthMethod 1 is OAuth2. An expired token is refreshed first, and a failed
                    // refresh ends the run for this account before logging in; otherwise the
                    // password is used.
                    if (account.AuthMethod == 1)
                    {
                        // OAuth2
                        // Check if access token is expired
                        if (account.TokenExpiry <= DateTime.Now)
                        {
                            // Refresh access token
                            if (!RefreshAccessToken(ref account))
                            {
                                Log.Write(276, "Could not refresh OAuth2 token");
                                return New_Prepared_Queue;
                            }
                        }
                        IMAPmailman.AuthMethod = "XOAUTH2";
                        success = IMAPmailman.Login(account.Username, account.AccessToken);
                    }
                    else
                    {
                        success = IMAPmailman.Login(account.Username, account.Password);
                    }
                    if (success != true)
                    {
                        Log.Write(276, IMAPmailman.LastResponse);
                        return New_Prepared_Queue;
                    }

                    // An empty TlsVersion is logged as entry 283 instead of 281 with the version.
                    string tlsVersion = IMAPmailman.TlsVersion;
                    if (tlsVersion == "")
                    {
                        Log.Write(283, account.Server, "IMAP");
                    }
                    else
                    {
                        Log.Write(281, account.Server, "IMAP", tlsVersion);
                    }

                    if (!IMAPmailman.SelectMailbox("Inbox"))
                    {
                        POPconLogWriter.debuglog("Select Inbox");
                        Log.Write(277, IMAPmailman.LastResponse);
                        return New_Prepared_Queue;
                    }

                    // With uid set to true, Search returns UIDs, which the history stores as
                    // strings.
                    MessageSet msgset = IMAPmailman.Search("ALL", true);
                    if (!IMAPmailman.LastMethodSuccess)
                    {
                        POPconLogWriter.debuglog("imap.Search..");
                        Log.Write(277, IMAPmailman.LastResponse);
                        return New_Prepared_Queue;
                    }

                    // Fewer server UIDs than history entries triggers one repeat of the search. If
                    // the count is still low, the run goes on and the missing entries are marked
                    // deleted below.
                    if (msgset.Count < cmsgs.msgs.Count)
                    {
                        POPconLogWriter.debuglog("Less emails on the server than we thought: " + msgset.Count.ToString() + " vs " + cmsgs.msgs.Count.ToString());
                        // Workaround for M-Net, who daily annoyingly closes the IMAP side,....
                        msgset = IMAPmailman.Search("ALL", true);
                        if (!IMAPmailman.LastMethodSuccess)
                        {
                            Log.Write(277, IMAPmailman.LastResponse);
                            return New_Prepared_Queue;
                        }
                    }

                    // first loop through all known uids in the list and check those with emails down on the server.
                    // any dismatched uids are marked as deleted - the remaining are stored again to the messages_already_downloaded
                    foreach (cMessage_already_downloaded cmsg in cmsgs.msgs)
                    {
                        // Every history UID is compared with every server UID, so the cost grows
                        // with history size times server count.
                        cmsg.Normalize();
                        bool found = false;
                        for (int i = 0; i < msgset.Count; i++)
                        {
                            uint imapUID = msgset.GetId(i);
                            if (imapUID.ToString() == cmsg.UID)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            cmsg.deleted = true;
                        }
                    }

                    // now make sure we only download messages not yet downloaded
                    StringArray saUnseenUidls = new StringArray();
                    // A server UID is fetched when no history entry has it, or when its entry has
                    // redownload set; known entries are skipped even when marked deleted.
                    int count = msgset.Count;
                    for (int i = 0; i < count; i++)
                    {
                        uint imapUID = msgset.GetId(i);
                        string uid = imapUID.ToString();

                        bool downloaded = false;
                        foreach (cMessage_already_downloaded cmsg in cmsgs.msgs)
                        {
                            if (cmsg.UID == uid && cmsg.redownload == false)
                            {
                                downloaded = true; break;
                            }
                        }
                        if (!downloaded)
                        {
                            saUnseenUidls.Append(uid);
                        }
                    }

                    // Log entry 40 when the server is empty and nothing is known; otherwise entry
                    // 223 with the server count and the history count before this run's additions.
                    if (saUnseenUidls.Count == 0 && cmsgs.msgs.Count == 0)
                    {
                        Log.Write(40);
                    }
                    else
                    {
                        Log.Write(223, count.ToString(), cmsgs.msgs.Count.ToString());
                    }

                    StringArray saUnseenUidlslimit = new StringArray();
                    // Only the first maxnrinonepass unseen UIDs are fetched this run, in server
                    // order; the rest stay unseen for later runs. Example: 120 unseen with a limit
                    // of 50 gives 50 now, 50 on the next run and the last 20 after that.
                    if (saUnseenUidls.Count > account.maxnrinonepass)
                    {
                        Log.Write(284, account.maxnrinonepass.ToString(), saUnseenUidls.Count.ToString());
                    }
                    for (int i = 0; i < saUnseenUidls.Count; i++)
                    {
                        if (i < account.maxnrinonepass)
                        {
                            saUnseenUidlslimit.Append(saUnseenUidls.GetString(i));
                        }
                    }

                    for (int i = 0; i <= saUnseenUidlslimit.Count - 1; i++)
                    {
                        Log.Write(85, (i + 1).ToString());
                        Thread.Sleep(1);

                        // A missing or empty message is logged and skipped without a history
                        // entry, so the next run tries it again.
                        Email eml = IMAPmailman.FetchSingle(uint.Parse(saUnseenUidlslimit.GetString(i)), true);
                        if (eml == null || eml.Size == 0)
                        {
                            Log.Write(46, IMAPmailman.LastResponse);
                        }
                        else
                        {
                            byte[] mimeBytes = eml.GetMimeBinary();
                            string FailedPickupID = "";

                            // The raw MIME is saved under a new .tmp name first. The history entry
                            // is created or updated before the rename, so a message whose rename
                            // later fails is not fetched again.
                            write_to_unique_message_filename(folder, mimeBytes, out FailedPickupID);

                            bool is_redownload = false;
                            cMessage_already_downloaded cmsg = cmsgs.msgs.Find(m => m.UID == saUnseenUidlslimit.GetString(i));
                            if (cmsg == null)
                            {
                                cmsg = new cMessage_already_downloaded();
                                cmsg.UID = saUnseenUidlslimit.GetString(i);
                                cmsg.firstseen = DateTime.Now;
                                cmsg.from = eml.From;
                                cmsg.to = eml.GetTo(0);
                                // to lists every To address and then every Cc address,
                                // comma-separated, for the history that admin clients browse.
                                for (int j = 1; j < eml.NumTo; j++)
                                {
                                    cmsg.to = cmsg.to + ", " + eml.GetTo(j);
                                }
                                for (int j = 0; j < eml.NumCC; j++)
                                {
                                    cmsg.to = cmsg.to + ", " + eml.GetCC(j);
                                }
                                cmsg.subject = eml.Subject;
                                cmsgs.msgs.Add(cmsg);
                            }
                            else
                            {
                                // A redownload keeps its firstseen, so age-based deletion still
                                // counts from the first download.
                                cmsg.redownload = false;
                                is_redownload = true;
                            }

                            QueuedEmail q = new QueuedEmail();
                            q.account = account;
                            string new_filename2 = FailedPickupID.Replace(".tmp", ".eml");

                            int count2 = 0;
                            // Up to three rename attempts, 20 seconds apart. If every attempt
                            // fails, count2 goes 1, 2, 3 and the third failure sets it to 1000, so
                            // the check below sees more than 3 and logs entry 273. A success
                            // leaves count2 between 1 and 3.
                            while (count2 < 3)
                            {
                                try
                                {
                                    count2++;
                                    File.Move(FailedPickupID, new_filename2);
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    if (count2 < 3)
                                    {
                                        Thread.Sleep(20000);
                                    }
                                    else
                                    {
                                        count2 = 1000;
                                        POPconLogWriter.debuglog("ERROR: Tried 3 times, but can't seem to rename the downloaded file " + FailedPickupID + ". Exception: " + ex.ToString());
                                    }
                                }
                            }

                            if (count2 > 3)
                            {
                                Log.Write(273, FailedPickupID);
                            }
                            else
                            {
                                q.filename = new_filename2;

                                q.Read_Details_from_Headers(eml, Config.Header_Names, Config.Enabled_Headers, Config.POP3_IMAP_Hosts);
                                // Forward_all_to replaces whatever recipients the headers gave.
                                if (account.Forward_all_to != "")
                                {
                                    q.recipients = account.Forward_all_to;
                                }
                                // A redownload gets a random new Message-ID, also written into the
                                // file's header, so known_MessageIDs does not filter out
                                // recipients of the first copy.
                                if (is_redownload == true)
                                {
                                    q.Message_ID = Path.GetRandomFileName();
                                    q.Update_Header("Message-ID", q.Message_ID);
                                }
                                New_Prepared_Queue.Add(q);
                            }
                        }
                    }

                    List<cMessage_already_downloaded> tobemarkeddeleted = new List<cMessage_already_downloaded>();
                    // Deletion candidates: mode 0 takes every history entry, mode 1 none, and any
                    // other value the entries older than Leave_Mail_on_Host_days. Entries already
                    // marked deleted are skipped.
                    if (account.Leave_Mail_on_Host == 0)
                    {
                        tobemarkeddeleted.AddRange(cmsgs.msgs);
                    }
                    else if (account.Leave_Mail_on_Host == 1)
                    {
                        tobemarkeddeleted = new List<cMessage_already_downloaded>();
                    }
                    else
                    {
                        tobemarkeddeleted = cmsgs.msgs.Where(m => (DateTime.Now - m.firstseen).TotalDays > account.Leave_Mail_on_Host_days).ToList();
                    }

                    if (tobemarkeddeleted != null && tobemarkeddeleted.Count > 0)
                    {
                        Log.Write(43);
                        foreach (cMessage_already_downloaded m in tobemarkeddeleted)
                        {
                            m.Normalize();
                            if (m.deleted)
                                continue;

                            // days is used only in the debug line; it falls back to 999 if the
                            // subtraction throws.
                            int days = 999;
                            try
                            {
                                days = (int)(DateTime.Now - m.firstseen).TotalDays;
                            }
                            catch
                            {
                                days = 999;
                            }
                            POPconLogWriter.debuglog("Deleting email after " + days.ToString() + " days. From: " + m.from + ", to: " + m.to + ", subject: " + m.subject);
                            try
                            {
                                // Each message is fetched again by UID to get the Email needed for
                                // setting its Deleted flag. A refused flag stops the loop and
                                // leaves later candidates for the next run; an exception is
                                // ignored and the entry is still counted as deleted.
                                Email eml = IMAPmailman.FetchSingle(uint.Parse(m.UID), true);
                                if (!IMAPmailman.SetMailFlag(eml, "Deleted", 1))
                                {
                                    Log.Write(277, IMAPmailman.LastResponse);
                                    break;
                                }
                            }
                            catch
                            {
                            }
                            m.deleted = true;
                        }
                    }

                    // Expunge removes the flagged messages as the mailbox closes. A failure is
                    // only logged, and the entries stay marked deleted.
                    if (!IMAPmailman.ExpungeAndClose())
                    {
                        POPconLogWriter.debuglog("ExpungeAndClose..");
                        Log.Write(277, IMAPmailman.LastResponse);
                    }

                    POPconLogWriter.debuglog("clearing uidl list");

                    // History pruning. In mode 2 an entry is forgotten 2 days after the host stops
                    // keeping the mail (Leave_Mail_on_Host_days 14 drops it after 16 days). In
                    // mode 0 it goes after 2 days, in any mode after 2000 days, and every entry
                    // marked deleted goes. An entry forgotten while its UID is still on the server
                    // would be fetched again on the next run.
                    List<cMessage_already_downloaded> new_list = new List<cMessage_already_downloaded>();
                    foreach (cMessage_already_downloaded m in cmsgs.msgs)
                    {
                        m.Normalize();
                        if (account.Leave_Mail_on_Host == 2)
                        {
                            // delete after X days from host --- delete entries 2 days later from own list
                            if ((DateTime.Now - m.firstseen).TotalDays > account.Leave_Mail_on_Host_days + 2)
                            {
                                POPconLogWriter.debuglog(m.UID + " -> cleared because 2 days older than mail is left on host");
                                continue;
                            }
                        }
                        if (account.Leave_Mail_on_Host == 0)
                        {
                            // delete after X days from host --- delete entries 2 days later from own list
                            if ((DateTime.Now - m.firstseen).TotalDays > 2)
                            {
                                POPconLogWriter.debuglog(m.UID + " -> cleared because 2 days old and mail is not left on host");
                                continue;
                            }
                        }
                        if ((DateTime.Now - m.firstseen).TotalDays > 2000)
                        {
                            POPconLogWriter.debuglog(m.UID + " -> cleared because of extreme age");
                            continue;
                        }
                        if (m.deleted)
                        {
                            POPconLogWriter.debuglog(m.UID + " -> cleared because marked deleted (underlying email was deleted in last cycle)");
                            continue;
                        }
                        new_list.Add(m);
                    }
                    cmsgs.msgs.Clear();
                    cmsgs.msgs.AddRange(new_list);

                    // Writing the pruned history is what makes this run's downloads count as seen.
                    cmsgs.Write_to_file();


                    if (!IMAPmailman.Disconnect())
                    {
                        POPconLogWriter.debuglog("Imap Disconnect");
                    }
                }
                else
                {
                    // POP3 path. STLS and SSL come from the account, and the same value is used
                    // for the read and connect timeouts.
                    MailMan POPmailman = new MailMan();
                    POPmailman.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                    POPmailman.MailHost = account.Server;
                    POPmailman.PopUsername = account.Username;
                    POPmailman.PopPassword = account.Password;
                    POPmailman.Pop3Stls = account.STLS;
                    POPmailman.PopSsl = account.SSL;
                    POPmailman.MailPort = account.Port;
                    POPmailman.ReadTimeout = account.Timeout;
                    POPmailman.ConnectTimeout = account.Timeout;
                    // OAuth2: an expired token is refreshed first. Unlike IMAP, a failed refresh
                    // is only logged and the session is still tried with the stored token. The
                    // password is cleared so that only the token is offered.
                    if (account.AuthMethod == 1)
                    {
                        // Check if access token is expired
                        if (account.TokenExpiry <= DateTime.Now)
                        {
                            // Refresh access token
                            if (!RefreshAccessToken(ref account))
                            {
                                Log.Write(274, "Error in OAuth Refresh");
                            }
                        }

                        POPmailman.OAuth2AccessToken = account.AccessToken;
                        POPmailman.PopPassword = "";
                    }

                    cMessages_already_downloaded cmsgs = new cMessages_already_downloaded(account.AccountID);
	                cmsgs.Read_from_file();

                    // A failed session start writes entry 36 when the session log has fewer than 2
                    // characters, otherwise the server's answer as entry 274. The method then
                    // returns an empty list without touching the history.
                    if (!POPmailman.Pop3BeginSession())
                    {
                        if (POPmailman.Pop3SessionLog.Length < 2)
                        {
                            Log.Write(36, account.Server);
                        }
                        else
                        {
                            string errortext = Email_Utilities.Chilkat_extract_Serverresponse_from_POP3_Sessionlog(POPmailman.Pop3SessionLog);
                            Log.Write(274, errortext);
                        }
                    }
                    else
                    {
                        string tlsVersion = POPmailman.TlsVersion;
                        if (tlsVersion == "")
                        {
                            Log.Write(283, account.Server, "POP3");
                        }
                        else
                        {
                            Log.Write(281, account.Server, "POP3", tlsVersion);
                        }



                        StringArray POP3mailsDownloaded = null;

                        // GetUidls lists every UIDL on the server. On failure the run goes on with
                        // an empty list; the count check below then tries again whenever the
                        // history is not empty, and returns without changes if that second try
                        // fails too.
                        POP3mailsDownloaded = POPmailman.GetUidls();

                        if (POP3mailsDownloaded != null)
                        {
                            POPconLogWriter.debuglog("GetUidls found " + POP3mailsDownloaded.Count + " messages");
                        }

                        if (POP3mailsDownloaded == null)
                        {
                            POPconLogWriter.debuglog("mailman.GetUidls failed: " + POPmailman.LastErrorText + "\n" + POPmailman.Pop3SessionLog);
                            Log.Write(282, account.Server, POPmailman.LastErrorText);
                            POP3mailsDownloaded = new StringArray();
                        }

                        if (POP3mailsDownloaded.Count < cmsgs.msgs.Count)
                        {
                            POPconLogWriter.debuglog("Less emails on the server than we thought: " + POP3mailsDownloaded.Count.ToString() + " vs " + cmsgs.msgs.Count.ToString());
                            // Workaround for M-Net, who daily annoyingly closes the IMAP side,....
                            POP3mailsDownloaded = POPmailman.GetUidls();
                            if (POP3mailsDownloaded == null)
                            {
                                POPconLogWriter.debuglog("mailman.GetUidls (2nd time) failed: " + POPmailman.LastErrorText);
                                return New_Prepared_Queue;
                            }
                        }

                        int pos = 0;

                        // first loop through all known uids in the list and check those with emails down on the server.
                        // any dismatched uids are marked as deleted - the remaining are stored again to the messages_already_downloaded
                        foreach (cMessage_already_downloaded cmsg in cmsgs.msgs)
                        {
                            // History entries missing from the server are marked deleted; pos
                            // counts them for the debug line.
                            if (!POP3mailsDownloaded.Contains(cmsg.UID))
                            {
                                cmsg.deleted = true;
                                pos++;
                            }
                        }
                        POPconLogWriter.debuglog("Marked " + pos.ToString() + " for deletion later since they are no longer on the server");

                        // now make sure we only download messages not yet downloaded
                        StringArray saUnseenUidls = new StringArray();
                        // The same unseen selection as for IMAP, comparing UIDL strings.
                        int count = POP3mailsDownloaded.Count;
                        for (int i = 0; i < count; i++)
                        {
                            string uid = POP3mailsDownloaded.GetString(i);

                            bool downloaded = false;
                            foreach (cMessage_already_downloaded cmsg in cmsgs.msgs)
                            {
                                if (cmsg.UID == uid && cmsg.redownload == false)
                                {
                                    downloaded = true; break;
                                }
                            }
                            if (!downloaded)
                            {
                                saUnseenUidls.Append(uid);
                            }
                        }

                        if (saUnseenUidls.Count == 0 && cmsgs.msgs.Count == 0)
                        {
                            Log.Write(40);
                        }
                        else
                        {
                            Log.Write(223, count.ToString(), cmsgs.msgs.Count.ToString());
                        }

                        StringArray saUnseenUidlslimit = new StringArray();
                        // The same per-run limit as for IMAP.
                        if (saUnseenUidls.Count > account.maxnrinonepass)
                        {
                            Log.Write(284, account.maxnrinonepass.ToString(), saUnseenUidls.Count.ToString());
                        }

                        for (int i = 0; i < saUnseenUidls.Count; i++)
                        {
                            if (i < account.maxnrinonepass)
                            {
                                string uid = saUnseenUidls.GetString(i);
                                saUnseenUidlslimit.Append(uid);
                            }
                        }

                        // saUnseenUidlslimit is a prefix of saUnseenUidls, so index i names the
                        // same UIDL in both lists below.
                        for (int i = 0; i < saUnseenUidlslimit.Count; i++)
                        {
                            Log.Write(85, (i + 1).ToString());
                            string uid = saUnseenUidlslimit.GetString(i);

                            Email eml = new Email();
                            byte[] mimeBytes;
                            string FailedPickupID = "";
                            try
                            {
                                // A fetch that returns null or throws is logged as entry 46 and
                                // skipped without a history entry. LastErrorText is read inside
                                // its own try, with a fixed text if reading it throws.
                                eml = POPmailman.FetchEmail(uid);
                                if (eml == null)
                                {
                                    string msg = "";
                                    try
                                    {
                                        msg = POPmailman.LastErrorText;
                                    }
                                    catch
                                    {
                                        msg = "internal: mailman object is null";
                                    }
                                    Log.Write(46, msg);
                                    continue;
                                }
                            }
                            catch
                            {
                                string msg = "";
                                try
                                {
                                    msg = POPmailman.LastErrorText;
                                }
                                catch
                                {
                                    msg = "internal: mailman object is null";
                                }
                                Log.Write(46, msg);
                                continue;
                            }
                            // An empty message is logged but, unlike IMAP, still saved, recorded
                            // and queued.
                            if (eml.Size == 0)
                            {
                                string msg = "";
                                try
                                {
                                    msg = POPmailman.LastErrorText;
                                }
                                catch
                                {
                                    msg = "internal: mailman object is null";
                                }
                                Log.Write(46, msg);
                            }

                            mimeBytes = eml.GetMimeBinary();

                            try
                            {
                                // Saving, recording and renaming share one try. A failure logs
                                // entry 264 and skips the message, but a history entry added
                                // before the failure stays and keeps the message from being
                                // fetched again. A .tmp file already written stays in the queue
                                // folder until this slot's next worker moves it to retry.
                                write_to_unique_message_filename(folder, mimeBytes, out FailedPickupID);

                                bool is_redownload = false;
                                cMessage_already_downloaded cmsg = cmsgs.msgs.Find(m => m.UID == saUnseenUidls.GetString(i));
                                if (cmsg == null)
                                {
                                    // add uidl
                                    cmsg = new cMessage_already_downloaded();
                                    cmsg.UID = saUnseenUidls.GetString(i);
                                    cmsg.firstseen = DateTime.Now;
                                    cmsg.from = eml.From;
                                    cmsg.to = eml.GetTo(0);
                                    for (int j = 1; j < eml.NumTo; j++)
                                    {
                                        cmsg.to = cmsg.to + ", " + eml.GetTo(j);
                                    }
                                    for (int j = 0; j < eml.NumCC; j++)
                                    {
                                        cmsg.to = cmsg.to + ", " + eml.GetCC(j);
                                    }
                                    cmsg.subject = eml.Subject;
                                    cmsgs.msgs.Add(cmsg);
                                }
                                else
                                {
                                    cmsg.redownload = false;
                                    is_redownload = true;
                                }

                                cmsg.Normalize();
                                QueuedEmail q = new QueuedEmail();
                                q.account = account;
                                // Renaming .tmp to .eml marks the download as complete; there is a
                                // single attempt here, unlike the three for IMAP.
                                string new_filename2 = FailedPickupID.Replace(".tmp", ".eml");
                                File.Move(FailedPickupID, new_filename2);
                                q.filename = new_filename2;

                                    q.Read_Details_from_Headers(eml, Config.Header_Names, Config.Enabled_Headers, Config.POP3_IMAP_Hosts);
                                    if (account.Forward_all_to != "")
                                    {
                                        q.recipients = account.Forward_all_to;
                                    }
                                    // A redownload gets a new random Message-ID, as for IMAP.
                                    if (is_redownload == true)
                                    {
                                    q.Message_ID = Path.GetRandomFileName();
                                        q.Update_Header("Message-ID", q.Message_ID);
                                    }

                                    New_Prepared_Queue.Add(q);
                            }
#pragma warning disable CA1031 // Do not catch general exception types
                            catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
                            {
                                POPconLogWriter.exceptionlog("Exception in Process_POPIMAP:\n" + ex.ToString());
                                Log.Write(264);
                            }
                        }

                        #region message-deletion & cleaning the uidl-log
                        /* cleaning the own list (expungeUIDLList(folder, new_uidl_list))
                         * we delete older entries than 2 days , because after
                         * that there's no chance, that the email is still on the server.
                         * The only problem is, by using seen, that slowly the file
                         * would grow endlessly */

                        List<cMessage_already_downloaded> tobemarkeddeleted = new List<cMessage_already_downloaded>();
                        // The same deletion candidates as for IMAP, chosen by Leave_Mail_on_Host.
                        if (account.Leave_Mail_on_Host == 0)
                        {
                            tobemarkeddeleted.AddRange(cmsgs.msgs);
                        }
                        else if (account.Leave_Mail_on_Host == 1)
                        {
                            tobemarkeddeleted = new List<cMessage_already_downloaded>();
                        }
                        else
                        {
                            tobemarkeddeleted.AddRange(cmsgs.msgs.Where(m => (DateTime.Now - m.firstseen).TotalDays > account.Leave_Mail_on_Host_days));
                        }

                        if (tobemarkeddeleted != null && tobemarkeddeleted.Count > 0)
                        {
                            Log.Write(43);
                            // With ImmediateDelete off, deletions are collected and take effect
                            // when Pop3EndSession ends the session below.
                            POPmailman.ImmediateDelete = false;
                            foreach (cMessage_already_downloaded m in tobemarkeddeleted)
                            {
                                m.Normalize();
                                int days = 999;
                                try
                                {
                                    days = (int)(DateTime.Now - m.firstseen).TotalDays;
                                }
                                catch
                                {
                                    days = 999;
                                }
                                POPconLogWriter.debuglog("Deleting email after " + days.ToString() + " days. From: " + m.from + ", to: " + m.to + ", subject: " + m.subject);
                                // Unlike IMAP, a failed DeleteByUidl is only logged and the loop
                                // goes on, and every candidate is marked deleted, including
                                // refused ones.
                                if (!m.deleted)
                                {
                                    if (!POPmailman.DeleteByUidl(m.UID))
                                    {
                                        string errortext = Email_Utilities.Chilkat_extract_Serverresponse_from_POP3_Sessionlog(POPmailman.Pop3SessionLog);
                                        Log.Write(274, errortext);
                                    }
                                }
                                m.deleted = true;
                            }
                        }

                        POPmailman.Pop3EndSession();

                        POPconLogWriter.debuglog("clearing uidl list");

                        // Pruning as for IMAP, except that entries marked deleted are dropped only
                        // in mode 0. In other modes they stay until an age limit removes them; in
                        // mode 1 that means 2000 days.
                        List<cMessage_already_downloaded> new_list = new List<cMessage_already_downloaded>();
                        foreach (cMessage_already_downloaded m in cmsgs.msgs)
                        {
                            m.Normalize();
                            if (account.Leave_Mail_on_Host == 2)
                            {
                                // delete after X days from host --- delete entries 2 days later from own list
                                if ((DateTime.Now - m.firstseen).TotalDays > account.Leave_Mail_on_Host_days + 2)
                                {
                                    POPconLogWriter.debuglog(m.UID + " -> cleared because 2 days older than mail is left on host");
                                    continue;
                                }
                            }
                            if (account.Leave_Mail_on_Host == 0)
                            {
                                // delete after X days from host --- delete entries 2 days later from own list
                                if ((DateTime.Now - m.firstseen).TotalDays > 2)
                                {
                                    POPconLogWriter.debuglog(m.UID + " -> cleared because 2 days old and mail is not left on host");
                                    continue;
                                }
                            }
                            if ((DateTime.Now - m.firstseen).TotalDays > 2000)
                            {
                                POPconLogWriter.debuglog(m.UID + " -> cleared because of extreme age");
                                continue;
                            }
                            if (m.deleted && account.Leave_Mail_on_Host == 0)
                            {
                                POPconLogWriter.debuglog(m.UID + " -> cleared because marked deleted (underlying email was deleted in last cycle)");
                                continue;
                            }
                            new_list.Add(m);
                        }
                        cmsgs.msgs.Clear();
                        cmsgs.msgs.AddRange(new_list);

                        cmsgs.Write_to_file();
                            #endregion
				    }
			    }
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
            {
                // Any exception ends the run with the messages collected so far; their files are
                // already in the queue folder, and the caller delivers them.
                POPconLogWriter.exceptionlog("Exception in Process_POPIMAP:\n" + ex.ToString());
                Log.Write(46, "Exception in code - send internals.log to Seldenix, please");
            }
            return New_Prepared_Queue;
        }

        /// <summary>
        /// Decides for each queued message whether it is spam: the own whitelist first, then the
        /// own blacklist, then DNS blocklist lookups of public addresses found in the headers. Spam
        /// is then tagged, redirected or dropped according to Antispam_Mode. Messages already done
        /// or already checked are skipped, so each message goes through this at most once.
        /// </summary>
        private void Check_Messages_for_Spam(List<QueuedEmail> Queue)
        {
            POPconLogWriter.debuglog(string.Format("Check_Messages_for_Spam() -- Pro: {0}, Enable_Antispam: {1}, Messages: {2}", License.Licensed_as_PRO().ToString(), Config.Enable_Antispam.ToString(), Queue.Count));
            // test spamservers and remove failing ones
            List<string> Available_Spamservers = new List<string>();
            if (License.Licensed_as_PRO() && Config.Enable_Antispam)
            {
                if (Queue.Count > 0)
                {
                    Log.Write(224);
                }

                // Each blocklist zone is probed with a fixed test name. A zone that returns an
                // address for it is logged and left out for this batch; no answer or a lookup
                // error keeps the zone in use.
                foreach (string prov in Config.Spamservers)
                {
                    // checking host-availability
                    IPHostEntry GetHost = null;
                    try
                    {
                        GetHost = Dns.GetHostEntry("1.1.168.192." + prov);
                    }
#pragma warning disable CA1031 // Do not catch general exception types
                    catch
#pragma warning restore CA1031 // Do not catch general exception types
                    {
                        GetHost = null;
                    }
                    Thread.Sleep(10);
                    if (GetHost == null || GetHost.AddressList.Count() == 0)
                    {
                        Available_Spamservers.Add(prov);
                    }
                    else
                    {
                        Log.Write(POPconLogWriter.IDS_SPAMSRVDIS, prov);
                    }
                }

                foreach (QueuedEmail q in Queue)
                {
                    Log.Write(POPconLogWriter.IDS_SPAMMSGFROM, q.sender, q.Subject);

                    // done_Spamcheck is set before checking, so rules or notices that re-enter the
                    // batch are not checked twice.
                    if (!(q.done || q.done_Spamcheck))
                    {
                        q.done_Spamcheck = true;

                        string matched_rule = "";

                        // A whitelist hit ends the check as not spam and writes the matched rule
                        // into the X-POPCON-SPAMCHECK header. Otherwise a blacklist hit marks the
                        // message as spam and skips the DNS lookups.
                        if (Config.OwnWhitelist.Check(q, out matched_rule))
                        {
                            Log.Write(POPconLogWriter.IDS_SPAMFOUNDWHITE1, matched_rule);
                            q.Update_Header("X-POPCON-SPAMCHECK", "Whitelisted - " + matched_rule);
                            q.Is_Spam = false;
                        }
                        else
                        {
                            if (Config.OwnBlacklist.Check(q, out matched_rule))
                            {
                                Log.Write(POPconLogWriter.IDS_SPAMFOUNDBLACK1, matched_rule);
                                q.Update_Header("X-POPCON-SPAMCHECK", "Blacklisted in own blacklist - " + matched_rule);
                                q.Is_Spam = true;
                            }

                            if (!q.Is_Spam)
                            {
                                int count = 0;
                                foreach (string provider in q.IPs_from_Headers)
                                {
                                    if (count > 25) // max 25 DNS requests
                                        break;

                                    if (provider.IndexOf("192.168.") < 0 && provider.IndexOf("127.0.0.") < 0 && provider.IndexOf("0.0.0.0") < 0)
                                    {
                                        string q_Reversed = Email_Utilities.Reverse_IP(provider);
                                        foreach (string o_Servername in Available_Spamservers)
                                        {
                                            // besser diese Parallelisierung vom Server machen lassen,....
                                            IPHostEntry RegisteredIP = null;
                                            try
                                            {
                                                RegisteredIP = Dns.GetHostEntry(q_Reversed + "." + o_Servername);
                                            }
#pragma warning disable CA1031 // Do not catch general exception types
                                            catch
#pragma warning restore CA1031 // Do not catch general exception types
                                            {
                                                RegisteredIP = null;
                                            }
                                            // Any answer with an address counts as a listing and
                                            // marks the message as spam.
                                            if (RegisteredIP != null && RegisteredIP.AddressList.Count() > 0)
                                            {
                                                // Listed! => Record in List
                                                Log.Write(POPconLogWriter.IDS_SPAMFOUND1, provider, o_Servername);
                                                q.Update_Header("X-POPCON-SPAMCHECK", "IP " + provider + " blacklisted on " + o_Servername);
                                                q.Is_Spam = true;
                                                break;
                                            }
                                        }
                                        count++;
                                    }
                                }
                            }
                        }

                        if (q.Is_Spam)
                        {
                            Log.Write(POPconLogWriter.IDS_ISSPAM);
                            // Mode 0 tags the subject when SpamSubjectTag is set and redirects the
                            // message to Spam_Operator. Mode 1 only tags. Mode 2 marks it done, so
                            // it is neither archived nor sent. Other values leave a spam message
                            // unchanged apart from the header.
                            switch (Config.Antispam_Mode)
                            {
                                case 0:
                                    // move immediatly / divert to operator
                                    if (Config.SpamSubjectTag != "")
                                    {
                                        q.Insert_Tag_in_Subject(Config.SpamSubjectTag + " ");
                                    }
                                    q.recipients = Config.Spam_Operator;
                                    q.Update_Header("X-POPCON-TARGETADDRESS", Config.Spam_Operator);
                                    POPconLogWriter.debuglog("forwarded to: " + Config.Spam_Operator);
                                    break;
                                case 1:
                                    // no spamfolder => simply add [SPAM] to the subject
                                    if (Config.SpamSubjectTag != "")
                                    {
                                        q.Insert_Tag_in_Subject(Config.SpamSubjectTag + " ");
                                    }
                                    POPconLogWriter.debuglog("just tagged [SPAM]");
                                    break;
                                case 2:
                                    // delete
                                    q.done = true;
                                    POPconLogWriter.debuglog("deleted");
                                    break;
                            }
                        }
                        else
                        {
                            Log.Write(POPconLogWriter.IDS_NOSPAM);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports a file with no placeholder replacement.
        /// </summary>
        private QueuedEmail Import_File(string filename, int thread_number)
        {
            return Import_File(filename, thread_number, null);
        }
        /// <summary>
        /// Turns a message file into a QueuedEmail backed by its own copy in
        /// queue\&lt;thread_number&gt;. With replacements the file is a template: every line gets
        /// each placeholder replaced, and the result, written beside it as filename.tmp, is what
        /// gets imported. The X-POPcon headers restore the account, the retry state and the warning
        /// flag. Returns null when the replacement or the copy fails; the source file is never
        /// deleted here.
        /// </summary>
        private QueuedEmail Import_File(string filename, int thread_number, Dictionary<string, string> replacements_in_file)
        {
            MailMan mailreader = new MailMan();
            mailreader.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");

            if (replacements_in_file != null)
            {
                try
                {
                    string tempFile = filename + ".tmp";
                    using (StreamReader reader = new StreamReader(filename))
                    using (StreamWriter writer = new StreamWriter(tempFile))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            foreach (KeyValuePair<string, string> rep in replacements_in_file)
                            {
                                // Replacement is plain text, one line at a time, in dictionary
                                // order, so a placeholder split across two lines stays unreplaced.
                                line = line.Replace(rep.Key, rep.Value);
                            }
                            writer.WriteLine(line);
                        }
                    }
                    // The filled-in copy is imported; the template stays as it is for the next
                    // notice.
                    filename = tempFile;
                }
                catch (Exception ex)
                {
                    POPconLogWriter.exceptionlog("Exception in Import_File string replacement:\n" + ex.ToString());
                    return null;
                }
            }

            Email ChilkatMail_from_pickedup_file = new Email();
            ChilkatMail_from_pickedup_file.LoadEml(filename);

            QueuedEmail q = new QueuedEmail();
            q.filename = filename;
            q.account = null;
            q.Read_Details_from_Headers(ChilkatMail_from_pickedup_file, Config.Header_Names, Config.Enabled_Headers, Config.POP3_IMAP_Hosts);

            string accountid = ChilkatMail_from_pickedup_file.GetHeaderField("X-POPcon-AccountID");
            // An account ID that matches no configured account leaves account null, so the message
            // is treated like pickup mail, for example when AD rerouting is decided.
            if (accountid != null && accountid != "")
            {
                foreach (cPOP3_IMAP_Properties account in Config.POP3_IMAP_Hosts)
                {
                    if (account.AccountID == accountid)
                    {
                        q.account = account;
                        break;
                    }
                }
            }

            q.retry_counter = Seldenix.Conversions.String_to_Int32_or_zero(ChilkatMail_from_pickedup_file.GetHeaderField("X-POPcon-RetryCounter"));
            string nextretry = ChilkatMail_from_pickedup_file.GetHeaderField("X-POPcon-NextRetry");
            if (nextretry != null && nextretry != "")
            {
                // The retry time must be in round-trip "O" format; any other text throws out of
                // this method to the caller.
                q.next_retry = DateTime.ParseExact(nextretry, "O", System.Globalization.CultureInfo.InvariantCulture);
            }
            // Any nonzero number in X-POPcon-IsWarning marks the message as a warning or error
            // notice.
            q.is_warning_or_error_mail = (Seldenix.Conversions.String_to_Int32_or_zero(ChilkatMail_from_pickedup_file.GetHeaderField("X-POPcon-IsWarning")) != 0);


            // new unique message-id
            string queuefolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            queuefolder += "\\queue";
            Directory.CreateDirectory(queuefolder);
            queuefolder = queuefolder + "\\" + thread_number.ToString();
            Directory.CreateDirectory(queuefolder);

            try
            {
                StreamWriter test_sw = null;
                string new_filename;
                // The copy gets a fresh daily-numbered name in the slot's queue folder. It is
                // written as .tmp, renamed to .eml once complete, and q.filename then points at
                // it.
                get_unique_message_filename(queuefolder, out test_sw, out new_filename);
                string Content = ChilkatMail_from_pickedup_file.GetMime();
                test_sw.Write(Content);
                test_sw.Close();

                string new_filename2 = new_filename.Replace(".tmp", ".eml");
                File.Move(new_filename, new_filename2);
                q.filename = new_filename2;
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
            {
                POPconLogWriter.exceptionlog("Exception in Import_File string replacement:\n" + ex.ToString());
                return null;
            }			

            return q;
        }

        /// <summary>
        /// Finds a free name of the form yyyyMMdd-N.tmp in folder and returns an open StreamWriter
        /// on it, which the caller must write and close. N starts one above the highest number
        /// among today's files of any extension, and a tag that is not a number counts as 0.
        /// Example: today's files numbered 3 (.eml) and 7 (.tmp) make 8 the first candidate, and
        /// names that already exist are stepped past. Each worker passes its own queue\&lt;n&gt;
        /// folder, so names only need to be unique within one slot.
        /// </summary>
        public static void get_unique_message_filename(string folder, out StreamWriter aStreamWriter, out string the_filename)
        {
            string sDate = DateTime.Now.ToString("yyyyMMdd");

            // retrieve messagefile for day
            DirectoryInfo di = new DirectoryInfo(folder);
            FileInfo[] rgFiles = di.GetFiles(sDate + "-*.*");
            int com_max = 0;
            foreach (FileInfo fi in rgFiles)
            {
                string sTag = fi.Name.Substring(fi.Name.IndexOf("-") + 1);
                sTag = sTag.Substring(0, sTag.IndexOf("."));

                int iTag = 0;
                Int32.TryParse(sTag, out iTag);

                if (iTag > com_max)
                    com_max = iTag;
            }

            string fileString;

            // create a file using this unique filename
            StreamWriter metaDataFile = null;
            fileString = "";
            object fileStringlock = new object();
            lock (fileStringlock)
            {
                do
                {
                    com_max++;
                    fileString = folder + "\\" + sDate + "-" + com_max.ToString() + ".tmp";
                }
                while (File.Exists(fileString));

                metaDataFile = new StreamWriter(fileString);
            }
            aStreamWriter = metaDataFile;
            the_filename = fileString;
        }
        /// <summary>
        /// Uses the same naming as get_unique_message_filename but writes content in one call and
        /// returns only the name.
        /// </summary>
        public static void write_to_unique_message_filename(string folder, byte[] content, out string the_filename)
        {
            string sDate = DateTime.Now.ToString("yyyyMMdd");

            // retrieve messagefile for day
            DirectoryInfo di = new DirectoryInfo(folder);
            FileInfo[] rgFiles = di.GetFiles(sDate + "-*.*");
            int com_max = 0;
            foreach (FileInfo fi in rgFiles)
            {
                string sTag = fi.Name.Substring(fi.Name.IndexOf("-") + 1);
                sTag = sTag.Substring(0, sTag.IndexOf("."));

                int iTag = 0;
                Int32.TryParse(sTag, out iTag);

                if (iTag > com_max)
                    com_max = iTag;
            }
            string fileString;

            fileString = "";
            object fileStringlock = new object();
            lock (fileStringlock)
            {
                do
                {
                    com_max++;
                    fileString = folder + "\\" + sDate + "-" + com_max.ToString() + ".tmp";
                }
                while (File.Exists(fileString));
                // The bytes are written before the name is returned, so the file exists whenever
                // the caller sees it.
                File.WriteAllBytes(fileString, content);
            }
            the_filename = fileString;
        }

        /// <summary>
        /// Writes each listed log message once with sample arguments through a separate
        /// POPconLogWriter, nesting build() results where one message takes another as its
        /// argument; two entries go through the service Log instead.
        /// </summary>
        private void test_all_log_strings()
        {
            POPconLogWriter testLog = new POPconLogWriter();
            string called_func = "--received string--";

            Log.Write(10);
            Log.Write(11);
            testLog.Write(POPconLogWriter.IDS_STARTING, Program_Versionstring);
            testLog.Write(POPconLogWriter.IDS_RETRIEVALTRIGGERED);
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_TRIALENDEDNOPOP));
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_NOPOPDEF));
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_POPDENIEDCON, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_POPBADUSER, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_POPBADPASS, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_CONCLOSED));
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_POPBADIMAP, "FETCH RFC822", testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_POPNOMESS);
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_POPBADRETR, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_POPDELETING);
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED, testLog.build(POPconLogWriter.IDS_POPBADDELE, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_TRANSFERTRIGGERED1, "MYEXCHANGE", "192.168.1.1");
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_NOSMTP));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_SMTPNOANSWER, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_SMTPNAHELO, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_SMTPDENIEDCON));
            testLog.Write(POPconLogWriter.IDS_MAILFROM, "sender@senderdomain.com");
            testLog.Write(POPconLogWriter.IDS_NOLOCALRECIPIENTS);
            testLog.Write(POPconLogWriter.IDS_SMTPNAMAIL, testLog.no_cr(called_func));
            testLog.Write(POPconLogWriter.IDS_FORWARDEDTO, "recipient@recipientdomain.com");
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_SMTPNARCPT, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_SMTPNADATA, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_SMTPNAEOD, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_TRANSFEREND);
            testLog.Write(POPconLogWriter.IDS_LOADINGTEMPMSG, 123.ToString());
            testLog.Write(POPconLogWriter.IDS_ERRORLOADINGMSG);
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_TIMEOUTMSG));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_CONNECTIONDENIED));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_TIMEOUTHOST));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_NOFILE, "201200000000.msg"));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_SMTPNAAUTH, testLog.no_cr(called_func)));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED, testLog.build(POPconLogWriter.IDS_EXSTOPPEDACCEPTING, 123123.ToString()));
            testLog.Write(POPconLogWriter.IDS_ALREADYSENT2, "--some message id--", "recipient@recipientdomain.com");
            testLog.Write(POPconLogWriter.IDS_FILEERROR, "msguids.tmp");
            testLog.Write(POPconLogWriter.IDS_VIRUSCHECK, "originalfile.msg");
            testLog.Write(POPconLogWriter.IDS_VIRUSFOUND, "virus_filename.dat");
            testLog.Write(POPconLogWriter.IDS_POPREADMSG1, 123.ToString(), 123123.ToString());

            string found = "--found string--";
            testLog.Write(POPconLogWriter.IDS_SPAMFOUNDBLACK1, testLog.build(POPconLogWriter.IDS_RULE_F_RECIPIENTS, found));
            testLog.Write(POPconLogWriter.IDS_SPAMFOUNDWHITE1, testLog.build(POPconLogWriter.IDS_RULE_F_SENDER, found));
            testLog.Write(POPconLogWriter.IDS_SPAMFOUNDWHITE1, testLog.build(POPconLogWriter.IDS_RULE_F_SUBJECT, found));
            testLog.Write(POPconLogWriter.IDS_SPAMFOUNDWHITE1, testLog.build(POPconLogWriter.IDS_RULE_F_TEXT, found));
            testLog.Write(POPconLogWriter.IDS_SPAMFOUNDWHITE1, testLog.build(POPconLogWriter.IDS_RULE_F_ATTACHEMENT, found));
            testLog.Write(POPconLogWriter.IDS_SPAMFOUNDWHITE1, testLog.build(POPconLogWriter.IDS_RULE_F_HEADER, found));

            testLog.Write(POPconLogWriter.IDS_MAILFROMTOSUBJECT, "from@from.com", "to@to.com", "--subject--");

            testLog.Write(POPconLogWriter.IDS_RULEAPPFORWARD, "rulename", "target@x.com");
            testLog.Write(POPconLogWriter.IDS_RULEAPPCOPY, "rulename", "target@x.com");
            testLog.Write(POPconLogWriter.IDS_RULEAPPDROP, "rulename");

            testLog.Write(POPconLogWriter.IDS_MSGTOOLARGE, "c:\\toolarge\\x.msg");
            testLog.Write(POPconLogWriter.IDS_NOBUFFER, 123456.ToString());
            testLog.Write(POPconLogWriter.IDS_KILLEDMSG);
            testLog.Write(POPconLogWriter.IDS_CYCLESTARTS);
            testLog.Write(POPconLogWriter.IDS_CYCLEENDS);
            testLog.Write(POPconLogWriter.IDS_SMTPNAAUTH, testLog.no_cr(called_func));
            testLog.Write(POPconLogWriter.IDS_SMTPOUTTRIGGER);
            testLog.Write(POPconLogWriter.IDS_SMTPIN, "from@from.com", "to@to.com", 123123.ToString());
            testLog.Write(POPconLogWriter.IDS_NOAVUPDATE);
            testLog.Write(POPconLogWriter.IDS_EMAILSONSERVER, 12.ToString(), 11.ToString());
            testLog.Write(POPconLogWriter.IDS_SPAMCHECK);
            testLog.Write(POPconLogWriter.IDS_SPAMMSGFROM, "from@from.com", "subjectline");
            testLog.Write(POPconLogWriter.IDS_NOSPAM);
            testLog.Write(POPconLogWriter.IDS_SPAMFOUND1, "10.10.10.10", "spamlist.check.com");
            testLog.Write(POPconLogWriter.IDS_ISSPAM);
            testLog.Write(POPconLogWriter.IDS_SPAMSRVDIS, "blacklist.black.com");
            testLog.Write(POPconLogWriter.IDS_FORWARDEDTOUNKNOWN, "original@to.com", "now@to.com");

            testLog.Write(POPconLogWriter.IDS_BADLOCALIP, "192.1.1.1", "192.2.2.2");
            testLog.Write(POPconLogWriter.IDS_POPIMAPDENIEDCON, "pop.server.name", 110.ToString());
            testLog.Write(POPconLogWriter.IDS_NOLICENSESERVER);
            testLog.Write(POPconLogWriter.IDS_CONFIGCHANGED);
            testLog.Write(POPconLogWriter.IDS_ALLRCPTREFUSED);
            testLog.Write(POPconLogWriter.IDS_ERRREACT0A);
            testLog.Write(POPconLogWriter.IDS_ERRREACT1A);
            testLog.Write(POPconLogWriter.IDS_ERRREACT2A);
            testLog.Write(POPconLogWriter.IDS_ERRREACT3A, "new@to.com");
            testLog.Write(POPconLogWriter.IDS_ERR4);
            testLog.Write(POPconLogWriter.IDS_ERRREACT4A, "");
            testLog.Write(POPconLogWriter.IDS_RCPTREFUSED2, "to@to.com", testLog.no_cr(called_func));
            testLog.Write(POPconLogWriter.IDS_POLLMSG4, "pop3 account name", "192.168.1.1");
            testLog.Write(POPconLogWriter.IDS_AVPASSSTART);
            testLog.Write(POPconLogWriter.IDS_AVPASSFOUND, "virus name", "subject", "from@from.com");
            testLog.Write(POPconLogWriter.IDS_AVPASSNOFOUND);
            testLog.Write(POPconLogWriter.IDS_AVPASSPOSITION, 11.ToString(), 12.ToString());
            testLog.Write(POPconLogWriter.IDS_READPICKUP, 5.ToString());
            testLog.Write(POPconLogWriter.IDS_ARCHIVEPASSSTART);
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED2, "201200000000.msg");
            testLog.Write(POPconLogWriter.IDS_SENDERDENIED2, testLog.no_cr(called_func));
            testLog.Write(POPconLogWriter.IDS_TRANSFERFAILED3);
            testLog.Write(POPconLogWriter.IDS_ERRORLOADINGMSG2, "some reason");
            testLog.Write(POPconLogWriter.IDS_RETRIEVALFAILED2, testLog.build(POPconLogWriter.IDS_TIMEOUTHOST), 9999.ToString(), "--some last line read--");
            testLog.Write(POPconLogWriter.IDS_IGNORENONLOCAL, "unknown@recipient.com");
            testLog.Write(POPconLogWriter.IDS_ERRINFOCOMDAT, "some os error");
        }
        #endregion

        /// <summary>
        /// Disposes the component container, then lets ServiceBase release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ServiceName = "Service1";
		}
	}
}
