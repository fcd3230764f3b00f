/*
 * Licence key dialog working on the shared TGlobalOptions. OK checks the typed text with
 * KeyCode.Key_OK. On success it stores the trimmed key, marks it valid and writes it to the
 * registry before closing. Demo only sets demo mode. A rejected key shows a message and keeps the
 * form open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Asks for the licence key. OK accepts only a key that KeyCode.Key_OK passes and stores it;
	/// Demo sets demo mode; closing the form sets neither, and the program then ends.
	/// </summary>
	public class KeyCodeForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.TextBox keyTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button demoButton;
		private TGlobalOptions globalOptions;

		public KeyCodeForm(TGlobalOptions globalOptions)
		{
			InitializeComponent();
			this.globalOptions = globalOptions;
		}

		private void InitializeComponent()
		{
			this.infoLabel = new System.Windows.Forms.Label();
			this.keyTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.demoButton = new System.Windows.Forms.Button();
			this.infoLabel.Location = new System.Drawing.Point(4, 8);
			this.infoLabel.Size = new System.Drawing.Size(232, 60);
			this.infoLabel.Text = "Enter your licence key. Choose Demo to use the program in demo mode.";
			this.keyTextBox.Location = new System.Drawing.Point(4, 72);
			this.keyTextBox.Multiline = true;
			this.keyTextBox.Size = new System.Drawing.Size(232, 96);
			this.keyTextBox.TabIndex = 0;
			this.okButton.Location = new System.Drawing.Point(4, 176);
			this.okButton.Size = new System.Drawing.Size(112, 24);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.demoButton.Location = new System.Drawing.Point(124, 176);
			this.demoButton.Size = new System.Drawing.Size(112, 24);
			this.demoButton.TabIndex = 2;
			this.demoButton.Text = "&Demo";
			this.demoButton.Click += new System.EventHandler(this.demoButton_Click);
			this.ClientSize = new System.Drawing.Size(240, 208);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.keyTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.demoButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Licence key";
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			if (!KeyCode.Key_OK(keyTextBox.Text))
			{
				// Returning without setting DialogResult keeps the dialog open for another try.
				MessageBox.Show(globalOptions.GetResString("WrongKey", "", ""), globalOptions.GetResString("Error", "", ""),
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return;
			}
			// Stored trimmed, the same text Key_OK checked.
			globalOptions.keyStr = keyTextBox.Text.Trim();
			globalOptions.keyOK = true;
			// keyStr must be set first, as WriteKeyToRegistry writes that field.
			globalOptions.WriteKeyToRegistry();
			this.DialogResult = DialogResult.OK;
		}

		private void demoButton_Click(object sender, System.EventArgs e)
		{
			globalOptions.demoMode = true;
			this.DialogResult = DialogResult.OK;
		}
	}
}
