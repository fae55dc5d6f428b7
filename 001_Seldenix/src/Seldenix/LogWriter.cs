using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;

namespace Seldenix
{

	public class LogWriter
	{
        //the debug log accumulates unlimited logfile length and a fears that writing to a log file
        //may randomly fail. Therefore there is pseudo performance optimization.
        //If debug_last_time_shortened is not at least 1 hours old, the log file is just appended.
        //Otherwise the log file is rewritten to be only 10000 lines long.
        //That way an error on lines will lead to a data loss of at most 1 hour.

        //Shortent debug file if last shortening was > 1h ago
        public static void debuglog(string whattolog)
		{
            const string DebugFilename = "\\internals.log";
            const int DebugLogLen = 10000;

            // The prefix is added unless the message already starts with it. Unnamed threads and
            // the thread named "Main Thread" get a bare ": " prefix.
            string whatactuallytolog = whattolog;
            //add thread id
            if (whatactuallytolog.IndexOf(ThreadName() + ": ") != 0)
				whatactuallytolog = ThreadName() + ": " + whatactuallytolog;

			// Serializes writers within this process only.
			lock (debug_fileLock) {
				try {
					//if it doesn't exist, create file
					//always/automatically logging into startup folder
					string foldername = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					string filename = foldername + DebugFilename;
					string old_filename = filename + ".old";
					//every full hour, shorten this file to 10000 lines
					TimeSpan loglifespan = System.DateTime.Now - debug_last_time_shortened;
					// A trim happens on the first call at least one hour after the last trim,
					// counting from class initialization.
					if (loglifespan.TotalHours < 1) { //otherwise rewrite the file with only the last 10000 lines logged
						if (!System.IO.Directory.Exists(foldername))
							System.IO.Directory.CreateDirectory(foldername);
						if (!System.IO.File.Exists(filename))
							System.IO.File.CreateText(filename).Close();
						using (System.IO.StreamWriter mysw = System.IO.File.AppendText(filename)) {
							mysw.Write(System.DateTime.Now.ToString() + ": " + whatactuallytolog + Environment.NewLine);
							mysw.Flush();
							mysw.Close();
						}
					} else {
						debug_last_time_shortened = System.DateTime.Now;
						if (!System.IO.Directory.Exists(foldername))
							System.IO.Directory.CreateDirectory(foldername);
						if (!System.IO.File.Exists(filename))
							System.IO.File.CreateText(filename).Close();
						if (System.IO.File.Exists(old_filename))
							System.IO.File.Delete(old_filename);
						// The log is moved aside and its lines counted first, then the tail is
						// copied back.
						System.IO.File.Move(filename, old_filename);
						System.IO.File.CreateText(filename).Close();

						Int64 lineswritten = 0;
						//read old file, count length
						using (StreamReader myr = new StreamReader(old_filename)) {
							while (myr.ReadLine() != null) {
								lineswritten++;
							}
						}

						using (System.IO.StreamWriter mysw = System.IO.File.AppendText(filename)) {
							Int64 linesread = 0;
							//read old file (if any), fill new file with last 10000
							using (System.IO.StreamReader mysr = new System.IO.StreamReader(old_filename)) {
								string templtext;
								while ((templtext = mysr.ReadLine()) != null) {
									// Keeps lines whose zero-based index is above the count minus
									// 10000, which is the last 9999 lines; with the new entry the
									// file holds 10000. For example, 12000 old lines keep indexes
									// 2001 to 11999. Shorter logs are kept whole.
									if (linesread > lineswritten - DebugLogLen) {
										mysw.WriteLine(templtext);
									}
									linesread++;
								}
								mysr.Close();
							}
							// A failed delete leaves the .old file in place, and the next trim
							// deletes it before the move.
							try {
								System.IO.File.Delete(old_filename);
							} catch {
								//just in case, retry after a moment
								System.Threading.Thread.Sleep(500);
								try {
									System.IO.File.Delete(old_filename);
								} catch { }
							}
							mysw.WriteLine(System.DateTime.Now.ToString() + ": " + whatactuallytolog);
							mysw.Flush();
							mysw.Close();
						}
					}
				} catch (IOException e) {
					// Only IOException is sent to the event log; other exceptions reach the
					// caller.
					EventLog.WriteEntry("POPconService", "Error trying to log \"" + whattolog + "\": " + e.ToString());
				}
			}
		}

        static string ThreadName()
        {
            if (Thread.CurrentThread.Name == "Main Thread")
                return "";
            return Thread.CurrentThread.Name;
        }

        static object debug_fileLock = new object();

        static DateTime debug_last_time_shortened = System.DateTime.Now;


        public string no_cr(string instr)
		{
			string rval = "";
			// Drops every character below code 32, including tab, CR and LF.
			for (int i = 0; i < instr.Length; i++)
				if (instr[i] >= 32)
					rval += instr[i];
			return rval;
		}
	}
}
