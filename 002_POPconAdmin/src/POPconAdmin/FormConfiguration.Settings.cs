/*
 * Connects to the POPcon service and shows its configuration on the tabs. FormConfiguration_Load
 * creates the WCF client with keep-alive off, loads config and hands it to Show_Config, which
 * fills every control and then calls Enable_Controls. btnOK_Click runs Validate_All first, because
 * Take_Config parses the number boxes with int.Parse and would throw on anything else. It then
 * copies the controls into config and sends that with SaveConfig. The fields client, config and
 * valid are shared with the button handlers. client is null whenever no connection is held, which
 * the timer and closing code rely on.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using POPconAdmin.POPconServiceReference;
using POPconAdmin.Resources;

namespace POPconAdmin
{
	/// <summary>
	/// Loads the configuration from the running service, shows it on the tabs, checks what the
	/// user entered and sends it back with OK.
	/// </summary>
	public partial class FormConfiguration
	{
		/// <summary>The service's POPconConfiguration.SIP_DEFAULT: the system chooses the local address.</summary>
		const string SIP_DEFAULT = "(default)";
		/// <summary>
		/// Indexed by the License_State values of Licensing.States: 0 Expired, 1 Trial, 2 Limited,
		/// 3 Licensed.
		/// </summary>
		static readonly string[] LicenseStates = { "Expired", "Trial version", "Limited licence", "Licensed" };

		WCFServicePClient client;
		POPconConfiguration config;
		/// <summary>
		/// Set by Validate_All and cleared by Check at the first failing value.
		/// </summary>
		bool valid;

		private void FormConfiguration_Load(object sender, EventArgs e)
		{
			try
			{
				client = new WCFServicePClient();
				// One connection a call, so that a restart of the service leaves no stale connection
				// behind that the next call would fail on.
				BindingElementCollection elements = client.Endpoint.Binding.CreateBindingElements();
				elements.Find<HttpTransportBindingElement>().KeepAliveEnabled = false;
				client.Endpoint.Binding = new CustomBinding(elements);
				config = client.LoadConfig();
			}
			catch (Exception ex)
			{
				// A null client tells the timer and FormClosing that there is nothing to call or
				// close.
				client = null;
				MessageBox.Show(this, "The POPcon service is not running or cannot be reached, so its settings cannot be shown.\n\n" + ex.Message,
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Close is posted to run after Load returns instead of being called while the form
				// is still being shown; the return skips Show_Config, as config was never loaded.
				BeginInvoke(new Action(Close));
				return;
			}
			Show_Config();
		}

		void Show_Config()
		{
			// A value outside 0 to 3 shows an empty label; for example, 2 shows "Limited licence".
			lblLicensestate.Text = config.License_State >= 0 && config.License_State < LicenseStates.Length ? LicenseStates[config.License_State] : "";
			cbNotifyExpire.Checked = config.NotifyOnLicenseExpired;
			tbNotifyExpire.Text = config.LicenseNotificationEmail;
			// A Logfileoption of 1 selects the second option, and any other value the first.
			rbLogfile1.Checked = config.Logfileoption != 1;
			rbLogfile2.Checked = config.Logfileoption == 1;
			tbLogfileSize.Text = config.Max_Logfile_Length.ToString();
			cbLogfileDeleteOld.Checked = config.Max_Logfile_Age > 0;
			// An age of 0 means no deletion. The box then shows 30 as a starting value, but
			// Take_Config writes 0 again while the box stays unchecked.
			tbLogfileAgelimit.Text = (config.Max_Logfile_Age > 0 ? config.Max_Logfile_Age : 30).ToString();

			Show_Accounts();

			tbExchangeserver.Text = config.SMTP_Server;
			// The IP box is filled at once, just as when the user leaves the server field.
			tbExchangeserver_Leave(tbExchangeserver, EventArgs.Empty);
			tbExchangePort.Text = config.SMTP_Port.ToString();
			tbExchangeTimeout.Text = config.SMTP_Timeout.ToString();
			tbRetryExchange.Text = config.SMTP_retry_time.ToString();
			tbHELO_Domain.Text = config.SMTP_HELO_Hostname;
			cbAllowStartTLS.Checked = config.SMTP_AllowStartTLS;
			cbUseCertificate.Checked = config.SMTP_UseCertificate;
			tbPostmaster.Text = config.Postmaster;
			tbNotificationSender.Text = config.NotificationSender;
			cbNotifyPostmasterSpam.Checked = config.inform_postmaster_spam;
			cbNotifyPostmasterUnknown.Checked = config.inform_postmaster_unknown;
			cbNotifyPostmasterBadmail.Checked = config.inform_postmaster_badmail;

			cbAntispamEnable.Checked = config.Enable_Antispam;
			lbAntispamBlacklists.Items.Clear();
			lbAntispamBlacklists.Items.AddRange(config.Spamservers);
			lbAntispamBlacklists_SelectedIndexChanged(lbAntispamBlacklists, EventArgs.Empty);
			Show_Own_Lists();
			// A mode other than 0 or 1 leaves both buttons unchecked, and Take_Config then leaves
			// Antispam_Mode as it was.
			rbAntispamAction1.Checked = config.Antispam_Mode == 1;
			rbAntispamAction2.Checked = config.Antispam_Mode == 0;
			tbSpamOperator.Text = config.Spam_Operator;

			cbAntivirusEnable.Checked = config.Enable_Antivirus != 0;
			// Only the values 0, 1 and 3 have a button; any other value checks none, and
			// Take_Config keeps it unchanged.
			rbAntivirusAction1.Checked = config.AV_Deliver_or_Divert == 0;
			rbAntivirusAction2.Checked = config.AV_Deliver_or_Divert == 1;
			rbAntivirusAction3.Checked = config.AV_Deliver_or_Divert == 3;
			tbAntivirusOperator.Text = config.Virus_Operator;
			// Dates up to 2000-01-01 are treated as unset, the same date that
			// Settings_with_Licensing and LicensingWithoutUI start with.
			tbAntivirusSubscriptionEnddate.Text = config.License_AV_end_date > new DateTime(2000, 1, 1) ? config.License_AV_end_date.ToShortDateString() : "";

			Show_Rules();

			// ArchiveMode 0 is off, 1 one archive, 2 monthly, 3 daily and 4 by account. Mode 0
			// still checks the first choice, so switching archiving on shows a selection.
			cbArchiveEnable.Checked = config.ArchiveMode != 0;
			tbArchivefolder.Text = config.ArchiveFolder;
			rbArchiveAllinone.Checked = config.ArchiveMode <= 1;
			rbArchiveInMonthly.Checked = config.ArchiveMode == 2;
			rbArchiveInDaily.Checked = config.ArchiveMode == 3;
			rbArchiveInAccounts.Checked = config.ArchiveMode == 4;
			cbArchiveNotSpam.Checked = config.ArchiveDontArchiveSpam;

			tbMax_Threads.Text = config.Max_Threads.ToString();
			Show_Addresses(cbIPinternal, config.Internal_source_IP);
			Show_Addresses(cbIPexternal, config.External_IP);
			lbEmailheaders.Items.Clear();
			for (int i = 0; i < config.Header_Names.Length; i++)
			{
				// Header_Names and Enabled_Headers are parallel arrays; a name with no flag at its
				// index is shown unchecked.
				lbEmailheaders.Items.Add(config.Header_Names[i], i < config.Enabled_Headers.Length && config.Enabled_Headers[i]);
			}
			cbRemoveReadReceiptRequests.Checked = config.Remove_ReadReceiptRequests;
			cbRemoveSensitivity.Checked = config.Remove_Sensitivity;
			cbEnableEventlog.Checked = config.Enable_Eventlog;
			cbRemoveStart.Checked = config.Enable_Filter_Recipient_Start;
			tbRemoveStart.Text = config.Filter_Recipient_Start;
			cbAdvancedDropRecipients.Checked = config.Enable_Drop_Recipients;
			cbAdvancedReplaceDomains.Checked = config.Enable_DomainReplacement;

			tbAlertemail.Text = config.Alert_Email;
			cbNotifyPOP3offline.Checked = config.Alert_POP3_offline;
			tbNotifyPOP3offline.Text = config.Alert_POP3_offline_minutes.ToString();
			cbNotifyPOP3error.Checked = config.Alert_POP3_error;
			tbNotifyPOP3error.Text = config.Alert_POP3_error_count.ToString();
			cbNotifyExchangeOffline.Checked = config.Alert_Exchange_offline;
			tbNotifyExchangeOffline.Text = config.Alert_Exchange_offline_minutes.ToString();
			cbNotifyExchangeError.Checked = config.Alert_Exchange_error;
			tbNotifyExchangeError.Text = config.Alert_Exchange_error_count.ToString();
			cbNotifyOffline.Checked = config.Alert_Service_offline;
			cbNotifyOtherPostmaster.Checked = config.Alert_Postmaster_too;

			// Runs after every value is set, so the dependent controls match the loaded values.
			Enable_Controls();
		}

		void Show_Accounts()
		{
			lbAccounts.Items.Clear();
			lbAccounts.Items.AddRange(config.POP3_IMAP_Hosts);
			// The handler is called because clearing the items leaves no selection.
			lbAccounts_SelectedIndexChanged(lbAccounts, EventArgs.Empty);
		}

		void Show_Rules()
		{
			// shown in the order they apply in, which Up and Down change
			lbRules.Sorted = false;
			lbRules.Items.Clear();
			lbRules.Items.AddRange(config.Rules);
			lbRules_SelectedIndexChanged(lbRules, EventArgs.Empty);
		}

		/// <summary>Each own-list label shows what its list holds.</summary>
		void Show_Own_Lists()
		{
			// Each label shows its list's entries joined by ", ".
			lblWhitelistSender.Text = string.Join(", ", config.OwnWhitelist.Senders);
			lblWhitelistRecipient.Text = string.Join(", ", config.OwnWhitelist.Recipients);
			lblWhitelistSubject.Text = string.Join(", ", config.OwnWhitelist.Subjects);
			lblWhitelistAttachement.Text = string.Join(", ", config.OwnWhitelist.Attachements);
			lblWhitelistHeader.Text = string.Join(", ", config.OwnWhitelist.Headers);
			lblWhitelistMailtext.Text = string.Join(", ", config.OwnWhitelist.Mailtexts);
			lblBlacklistSender.Text = string.Join(", ", config.OwnBlacklist.Senders);
			lblBlacklistRecipient.Text = string.Join(", ", config.OwnBlacklist.Recipients);
			lblBlacklistSubject.Text = string.Join(", ", config.OwnBlacklist.Subjects);
			lblBlacklistAttachement.Text = string.Join(", ", config.OwnBlacklist.Attachements);
			lblBlacklistHeader.Text = string.Join(", ", config.OwnBlacklist.Headers);
			lblBlacklistMailtext.Text = string.Join(", ", config.OwnBlacklist.Mailtexts);
		}

		/// <summary>The choice of local addresses: the default plus this machine's IPv4 addresses.</summary>
		static void Show_Addresses(ComboBox box, string current)
		{
			box.Items.Clear();
			// The default comes first, followed by every IPv4 unicast address reported by the
			// machine's network interfaces.
			box.Items.Add(SIP_DEFAULT);
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
				foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
					if (address.Address.AddressFamily == AddressFamily.InterNetwork) box.Items.Add(address.Address.ToString());
			// An empty setting is shown as SIP_DEFAULT; since Take_Config saves the box's text, it
			// then goes back as "(default)".
			box.Text = current == "" ? SIP_DEFAULT : current;
		}

		/// <summary>Writes what the tabs show into the loaded configuration.</summary>
		void Take_Config()
		{
			config.NotifyOnLicenseExpired = cbNotifyExpire.Checked;
			config.LicenseNotificationEmail = tbNotifyExpire.Text.Trim();
			config.Logfileoption = rbLogfile2.Checked ? 1 : 0;
			// Safe to parse only because Validate_All has checked this box; the same holds for
			// every int.Parse here.
			config.Max_Logfile_Length = int.Parse(tbLogfileSize.Text);
			// The age box is parsed only when deletion is checked, which is also the only case in
			// which Validate_All checks it.
			config.Max_Logfile_Age = cbLogfileDeleteOld.Checked ? int.Parse(tbLogfileAgelimit.Text) : 0;

			config.SMTP_Server = tbExchangeserver.Text.Trim();
			config.SMTP_Port = int.Parse(tbExchangePort.Text);
			config.SMTP_Timeout = int.Parse(tbExchangeTimeout.Text);
			config.SMTP_retry_time = int.Parse(tbRetryExchange.Text);
			config.SMTP_HELO_Hostname = tbHELO_Domain.Text.Trim();
			config.SMTP_AllowStartTLS = cbAllowStartTLS.Checked;
			config.SMTP_UseCertificate = cbUseCertificate.Checked;
			config.Postmaster = tbPostmaster.Text.Trim();
			config.NotificationSender = tbNotificationSender.Text.Trim();
			config.inform_postmaster_spam = cbNotifyPostmasterSpam.Checked;
			config.inform_postmaster_unknown = cbNotifyPostmasterUnknown.Checked;
			config.inform_postmaster_badmail = cbNotifyPostmasterBadmail.Checked;

			config.Enable_Antispam = cbAntispamEnable.Checked;
			// The blocklists are saved in the order the list box shows them.
			config.Spamservers = lbAntispamBlacklists.Items.Cast<string>().ToArray();
			if (rbAntispamAction1.Checked) config.Antispam_Mode = 1;
			if (rbAntispamAction2.Checked) config.Antispam_Mode = 0;
			config.Spam_Operator = tbSpamOperator.Text.Trim();

			config.Enable_Antivirus = cbAntivirusEnable.Checked ? 1 : 0;
			if (rbAntivirusAction1.Checked) config.AV_Deliver_or_Divert = 0;
			if (rbAntivirusAction2.Checked) config.AV_Deliver_or_Divert = 1;
			if (rbAntivirusAction3.Checked) config.AV_Deliver_or_Divert = 3;
			config.Virus_Operator = tbAntivirusOperator.Text.Trim();

			// Archiving off gives 0; otherwise monthly gives 2, daily 3 and by account 4, and the
			// one-archive choice or no choice gives 1. For example, enabled and daily gives 3.
			config.ArchiveMode = !cbArchiveEnable.Checked ? 0 : rbArchiveInMonthly.Checked ? 2 : rbArchiveInDaily.Checked ? 3 : rbArchiveInAccounts.Checked ? 4 : 1;
			config.ArchiveFolder = tbArchivefolder.Text;
			config.ArchiveDontArchiveSpam = cbArchiveNotSpam.Checked;

			config.Max_Threads = int.Parse(tbMax_Threads.Text);
			config.Internal_source_IP = cbIPinternal.Text.Trim();
			config.External_IP = cbIPexternal.Text.Trim();
			config.Header_Names = lbEmailheaders.Items.Cast<string>().ToArray();
			// Each flag comes from the checked state at the same index, so both arrays always have
			// the same length.
			config.Enabled_Headers = config.Header_Names.Select((h, i) => lbEmailheaders.GetItemChecked(i)).ToArray();
			config.Remove_ReadReceiptRequests = cbRemoveReadReceiptRequests.Checked;
			config.Remove_Sensitivity = cbRemoveSensitivity.Checked;
			config.Enable_Eventlog = cbEnableEventlog.Checked;
			config.Enable_Filter_Recipient_Start = cbRemoveStart.Checked;
			config.Filter_Recipient_Start = tbRemoveStart.Text;
			config.Enable_Drop_Recipients = cbAdvancedDropRecipients.Checked;
			config.Enable_DomainReplacement = cbAdvancedReplaceDomains.Checked;

			config.Alert_Email = tbAlertemail.Text.Trim();
			config.Alert_POP3_offline = cbNotifyPOP3offline.Checked;
			config.Alert_POP3_offline_minutes = int.Parse(tbNotifyPOP3offline.Text);
			config.Alert_POP3_error = cbNotifyPOP3error.Checked;
			config.Alert_POP3_error_count = int.Parse(tbNotifyPOP3error.Text);
			config.Alert_Exchange_offline = cbNotifyExchangeOffline.Checked;
			config.Alert_Exchange_offline_minutes = int.Parse(tbNotifyExchangeOffline.Text);
			config.Alert_Exchange_error = cbNotifyExchangeError.Checked;
			config.Alert_Exchange_error_count = int.Parse(tbNotifyExchangeError.Text);
			config.Alert_Service_offline = cbNotifyOffline.Checked;
			config.Alert_Postmaster_too = cbNotifyOtherPostmaster.Checked;
		}

		/// <summary>
		/// Accepts a non-negative Int32 with surrounding spaces: " 25 " passes, while "-3" and
		/// "2147483648" fail.
		/// </summary>
		static bool Is_Number(string text) { return int.TryParse(text.Trim(), out int n) && n >= 0; }
		/// <summary>
		/// Requires exactly one "@" with text on both sides and no spaces, commas or semicolons;
		/// "a@b" passes without a dot, and "a@b@c" fails.
		/// </summary>
		static bool Is_Email(string text) { return Regex.IsMatch(text.Trim(), @"^[^@\s,;]+@[^@\s,;]+$"); }
		/// <summary>
		/// Labels of letters and digits with inner hyphens, at least two labels: "mail.example.com"
		/// passes, while "localhost" and "-a.com" fail.
		/// </summary>
		static bool Is_Domain(string text) { return Regex.IsMatch(text.Trim(), @"^[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?)+$"); }
		/// <summary>
		/// Empty text is a valid list; otherwise every comma-separated piece must be a domain, and
		/// Is_Domain trims each piece.
		/// </summary>
		static bool Is_Domain_List(string text) { return text.Trim() == "" || text.Split(',').All(Is_Domain); }

		/// <summary>Marks the control with the error provider; the first error's tab is brought to the front.</summary>
		void Check(Control control, bool ok, string message)
		{
			// Errors add up, so every failing control gets a marker; a second failure on the same
			// control replaces its message.
			if (ok) return;
			errorProvider1.SetError(control, message);
			// Only the first error brings its tab forward, because valid is still true at that
			// point. The loop walks up the parents to find the enclosing TabPage.
			if (valid)
			{
				for (Control c = control; c != null; c = c.Parent)
					if (c is TabPage page) tcConfig.SelectedTab = page;
			}
			valid = false;
		}

		void Check_Number(TextBox box, bool zero_allowed = true)
		{
			Check(box, Is_Number(box.Text), ValidationStrings.strMustBeNumber);
			// When the text is not a number this check passes, so only the number message is
			// shown; "0" with zero not allowed fails only here.
			Check(box, zero_allowed || !Is_Number(box.Text) || int.Parse(box.Text) != 0, ValidationStrings.strCanNotBeZero);
		}

		void Check_Email(TextBox box, bool required)
		{
			// An empty required box gets the required message; a filled box must hold an address,
			// and an empty optional one passes.
			Check(box, !required || box.Text.Trim() != "", ValidationStrings.strRequiredValue);
			Check(box, box.Text.Trim() == "" || Is_Email(box.Text), ValidationStrings.strMustBeEmail);
		}

		/// <summary>Checks every tab; true when all values can be saved.</summary>
		bool Validate_All()
		{
			// Each run starts valid and removes the markers of the previous run.
			valid = true;
			errorProvider1.Clear();
			Check_Email(tbNotifyExpire, cbNotifyExpire.Checked);
			Check_Number(tbLogfileSize, false);
			if (cbLogfileDeleteOld.Checked) Check_Number(tbLogfileAgelimit);
			// Check_Account runs only in the account dialog, so accepted domains are checked again
			// here. With several bad accounts, the marker on lbAccounts keeps the last message.
			foreach (cPOP3_IMAP_Properties account in config.POP3_IMAP_Hosts)
				Check(lbAccounts, Is_Domain_List(account.AcceptedDomains), account.Displayname + ": " + ValidationStrings.strMustBeDomainsList);
			Check(tbExchangeserver, tbExchangeserver.Text.Trim() != "", ValidationStrings.strRequiredValue);
			Check_Number(tbExchangePort, false);
			Check_Number(tbExchangeTimeout);
			Check_Number(tbRetryExchange);
			Check(tbHELO_Domain, tbHELO_Domain.Text.Trim() == "" || Is_Domain(tbHELO_Domain.Text), ValidationStrings.strMustBeDomain);
			Check_Email(tbPostmaster, true);
			Check_Email(tbNotificationSender, true);
			// The operator address is required only when its action is chosen, the same condition
			// that enables the box.
			Check_Email(tbSpamOperator, cbAntispamEnable.Checked && rbAntispamAction2.Checked);
			Check_Email(tbAntivirusOperator, cbAntivirusEnable.Checked && rbAntivirusAction2.Checked);
			Check(tbArchivefolder, !cbArchiveEnable.Checked || tbArchivefolder.Text.Trim() != "", ValidationStrings.strRequiredValue);
			Check_Number(tbMax_Threads, false);
			Check_Email(tbAlertemail, false);
			// The alert numbers are checked even when their alerts are off, because Take_Config
			// parses them in every case.
			foreach (TextBox box in new[] { tbNotifyPOP3offline, tbNotifyPOP3error, tbNotifyExchangeOffline, tbNotifyExchangeError }) Check_Number(box);
			return valid;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (!Validate_All()) return;
			// Take_Config runs only after validation has passed.
			Take_Config();
			try
			{
				client.SaveConfig(config);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The settings could not be saved: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// On failure the window stays open; config already holds the entered values, so OK
				// can be pressed again.
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void FormConfiguration_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The timer is stopped before the client goes, so no tick runs against a closing
			// connection.
			timerAVstate.Enabled = false;
			try
			{
				client?.Close();
			}
			catch (Exception)
			{
				// Close throws on a faulted channel, and Abort then releases it; with a null
				// client, Close is never called, so no exception is thrown.
				client.Abort();
			}
			client = null;
		}

		private void timerAVstate_Tick(object sender, EventArgs e)
		{
			// Nothing is asked while no connection is held.
			if (client == null) return;
			try
			{
				tbAntivirusCurrentSignatures.Text = client.get_av_version();
			}
			catch (Exception)
			{
				// A failed call empties the box, and the next tick tries again.
				tbAntivirusCurrentSignatures.Text = "";
			}
		}

		/// <summary>Switches the controls that depend on a check box or radio button.</summary>
		void Enable_Controls()
		{
			tbNotifyExpire.Enabled = cbNotifyExpire.Checked;
			// The size limit applies to the first log option, and deleting old files applies to
			// the second.
			tbLogfileSize.Enabled = rbLogfile1.Checked;
			cbLogfileDeleteOld.Enabled = rbLogfile2.Checked;
			tbLogfileAgelimit.Enabled = rbLogfile2.Checked && cbLogfileDeleteOld.Checked;
			foreach (Control c in new Control[] { groupBox3, groupBox4, groupBox5, groupBox6 }) c.Enabled = cbAntispamEnable.Checked;
			tbSpamOperator.Enabled = rbAntispamAction2.Checked;
			groupBox7.Enabled = cbAntivirusEnable.Checked;
			tbAntivirusOperator.Enabled = rbAntivirusAction2.Checked;
			foreach (Control c in new Control[] { tbArchivefolder, btnArchiveFolder, rbArchiveAllinone, rbArchiveInMonthly, rbArchiveInDaily, rbArchiveInAccounts, cbArchiveNotSpam })
				c.Enabled = cbArchiveEnable.Checked;
			tbRemoveStart.Enabled = cbRemoveStart.Checked;
			btnAdvancedDropRecipients.Enabled = cbAdvancedDropRecipients.Checked;
			btnAdvancedReplaceDomains.Enabled = cbAdvancedReplaceDomains.Checked;
		}

		/// <summary>
		/// Every dependent check box and radio button calls the same Enable_Controls, so one method
		/// holds all the enabling rules.
		/// </summary>
		private void cbNotifyExpire_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void rbLogfile1_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void rbLogfile2_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void cbLogfileDeleteOld_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void cbAntispamEnable_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void rbAntispamAction1_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void rbAntispamAction2_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void cbAntivirusEnable_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void rbAntivirusAction1_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void rbAntivirusAction2_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void rbAntivirusAction3_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void cbArchiveEnable_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void cbRemoveStart_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void cbAdvancedDropRecipients_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
		private void cbAdvancedReplaceDomains_CheckedChanged(object sender, EventArgs e) { Enable_Controls(); }
	}
}

namespace POPconAdmin.POPconServiceReference
{
	public partial class cPOP3_IMAP_Properties
	{
		public override string ToString()
		{
			// Sets the text of each account row, for example "Office (IMAP, enabled)".
			return Displayname + " (" + (IMAP_not_POP ? "IMAP" : "POP3") + ", " + (Is_enabled ? "enabled" : "disabled") + ")";
		}
	}

	public partial class cDisRule
	{
		public override string ToString()
		{
			// An unnamed rule is shown as "?" so that its row is not blank.
			return string.IsNullOrEmpty(Name) ? "?" : Name;
		}
	}
}
