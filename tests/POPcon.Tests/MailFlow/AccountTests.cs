/*
 * Runs the service against dovecot accounts prepared by Servers and an SMTP test server, and
 * checks how POP3 and IMAP accounts download, forward, and leave or remove mail over two passes.
 * Config gives every account the loopback server, the corp.test domain and a one-day schedule, so
 * a second pass only happens when a test triggers it over WCF. Pass waits until the service log
 * reports the given number of finished passes for an account.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using POPconService;
using Xunit;

namespace POPcon.Tests.MailFlow
{
	public class AccountTests
	{
		static POPconConfiguration Config(SmtpStandIn smtp, params cPOP3_IMAP_Properties[] accounts)
		{
			foreach (cPOP3_IMAP_Properties a in accounts)
			{
				// The account ID and display name are both the user name, which is the name Pass
				// looks for in the log and the name Trigger is given.
				a.AccountID = a.Username;
				a.Displayname = a.Username;
				a.Server = "127.0.0.1";
				// An empty password gets the dovecot password; user4's wrong password is kept so
				// its login fails.
				a.Password = a.Password == "" ? "secret" : a.Password;
				a.AcceptedDomains = "corp.test";
				a.Schedule_secs = 86400;
			}
			return new POPconConfiguration { SMTP_Server = "127.0.0.1", SMTP_Port = smtp.Port, Postmaster = "postmaster@corp.test", POP3_IMAP_Hosts = accounts };
		}

		static void Pass(ServiceRun service, string account, int number)
		{
			// The line break after the name keeps one account's count from including longer names
			// that start with it, and either line ending is accepted.
			ServiceRun.WaitFor(() => Regex.Matches(service.Log, "Pass finished: " + account + "\r?\n").Count >= number, 60, "pass " + number + " of " + account);
		}

		[Fact]
		public void POP3_accounts_download_once_cap_a_pass_and_delete_as_set()
		{
			foreach (string user in new[] { "user1", "user2", "user3" }) Servers.Mailbox(user);
			// Three messages for user1 against a cap of two per pass, so one must remain after the
			// first pass.
			for (int i = 1; i <= 3; i++) Servers.Put("user1", Servers.Eml("a@corp.test", "pop mode 0 #" + i));
			Servers.Put("user2", Servers.Eml("b@corp.test", "pop mode 1"));
			Servers.Put("user3", Servers.Eml("c@corp.test", "pop mode 2"));
			using (SmtpStandIn smtp = new SmtpStandIn())
			using (ServiceRun service = new ServiceRun(Config(smtp,
				new cPOP3_IMAP_Properties { Username = "user1", Port = 47310, Leave_Mail_on_Host = 0, maxnrinonepass = 2 },
				new cPOP3_IMAP_Properties { Username = "user2", Port = 47310, Leave_Mail_on_Host = 1 },
				new cPOP3_IMAP_Properties { Username = "user3", Port = 47310, Leave_Mail_on_Host = 2, Leave_Mail_on_Host_days = 1 },
				new cPOP3_IMAP_Properties { Username = "user4", Port = 47310, Password = "wrong" })))
			{
				service.Start();
				foreach (string user in new[] { "user1", "user2", "user3", "user4" }) Pass(service, user, 1);
				Assert.Equal(2, smtp.To("a@corp.test").Count);
				Assert.Contains("3 new messages, only 2 are downloaded in this pass.", service.Log);
				// Mode 0 deletes what it downloaded, so one of the three messages is left on the
				// server.
				Assert.Single(Servers.Messages("user1"));
				Assert.Single(smtp.To("b@corp.test"));
				// Mode 1 leaves the message, and the second pass shows that it is not delivered
				// again.
				Assert.Single(Servers.Messages("user2"));
				Assert.Single(smtp.To("c@corp.test"));
				// Mode 2 keeps the message until it has been on the server longer than
				// Leave_Mail_on_Host_days.
				Assert.Single(Servers.Messages("user3"));
				Assert.Contains("POP3 error: -ERR [AUTH] Authentication failed.", service.Log);

				// user3's message was first seen two days ago: mode 2 deletes it now
				File.WriteAllText(service["uids_user3.dat"], Regex.Replace(service.Text("uids_user3.dat"), "<firstseen>[^<]*</firstseen>",
					"<firstseen>" + DateTime.Now.AddDays(-2).ToString("o") + "</firstseen>"));
				// Trigger starts one account's pass at once instead of waiting out the one-day
				// schedule.
				IWCFServiceP client = ServiceRun.Client();
				foreach (string user in new[] { "user1", "user2", "user3" }) client.Trigger(user);
				foreach (string user in new[] { "user1", "user2", "user3" }) Pass(service, user, 2);

				// The third user1 message arrives in the second pass, which leaves the mailbox
				// empty.
				Assert.Equal(3, smtp.To("a@corp.test").Count);
				Assert.Empty(Servers.Messages("user1"));
				Assert.Single(smtp.To("b@corp.test"));
				Assert.Single(Servers.Messages("user2"));
				Assert.Single(smtp.To("c@corp.test"));
				Assert.Empty(Servers.Messages("user3"));
			}
		}

		[Fact]
		public void IMAP_accounts_fetch_by_UID_leave_unseen_and_expunge()
		{
			foreach (string user in new[] { "user5", "user6", "user7" }) Servers.Mailbox(user);
			Servers.Put("user5", Servers.Eml("e@corp.test", "imap mode 0 #1"));
			Servers.Put("user5", Servers.Eml("e@corp.test", "imap mode 0 #2"));
			Servers.Put("user6", Servers.Eml("f@corp.test", "imap unseen"));
			Servers.Put("user7", Servers.Eml("g@corp.test", "imap seen"));
			using (SmtpStandIn smtp = new SmtpStandIn())
			using (ServiceRun service = new ServiceRun(Config(smtp,
				new cPOP3_IMAP_Properties { Username = "user5", Port = 47311, IMAP_not_POP = true, Leave_Mail_on_Host = 0 },
				new cPOP3_IMAP_Properties { Username = "user6", Port = 47311, IMAP_not_POP = true, Leave_Mail_on_Host = 1, DontMarkAsRead = true },
				new cPOP3_IMAP_Properties { Username = "user7", Port = 47311, IMAP_not_POP = true, Leave_Mail_on_Host = 1, Forward_all_to = "all@corp.test" })))
			{
				service.Start();
				foreach (string user in new[] { "user5", "user6", "user7" }) Pass(service, user, 1);
				Assert.Equal(2, smtp.To("e@corp.test").Count);
				Assert.Empty(Servers.Messages("user5"));
				// Maildir file names carry flags after the colon, and S marks a message as seen.
				// DontMarkAsRead leaves user6's message without S, while user7's message gets it.
				Assert.DoesNotContain("S", Assert.Single(Servers.Messages("user6")).Split(':').Last());
				Assert.Contains("S", Assert.Single(Servers.Messages("user7")).Split(':').Last());

				// TriggerAll starts a pass for every account.
				ServiceRun.Client().TriggerAll();
				foreach (string user in new[] { "user5", "user6", "user7" }) Pass(service, user, 2);
				// Messages fetched once are not fetched again: e stays at two and f at one, even
				// though user6's message is still unseen.
				Assert.Equal(2, smtp.To("e@corp.test").Count);
				Assert.Single(smtp.To("f@corp.test"));
				// user7's message went to Forward_all_to instead of its own To address, and only
				// once.
				Assert.Single(smtp.To("all@corp.test"));
				Assert.Empty(smtp.To("g@corp.test"));
			}
		}
	}
}
