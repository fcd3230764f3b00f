//
// This form display the the list of logfiles and presents buttons that
// allow new, edit, delete, enable/disable and download to be performed.
//

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	public class TLogFileForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each item is a TLogStatusFileRec object, so the list shows the record's ToString text,
		/// and FileNameExists compares names against that same text.
		/// </summary>
		private System.Windows.Forms.ListBox logFileListBox;
		private System.Windows.Forms.Button newButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button downloadButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label createdLabel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label sizeLabel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label memoryLeftLabel;

		/// <summary>
		/// Every device command and the cached log status tables (LogStatus, LogStatusFiles,
		/// LogFileSetups) are reached through this object, which is shared with the setup and range
		/// forms opened from here.
		/// </summary>
		private TSelvenorSonde sonde;
		/// <summary>
		/// Mirrors bit 128 of the selected record's LogFileTypeStatus. It is reset to false
		/// whenever nothing is selected.
		/// </summary>
		private bool LogFileDisabled;
		/// <summary>
		/// The record that is currently selected, or null. Every action button is enabled from it,
		/// and each click handler returns early while it is null.
		/// </summary>
		private TLogStatusFileRec LogStatusFile;
		private System.Windows.Forms.Button editButton;
		private System.Windows.Forms.Button toggleStatusButton;
		private System.Windows.Forms.MainMenu mainMenu;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
        /// <summary>
        /// Assigned only by editButton_Click and disposed right after its dialog closes.
        /// </summary>
        TLogFileSetupForm LogFileSetupForm;
