/*
 * Checks that the admin window shows a known configuration, saves it unchanged with OK, saves
 * edited values that the service then re-reads, and that Cancel saves nothing. A second test
 * enters wrong values and checks that OK marks each field with an error, keeps the window open and
 * saves nothing. It also checks that check boxes and radio buttons enable and disable the controls
 * that depend on them. Each test starts its own service from the configuration Config builds.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using POPconService;
using Xunit;

namespace POPcon.Tests.Admin
{
	public class AdminSettingsTests
	{
		/// <summary>
		/// Serializing the whole configuration to XML text makes any field that the window's load
		/// and save lose or change show up in one string comparison.
		/// </summary>
		static string Serialized(object config)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new DataContractSerializer(config.GetType()).WriteObject(stream, config);
				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static POPconConfiguration Config()
		{
			// ArchiveMode 3 is shown as rbArchiveInDaily and rbArchiveInAccounts saves 4, as the
			// tests below check.
			POPconConfiguration config = new POPconConfiguration { Postmaster = "pm@corp.test", Enable_Antispam = true, Antispam_Mode = 0, Spam_Operator = "spam@corp.test",
				ArchiveMode = 3, ArchiveFolder = "/var/archive", Alert_Email = "alert@corp.test", Alert_POP3_error = true, Max_Logfile_Age = 0 };
			config.POP3_IMAP_Hosts = new[] { new cPOP3_IMAP_Properties { AccountID = "ACC", Displayname = "Office", Server = "pop.corp.test", AcceptedDomains = "corp.test", Schedule_secs = 86400 } };
			config.Rules = new[] { new cDisRule { Name = "Rule", DisRuleIFs = new[] { new cDisRuleIF { IF_Parameter = "x" } }, THEN_Parameter = "r@corp.test" } };
			config.OwnBlacklist.Subjects = new[] { "casino", "pills" };
			config.Exchanged_Domains = new[] { new cExchanged_Domains { OldDomain = "old.test", NewDomain = "corp.test" } };
			return config;
		}

		[Fact]
		public void The_window_shows_every_setting_and_OK_saves_them_without_loss()
		{
			using (ServiceRun service = new ServiceRun(Config()).Start())
			{
				string before = Serialized(ServiceRun.Client().LoadConfig());
				AdminWindow.Open(window =>
				{
					Assert.Equal("Trial version", window.Get<Label>("lblLicensestate").Text);
					Assert.Equal("Office (POP3, enabled)", window.Get<ListBox>("lbAccounts").Items[0].ToString());
					Assert.Equal("Rule", window.Get<ListBox>("lbRules").Items[0].ToString());
					Assert.Equal("casino, pills", window.Get<Label>("lblBlacklistSubject").Text);
					Assert.True(window.Get<RadioButton>("rbArchiveInDaily").Checked);
					Assert.Equal("pm@corp.test", window.Get<TextBox>("tbPostmaster").Text);
					window.Click("btnOK_Click");
					Assert.Equal(DialogResult.OK, window.Form.DialogResult);
				});
				// OK without changes must give back byte-for-byte the same serialized
				// configuration as before the window opened.
				Assert.Equal(before, Serialized(ServiceRun.Client().LoadConfig()));

				AdminWindow.Open(window =>
				{
					window.Get<TextBox>("tbPostmaster").Text = "new@corp.test";
					window.Get<RadioButton>("rbArchiveInAccounts").Checked = true;
					window.Get<CheckBox>("cbNotifyPostmasterSpam").Checked = true;
					window.Click("btnOK_Click");
				});
				POPconConfiguration saved = ServiceRun.Client().LoadConfig();
				Assert.Equal("new@corp.test", saved.Postmaster);
				Assert.Equal(4, saved.ArchiveMode);
				Assert.True(saved.inform_postmaster_spam);
				// The new postmaster must also be written to the popcon.config file, and the
				// service must log that it re-read its settings.
				Assert.Contains("new@corp.test", service.Text("popcon.config"));
				ServiceRun.WaitFor(() => service.Text("internals.log").Contains("re-read settings"), 30, "the reload");

				// Cancel closes without saving
				AdminWindow.Open(window =>
				{
					window.Get<TextBox>("tbPostmaster").Text = "cancelled@corp.test";
					window.Get<Button>("btnCancel").PerformClick();
					// Pump handles the pending window messages, so the close that Cancel starts
					// has happened before DialogResult is read.
					AdminWindow.Pump();
					Assert.Equal(DialogResult.Cancel, window.Form.DialogResult);
				});
				Assert.Equal("new@corp.test", ServiceRun.Client().LoadConfig().Postmaster);
			}
		}

		[Fact]
		public void OK_marks_wrong_values_and_the_check_boxes_switch_their_controls()
		{
			// This using has no braces, so it covers only the AdminWindow.Open call, and the
			// service is disposed after the window closes.
			using (ServiceRun service = new ServiceRun(Config()).Start())
			AdminWindow.Open(window =>
			{
				ErrorProvider errors = window.Get<ErrorProvider>("errorProvider1");
				window.Get<TextBox>("tbExchangePort").Text = "0";
				window.Get<TextBox>("tbMax_Threads").Text = "many";
				window.Get<TextBox>("tbPostmaster").Text = "";
				window.Get<TextBox>("tbSpamOperator").Text = "nobody";
				window.Get<TextBox>("tbHELO_Domain").Text = "not a domain";
				window.Click("btnOK_Click");
				// A refused OK leaves the window open, and each wrong field carries its own error
				// text, while a valid field such as tbExchangeserver carries an empty one.
				Assert.True(window.Form.Visible);
				Assert.Equal("The value can not be zero.", errors.GetError(window.Get<TextBox>("tbExchangePort")));
				Assert.Equal("Enter a number.", errors.GetError(window.Get<TextBox>("tbMax_Threads")));
				Assert.Equal("This value is required.", errors.GetError(window.Get<TextBox>("tbPostmaster")));
				Assert.Equal("Enter an e-mail address, for example name@example.com.", errors.GetError(window.Get<TextBox>("tbSpamOperator")));
				Assert.Equal("Enter a domain name, for example example.com.", errors.GetError(window.Get<TextBox>("tbHELO_Domain")));
				Assert.Equal("", errors.GetError(window.Get<TextBox>("tbExchangeserver")));
				// The stored postmaster is still the original, so nothing was saved.
				Assert.Equal("pm@corp.test", ServiceRun.Client().LoadConfig().Postmaster);

				Assert.True(window.Get<TextBox>("tbSpamOperator").Enabled);
				// rbAntispamAction1 disables the spam operator box, which only the other spam
				// action uses.
				window.Get<RadioButton>("rbAntispamAction1").Checked = true;
				Assert.False(window.Get<TextBox>("tbSpamOperator").Enabled);
				window.Get<CheckBox>("cbArchiveEnable").Checked = false;
				Assert.False(window.Get<Button>("btnArchiveFolder").Enabled);
				Assert.False(window.Get<TextBox>("tbLogfileAgelimit").Enabled);
				// The age limit box becomes enabled once a log file mode and deleting old logs are
				// both chosen, and the size box is then disabled.
				window.Get<RadioButton>("rbLogfile2").Checked = true;
				window.Get<CheckBox>("cbLogfileDeleteOld").Checked = true;
				Assert.True(window.Get<TextBox>("tbLogfileAgelimit").Enabled);
				Assert.False(window.Get<TextBox>("tbLogfileSize").Enabled);
			});
		}
	}
}
