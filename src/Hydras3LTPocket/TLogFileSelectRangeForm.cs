/*
 * A dialog lets the user pick either the whole logged file or a time window within it, then opens
 * TLogFilePreviewForm with a start and end scan index. The constructor builds the date pickers and
 * time lists, preloads the stored start and end times, and warns when the recorded data ends
 * early. okButton_Click turns the chosen window into indices by dividing elapsed seconds by the
 * interval and clamping the results to the stored range and the file size. When the time-range
 * option is not checked, both indices stay 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Summary description for LogFileSelectRangeForm.
	/// </summary>
	public class TLogFileSelectRangeForm : System.Windows.Forms.Form
	{
		#region "Window specific items"
		private System.Windows.Forms.RadioButton completeRadioButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label startpickerPlaceHolder;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label stoppickerPlaceHolder;
		private System.Windows.Forms.ComboBox stopSecondComboBox;
		private System.Windows.Forms.ComboBox stopMinuteComboBox;
		private System.Windows.Forms.ComboBox stopHourComboBox;
		private System.Windows.Forms.ComboBox startSecondComboBox;
		private System.Windows.Forms.ComboBox startMinuteComboBox;
		private System.Windows.Forms.ComboBox startHourComboBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.RadioButton timerangeRadioButton;

		#endregion

		#region "Picker"
		/// <summary>StartPicker</summary>
		DateTimePickerControl.DateTimePicker startpicker;

		/// <summary>StopPicker</summary>
		DateTimePickerControl.DateTimePicker stoppicker;
		#endregion

		/// <summary>
		/// Index into sonde.LogStatusFiles; that entry's FileSizeScans gives the upper bound for
		/// both indices.
		/// </summary>
		private byte FileNr;
		private TSelvenorSonde sonde;


		// im Flash Datenspeicher hinterlegter Startzeitpunkt
		private DateTime StartDT;
		// im Flash Datenspeicher hinterlegter Endzeitpunkt (entsprechend der Kalibrierung)
		private DateTime EndDT;
		// tatsächlicher letzterbeobachteter Zeitpunkt im Datenbereich, i.d.R. > EndDT
		private DateTime LastScanDT;
		// Datenintervall in Sekunden
		private int interval;
		// entspricht der geschätzten Anzahl Datensätze
		private uint ScanCount;

		#region "Select the file's startindex and stopindex"

		/// <summary>
		/// SDT and EDT are the stored start and end times, and EDT2 is the last observed scan time.
		/// The interval is in seconds and is the divisor for every index calculation.
		/// </summary>
		public TLogFileSelectRangeForm(TSelvenorSonde sonde, byte FileNr, DateTime SDT, DateTime EDT, int interval, DateTime EDT2, uint ScanCount)
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The picker copies the placeholder label's location and size and joins the same
			// parent, and then the label is removed, so its position still comes from the designer
			// resources.
			startpicker = new DateTimePickerControl.DateTimePicker();
			startpicker.Location = startpickerPlaceHolder.Location;
			startpicker.Size = startpickerPlaceHolder.Size;
			startpickerPlaceHolder.Parent.Controls.Add(startpicker);
			startpickerPlaceHolder.Parent.Controls.Remove(startpickerPlaceHolder);
			startpicker.Format = DateTimePickerControl.DateTimePickerFormat.Short;

			stoppicker = new DateTimePickerControl.DateTimePicker();
			stoppicker.Location = stoppickerPlaceHolder.Location;
			stoppicker.Size = stoppickerPlaceHolder.Size;
			stoppickerPlaceHolder.Parent.Controls.Add(stoppicker);
			stoppickerPlaceHolder.Parent.Controls.Remove(stoppickerPlaceHolder);
			stoppicker.Format = DateTimePickerControl.DateTimePickerFormat.Short;

			// Items are added in order from 0, so each SelectedIndex equals its numeric value.
			// Both the preload below and okButton_Click rely on this.
			for (int i = 0; i < 24; i++) {
				startHourComboBox.Items.Add( i.ToString().PadLeft(2, '0'));
			}
			for (int i = 0; i < 60; i++) {
				startMinuteComboBox.Items.Add( i.ToString().PadLeft(2, '0'));
			}
			for (int i = 0; i < 60; i++) {
				startSecondComboBox.Items.Add( i.ToString().PadLeft(2, '0'));
			}
			for (int i = 0; i< 24; i++) {
				stopHourComboBox.Items.Add( i.ToString().PadLeft(2, '0'));
			}
			for (int i = 0; i < 60; i++) {
				stopMinuteComboBox.Items.Add( i.ToString().PadLeft(2, '0'));
			}
			for (int i = 0; i < 60; i++) {
				stopSecondComboBox.Items.Add( i.ToString().PadLeft(2, '0'));
			}
			
			startpicker.Value = SDT;
			startHourComboBox.SelectedIndex = SDT.Hour;
			startMinuteComboBox.SelectedIndex = SDT.Minute;
			startSecondComboBox.SelectedIndex = SDT.Second;
			
			stoppicker.Value = EDT;
			stopHourComboBox.SelectedIndex = EDT.Hour;
			stopMinuteComboBox.SelectedIndex = EDT.Minute;
			stopSecondComboBox.SelectedIndex = EDT.Second;
			
			this.FileNr = FileNr;
			this.sonde = sonde;
			StartDT = SDT;
			EndDT = EDT;
			LastScanDT = EDT2;
			this.interval = interval;
			this.ScanCount = ScanCount;

			// The warning shows when the last scan falls more than half an interval before EndDT.
			// With interval 60 and EndDT 12:00:00 the threshold is 11:59:30, so a last scan at
			// 11:59:00 triggers it. The halving is integer division, so interval 5 gives -2
			// seconds.
			if (LastScanDT < EndDT.AddSeconds(-interval / 2))
			{
				// The two resource strings are joined by CR LF, and the second one receives EndDT
				// as text.
				System.Windows.Forms.MessageBox.Show(
					sonde.globalOptions.GetResString("LogEndWarning", "", "") + Convert.ToChar(13).ToString() + Convert.ToChar(10).ToString() +
					sonde.globalOptions.GetResString("LogEndWarning2", EndDT.ToString(), ""),
					sonde.globalOptions.GetResString("Warning", "", ""),
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Exclamation,
					System.Windows.Forms.MessageBoxDefaultButton.Button1);
			}
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}
		
		#region "Windows Form Designer generated code"
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TLogFileSelectRangeForm));
			this.completeRadioButton = new System.Windows.Forms.RadioButton();
			this.timerangeRadioButton = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.startpickerPlaceHolder = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.stoppickerPlaceHolder = new System.Windows.Forms.Label();
			this.stopSecondComboBox = new System.Windows.Forms.ComboBox();
			this.stopMinuteComboBox = new System.Windows.Forms.ComboBox();
			this.stopHourComboBox = new System.Windows.Forms.ComboBox();
			this.startSecondComboBox = new System.Windows.Forms.ComboBox();
			this.startMinuteComboBox = new System.Windows.Forms.ComboBox();
			this.startHourComboBox = new System.Windows.Forms.ComboBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			// 
			// completeRadioButton
			// 
			this.completeRadioButton.Checked = true;
			this.completeRadioButton.Enabled = ((bool)(resources.GetObject("completeRadioButton.Enabled")));
			this.completeRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("completeRadioButton.Font")));
			this.completeRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("completeRadioButton.Location")));
			this.completeRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("completeRadioButton.Size")));
			this.completeRadioButton.Text = resources.GetString("completeRadioButton.Text");
			this.completeRadioButton.Visible = ((bool)(resources.GetObject("completeRadioButton.Visible")));
			// 
			// timerangeRadioButton
			// 
			this.timerangeRadioButton.Enabled = ((bool)(resources.GetObject("timerangeRadioButton.Enabled")));
			this.timerangeRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("timerangeRadioButton.Font")));
			this.timerangeRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("timerangeRadioButton.Location")));
			this.timerangeRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("timerangeRadioButton.Size")));
			this.timerangeRadioButton.Text = resources.GetString("timerangeRadioButton.Text");
			this.timerangeRadioButton.Visible = ((bool)(resources.GetObject("timerangeRadioButton.Visible")));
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
			// startpickerPlaceHolder
			// 
			this.startpickerPlaceHolder.Enabled = ((bool)(resources.GetObject("startpickerPlaceHolder.Enabled")));
			this.startpickerPlaceHolder.Font = ((System.Drawing.Font)(resources.GetObject("startpickerPlaceHolder.Font")));
			this.startpickerPlaceHolder.Location = ((System.Drawing.Point)(resources.GetObject("startpickerPlaceHolder.Location")));
			this.startpickerPlaceHolder.Size = ((System.Drawing.Size)(resources.GetObject("startpickerPlaceHolder.Size")));
			this.startpickerPlaceHolder.Text = resources.GetString("startpickerPlaceHolder.Text");
			this.startpickerPlaceHolder.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("startpickerPlaceHolder.TextAlign")));
			this.startpickerPlaceHolder.Visible = ((bool)(resources.GetObject("startpickerPlaceHolder.Visible")));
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
			// stoppickerPlaceHolder
			// 
			this.stoppickerPlaceHolder.Enabled = ((bool)(resources.GetObject("stoppickerPlaceHolder.Enabled")));
			this.stoppickerPlaceHolder.Font = ((System.Drawing.Font)(resources.GetObject("stoppickerPlaceHolder.Font")));
			this.stoppickerPlaceHolder.Location = ((System.Drawing.Point)(resources.GetObject("stoppickerPlaceHolder.Location")));
			this.stoppickerPlaceHolder.Size = ((System.Drawing.Size)(resources.GetObject("stoppickerPlaceHolder.Size")));
			this.stoppickerPlaceHolder.Text = resources.GetString("stoppickerPlaceHolder.Text");
			this.stoppickerPlaceHolder.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("stoppickerPlaceHolder.TextAlign")));
			this.stoppickerPlaceHolder.Visible = ((bool)(resources.GetObject("stoppickerPlaceHolder.Visible")));
			// 
			// stopSecondComboBox
			// 
			this.stopSecondComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.stopSecondComboBox.Enabled = ((bool)(resources.GetObject("stopSecondComboBox.Enabled")));
			this.stopSecondComboBox.Font = ((System.Drawing.Font)(resources.GetObject("stopSecondComboBox.Font")));
			this.stopSecondComboBox.Location = ((System.Drawing.Point)(resources.GetObject("stopSecondComboBox.Location")));
			this.stopSecondComboBox.Size = ((System.Drawing.Size)(resources.GetObject("stopSecondComboBox.Size")));
			this.stopSecondComboBox.Text = resources.GetString("stopSecondComboBox.Text");
			this.stopSecondComboBox.Visible = ((bool)(resources.GetObject("stopSecondComboBox.Visible")));
			// 
			// stopMinuteComboBox
			// 
			this.stopMinuteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.stopMinuteComboBox.Enabled = ((bool)(resources.GetObject("stopMinuteComboBox.Enabled")));
			this.stopMinuteComboBox.Font = ((System.Drawing.Font)(resources.GetObject("stopMinuteComboBox.Font")));
			this.stopMinuteComboBox.Location = ((System.Drawing.Point)(resources.GetObject("stopMinuteComboBox.Location")));
			this.stopMinuteComboBox.Size = ((System.Drawing.Size)(resources.GetObject("stopMinuteComboBox.Size")));
			this.stopMinuteComboBox.Text = resources.GetString("stopMinuteComboBox.Text");
			this.stopMinuteComboBox.Visible = ((bool)(resources.GetObject("stopMinuteComboBox.Visible")));
			// 
			// stopHourComboBox
			// 
			this.stopHourComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.stopHourComboBox.Enabled = ((bool)(resources.GetObject("stopHourComboBox.Enabled")));
			this.stopHourComboBox.Font = ((System.Drawing.Font)(resources.GetObject("stopHourComboBox.Font")));
			this.stopHourComboBox.Location = ((System.Drawing.Point)(resources.GetObject("stopHourComboBox.Location")));
			this.stopHourComboBox.Size = ((System.Drawing.Size)(resources.GetObject("stopHourComboBox.Size")));
			this.stopHourComboBox.Text = resources.GetString("stopHourComboBox.Text");
			this.stopHourComboBox.Visible = ((bool)(resources.GetObject("stopHourComboBox.Visible")));
			// 
			// startSecondComboBox
			// 
			this.startSecondComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.startSecondComboBox.Enabled = ((bool)(resources.GetObject("startSecondComboBox.Enabled")));
			this.startSecondComboBox.Font = ((System.Drawing.Font)(resources.GetObject("startSecondComboBox.Font")));
			this.startSecondComboBox.Location = ((System.Drawing.Point)(resources.GetObject("startSecondComboBox.Location")));
			this.startSecondComboBox.Size = ((System.Drawing.Size)(resources.GetObject("startSecondComboBox.Size")));
			this.startSecondComboBox.Text = resources.GetString("startSecondComboBox.Text");
			this.startSecondComboBox.Visible = ((bool)(resources.GetObject("startSecondComboBox.Visible")));
			// 
			// startMinuteComboBox
			// 
			this.startMinuteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.startMinuteComboBox.Enabled = ((bool)(resources.GetObject("startMinuteComboBox.Enabled")));
			this.startMinuteComboBox.Font = ((System.Drawing.Font)(resources.GetObject("startMinuteComboBox.Font")));
			this.startMinuteComboBox.Location = ((System.Drawing.Point)(resources.GetObject("startMinuteComboBox.Location")));
			this.startMinuteComboBox.Size = ((System.Drawing.Size)(resources.GetObject("startMinuteComboBox.Size")));
			this.startMinuteComboBox.Text = resources.GetString("startMinuteComboBox.Text");
			this.startMinuteComboBox.Visible = ((bool)(resources.GetObject("startMinuteComboBox.Visible")));
			// 
			// startHourComboBox
			// 
			this.startHourComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.startHourComboBox.Enabled = ((bool)(resources.GetObject("startHourComboBox.Enabled")));
			this.startHourComboBox.Font = ((System.Drawing.Font)(resources.GetObject("startHourComboBox.Font")));
			this.startHourComboBox.Location = ((System.Drawing.Point)(resources.GetObject("startHourComboBox.Location")));
			this.startHourComboBox.Size = ((System.Drawing.Size)(resources.GetObject("startHourComboBox.Size")));
			this.startHourComboBox.Text = resources.GetString("startHourComboBox.Text");
			this.startHourComboBox.Visible = ((bool)(resources.GetObject("startHourComboBox.Visible")));
			// 
			// okButton
			// 
			this.okButton.Enabled = ((bool)(resources.GetObject("okButton.Enabled")));
			this.okButton.Font = ((System.Drawing.Font)(resources.GetObject("okButton.Font")));
			this.okButton.Location = ((System.Drawing.Point)(resources.GetObject("okButton.Location")));
			this.okButton.Size = ((System.Drawing.Size)(resources.GetObject("okButton.Size")));
			this.okButton.Text = resources.GetString("okButton.Text");
			this.okButton.Visible = ((bool)(resources.GetObject("okButton.Visible")));
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Enabled = ((bool)(resources.GetObject("cancelButton.Enabled")));
			this.cancelButton.Font = ((System.Drawing.Font)(resources.GetObject("cancelButton.Font")));
			this.cancelButton.Location = ((System.Drawing.Point)(resources.GetObject("cancelButton.Location")));
			this.cancelButton.Size = ((System.Drawing.Size)(resources.GetObject("cancelButton.Size")));
			this.cancelButton.Text = resources.GetString("cancelButton.Text");
			this.cancelButton.Visible = ((bool)(resources.GetObject("cancelButton.Visible")));
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// TLogFileSelectRangeForm
			// 
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.stopSecondComboBox);
			this.Controls.Add(this.stopMinuteComboBox);
			this.Controls.Add(this.stopHourComboBox);
			this.Controls.Add(this.startSecondComboBox);
			this.Controls.Add(this.startMinuteComboBox);
			this.Controls.Add(this.startHourComboBox);
			this.Controls.Add(this.stoppickerPlaceHolder);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.startpickerPlaceHolder);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.timerangeRadioButton);
			this.Controls.Add(this.completeRadioButton);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));

		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			int hours;
			int minutes;
			int seconds;
			int StartIndex = 0;
			int EndIndex = 0;
			DateTime SelStartDT, SelEndDT;
			TimeSpan ts;
			int FSize;
			TLogFilePreviewForm previewForm;


			if (timerangeRadioButton.Checked) {
				hours = startHourComboBox.SelectedIndex;
				minutes = startMinuteComboBox.SelectedIndex;
				seconds = startSecondComboBox.SelectedIndex;
				// The combined value is seconds after midnight and is added to the picker's date,
				// because .Date drops the picker's own time part.
				seconds = hours * 3600 + minutes * 60 + seconds;
				SelStartDT = startpicker.Value.Date.AddSeconds(seconds);

				hours = stopHourComboBox.SelectedIndex;
				minutes = stopMinuteComboBox.SelectedIndex;
				seconds = stopSecondComboBox.SelectedIndex;
				seconds = hours * 3600 + minutes * 60 + seconds;
				SelEndDT = stoppicker.Value.Date.AddSeconds(seconds);

				// The selection is clipped to the stored StartDT..EndDT range before it is
				// converted.
				if (SelStartDT < StartDT) {
					SelStartDT = StartDT;
				}

				if (SelEndDT > EndDT) {
					SelEndDT = EndDT;
				}

				ts = SelStartDT - StartDT;
				FSize = (int)sonde.LogStatusFiles[FileNr].FileSizeScans;
				// For example, StartDT 10:00:00, a selected start of 10:05:00 and interval 60 give
				// 300/60 = 5. Math.Round uses banker's rounding by default.
				StartIndex = (int)System.Math.Round(ts.TotalSeconds / interval);
				if (StartIndex < 0) {
					StartIndex = 0;
				}
				if (StartIndex > FSize - 1) {
					StartIndex = FSize - 1;
				}

				ts = SelEndDT - SelStartDT;
				// The end index is counted from StartIndex. Continuing the example, with an end of
				// 10:20:00 the span is 900 s, so 5 + 15 = 20. It is then capped at FSize-1 and
				// raised to StartIndex if lower.
				EndIndex = (int)System.Math.Round(StartIndex + ts.TotalSeconds / interval);

				if (EndIndex > FSize - 1) {
					EndIndex = FSize - 1;
				}
				if (EndIndex < StartIndex) {
					EndIndex = StartIndex;
				}
			}

			// The preview runs modally and is disposed afterward, and then this dialog closes.
			previewForm = new TLogFilePreviewForm(sonde, FileNr, StartIndex, EndIndex);
			previewForm.ShowDialog();
			previewForm.Dispose();

			this.Close();
		}

		/// <summary>
		/// Closes without opening the preview.
		/// </summary>
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

	}

}
