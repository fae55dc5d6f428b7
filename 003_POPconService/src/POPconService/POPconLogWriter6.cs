/*
 * Records the service's log text in three places: a queue read by getNextLogLine, a rolling window
 * of the last 100 entries used to refill that queue, and text files beside the executing assembly.
 * The Write overloads prefix the thread name and, for numeric IDs, turn the number into text
 * through build and ibuild before log() records it. log() copies each entry into internals.log via
 * debuglog, updates both lists under one lock, then writes POPconService.log under another lock,
 * trimming or rotating it. debuglog and exceptionlog are static and trim their files the same way.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;

namespace POPconService
{
    public partial class POPconLogWriter
    {
        /// <summary>
        /// Number of lines the trim step in log() aims to keep in POPconService.log: it copies the
        /// newest Max_Logfile_Length - 1 old lines, then appends the new entry. These three
        /// settings are per instance, while the lists, locks and timers below are static and shared
        /// by every instance.
        /// </summary>
        public int Max_Logfile_Length = 10000;
        /// <summary>
        /// Age in days, used only when Logfileoption is 1. Each write deletes the dated files from
        /// that many days back and the four days before; zero or less disables deletion.
        /// </summary>
        public int Max_Logfile_Age = 30;
        /// <summary>
        /// A value of 1 switches the main log to daily dated files and skips the trimming branch;
        /// any other value keeps a single file that is trimmed.
        /// </summary>
        public int Logfileoption = 0;
        static private object loglist_lock = new object();
        /// <summary>
        /// Queue of pending entries, oldest first, capped at 1000 by log(); entries past that cap
        /// are dropped from the front even if nobody has read them.
        /// </summary>
        static private List<string> loglist = new List<string>();
        /// <summary>
        /// Last 100 entries, kept regardless of what has been read, so a reconnecting reader can be
        /// given recent history.
        /// </summary>
        static private List<string> loglist_last100 = new List<string>();

        /// <summary>
        /// Dequeues the oldest pending entry, or returns an empty string when the queue is empty.
        /// Stored entries always begin with a timestamp, so an empty result means no data rather
        /// than a blank message.
        /// </summary>
        public string getNextLogLine()
        {
            string outstr = "";
            lock (loglist_lock)
            {
                if (0 < loglist.Count)
                {
                    outstr = loglist[0];
                    loglist.RemoveAt(0);
                }
            }
            return outstr;
        }
        /// <summary>
        /// Replaces the pending queue with a copy of the last 100 entries, discarding anything
        /// unread, so a reader that reconnects starts from recent history; later log() calls append
        /// after these.
        /// </summary>
        public void Reconnect_to_log()
        {
            lock (loglist_lock)
            {
                loglist = new List<string>();
                loglist.AddRange(loglist_last100);
            }
        }
        /// <summary>
        /// Serializes all access to POPconService.log across threads and instances, so the rename,
        /// trim and append steps never interleave.
        /// </summary>
        static private object fileLock = new object();
        /// <summary>
        /// Time of the last trim of the main log. It is set at type initialization, so the first
        /// trim waits until the hour component of the elapsed time reaches 1.
        /// </summary>
        static DateTime last_time_shortened = DateTime.Now;
        /// <summary>
        /// Joins a non-empty thread name and the text as "name: text". ThreadName maps the main
        /// thread to an empty string, so its lines carry no prefix.
        /// </summary>
        void log(string ThreadID, string whattolog)
        {
            if (ThreadID != "")
            {
                log(string.Format("{0}: {1}", ThreadID, whattolog));
            }
            else
            {
                log(whattolog);
            }
        }
        private void log(string whattolog_in)
        {
            // The result is the input with leading and trailing whitespace removed; debuglog and
            // exceptionlog use the same expression.
            string whattolog = System.Text.RegularExpressions.Regex.Replace(" " + whattolog_in, @"^[\w\.@\-\+=|\\<>#$*;_%^&{}\[\]:,\?/()~!`\uDEF3]", "").Trim();
            // we will always log the whole thing to the debug log, because we want to see what is really going on when there is trouble
            debuglog(whattolog);
            lock (loglist_lock)
            {
                loglist.Add(DateTime.Now.ToString() + ": " + whattolog);
                // Caps the unread queue at 1000 by dropping the oldest entries; with 1001 entries
                // after an add, index 0 is removed once.
                while (1000 < loglist.Count)
                {
                    loglist.RemoveAt(0);
                }
                loglist_last100.Add(DateTime.Now.ToString() + ": " + whattolog);
                while (100 < loglist_last100.Count)
                {
                    loglist_last100.RemoveAt(0);
                }
            }
            lock (fileLock)
            {
                try
                {

                    string servicecaption = "POPconService";
                    string whattowrite = whattolog;
                    string codebase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string saveog = codebase + @"\" + servicecaption + ".log";
                    string oldog = saveog + ".old";
                    // Name of yesterday's file, formatted yyyyMMdd, used as the rollover target in
                    // dated mode.
                    string datedlog = codebase + @"\" + servicecaption + (DateTime.Now.AddDays(-1)).ToString("yyyyMMdd") + ".log";

                    if (Logfileoption == 1)
                    {
                        // Whenever yesterday's dated file does not exist yet, the current log is
                        // renamed to it and a fresh POPconService.log is created further down.
                        // Once the dated file exists, later writes skip this step.
                        if (!File.Exists(datedlog))
                        {
                            if (File.Exists(saveog))
                            {
                                File.Move(saveog, datedlog);   // yesterdays log
                            }
                        }
                        if (0 < Max_Logfile_Age)
                        {
                            // Tries five dated files per write: with Max_Logfile_Age 30, these are
                            // the files dated 30, 31, 32, 33 and 34 days ago. A failure on any one
                            // of them is ignored.
                            for (int idl = 0; idl < 5; idl++)
                            {
                                try
                                {
                                    File.Delete(codebase + @"\" + servicecaption + (DateTime.Now.AddDays(0 - Max_Logfile_Age - idl)).ToString("yyyyMMdd") + ".log");
                                }
                                catch
                                {
                                    ;
                                }
                            }

                        }
                    }
                    // TimeSpan.Hours is the hour component of the elapsed time, not the total.
                    // After 40 minutes it is 0 and the entry is appended; after 1 h 10 min it is 1
                    // and the trim branch runs; after 24 h 30 min it is 0 again. Dated mode always
                    // appends.
                    if ((DateTime.Now - last_time_shortened).Hours < 1 || Logfileoption == 1)
                    {
                        if (!System.IO.Directory.Exists(codebase))
                        {
                            System.IO.Directory.CreateDirectory(codebase);
                        }
                        if (!File.Exists(saveog))
                        {
                            File.CreateText(saveog).Close();
                        }
                        using (StreamWriter w = File.AppendText(saveog))
                        {
                            w.Write(DateTime.Now.ToString() + ": " + whattowrite + Environment.NewLine);
                            w.Flush();
                            w.Close();
                        }
                    }
                    else
                    {
                        // Trim branch: the timer is reset first, then the log is renamed to .old,
                        // a new empty log is created and the newest lines are copied back.
                        last_time_shortened = DateTime.Now;
                        if (!System.IO.Directory.Exists(codebase))
                        {
                            System.IO.Directory.CreateDirectory(codebase);
                        }
                        if (!File.Exists(saveog))
                        {
                            File.CreateText(saveog).Close();
                        }
                        // File.Move fails if the target exists, so any leftover .old file from an
                        // earlier trim is removed first.
                        if (File.Exists(oldog))
                        {
                            File.Delete(oldog);
                        }
                        File.Move(saveog, oldog);
                        File.CreateText(saveog).Close();
                        int lines_in = 0;
                        using (StreamReader r = new StreamReader(oldog))
                        {
                            while (null != r.ReadLine()) lines_in++;
                        }

                        using (StreamWriter w = File.AppendText(saveog))
                        {
                            int line_nr_in = 0;
                            string readtext;
                            using (StreamReader r = new StreamReader(oldog))
                            {
                                while ((readtext = r.ReadLine()) != null)
                                {
                                    // Keeps lines whose zero-based index exceeds lines_in -
                                    // Max_Logfile_Length. With 10005 lines and a limit of 10000,
                                    // indices 6 to 10004 (9999 lines) are copied, and the new
                                    // entry makes 10000. With fewer lines than the limit the bound
                                    // is negative and every line is kept.
                                    if (line_nr_in > (lines_in - Max_Logfile_Length))
                                        w.WriteLine(readtext);
                                    line_nr_in++;
                                }
                                r.Close();
                            }
                            // Deleting .old is retried once after 500 ms, then abandoned silently;
                            // a leftover .old is removed before the next rename.
                            try
                            {
                                File.Delete(oldog);
                            }
                            catch (Exception)
                            {
                                Thread.Sleep(500);
                                try
                                {
                                    File.Delete(oldog);
                                }
                                catch (Exception)
                                {
                                    ;
                                }
                            }
                            w.WriteLine(DateTime.Now.ToString() + ": " + whattowrite);
                            w.Flush();
                            w.Close();
                        }
                    }
                }
                catch (Exception e1)
                {
                    // File errors go to the Windows event log under source POPconService and to
                    // internals.log. The entry already sits in the in-memory lists, because those
                    // were updated before the file work.
                    EventLog.WriteEntry("POPconService", "Error trying to log something: " + e1.ToString());
                    debuglog("exception when trying to log something: " + e1.ToString());
                }
            }
        }

        static private object debug_fileLock = new object();
        static DateTime debug_last_time_shortened = DateTime.Now;
        /// <summary>
        /// Static, so usable without an instance. Keeps internals.log next to the assembly trimmed
        /// to its newest 499999 old lines plus the new one, using the same rename-and-copy steps as
        /// log().
        /// </summary>
        public static void debuglog(string whattolog)
        {
            string filename = @"\internals.log";
            int Max_Logfile_Length = 500000;

            string whattowrite = System.Text.RegularExpressions.Regex.Replace(" " + whattolog, @"^[\w\.@\-\+=|\\<>#$*;_%^&{}\[\]:,\?/()~!`\uDEF3]", "").Trim();
            // Adds the thread-name prefix only when the text does not already start with it, so
            // entries from log(), which were prefixed there, are not prefixed twice. For the main
            // thread ThreadName() is empty, so the check looks for a leading ": ".
            if (0 != whattowrite.IndexOf(ThreadName() + ": "))
            {
                whattowrite = ThreadName() + ": " + whattowrite;
            }
            lock (debug_fileLock)
            {
                try
                {

                    string codebase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string saveog = codebase + filename;
                    string oldog = saveog + ".old";
                    if ((DateTime.Now - debug_last_time_shortened).Hours < 1)
                    {
                        if (!System.IO.Directory.Exists(codebase))
                        {
                            System.IO.Directory.CreateDirectory(codebase);
                        }
                        if (!File.Exists(saveog))
                        {
                            File.CreateText(saveog).Close();
                        }
                        using (StreamWriter w = File.AppendText(saveog))
                        {
                            w.Write(DateTime.Now.ToString() + ": " + whattowrite + Environment.NewLine);
                            w.Flush();
                            w.Close();
                        }
                    }
                    else
                    {
                        debug_last_time_shortened = DateTime.Now;
                        if (!System.IO.Directory.Exists(codebase))
                        {
                            System.IO.Directory.CreateDirectory(codebase);
                        }
                        if (!File.Exists(saveog))
                        {
                            File.CreateText(saveog).Close();
                        }
                        if (File.Exists(oldog))
                        {
                            File.Delete(oldog);
                        }
                        File.Move(saveog, oldog);
                        File.CreateText(saveog).Close();
                        int lines_in = 0;
                        using (StreamReader r = new StreamReader(oldog))
                        {
                            while (null != r.ReadLine()) lines_in++;
                        }

                        using (StreamWriter w = File.AppendText(saveog))
                        {
                            int line_nr_in = 0;
                            string readtext;
                            using (StreamReader r = new StreamReader(oldog))
                            {
                                while ((readtext = r.ReadLine()) != null)
                                {
                                    if (line_nr_in > (lines_in - Max_Logfile_Length))
                                        w.WriteLine(readtext);
                                    line_nr_in++;
                                }
                                r.Close();
                            }
                            try
                            {
                                File.Delete(oldog);
                            }
                            catch (Exception)
                            {
                                Thread.Sleep(500);
                                try
                                {
                                    File.Delete(oldog);
                                }
                                catch (Exception)
                                {
                                    ;
                                }
                            }
                            w.WriteLine(DateTime.Now.ToString() + ": " + whattowrite);
                            w.Flush();
                            w.Close();
                        }
                    }
                }
                catch (Exception e1)
                {
                    EventLog.WriteEntry("POPconService", "Error trying to log something: " + e1.ToString());
                }
            }
        }

        static private object exception_fileLock = new object();
        static DateTime exception_last_time_shortened = DateTime.Now;
        /// <summary>
        /// Writes to exceptions.log, trimmed to 100000 lines, after copying the prefixed text into
        /// internals.log. The debuglog call happens before exception_fileLock is taken, so this
        /// method never holds the two file locks together.
        /// </summary>
        public static void exceptionlog(string whattolog)
        {
            string filename = @"\exceptions.log";
            int Max_Logfile_Length = 100000;

            string whattowrite = System.Text.RegularExpressions.Regex.Replace(" " + whattolog, @"^[\w\.@\-\+=|\\<>#$*;_%^&{}\[\]:,\?/()~!`\uDEF3]", "").Trim();
            if (0 != whattowrite.IndexOf(ThreadName() + ": "))
            {
                whattowrite = ThreadName() + ": " + whattowrite;
            }
            debuglog(whattowrite);
            lock (exception_fileLock)
            {
                try
                {

                    string codebase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string saveog = codebase + filename;
                    string oldog = saveog + ".old";
                    if ((DateTime.Now - exception_last_time_shortened).Hours < 1)
                    {
                        if (!System.IO.Directory.Exists(codebase))
                        {
                            System.IO.Directory.CreateDirectory(codebase);
                        }
                        if (!File.Exists(saveog))
                        {
                            File.CreateText(saveog).Close();
                        }
                        using (StreamWriter w = File.AppendText(saveog))
                        {
                            w.Write(DateTime.Now.ToString() + ": " + whattowrite + Environment.NewLine);
                            w.Flush();
                            w.Close();
                        }
                    }
                    else
                    {
                        exception_last_time_shortened = DateTime.Now;
                        if (!System.IO.Directory.Exists(codebase))
                        {
                            System.IO.Directory.CreateDirectory(codebase);
                        }
                        if (!File.Exists(saveog))
                        {
                            File.CreateText(saveog).Close();
                        }
                        if (File.Exists(oldog))
                        {
                            File.Delete(oldog);
                        }
                        File.Move(saveog, oldog);
                        File.CreateText(saveog).Close();
                        int lines_in = 0;
                        using (StreamReader r = new StreamReader(oldog))
                        {
                            while (null != r.ReadLine()) lines_in++;
                        }

                        using (StreamWriter w = File.AppendText(saveog))
                        {
                            int line_nr_in = 0;
                            string readtext;
                            using (StreamReader r = new StreamReader(oldog))
                            {
                                while ((readtext = r.ReadLine()) != null)
                                {
                                    if (line_nr_in > (lines_in - Max_Logfile_Length))
                                        w.WriteLine(readtext);
                                    line_nr_in++;
                                }
                                r.Close();
                            }
                            try
                            {
                                File.Delete(oldog);
                            }
                            catch (Exception)
                            {
                                Thread.Sleep(500);
                                try
                                {
                                    File.Delete(oldog);
                                }
                                catch (Exception)
                                {
                                    ;
                                }
                            }
                            w.WriteLine(DateTime.Now.ToString() + ": " + whattowrite);
                            w.Flush();
                            w.Close();
                        }
                    }
                }
                catch (Exception e1)
                {
                    EventLog.WriteEntry("POPconService", "Error trying to exception-log something: " + e1.ToString());
                }
            }
        }
        /// <summary>
        /// Returns the current thread's Name, except that the thread named "POPcon Main Thread"
        /// gets an empty string so its lines carry no prefix. An unnamed thread gives null, which
        /// string concatenation treats as empty.
        /// </summary>
        static string ThreadName()
        {
            if (Thread.CurrentThread.Name == "POPcon Main Thread") return "";
            return Thread.CurrentThread.Name;
        }
        /// <summary>
        /// Every Write overload tags the text with the calling thread's name and sends it through
        /// log(). Each call therefore reaches the queue, the history, internals.log and
        /// POPconService.log.
        /// </summary>
        public void Write(string whattolog)
        {
            log(ThreadName(), whattolog);
        }
        public void Write(int MessageID)
        {
            log(ThreadName(), build(MessageID));
        }
        public void Write(int MessageID, string parameters)
        {
            log(ThreadName(), build(MessageID, parameters));
        }
        public void Write(int MessageID, string param1, string param2)
        {
            log(ThreadName(), build(MessageID, param1, param2));
        }
        public void Write(int MessageID, string param1, string param2, string param3)
        {
            log(ThreadName(), build(MessageID, param1, param2, param3));
        }
        public void Write(int MessageID, string param1, string param2, string param3, string param4)
        {
            log(ThreadName(), build(MessageID, param1, param2, param3, param4));
        }
        public void Write(int MessageID, string param1, string param2, string param3, string param4, string param5)
        {
            log(ThreadName(), build(MessageID, param1, param2, param3, param4, param5));
        }
        /// <summary>
        /// Looks up resource key "str" + MessageID (45 gives "str45"), replaces each "$EX" with the
        /// strExchange resource, and fills placeholders {0} to {4} with the five arguments. A
        /// missing key returns "unknown log code [45]". A placeholder above {4} or a stray brace in
        /// the text makes string.Format throw.
        /// </summary>
        public string ibuild(int MessageID, string p1, string p2, string p3, string p4, string p5)
        {
            string outstr;
            outstr = POPconService.Resources.Strings.ResourceManager.GetString("str" + MessageID.ToString());
            if (outstr != null) outstr = outstr.Replace("$EX",POPconService.Resources.Strings.strExchange);
            if (outstr == null)
            {
                return "unknown log code [" + MessageID.ToString() + "]";
            }
            else
            {
                return string.Format(outstr, p1, p2, p3, p4, p5);
            }
        }
        /// <summary>
        /// The build overloads pad missing parameters with empty strings, so ibuild always gets
        /// five format arguments.
        /// </summary>
        public string build(int MessageID)
        {
            return ibuild(MessageID, "", "", "", "", "");
        }
        public string build(int MessageID, string p1)
        {
            return ibuild(MessageID, p1, "", "", "", "");
        }
        public string build(int MessageID, string p1, string p2)
        {
            return ibuild(MessageID, p1, p2, "", "", "");
        }
        public string build(int MessageID, string p1, string p2, string p3)
        {
            return ibuild(MessageID, p1, p2, p3, "", "");
        }
        public string build(int MessageID, string p1, string p2, string p3, string p4)
        {
            return ibuild(MessageID, p1, p2, p3, p4, "");
        }
        public string build(int MessageID, string p1, string p2, string p3, string p4, string p5)
        {
            return ibuild(MessageID, p1, p2, p3, p4, p5);
        }
        /// <summary>
        /// Drops every character below 0x20, such as CR, LF and tab, and keeps spaces and
        /// everything above; a null input throws on instr.Length.
        /// </summary>
        public string no_cr(string instr)
        {
            string tempstr = "";
            for (int i = 0; i < instr.Length; i++)
            {
                if (instr[i] >= 0x20) tempstr += instr[i];
            }
            return tempstr;
        }
    }
}
