/*
 * Checks the virus scan of a service that has a test signature file in its "av" folder. The first
 * test sends a message matching the signature through each value of AV_Deliver_or_Divert: badmail
 * with a notice to the postmaster, the virus operator, the recipient, or deletion. A clean message
 * is delivered unchanged. The second test runs the signature update in a temporary folder and
 * checks that it writes freshclam.conf and logs an exception when freshclam cannot start.
 */
using System;
using System.IO;
using System.Linq;
using POPconAV;
using POPconService;
using Xunit;

namespace POPcon.Tests.Checks
{
	public class VirusTests
	{
		[Fact]
		public void Infected_messages_go_to_badmail_the_operator_their_recipient_or_nowhere()
		{
			using (SmtpStandIn smtp = new SmtpStandIn())
			{
				POPconConfiguration config = new POPconConfiguration { SMTP_Server = "127.0.0.1", SMTP_Port = smtp.Port, Postmaster = "postmaster@corp.test",
					Enable_Antivirus = 1, AV_Deliver_or_Divert = 0, Virus_Operator = "virusop@corp.test" };
				using (ServiceRun service = new ServiceRun(config))
				{
					// The signature file must be in place before Start, so the engine loads it.
					// Its signature matches the pattern written into the message body.
					Directory.CreateDirectory(service["av"]);
					File.Copy(Path.Combine(ServiceRun.TestDir, "data", "av", "popcontest.ndb"), Path.Combine(service["av"], "popcontest.ndb"));
					service.Pickup(Servers.Eml("to@corp.test", "infected 0", body: "POPCON-AV-TEST-PATTERN"));
					service.Pickup(Servers.Eml("to@corp.test", "clean"));
					service.Start();
					// In mode 0 only two messages arrive: the clean one and the notice to the
					// postmaster. The infected message itself is written to badmail.
					ServiceRun.WaitFor(() => smtp.Received.Count == 2, 60, "the clean message and the notice");
					Assert.Contains("Subject: clean", Assert.Single(smtp.To("to@corp.test")).Data);
					string notice = Assert.Single(smtp.To("postmaster@corp.test")).Data;
					Assert.Contains("Reason: Virus POPcon.Test.Signature", notice);
					Assert.Contains("infected 0", File.ReadAllText(Assert.Single(service.Files("badmail"), f => f.EndsWith(".eml"))));
					IWCFServiceP client = ServiceRun.Client();
					// Parse throws unless the reported signature version is a date, which fails
					// the test.
					DateTime.Parse(client.get_av_version());

					foreach (int mode in new[] { 1, 2, 3 })
					{
						POPconConfiguration changed = client.LoadConfig();
						changed.AV_Deliver_or_Divert = mode;
						client.SaveConfig(changed);
						// Each save makes the service re-read its settings once, so the count of
						// "re-read settings" lines equals the mode after each save.
						ServiceRun.WaitFor(() => service.Text("internals.log").Split('\n').Count(l => l.Contains("re-read settings")) == mode, 30, "the reload");
						service.Pickup(Servers.Eml("to@corp.test", "infected " + mode, body: "POPCON-AV-TEST-PATTERN"));
						// The log names the signature with ".UNOFFICIAL" appended, while the
						// notice above is checked only for its beginning.
						ServiceRun.WaitFor(() => service.Log.Contains("Virus POPcon.Test.Signature.UNOFFICIAL found in message \"infected " + mode), 60, "mode " + mode);
					}
					ServiceRun.WaitFor(() => service.Log.Contains("Message deleted."), 30, "the deletion");
					// Mode 1 sends to the virus operator, mode 2 to the recipient, and mode 3
					// deletes the message, so no message contains "infected 3".
					Assert.Contains("infected 1", Assert.Single(smtp.To("virusop@corp.test")).Data);
					Assert.Single(smtp.To("to@corp.test"), m => m.Data.Contains("infected 2"));
					Assert.DoesNotContain(smtp.Received, m => m.Data.Contains("infected 3"));
				}
			}
		}

		[Fact]
		public void The_signature_update_writes_freshclam_conf_and_logs_that_freshclam_cannot_start()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.Copy(Path.Combine(ServiceRun.TestDir, "freshclamtemplate.conf"), Path.Combine(folder, "freshclamtemplate.conf"));
			string log = Path.Combine(ServiceRun.TestDir, "internals.log");
			// Only log text written after this point is searched, so an earlier run's entry cannot
			// satisfy the assertion.
			int logged = File.Exists(log) ? File.ReadAllText(log).Length : 0;
			string old = Directory.GetCurrentDirectory();
			// Perform_DB_Updates reads its template from the current directory and writes
			// freshclam.conf there. The directory is restored in finally, because the other tests
			// depend on it.
			Directory.SetCurrentDirectory(folder);
			try
			{
				new AVEngine().Perform_DB_Updates();
			}
			finally
			{
				Directory.SetCurrentDirectory(old);
			}
			string conf = File.ReadAllText(Path.Combine(folder, "freshclam.conf"));
			// The database folder is written as TestDir with "\\av" appended, joined by a
			// backslash.
			Assert.Contains("DatabaseDirectory " + ServiceRun.TestDir + "\\av", conf);
			Assert.Contains("Exception in Perform_DB_Updates", File.ReadAllText(log).Substring(logged));
		}
	}
}
