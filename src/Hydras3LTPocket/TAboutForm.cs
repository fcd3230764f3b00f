/*
 * About box with a fixed program name and the assembly version, read once in the constructor; OK
 * closes it through its DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Shows the program's name and version.
	/// </summary>
	public class TAboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Button okButton;

		public TAboutForm()
		{
			InitializeComponent();
			versionLabel.Text = "Version " + typeof(TAboutForm).Assembly.GetName().Version.ToString();
		}

		private void InitializeComponent()
		{
			this.nameLabel = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.nameLabel.Font = new System.Drawing.Font(this.Font.FontFamily, 12F, System.Drawing.FontStyle.Bold);
			this.nameLabel.Location = new System.Drawing.Point(4, 16);
			this.nameLabel.Size = new System.Drawing.Size(232, 24);
			this.nameLabel.Text = "Hydras3 LT Pocket";
			this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.versionLabel.Location = new System.Drawing.Point(4, 48);
			this.versionLabel.Size = new System.Drawing.Size(232, 20);
			this.versionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(64, 80);
			this.okButton.Size = new System.Drawing.Size(112, 24);
			this.okButton.Text = "OK";
			this.AcceptButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(240, 112);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
		}
	}
}
