/*
 * Tests the ClamAV support: reading database versions from .cvd/.cld headers, XML round-tripping
 * them, scanning with AVEngine, and the debuglog writer. WriteHeader builds a ClamAV-VDB header
 * line whose build date and version vary, while its other fields stay fixed. The AV test switches
 * the process's current directory, because the engine works with relative paths there, and
 * restores it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using POPconAV;
using Seldenix;
using Xunit;

namespace POPcon.Tests.Seldenix
{
	public class SeldenixTests
	{
		/// <summary>
		/// Folder of the test assembly; the custom signature file is copied from its data/av
		/// subfolder.
		/// </summary>
		static readonly string OutDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

		static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "popcon-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		static void WriteHeader(string file, string date, int version)
		{
			// Dates use the header form "dd MMM yyyy HH-mm +zzzz", so "20-09" is 20:09.
			File.WriteAllText(file, "ClamAV-VDB:" + date + ":" + version + ":4441498:63:57f568e052e8f6a9511c4886d8651f24:n/a:tester:1554487593\nbody");
		}

		[Fact]
		public void Read_from_local_DB_reads_headers_and_keeps_defaults_for_a_missing_set()
		{
			string folder = NewFolder();
			// daily is given as .cld and main as .cvd, so both extensions are read.
			WriteHeader(Path.Combine(folder, "daily.cld"), "05 Apr 2019 20-09 +0000", 25477);
			WriteHeader(Path.Combine(folder, "main.cvd"), "10 Jun 2017 19-39 +0000", 58);

			// bytecode is missing: daily and main are read, bytecode keeps its defaults
			ClamAV_DB_Version partial = ClamAV_DB_Version.Read_from_local_DB(folder);
			Assert.Equal(25477, partial.DailyVersion);
			Assert.Equal(58, partial.MainVersion);
			// Compared in UTC because the header offset is +0000.
			Assert.Equal(new DateTime(2019, 4, 5, 20, 9, 0), partial.DailyDate.ToUniversalTime());
			Assert.Equal(0, partial.BytecodeVersion);
			// The missing bytecode set keeps version 0 and date 1.1.2000, and LastUpdate keeps its
			// 2000-01-01 default while any set is absent.
			Assert.Equal(DateTime.Parse("1.1.2000"), partial.BytecodeDate);
			Assert.Equal(new DateTime(2000, 1, 1), partial.LastUpdate);
			// The hash is expected as hex text: 32 bytes give 64 characters.
			Assert.Equal(64, partial.MainSHA256.Length);

			WriteHeader(Path.Combine(folder, "bytecode.cvd"), "01 Jan 2020 08-00 +0000", 331);
			ClamAV_DB_Version full = ClamAV_DB_Version.Read_from_local_DB(folder);
			Assert.Equal(331, full.BytecodeVersion);
			// With all three present, LastUpdate equals the daily date (2019), not the newer
			// bytecode date (2020).
			Assert.Equal(full.DailyDate, full.LastUpdate);

			string xml = Path.Combine(folder, "version.xml");
			ClamAV_DB_Version.Write_to_file(full, xml);
			ClamAV_DB_Version back = ClamAV_DB_Version.Read_from_file(xml);
			Assert.Equal(full.DailySHA256, back.DailySHA256);
			Assert.Equal(full.BytecodeDate, back.BytecodeDate);
			Assert.Equal(331, back.BytecodeVersion);
		}

		[Fact]
		public void AVEngine_finds_the_custom_signature_and_reads_the_newest_date()
		{
			string folder = NewFolder();
			string av = Path.Combine(folder, "av");
			Directory.CreateDirectory(av);
			File.Copy(Path.Combine(OutDir, "data", "av", "popcontest.ndb"), Path.Combine(av, "popcontest.ndb"));
			File.WriteAllText(Path.Combine(folder, "infected.eml"), "Subject: x\r\n\r\nhello POPCON-AV-TEST-PATTERN bye\r\n");
			File.WriteAllText(Path.Combine(folder, "clean.eml"), "Subject: x\r\n\r\nhello\r\n");

			// The current directory belongs to the whole process, so the finally block puts it
			// back even when an assert fails.
			string old = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(folder);
			try
			{
				AVEngine engine = new AVEngine();
				engine.Load_Engine();
				engine.Scan_file("infected.eml", out bool infected, out string virus);
				Assert.True(infected);
				// Only the signature name's prefix is checked.
				Assert.StartsWith("POPcon.Test.Signature", virus);
				engine.Scan_file("clean.eml", out infected, out virus);
				Assert.False(infected);

				WriteHeader(Path.Combine(av, "daily.cvd"), "05 Apr 2019 20-09 +0000", 1);
				WriteHeader(Path.Combine(av, "main.cvd"), "10 Jun 2017 19-39 +0000", 2);
				WriteHeader(Path.Combine(av, "bytecode.cvd"), "01 Jan 2020 08-00 +0000", 3);
				// Unlike LastUpdate, current_version_date gives the newest of the three headers:
				// bytecode at 2020-01-01 08:00.
				Assert.Equal(new DateTime(2020, 1, 1, 8, 0, 0), engine.current_version_date().ToUniversalTime());
				engine.Unload_Engine();
			}
			finally
			{
				Directory.SetCurrentDirectory(old);
			}
		}

		[Fact]
		public void debuglog_writes_the_line_with_the_thread_name_to_internals_log()
		{
			string line = "debuglog test " + Guid.NewGuid();
			// The thread name appears in the log line. The GUID makes the line unique, so the last
			// line of internals.log must be this one.
			Thread t = new Thread(() => LogWriter.debuglog(line)) { Name = "Tester" };
			t.Start();
			t.Join();
			string log = Path.Combine(Path.GetDirectoryName(typeof(LogWriter).Assembly.Location), "internals.log");
			Assert.EndsWith(": Tester: " + line, File.ReadAllLines(log).Last());
		}
	}
}
