using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using POPconService;
using Xunit;

namespace POPcon.Tests.MailFlow
{
	public class RecipientTests
	{
		/// <summary>
		/// Postmaster is the target the second test expects for unknown pickup recipients.
		/// </summary>
		static POPconConfiguration Config(SmtpStandIn smtp)
		{
			POPconConfiguration config = new POPconConfiguration { SMTP_Server = "127.0.0.1", SMTP_Port = smtp.Port, Postmaster = "postmaster@corp.test" };
			// a disabled account gives the pickup folder its accepted domains
			config.POP3_IMAP_Hosts = new[] { new cPOP3_IMAP_Properties { AccountID = "X", Is_enabled = false, AcceptedDomains = "corp.test,old.test" } };
			return config;
		}

		[Fact]
		public void Recipients_come_from_the_enabled_headers_through_the_filters_and_each_only_once()
		{
			using (SmtpStandIn smtp = new SmtpStandIn())
			{
				POPconConfiguration config = Config(smtp);
				config.Enable_Filter_Recipient_Start = true;
				config.Filter_Recipient_Start = "^noreply";
				config.Enable_Drop_Recipients = true;
				config.Drop_Recipients = new[] { "Dropped@corp.test" };
				config.Enable_DomainReplacement = true;
				config.Exchanged_Domains = new[] { new cExchanged_Domains { OldDomain = "old.test", NewDomain = "corp.test" } };
				using (ServiceRun service = new ServiceRun(config))
				{
					// The old entry's last_seen is one day past Max_Age_Days, so it must be gone
					// from the file after the run, while the new one stays. It is written before
					// Start so the service reads it at startup.
					List<cMessageID> known = new List<cMessageID> { new cMessageID("<old@x>", "a@corp.test", "old"), new cMessageID("<new@x>", "a@corp.test", "new") };
					known[0].last_seen = DateTime.Now.AddDays(-cknown_MessageIDs.Max_Age_Days - 1);
					using (StreamWriter writer = new StreamWriter(service["MessageIDs.dat"])) new XmlSerializer(typeof(List<cMessageID>)).Serialize(writer, known);

					string eml = "From: sender@example.org\r\nTo: to@corp.test, foreign@elsewhere.test, noreply@corp.test\r\nCc: dropped@corp.test, moved@old.test\r\n"
						+ "Delivered-To: hidden@corp.test\r\nSubject: filters\r\nMessage-ID: <twice@example.org>\r\n\r\nhello\r\n";
					service.Pickup(eml);
					service.Start();
					ServiceRun.WaitFor(() => service.Log.Contains("Pass finished: Pickup folder"), 60, "the pickup pass");
					Assert.Equal(new[] { "moved@corp.test", "to@corp.test" }, smtp.Received.Select(m => m.To).OrderBy(t => t));

					// the same message again reaches nobody twice
					service.Pickup(eml);
					ServiceRun.WaitFor(() => service.Log.Contains("Message <twice@example.org> was already delivered to to@corp.test, skipped."), 60, "the second pass");
					Assert.Single(smtp.To("to@corp.test"));
					Assert.Single(smtp.To("moved@corp.test"));
					Assert.True(service.Stop());
					// The XML serializer escapes the angle brackets, so the IDs are searched as
					// &lt;…&gt;.
					string ids = service.Text("MessageIDs.dat");
					Assert.DoesNotContain("&lt;old@x&gt;", ids);
					Assert.Contains("&lt;new@x&gt;", ids);
					Assert.Contains("&lt;twice@example.org&gt;", ids);
				}
			}
		}

		[Fact]
		public void Recipients_without_a_mailbox_in_the_directory_are_rerouted()
		{
			Servers.Slapd();
			Servers.Mailbox("user8");
			Servers.Put("user8", Servers.Eml("nobody@corp.test", "account mail"));
			using (SmtpStandIn smtp = new SmtpStandIn())
			{
				POPconConfiguration config = Config(smtp);
				config.AD_LDAP_Path = Servers.Directory_Path;
				// This replaces the disabled account from Config, so pickup takes its accepted
				// domains from user8. A one-day schedule means a single fetch during the test.
				config.POP3_IMAP_Hosts = new[] { new cPOP3_IMAP_Properties { AccountID = "user8", Displayname = "user8", Server = "127.0.0.1", Port = 47310, Username = "user8", Password = "secret",
					AcceptedDomains = "corp.test", Distribute = true, Reroute_unknown = true, Reroute_unknown_to = "catchall@corp.test", Schedule_secs = 86400 } };
				using (ServiceRun service = new ServiceRun(config))
				{
					service.Pickup(Servers.Eml("known@corp.test, alias@corp.test, contact@corp.test", "pickup mail"));
					service.Start();
					// Four deliveries: known and alias go through directly. contact, from the
					// pickup, goes to the Postmaster. nobody, from the account, goes to the
					// account's Reroute_unknown_to address.
					ServiceRun.WaitFor(() => smtp.Received.Count == 4, 60, "four deliveries");
					Assert.Single(smtp.To("known@corp.test"));
					Assert.Single(smtp.To("alias@corp.test"));
					Assert.Contains("Subject: pickup mail", Assert.Single(smtp.To("postmaster@corp.test")).Data);
					Assert.Contains("Subject: account mail", Assert.Single(smtp.To("catchall@corp.test")).Data);
					Assert.Contains("Recipient contact@corp.test has no mailbox, redirected to postmaster@corp.test.", service.Log);
				}
			}
		}
	}
}
