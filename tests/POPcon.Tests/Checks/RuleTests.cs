/*
 * Puts six messages into the pickup folder of a service with five distribution rules and runs one
 * pass. It checks which address each message reaches at the SmtpStandIn and what the log reports.
 * The messages cover redirect, copy and drop; a condition that holds only below a size; an
 * inverted condition; an attachment name; and a rule that stops the rules after it.
 */
using System;
using System.Linq;
using POPconService;
using Xunit;

namespace POPcon.Tests.Checks
{
	public class RuleTests
	{
		static cDisRuleIF If(cDisRuleIF.eIFtype type, string text, bool invert = false, int smaller_than_kb = 0)
		{
			// The text size limit is switched on only for a positive number of kilobytes, so the
			// default of 0 means no limit.
			return new cDisRuleIF { IFtype = type, IF_Parameter = text, Invert = invert, CheckTextIfSmaller = smaller_than_kb > 0, CheckTextIfSmallerThan = smaller_than_kb };
		}

		static cDisRule Rule(string name, cDisRule.DisRuleIFCon connected_by, cDisRule.eTHEN then, string target, bool stop, params cDisRuleIF[] conditions)
		{
			return new cDisRule { Name = name, connected_by = connected_by, THEN = then, THEN_Parameter = target, Stop_Rule_Processing_here = stop, DisRuleIFs = conditions };
		}

		[Fact]
		public void Rules_redirect_copy_and_drop_and_a_stopping_rule_ends_the_rules()
		{
			using (SmtpStandIn smtp = new SmtpStandIn())
			{
				POPconConfiguration config = new POPconConfiguration { SMTP_Server = "127.0.0.1", SMTP_Port = smtp.Port };
				config.Rules = new[]
				{
					Rule("Invoices", cDisRule.DisRuleIFCon.eAND, cDisRule.eTHEN.eRedirectTo, "accounting@corp.test", true, If(cDisRuleIF.eIFtype.eSUBJECTcontains, "invoice")),
					Rule("Boss", cDisRule.DisRuleIFCon.eOR, cDisRule.eTHEN.eCopyTo, "assistant@corp.test", false,
						If(cDisRuleIF.eIFtype.eFROMcontains, "boss@"), If(cDisRuleIF.eIFtype.eHEADERcontains, "X-Priority: 1")),
					Rule("Ads", cDisRule.DisRuleIFCon.eAND, cDisRule.eTHEN.eDrop, "", false,
						If(cDisRuleIF.eIFtype.eTEXTcontains, "unsubscribe", smaller_than_kb: 1), If(cDisRuleIF.eIFtype.eTOcontains, "keep@", invert: true)),
					Rule("Programs", cDisRule.DisRuleIFCon.eAND, cDisRule.eTHEN.eRedirectTo, "security@corp.test", false, If(cDisRuleIF.eIFtype.eAttachementnamed, ".exe")),
					Rule("After the stop", cDisRule.DisRuleIFCon.eAND, cDisRule.eTHEN.eRedirectTo, "never@corp.test", false, If(cDisRuleIF.eIFtype.eSUBJECTcontains, "invoice"))
				};
				using (ServiceRun service = new ServiceRun(config))
				{
					// Builds a two-part message whose text part and named attachment the rule
					// conditions can look at.
					string multipart(string to, string subject, string text, string attachment) => "From: x@example.org\r\nTo: " + to + "\r\nSubject: " + subject
						+ "\r\nContent-Type: multipart/mixed; boundary=\"b\"\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\n" + text
						+ "\r\n--b\r\nContent-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=\"" + attachment + "\"\r\n\r\nxx\r\n--b--\r\n";
					service.Pickup(Servers.Eml("to@corp.test", "Invoice 42"));
					service.Pickup(Servers.Eml("to@corp.test", "from the boss", "boss@corp.test"));
					// "ad" is dropped by "Ads". "kept ad" goes to keep@, which fails the inverted
					// condition, so it is delivered. In "long ad" the text of over 2000 characters
					// exceeds the 1 KB limit, so its text is not checked and it is delivered too.
					service.Pickup(multipart("to@corp.test", "ad", "click to unsubscribe", "a.txt"));
					service.Pickup(multipart("keep@corp.test", "kept ad", "click to unsubscribe", "a.txt"));
					service.Pickup(multipart("to@corp.test", "long ad", new string('x', 2000) + " unsubscribe", "a.txt"));
					service.Pickup(multipart("to@corp.test", "program", "see attachment", "setup.exe"));
					service.Start();
					ServiceRun.WaitFor(() => service.Log.Contains("Pass finished: Pickup folder"), 60, "the pickup pass");

					Assert.Contains("Invoice 42", Assert.Single(smtp.To("accounting@corp.test")).Data);
					Assert.Empty(smtp.To("never@corp.test"));
					Assert.Contains("from the boss", Assert.Single(smtp.To("assistant@corp.test")).Data);
					Assert.Contains("program", Assert.Single(smtp.To("security@corp.test")).Data);
					Assert.Equal(new[] { "from the boss", "long ad" }, smtp.To("to@corp.test").Select(m => m.Data.Contains("long ad") ? "long ad" : "from the boss").OrderBy(s => s));
					Assert.Single(smtp.To("keep@corp.test"));
					Assert.Contains("Rule \"Invoices\": message redirected to accounting@corp.test", service.Log);
					Assert.Contains("Rule \"Ads\": message deleted", service.Log);
				}
			}
		}
	}
}
