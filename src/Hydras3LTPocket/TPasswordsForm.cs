/*
 * Loads sonde.Passwords for levels 1 to 3 into text boxes. On Save, it sends only the changed
 * passwords, one level at a time. On the first failure it restores that level's old value, shows a
 * message and stops. Levels stored before the failure keep their new passwords.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Edits the sonde's passwords for levels 1 to 3 (9 characters at most, empty = no password).
	/// Save stores each changed password in the sonde (cmd 68).
	/// </summary>
	public class TPasswordsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Four slots, so the array index equals the level. Slot 0 is never created.
		/// </summary>
		private System.Windows.Forms.Label[] levelLabels = new System.Windows.Forms.Label[4];
		private System.Windows.Forms.TextBox[] passwordTextBoxes = new System.Windows.Forms.TextBox[4];
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button cancelButton;
		private TSelvenorSonde sonde;

		public TPasswordsForm(TSelvenorSonde sonde)
		{
			InitializeComponent();
			this.sonde = sonde;
			for (int i = 1; i <= 3; i++)
			{
				passwordTextBoxes[i].Text = sonde.Passwords[i];
			}
		}

		private void InitializeComponent()
		{
			for (int i = 1; i <= 3; i++)
			{
				this.levelLabels[i] = new System.Windows.Forms.Label();
				this.levelLabels[i].Location = new System.Drawing.Point(4, 12 + 28 * (i - 1));
				this.levelLabels[i].Size = new System.Drawing.Size(100, 20);
				this.levelLabels[i].Text = "Level " + i.ToString();
				this.passwordTextBoxes[i] = new System.Windows.Forms.TextBox();
				this.passwordTextBoxes[i].Location = new System.Drawing.Point(108, 8 + 28 * (i - 1));
				this.passwordTextBoxes[i].MaxLength = 9;
				this.passwordTextBoxes[i].Size = new System.Drawing.Size(128, 22);
				this.passwordTextBoxes[i].TabIndex = i - 1;
				this.Controls.Add(this.levelLabels[i]);
				this.Controls.Add(this.passwordTextBoxes[i]);
			}
			this.saveButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.saveButton.Location = new System.Drawing.Point(4, 96);
			this.saveButton.Size = new System.Drawing.Size(112, 24);
			this.saveButton.TabIndex = 3;
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(124, 96);
			this.cancelButton.Size = new System.Drawing.Size(112, 24);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(240, 128);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Passwords";
		}

		/// <summary>
		/// A password the sonde does not store keeps its old value, and the form stays open.
		/// </summary>
		private void saveButton_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			for (byte i = 1; i <= 3; i++)
			{
				string oldPassword = sonde.Passwords[i];
				// An unchanged password sends nothing to the sonde.
				if (passwordTextBoxes[i].Text == oldPassword)
				{
					continue;
				}
				// StorePassword gets only the level, so the new text goes into Passwords first.
				// oldPassword is kept in case it has to be restored.
				sonde.Passwords[i] = passwordTextBoxes[i].Text;
				if (!sonde.StorePassword(i))
				{
					sonde.Passwords[i] = oldPassword;
					Cursor.Current = Cursors.Default;
					MessageBox.Show(sonde.globalOptions.GetResString("PasswordNotStored", i.ToString(), ""),
						sonde.globalOptions.GetResString("Error", "", ""),
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					// Later levels are not tried. The form stays open with the user's text still
					// in the boxes.
					return;
				}
			}
			Cursor.Current = Cursors.Default;
			this.DialogResult = DialogResult.OK;
		}
	}
}
