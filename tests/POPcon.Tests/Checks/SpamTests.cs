/*
 * Checks the spam filter in two ways. The first test runs a service whose own whitelist and
 * blacklist and two DNS blocklists sort four pickup messages. It then switches Antispam_Mode from
 * 0 to 1 and 2 and checks what each mode does with spam. The second test calls
 * cWhiteBlackList.Check directly on a parsed message, once for each kind of list entry.
 */
using System;
using System.IO;
using System.Linq;
using Chilkat;
using POPconService;
using Xunit;

namespace POPcon.Tests.Checks
{
	public class SpamTests
	{
		static string Eml(string subject, string ip, string from = "x@example.org")
		{
			// The Received header carries the sending IP, which the blocklist lookups check.
			return "Received: from mx.example.org ([" + ip + "]) by gw.corp.test\r\n" + Servers.Eml("to@corp.test", subject, from);
		}

		[Fact]
		public void Whitelist_blacklist_and_blocklists_sort_out_spam_which_each_mode_handles()
		{
			string[] hosts = { "127.0.0.2 7.113.0.203.bl.popcon.test", "127.0.0.2 1.1.168.192.broken.popcon.test" };
			// Changes the machine's /etc/hosts, which needs write access. The old text is written
			// back in finally, even when the test fails.
			string saved = File.ReadAllText("/etc/hosts");
			File.AppendAllLines("/etc/hosts", hosts);
			try
			{
				using (SmtpStandIn smtp = new SmtpStandIn())
				{
					POPconConfiguration config = new POPconConfiguration { SMTP_Server = "127.0.0.1", SMTP_Port = smtp.Port, Enable_Antispam = true, Antispam_Mode = 0,
						Spam_Operator = "spamop@corp.test", Spamservers = new[] { "bl.popcon.test", "broken.popcon.test" } };
					config.OwnWhitelist.Senders = new[] { "friend@" };
					config.OwnBlacklist.Subjects = new[] { "casino" };
					using (ServiceRun service = new ServiceRun(config))
					{
						// The whitelisted sender wins over both the blacklisted subject and the
						// listed IP, so "casino night" is delivered normally.
						service.Pickup(Eml("casino night", "203.0.113.7", "friend@example.org"));
						service.Pickup(Eml("casino", "198.51.100.1"));
						service.Pickup(Eml("listed", "203.0.113.7"));
						service.Pickup(Eml("clean", "198.51.100.1"));
						service.Start();
						// In mode 0 spam goes to the spam operator, so the four deliveries are two
						// spam messages for spamop and two normal ones.
						ServiceRun.WaitFor(() => smtp.Received.Count == 4, 60, "four deliveries");
						string[] spam = smtp.To("spamop@corp.test").Select(m => m.Data).ToArray();
						Assert.Equal(2, spam.Length);
						Assert.Single(spam, m => m.Contains("Subject: [SPAM] casino\r\n") && m.Contains("X-POPCON-SPAMCHECK: Blacklisted in own blacklist"));
						Assert.Single(spam, m => m.Contains("Subject: [SPAM] listed\r\n") && m.Contains("X-POPCON-SPAMCHECK: IP 203.0.113.7 blacklisted on bl.popcon.test"));
						Assert.Equal(new[] { "casino night", "clean" }, smtp.To("to@corp.test").Select(m => m.Data.Contains("casino night") ? "casino night" : "clean").OrderBy(s => s));
						Assert.Contains("Blocklist broken.popcon.test answers for every address and is skipped in this pass.", service.Log);
						Assert.Contains("Own whitelist: found in sender: friend@", service.Log);

						IWCFServiceP client = ServiceRun.Client();
						foreach (int mode in new[] { 1, 2 })
						{
							POPconConfiguration changed = client.LoadConfig();
							changed.Antispam_Mode = mode;
							client.SaveConfig(changed);
							// Each save makes the service re-read its settings once, so the wait
							// counts the log lines up to the current mode before the next message
							// is picked up.
							ServiceRun.WaitFor(() => service.Text("internals.log").Split('\n').Count(l => l.Contains("re-read settings")) == mode, 30, "the reload");
							service.Pickup(Eml("casino mode " + mode, "198.51.100.1"));
							ServiceRun.WaitFor(() => service.Log.Contains("Checking message from x@example.org, subject: casino mode " + mode), 60, "mode " + mode);
						}
						// The pickup folder must be empty after the last pass, so the message for
						// mode 2 has been handled as well.
						ServiceRun.WaitFor(() => service.Log.Contains("Pass finished: Pickup folder") && service.Files("pickup").Length == 0, 30, "the last pass");
						// Mode 1 marks the subject and delivers to the recipient, while mode 2
						// sends nothing at all.
						Assert.Single(smtp.To("to@corp.test"), m => m.Data.Contains("Subject: [SPAM] casino mode 1\r\n"));
						Assert.DoesNotContain(smtp.Received, m => m.Data.Contains("casino mode 2"));
					}
				}
			}
			finally
			{
				File.WriteAllText("/etc/hosts", saved);
			}
		}

		[Fact]
		public void Each_kind_of_own_list_entry_matches_its_part_of_the_message()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
			File.WriteAllText(file, "From: a@sender.test\r\nTo: b@corp.test\r\nSubject: Quarterly figures\r\nX-Mailer: BulkTool 3\r\nContent-Type: multipart/mixed; boundary=\"b\"\r\n\r\n"
				+ "--b\r\nContent-Type: text/plain\r\n\r\nPlease find the report.\r\n--b\r\nContent-Type: application/octet-stream; name=\"report.xlsm\"\r\nContent-Disposition: attachment; filename=\"report.xlsm\"\r\n\r\nxx\r\n--b--\r\n");
			Email email = new Email();
			email.LoadEml(file);
			QueuedEmail q = new QueuedEmail { filename = file };
			// Reads sender, recipients, subject and other details into q, taking the recipients
			// from the To header.
			q.Read_Details_from_Headers(email, new[] { "To" }, new[] { true }, new cPOP3_IMAP_Properties[0]);

			// An empty list matches nothing and leaves matched empty.
			Assert.False(new cWhiteBlackList().Check(q, out string matched));
			Assert.Equal("", matched);
			// Entries match as substrings without regard to case, and matched names the part of
			// the message and the entry that was found.
			Assert.True(new cWhiteBlackList { Senders = new[] { "SENDER.test" } }.Check(q, out matched));
			Assert.Equal("found in sender: SENDER.test", matched);
			Assert.True(new cWhiteBlackList { Recipients = new[] { "b@corp" } }.Check(q, out matched));
			Assert.Equal("found in recipients: b@corp", matched);
			// The empty entry does not match, so the match is reported for "figures".
			Assert.True(new cWhiteBlackList { Subjects = new[] { "", "figures" } }.Check(q, out matched));
			Assert.Equal("found in subject: figures", matched);
			Assert.True(new cWhiteBlackList { Attachements = new[] { ".xlsm" } }.Check(q, out matched));
			Assert.True(new cWhiteBlackList { Headers = new[] { "x-mailer: bulktool" } }.Check(q, out matched));
			Assert.True(new cWhiteBlackList { Mailtexts = new[] { "find the REPORT" } }.Check(q, out matched));
			Assert.Equal("found in message text: find the REPORT", matched);
			Assert.False(new cWhiteBlackList { Senders = new[] { "b@corp" }, Mailtexts = new[] { "invoice" } }.Check(q, out matched));
		}
	}
}
