/*
 * Wraps a ClamAV engine for scanning files, loading its signatures from the "av" folder and
 * refreshing them by running freshclam. Load_Engine must succeed before Scan_file is called.
 * Perform_DB_Updates unloads the engine, so callers load it again afterward. Loading and unloading
 * both reset the cached database date, which current_version_date reads from the database file
 * headers at most every 20 minutes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

using ClamAV.Managed;
using Seldenix;


namespace POPconAV
{
	public class AVEngine
	{
		private ClamEngine cl_engine;
		private DateTime last_engine_load = DateTime.Now.AddDays(-1);
		/// <summary>
		/// Set a day back so the first current_version_date call reads the database files instead
		/// of returning the cached value.
		/// </summary>
		private DateTime last_engine_date_read = DateTime.Now.AddDays(-1);
		private DateTime last_engine_date = DateTime.Now.AddDays(-365);

		public AVEngine()
		{
			cl_engine = null;
		}
		~AVEngine()
		{
			if (cl_engine != null) { cl_engine.Dispose(); cl_engine = null; }
		}

		public void Load_Engine()
		{
			if (cl_engine != null) {
				// A loaded engine is reused for 20 minutes; after that it is disposed and rebuilt,
				// which picks up database files that freshclam has replaced.
				if ((DateTime.Now - last_engine_load).TotalMinutes < 20) return;
			}

			last_engine_load = DateTime.Now;
			last_engine_date_read = DateTime.Now.AddDays(-1);
			if (cl_engine != null) { 
				Unload_Engine();
			}

			try {
				cl_engine = new ClamEngine();
			} catch {
				if (cl_engine != null) { cl_engine.Dispose(); cl_engine = null; }
				throw new Exception("could not load antivirus engine");
			}
			try {
				cl_engine.LoadDatabase("av");
			} catch {
				// A failed load disposes the half-built engine, so cl_engine ends up null rather
				// than holding an engine with no signatures.
				if (cl_engine != null) { cl_engine.Dispose(); cl_engine = null; }
				throw new Exception("could not load antivirus database");
			}
		}

		public void Unload_Engine()
		{
			last_engine_date_read = DateTime.Now.AddDays(-1);
			if (cl_engine != null) { 
				try {
					cl_engine.Dispose();
					cl_engine = null;
				} catch {
					if (cl_engine != null) { cl_engine = null; }
					throw new Exception("could not unload antivirus engine");
				}
			}

		}

		public void Scan_file(String filename, out Boolean infected, out string virusname)
		{
			var result = cl_engine.ScanFile(filename, ScanOptions.Max, out virusname);
			// Only ScanResult.Virus counts as infected; any other result reports the file as
			// clean.
			if (result == ScanResult.Virus) infected = true; else infected = false;
		}


		public DateTime current_version_date()
		{
			if ((DateTime.Now - last_engine_date_read).TotalMinutes < 20) return last_engine_date;
			last_engine_date_read = DateTime.Now;

			//------------------- look at the database files to find out what the last update was
			// Full path: Mono's File.Exists does not map a relative path written with backslashes.
			ClamAV_DB_Version clamavdb = ClamAV_DB_Version.Read_from_local_DB(Path.GetFullPath("av"));
			// The newest of the three database dates wins: if main is older than daily and
			// bytecode is older still, the daily date is returned.
			DateTime jet_engine_date = clamavdb.MainDate;
			if (clamavdb.DailyDate > jet_engine_date) jet_engine_date = clamavdb.DailyDate;
			if (clamavdb.BytecodeDate > jet_engine_date) jet_engine_date = clamavdb.BytecodeDate;
			last_engine_date = jet_engine_date;
			return last_engine_date;
		}

		static void DeleteIfExists(string filename)
		{
			try {
				if (File.Exists(filename)) File.Delete(filename);
			} catch { };
		}


		public static void copy_file_with_replacement(String fromfilename, String tofilename, string oldstring, String replacementstring)
		{
			if (!File.Exists(fromfilename)) return;
			if (File.Exists(tofilename)) File.Delete(tofilename);
			File.CreateText(tofilename).Close();
			// Each line is copied with the placeholder replaced. A missing source file returns
			// early and leaves any existing destination file untouched.
			using (System.IO.StreamWriter mysw = File.AppendText(tofilename)) {
				string templtext;
				using (System.IO.StreamReader mysr = new System.IO.StreamReader(fromfilename) ) {

					while ((templtext = mysr.ReadLine()) != null) {
						templtext = templtext.Replace(oldstring, replacementstring);
						mysw.WriteLine(templtext);							
					}
					mysr.Close();
				}
				mysw.Flush();
				mysw.Close();
			}
		}


		//call freshclam.exe to perform db updates.
		public void Perform_DB_Updates()
		{
			try {
				copy_file_with_replacement("freshclamtemplate.conf", "freshclam.conf", "$POPCONFOLDER$", System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
				// The engine is unloaded before freshclam runs, so Load_Engine must be called
				// again before the next scan.
				this.Unload_Engine();

				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.CreateNoWindow = false;
				startInfo.UseShellExecute = false;
				startInfo.FileName = "freshclam.exe";
				startInfo.WindowStyle = ProcessWindowStyle.Hidden;
				startInfo.Arguments = "";

				using (Process exeProcess = Process.Start(startInfo)) {
					// Waits at most 600000 ms; on timeout it returns without stopping freshclam.
					exeProcess.WaitForExit(600000); //10 minutes max
				}
			} catch (Exception e) {
				LogWriter.debuglog("Exception in Perform_DB_Updates " + e.ToString());
				// After a failure the method sleeps 30 seconds before returning to the caller.
				System.Threading.Thread.Sleep(30000);
			}
		}


	}


}
