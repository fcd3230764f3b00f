using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// Downloads the chosen scans of a log file, shows the file as it will be written (header and
	/// rows in the configured TXT or CSV layout) and saves it to a file the user picks. Start and
	/// end 0 download the whole file.
	/// </summary>
	public class TLogFilePreviewForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ListBox previewListBox;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.Timer startTimer;

		private TSelvenorSonde sonde;
		private byte FileNr;
		private int StartScan;
		private int EndScan;
		private bool Downloading;
		private ArrayList Lines;

		public TLogFilePreviewForm(TSelvenorSonde sonde, byte FileNr, int StartScan, int EndScan)
		{
			InitializeComponent();
			this.sonde = sonde;
			this.FileNr = FileNr;
			this.StartScan = StartScan;
			this.EndScan = EndScan;
			this.Text = sonde.LogStatusFiles[FileNr].FileName;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.previewListBox = new System.Windows.Forms.ListBox();
			this.saveButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.startTimer = new System.Windows.Forms.Timer();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 8);
			this.progressBar.Size = new System.Drawing.Size(224, 16);
			// 
			// previewListBox
			// 
			this.previewListBox.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular);
			this.previewListBox.HorizontalScrollbar = true;
			this.previewListBox.Location = new System.Drawing.Point(0, 32);
			this.previewListBox.Size = new System.Drawing.Size(240, 200);
			// 
			// saveButton
			// 
			this.saveButton.Enabled = false;
			this.saveButton.Location = new System.Drawing.Point(8, 238);
			this.saveButton.Size = new System.Drawing.Size(76, 26);
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(156, 238);
			this.cancelButton.Size = new System.Drawing.Size(76, 26);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// startTimer
			// 
			this.startTimer.Interval = 100;
			this.startTimer.Tick += new System.EventHandler(this.startTimer_Tick);
			// 
			// TLogFilePreviewForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.previewListBox);
			this.Controls.Add(this.progressBar);
			this.Load += new System.EventHandler(this.TLogFilePreviewForm_Load);
		}

		private void TLogFilePreviewForm_Load(object sender, System.EventArgs e)
		{
			// The download starts from a timer, so the form, its progress bar and Cancel are on
			// screen while DownloadLogFile runs.
			startTimer.Enabled = true;
		}

		private void startTimer_Tick(object sender, System.EventArgs e)
		{
			bool emptyFile = true;

			startTimer.Enabled = false;
			Downloading = true;
			bool complete = sonde.DownloadLogFile(FileNr, progressBar, StartScan, EndScan);
			Downloading = false;
			// An incomplete download leaves empty lines behind, so nothing is shown then.
			if (!complete)
			{
				if (!sonde.cancelLogFileDownload)
				{
					MessageBox.Show("Download failed", sonde.globalOptions.GetResString("Error", "", ""));
				}
				this.Close();
				return;
			}
			progressBar.Value = progressBar.Maximum;
			Lines = sonde.GetLogFileAsArrayList(FileNr, (byte)sonde.globalOptions.log_file_format, ref emptyFile);
			previewListBox.BeginUpdate();
			foreach (string line in Lines)
			{
				previewListBox.Items.Add(line);
			}
			previewListBox.EndUpdate();
			saveButton.Enabled = true;
			cancelButton.Text = "Close";
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// During the download the button only asks DownloadLogFile to stop; the tick handler
			// then closes the form.
			if (Downloading)
			{
				sonde.cancelLogFileDownload = true;
			}
			else
			{
				this.Close();
			}
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			// Ask user where to save the file, default name is the log file's name
			saveFileDialog.InitialDirectory = sonde.globalOptions.appPath;
			if (sonde.globalOptions.log_file_format == 1)
			{
				saveFileDialog.Filter = "TXT (*.txt)|*.txt";
				saveFileDialog.DefaultExt = "txt";
			}
			else
			{
				saveFileDialog.Filter = "CSV (*.csv)|*.csv";
				saveFileDialog.DefaultExt = "csv";
			}
			saveFileDialog.FileName = sonde.LogStatusFiles[FileNr].FileName;

			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				SaveToFile(saveFileDialog.FileName);
				Cursor.Current = Cursors.Default;
			}
		}

		private void SaveToFile(string fname)
		{
			StreamWriter sw = File.CreateText(fname);
			foreach (string line in Lines)
			{
				sw.WriteLine(line);
			}
			sw.Close();
		}
	}
}
