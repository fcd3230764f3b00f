/*
 * Edits per-parameter stability settings in a checked list and writes them back to the sonde. Each
 * row shows the translated name and units, plus a text such as 0.5% [3] that holds the delta, the
 * percent mode and the sample count. The row's check box mirrors StabilityCheck, and its
 * ImageIndex carries the parameter handle. Selecting a row writes the edit controls back into the
 * previously selected row's text and loads the new row into them, so pending edits live only in
 * the row texts. SaveConfig parses every row text into its TParameterSetup and persists it, while
 * config_saved drives a Yes/No/Cancel prompt on closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Form for configuring the stability criteria of the parameters.
	/// </summary>
	public class TStabilityConfigForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label parameterLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox deltaTextBox;
		private System.Windows.Forms.CheckBox percentCheckBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown samplesUpDown;
		private System.Windows.Forms.Button saveButton;
		private TSelvenorSonde sonde;
		private System.Windows.Forms.MainMenu mainMenu;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		/// <summary>
		/// Index of the row currently loaded into the edit controls, or -1 before any selection;
		/// SaveSettingsOfItem flushes its edits.
		/// </summary>
		private int oldindex;
		/// <summary>
		/// False while there are edits that SaveConfig has not yet written; checked when the form
		/// closes.
		/// </summary>
		private bool config_saved;


		public TStabilityConfigForm(TSelvenorSonde sonde_)
		{
			sonde = sonde_;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// add parameters to list

            for (int i = 0; i < sonde.Parameters.Count; i++)
            {
                TParameterSetup PSO=sonde.Parameters[i] as TParameterSetup;

				ListViewItem item = new ListViewItem(sonde.globalOptions.TranslateText(
                    PSO.Setup.FullName) + " [" + 
                    sonde.globalOptions.TranslateText(ToolClass.OEMToChar(PSO.Setup.Units)) + "]");

                string percentSign;
                if (PSO.StabilityInPercent)
				{
					percentSign = "%";
				}
				else
				{
					percentSign = "";
				}
				
                // The delta is shown with up to four decimals; e.g. 0.5 in percent mode with 3
                // samples gives 0.5% [3]. Both row parsers expect exactly this layout.
                item.SubItems.Add(PSO.StabilityDelta.ToString("0.####") + percentSign + " [" + PSO.StabilitySamples.ToString() + "]");
                // ImageIndex is reused to store the channel handle, which maps rows back to
                // parameters through GetParameterSetupByHandle.
                item.ImageIndex = PSO.Setup.Handle;    // store the channel number here
				item.Checked=PSO.StabilityCheck;

                if (!sonde.IsAuxiliaryParam(PSO.Setup.Handle))
				{
					// Each non-auxiliary parameter goes to the top, so these end up in reverse
					// order; e.g. A, B, then auxiliary X are listed as B, A, X.
					listView.Items.Insert(0, item);  // insert on top
				}
				else
				{
					listView.Items.Add(item);  // append at the end of the list
				}

			}
			oldindex=-1;
			config_saved = true;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TStabilityConfigForm));
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.parameterLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.deltaTextBox = new System.Windows.Forms.TextBox();
			this.percentCheckBox = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.samplesUpDown = new System.Windows.Forms.NumericUpDown();
			this.saveButton = new System.Windows.Forms.Button();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			// 
			// listView
			// 
			this.listView.CheckBoxes = true;
			this.listView.Columns.Add(this.columnHeader1);
			this.listView.Columns.Add(this.columnHeader2);
			this.listView.Enabled = ((bool)(resources.GetObject("listView.Enabled")));
			this.listView.Location = ((System.Drawing.Point)(resources.GetObject("listView.Location")));
			this.listView.Size = ((System.Drawing.Size)(resources.GetObject("listView.Size")));
			this.listView.Text = resources.GetString("listView.Text");
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.Visible = ((bool)(resources.GetObject("listView.Visible")));
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = resources.GetString("columnHeader1.Text");
			this.columnHeader1.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("columnHeader1.TextAlign")));
			this.columnHeader1.Width = ((int)(resources.GetObject("columnHeader1.Width")));
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = resources.GetString("columnHeader2.Text");
			this.columnHeader2.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("columnHeader2.TextAlign")));
			this.columnHeader2.Width = ((int)(resources.GetObject("columnHeader2.Width")));
			// 
			// label1
			// 
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// parameterLabel
			// 
			this.parameterLabel.Enabled = ((bool)(resources.GetObject("parameterLabel.Enabled")));
			this.parameterLabel.Font = ((System.Drawing.Font)(resources.GetObject("parameterLabel.Font")));
			this.parameterLabel.Location = ((System.Drawing.Point)(resources.GetObject("parameterLabel.Location")));
			this.parameterLabel.Size = ((System.Drawing.Size)(resources.GetObject("parameterLabel.Size")));
			this.parameterLabel.Text = resources.GetString("parameterLabel.Text");
			this.parameterLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("parameterLabel.TextAlign")));
			this.parameterLabel.Visible = ((bool)(resources.GetObject("parameterLabel.Visible")));
			// 
			// label2
			// 
			this.label2.Enabled = ((bool)(resources.GetObject("label2.Enabled")));
			this.label2.Font = ((System.Drawing.Font)(resources.GetObject("label2.Font")));
			this.label2.Location = ((System.Drawing.Point)(resources.GetObject("label2.Location")));
			this.label2.Size = ((System.Drawing.Size)(resources.GetObject("label2.Size")));
			this.label2.Text = resources.GetString("label2.Text");
			this.label2.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.TextAlign")));
			this.label2.Visible = ((bool)(resources.GetObject("label2.Visible")));
			// 
			// deltaTextBox
			// 
			this.deltaTextBox.Enabled = ((bool)(resources.GetObject("deltaTextBox.Enabled")));
			this.deltaTextBox.Font = ((System.Drawing.Font)(resources.GetObject("deltaTextBox.Font")));
			this.deltaTextBox.Location = ((System.Drawing.Point)(resources.GetObject("deltaTextBox.Location")));
			this.deltaTextBox.MaxLength = ((int)(resources.GetObject("deltaTextBox.MaxLength")));
			this.deltaTextBox.Multiline = ((bool)(resources.GetObject("deltaTextBox.Multiline")));
			this.deltaTextBox.PasswordChar = ((char)(resources.GetObject("deltaTextBox.PasswordChar")));
			this.deltaTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("deltaTextBox.ScrollBars")));
			this.deltaTextBox.Size = ((System.Drawing.Size)(resources.GetObject("deltaTextBox.Size")));
			this.deltaTextBox.Text = resources.GetString("deltaTextBox.Text");
			this.deltaTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("deltaTextBox.TextAlign")));
			this.deltaTextBox.Visible = ((bool)(resources.GetObject("deltaTextBox.Visible")));
			this.deltaTextBox.WordWrap = ((bool)(resources.GetObject("deltaTextBox.WordWrap")));
			this.deltaTextBox.GotFocus += new System.EventHandler(this.deltaTextBox_GotFocus);
			this.deltaTextBox.TextChanged += new System.EventHandler(this.deltaTextBox_TextChanged);
			// 
			// percentCheckBox
			// 
			this.percentCheckBox.Enabled = ((bool)(resources.GetObject("percentCheckBox.Enabled")));
			this.percentCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("percentCheckBox.Font")));
			this.percentCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("percentCheckBox.Location")));
			this.percentCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("percentCheckBox.Size")));
			this.percentCheckBox.Text = resources.GetString("percentCheckBox.Text");
			this.percentCheckBox.Visible = ((bool)(resources.GetObject("percentCheckBox.Visible")));
			this.percentCheckBox.CheckStateChanged += new System.EventHandler(this.percentCheckBox_CheckStateChanged);
			// 
			// label3
			// 
			this.label3.Enabled = ((bool)(resources.GetObject("label3.Enabled")));
			this.label3.Font = ((System.Drawing.Font)(resources.GetObject("label3.Font")));
			this.label3.Location = ((System.Drawing.Point)(resources.GetObject("label3.Location")));
			this.label3.Size = ((System.Drawing.Size)(resources.GetObject("label3.Size")));
			this.label3.Text = resources.GetString("label3.Text");
			this.label3.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label3.TextAlign")));
			this.label3.Visible = ((bool)(resources.GetObject("label3.Visible")));
			// 
			// samplesUpDown
			// 
			this.samplesUpDown.Enabled = ((bool)(resources.GetObject("samplesUpDown.Enabled")));
			this.samplesUpDown.Location = ((System.Drawing.Point)(resources.GetObject("samplesUpDown.Location")));
			this.samplesUpDown.Size = ((System.Drawing.Size)(resources.GetObject("samplesUpDown.Size")));
			// TParameterSetup.SampleArray holds 10 samples (indices 1..10).
			this.samplesUpDown.Maximum = 10;
			this.samplesUpDown.Visible = ((bool)(resources.GetObject("samplesUpDown.Visible")));
			this.samplesUpDown.TextChanged += new System.EventHandler(this.samplesUpDown_TextChanged);
			// 
			// saveButton
			// 
			this.saveButton.Enabled = ((bool)(resources.GetObject("saveButton.Enabled")));
			this.saveButton.Font = ((System.Drawing.Font)(resources.GetObject("saveButton.Font")));
			this.saveButton.Location = ((System.Drawing.Point)(resources.GetObject("saveButton.Location")));
			this.saveButton.Size = ((System.Drawing.Size)(resources.GetObject("saveButton.Size")));
			this.saveButton.Text = resources.GetString("saveButton.Text");
			this.saveButton.Visible = ((bool)(resources.GetObject("saveButton.Visible")));
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// TStabilityConfigForm
			// 
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.samplesUpDown);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.percentCheckBox);
			this.Controls.Add(this.deltaTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.parameterLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listView);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Menu = this.mainMenu;
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TStabilityConfigForm_Closing);

		}
		#endregion

		private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(listView.SelectedIndices.Count==0)
			{
				// This event is also raised when the selection is cleared; oldindex is kept so
				// that the next selection still flushes that row.
				return;
			}

			if(oldindex>-1)
			{
				// The previous row must be flushed before oldindex moves on, otherwise its edits
				// would be lost.
				SaveSettingsOfItem(oldindex);
			}
			oldindex=listView.SelectedIndices[0];

			// mark item
			listView.Items[oldindex].Checked=!(listView.Items[oldindex].Checked);

			TParameterSetup PSO = sonde.GetParameterSetupByHandle((ushort)listView.Items[oldindex].ImageIndex);
			if (PSO != null)
			{
				// The label shows the untranslated full name, unlike the list text.
				parameterLabel.Text = PSO.Setup.FullName + 
                    " [" + ToolClass.OEMToChar(PSO.Setup.Units) + "]";
				string rowText=listView.Items[oldindex].SubItems[1].Text;
				int percentPos=rowText.IndexOf("%");
				// Loading values into the controls raises their change handlers whenever a value
				// differs, which clears config_saved.
				percentCheckBox.Checked = (percentPos > -1);
				if (percentPos > -1)
				{
					rowText = rowText.Remove(percentPos, 1);
				}

				int bracketPos;
				bracketPos = rowText.IndexOf("[");
				// Parsing 0.5% [3]: removing the percent sign leaves 0.5 [3]. The bracket is at
				// index 4, and the -1 drops the space, giving 0.5. Then 3] remains, and the number
				// before the closing bracket is 3.
				deltaTextBox.Text = rowText.Substring(0, bracketPos - 1);
				rowText = rowText.Remove(0, bracketPos + 1);
				bracketPos = rowText.IndexOf("]");
				samplesUpDown.Value = int.Parse(rowText.Substring(0, bracketPos));
					
			}
		}

		private bool SaveSettingsOfItem(int index)
		{
			try
			{
				// Only validates the delta text; when it does not parse as a float after separator
				// conversion, it is replaced by 0 so SaveConfig can parse the row later.
				float d = float.Parse(ToolClass.ConvertSeparator(deltaTextBox.Text));
			}
			catch(Exception)
			{
				deltaTextBox.Text = "0";
			}


			string percentSign;
			if (percentCheckBox.Checked)
			{
				percentSign = "%";
			}
			else
			{
				percentSign = "";
			}

			// Rebuilds the row in the same delta, percent and [samples] layout that the parsers
			// read.
			listView.Items[index].SubItems[1].Text = deltaTextBox.Text + percentSign + " [" + samplesUpDown.Value.ToString() + "]";
			config_saved = false;
			return true;
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			SaveConfig();
			this.Close();
		}

		private void SaveConfig()
		{
			// The selected row's edits are still only in the controls, so they are flushed first.
			if (oldindex > -1)
			{
				SaveSettingsOfItem(oldindex);
			}
			TParameterSetup param=null;
			string rowText;
			int valuePos;

			foreach (ListViewItem item in listView.Items)
			{
				// Rows whose handle matches no parameter are skipped.
				param = sonde.GetParameterSetupByHandle((ushort) item.ImageIndex);
				if (param != null)
				{
					rowText = item.SubItems[1].Text;
					valuePos = rowText.IndexOf("%");
                    param.StabilityInPercent = (valuePos > -1);
					if (valuePos > -1)
					{
						rowText = rowText.Remove(valuePos, 1);
					}

					valuePos = rowText.IndexOf("[");
                    // ConvertSeparator turns a comma or a period into the current culture's
                    // decimal separator before parsing.
                    param.StabilityDelta = float.Parse(ToolClass.ConvertSeparator(rowText.Substring(0, valuePos - 1)));
					rowText = rowText.Remove(0, valuePos + 1);
					valuePos = rowText.IndexOf("]");
                    param.StabilitySamples = int.Parse(rowText.Substring(0, valuePos));
                    // The check box state, which row taps toggle, becomes StabilityCheck.
                    param.StabilityCheck = item.Checked;
				}
			}

			// Parameters are updated in memory first, then written out by the sonde in one call.
			sonde.WriteStabilityConfiguration();
			config_saved = true;


		}

		private void deltaTextBox_GotFocus(object sender, System.EventArgs e)
		{
			// Shows the on-screen keyboard for typing the delta.
			inputPanel.Enabled=true;
		}

		private void TStabilityConfigForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DialogResult result;
			if (!config_saved)
			{
				// The default button is No. Yes saves and then closes, No closes and drops the row
				// edits, and Cancel keeps the form open.
				result = MessageBox.Show(sonde.globalOptions.GetResString("SetupNotSaved", "", "") + "\n" +
					sonde.globalOptions.GetResString("SaveNow", "", ""), "Hydras3",
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if (result == DialogResult.Yes)
				{
					SaveConfig();
					e.Cancel = false;
				}
				else
				{
					if (result == DialogResult.No)
					{
						e.Cancel = false;
					}
					else
					{
						e.Cancel = true;
					}
				}
			}
			else
			{
				e.Cancel = false;
			}
		}

		private void deltaTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Any edit, including values loaded when a row is selected, marks the configuration
			// unsaved.
			config_saved = false;
		}

		private void samplesUpDown_TextChanged(object sender, System.EventArgs e)
		{
			config_saved = false;
		}

		private void percentCheckBox_CheckStateChanged(object sender, System.EventArgs e)
		{
			config_saved = false;
		}
	}
}