#region LogFileForm.cs
        public TLogFileForm(TSelvenorSonde sonde): base()
        {
            InitializeComponent( );
            this.sonde = sonde;
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
#endregion

#region Windows Form Designer generated code
        /// <summary>
        /// Every layout, font, visibility and caption value is read from the form's resources by a
        /// key made of the control name and property. The handlers wired here drive all of the
        /// form's behaviour.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TLogFileForm));
            this.logFileListBox = new System.Windows.Forms.ListBox();
            this.newButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.downloadButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.createdLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.sizeLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.memoryLeftLabel = new System.Windows.Forms.Label();
            this.editButton = new System.Windows.Forms.Button();
            this.toggleStatusButton = new System.Windows.Forms.Button();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
            // 
            // logFileListBox
            // 
            this.logFileListBox.Enabled = ((bool)(resources.GetObject("logFileListBox.Enabled")));
            this.logFileListBox.Font = ((System.Drawing.Font)(resources.GetObject("logFileListBox.Font")));
            this.logFileListBox.Location = ((System.Drawing.Point)(resources.GetObject("logFileListBox.Location")));
            this.logFileListBox.Size = ((System.Drawing.Size)(resources.GetObject("logFileListBox.Size")));
            this.logFileListBox.Visible = ((bool)(resources.GetObject("logFileListBox.Visible")));
            this.logFileListBox.SelectedIndexChanged += new System.EventHandler(this.logFileListBox_SelectedIndexChanged);
            // 
            // newButton
            // 
            this.newButton.Enabled = ((bool)(resources.GetObject("newButton.Enabled")));
            this.newButton.Font = ((System.Drawing.Font)(resources.GetObject("newButton.Font")));
            this.newButton.Location = ((System.Drawing.Point)(resources.GetObject("newButton.Location")));
            this.newButton.Size = ((System.Drawing.Size)(resources.GetObject("newButton.Size")));
            this.newButton.Text = resources.GetString("newButton.Text");
            this.newButton.Visible = ((bool)(resources.GetObject("newButton.Visible")));
            this.newButton.Click += new System.EventHandler(this.newButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Enabled = ((bool)(resources.GetObject("deleteButton.Enabled")));
            this.deleteButton.Font = ((System.Drawing.Font)(resources.GetObject("deleteButton.Font")));
            this.deleteButton.Location = ((System.Drawing.Point)(resources.GetObject("deleteButton.Location")));
            this.deleteButton.Size = ((System.Drawing.Size)(resources.GetObject("deleteButton.Size")));
            this.deleteButton.Text = resources.GetString("deleteButton.Text");
            this.deleteButton.Visible = ((bool)(resources.GetObject("deleteButton.Visible")));
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // downloadButton
            // 
            this.downloadButton.Enabled = ((bool)(resources.GetObject("downloadButton.Enabled")));
            this.downloadButton.Font = ((System.Drawing.Font)(resources.GetObject("downloadButton.Font")));
            this.downloadButton.Location = ((System.Drawing.Point)(resources.GetObject("downloadButton.Location")));
            this.downloadButton.Size = ((System.Drawing.Size)(resources.GetObject("downloadButton.Size")));
            this.downloadButton.Text = resources.GetString("downloadButton.Text");
            this.downloadButton.Visible = ((bool)(resources.GetObject("downloadButton.Visible")));
            this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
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
            // statusLabel
            // 
            this.statusLabel.Enabled = ((bool)(resources.GetObject("statusLabel.Enabled")));
            this.statusLabel.Font = ((System.Drawing.Font)(resources.GetObject("statusLabel.Font")));
            this.statusLabel.Location = ((System.Drawing.Point)(resources.GetObject("statusLabel.Location")));
            this.statusLabel.Size = ((System.Drawing.Size)(resources.GetObject("statusLabel.Size")));
            this.statusLabel.Text = resources.GetString("statusLabel.Text");
            this.statusLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("statusLabel.TextAlign")));
            this.statusLabel.Visible = ((bool)(resources.GetObject("statusLabel.Visible")));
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
            // createdLabel
            // 
            this.createdLabel.Enabled = ((bool)(resources.GetObject("createdLabel.Enabled")));
            this.createdLabel.Font = ((System.Drawing.Font)(resources.GetObject("createdLabel.Font")));
            this.createdLabel.Location = ((System.Drawing.Point)(resources.GetObject("createdLabel.Location")));
            this.createdLabel.Size = ((System.Drawing.Size)(resources.GetObject("createdLabel.Size")));
            this.createdLabel.Text = resources.GetString("createdLabel.Text");
            this.createdLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("createdLabel.TextAlign")));
            this.createdLabel.Visible = ((bool)(resources.GetObject("createdLabel.Visible")));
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
            // sizeLabel
            // 
            this.sizeLabel.Enabled = ((bool)(resources.GetObject("sizeLabel.Enabled")));
            this.sizeLabel.Font = ((System.Drawing.Font)(resources.GetObject("sizeLabel.Font")));
            this.sizeLabel.Location = ((System.Drawing.Point)(resources.GetObject("sizeLabel.Location")));
            this.sizeLabel.Size = ((System.Drawing.Size)(resources.GetObject("sizeLabel.Size")));
            this.sizeLabel.Text = resources.GetString("sizeLabel.Text");
            this.sizeLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("sizeLabel.TextAlign")));
            this.sizeLabel.Visible = ((bool)(resources.GetObject("sizeLabel.Visible")));
            // 
            // label4
            // 
            this.label4.Enabled = ((bool)(resources.GetObject("label4.Enabled")));
            this.label4.Font = ((System.Drawing.Font)(resources.GetObject("label4.Font")));
            this.label4.Location = ((System.Drawing.Point)(resources.GetObject("label4.Location")));
            this.label4.Size = ((System.Drawing.Size)(resources.GetObject("label4.Size")));
            this.label4.Text = resources.GetString("label4.Text");
            this.label4.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label4.TextAlign")));
            this.label4.Visible = ((bool)(resources.GetObject("label4.Visible")));
            // 
            // memoryLeftLabel
            // 
            this.memoryLeftLabel.Enabled = ((bool)(resources.GetObject("memoryLeftLabel.Enabled")));
            this.memoryLeftLabel.Font = ((System.Drawing.Font)(resources.GetObject("memoryLeftLabel.Font")));
            this.memoryLeftLabel.Location = ((System.Drawing.Point)(resources.GetObject("memoryLeftLabel.Location")));
            this.memoryLeftLabel.Size = ((System.Drawing.Size)(resources.GetObject("memoryLeftLabel.Size")));
            this.memoryLeftLabel.Text = resources.GetString("memoryLeftLabel.Text");
            this.memoryLeftLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("memoryLeftLabel.TextAlign")));
            this.memoryLeftLabel.Visible = ((bool)(resources.GetObject("memoryLeftLabel.Visible")));
            // 
            // editButton
            // 
            this.editButton.Enabled = ((bool)(resources.GetObject("editButton.Enabled")));
            this.editButton.Font = ((System.Drawing.Font)(resources.GetObject("editButton.Font")));
            this.editButton.Location = ((System.Drawing.Point)(resources.GetObject("editButton.Location")));
            this.editButton.Size = ((System.Drawing.Size)(resources.GetObject("editButton.Size")));
            this.editButton.Text = resources.GetString("editButton.Text");
            this.editButton.Visible = ((bool)(resources.GetObject("editButton.Visible")));
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // toggleStatusButton
            // 
            this.toggleStatusButton.Enabled = ((bool)(resources.GetObject("toggleStatusButton.Enabled")));
            this.toggleStatusButton.Font = ((System.Drawing.Font)(resources.GetObject("toggleStatusButton.Font")));
            this.toggleStatusButton.Location = ((System.Drawing.Point)(resources.GetObject("toggleStatusButton.Location")));
            this.toggleStatusButton.Size = ((System.Drawing.Size)(resources.GetObject("toggleStatusButton.Size")));
            this.toggleStatusButton.Text = resources.GetString("toggleStatusButton.Text");
            this.toggleStatusButton.Visible = ((bool)(resources.GetObject("toggleStatusButton.Visible")));
            this.toggleStatusButton.Click += new System.EventHandler(this.toggleStatusButton_Click);
            // 
            // TLogFileForm
            // 
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.toggleStatusButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.memoryLeftLabel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.sizeLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.createdLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.downloadButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.newButton);
            this.Controls.Add(this.logFileListBox);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Menu = this.mainMenu;
            this.Text = resources.GetString("$this.Text");
            this.Visible = ((bool)(resources.GetObject("$this.Visible")));
            this.Load += new System.EventHandler(this.TLogFileForm_Load);
        }
