/*
 * Checks how QueuedEmail.Read_Details_from_Headers turns a raw message into recipients, original
 * recipients, sender and header IPs. The Read helper writes the text to a temp .eml, loads it with
 * Chilkat's Email and reads it with a chosen header list, one flag per header, and the accounts
 * whose accepted domains apply. The test runs the same message three ways: with no queue account,
 * with a forwarding account, and with a target address set in metadata.
 */
using System;
using System.IO;
using Chilkat;
using Seldenix;
using Xunit;

namespace POPcon.Tests.MailFlow
{
	public class RecipientRuleTests
	{
		/// <summary>
		/// The flags array is positional, one entry per header name. The account may be null, as in
		/// the pickup case. A 32-digit GUID name keeps parallel calls from sharing a file.
		/// </summary>
		static QueuedEmail Read(string eml, cPOP3_IMAP_Properties account, params cPOP3_IMAP_Properties[] accounts)
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
			File.WriteAllText(file, eml);
			Email email = new Email();
			email.LoadEml(file);
			QueuedEmail q = new QueuedEmail { filename = file, account = account };
			q.Read_Details_from_Headers(email, new[] { "To", "Cc", "Received" }, new[] { true, false, true }, accounts);
			return q;
		}

		const string Eml = "Received: from mx.example.org ([203.0.113.7]) by host for <rcvd@corp.test>; Mon, 1 Jan 2024 10:00:00 +0000\r\n"
			+ "Reply-To: Answer <answer@example.org>\r\nTo: \"Doe, Jane\" <jane@corp.test>, far@elsewhere.test\r\nCc: cc@corp.test\r\nSubject: s\r\n\r\nbody\r\n";

		[Fact]
		public void Header_choice_accepted_domains_forwarding_and_overrides_set_the_recipients()
		{
			cPOP3_IMAP_Properties corp = new cPOP3_IMAP_Properties { AcceptedDomains = "corp.test" };
			QueuedEmail pickup = Read(Eml, null, corp, new cPOP3_IMAP_Properties { AcceptedDomains = "x" });
			Assert.Equal(new[] { "rcvd@corp.test", "jane@corp.test" }, Email_Utilities.Parse_Mailaddresses_to_List(pickup.recipients));
			Assert.Contains("far@elsewhere.test", pickup.original_recipients);
			Assert.Equal("answer@example.org", pickup.sender);
			Assert.Equal(new[] { "203.0.113.7" }, pickup.IPs_from_Headers);

			// an account forwarding everything keeps every address; its Forward_all_to is applied by the worker
			QueuedEmail forwarding = Read(Eml, new cPOP3_IMAP_Properties { AcceptedDomains = "corp.test", Forward_all_to = "all@corp.test" }, corp);
			Assert.Contains("far@elsewhere.test", forwarding.recipients);

			QueuedEmail overridden = Read(Eml, null, corp);
			// Re-reading with an empty Email and no headers still yields exactly the metadata
			// target, so the override alone decides the recipients.
			overridden.Set_Metadata("X-POPcon-Targetaddress", "fixed@corp.test");
			overridden.Read_Details_from_Headers(new Email(), new string[0], new bool[0], new[] { corp });
			Assert.Equal("fixed@corp.test", overridden.recipients);
		}
	}
}
