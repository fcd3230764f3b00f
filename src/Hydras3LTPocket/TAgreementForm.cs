/*
 * Licence agreement dialog. Accept sets licenseAccepted on the shared options and closes with OK.
 * Decline, Escape or closing the form returns without touching that flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Shows the licence agreement; Accept sets licenseAccepted, Decline or closing leaves it false.
	/// </summary>
	public class TAgreementForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox agreementTextBox;
		private System.Windows.Forms.Button acceptButton;
		private System.Windows.Forms.Button declineButton;
		private TGlobalOptions globalOptions;

		public TAgreementForm(TGlobalOptions globalOptions)
		{
			InitializeComponent();
			this.globalOptions = globalOptions;
		}

		private void InitializeComponent()
		{
			this.agreementTextBox = new System.Windows.Forms.TextBox();
			this.acceptButton = new System.Windows.Forms.Button();
			this.declineButton = new System.Windows.Forms.Button();
			this.agreementTextBox.Location = new System.Drawing.Point(4, 4);
			this.agreementTextBox.Multiline = true;
			this.agreementTextBox.ReadOnly = true;
			this.agreementTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.agreementTextBox.Size = new System.Drawing.Size(232, 228);
			this.agreementTextBox.TabIndex = 2;
			this.agreementTextBox.Text =
				"LICENCE AGREEMENT\r\n\r\n" +
				"This program is licensed, not sold. You may use it on the handheld computers of your " +
				"organisation together with the sondes it was supplied for.\r\n\r\n" +
				"Without a valid licence key the program runs in demo mode, in which log files cannot " +
				"be created and monitoring data cannot be saved.\r\n\r\n" +
				"You may not copy, modify, decompile or pass on the program except as the law allows.\r\n\r\n" +
				"The program is provided as it is, without any warranty. The licensor is not liable for " +
				"lost data, damage to instruments or any consequential loss, as far as the law allows.\r\n\r\n" +
				"Choose Accept to agree to these terms. Choose Decline to end the program.";
			this.acceptButton.Location = new System.Drawing.Point(4, 238);
			this.acceptButton.Size = new System.Drawing.Size(112, 24);
			this.acceptButton.TabIndex = 0;
			this.acceptButton.Text = "&Accept";
			this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
			this.declineButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.declineButton.Location = new System.Drawing.Point(124, 238);
			this.declineButton.Size = new System.Drawing.Size(112, 24);
			this.declineButton.TabIndex = 1;
			this.declineButton.Text = "&Decline";
			this.AcceptButton = this.acceptButton;
			this.CancelButton = this.declineButton;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.agreementTextBox);
			this.Controls.Add(this.acceptButton);
			this.Controls.Add(this.declineButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Licence agreement";
		}

		private void acceptButton_Click(object sender, System.EventArgs e)
		{
			globalOptions.licenseAccepted = true;
			this.DialogResult = DialogResult.OK;
		}
	}
}
