/*
 * Drives the admin window's buttons against one running service that every test of the class
 * shares through the AdminService fixture, so settings one test saves stay in the service for the
 * next. Each test opens the window with AdminWindow.Open, queues with window.Answer what to do in
 * the dialog or message box the next handler shows, and then runs that handler by name with
 * window.Click. The answer has to be queued before the click that opens the dialog. Results are
 * read from the window's controls, or after btnOK_Click from the configuration the service returns
 * through ServiceRun.Client().LoadConfig().
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using POPconAdmin;
using Xunit;
using Account = POPconAdmin.POPconServiceReference.cPOP3_IMAP_Properties;
using Rule = POPconAdmin.POPconServiceReference.cDisRule;
using Condition = POPconAdmin.POPconServiceReference.cDisRuleIF;

namespace POPcon.Tests.Admin
{
	/// <summary>One running service (with an account "Office" on a closed port) and the SMTP stand-in for the window's buttons.</summary>
	public class AdminService : IDisposable
	{
		/// <summary>
		/// Field initializers run before the constructor body, so Smtp.Port is already known when
		/// the configuration below is built.
		/// </summary>
		public readonly SmtpStandIn Smtp = new SmtpStandIn();
		public readonly ServiceRun Service;

		public AdminService()
		{
			POPcon.POPconConfiguration config = new POPcon.POPconConfiguration { SMTP_Server = "127.0.0.1", SMTP_Port = Smtp.Port };
			// Port 1 is a closed local port, so checks of "Office" reach no mail server.
			// Download_now counts on its runs after the first coming only from the button, which
			// the one-day schedule allows.
			config.POP3_IMAP_Hosts = new[] { new POPcon.cPOP3_IMAP_Properties { AccountID = "ACC1", Displayname = "Office", Server = "127.0.0.1", Port = 1, Schedule_secs = 86400 } };
			// Writes the list of already downloaded messages, U1 "first" and U2 "second", that the
			// Show messages test expects to find.
			POPcon.cMessages_already_downloaded known = new POPcon.cMessages_already_downloaded("ACC1");
			known.msgs.Add(new POPcon.cMessage_already_downloaded { UID = "U1", from = "a@x.test", subject = "first" });
			known.msgs.Add(new POPcon.cMessage_already_downloaded { UID = "U2", from = "b@x.test", subject = "second" });
			// Write_to_file writes into ServiceRun.TestDir, which is why the file is moved into
			// the service's folder below.
			known.Write_to_file();
			// The service object must exist before the move, because Service[name] gives the path
			// inside its folder; Start comes last so the service finds both the configuration and
			// the UID file.
			Service = new ServiceRun(config);
			File.Move(Path.Combine(ServiceRun.TestDir, "uids_ACC1.dat"), Service["uids_ACC1.dat"]);
			Service.Start();
		}

		public void Dispose()
		{
			Service.Dispose();
			Smtp.Dispose();
		}
	}

	/// <summary>
	/// xUnit builds one AdminService for all the tests of this class and disposes it after the last
	/// of them.
	/// </summary>
	public class AdminButtonTests : IClassFixture<AdminService>
	{
		readonly AdminService fixture;

		public AdminButtonTests(AdminService fixture)
		{
			this.fixture = fixture;
		}

		/// <summary>The object a dialog's PropertyGrid edits (behind the view of one category, where there is one).</summary>
		static T Edited<T>(Form dialog)
		{
			// SelectedObject is either the edited object itself or an ICustomTypeDescriptor view
			// that shows one category. In that case GetPropertyOwner of the view's first property
			// returns the object behind it, so the test can change the real account or rule.
			object shown = ((PropertyGrid)((EditDialog)dialog).Content).SelectedObject;
			return (T)(shown is ICustomTypeDescriptor view ? view.GetPropertyOwner(view.GetProperties()[0]) : shown);
		}

		/// <summary>The properties a dialog's PropertyGrid shows.</summary>
		static string[] Shown(Form dialog)
		{
			// Climbs from the selected item to the grid's root and then reads two levels,
			// categories and their properties. A property shown outside any category would not be
			// listed.
			GridItem item = ((PropertyGrid)((EditDialog)dialog).Content).SelectedGridItem;
			while (item.Parent != null) item = item.Parent;
			return item.GridItems.Cast<GridItem>().SelectMany(category => category.GridItems.Cast<GridItem>()).Select(p => p.Label).ToArray();
		}

		static void Select(ListBox list, string text)
		{
			// The list may allow several selected items (the accounts test adds a second index),
			// so the old selection is cleared first. FindIndex gives -1 when no item starts with
			// the text, which leaves nothing selected. The match is case-sensitive and takes the
			// first item: "Office" picks "Office (POP3, enabled)" but not "Branch office (IMAP,
			// enabled)".
			list.ClearSelected();
			list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(i => i.ToString().StartsWith(text));
		}

		[Fact]
		public void Accounts_are_added_edited_copied_switched_scheduled_and_removed()
		{
			AdminWindow.Open(window =>
			{
				ListBox accounts = window.Get<ListBox>("lbAccounts");
				// The same dialog stays open across refused OKs, so the account fetched once is
				// filled step by step: first an empty Server is refused, then an AcceptedDomains
				// value that is not a domain, then the complete entry is accepted.
				window.Answer(d =>
				{
					Account account = Edited<Account>(d);
					((EditDialog)d).OK.PerformClick();
					Assert.Equal("Server: This value is required.", ((EditDialog)d).Refusal.Text);
					account.Server = "pop.corp.test";
					account.AcceptedDomains = "not a domain";
					((EditDialog)d).OK.PerformClick();
					Assert.Equal("AcceptedDomains: Enter one or more domain names.", ((EditDialog)d).Refusal.Text);
					account.Displayname = "Branch";
					account.IMAP_not_POP = true;
					account.AcceptedDomains = "corp.test";
					((EditDialog)d).OK.PerformClick();
				});
				window.Click("btnAddAccount_Click");
				// The list shows each account as its display name followed by its protocol and
				// whether it is enabled.
				Assert.Equal("Branch (IMAP, enabled)", accounts.SelectedItem.ToString());

				// The double-click edits the selected new account, and the copy then gets the name
				// with " (copy)" and its own AccountID. ACC1, the added account and the copy make
				// three distinct IDs.
				window.Answer(d => { Edited<Account>(d).Displayname = "Branch office"; ((EditDialog)d).OK.PerformClick(); });
				window.Click("lbAccounts_DoubleClick");
				window.Click("btnCopyAccount_Click");
				Assert.Equal("Branch office (copy) (IMAP, enabled)", accounts.SelectedItem.ToString());
				Assert.Equal(3, accounts.Items.Cast<Account>().Select(a => a.AccountID).Distinct().Count());
				Assert.Matches("^[A-Z]{8}$", ((Account)accounts.SelectedItem).AccountID);
				// The toggle acts on the copy, which is still selected. Selecting it again reads
				// the item back with its new text, "disabled".
				window.Click("btnEnableDisable_Click");
				Select(accounts, "Branch office (copy)");
				Assert.Equal("Branch office (copy) (IMAP, disabled)", accounts.SelectedItem.ToString());
				window.Answer(d =>
				{
					// The schedule dialog shows only these six properties. The order of the grid
					// is ignored by sorting the names.
					Assert.Equal(new[] { "Limit_to_workhours", "Schedule_secs", "Workhour_end_hour", "Workhour_end_minutes", "Workhour_start_hour", "Workhour_start_minutes" },
						Shown(d).OrderBy(n => n));
					Edited<Account>(d).Schedule_secs = 120;
					((EditDialog)d).OK.PerformClick();
				});
				window.Click("btnSchedule_Click");

				// With two accounts selected, Edit is disabled but Remove stays enabled.
				// SelectedIndexChanged is run by hand because setting indices in code is not taken
				// as the window's own event here.
				Select(accounts, "Office");
				accounts.SelectedIndices.Add(1);
				window.Click("lbAccounts_SelectedIndexChanged");
				Assert.False(window.Get<Button>("btnEditAccount").Enabled);
				Assert.True(window.Get<Button>("btnRemoveAccount").Enabled);
				// The prefix "Branch office (IMAP" matches the edited account but not "Branch
				// office (copy) (IMAP…", so the Delete key removes only the former. OK then saves.
				Select(accounts, "Branch office (IMAP");
				window.Click("lbAccounts_KeyDown", new KeyEventArgs(Keys.Delete));
				window.Click("btnOK_Click");
			});
			// Left are the untouched Office and the disabled copy with its 120-second schedule;
			// the removed account is gone.
			Assert.Equal(new[] { "Office/True/86400", "Branch office (copy)/False/120" },
				ServiceRun.Client().LoadConfig().POP3_IMAP_Hosts.Select(a => a.Displayname + "/" + a.Is_enabled + "/" + a.Schedule_secs));
		}

		[Fact]
		public void Show_messages_lists_what_was_downloaded_and_redownloads_the_checked_ones()
		{
			AdminWindow.Open(window =>
			{
				Select(window.Get<ListBox>("lbAccounts"), "Office");
				window.Answer(d =>
				{
					// Sub-item 3 of each row holds the subject. Checking the second row marks U2
					// to be downloaded again.
					ListView view = (ListView)((EditDialog)d).Content;
					Assert.Equal(new[] { "first", "second" }, view.Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text));
					view.Items[1].Checked = true;
					((EditDialog)d).OK.PerformClick();
				});
				window.Click("btnShowMessages_Click");
			});
			// (?s) lets .*? run across lines, and being lazy it stays within U2's entry. The
			// second pattern checks that U1 keeps false and comes before U2.
			Assert.Matches("(?s)<UID>U2</UID>.*?<redownload>true</redownload>", fixture.Service.Text("uids_ACC1.dat"));
			Assert.Matches("(?s)<UID>U1</UID>.*?<redownload>false</redownload>.*?<UID>U2", fixture.Service.Text("uids_ACC1.dat"));
		}

		[Fact]
		public void Download_now_triggers_the_selected_accounts_or_all()
		{
			// Counts how often the service has logged a check of Office. The count after the first
			// scheduled run is the baseline, so each click must add exactly one.
			int Runs() => Regex.Matches(fixture.Service.Log, "Checking account Office\\.").Count;
			ServiceRun.WaitFor(() => Runs() >= 1, 60, "the first run");
			int runs = Runs();
			AdminWindow.Open(window =>
			{
				Select(window.Get<ListBox>("lbAccounts"), "Office");
				window.Click("btnDownloadNow_Click");
				ServiceRun.WaitFor(() => Runs() == runs + 1, 30, "the triggered run");
				// With nothing selected the button triggers every account. Office is the only
				// account here, so the count again rises by one.
				window.Get<ListBox>("lbAccounts").ClearSelected();
				window.Click("btnDownloadNow_Click");
				ServiceRun.WaitFor(() => Runs() == runs + 2, 30, "the run of all");
			});
		}

		[Fact]
		public void The_Exchange_tab_resolves_the_server_and_tests_the_connection_and_the_alert_arrives()
		{
			AdminWindow.Open(window =>
			{
				window.Get<TextBox>("tbExchangeserver").Text = "localhost";
				// The Leave handler resolves the host name and fills in the IP box: localhost
				// gives 127.0.0.1.
				window.Click("tbExchangeserver_Leave");
				Assert.Equal("127.0.0.1", window.Get<TextBox>("tbExchangeIP").Text);

				string message = null;
				// The answer reads the text of the message box into message and closes it, so the
				// handler can return. The first test connects to the configured port, whose
				// greeting "220 exchange.test" is expected in the text; port 1 then fails.
				window.Answer(box => { message = AdminWindow.Message(box); box.Close(); });
				window.Click("btnTestExchange_Click");
				Assert.StartsWith("The connection to localhost succeeded", message);
				Assert.Contains("220 exchange.test", message);
				window.Get<TextBox>("tbExchangePort").Text = "1";
				window.Answer(box => { message = AdminWindow.Message(box); box.Close(); });
				window.Click("btnTestExchange_Click");
				Assert.StartsWith("The connection to localhost failed", message);

				// The test alert goes through the Exchange server and port, so they are pointed at
				// the SmtpStandIn before the alert address is set.
				window.Get<TextBox>("tbExchangePort").Text = fixture.Smtp.Port.ToString();
				window.Get<TextBox>("tbAlertemail").Text = "alert@corp.test";
				window.Answer(box => { message = AdminWindow.Message(box); box.Close(); });
				window.Click("btnTestAlert_Click");
				Assert.Equal("The test alert was sent to alert@corp.test.", message);
			});
			// Exactly one message must have reached the alert address, with the test alert's
			// subject.
			Assert.Contains("Subject: POPcon test alert", Assert.Single(fixture.Smtp.To("alert@corp.test")).Data);
		}

		[Fact]
		public void Spam_tab_lists_are_edited_and_shown()
		{
			AdminWindow.Open(window =>
			{
				ListBox lists = window.Get<ListBox>("lbAntispamBlacklists");
				lists.Items.Clear();
				// Answer_List fills the list dialog line by line. The empty line is dropped and "
				// b.bl.test " is trimmed, as the next assertion shows.
				window.Answer(d => AdminWindow.Answer_List(d, "a.bl.test", "", " b.bl.test "));
				window.Click("btnAntispamBlacklistAdd_Click");
				Assert.Equal(new[] { "a.bl.test", "b.bl.test" }, lists.Items.Cast<string>());
				// The double-click replaces the selected a.bl.test with c.bl.test. Removing index
				// 1, b.bl.test, leaves only c.bl.test.
				lists.SelectedIndex = 0;
				window.Answer(d => AdminWindow.Answer_List(d, "c.bl.test"));
				window.Click("lbAntispamBlacklists_DoubleClick");
				lists.SelectedIndex = 1;
				window.Click("btnAntispamBlacklistRemove_Click");
				Assert.Equal(new[] { "c.bl.test" }, lists.Items.Cast<string>());

				window.Answer(d => AdminWindow.Answer_List(d, "friend@x.test", "boss@y.test"));
				window.Click("btnWhitelistSender_Click");
				// The labels show the entries of a list joined by ", ".
				Assert.Equal("friend@x.test, boss@y.test", window.Get<Label>("lblWhitelistSender").Text);
				window.Answer(d => AdminWindow.Answer_List(d, "viagra"));
				window.Click("btnBlacklistMailtext_Click");
				Assert.Equal("viagra", window.Get<Label>("lblBlacklistMailtext").Text);
				window.Click("btnOK_Click");
			});
			// These lists reach the service only through btnOK_Click, so they are read back from
			// its saved configuration.
			POPcon.POPconConfiguration saved = ServiceRun.Client().LoadConfig();
			Assert.Equal(new[] { "c.bl.test" }, saved.Spamservers);
			Assert.Equal(new[] { "friend@x.test", "boss@y.test" }, saved.OwnWhitelist.Senders);
			Assert.Equal(new[] { "viagra" }, saved.OwnBlacklist.Mailtexts);
		}

		[Fact]
		public void Rules_are_refused_without_name_or_condition_and_added_edited_moved_and_removed()
		{
			AdminWindow.Open(window =>
			{
				ListBox rules = window.Get<ListBox>("lbRules");
				// Each rule is refused first for its missing name and then for having no
				// condition; only the third OK adds it.
				foreach (string name in new[] { "First", "Second" })
				{
					window.Answer(d =>
					{
						EditDialog dialog = (EditDialog)d;
						Rule rule = Edited<Rule>(d);
						dialog.OK.PerformClick();
						Assert.Equal("The rule name is too short.", dialog.Refusal.Text);
						rule.Name = name;
						dialog.OK.PerformClick();
						Assert.Equal("A rule needs at least one condition.", dialog.Refusal.Text);
						rule.DisRuleIFs = new[] { new Condition { IF_Parameter = name.ToLower(), Invert = true } };
						rule.THEN_Parameter = name + "@corp.test";
						dialog.OK.PerformClick();
					});
					window.Click("btnRulesAdd_Click");
				}
				Assert.Equal(new[] { "First", "Second" }, rules.Items.Cast<Rule>().Select(r => r.Name));
				// After adding, the last rule, "Second", is selected, so Down is disabled and Up
				// moves it to the top.
				Assert.False(window.Get<Button>("btnRulesDown").Enabled);
				window.Click("btnRulesUp_Click");
				Assert.Equal(new[] { "Second", "First" }, rules.Items.Cast<Rule>().Select(r => r.Name));
				window.Answer(d => { Edited<Rule>(d).Name = "Second, renamed"; ((EditDialog)d).OK.PerformClick(); });
				window.Click("lbRules_DoubleClick");
				// Cancel throws away the rename to "cancelled". Down then moves "Second, renamed"
				// back to the end, and Remove deletes it because it is still selected.
				window.Answer(d => { Edited<Rule>(d).Name = "cancelled"; d.CancelButton.PerformClick(); });
				window.Click("btnRulesEdit_Click");
				window.Click("btnRulesDown_Click");
				window.Click("btnRulesRemove_Click");
				window.Click("btnOK_Click");
			});
			// Only "First" is left, with its one inverted condition intact.
			POPcon.cDisRule saved = Assert.Single(ServiceRun.Client().LoadConfig().Rules);
			Assert.Equal("First", saved.Name);
			Assert.True(Assert.Single(saved.DisRuleIFs).Invert);
		}

		[Fact]
		public void Archive_advanced_and_general_buttons_set_their_values()
		{
			AdminWindow.Open(window =>
			{
				window.Get<CheckBox>("cbArchiveEnable").Checked = true;
				window.Get<TextBox>("tbArchivefolder").Text = "";
				window.Answer(d =>
				{
					// The folder dialog's tree is found by type; choosing its first node and
					// accepting must put some folder into the text box.
					TreeView folders = d.Controls.OfType<TreeView>().Single();
					folders.SelectedNode = folders.Nodes[0];
					d.AcceptButton.PerformClick();
				});
				window.Click("btnArchiveFolder_Click");
				Assert.NotEqual("", window.Get<TextBox>("tbArchivefolder").Text);

				// "old.test = corp.test" becomes one pair of old and new domain. The line without
				// "=" gives no pair, so only one pair is saved.
				window.Answer(d => AdminWindow.Answer_List(d, "old.test = corp.test", "no pair"));
				window.Click("btnAdvancedReplaceDomains_Click");
				window.Answer(d => AdminWindow.Answer_List(d, "drop@corp.test"));
				window.Click("btnAdvancedDropRecipients_Click");
				window.Answer(d => AdminWindow.Answer_List(d, "KEY-1234"));
				window.Click("btnEnterlicense_Click");
				window.Click("btnOK_Click");
			});
			POPcon.POPconConfiguration saved = ServiceRun.Client().LoadConfig();
			Assert.Equal("old.test>corp.test", string.Join(",", saved.Exchanged_Domains.Select(d => d.OldDomain + ">" + d.NewDomain)));
			Assert.Equal(new[] { "drop@corp.test" }, saved.Drop_Recipients);
			// The entered key is saved, while the licence state stays Trial.
			Assert.Equal("KEY-1234", saved.License_Key);
			Assert.Equal(Licensing.States.Trial, saved.License_State);
		}
	}
}
