/*
 * Keeps a shared record of message IDs already handled, so a message seen again with the same ID,
 * recipient and subject can be recognised, and saves that record as XML beside the executable.
 * cknown_MessageIDs guards one list with a reader-writer lock: lookups and saving take the read
 * lock, while adding, pruning and loading take the write lock. Read_from_file replaces the list
 * with the saved contents; add and remove_old_entries change it in memory, and Write_to_file
 * stores it again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace POPconService
{
    public class ThreadParameters
    {
        public int thread_number;
        public string account_id;
        public POPcon.POPconConfiguration config;
        public POPcon.cPOP3_IMAP_Properties account;
        public bool retry_not_pickup;
    }
    /// <summary>
    /// One remembered message; both constructors stamp last_seen with the current local time, which
    /// remove_old_entries uses to age the entry.
    /// </summary>
    public class cMessageID
    {
        public string ID;
        public DateTime last_seen;
        public string Recipient;
        public string Subject;

        public cMessageID(string newID, string nRecipient, string nSubject)
        {
            ID = newID;
            Recipient = nRecipient;
            Subject = nSubject;
            last_seen = DateTime.Now;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild the list; the placeholder
        /// values are overwritten by the fields read from the file.
        /// </summary>
        public cMessageID()
        {
            ID = "<not set>";
            Recipient = "";
            Subject = "";
            last_seen = DateTime.Now;

        }
    }

    public class cknown_MessageIDs
    {
        private ReaderWriterLockSlim lock_known_MessageIDs = new ReaderWriterLockSlim();
        private List<cMessageID> IDs = new List<cMessageID>();

        /// <summary>
        /// A match needs ID, recipient and subject all equal; an entry whose ID is NO_INFO never
        /// matches, so add stores a fresh entry for each such message.
        /// </summary>
        public bool is_known(string ID, string Recipient, string Subject)
        {
            bool result = false;

            lock_known_MessageIDs.EnterReadLock();

            try
            {
                result = IDs.Exists(i => (i.ID == ID) &&
                                         (i.Subject == Subject) &&
                                         (i.Recipient == Recipient) &&
                                         (i.ID != "NO_INFO"));
            }
            finally
            {
                lock_known_MessageIDs.ExitReadLock();
            }

            return result;
        }

        public void add(string ID, string Recipient, string Subject)
        {
            // is_known takes and releases the read lock itself before the write lock is requested;
            // with the default non-recursive lock, entering the write lock while holding the read
            // lock would throw.
            if (!is_known(ID, Recipient, Subject))
            {
                // acquire write lock, wait if some other thread holds the lock
                lock_known_MessageIDs.EnterWriteLock();
                try
                {
                    IDs.Add(new cMessageID(ID, Recipient, Subject));
                }
                finally
                {
                    lock_known_MessageIDs.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Entries are kept for Max_Age_Days after they were last seen; older ones are dropped.
        /// </summary>
        public const int Max_Age_Days = 30;

        public void remove_old_entries()
        {
            lock_known_MessageIDs.EnterWriteLock();
            try
            {
                // Example: an entry last seen 30.5 days ago gives 30.5 > 30 and is removed, while
                // one exactly 30 days old stays.
                IDs.RemoveAll(i => (DateTime.Now - i.last_seen).TotalDays > Max_Age_Days);
            }
            finally
            {
                lock_known_MessageIDs.ExitWriteLock();
            }
        }

        public void Read_from_file()
        {
            DateTime StopWatch = DateTime.Now;

            lock_known_MessageIDs.EnterWriteLock();

            try
            {
                string filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\MessageIDs.dat";

                try
                {
                    // A missing file is treated as a first run.
                    if (File.Exists(filename) == false)
                    {
                        IDs = new List<cMessageID>();       // init ids so it contains at least a valid set
                        return;
                    }

                    XmlSerializer reader = new XmlSerializer(typeof(List<cMessageID>));
                    using (System.IO.TextReader file = new System.IO.StreamReader(filename))
                    {
                        IDs = (List<cMessageID>)reader.Deserialize(file);
                    }
                }
                catch (Exception e)
                {
                    // On a read or parse failure the error is only logged and the list keeps what
                    // it held before the call.
                    POPconLogWriter.exceptionlog("Exception in cknown_MessageIDs.Read_from_file: " + e.ToString());
                }

            }
            finally
            {
                lock_known_MessageIDs.ExitWriteLock();
            }

            // Elapsed seconds are truncated, so only runs of six seconds or more are logged; 5.9 s
            // gives 5 and is skipped.
            int ticks = (int)(DateTime.Now - StopWatch).TotalSeconds;
            if (ticks > 5) POPconLogWriter.debuglog("Slow cknown_MessageIDs.Read_from_file: " + ticks + " seconds");
        }

        public void Write_to_file()
        {
            // We use serial xml for persistance

            DateTime StopWatch = DateTime.Now;

            // Serializing only reads the list, so the read lock lets is_known callers continue
            // while writers wait.
            lock_known_MessageIDs.EnterReadLock();

            try
            {
                string filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\MessageIDs.dat";

                try
                {
                    XmlSerializer writer = new XmlSerializer(typeof(List<cMessageID>));
                    System.IO.TextWriter file = new System.IO.StreamWriter(filename);

                    writer.Serialize(file, IDs);
                    file.Close();
                }
                catch (Exception e)
                {
                    POPconLogWriter.exceptionlog("Exception in cknown_MessageIDs.Write_to_file: " + e.ToString());
                }
            }
            finally
            {
                lock_known_MessageIDs.ExitReadLock();
            }

            int ticks = (int)(DateTime.Now - StopWatch).TotalSeconds;
            if (ticks > 5) POPconLogWriter.debuglog("Slow cknown_MessageIDs.Write_to_file: " + ticks + " seconds");
        }
    }
}
