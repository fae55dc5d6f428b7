/*
 * Drops messages into the service's pickup folder and checks how it hands them to an SMTP test
 * server: plain delivery, retry after a dropped connection or a 4xx reply, and the sorting of
 * permanent refusals into postmaster notices and the badmail and toolarge folders. Config names a
 * postmaster and sets SMTP_retry_time to 0 for every test.
 */
using System;
using System.IO;
using System.Linq;
using POPconService;
using Xunit;

namespace POPcon.Tests.MailFlow
{
	public class DeliveryTests
	{
		static POPconConfiguration Config(SmtpStandIn smtp)
		{
			return new POPconConfiguration { SMTP_Server = "127.0.0.1", SMTP_Port = smtp.Port, Postmaster = "postmaster@corp.test", SMTP_retry_time = 0 };
		}

		[Fact]
		public void A_pickup_message_is_delivered()
		{
			using (SmtpStandIn smtp = new SmtpStandIn())
			using (ServiceRun service = new ServiceRun(Config(smtp)))
			{
				// The message is dropped before Start, so the service finds it waiting when it
				// starts.
				service.Pickup(Servers.Eml("someone@corp.test", "picked up"));
				service.Start();
				ServiceRun.WaitFor(() => smtp.To("someone@corp.test").Count == 1, 60, "the delivery");
				// Only one message has arrived at this point, so Received[0] is that message.
				Assert.Contains("Subject: picked up", smtp.Received[0].Data);
				Assert.Empty(service.Files("pickup"));
				// No directory is configured, so the recipient lookup is logged as not possible
				// and delivery goes on.
				Assert.Contains("Directory lookup of someone@corp.test not possible", service.Text("internals.log"));
			}
		}

		[Fact]
		public void A_lost_connection_or_a_temporary_refusal_waits_in_retry_until_the_retry_pass()
		{
			using (SmtpStandIn smtp = new SmtpStandIn())
			using (ServiceRun service = new ServiceRun(Config(smtp)))
			{
				// "drop" closes the connection at RCPT, and 451 is a temporary refusal. Both
				// messages must land in retry, not badmail.
				smtp.RcptReplies["lost@corp.test"] = "drop";
				smtp.RcptReplies["later@corp.test"] = "451 4.7.1 Please try again later";
				service.Pickup(Servers.Eml("lost@corp.test", "lost connection"));
				service.Pickup(Servers.Eml("later@corp.test", "greylisted"));
				service.Start();
				ServiceRun.WaitFor(() => service.Files("retry").Count(f => f.EndsWith(".eml")) == 2, 60, "two messages in retry");
				Assert.Contains("No answer from the Exchange server: [no connection]", service.Log);
				Assert.Contains("The mail server did not accept the message: 451 4.7.1 Please try again later", service.Log);

				// With the special replies cleared, every recipient gets 250, so the retry pass
				// can deliver both messages.
				smtp.RcptReplies.Clear();
				ServiceRun.WaitFor(() => smtp.To("lost@corp.test").Count == 1 && smtp.To("later@corp.test").Count == 1, 60, "the retry pass");
				Assert.Contains("2 message(s) found in the retry folder.", service.Log);
			}
		}
	
		[Fact]
		public void Refusals_are_sorted_into_recipient_errors_postmaster_badmail_and_toolarge()
		{
			using (SmtpStandIn smtp = new SmtpStandIn())
			using (ServiceRun service = new ServiceRun(Config(smtp)))
			{
				smtp.RcptReplies["unknown@corp.test"] = "550 5.1.1 User unknown";
				smtp.RcptReplies["sender@corp.test"] = "553 5.1.8 Sender address rejected";
				smtp.RcptReplies["policy@corp.test"] = "550 5.7.1 Message rejected by policy";
				smtp.RcptReplies["big@corp.test"] = "552 5.3.4 Message size exceeds fixed limit";
				// Only one of the two recipients is refused: the other still gets the message, and
				// the refusal is logged.
				service.Pickup(Servers.Eml("ok@corp.test, unknown@corp.test", "one refused"));
				service.Pickup(Servers.Eml("unknown@corp.test", "all refused"));
				service.Pickup(Servers.Eml("sender@corp.test", "sender refused"));
				service.Pickup(Servers.Eml("policy@corp.test", "policy refused"));
				service.Pickup(Servers.Eml("big@corp.test", "too large"));
				service.Start();
				// The postmaster gets four notices: all recipients refused, sender refused, policy
				// refusal and message too large.
				ServiceRun.WaitFor(() => smtp.To("postmaster@corp.test").Count == 4, 60, "the postmaster's four messages");

				Assert.Single(smtp.To("ok@corp.test"));
				Assert.Contains("Recipient unknown@corp.test refused: 550 5.1.1 User unknown", service.Log);
				Assert.Contains("All recipients were refused.", service.Log);
				string[] postmaster = smtp.To("postmaster@corp.test").Select(m => m.Data).ToArray();
				Assert.Single(postmaster, m => m.Contains("Subject: all refused"));
				// The 553 and 550 5.7.1 messages go to badmail, and each notice names its badmail
				// file so the postmaster can find it.
				string[] badmail = service.Files("badmail").Where(f => f.EndsWith(".eml")).ToArray();
				Assert.Equal(2, badmail.Length);
				string sender = Assert.Single(postmaster, m => m.Contains("The mail server refused the sender or the message: 553 5.1.8"));
				string policy = Assert.Single(postmaster, m => m.Contains("The mail server did not accept the message: 550 5.7.1"));
				Assert.Contains(Path.GetFileName(badmail.Single(f => File.ReadAllText(f).Contains("sender refused"))), sender);
				Assert.Contains(Path.GetFileName(badmail.Single(f => File.ReadAllText(f).Contains("policy refused"))), policy);
				// The 552 message goes to toolarge instead, and its notice names that file.
				string toolarge = Assert.Single(service.Files("toolarge"), f => f.EndsWith(".eml"));
				Assert.Single(postmaster, m => m.Contains("message too large") && m.Contains(Path.GetFileName(toolarge)));
				// badmail.email holds the notice text with a $reason$ placeholder.
				Assert.Contains("$reason$", File.ReadAllText(service["badmail.email"]));

				// when the postmaster refuses as well, the message ends in badmail
				smtp.RcptReplies["postmaster@corp.test"] = "550 5.1.1 User unknown";
				// The postmaster now refuses as well, so the notice cannot be delivered and this
				// message becomes a third badmail file.
				service.Pickup(Servers.Eml("unknown@corp.test", "nobody takes it"));
				ServiceRun.WaitFor(() => service.Files("badmail").Count(f => f.EndsWith(".eml")) == 3, 60, "the third badmail");
			}
		}
	}
}