#endregion

        /// <summary>
        /// The list is filled first, then the selection handler runs with null arguments. Nothing
        /// is selected yet, so it sets the status texts and disables the buttons that need a file.
        /// </summary>
        private void TLogFileForm_Load(object sender, System.EventArgs e)
		{
            Cursor.Current = Cursors.WaitCursor;
            UpdateLogFileList();
            logFileListBox_SelectedIndexChanged( null, null );
            Cursor.Current = Cursors.Default;
		}

        /// <summary>
        /// Status is fetched from the device only when sonde reports it is not loaded. Callers that
        /// need fresh data set LogStatusLoaded to false first; otherwise the list is rebuilt from
        /// the cached records.
        /// </summary>
        private void UpdateLogFileList()
        {
            if (sonde.LogStatusLoaded == false)
            {
                sonde.GetAllLogStatus();
            }

            logFileListBox.Items.Clear();
            // Slots are 1-based, so for a LoggingFilesCount of 3 the list receives
            // LogStatusFiles[1], [2] and [3], and slot 0 is never shown.
            for (int I = 1; I <= sonde.LogStatus.LoggingFilesCount; I++)
            {
                logFileListBox.Items.Add(sonde.LogStatusFiles[I]);
            }
        }

		private void logFileListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // SelectedItem is null while the list is empty, before any pick, and when the handler
            // is called directly after the list was rebuilt.
            if (logFileListBox.SelectedItem == null) 
            {
                LogStatusFile = null;
                LogFileDisabled = false;
            }
            else
            {
                LogStatusFile = logFileListBox.SelectedItem as TLogStatusFileRec;
                // Bit 128 marks a disabled file. For example, a status of 0x83 gives true and 0x03
                // gives false.
                LogFileDisabled = ((LogStatusFile.LogFileTypeStatus & 128) != 0);
            }
            ShowLogFileStatus();
		}

        /// <summary>
        /// Status and toggle texts come from the resource strings. The detail labels update only
        /// when a record is selected, so with no selection they keep their previous text.
        /// </summary>
        private void ShowLogFileStatus()
        {
            if (LogFileDisabled)
            {
                statusLabel.Text = sonde.globalOptions.GetResString( "Disabled", "", "");
                toggleStatusButton.Text = sonde.globalOptions.GetResString( "ToEnable", "", "");
            }
            else
            {
                statusLabel.Text = sonde.globalOptions.GetResString( "Enabled", "", "");
                toggleStatusButton.Text = sonde.globalOptions.GetResString( "ToDisable", "", "");
            }

            if (LogStatusFile != null)
            {
                createdLabel.Text = ToolClass.UnixTimeToDateTime( LogStatusFile.SetupDT).ToString();
                // Shows bytes and scans together; for example, 2048 bytes holding 128 scans
                // displays "2048/128".
                sizeLabel.Text = LogStatusFile.FileSizeBytes + "/" + LogStatusFile.FileSizeScans;
                memoryLeftLabel.Text = sonde.LogStatus.MemoryLifeLeft.ToString();
            }

            toggleStatusButton.Enabled = ( LogStatusFile != null );
            deleteButton.Enabled =       ( LogStatusFile != null );
            // Download needs at least one scan, which also keeps the scan count above zero in
            // downloadButton_Click.
            downloadButton.Enabled =     ( LogStatusFile != null ) && ( LogStatusFile.FileSizeScans != 0);
            // Editing is allowed only while the file is disabled.
            editButton.Enabled =         ( LogStatusFile != null ) && LogFileDisabled;
        }

        /// <summary>
        /// The comparison ignores case and checks every item without stopping early, so any match
        /// anywhere makes the result true.
        /// </summary>
        private bool FileNameExists( string name )
        {
            bool result = false;
            for (int I = 0; I < logFileListBox.Items.Count; I++)
            {
                if (logFileListBox.Items[I].ToString().ToUpper() == name.ToUpper())
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// The flow is: refuse in demo mode or below login level 2, propose a free name, ask the
        /// user for a name, create the file on the device, reload the list, then open the setup
        /// form for the new slot.
        /// </summary>
        private void newButton_Click(object sender, System.EventArgs e)
		{
            if (sonde.globalOptions.demoMode == true)
            {
                MessageBox.Show( sonde.globalOptions.GetResString( "NotInDemoMode", "", ""));
                return;
            }

            if (sonde.LoginLevel < 2)
            {
                MessageBox.Show( sonde.globalOptions.GetResString( "NeedLevel", "2", ""));
                return;
            }

            string newFileName;
            byte newIndex = 0;
            newFileName = sonde.globalOptions.GetResString("NewLogFile", "", "");
            // The base resource name is tried first, then the base followed by 1, 2 and so on. If
            // the base and base1 already exist, the proposal becomes base2.
            while (FileNameExists(newFileName) == true)
            {
                newIndex++;
                newFileName = sonde.globalOptions.GetResString( "NewLogFile", "", "") + (newIndex).ToString();
            }

			InputBox inputForm = new InputBox( sonde.globalOptions.GetResString( "NameOfLogFile", "", ""),
                                               newFileName,
                                               null,
                                               true );
			inputForm.ShowDialog();

            newFileName = inputForm.Result;
            inputForm.Dispose();
            // Turns off the device's soft input panel after the dialog closes.
            inputPanel.Enabled = false;

            // A cancelled dialog or a blank name leaves the device unchanged.
            if ((newFileName == "") || (newFileName == null))
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            if (sonde.SetLogFileCreateFile( 4, newFileName))
            {
                // Clearing the flag makes UpdateLogFileList fetch status from the device again, so
                // the new file appears in the list.
                sonde.LogStatusLoaded = false;
                UpdateLogFileList();
                // newIndex is reused from here on to hold the slot found for the new file.
                newIndex = 0;

                // Finds the slot of the new file by exact name in slots 1 to 9. If no slot
                // matches, newIndex stays 0 and the setup form is skipped.
                for (int i = 1; i < 10; i++)
                {
                    if (sonde.LogStatusFiles[i] != null)
                    {
                        if( sonde.LogStatusFiles[i].FileName == newFileName)
                        {
                            newIndex = ( byte )i;
                        }
                    }
                }

                if (newIndex > 0)
                {
                    TLogFileSetupForm setupForm;
                    setupForm = new TLogFileSetupForm(sonde, newIndex);
                    Cursor.Current = Cursors.Default;
                    setupForm.ShowDialog();
                    setupForm.Dispose(); 
                    // Refreshes the labels and buttons from the list's current selection once
                    // setup is finished.
                    logFileListBox_SelectedIndexChanged(null, null);
                }
            }
            else
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show( sonde.globalOptions.GetResString("LogNotCreated", "", ""));
                this.logFileListBox_SelectedIndexChanged(null, null);
            }
            Cursor.Current = Cursors.Default;
        }

		/// <summary>
		/// The list entry is turned into a slot index through its handle before the setup form is
		/// opened for that slot.
		/// </summary>
		private void editButton_Click(object sender, System.EventArgs e)
		{
            if (sonde.LoginLevel < 2)
            {
                MessageBox.Show( sonde.globalOptions.GetResString( "NeedLevel", "2", ""));
                return;
            }

            if (LogStatusFile == null) 
            {
                return;
            }

            // LogFileSetups and LogStatusFiles are indexed by the file's slot, not by its handle.
            byte fileIndex = sonde.GetLogFileIndexFromHandle(LogStatusFile.FileHandle);

            LogFileSetupForm = new TLogFileSetupForm(sonde, fileIndex);
            LogFileSetupForm.ShowDialog();
            LogFileSetupForm.Dispose();
		}

		/// <summary>
		/// Download needs only login level 1, while new, edit, delete and toggle need level 2.
		/// </summary>
		private void downloadButton_Click(object sender, System.EventArgs e)
		{
            if (sonde.LoginLevel < 1)
            {
                MessageBox.Show( sonde.globalOptions.GetResString( "NeedLevel", "1", ""));
                return;
            }

            if (LogStatusFile == null)
            {
                return;
            }

            // Get the logfilehandle and find the index
            byte fileIndex = sonde.GetLogFileIndexFromHandle(LogStatusFile.FileHandle);

            Cursor.Current = Cursors.WaitCursor;
            // The setup is fetched before StartDT, StopDT and IntervalSeconds are read, so the
            // range form gets current values for this slot.
            sonde.GetLogFileSetup(fileIndex, true);
            DateTime minDT = sonde.LogFileSetups[fileIndex].StartDT;
            DateTime maxDT = sonde.LogFileSetups[fileIndex].StopDT;

            DateTime lastScanDT;
            int dlinterval = sonde.LogFileSetups[fileIndex].IntervalSeconds;
            uint dlscans = sonde.LogStatusFiles[fileIndex].FileSizeScans;
            // The last scan time is the start time plus (scans − 1) intervals. For example, a
            // start of 10:00 with 5 scans at 60 s gives 10:04.
            lastScanDT = minDT.AddSeconds( (long)(dlscans-1) * dlinterval);
            Cursor.Current = Cursors.Default;

            TLogFileSelectRangeForm selectRangeForm;
            // The range form receives the start, stop and computed last-scan times, the interval
            // and the scan count, and uses them to choose what to download.
            selectRangeForm = new TLogFileSelectRangeForm(sonde, fileIndex, minDT, maxDT, dlinterval, lastScanDT, dlscans);
            selectRangeForm.ShowDialog();
            selectRangeForm.Dispose();
		}

		private void deleteButton_Click(object sender, System.EventArgs e)
		{
            if (sonde.LoginLevel < 2)
            {
                MessageBox.Show( sonde.globalOptions.GetResString( "NeedLevel", "2", ""));
                return;
            }

            if (LogStatusFile == null) 
            {
                return;
            }

            // Verify that the user wants to erase
            DialogResult result;
            result = MessageBox.Show( sonde.globalOptions.GetResString( "ReallyDeleteFile", "", ""),
                                      sonde.globalOptions.GetResString( "LogFile", "", ""),
                                      System.Windows.Forms.MessageBoxButtons.YesNo,
                                      System.Windows.Forms.MessageBoxIcon.Question,
                                      MessageBoxDefaultButton.Button1);

            // Any answer other than Yes, including closing the box, cancels the erase.
            if (result != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            // Get the logfilehandle and find the index
            byte fileIndex = sonde.GetLogFileIndexFromHandle(LogStatusFile.FileHandle);

            sonde.SetLogFileEraseFile(fileIndex);
            // The list is rebuilt and the selection handler re-run, so the labels and buttons
            // match whatever is now selected.
            UpdateLogFileList();
            this.logFileListBox_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// On success, only the cached record's bit 128 is changed and the display redrawn; the
		/// list is not reloaded from the device. If the device call fails, nothing changes.
		/// </summary>
		private void toggleStatusButton_Click(object sender, System.EventArgs e)
		{
            if (sonde.LoginLevel < 2)
            {
                MessageBox.Show( sonde.globalOptions.GetResString( "NeedLevel", "2", ""));
                return;
            }

            if (LogStatusFile == null) 
            {
                return;
            }

            // Get the logfilehandle and find the index
            byte fileIndex = sonde.GetLogFileIndexFromHandle(LogStatusFile.FileHandle);

            if (LogFileDisabled)
            {
                if (sonde.SetLogFileEnableFile(fileIndex) == true)
                {
                    // Clears bit 128, so a status of 0x83 becomes 0x03 and the file shows as
                    // enabled.
                    LogStatusFile.LogFileTypeStatus = (byte)(LogStatusFile.LogFileTypeStatus & (~128));
                    LogFileDisabled = ((LogStatusFile.LogFileTypeStatus & 128) != 0);
                    ShowLogFileStatus();
                }
            }
            else
            {
                if ( sonde.SetLogFileDisableFile(fileIndex) == true)
                {
                    // Sets bit 128, so 0x03 becomes 0x83. Because the file is now disabled,
                    // ShowLogFileStatus enables the edit button.
                    LogStatusFile.LogFileTypeStatus = (byte)(LogStatusFile.LogFileTypeStatus | 128);
                    LogFileDisabled = ((LogStatusFile.LogFileTypeStatus & 128) != 0);
                    ShowLogFileStatus();
                }
            }
		}
	}
}
