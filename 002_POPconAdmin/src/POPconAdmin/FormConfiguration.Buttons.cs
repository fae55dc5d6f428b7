using System;
using System.Windows.Forms;

namespace POPconAdmin
{
	public partial class FormConfiguration
	{
		private void btnEnterlicense_Click(object sender, EventArgs e) { }
		private void label14_Click(object sender, EventArgs e) { }
		private void label12_Click(object sender, EventArgs e) { }
		private void btnArchiveFolder_Click(object sender, EventArgs e) { }
		private void btnRulesDown_Click(object sender, EventArgs e) { }
		private void btnRulesUp_Click(object sender, EventArgs e) { }
		private void btnRulesRemove_Click(object sender, EventArgs e) { }
		private void btnRulesEdit_Click(object sender, EventArgs e) { }
		private void btnRulesAdd_Click(object sender, EventArgs e) { }
		private void lbRules_SelectedIndexChanged(object sender, EventArgs e) { }
		private void lbRules_DoubleClick(object sender, EventArgs e) { }
		private void btnAntivirusOrder_Click(object sender, EventArgs e) { }
		private void btnBlacklistMailtext_Click(object sender, EventArgs e) { }
		private void btnBlacklistHeader_Click(object sender, EventArgs e) { }
		private void btnBlacklistAttachement_Click(object sender, EventArgs e) { }
		private void btnBlacklistSubject_Click(object sender, EventArgs e) { }
		private void btnBlacklistRecipient_Click(object sender, EventArgs e) { }
		private void btnBlacklistSender_Click(object sender, EventArgs e) { }
		private void btnWhitelistMailtext_Click(object sender, EventArgs e) { }
		private void btnWhitelistHeader_Click(object sender, EventArgs e) { }
		private void btnWhitelistAttachement_Click(object sender, EventArgs e) { }
		private void btnWhitelistSubject_Click(object sender, EventArgs e) { }
		private void btnWhitelistRecipient_Click(object sender, EventArgs e) { }
		private void btnWhitelistSender_Click(object sender, EventArgs e) { }
		private void btnAntispamBlacklistEdit_Click(object sender, EventArgs e) { }
		private void btnAntispamBlacklistRemove_Click(object sender, EventArgs e) { }
		private void btnAntispamBlacklistAdd_Click(object sender, EventArgs e) { }
		private void lbAntispamBlacklists_SelectedIndexChanged(object sender, EventArgs e) { }
		private void lbAntispamBlacklists_DoubleClick(object sender, EventArgs e) { }
		private void btnTestExchange_Click(object sender, EventArgs e) { }
		private void tbExchangeserver_Leave(object sender, EventArgs e) { }
		private void btnSchedule_Click(object sender, EventArgs e) { }
		private void btnEnableDisable_Click(object sender, EventArgs e) { }
		private void btnDownloadNow_Click(object sender, EventArgs e) { }
		private void btnShowMessages_Click(object sender, EventArgs e) { }
		private void btnCopyAccount_Click(object sender, EventArgs e) { }
		private void btnRemoveAccount_Click(object sender, EventArgs e) { }
		private void btnEditAccount_Click(object sender, EventArgs e) { }
		private void btnAddAccount_Click(object sender, EventArgs e) { }
		private void lbAccounts_SelectedIndexChanged(object sender, EventArgs e) { }
		private void lbAccounts_DoubleClick(object sender, EventArgs e) { }
		private void lbAccounts_KeyDown(object sender, KeyEventArgs e) { }
		private void btnAdvancedReplaceDomains_Click(object sender, EventArgs e) { }
		private void btnAdvancedDropRecipients_Click(object sender, EventArgs e) { }
		private void btnTestAlert_Click(object sender, EventArgs e) { }
	}
}
