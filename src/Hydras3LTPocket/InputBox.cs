/*
 * Builds a small modal dialog around one input control, chosen before layout: a TextBox when
 * choices is null, otherwise a ComboBox filled from the choices. InitializeComponent places
 * whichever control was made, so it must run after that choice. OK copies the control's text into
 * Result; Cancel closes through CancelButton and leaves Result untouched.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Asks for one text. With a list of choices the text is picked from a combo box, which also
	/// takes free text when freeText is set. Result holds the text after OK and "" after Cancel.
	/// </summary>
	public class InputBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label promptLabel;
		private System.Windows.Forms.Control inputControl;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		public string Result = "";

		public InputBox(string prompt, string defaultText, ArrayList choices, bool freeText)
		{
			if (choices == null)
			{
				inputControl = new TextBox();
			}
			else
			{
				ComboBox comboBox = new ComboBox();
				// Without freeText the list-only style blocks typing, so the text can only be one
				// of the choices.
				comboBox.DropDownStyle = freeText ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
				foreach (object choice in choices)
				{
					comboBox.Items.Add(choice);
				}
				// Preselects the first choice so OK never returns an empty text from a filled
				// list; an empty list stays unselected.
				if (!freeText && (comboBox.Items.Count > 0))
				{
					comboBox.SelectedIndex = 0;
				}
				inputControl = comboBox;
			}
			InitializeComponent();
			promptLabel.Text = prompt;
			// defaultText is applied only with freeText, so a TextBox opened without freeText
			// starts empty.
			if (freeText)
			{
				inputControl.Text = defaultText;
			}
		}

		private void InitializeComponent()
		{
			this.promptLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.promptLabel.Location = new System.Drawing.Point(4, 8);
			this.promptLabel.Size = new System.Drawing.Size(232, 32);
			this.inputControl.Location = new System.Drawing.Point(4, 44);
			this.inputControl.Size = new System.Drawing.Size(232, 22);
			this.inputControl.TabIndex = 0;
			this.okButton.Location = new System.Drawing.Point(4, 76);
			this.okButton.Size = new System.Drawing.Size(112, 24);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(124, 76);
			this.cancelButton.Size = new System.Drawing.Size(112, 24);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(240, 108);
			this.Controls.Add(this.promptLabel);
			this.Controls.Add(this.inputControl);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Hydras3 LT";
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			Result = inputControl.Text;
			this.DialogResult = DialogResult.OK;
		}
	}
}
