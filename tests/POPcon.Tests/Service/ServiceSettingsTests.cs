/*
 * Tests settings persistence, logging and licensing. Fill gives reflected public fields
 * non-default values, and Serialized turns a whole configuration into DataContract XML. A
 * save/load round trip can then be compared as one string. The log test checks daily log renaming,
 * pruning by age and the separate exception log. The licensing test runs the service twice, first
 * in the trial and then with the registry trial start moved 40 days back, and compares worker
 * threads and rule handling.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Win32;
using POPconService;
using Xunit;

namespace POPcon.Tests.Service
{
	public class ServiceSettingsTests
	{
		/// <summary>Gives every public field of a simple type a value other than its default.</summary>
		static T Fill<T>(T o, int seed)
		{
			// Only public instance fields are set, and only those whose current value is non-null
			// and of a listed type; null fields stay null. Examples with seed 2: an int 0 becomes
			// 3, a bool flips, a string becomes "<name>-2". The +1 keeps ints off their default
			// when the seed is 0.
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object v = f.GetValue(o);
				if (v is string) f.SetValue(o, f.Name + "-" + seed);
				else if (v is int n) f.SetValue(o, n + seed + 1);
				else if (v is bool b) f.SetValue(o, !b);
				else if (v is DateTime) f.SetValue(o, new DateTime(2024, 5, 6, 7, 8, 9).AddDays(seed));
				else if (v is string[]) f.SetValue(o, new[] { f.Name + "1", f.Name + "2", "" });
				else if (v is bool[]) f.SetValue(o, new[] { false, true, true });
			}
			return o;
		}

		static string Serialized(POPconConfiguration config)
		{
			// Compares graphs as text, so any field lost by save or load shows up as a difference.
			using (MemoryStream stream = new MemoryStream())
			{
				new DataContractSerializer(typeof(POPconConfiguration)).WriteObject(stream, config);
				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		[Fact]
		public void Every_setting_survives_SaveSettings_and_LoadSettings()
		{
			POPconConfiguration config = Fill(new POPconConfiguration(), 0);
			config.POP3_IMAP_Hosts = new[] { Fill(new cPOP3_IMAP_Properties(), 1), Fill(new cPOP3_IMAP_Properties(), 2) };
			config.Exchanged_Domains = new[] { Fill(new cExchanged_Domains(), 3) };
			config.OwnWhitelist = Fill(new cWhiteBlackList(), 4);
			config.OwnBlacklist = Fill(new cWhiteBlackList(), 5);
			// The non-ASCII name checks that the text encoding survives. The second rule and the
			// default condition cover empty and unset parts.
			cDisRule rule = new cDisRule { Name = "Ä rule", connected_by = cDisRule.DisRuleIFCon.eOR, THEN = cDisRule.eTHEN.eDrop, THEN_Parameter = "x@y.test", Stop_Rule_Processing_here = true };
			rule.DisRuleIFs = new[] { new cDisRuleIF { IFtype = cDisRuleIF.eIFtype.eTEXTcontains, IF_Parameter = "text", Invert = true, CheckTextIfSmaller = true, CheckTextIfSmallerThan = 64 }, new cDisRuleIF() };
			config.Rules = new[] { rule, new cDisRule { DisRuleIFs = new cDisRuleIF[0] } };

			config.SaveSettings();
			try
			{
				POPconConfiguration loaded = new POPconConfiguration();
				loaded.LoadSettings(true);
				Assert.Equal(Serialized(config), Serialized(loaded));
			}
			finally
			{
				// SaveSettings wrote the file to ServiceRun.TestDir, which is shared, so it is
				// removed even when the comparison fails.
				File.Delete(Path.Combine(ServiceRun.TestDir, "popcon.config"));
			}
		}

		[Fact]
		public void Logs_follow_the_log_settings_and_exceptions_go_to_their_own_log()
		{
			POPconConfiguration config = new POPconConfiguration { Logfileoption = 1, Max_Logfile_Age = 30 };
			using (ServiceRun service = new ServiceRun(config))
			{
				// Builds the service's dated log name for the day a given number of days back, in
				// yyyyMMdd form.
				string Dated(int daysback) => service["POPconService" + DateTime.Now.AddDays(-daysback).ToString("yyyyMMdd") + ".log"];
				File.WriteAllText(service["POPconService.log"], "a line of yesterday\n");
				// 31 days exceeds Max_Logfile_Age 30, so this file must be deleted.
				File.WriteAllText(Dated(31), "too old\n");
				// Invalid content, so that reading MessageIDs.dat throws and the exception lands
				// in exceptions.log.
				File.WriteAllText(service["MessageIDs.dat"], "not xml");
				service.Start();

				// the starting line is written before the settings reach the log writer; the next line
				// moves the log aside under yesterday's date
				ServiceRun.WaitFor(() => File.Exists(Dated(1)), 30, "the dated log");
				Assert.StartsWith("a line of yesterday\n", File.ReadAllText(Dated(1)));
				Assert.DoesNotContain("a line of yesterday", service.Log);
				Assert.False(File.Exists(Dated(31)));
				Assert.Contains("ServiceMain", service.Text("internals.log"));
				Assert.Contains("Exception in cknown_MessageIDs.Read_from_file", service.Text("exceptions.log"));
			}
		}

		[Fact]
		public void The_trial_grants_PRO_and_after_it_one_worker_runs_without_the_PRO_checks()
		{
			// a server that never answers keeps each account's worker busy for its timeout
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			// Port 0 lets the system pick a free port. The listener accepts connections but never
			// replies, so each connect waits out the 4-second Timeout.
			int port = ((IPEndPoint)silent.LocalEndpoint).Port;
			SmtpStandIn smtp = new SmtpStandIn();
			POPconConfiguration config = new POPconConfiguration { Max_Threads = 4, SMTP_Server = "127.0.0.1", SMTP_Port = smtp.Port };
			config.POP3_IMAP_Hosts = new[]
			{
				new cPOP3_IMAP_Properties { AccountID = "A1", Displayname = "First", Server = "127.0.0.1", Port = port, Timeout = 4 },
				new cPOP3_IMAP_Properties { AccountID = "A2", Displayname = "Second", Server = "127.0.0.1", Port = port, Timeout = 4 }
			};
			// a rule that would redirect the message: rules are a PRO check
			config.Rules = new[] { new cDisRule { Name = "R", DisRuleIFs = new[] { new cDisRuleIF { IF_Parameter = "ruled" } }, THEN_Parameter = "ruled@corp.test" } };
			using (ServiceRun service = new ServiceRun(config))
			{
				service.Start();
				Assert.Equal(Licensing.States.Trial, ServiceRun.Client().LoadConfig().License_State);
				Assert.Contains("answers: REFUSED", service.Text("internals.log"));
				// During the trial, a second worker thread starts while the first is blocked on
				// the silent server.
				ServiceRun.WaitFor(() => service.Text("internals.log").Contains("--Starting thread B --"), 60, "a second worker");
			}

			string key = @"SOFTWARE\Seldenix\Licensing\STD";
			object trial_start = Registry.LocalMachine.OpenSubKey(key).GetValue("Trial_Start");
			// Trial_Start is stored in round-trip ("o") form. 40 days back makes the licence
			// Expired on the next start, and the old value is restored in the finally block.
			using (RegistryKey trial = Registry.LocalMachine.CreateSubKey(key)) trial.SetValue("Trial_Start", DateTime.Now.AddDays(-40).ToString("o", CultureInfo.InvariantCulture));
			try
			{
				using (ServiceRun service = new ServiceRun(config))
				{
					service.Pickup(Servers.Eml("to@corp.test", "ruled"));
					service.Start();
					Assert.Contains("License check at startup failed.", service.Log);
					Assert.Equal(Licensing.States.Expired, ServiceRun.Client().LoadConfig().License_State);
					// With the licence expired, both accounts are still checked, but no second
					// worker appears, so one worker serves them both.
					ServiceRun.WaitFor(() => service.Log.Contains("Checking account First.") && service.Log.Contains("Checking account Second."), 60, "both accounts");
					Assert.DoesNotContain("--Starting thread B --", service.Text("internals.log"));
					ServiceRun.WaitFor(() => smtp.Received.Count == 1, 30, "the delivery");
					// The pickup message whose subject matches the rule goes only to its header
					// recipient, so the rule was not applied.
					Assert.Single(smtp.To("to@corp.test"));
				}
			}
			finally
			{
				silent.Stop();
				smtp.Dispose();
				using (RegistryKey trial = Registry.LocalMachine.CreateSubKey(key)) trial.SetValue("Trial_Start", trial_start);
			}
		}

	}
}
