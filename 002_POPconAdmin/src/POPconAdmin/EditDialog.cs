using System;
using System.Drawing;
using System.Windows.Forms;

namespace POPconAdmin
{
	/// <summary>
	/// The settings window's small dialogs: one content control (a PropertyGrid for an account, its
	/// schedule or a rule; a multi-line box for a list, one entry a line; the downloaded messages)
	/// above OK and Cancel. OK closes only when the check finds nothing to refuse; its refusal is
	/// shown above the buttons.
	/// </summary>
	public class EditDialog : Form
	{
		public readonly Control Content;
		public readonly Label Refusal = new Label { Dock = DockStyle.Bottom, Height = 22, ForeColor = Color.DarkRed };
		public readonly Button OK = new Button { Width = 90 };

		public EditDialog(string title, Control content, Func<string> check = null, string ok_text = "OK")
		{
			Text = title;
			Content = content;
			ClientSize = new Size(480, 440);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			OK.Text = ok_text;
			Button cancel = new Button { Text = "Cancel", Width = 90, DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(OK);
			content.Dock = DockStyle.Fill;
			Controls.Add(content);
			Controls.Add(Refusal);
			Controls.Add(buttons);
			AcceptButton = OK;
			CancelButton = cancel;
			OK.Click += (s, e) =>
			{
				Refusal.Text = check == null ? null : check();
				if (string.IsNullOrEmpty(Refusal.Text)) DialogResult = DialogResult.OK;
			};
		}
	}
}
