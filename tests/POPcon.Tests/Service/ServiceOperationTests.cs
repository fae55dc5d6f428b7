/*
 * Drives the admin's WCF operations against a running service. It covers saving the configuration
 * and the reload it triggers, rejoining the log, listing and flagging downloaded messages,
 * triggering accounts and reading the AV version. A uids file for account ACC1 is prepared before
 * Start so the message queries have data.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using POPconService;
using Xunit;

namespace POPcon.Tests.Service
{
	public class ServiceOperationTests
	{
		static int Count(string text, string what)
		{
			// Escaped so that dots in the log text match only dots.
			return Regex.Matches(text, Regex.Escape(what)).Count;
		}

		[Fact]
		public void WCF_operations_answer_the_admin()
		{
			POPconConfiguration config = new POPconConfiguration();
			config.POP3_IMAP_Hosts = new[] { new cPOP3_IMAP_Properties { AccountID = "ACC1", Displayname = "Closed", Server = "127.0.0.1", Port = 1, Schedule_secs = 86400 } };
			cMessages_already_downloaded known = new cMessages_already_downloaded("ACC1");
			known.msgs.Add(new cMessage_already_downloaded { UID = "U1", subject = "first" });
			known.msgs.Add(new cMessage_already_downloaded { UID = "U2", subject = "second" });
			// Write_to_file puts uids_ACC1.dat in ServiceRun.TestDir. The move places it in the
			// service's folder before Start.
			known.Write_to_file();
			using (ServiceRun service = new ServiceRun(config))
			{
				File.Move(Path.Combine(ServiceRun.TestDir, "uids_ACC1.dat"), service["uids_ACC1.dat"]);
				service.Start();
				IWCFServiceP client = ServiceRun.Client();

				POPconConfiguration loaded = client.LoadConfig();
				loaded.Postmaster = "changed@example.test";
				client.SaveConfig(loaded);
				Assert.Contains("changed@example.test", service.Text("popcon.config"));
				ServiceRun.WaitFor(() => service.Text("internals.log").Contains("POPconAdmin tells us to re-read settings"), 30, "the reload");

				client.Reconnect_to_log();
				Assert.Contains("starting", client.getNextLogLine());

				Assert.Equal(2, client.getCountMessages_already_downloaded("ACC1"));
				// Indexes are zero-based: 1 is the second message, and 2, past the end, gives
				// null.
				Assert.Equal("second", client.getMessage_already_downloaded("ACC1", 1).subject);
				Assert.Null(client.getMessage_already_downloaded("ACC1", 2));
				client.redownload_Message_already_downloaded("ACC1", "U2");
				// (?s) lets the lazy .*? span lines, tying the redownload flag to the nearest U2
				// entry.
				Assert.Matches("(?s)<UID>U2</UID>.*?<redownload>true</redownload>", service.Text("uids_ACC1.dat"));

				// the account is due once at the start; Trigger and TriggerAll make it due again at once
				ServiceRun.WaitFor(() => Count(service.Log, "Checking account Closed.") == 1, 60, "the first run");
				client.Trigger("ACC1");
				ServiceRun.WaitFor(() => Count(service.Log, "Checking account Closed.") == 2, 30, "the triggered run");
				client.TriggerAll();
				ServiceRun.WaitFor(() => Count(service.Log, "Checking account Closed.") == 3, 30, "the run of all accounts");

				// The AV engine has not finished loading yet.
				Assert.Equal("<loading..>", client.get_av_version());
			}
		}
	}
}
