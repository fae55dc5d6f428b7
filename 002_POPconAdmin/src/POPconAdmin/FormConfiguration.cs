/*
 * Builds the controls of the POPconAdmin configuration dialog, along with a tab control, its tab
 * pages and several shared helper components. After constructing the objects, it suspends layout
 * on each container and on the form. It then configures the controls one at a time: localized
 * properties load from the form's resources, and each control is registered with a shared help
 * provider, error provider and tooltip. Some controls are wired to Click or CheckedChanged
 * handlers in the class. Setup then continues through four further initialization calls, made in a
 * fixed order while layout is still suspended.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using Microsoft.Win32;

namespace POPconAdmin
{
	public partial class FormConfiguration : System.Windows.Forms.Form
	{
        /// <summary>
        /// Runs in a fixed sequence: construct, suspend layout, configure each control from
        /// resources, then call InitializeComponentPart2 through InitializeComponentPart5. Every
        /// control configured in this method is constructed in the opening block, so the
        /// per-control sections can refer to one another in any order. For example, tabPageArchive
        /// adds cbArchiveNotSpam to its Controls before cbArchiveNotSpam's own section runs.
        /// </summary>
        private void InitializeComponent ()
        {
			// The container collects components that must be disposed with the form. The error
			// provider, tooltip and timer below are constructed with it and so join it. Controls
			// are disposed through their parent's Controls collection instead.
			this.components = new System.ComponentModel.Container();
			// Bound to FormConfiguration, so lookups read this form's resources for the current UI
			// culture and fall back to neutral resources when a localized entry is absent. Every
			// ApplyResources, GetString and GetObject call below goes through this one instance,
			// keyed by control name plus property, such as "btnOK.ToolTip".
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConfiguration));
			// Constructed without the components container, so unlike the error provider, tooltip
			// and timer it is not disposed through that container.
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			// Constructing a control does not give it a parent, size, text or position. It shows
			// only after it is added to some Controls collection and its properties are loaded
			// from resources.
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.label13 = new System.Windows.Forms.Label();
			this.tbNotifyExpire = new System.Windows.Forms.TextBox();
			this.cbNotifyExpire = new System.Windows.Forms.CheckBox();
			this.btnEnterlicense = new System.Windows.Forms.Button();
			this.lblBesideLicensestateLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label23 = new System.Windows.Forms.Label();
			this.label26 = new System.Windows.Forms.Label();
			this.label27 = new System.Windows.Forms.Label();
			this.label30 = new System.Windows.Forms.Label();
			this.lblLicensestate = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.tbMax_Threads = new System.Windows.Forms.TextBox();
			this.label22 = new System.Windows.Forms.Label();
			this.tabPageArchive = new System.Windows.Forms.TabPage();
			this.cbArchiveNotSpam = new System.Windows.Forms.CheckBox();
			this.btnArchiveFolder = new System.Windows.Forms.Button();
			this.tbArchivefolder = new System.Windows.Forms.TextBox();
			this.label29 = new System.Windows.Forms.Label();
			this.rbArchiveInAccounts = new System.Windows.Forms.RadioButton();
			this.rbArchiveInMonthly = new System.Windows.Forms.RadioButton();
			this.rbArchiveInDaily = new System.Windows.Forms.RadioButton();
			this.label28 = new System.Windows.Forms.Label();
			this.rbArchiveAllinone = new System.Windows.Forms.RadioButton();
			this.cbArchiveEnable = new System.Windows.Forms.CheckBox();
			this.tabPageRules = new System.Windows.Forms.TabPage();
			this.btnRulesDown = new System.Windows.Forms.Button();
			this.btnRulesUp = new System.Windows.Forms.Button();
			this.btnRulesRemove = new System.Windows.Forms.Button();
			this.btnRulesEdit = new System.Windows.Forms.Button();
			this.btnRulesAdd = new System.Windows.Forms.Button();
			this.lbRules = new System.Windows.Forms.ListBox();
			this.tabPageAntivirus = new System.Windows.Forms.TabPage();
			this.groupBox8 = new System.Windows.Forms.GroupBox();
			this.tbAntivirusCurrentSignatures = new System.Windows.Forms.TextBox();
			this.btnAntivirusOrder = new System.Windows.Forms.Button();
			this.tbAntivirusSubscriptionEnddate = new System.Windows.Forms.TextBox();
			this.label25 = new System.Windows.Forms.Label();
			this.label24 = new System.Windows.Forms.Label();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.rbAntivirusAction3 = new System.Windows.Forms.RadioButton();
			this.tbAntivirusOperator = new System.Windows.Forms.TextBox();
			this.rbAntivirusAction2 = new System.Windows.Forms.RadioButton();
			this.rbAntivirusAction1 = new System.Windows.Forms.RadioButton();
			this.cbAntivirusEnable = new System.Windows.Forms.CheckBox();
			this.tabPageAntispam = new System.Windows.Forms.TabPage();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.tbSpamOperator = new System.Windows.Forms.TextBox();
			this.rbAntispamAction2 = new System.Windows.Forms.RadioButton();
			this.rbAntispamAction1 = new System.Windows.Forms.RadioButton();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.btnBlacklistMailtext = new System.Windows.Forms.Button();
			this.lblBlacklistMailtext = new System.Windows.Forms.Label();
			this.btnBlacklistHeader = new System.Windows.Forms.Button();
			this.lblBlacklistHeader = new System.Windows.Forms.Label();
			this.btnBlacklistAttachement = new System.Windows.Forms.Button();
			this.lblBlacklistAttachement = new System.Windows.Forms.Label();
			this.btnBlacklistSubject = new System.Windows.Forms.Button();
			this.lblBlacklistSubject = new System.Windows.Forms.Label();
			this.btnBlacklistRecipient = new System.Windows.Forms.Button();
			this.lblBlacklistRecipient = new System.Windows.Forms.Label();
			this.btnBlacklistSender = new System.Windows.Forms.Button();
			this.lblBlacklistSender = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.btnWhitelistMailtext = new System.Windows.Forms.Button();
			this.lblWhitelistMailtext = new System.Windows.Forms.Label();
			this.btnWhitelistHeader = new System.Windows.Forms.Button();
			this.lblWhitelistHeader = new System.Windows.Forms.Label();
			this.btnWhitelistAttachement = new System.Windows.Forms.Button();
			this.lblWhitelistAttachement = new System.Windows.Forms.Label();
			this.btnWhitelistSubject = new System.Windows.Forms.Button();
			this.lblWhitelistSubject = new System.Windows.Forms.Label();
			this.btnWhitelistRecipient = new System.Windows.Forms.Button();
			this.lblWhitelistRecipient = new System.Windows.Forms.Label();
			this.btnWhitelistSender = new System.Windows.Forms.Button();
			this.lblWhitelistSender = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.btnAntispamBlacklistEdit = new System.Windows.Forms.Button();
			this.btnAntispamBlacklistRemove = new System.Windows.Forms.Button();
			this.btnAntispamBlacklistAdd = new System.Windows.Forms.Button();
			this.lbAntispamBlacklists = new System.Windows.Forms.ListBox();
			this.cbAntispamEnable = new System.Windows.Forms.CheckBox();
			this.tabPageExchange = new System.Windows.Forms.TabPage();
			this.cbUseCertificate = new System.Windows.Forms.CheckBox();
			this.label38 = new System.Windows.Forms.Label();
			this.tbNotificationSender = new System.Windows.Forms.TextBox();
			this.cbNotifyPostmasterBadmail = new System.Windows.Forms.CheckBox();
			this.label37 = new System.Windows.Forms.Label();
			this.tbHELO_Domain = new System.Windows.Forms.TextBox();
			this.label36 = new System.Windows.Forms.Label();
			this.cbAllowStartTLS = new System.Windows.Forms.CheckBox();
			this.label10 = new System.Windows.Forms.Label();
			this.tbRetryExchange = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.tbExchangeIP = new System.Windows.Forms.TextBox();
			this.label35 = new System.Windows.Forms.Label();
			this.btnTestExchange = new System.Windows.Forms.Button();
			this.cbNotifyPostmasterUnknown = new System.Windows.Forms.CheckBox();
			this.cbNotifyPostmasterSpam = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.tbExchangeTimeout = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.tbExchangePort = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.tbExchangeserver = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.tbPostmaster = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tabPageAccounts = new System.Windows.Forms.TabPage();
			this.btnSchedule = new System.Windows.Forms.Button();
			this.btnEnableDisable = new System.Windows.Forms.Button();
			this.btnDownloadNow = new System.Windows.Forms.Button();
			this.btnShowMessages = new System.Windows.Forms.Button();
			this.btnCopyAccount = new System.Windows.Forms.Button();
			this.btnRemoveAccount = new System.Windows.Forms.Button();
			this.btnEditAccount = new System.Windows.Forms.Button();
			this.btnAddAccount = new System.Windows.Forms.Button();
			this.lbAccounts = new System.Windows.Forms.ListBox();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label34 = new System.Windows.Forms.Label();
			this.tbLogfileAgelimit = new System.Windows.Forms.TextBox();
			this.cbLogfileDeleteOld = new System.Windows.Forms.CheckBox();
			this.rbLogfile2 = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.tbLogfileSize = new System.Windows.Forms.TextBox();
			this.rbLogfile1 = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tcConfig = new System.Windows.Forms.TabControl();
			this.tabPageAdvanced = new System.Windows.Forms.TabPage();
			this.label12 = new System.Windows.Forms.Label();
			// cbIPinternal and cbIPexternal are ComboBox instances, while most other cb-prefixed
			// fields are CheckBox. Code must check the declared type rather than the prefix before
			// reading Checked or SelectedItem.
			this.cbIPinternal = new System.Windows.Forms.ComboBox();
			this.label33 = new System.Windows.Forms.Label();
			this.cbIPexternal = new System.Windows.Forms.ComboBox();
			this.label32 = new System.Windows.Forms.Label();
			this.btnAdvancedReplaceDomains = new System.Windows.Forms.Button();
			this.cbAdvancedReplaceDomains = new System.Windows.Forms.CheckBox();
			this.btnAdvancedDropRecipients = new System.Windows.Forms.Button();
			this.cbAdvancedDropRecipients = new System.Windows.Forms.CheckBox();
			this.label31 = new System.Windows.Forms.Label();
			// Unlike the other lb-prefixed lists, this is a CheckedListBox, so each item also
			// carries a checked state. That state is read through CheckedItems or GetItemChecked
			// rather than the selection.
			this.lbEmailheaders = new System.Windows.Forms.CheckedListBox();
			this.tbRemoveStart = new System.Windows.Forms.TextBox();
			this.cbRemoveStart = new System.Windows.Forms.CheckBox();
			this.cbRemoveSensitivity = new System.Windows.Forms.CheckBox();
			this.cbRemoveReadReceiptRequests = new System.Windows.Forms.CheckBox();
			this.cbEnableEventlog = new System.Windows.Forms.CheckBox();
			this.tabAlerts = new System.Windows.Forms.TabPage();
			this.groupBox12 = new System.Windows.Forms.GroupBox();
			this.cbNotifyOtherPostmaster = new System.Windows.Forms.CheckBox();
			this.cbNotifyOffline = new System.Windows.Forms.CheckBox();
			this.groupBox11 = new System.Windows.Forms.GroupBox();
			this.cbNotifyExchangeOffline = new System.Windows.Forms.CheckBox();
			this.tbNotifyExchangeOffline = new System.Windows.Forms.TextBox();
			this.label20 = new System.Windows.Forms.Label();
			this.cbNotifyExchangeError = new System.Windows.Forms.CheckBox();
			this.tbNotifyExchangeError = new System.Windows.Forms.TextBox();
			this.label21 = new System.Windows.Forms.Label();
			this.groupBox10 = new System.Windows.Forms.GroupBox();
			this.cbNotifyPOP3offline = new System.Windows.Forms.CheckBox();
			this.tbNotifyPOP3offline = new System.Windows.Forms.TextBox();
			this.label18 = new System.Windows.Forms.Label();
			this.cbNotifyPOP3error = new System.Windows.Forms.CheckBox();
			this.tbNotifyPOP3error = new System.Windows.Forms.TextBox();
			this.label19 = new System.Windows.Forms.Label();
			this.btnTestAlert = new System.Windows.Forms.Button();
			this.tbAlertemail = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			// Registered in components so it is disposed with the form. It implements
			// ISupportInitialize, and the BeginInit call below opens its initialization phase.
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			// One tooltip instance serves every control. Each control's text is registered on it
			// by SetToolTip, and an empty text shows nothing for that control.
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			// A Windows Forms Timer starts disabled, so it raises Tick only after Enabled is set
			// or Start is called. It raises Tick on the UI thread, so a handler may touch controls
			// directly.
			this.timerAVstate = new System.Windows.Forms.Timer(this.components);
			// Layout is suspended on each container before its children are added or resized, so
			// the many Controls.Add and ApplyResources calls don't each trigger a layout pass.
			// Each suspension lasts until a matching ResumeLayout on the same control. Every
			// suspended field must already be constructed above, or this call throws
			// NullReferenceException.
			this.tabPageArchive.SuspendLayout();
			this.tabPageRules.SuspendLayout();
			this.tabPageAntivirus.SuspendLayout();
			// Group boxes are suspended too: each is a container with its own layout, and
			// suspending a parent does not suspend layout inside its child containers.
			this.groupBox8.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.tabPageAntispam.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.tabPageExchange.SuspendLayout();
			this.tabPageAccounts.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			// Suspension applies per control, so the tab control is suspended in addition to, not
			// instead of, its pages.
			this.tcConfig.SuspendLayout();
			this.tabPageAdvanced.SuspendLayout();
			this.tabAlerts.SuspendLayout();
			this.groupBox12.SuspendLayout();
			this.groupBox11.SuspendLayout();
			this.groupBox10.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			// The form is suspended last, so changes to the form's own properties wait for its
			// ResumeLayout as well.
			this.SuspendLayout();
			//
			// helpProvider1
			//
			resources.ApplyResources(this.helpProvider1, "helpProvider1");
			//
			// btnHelp
			//
			resources.ApplyResources(this.btnHelp, "btnHelp");
			// The error text is read per control from resources. ErrorProvider shows its icon
			// beside a control only while that control's error text is non-empty.
			this.errorProvider1.SetError(this.btnHelp, resources.GetString("btnHelp.Error"));
			// HelpKeyword, HelpNavigator, HelpString and ShowHelp together decide what pressing F1
			// on this control does. The keyword and navigator apply when the provider has a help
			// file, and the help string is shown as a popup when it does not.
			this.helpProvider1.SetHelpKeyword(this.btnHelp, resources.GetString("btnHelp.HelpKeyword"));
			// GetObject returns null for a missing key, and casting null to an enum, int or bool
			// throws NullReferenceException. Every key used with these casts must therefore exist
			// in the resources, or the form's construction fails at the first missing one.
			this.helpProvider1.SetHelpNavigator(this.btnHelp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnHelp.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnHelp, resources.GetString("btnHelp.HelpString"));
			// Alignment chooses the side of the control where the error icon sits, and the padding
			// read next is the pixel gap between the control's edge and the icon.
			this.errorProvider1.SetIconAlignment(this.btnHelp, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnHelp.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnHelp, ((int)(resources.GetObject("btnHelp.IconPadding"))));
			// ApplyResources matched entries by the string passed to it, not by Name, so setting
			// Name afterwards does not change which resources loaded. Name is what lookups such as
			// Controls.Find match against.
			this.btnHelp.Name = "btnHelp";
			// While ShowHelp is false, the provider ignores F1 for this control, whatever keyword,
			// navigator or string has been set.
			this.helpProvider1.SetShowHelp(this.btnHelp, ((bool)(resources.GetObject("btnHelp.ShowHelp"))));
			// SetToolTip binds this text to the control on the shared tooltip, replacing any
			// earlier text for the same control.
			this.toolTip1.SetToolTip(this.btnHelp, resources.GetString("btnHelp.ToolTip"));
			// Lets the button paint its background with the current visual style; an explicit
			// BackColor would take precedence over it.
			this.btnHelp.UseVisualStyleBackColor = true;
			//
			// btnCancel
			//
			resources.ApplyResources(this.btnCancel, "btnCancel");
			// With DialogResult.Cancel, clicking this button on a form shown with ShowDialog
			// closes the dialog and returns Cancel without any Click handler. btnOK gets no
			// DialogResult here, so whether the dialog closes on OK, and with what result, is
			// decided in btnOK_Click.
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.errorProvider1.SetError(this.btnCancel, resources.GetString("btnCancel.Error"));
			this.helpProvider1.SetHelpKeyword(this.btnCancel, resources.GetString("btnCancel.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnCancel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnCancel.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnCancel, resources.GetString("btnCancel.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnCancel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnCancel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnCancel, ((int)(resources.GetObject("btnCancel.IconPadding"))));
			this.btnCancel.Name = "btnCancel";
			this.helpProvider1.SetShowHelp(this.btnCancel, ((bool)(resources.GetObject("btnCancel.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnCancel, resources.GetString("btnCancel.ToolTip"));
			this.btnCancel.UseVisualStyleBackColor = true;
			//
			// btnOK
			//
			resources.ApplyResources(this.btnOK, "btnOK");
			this.errorProvider1.SetError(this.btnOK, resources.GetString("btnOK.Error"));
			this.helpProvider1.SetHelpKeyword(this.btnOK, resources.GetString("btnOK.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnOK, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnOK.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnOK, resources.GetString("btnOK.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnOK, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnOK.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnOK, ((int)(resources.GetObject("btnOK.IconPadding"))));
			this.btnOK.Name = "btnOK";
			this.helpProvider1.SetShowHelp(this.btnOK, ((bool)(resources.GetObject("btnOK.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnOK, resources.GetString("btnOK.ToolTip"));
			this.btnOK.UseVisualStyleBackColor = true;
			// btnOK_Click runs on every click of OK. Since the button carries no DialogResult from
			// this code, only the handler can close the dialog on that path.
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			//
			// label13
			//
			resources.ApplyResources(this.label13, "label13");
			this.errorProvider1.SetError(this.label13, resources.GetString("label13.Error"));
			this.helpProvider1.SetHelpKeyword(this.label13, resources.GetString("label13.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label13, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label13.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label13, resources.GetString("label13.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label13, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label13.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label13, ((int)(resources.GetObject("label13.IconPadding"))));
			this.label13.Name = "label13";
			this.helpProvider1.SetShowHelp(this.label13, ((bool)(resources.GetObject("label13.ShowHelp"))));
			// Labels receive only help, error and tooltip registrations; their text, size and
			// position come entirely from the ApplyResources call at the top of their section.
			this.toolTip1.SetToolTip(this.label13, resources.GetString("label13.ToolTip"));
			//
			// tbNotifyExpire
			//
			resources.ApplyResources(this.tbNotifyExpire, "tbNotifyExpire");
			this.errorProvider1.SetError(this.tbNotifyExpire, resources.GetString("tbNotifyExpire.Error"));
			this.helpProvider1.SetHelpKeyword(this.tbNotifyExpire, resources.GetString("tbNotifyExpire.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.tbNotifyExpire, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("tbNotifyExpire.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.tbNotifyExpire, resources.GetString("tbNotifyExpire.HelpString"));
			this.errorProvider1.SetIconAlignment(this.tbNotifyExpire, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tbNotifyExpire.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.tbNotifyExpire, ((int)(resources.GetObject("tbNotifyExpire.IconPadding"))));
			this.tbNotifyExpire.Name = "tbNotifyExpire";
			this.helpProvider1.SetShowHelp(this.tbNotifyExpire, ((bool)(resources.GetObject("tbNotifyExpire.ShowHelp"))));
			this.toolTip1.SetToolTip(this.tbNotifyExpire, resources.GetString("tbNotifyExpire.ToolTip"));
			//
			// cbNotifyExpire
			//
			resources.ApplyResources(this.cbNotifyExpire, "cbNotifyExpire");
			this.errorProvider1.SetError(this.cbNotifyExpire, resources.GetString("cbNotifyExpire.Error"));
			this.helpProvider1.SetHelpKeyword(this.cbNotifyExpire, resources.GetString("cbNotifyExpire.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.cbNotifyExpire, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("cbNotifyExpire.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.cbNotifyExpire, resources.GetString("cbNotifyExpire.HelpString"));
			this.errorProvider1.SetIconAlignment(this.cbNotifyExpire, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cbNotifyExpire.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.cbNotifyExpire, ((int)(resources.GetObject("cbNotifyExpire.IconPadding"))));
			this.cbNotifyExpire.Name = "cbNotifyExpire";
			this.helpProvider1.SetShowHelp(this.cbNotifyExpire, ((bool)(resources.GetObject("cbNotifyExpire.ShowHelp"))));
			this.toolTip1.SetToolTip(this.cbNotifyExpire, resources.GetString("cbNotifyExpire.ToolTip"));
			this.cbNotifyExpire.UseVisualStyleBackColor = true;
			// CheckedChanged fires on user clicks and also whenever code assigns a different
			// Checked value. Setting this box from code after construction therefore also runs
			// cbNotifyExpire_CheckedChanged.
			this.cbNotifyExpire.CheckedChanged += new System.EventHandler(this.cbNotifyExpire_CheckedChanged);
			//
			// btnEnterlicense
			//
			resources.ApplyResources(this.btnEnterlicense, "btnEnterlicense");
			this.errorProvider1.SetError(this.btnEnterlicense, resources.GetString("btnEnterlicense.Error"));
			this.helpProvider1.SetHelpKeyword(this.btnEnterlicense, resources.GetString("btnEnterlicense.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnEnterlicense, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnEnterlicense.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnEnterlicense, resources.GetString("btnEnterlicense.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnEnterlicense, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnEnterlicense.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnEnterlicense, ((int)(resources.GetObject("btnEnterlicense.IconPadding"))));
			this.btnEnterlicense.Name = "btnEnterlicense";
			this.helpProvider1.SetShowHelp(this.btnEnterlicense, ((bool)(resources.GetObject("btnEnterlicense.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnEnterlicense, resources.GetString("btnEnterlicense.ToolTip"));
			this.btnEnterlicense.UseVisualStyleBackColor = true;
			// btnEnterlicense_Click runs on each click. The button has no DialogResult, so the
			// configuration dialog stays open unless that handler closes it.
			this.btnEnterlicense.Click += new System.EventHandler(this.btnEnterlicense_Click);
			//
			// lblBesideLicensestateLabel
			//
			resources.ApplyResources(this.lblBesideLicensestateLabel, "lblBesideLicensestateLabel");
			this.errorProvider1.SetError(this.lblBesideLicensestateLabel, resources.GetString("lblBesideLicensestateLabel.Error"));
			this.helpProvider1.SetHelpKeyword(this.lblBesideLicensestateLabel, resources.GetString("lblBesideLicensestateLabel.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.lblBesideLicensestateLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("lblBesideLicensestateLabel.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.lblBesideLicensestateLabel, resources.GetString("lblBesideLicensestateLabel.HelpString"));
			this.errorProvider1.SetIconAlignment(this.lblBesideLicensestateLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblBesideLicensestateLabel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.lblBesideLicensestateLabel, ((int)(resources.GetObject("lblBesideLicensestateLabel.IconPadding"))));
			this.lblBesideLicensestateLabel.Name = "lblBesideLicensestateLabel";
			this.helpProvider1.SetShowHelp(this.lblBesideLicensestateLabel, ((bool)(resources.GetObject("lblBesideLicensestateLabel.ShowHelp"))));
			this.toolTip1.SetToolTip(this.lblBesideLicensestateLabel, resources.GetString("lblBesideLicensestateLabel.ToolTip"));
			//
			// label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.errorProvider1.SetError(this.label1, resources.GetString("label1.Error"));
			this.helpProvider1.SetHelpKeyword(this.label1, resources.GetString("label1.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label1.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label1, resources.GetString("label1.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
			this.label1.Name = "label1";
			this.helpProvider1.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			//
			// label8
			//
			resources.ApplyResources(this.label8, "label8");
			this.errorProvider1.SetError(this.label8, resources.GetString("label8.Error"));
			this.helpProvider1.SetHelpKeyword(this.label8, resources.GetString("label8.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label8, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label8.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label8, resources.GetString("label8.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label8, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label8.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label8, ((int)(resources.GetObject("label8.IconPadding"))));
			this.label8.Name = "label8";
			this.helpProvider1.SetShowHelp(this.label8, ((bool)(resources.GetObject("label8.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label8, resources.GetString("label8.ToolTip"));
			//
			// label9
			//
			resources.ApplyResources(this.label9, "label9");
			this.errorProvider1.SetError(this.label9, resources.GetString("label9.Error"));
			this.helpProvider1.SetHelpKeyword(this.label9, resources.GetString("label9.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label9, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label9.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label9, resources.GetString("label9.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label9, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label9.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label9, ((int)(resources.GetObject("label9.IconPadding"))));
			this.label9.Name = "label9";
			this.helpProvider1.SetShowHelp(this.label9, ((bool)(resources.GetObject("label9.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
			//
			// label23
			//
			resources.ApplyResources(this.label23, "label23");
			this.errorProvider1.SetError(this.label23, resources.GetString("label23.Error"));
			this.helpProvider1.SetHelpKeyword(this.label23, resources.GetString("label23.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label23, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label23.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label23, resources.GetString("label23.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label23, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label23.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label23, ((int)(resources.GetObject("label23.IconPadding"))));
			this.label23.Name = "label23";
			this.helpProvider1.SetShowHelp(this.label23, ((bool)(resources.GetObject("label23.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label23, resources.GetString("label23.ToolTip"));
			//
			// label26
			//
			resources.ApplyResources(this.label26, "label26");
			this.errorProvider1.SetError(this.label26, resources.GetString("label26.Error"));
			this.helpProvider1.SetHelpKeyword(this.label26, resources.GetString("label26.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label26, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label26.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label26, resources.GetString("label26.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label26, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label26.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label26, ((int)(resources.GetObject("label26.IconPadding"))));
			this.label26.Name = "label26";
			this.helpProvider1.SetShowHelp(this.label26, ((bool)(resources.GetObject("label26.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label26, resources.GetString("label26.ToolTip"));
			//
			// label27
			//
			resources.ApplyResources(this.label27, "label27");
			this.errorProvider1.SetError(this.label27, resources.GetString("label27.Error"));
			this.helpProvider1.SetHelpKeyword(this.label27, resources.GetString("label27.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label27, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label27.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label27, resources.GetString("label27.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label27, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label27.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label27, ((int)(resources.GetObject("label27.IconPadding"))));
			this.label27.Name = "label27";
			this.helpProvider1.SetShowHelp(this.label27, ((bool)(resources.GetObject("label27.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label27, resources.GetString("label27.ToolTip"));
			//
			// label30
			//
			resources.ApplyResources(this.label30, "label30");
			this.errorProvider1.SetError(this.label30, resources.GetString("label30.Error"));
			this.helpProvider1.SetHelpKeyword(this.label30, resources.GetString("label30.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label30, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label30.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label30, resources.GetString("label30.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label30, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label30.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label30, ((int)(resources.GetObject("label30.IconPadding"))));
			this.label30.Name = "label30";
			this.helpProvider1.SetShowHelp(this.label30, ((bool)(resources.GetObject("label30.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label30, resources.GetString("label30.ToolTip"));
			//
			// lblLicensestate
			//
			resources.ApplyResources(this.lblLicensestate, "lblLicensestate");
			this.errorProvider1.SetError(this.lblLicensestate, resources.GetString("lblLicensestate.Error"));
			this.helpProvider1.SetHelpKeyword(this.lblLicensestate, resources.GetString("lblLicensestate.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.lblLicensestate, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("lblLicensestate.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.lblLicensestate, resources.GetString("lblLicensestate.HelpString"));
			this.errorProvider1.SetIconAlignment(this.lblLicensestate, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblLicensestate.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.lblLicensestate, ((int)(resources.GetObject("lblLicensestate.IconPadding"))));
			this.lblLicensestate.Name = "lblLicensestate";
			this.helpProvider1.SetShowHelp(this.lblLicensestate, ((bool)(resources.GetObject("lblLicensestate.ShowHelp"))));
			this.toolTip1.SetToolTip(this.lblLicensestate, resources.GetString("lblLicensestate.ToolTip"));
			//
			// label14
			//
			resources.ApplyResources(this.label14, "label14");
			this.errorProvider1.SetError(this.label14, resources.GetString("label14.Error"));
			this.helpProvider1.SetHelpKeyword(this.label14, resources.GetString("label14.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label14, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label14.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label14, resources.GetString("label14.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label14, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label14.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label14, ((int)(resources.GetObject("label14.IconPadding"))));
			this.label14.Name = "label14";
			this.helpProvider1.SetShowHelp(this.label14, ((bool)(resources.GetObject("label14.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label14, resources.GetString("label14.ToolTip"));
			// label14 is the only label in this method given a Click handler, so clicking its area
			// runs label14_Click.
			this.label14.Click += new System.EventHandler(this.label14_Click);
			//
			// tbMax_Threads
			//
			resources.ApplyResources(this.tbMax_Threads, "tbMax_Threads");
			this.errorProvider1.SetError(this.tbMax_Threads, resources.GetString("tbMax_Threads.Error"));
			this.helpProvider1.SetHelpKeyword(this.tbMax_Threads, resources.GetString("tbMax_Threads.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.tbMax_Threads, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("tbMax_Threads.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.tbMax_Threads, resources.GetString("tbMax_Threads.HelpString"));
			this.errorProvider1.SetIconAlignment(this.tbMax_Threads, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tbMax_Threads.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.tbMax_Threads, ((int)(resources.GetObject("tbMax_Threads.IconPadding"))));
			this.tbMax_Threads.Name = "tbMax_Threads";
			this.helpProvider1.SetShowHelp(this.tbMax_Threads, ((bool)(resources.GetObject("tbMax_Threads.ShowHelp"))));
			// A plain TextBox, and nothing in this setup limits its input to digits, so its text
			// may be empty or non-numeric whenever it is read.
			this.toolTip1.SetToolTip(this.tbMax_Threads, resources.GetString("tbMax_Threads.ToolTip"));
			//
			// label22
			//
			resources.ApplyResources(this.label22, "label22");
			this.errorProvider1.SetError(this.label22, resources.GetString("label22.Error"));
			this.helpProvider1.SetHelpKeyword(this.label22, resources.GetString("label22.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label22, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label22.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label22, resources.GetString("label22.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label22, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label22.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label22, ((int)(resources.GetObject("label22.IconPadding"))));
			this.label22.Name = "label22";
			this.helpProvider1.SetShowHelp(this.label22, ((bool)(resources.GetObject("label22.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label22, resources.GetString("label22.ToolTip"));
			//
			// tabPageArchive
			//
			resources.ApplyResources(this.tabPageArchive, "tabPageArchive");
			// Children are appended to the page in this order. The first added sits at the front
			// of the z-order, which matters only where controls overlap.
			this.tabPageArchive.Controls.Add(this.cbArchiveNotSpam);
			this.tabPageArchive.Controls.Add(this.btnArchiveFolder);
			this.tabPageArchive.Controls.Add(this.tbArchivefolder);
			this.tabPageArchive.Controls.Add(this.label29);
			this.tabPageArchive.Controls.Add(this.rbArchiveInAccounts);
			this.tabPageArchive.Controls.Add(this.rbArchiveInMonthly);
			this.tabPageArchive.Controls.Add(this.rbArchiveInDaily);
			this.tabPageArchive.Controls.Add(this.label28);
			this.tabPageArchive.Controls.Add(this.rbArchiveAllinone);
			this.tabPageArchive.Controls.Add(this.cbArchiveEnable);
			// label27 is constructed in the opening block but placed here on the archive page. A
			// control has a single parent, so adding it to another container would move it off
			// this page.
			this.tabPageArchive.Controls.Add(this.label27);
			// Tab pages get help and tooltip registrations but, unlike the individual controls, no
			// error-provider entries.
			this.helpProvider1.SetHelpKeyword(this.tabPageArchive, resources.GetString("tabPageArchive.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.tabPageArchive, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("tabPageArchive.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.tabPageArchive, resources.GetString("tabPageArchive.HelpString"));
			this.tabPageArchive.Name = "tabPageArchive";
			this.helpProvider1.SetShowHelp(this.tabPageArchive, ((bool)(resources.GetObject("tabPageArchive.ShowHelp"))));
			this.toolTip1.SetToolTip(this.tabPageArchive, resources.GetString("tabPageArchive.ToolTip"));
			// With visual styles on, the page paints the themed tab background instead of a flat
			// BackColor.
			this.tabPageArchive.UseVisualStyleBackColor = true;
			//
			// cbArchiveNotSpam
			//
			resources.ApplyResources(this.cbArchiveNotSpam, "cbArchiveNotSpam");
			this.errorProvider1.SetError(this.cbArchiveNotSpam, resources.GetString("cbArchiveNotSpam.Error"));
			this.helpProvider1.SetHelpKeyword(this.cbArchiveNotSpam, resources.GetString("cbArchiveNotSpam.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.cbArchiveNotSpam, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("cbArchiveNotSpam.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.cbArchiveNotSpam, resources.GetString("cbArchiveNotSpam.HelpString"));
			this.errorProvider1.SetIconAlignment(this.cbArchiveNotSpam, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cbArchiveNotSpam.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.cbArchiveNotSpam, ((int)(resources.GetObject("cbArchiveNotSpam.IconPadding"))));
			this.cbArchiveNotSpam.Name = "cbArchiveNotSpam";
			this.helpProvider1.SetShowHelp(this.cbArchiveNotSpam, ((bool)(resources.GetObject("cbArchiveNotSpam.ShowHelp"))));
			this.toolTip1.SetToolTip(this.cbArchiveNotSpam, resources.GetString("cbArchiveNotSpam.ToolTip"));
			this.cbArchiveNotSpam.UseVisualStyleBackColor = true;
			//
			// btnArchiveFolder
			//
			resources.ApplyResources(this.btnArchiveFolder, "btnArchiveFolder");
			this.errorProvider1.SetError(this.btnArchiveFolder, resources.GetString("btnArchiveFolder.Error"));
			// Set after ApplyResources, so it overrides any ForeColor in the resources and stays
			// the same for every culture.
			this.btnArchiveFolder.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.helpProvider1.SetHelpKeyword(this.btnArchiveFolder, resources.GetString("btnArchiveFolder.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnArchiveFolder, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnArchiveFolder.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnArchiveFolder, resources.GetString("btnArchiveFolder.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnArchiveFolder, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnArchiveFolder.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnArchiveFolder, ((int)(resources.GetObject("btnArchiveFolder.IconPadding"))));
			this.btnArchiveFolder.Name = "btnArchiveFolder";
			this.helpProvider1.SetShowHelp(this.btnArchiveFolder, ((bool)(resources.GetObject("btnArchiveFolder.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnArchiveFolder, resources.GetString("btnArchiveFolder.ToolTip"));
			this.btnArchiveFolder.UseVisualStyleBackColor = true;
			this.btnArchiveFolder.Click += new System.EventHandler(this.btnArchiveFolder_Click);
			//
			// tbArchivefolder
			//
			resources.ApplyResources(this.tbArchivefolder, "tbArchivefolder");
			this.errorProvider1.SetError(this.tbArchivefolder, resources.GetString("tbArchivefolder.Error"));
			this.helpProvider1.SetHelpKeyword(this.tbArchivefolder, resources.GetString("tbArchivefolder.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.tbArchivefolder, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("tbArchivefolder.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.tbArchivefolder, resources.GetString("tbArchivefolder.HelpString"));
			this.errorProvider1.SetIconAlignment(this.tbArchivefolder, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tbArchivefolder.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.tbArchivefolder, ((int)(resources.GetObject("tbArchivefolder.IconPadding"))));
			this.tbArchivefolder.Name = "tbArchivefolder";
			// ReadOnly blocks typing and pasting but still allows selecting and copying, so the
			// path text can only change when code assigns it.
			this.tbArchivefolder.ReadOnly = true;
			this.helpProvider1.SetShowHelp(this.tbArchivefolder, ((bool)(resources.GetObject("tbArchivefolder.ShowHelp"))));
			this.toolTip1.SetToolTip(this.tbArchivefolder, resources.GetString("tbArchivefolder.ToolTip"));
			//
			// label29
			//
			resources.ApplyResources(this.label29, "label29");
			this.errorProvider1.SetError(this.label29, resources.GetString("label29.Error"));
			this.helpProvider1.SetHelpKeyword(this.label29, resources.GetString("label29.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label29, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label29.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label29, resources.GetString("label29.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label29, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label29.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label29, ((int)(resources.GetObject("label29.IconPadding"))));
			this.label29.Name = "label29";
			this.helpProvider1.SetShowHelp(this.label29, ((bool)(resources.GetObject("label29.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label29, resources.GetString("label29.ToolTip"));
			//
			// rbArchiveInAccounts
			//
			resources.ApplyResources(this.rbArchiveInAccounts, "rbArchiveInAccounts");
			this.errorProvider1.SetError(this.rbArchiveInAccounts, resources.GetString("rbArchiveInAccounts.Error"));
			this.helpProvider1.SetHelpKeyword(this.rbArchiveInAccounts, resources.GetString("rbArchiveInAccounts.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.rbArchiveInAccounts, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("rbArchiveInAccounts.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.rbArchiveInAccounts, resources.GetString("rbArchiveInAccounts.HelpString"));
			this.errorProvider1.SetIconAlignment(this.rbArchiveInAccounts, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("rbArchiveInAccounts.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.rbArchiveInAccounts, ((int)(resources.GetObject("rbArchiveInAccounts.IconPadding"))));
			this.rbArchiveInAccounts.Name = "rbArchiveInAccounts";
			this.helpProvider1.SetShowHelp(this.rbArchiveInAccounts, ((bool)(resources.GetObject("rbArchiveInAccounts.ShowHelp"))));
			// Windows Forms treats radio buttons in the same container as one group.
			// rbArchiveInAccounts, rbArchiveInMonthly, rbArchiveInDaily and rbArchiveAllinone are
			// all children of tabPageArchive, so with the default AutoCheck, checking one clears
			// the others.
			this.rbArchiveInAccounts.TabStop = true;
			this.toolTip1.SetToolTip(this.rbArchiveInAccounts, resources.GetString("rbArchiveInAccounts.ToolTip"));
			this.rbArchiveInAccounts.UseVisualStyleBackColor = true;
			//
			// rbArchiveInMonthly
			//
			resources.ApplyResources(this.rbArchiveInMonthly, "rbArchiveInMonthly");
			this.errorProvider1.SetError(this.rbArchiveInMonthly, resources.GetString("rbArchiveInMonthly.Error"));
			this.helpProvider1.SetHelpKeyword(this.rbArchiveInMonthly, resources.GetString("rbArchiveInMonthly.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.rbArchiveInMonthly, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("rbArchiveInMonthly.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.rbArchiveInMonthly, resources.GetString("rbArchiveInMonthly.HelpString"));
			this.errorProvider1.SetIconAlignment(this.rbArchiveInMonthly, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("rbArchiveInMonthly.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.rbArchiveInMonthly, ((int)(resources.GetObject("rbArchiveInMonthly.IconPadding"))));
			this.rbArchiveInMonthly.Name = "rbArchiveInMonthly";
			this.helpProvider1.SetShowHelp(this.rbArchiveInMonthly, ((bool)(resources.GetObject("rbArchiveInMonthly.ShowHelp"))));
			this.rbArchiveInMonthly.TabStop = true;
			this.toolTip1.SetToolTip(this.rbArchiveInMonthly, resources.GetString("rbArchiveInMonthly.ToolTip"));
			this.rbArchiveInMonthly.UseVisualStyleBackColor = true;
			//
			// rbArchiveInDaily
			//
			resources.ApplyResources(this.rbArchiveInDaily, "rbArchiveInDaily");
			this.errorProvider1.SetError(this.rbArchiveInDaily, resources.GetString("rbArchiveInDaily.Error"));
			this.helpProvider1.SetHelpKeyword(this.rbArchiveInDaily, resources.GetString("rbArchiveInDaily.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.rbArchiveInDaily, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("rbArchiveInDaily.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.rbArchiveInDaily, resources.GetString("rbArchiveInDaily.HelpString"));
			this.errorProvider1.SetIconAlignment(this.rbArchiveInDaily, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("rbArchiveInDaily.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.rbArchiveInDaily, ((int)(resources.GetObject("rbArchiveInDaily.IconPadding"))));
			this.rbArchiveInDaily.Name = "rbArchiveInDaily";
			this.helpProvider1.SetShowHelp(this.rbArchiveInDaily, ((bool)(resources.GetObject("rbArchiveInDaily.ShowHelp"))));
			this.rbArchiveInDaily.TabStop = true;
			this.toolTip1.SetToolTip(this.rbArchiveInDaily, resources.GetString("rbArchiveInDaily.ToolTip"));
			this.rbArchiveInDaily.UseVisualStyleBackColor = true;
			//
			// label28
			//
			resources.ApplyResources(this.label28, "label28");
			this.errorProvider1.SetError(this.label28, resources.GetString("label28.Error"));
			this.helpProvider1.SetHelpKeyword(this.label28, resources.GetString("label28.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.label28, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label28.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.label28, resources.GetString("label28.HelpString"));
			this.errorProvider1.SetIconAlignment(this.label28, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label28.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label28, ((int)(resources.GetObject("label28.IconPadding"))));
			this.label28.Name = "label28";
			this.helpProvider1.SetShowHelp(this.label28, ((bool)(resources.GetObject("label28.ShowHelp"))));
			this.toolTip1.SetToolTip(this.label28, resources.GetString("label28.ToolTip"));
			//
			// rbArchiveAllinone
			//
			resources.ApplyResources(this.rbArchiveAllinone, "rbArchiveAllinone");
			this.errorProvider1.SetError(this.rbArchiveAllinone, resources.GetString("rbArchiveAllinone.Error"));
			this.helpProvider1.SetHelpKeyword(this.rbArchiveAllinone, resources.GetString("rbArchiveAllinone.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.rbArchiveAllinone, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("rbArchiveAllinone.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.rbArchiveAllinone, resources.GetString("rbArchiveAllinone.HelpString"));
			this.errorProvider1.SetIconAlignment(this.rbArchiveAllinone, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("rbArchiveAllinone.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.rbArchiveAllinone, ((int)(resources.GetObject("rbArchiveAllinone.IconPadding"))));
			this.rbArchiveAllinone.Name = "rbArchiveAllinone";
			this.helpProvider1.SetShowHelp(this.rbArchiveAllinone, ((bool)(resources.GetObject("rbArchiveAllinone.ShowHelp"))));
			// None of the four archive radio buttons has Checked assigned in code here, so any
			// initial selection comes only from the resources applied above.
			this.rbArchiveAllinone.TabStop = true;
			this.toolTip1.SetToolTip(this.rbArchiveAllinone, resources.GetString("rbArchiveAllinone.ToolTip"));
			this.rbArchiveAllinone.UseVisualStyleBackColor = true;
			//
			// cbArchiveEnable
			//
			resources.ApplyResources(this.cbArchiveEnable, "cbArchiveEnable");
			this.errorProvider1.SetError(this.cbArchiveEnable, resources.GetString("cbArchiveEnable.Error"));
			this.helpProvider1.SetHelpKeyword(this.cbArchiveEnable, resources.GetString("cbArchiveEnable.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.cbArchiveEnable, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("cbArchiveEnable.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.cbArchiveEnable, resources.GetString("cbArchiveEnable.HelpString"));
			this.errorProvider1.SetIconAlignment(this.cbArchiveEnable, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cbArchiveEnable.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.cbArchiveEnable, ((int)(resources.GetObject("cbArchiveEnable.IconPadding"))));
			this.cbArchiveEnable.Name = "cbArchiveEnable";
			this.helpProvider1.SetShowHelp(this.cbArchiveEnable, ((bool)(resources.GetObject("cbArchiveEnable.ShowHelp"))));
			this.toolTip1.SetToolTip(this.cbArchiveEnable, resources.GetString("cbArchiveEnable.ToolTip"));
			this.cbArchiveEnable.UseVisualStyleBackColor = true;
			// As with cbNotifyExpire, this handler runs for programmatic changes to Checked as
			// well as user clicks.
			this.cbArchiveEnable.CheckedChanged += new System.EventHandler(this.cbArchiveEnable_CheckedChanged);
			//
			// tabPageRules
			//
			resources.ApplyResources(this.tabPageRules, "tabPageRules");
			// The rules page holds five buttons, lbRules and label26, added in this order and
			// therefore stacked in this z-order.
			this.tabPageRules.Controls.Add(this.btnRulesDown);
			this.tabPageRules.Controls.Add(this.btnRulesUp);
			this.tabPageRules.Controls.Add(this.btnRulesRemove);
			this.tabPageRules.Controls.Add(this.btnRulesEdit);
			this.tabPageRules.Controls.Add(this.btnRulesAdd);
			this.tabPageRules.Controls.Add(this.lbRules);
			this.tabPageRules.Controls.Add(this.label26);
			this.helpProvider1.SetHelpKeyword(this.tabPageRules, resources.GetString("tabPageRules.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.tabPageRules, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("tabPageRules.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.tabPageRules, resources.GetString("tabPageRules.HelpString"));
			this.tabPageRules.Name = "tabPageRules";
			this.helpProvider1.SetShowHelp(this.tabPageRules, ((bool)(resources.GetObject("tabPageRules.ShowHelp"))));
			this.toolTip1.SetToolTip(this.tabPageRules, resources.GetString("tabPageRules.ToolTip"));
			this.tabPageRules.UseVisualStyleBackColor = true;
			//
			// btnRulesDown
			//
			resources.ApplyResources(this.btnRulesDown, "btnRulesDown");
			this.errorProvider1.SetError(this.btnRulesDown, resources.GetString("btnRulesDown.Error"));
			this.helpProvider1.SetHelpKeyword(this.btnRulesDown, resources.GetString("btnRulesDown.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnRulesDown, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnRulesDown.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnRulesDown, resources.GetString("btnRulesDown.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnRulesDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnRulesDown.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnRulesDown, ((int)(resources.GetObject("btnRulesDown.IconPadding"))));
			this.btnRulesDown.Name = "btnRulesDown";
			this.helpProvider1.SetShowHelp(this.btnRulesDown, ((bool)(resources.GetObject("btnRulesDown.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnRulesDown, resources.GetString("btnRulesDown.ToolTip"));
			this.btnRulesDown.UseVisualStyleBackColor = true;
			// Each rule button is wired to its own handler method, so the down, up, remove, edit
			// and add actions can be changed independently of one another.
			this.btnRulesDown.Click += new System.EventHandler(this.btnRulesDown_Click);
			//
			// btnRulesUp
			//
			resources.ApplyResources(this.btnRulesUp, "btnRulesUp");
			this.errorProvider1.SetError(this.btnRulesUp, resources.GetString("btnRulesUp.Error"));
			this.helpProvider1.SetHelpKeyword(this.btnRulesUp, resources.GetString("btnRulesUp.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnRulesUp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnRulesUp.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnRulesUp, resources.GetString("btnRulesUp.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnRulesUp, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnRulesUp.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnRulesUp, ((int)(resources.GetObject("btnRulesUp.IconPadding"))));
			this.btnRulesUp.Name = "btnRulesUp";
			this.helpProvider1.SetShowHelp(this.btnRulesUp, ((bool)(resources.GetObject("btnRulesUp.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnRulesUp, resources.GetString("btnRulesUp.ToolTip"));
			this.btnRulesUp.UseVisualStyleBackColor = true;
			this.btnRulesUp.Click += new System.EventHandler(this.btnRulesUp_Click);
			//
			// btnRulesRemove
			//
			resources.ApplyResources(this.btnRulesRemove, "btnRulesRemove");
			this.errorProvider1.SetError(this.btnRulesRemove, resources.GetString("btnRulesRemove.Error"));
			this.helpProvider1.SetHelpKeyword(this.btnRulesRemove, resources.GetString("btnRulesRemove.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnRulesRemove, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnRulesRemove.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnRulesRemove, resources.GetString("btnRulesRemove.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnRulesRemove, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnRulesRemove.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnRulesRemove, ((int)(resources.GetObject("btnRulesRemove.IconPadding"))));
			this.btnRulesRemove.Name = "btnRulesRemove";
			this.helpProvider1.SetShowHelp(this.btnRulesRemove, ((bool)(resources.GetObject("btnRulesRemove.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnRulesRemove, resources.GetString("btnRulesRemove.ToolTip"));
			this.btnRulesRemove.UseVisualStyleBackColor = true;
			this.btnRulesRemove.Click += new System.EventHandler(this.btnRulesRemove_Click);
			//
			// btnRulesEdit
			//
			resources.ApplyResources(this.btnRulesEdit, "btnRulesEdit");
			this.errorProvider1.SetError(this.btnRulesEdit, resources.GetString("btnRulesEdit.Error"));
			this.helpProvider1.SetHelpKeyword(this.btnRulesEdit, resources.GetString("btnRulesEdit.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnRulesEdit, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnRulesEdit.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnRulesEdit, resources.GetString("btnRulesEdit.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnRulesEdit, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnRulesEdit.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnRulesEdit, ((int)(resources.GetObject("btnRulesEdit.IconPadding"))));
			this.btnRulesEdit.Name = "btnRulesEdit";
			this.helpProvider1.SetShowHelp(this.btnRulesEdit, ((bool)(resources.GetObject("btnRulesEdit.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnRulesEdit, resources.GetString("btnRulesEdit.ToolTip"));
			this.btnRulesEdit.UseVisualStyleBackColor = true;
			this.btnRulesEdit.Click += new System.EventHandler(this.btnRulesEdit_Click);
			//
			// btnRulesAdd
			//
			resources.ApplyResources(this.btnRulesAdd, "btnRulesAdd");
			this.errorProvider1.SetError(this.btnRulesAdd, resources.GetString("btnRulesAdd.Error"));
			this.helpProvider1.SetHelpKeyword(this.btnRulesAdd, resources.GetString("btnRulesAdd.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.btnRulesAdd, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnRulesAdd.HelpNavigator"))));
			this.helpProvider1.SetHelpString(this.btnRulesAdd, resources.GetString("btnRulesAdd.HelpString"));
			this.errorProvider1.SetIconAlignment(this.btnRulesAdd, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnRulesAdd.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.btnRulesAdd, ((int)(resources.GetObject("btnRulesAdd.IconPadding"))));
			this.btnRulesAdd.Name = "btnRulesAdd";
			this.helpProvider1.SetShowHelp(this.btnRulesAdd, ((bool)(resources.GetObject("btnRulesAdd.ShowHelp"))));
			this.toolTip1.SetToolTip(this.btnRulesAdd, resources.GetString("btnRulesAdd.ToolTip"));
			this.btnRulesAdd.UseVisualStyleBackColor = true;
			this.btnRulesAdd.Click += new System.EventHandler(this.btnRulesAdd_Click);
			//
			// lbRules
			//
			resources.ApplyResources(this.lbRules, "lbRules");
			this.errorProvider1.SetError(this.lbRules, resources.GetString("lbRules.Error"));
			// FormattingEnabled makes the ListBox raise Format for each item so the displayed text
			// can differ from ToString. Without a Format handler, items still display their
			// ToString text.
			this.lbRules.FormattingEnabled = true;
			this.helpProvider1.SetHelpKeyword(this.lbRules, resources.GetString("lbRules.HelpKeyword"));
			this.helpProvider1.SetHelpNavigator(this.lbRules, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("lbRules.HelpNavigator"))));
			// Called only after every control above exists, while every container and the form are
			// still under SuspendLayout and the error provider is still between BeginInit and
			// EndInit. Moving these calls before the construction block would hand them null
			// fields.
			this.InitializeComponentPart2();
			// Runs only after InitializeComponentPart2 returns. An exception in an earlier part
			// skips this and the later parts, leaving the form partly initialized.
			this.InitializeComponentPart3();
			this.InitializeComponentPart4();
			this.InitializeComponentPart5();
		}
	}
}
