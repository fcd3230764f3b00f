/*
 * Shows the TGlobalOptions passed in and, on Save, writes the controls back, persists them with
 * WriteOptionsToRegistry and closes with OK. Cancel closes without writing anything. The layout is
 * built by AddRow, which stacks label and control pairs with the running row counter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Edits the program options: COM port, preferred units, date format and log file format.
	/// Each combo box's index is the option's value, except year digits (2 or 4) and the log file
	/// format (1 TXT, 2 CSV). Save stores them in the registry.
	/// </summary>
	public class TOptionsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NumericUpDown comPortUpDown;
		private System.Windows.Forms.ComboBox tempUnitComboBox;
		private System.Windows.Forms.ComboBox depthUnitComboBox;
		private System.Windows.Forms.ComboBox batteryUnitComboBox;
		private System.Windows.Forms.ComboBox yearDigitsComboBox;
		private System.Windows.Forms.ComboBox dateSeparatorComboBox;
		private System.Windows.Forms.ComboBox dateOrderComboBox;
		private System.Windows.Forms.ComboBox logFileFormatComboBox;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button cancelButton;
		private TGlobalOptions globalOptions;
		/// <summary>
		/// Shared by AddRow and InitializeComponent. After the eight AddRow calls it is 8, so the
		/// buttons sit at y = 8 + 28 * 8 = 232 and the client height is 40 + 224 = 264.
		/// </summary>
		private int row;

		public TOptionsForm(TGlobalOptions globalOptions)
		{
			InitializeComponent();
			this.globalOptions = globalOptions;
			// COM_Nr must lie within the 1 to 255 range set on comPortUpDown, or NumericUpDown
			// rejects the value.
			comPortUpDown.Value = globalOptions.COM_Nr;
			tempUnitComboBox.SelectedIndex = globalOptions.preferred_temp_unit;
			depthUnitComboBox.SelectedIndex = globalOptions.preferred_depth_unit;
			batteryUnitComboBox.SelectedIndex = globalOptions.preferred_battery_unit;
			// Any stored value other than 2 shows as "4".
			yearDigitsComboBox.SelectedIndex = (globalOptions.HL_year_digits == 2) ? 0 : 1;
			dateSeparatorComboBox.SelectedIndex = globalOptions.HL_date_separator;
			dateOrderComboBox.SelectedIndex = globalOptions.HL_date_order;
			// The stored format counts from 1: 1 selects index 0, "TXT", and 2 selects "CSV".
			logFileFormatComboBox.SelectedIndex = globalOptions.log_file_format - 1;
		}

		/// <summary>
		/// Adds a label and its control as the next row.
		/// </summary>
		private void AddRow(string labelText, Control control)
		{
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			// The label sits 4 pixels below its control. For row 2, the label is at y 64 and the
			// control at y 60.
			label.Location = new System.Drawing.Point(4, 8 + 28 * row);
			label.Size = new System.Drawing.Size(100, 20);
			label.Text = labelText;
			control.Location = new System.Drawing.Point(108, 4 + 28 * row);
			control.Size = new System.Drawing.Size(128, 22);
			// The tab order follows the rows. The buttons continue it with row and row + 1.
			control.TabIndex = row;
			this.Controls.Add(label);
			this.Controls.Add(control);
			row++;
		}

		private System.Windows.Forms.ComboBox NewComboBox(params string[] items)
		{
			System.Windows.Forms.ComboBox comboBox = new System.Windows.Forms.ComboBox();
			// DropDownList allows no typed text, so SelectedIndex is always an item index or -1.
			comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBox.Items.AddRange(items);
			return comboBox;
		}

		/// <summary>
		/// The AddRow calls must come before the button setup, because the button positions and the
		/// client size are taken from row.
		/// </summary>
		private void InitializeComponent()
		{
			this.comPortUpDown = new System.Windows.Forms.NumericUpDown();
			this.comPortUpDown.Minimum = 1;
			this.comPortUpDown.Maximum = 255;
			this.tempUnitComboBox = NewComboBox("All", "°C", "°F", "K");
			this.depthUnitComboBox = NewComboBox("All", "m", "ft", "psi");
			this.batteryUnitComboBox = NewComboBox("All", "Volt", "Percent");
			this.yearDigitsComboBox = NewComboBox("2", "4");
			this.dateSeparatorComboBox = NewComboBox("System", "None", "Slash (/)", "Dot (.)");
			this.dateOrderComboBox = NewComboBox("System", "Y M D", "D M Y", "M D Y");
			this.logFileFormatComboBox = NewComboBox("TXT", "CSV");
			AddRow("COM port", this.comPortUpDown);
			AddRow("Temperature", this.tempUnitComboBox);
			AddRow("Depth", this.depthUnitComboBox);
			AddRow("Battery", this.batteryUnitComboBox);
			AddRow("Year digits", this.yearDigitsComboBox);
			AddRow("Date separator", this.dateSeparatorComboBox);
			AddRow("Date order", this.dateOrderComboBox);
			AddRow("Log file format", this.logFileFormatComboBox);
			this.saveButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.saveButton.Location = new System.Drawing.Point(4, 8 + 28 * row);
			this.saveButton.Size = new System.Drawing.Size(112, 24);
			this.saveButton.TabIndex = row;
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(124, 8 + 28 * row);
			this.cancelButton.Size = new System.Drawing.Size(112, 24);
			this.cancelButton.TabIndex = row + 1;
			this.cancelButton.Text = "Cancel";
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(240, 40 + 28 * row);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Options";
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			globalOptions.COM_Nr = (int)comPortUpDown.Value;
			globalOptions.preferred_temp_unit = tempUnitComboBox.SelectedIndex;
			globalOptions.preferred_depth_unit = depthUnitComboBox.SelectedIndex;
			globalOptions.preferred_battery_unit = batteryUnitComboBox.SelectedIndex;
			// The inverse of the constructor's mapping: index 0 gives 2, anything else gives 4.
			globalOptions.HL_year_digits = (yearDigitsComboBox.SelectedIndex == 0) ? 2 : 4;
			globalOptions.HL_date_separator = dateSeparatorComboBox.SelectedIndex;
			globalOptions.HL_date_order = dateOrderComboBox.SelectedIndex;
			globalOptions.log_file_format = logFileFormatComboBox.SelectedIndex + 1;
			globalOptions.WriteOptionsToRegistry();
			// Setting DialogResult closes the modal form and reports OK to the caller.
			this.DialogResult = DialogResult.OK;
		}
	}
}
