/*
 * Handles the buttons and lists of the settings tabs. Account, rule, spam-list and advanced-list
 * edits change the config object that FormConfiguration_Load fetched, and reach the service only
 * when btnOK_Click saves it. The Trigger, TriggerAll and redownload calls and the two SMTP tests
 * act at once instead. Edits run in an EditDialog holding a PropertyGrid or a multi-line box. An
 * existing account or rule is edited as a Clone, and only OK puts the copy back into its array.
 * After each change, the list is rebuilt with Show_Accounts or Show_Rules, the selection is set
 * again, and the SelectedIndexChanged handler is called so the buttons match the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using Base26Calculations;
using Chilkat;
using POPconAdmin.POPconServiceReference;
using POPconAdmin.Resources;

namespace POPconAdmin
{
	/// <summary>
	/// The buttons and lists of the settings window. Every change goes into the loaded
	/// configuration and reaches the service with OK.
	/// </summary>
	public partial class FormConfiguration
	{
		// the service's texts for a refused rule (POPconService Strings strRuleNameTooShort, strRuleNeedCondition)
		const string strRuleNameTooShort = "The rule name is too short.";
		const string strRuleNeedCondition = "A rule needs at least one condition.";

		/// <summary>A copy to edit, so that Cancel leaves the original as it was.</summary>
		static T Clone<T>(T value)
		{
			// A round trip through DataContractSerializer writes the value's data-contract members
			// and reads them back into a new object, so the copy shares no nested arrays or
			// objects with the original; only what the serializer writes survives the copy.
			DataContractSerializer serializer = new DataContractSerializer(typeof(T));
			using (MemoryStream stream = new MemoryStream())
			{
				serializer.WriteObject(stream, value);
				// The stream is rewound after writing; otherwise ReadObject would start reading at
				// its end.
				stream.Position = 0;
				return (T)serializer.ReadObject(stream);
			}
		}

		/// <summary>Shows only the properties of one category of an object in a PropertyGrid.</summary>
		class Category_View : CustomTypeDescriptor
		{
			readonly string category;

			/// <summary>
			/// The base descriptor is the object's own one, so every member but GetProperties is
			/// passed through to it unchanged.
			/// </summary>
			public Category_View(object value, string category) : base(TypeDescriptor.GetProvider(value).GetTypeDescriptor(value))
			{
				this.category = category;
			}

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				// Keeps only properties whose Category equals the given name exactly; a name that
				// no property carries leaves the grid empty.
				return new PropertyDescriptorCollection(base.GetProperties(attributes).Cast<PropertyDescriptor>().Where(p => p.Category == category).ToArray());
			}

			public override PropertyDescriptorCollection GetProperties()
			{
				// The parameterless overload is routed through the filtered one, so the grid sees
				// only the category whichever overload it calls.
				return GetProperties(null);
			}
		}

		/// <summary>Edits an object in a PropertyGrid, limited to one category when one is given.</summary>
		bool Edit(string title, object value, string category = null, Func<string> check = null)
		{
			// The PropertyGrid writes each change straight into value while the dialog is open.
			// Callers therefore pass a new object or a Clone whenever Cancel must leave the
			// configuration untouched.
			PropertyGrid grid = new PropertyGrid { SelectedObject = category == null ? value : new Category_View(value, category), ToolbarVisible = false };
			// True only when OK was pressed and check returned null or empty, since EditDialog
			// closes with OK only then.
			using (EditDialog dialog = new EditDialog(title, grid, check)) return dialog.ShowDialog(this) == DialogResult.OK;
		}

		/// <summary>Edits a list of strings, one entry a line; null when cancelled.</summary>
		string[] Edit_List(string title, IEnumerable<string> entries)
		{
			// Each entry becomes one line of the box, so an entry must not contain a line break.
			TextBox box = new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = string.Join(Environment.NewLine, entries) };
			using (EditDialog dialog = new EditDialog(title, box))
			{
				if (dialog.ShowDialog(this) != DialogResult.OK) return null;
				// Lines are trimmed and blank ones dropped. Clearing the box gives an empty array,
				// which callers must tell apart from null, which means Cancel.
				return box.Lines.Select(l => l.Trim()).Where(l => l != "").ToArray();
			}
		}

		/// <summary>
		/// The message box uses the window's own title as its caption.
		/// </summary>
		void Tell(string message)
		{
			MessageBox.Show(this, message, Text);
		}

		#region Accounts

		List<cPOP3_IMAP_Properties> Selected_Accounts()
		{
			// ToList takes a snapshot, so the result stays usable after Show_Accounts has cleared
			// and refilled the list box.
			return lbAccounts.SelectedItems.Cast<cPOP3_IMAP_Properties>().ToList();
		}

		/// <summary>A new AccountID: eight random letter digits no other account has.</summary>
		string New_AccountID()
		{
			Base26 id = new Base26();
			// Random(8) is retried while its text is shorter than eight characters or equals an
			// existing AccountID. The result is therefore eight characters long and, by ordinal
			// comparison, unique within config.POP3_IMAP_Hosts.
			do id.Random(8); while (id.ToString().Length < 8 || config.POP3_IMAP_Hosts.Any(a => a.AccountID == id.ToString()));
			return id.ToString();
		}

		/// <summary>
		/// Returns the first failing rule's message, or null when the account may be accepted;
		/// EditDialog shows that message and stays open.
		/// </summary>
		string Check_Account(cPOP3_IMAP_Properties account)
		{
			if (account.Server.Trim() == "") return "Server: " + ValidationStrings.strRequiredValue;
			if (account.Port == 0) return "Port: " + ValidationStrings.strCanNotBeZero;
			// An empty list is allowed. "a.com, b.org" passes because each piece is trimmed, but
			// "a.com," fails because the empty piece after the comma is no domain.
			if (!Is_Domain_List(account.AcceptedDomains)) return "AcceptedDomains: " + ValidationStrings.strMustBeDomainsList;
			return null;
		}

		void Show_Accounts_and_Select(cPOP3_IMAP_Properties account)
		{
			// Show_Accounts clears the list box and refills it from config, so the selection has
			// to be set again afterwards.
			Show_Accounts();
			lbAccounts.SelectedItem = account;
			// Called directly so the buttons match even when the assignment raises no event, as
			// after a removal, where null leaves the already empty selection as it is.
			lbAccounts_SelectedIndexChanged(lbAccounts, EventArgs.Empty);
		}

		private void btnAddAccount_Click(object sender, EventArgs e)
		{
			// A new account gets a fresh ID before editing, and only the Account category is shown
			// for it.
			cPOP3_IMAP_Properties account = new cPOP3_IMAP_Properties { AccountID = New_AccountID(), Displayname = "New account" };
			if (!Edit("New account", account, "Account", () => Check_Account(account))) return;
			// Arrays have a fixed length, so adding builds a new array with the account appended.
			config.POP3_IMAP_Hosts = config.POP3_IMAP_Hosts.Concat(new[] { account }).ToArray();
			Show_Accounts_and_Select(account);
		}

		/// <summary>Edits a copy of the one selected account in one category; OK puts it in its place.</summary>
		void Edit_Selected_Account(string title, string category, Func<cPOP3_IMAP_Properties, string> check)
		{
			if (lbAccounts.SelectedItems.Count != 1) return;
			// The array position is looked up so the edited copy can later replace the object in
			// the same slot.
			int index = Array.IndexOf(config.POP3_IMAP_Hosts, lbAccounts.SelectedItem);
			// Editing a copy means Cancel leaves both config and the list box's item unchanged.
			cPOP3_IMAP_Properties account = Clone(config.POP3_IMAP_Hosts[index]);
			if (!Edit(title + account.Displayname, account, category, () => check(account))) return;
			// The list box still holds the old object at this point; Show_Accounts_and_Select
			// rebuilds it from the array.
			config.POP3_IMAP_Hosts[index] = account;
			Show_Accounts_and_Select(account);
		}

		private void btnEditAccount_Click(object sender, EventArgs e)
		{
			Edit_Selected_Account("Account ", "Account", Check_Account);
		}

		private void lbAccounts_DoubleClick(object sender, EventArgs e)
		{
			btnEditAccount_Click(sender, e);
		}

		private void btnCopyAccount_Click(object sender, EventArgs e)
		{
			if (lbAccounts.SelectedItems.Count != 1) return;
			// The copy takes every setting of the selected account, is not validated or opened for
			// editing, and gets its own AccountID so that no two accounts share one.
			cPOP3_IMAP_Properties copy = Clone((cPOP3_IMAP_Properties)lbAccounts.SelectedItem);
			copy.AccountID = New_AccountID();
			copy.Displayname += " (copy)";
			config.POP3_IMAP_Hosts = config.POP3_IMAP_Hosts.Concat(new[] { copy }).ToArray();
			Show_Accounts_and_Select(copy);
		}

		private void btnRemoveAccount_Click(object sender, EventArgs e)
		{
			List<cPOP3_IMAP_Properties> selected = Selected_Accounts();
			// Every selected account is removed; with nothing selected, the array stays as it was.
			config.POP3_IMAP_Hosts = config.POP3_IMAP_Hosts.Where(a => !selected.Contains(a)).ToArray();
			Show_Accounts_and_Select(null);
		}

		private void lbAccounts_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete) btnRemoveAccount_Click(sender, e);
		}

		private void btnEnableDisable_Click(object sender, EventArgs e)
		{
			List<cPOP3_IMAP_Properties> selected = Selected_Accounts();
			// Each account is flipped on its own, so in a mixed selection the enabled ones become
			// disabled and the disabled ones enabled.
			foreach (cPOP3_IMAP_Properties account in selected) account.Is_enabled = !account.Is_enabled;
			// The rebuild makes the rows show the new enabled or disabled text from ToString; the
			// same objects are then reselected, since config still holds them.
			Show_Accounts();
			foreach (cPOP3_IMAP_Properties account in selected) lbAccounts.SelectedItems.Add(account);
		}

		private void btnSchedule_Click(object sender, EventArgs e)
		{
			// Only Schedule_secs above zero is accepted: 300 passes, while 0 and -5 are both
			// refused with the zero message.
			Edit_Selected_Account("Schedule of ", "Schedule", account => account.Schedule_secs > 0 ? null : "Schedule_secs: " + ValidationStrings.strCanNotBeZero);
		}

		/// <summary>The messages the service has already downloaded for the account; Redownload fetches the checked ones again.</summary>
		private void btnShowMessages_Click(object sender, EventArgs e)
		{
			if (lbAccounts.SelectedItems.Count != 1) return;
			cPOP3_IMAP_Properties account = (cPOP3_IMAP_Properties)lbAccounts.SelectedItem;
			ListView view = new ListView { View = View.Details, CheckBoxes = true, FullRowSelect = true };
			foreach (string column in new[] { "First seen", "From", "To", "Subject" }) view.Columns.Add(column, 110);
			// The service is asked for the count and then for each message by position; a null
			// answer is skipped, so the view can hold fewer rows than count.
			int count = client.getCountMessages_already_downloaded(account.AccountID);
			for (int i = 0; i < count; i++)
			{
				cMessage_already_downloaded message = client.getMessage_already_downloaded(account.AccountID, i);
				// The message's UID is kept in Tag because the redownload call needs it rather
				// than the row's text.
				if (message != null) view.Items.Add(new ListViewItem(new[] { message.firstseen.ToString(), message.from, message.to, message.subject }) { Tag = message.UID });
			}
			// No check is passed, so the Redownload button always closes the dialog.
			using (EditDialog dialog = new EditDialog("Messages downloaded from " + account.Displayname, view, null, "Redownload"))
			{
				if (dialog.ShowDialog(this) != DialogResult.OK) return;
				// Only checked rows are sent; pressing Redownload with none checked sends nothing.
				foreach (ListViewItem item in view.CheckedItems) client.redownload_Message_already_downloaded(account.AccountID, (string)item.Tag);
			}
		}

		private void btnDownloadNow_Click(object sender, EventArgs e)
		{
			List<cPOP3_IMAP_Properties> selected = Selected_Accounts();
			// With no account selected, every account is triggered; otherwise each selected
			// account is triggered by its AccountID.
			if (selected.Count == 0) client.TriggerAll();
			foreach (cPOP3_IMAP_Properties account in selected) client.Trigger(account.AccountID);
		}

		private void lbAccounts_SelectedIndexChanged(object sender, EventArgs e)
		{
			int n = lbAccounts.SelectedItems.Count;
			// Editing, copying, the schedule and the message list need exactly one account, while
			// removing and switching on or off work on any non-empty selection.
			btnEditAccount.Enabled = btnCopyAccount.Enabled = btnSchedule.Enabled = btnShowMessages.Enabled = n == 1;
			btnRemoveAccount.Enabled = btnEnableDisable.Enabled = n > 0;
		}

		#endregion

		#region Exchange and alerts

		private void tbExchangeserver_Leave(object sender, EventArgs e)
		{
			// The lookup runs on the UI thread and gives "" when the name does not resolve or has
			// no IPv4 address.
			tbExchangeIP.Text = Seldenix.Utilities_DNS.Get_IPv4_from_Hostname(tbExchangeserver.Text.Trim());
		}

		/// <summary>An SMTP client with the Exchange tab's values, as the service sets up its own.</summary>
		MailMan Mailer()
		{
			// The client is built from what the Exchange tab shows now, not from the loaded
			// config, so a test checks values that are not yet saved.
			MailMan mailer = new MailMan();
			mailer.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
			mailer.SmtpHost = tbExchangeserver.Text.Trim();
			// Text that is not a non-negative whole number falls back to port 25: "abc" and "-1"
			// both give 25.
			mailer.SmtpPort = Is_Number(tbExchangePort.Text) ? int.Parse(tbExchangePort.Text) : 25;
			mailer.ReadTimeout = Is_Number(tbExchangeTimeout.Text) ? int.Parse(tbExchangeTimeout.Text) : 90;
			mailer.HeloHostname = tbHELO_Domain.Text.Trim();
			mailer.StartTLSifPossible = cbAllowStartTLS.Checked;
			return mailer;
		}

		private void btnTestExchange_Click(object sender, EventArgs e)
		{
			MailMan mailer = Mailer();
			// The SMTP session log is shown on success as well as on failure, so the dialogue with
			// the server can be read either way.
			if (mailer.VerifySmtpConnection()) Tell("The connection to " + mailer.SmtpHost + " succeeded:" + Environment.NewLine + mailer.SmtpSessionLog);
			else Tell("The connection to " + mailer.SmtpHost + " failed: " + mailer.LastErrorText + Environment.NewLine + mailer.SmtpSessionLog);
			// The connection is closed after every test, so no test leaves it open.
			mailer.CloseSmtpConnection();
		}

		private void btnTestAlert_Click(object sender, EventArgs e)
		{
			string to = tbAlertemail.Text.Trim(), from = tbNotificationSender.Text.Trim();
			// The message is built by hand with CRLF line ends and a Date header in RFC 822 form
			// with the local UTC offset. It is sent in UTF-8, which matches the charset the header
			// declares.
			string mime = "From: " + from + "\r\nTo: " + to + "\r\nDate: " + Seldenix.Email_Utilities.GetRFC822Date(DateTime.Now)
				+ "\r\nSubject: POPcon test alert\r\nMIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nThis is a test alert of the POPcon service on " + Environment.MachineName + ".\r\n";
			MailMan mailer = Mailer();
			if (mailer.SendMimeBytes(from, to, Encoding.UTF8.GetBytes(mime))) Tell("The test alert was sent to " + to + ".");
			else Tell("The test alert could not be sent: " + mailer.LastErrorText + Environment.NewLine + mailer.SmtpSessionLog);
			mailer.CloseSmtpConnection();
		}

		#endregion

		#region Spam lists

		private void btnAntispamBlacklistAdd_Click(object sender, EventArgs e)
		{
			// Starts from an empty box; each non-empty line becomes one entry appended after the
			// existing ones.
			string[] added = Edit_List("Add DNS blocklists", new string[0]);
			if (added != null) lbAntispamBlacklists.Items.AddRange(added);
		}

		private void btnAntispamBlacklistEdit_Click(object sender, EventArgs e)
		{
			int index = lbAntispamBlacklists.SelectedIndex;
			if (index < 0) return;
			// Only the selected entry is opened, but the result may hold several lines, or none.
			string[] edited = Edit_List("DNS blocklist", new[] { (string)lbAntispamBlacklists.Items[index] });
			if (edited == null) return;
			// The entry is replaced in place by the edited lines in their order. For example, "a"
			// at index 2 edited into "b" and "c" puts b at 2 and c at 3, and an emptied box simply
			// removes the entry.
			lbAntispamBlacklists.Items.RemoveAt(index);
			for (int i = 0; i < edited.Length; i++) lbAntispamBlacklists.Items.Insert(index + i, edited[i]);
		}

		private void lbAntispamBlacklists_DoubleClick(object sender, EventArgs e)
		{
			btnAntispamBlacklistEdit_Click(sender, e);
		}

		private void btnAntispamBlacklistRemove_Click(object sender, EventArgs e)
		{
			// Removes just the one entry at SelectedIndex.
			if (lbAntispamBlacklists.SelectedIndex >= 0) lbAntispamBlacklists.Items.RemoveAt(lbAntispamBlacklists.SelectedIndex);
		}

		private void lbAntispamBlacklists_SelectedIndexChanged(object sender, EventArgs e)
		{
			btnAntispamBlacklistEdit.Enabled = btnAntispamBlacklistRemove.Enabled = lbAntispamBlacklists.SelectedIndex >= 0;
		}

		/// <summary>Edits one of the own lists and shows it beside its button.</summary>
		void Edit_Own_List(string title, Func<string[]> get, Action<string[]> set)
		{
			// The get and set delegates pick which array of OwnWhitelist or OwnBlacklist is
			// edited; Cancel returns null and leaves that array as it was.
			string[] edited = Edit_List(title, get());
			if (edited != null) set(edited);
			// The labels are refreshed whether or not the list changed.
			Show_Own_Lists();
		}

		/// <summary>
		/// Each of the twelve own-list buttons edits one array of config.OwnWhitelist or
		/// config.OwnBlacklist.
		/// </summary>
		private void btnWhitelistSender_Click(object sender, EventArgs e) { Edit_Own_List("White list: senders", () => config.OwnWhitelist.Senders, l => config.OwnWhitelist.Senders = l); }
		private void btnWhitelistRecipient_Click(object sender, EventArgs e) { Edit_Own_List("White list: recipients", () => config.OwnWhitelist.Recipients, l => config.OwnWhitelist.Recipients = l); }
		private void btnWhitelistSubject_Click(object sender, EventArgs e) { Edit_Own_List("White list: subjects", () => config.OwnWhitelist.Subjects, l => config.OwnWhitelist.Subjects = l); }
		private void btnWhitelistAttachement_Click(object sender, EventArgs e) { Edit_Own_List("White list: attachment names", () => config.OwnWhitelist.Attachements, l => config.OwnWhitelist.Attachements = l); }
		private void btnWhitelistHeader_Click(object sender, EventArgs e) { Edit_Own_List("White list: headers", () => config.OwnWhitelist.Headers, l => config.OwnWhitelist.Headers = l); }
		private void btnWhitelistMailtext_Click(object sender, EventArgs e) { Edit_Own_List("White list: mail text", () => config.OwnWhitelist.Mailtexts, l => config.OwnWhitelist.Mailtexts = l); }
		private void btnBlacklistSender_Click(object sender, EventArgs e) { Edit_Own_List("Black list: senders", () => config.OwnBlacklist.Senders, l => config.OwnBlacklist.Senders = l); }
		private void btnBlacklistRecipient_Click(object sender, EventArgs e) { Edit_Own_List("Black list: recipients", () => config.OwnBlacklist.Recipients, l => config.OwnBlacklist.Recipients = l); }
		private void btnBlacklistSubject_Click(object sender, EventArgs e) { Edit_Own_List("Black list: subjects", () => config.OwnBlacklist.Subjects, l => config.OwnBlacklist.Subjects = l); }
		private void btnBlacklistAttachement_Click(object sender, EventArgs e) { Edit_Own_List("Black list: attachment names", () => config.OwnBlacklist.Attachements, l => config.OwnBlacklist.Attachements = l); }
		private void btnBlacklistHeader_Click(object sender, EventArgs e) { Edit_Own_List("Black list: headers", () => config.OwnBlacklist.Headers, l => config.OwnBlacklist.Headers = l); }
		private void btnBlacklistMailtext_Click(object sender, EventArgs e) { Edit_Own_List("Black list: mail text", () => config.OwnBlacklist.Mailtexts, l => config.OwnBlacklist.Mailtexts = l); }

		#endregion

		#region Rules

		string Check_Rule(cDisRule rule)
		{
			// A blank name or an empty condition list refuses the rule with the texts above; null
			// lets EditDialog close.
			if (rule.Name.Trim() == "") return strRuleNameTooShort;
			if (rule.DisRuleIFs.Length == 0) return strRuleNeedCondition;
			return null;
		}

		void Show_Rules_and_Select(int index)
		{
			Show_Rules();
			// The index is clamped to the last row. Removing the last of four rules (index 3)
			// selects the new last one (index 2), and an empty list gives -1, which clears the
			// selection.
			lbRules.SelectedIndex = Math.Min(index, lbRules.Items.Count - 1);
			lbRules_SelectedIndexChanged(lbRules, EventArgs.Empty);
		}

		private void btnRulesAdd_Click(object sender, EventArgs e)
		{
			cDisRule rule = new cDisRule();
			// A new rule is edited with all its categories shown, since no category is passed.
			if (!Edit("New rule", rule, null, () => Check_Rule(rule))) return;
			// The new rule is appended, so it applies last until it is moved.
			config.Rules = config.Rules.Concat(new[] { rule }).ToArray();
			Show_Rules_and_Select(config.Rules.Length - 1);
		}

		private void btnRulesEdit_Click(object sender, EventArgs e)
		{
			int index = lbRules.SelectedIndex;
			if (index < 0) return;
			// The rule is edited as a copy so that Cancel leaves the original in config.
			cDisRule rule = Clone(config.Rules[index]);
			if (!Edit("Rule " + rule.Name, rule, null, () => Check_Rule(rule))) return;
			config.Rules[index] = rule;
			Show_Rules_and_Select(index);
		}

		private void lbRules_DoubleClick(object sender, EventArgs e)
		{
			btnRulesEdit_Click(sender, e);
		}

		private void btnRulesRemove_Click(object sender, EventArgs e)
		{
			int index = lbRules.SelectedIndex;
			if (index < 0) return;
			// The rule is removed by position rather than by object.
			config.Rules = config.Rules.Where((r, i) => i != index).ToArray();
			// Selecting the same index shows the rule that moved into the gap, or the previous one
			// when the last rule was removed.
			Show_Rules_and_Select(index);
		}

		/// <summary>Rules apply in their order; Up and Down move the selected one.</summary>
		void Move_Rule(int by)
		{
			int index = lbRules.SelectedIndex;
			// A move past either end is ignored: index 0 with -1, or the last index with +1.
			if (index < 0 || index + by < 0 || index + by >= config.Rules.Length) return;
			// The two neighbours are swapped in place; the array keeps its length, so config.Rules
			// is not reassigned.
			cDisRule moved = config.Rules[index];
			config.Rules[index] = config.Rules[index + by];
			config.Rules[index + by] = moved;
			Show_Rules_and_Select(index + by);
		}

		private void btnRulesUp_Click(object sender, EventArgs e) { Move_Rule(-1); }
		private void btnRulesDown_Click(object sender, EventArgs e) { Move_Rule(1); }

		private void lbRules_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = lbRules.SelectedIndex;
			btnRulesEdit.Enabled = btnRulesRemove.Enabled = index >= 0;
			// Up is off for the first rule and Down for the last; both are off without a
			// selection.
			btnRulesUp.Enabled = index > 0;
			btnRulesDown.Enabled = index >= 0 && index < lbRules.Items.Count - 1;
		}

		#endregion

		#region Archive, advanced, general

		private void btnArchiveFolder_Click(object sender, EventArgs e)
		{
			// The folder dialog opens at the folder already entered.
			using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = tbArchivefolder.Text })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK) tbArchivefolder.Text = dialog.SelectedPath;
			}
		}

		/// <summary>Pairs, one a line: old domain = new domain.</summary>
		private void btnAdvancedReplaceDomains_Click(object sender, EventArgs e)
		{
			// Pairs are shown as "old = new", one per line.
			string[] pairs = Edit_List("Replace domains (old.domain = new.domain)", config.Exchanged_Domains.Select(d => d.OldDomain + " = " + d.NewDomain));
			if (pairs == null) return;
			// Lines without "=" are dropped, and each line is split at its first "=". "a.com =
			// b.com" gives OldDomain "a.com" and NewDomain "b.com", "x=y=z" gives "x" and "y=z",
			// and "= b.com" keeps an empty OldDomain.
			config.Exchanged_Domains = pairs.Where(p => p.Contains("=")).Select(p => new cExchanged_Domains
			{
				OldDomain = p.Substring(0, p.IndexOf('=')).Trim(),
				NewDomain = p.Substring(p.IndexOf('=') + 1).Trim()
			}).ToArray();
		}

		private void btnAdvancedDropRecipients_Click(object sender, EventArgs e)
		{
			string[] recipients = Edit_List("Drop these recipients", config.Drop_Recipients);
			// The whole list is replaced by the edited lines.
			if (recipients != null) config.Drop_Recipients = recipients;
		}

		/// <summary>The key goes into the licence data; the service checks it online.</summary>
		private void btnEnterlicense_Click(object sender, EventArgs e)
		{
			string[] key = Edit_List("Enter licence key", new[] { config.License_Key ?? "" });
			// The first non-empty line becomes the key, and a box left blank stores "". The key
			// reaches the service only with OK.
			if (key != null) config.License_Key = key.FirstOrDefault() ?? "";
		}

		/// <summary>Opens the order page, whose address is the appSetting "OrderPage".</summary>
		private void btnAntivirusOrder_Click(object sender, EventArgs e)
		{
			string page = ConfigurationManager.AppSettings["OrderPage"];
			try
			{
				// Process.Start opens the address with the system's handler.
				Process.Start(page);
			}
			catch (Exception ex)
			{
				Tell("The order page " + page + " could not be opened: " + ex.Message);
			}
		}

		private void label12_Click(object sender, EventArgs e) { }
		private void label14_Click(object sender, EventArgs e) { }

		#endregion
	}
}
