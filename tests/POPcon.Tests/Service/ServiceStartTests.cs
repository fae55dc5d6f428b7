/*
 * Seeds settings under HKLM\SOFTWARE\POPcon and a binary msguids.tmp, then starts the service. It
 * checks that both are imported into the new configuration and the account's uids file, that the
 * WCF client answers, and that Stop ends the main and AV loops. The registry tree is deleted
 * afterwards, even when an assert fails.
 */
using System;
using System.IO;
using Microsoft.Win32;
using POPconService;
using Xunit;

namespace POPcon.Tests.Service
{
	public class ServiceStartTests
	{
		[Fact]
		public void Start_imports_the_registry_and_msguids_then_serves_and_stops()
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\POPcon"))
			{
				key.SetValue("Postmaster", "boss@example.test");
				key.SetValue("SMTP_Port", 2525, RegistryValueKind.DWord);
				// The counts must match the numbered subkeys written below: one account under
				// Accounts\1, and one rule under Rules\1 with its condition under Rules\1\1.
				key.SetValue("nAccounts", 1, RegistryValueKind.DWord);
				key.SetValue("nRules", 1, RegistryValueKind.DWord);
				using (RegistryKey account = key.CreateSubKey(@"Accounts\1"))
				{
					account.SetValue("Displayname", "Old account");
					account.SetValue("Server", "pop.example.test");
					account.SetValue("Username", "olduser");
					account.SetValue("Is_enabled", 0, RegistryValueKind.DWord);
				}
				using (RegistryKey rule = key.CreateSubKey(@"Rules\1"))
				{
					rule.SetValue("Name", "Rule A");
					// THEN 1 must import as eCopyTo.
					rule.SetValue("THEN", 1, RegistryValueKind.DWord);
					rule.SetValue("THEN_Parameter", "copy@example.test");
					rule.SetValue("nRuleIFs", 1, RegistryValueKind.DWord);
					using (RegistryKey condition = rule.CreateSubKey("1")) condition.SetValue("IF_Parameter", "hello");
				}
			}
			try
			{
				using (ServiceRun service = new ServiceRun())
				{
					// Layout: two int32 values, then two entries, each a length-prefixed
					// "server!user!UID" string and an int32.
					using (BinaryWriter writer = new BinaryWriter(File.Create(service["msguids.tmp"])))
					{
						writer.Write(1);
						writer.Write(2);
						writer.Write("pop.example.test!olduser!UID-1");
						writer.Write(86400);
						writer.Write("other.example.test!nobody!UID-2");
						writer.Write(86400);
					}
					service.Start();

					IWCFServiceP client = ServiceRun.Client();
					Assert.Equal("v5.0.0", client.getVersion());
					POPconConfiguration config = client.LoadConfig();
					Assert.Equal("boss@example.test", config.Postmaster);
					Assert.Equal(2525, config.SMTP_Port);
					// The account is imported even though Is_enabled is 0.
					cPOP3_IMAP_Properties account = Assert.Single(config.POP3_IMAP_Hosts);
					Assert.Equal("olduser", account.Username);
					cDisRule imported = Assert.Single(config.Rules);
					Assert.Equal("Rule A", imported.Name);
					Assert.Equal(cDisRule.eTHEN.eCopyTo, imported.THEN);
					Assert.Equal("hello", Assert.Single(imported.DisRuleIFs).IF_Parameter);
					Assert.Contains("boss@example.test", service.Text("popcon.config"));
					// Only UID-1 matches the imported account's server and username
					// (pop.example.test, olduser), so only it lands in that account's uids file;
					// UID-2 belongs to no account.
					string uids = service.Text("uids_" + account.AccountID + ".dat");
					Assert.Contains("UID-1", uids);
					Assert.DoesNotContain("UID-2", uids);
					Assert.Contains("POPcon service v5.0.0 starting.", service.Log);
					Assert.Contains("AV_Worker.Execute", service.Text("internals.log"));

					Assert.True(service.Stop());
					Assert.Contains("Exiting main loop", service.Text("internals.log"));
					Assert.Contains("AV_Worker exiting main loop", service.Text("internals.log"));
				}
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\POPcon");
			}
		}
	}
}
