/*
 * Lets the user view and edit one log file's configuration on a sonde: start and stop date-time,
 * sampling interval, warmup and circulator durations, an audio flag, and the ordered set of logged
 * parameters. The constructor puts date pickers in place of two placeholder labels and fills the
 * time combo boxes. Load lists every sonde parameter, fetches the setup if needed and passes it to
 * ShowLogFileConfig, which fills the controls. Two flags record edits: one for timing and audio,
 * one for the parameter list. SaveSettings sends only the changed groups to the sonde and rereads
 * the setup. Named templates live as tagged text in LogTemplates.txt in the application folder.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using DateTimePickerControl;

namespace Hydras3LTPocket
{
    public class TLogFileSetupForm : System.Windows.Forms.Form
    { 
        private DateTimePickerControl.DateTimePicker startpicker;
        private DateTimePickerControl.DateTimePicker stoppicker;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox audioCheckBox;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        /// <summary>
        /// Set by checking or reordering rows and by template loading; SaveSettings resends the
        /// parameter list to the sonde only while this is true.
        /// </summary>
        private bool LogFileParamsChanged = false;
        /// <summary>
        /// Set by SetupVariableChanged, which every time combo box, both date pickers and the audio
        /// check box raise; SaveSettings sends the six setup variables only while this is true.
        /// </summary>
        private bool LogFileVarsChanged = false;
        private System.Windows.Forms.ListView paramListView;
        private TSelvenorSonde sonde;
        /// <summary>
        /// Index into both sonde.LogFileSetups and sonde.LogStatusFiles for the log file this form
        /// edits.
        /// </summary>
        private Byte LogFileIndex;
        /// <summary>
        /// Reassigned from sonde.LogFileSetups whenever the setup is reread, in Load and at the end
        /// of SaveSettings.
        /// </summary>
        private TLogFileSetupRec LogFileSetup;
        /// <summary>
        /// Set in ShowLogFileConfig from bit 128 of the log file's type status.
        /// </summary>
        private bool LogFileDisabled;
        /// <summary>
        /// Set in ShowLogFileConfig; true when the log file holds zero scans.
        /// </summary>
        private bool LogFileEmpty;
        private System.Windows.Forms.Button upButton;
        private System.Windows.Forms.Button downButton;
        private System.Windows.Forms.ComboBox startMinuteComboBox;
        private System.Windows.Forms.ComboBox startHourComboBox;
        private System.Windows.Forms.ComboBox startSecondComboBox;
        private System.Windows.Forms.ComboBox stopSecondComboBox;
        private System.Windows.Forms.ComboBox stopMinuteComboBox;
        private System.Windows.Forms.ComboBox stopHourComboBox;
        private System.Windows.Forms.Label stoppickerPlaceHolder;
        private System.Windows.Forms.Label startpickerPlaceHolder;
        private System.Windows.Forms.Button saveSettingsButton;
        private System.Windows.Forms.ComboBox intervalHourComboBox;
        private System.Windows.Forms.ComboBox intervalMinuteComboBox;
        private System.Windows.Forms.ComboBox intervalSecondComboBox;
        private System.Windows.Forms.ComboBox warmupSecondComboBox;
        private System.Windows.Forms.ComboBox warmupMinuteComboBox;
        private System.Windows.Forms.ComboBox circulatorSecondComboBox;
        private System.Windows.Forms.ComboBox circulatorMinuteComboBox;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem loadMenuItem;
        private System.Windows.Forms.MenuItem saveMenuItem;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.MenuItem menuItem1;
        private Boolean LogFileIsConfigured;
	
        /// <summary>
        /// Takes the sonde and the log file index; the setup taken from the sonde here may be null
        /// or not yet loaded until the Load handler refreshes it.
        /// </summary>
        public TLogFileSetupForm(TSelvenorSonde sonde, Byte LogFileIndex)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // datetimepicker control is not available in shape, has to be imported from another source
            this.sonde = sonde;
            this.LogFileIndex = LogFileIndex;
            this.LogFileSetup = sonde.LogFileSetups[LogFileIndex];
            // The placeholder label only marks a position and size: the picker is given both,
            // added to the same parent, and the label is then removed.
            this.startpicker = new DateTimePickerControl.DateTimePicker();
            startpicker.Location = startpickerPlaceHolder.Location;
            startpicker.Size = startpickerPlaceHolder.Size;
            startpickerPlaceHolder.Parent.Controls.Add(startpicker);
            startpickerPlaceHolder.Parent.Controls.Remove(startpickerPlaceHolder);
            this.startpicker.Format = DateTimePickerControl.DateTimePickerFormat.Short;
            // A date change counts as a setup-variable edit, the same as the time combo boxes.
            this.startpicker.ValueChanged += new System.EventHandler(this.SetupVariableChanged);
            this.stoppicker = new DateTimePickerControl.DateTimePicker();
            this.stoppicker.Location = this.stoppickerPlaceHolder.Location;
            this.stoppicker.Size = this.stoppickerPlaceHolder.Size;
            stoppickerPlaceHolder.Parent.Controls.Add(stoppicker);
            stoppickerPlaceHolder.Parent.Controls.Remove(stoppickerPlaceHolder);
            this.stoppicker.Format = DateTimePickerControl.DateTimePickerFormat.Short;
            this.stoppicker.ValueChanged += new System.EventHandler(this.SetupVariableChanged);

            // Each box holds zero-padded strings whose index equals the value, so SelectedIndex is
            // read and written directly as hours, minutes or seconds; item 7 is "07".
            for (int i = 0; i < 24; i++) { this.startHourComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.startMinuteComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.startSecondComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 24; i++) { this.stopHourComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.stopMinuteComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.stopSecondComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            // Interval hours run 0 to 24 inclusive, 25 items, so an interval of exactly 24 hours
            // (86400 s) can be shown; the start and stop hour boxes stop at 23.
            for (int i = 0; i <= 24; i++) { this.intervalHourComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.intervalMinuteComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.intervalSecondComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            // Warmup and circulator have only minute and second boxes, so these durations span 0
            // to 3599 seconds.
            for (int i = 0; i < 60; i++) { this.warmupMinuteComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.warmupSecondComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.circulatorMinuteComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            for (int i = 0; i < 60; i++) { this.circulatorSecondComboBox.Items.Add(i.ToString().PadLeft(2, '0')); }
            // The Load submenu is built from the template file once, at construction.
            AddDynamicMenus();
        }
 
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TLogFileSetupForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.circulatorSecondComboBox = new System.Windows.Forms.ComboBox();
            this.circulatorMinuteComboBox = new System.Windows.Forms.ComboBox();
            this.warmupSecondComboBox = new System.Windows.Forms.ComboBox();
            this.warmupMinuteComboBox = new System.Windows.Forms.ComboBox();
            this.intervalSecondComboBox = new System.Windows.Forms.ComboBox();
            this.intervalMinuteComboBox = new System.Windows.Forms.ComboBox();
            this.intervalHourComboBox = new System.Windows.Forms.ComboBox();
            this.stopSecondComboBox = new System.Windows.Forms.ComboBox();
            this.stopMinuteComboBox = new System.Windows.Forms.ComboBox();
            this.stopHourComboBox = new System.Windows.Forms.ComboBox();
            this.stoppickerPlaceHolder = new System.Windows.Forms.Label();
            this.startSecondComboBox = new System.Windows.Forms.ComboBox();
            this.startMinuteComboBox = new System.Windows.Forms.ComboBox();
            this.startHourComboBox = new System.Windows.Forms.ComboBox();
            this.startpickerPlaceHolder = new System.Windows.Forms.Label();
            this.saveSettingsButton = new System.Windows.Forms.Button();
            this.audioCheckBox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.button1 = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.paramListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.loadMenuItem = new System.Windows.Forms.MenuItem();
            this.saveMenuItem = new System.Windows.Forms.MenuItem();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Enabled = ((bool)(resources.GetObject("tabControl1.Enabled")));
            this.tabControl1.Font = ((System.Drawing.Font)(resources.GetObject("tabControl1.Font")));
            this.tabControl1.Location = ((System.Drawing.Point)(resources.GetObject("tabControl1.Location")));
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = ((System.Drawing.Size)(resources.GetObject("tabControl1.Size")));
            this.tabControl1.Text = resources.GetString("tabControl1.Text");
            this.tabControl1.Visible = ((bool)(resources.GetObject("tabControl1.Visible")));
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.circulatorSecondComboBox);
            this.tabPage1.Controls.Add(this.circulatorMinuteComboBox);
            this.tabPage1.Controls.Add(this.warmupSecondComboBox);
            this.tabPage1.Controls.Add(this.warmupMinuteComboBox);
            this.tabPage1.Controls.Add(this.intervalSecondComboBox);
            this.tabPage1.Controls.Add(this.intervalMinuteComboBox);
            this.tabPage1.Controls.Add(this.intervalHourComboBox);
            this.tabPage1.Controls.Add(this.stopSecondComboBox);
            this.tabPage1.Controls.Add(this.stopMinuteComboBox);
            this.tabPage1.Controls.Add(this.stopHourComboBox);
            this.tabPage1.Controls.Add(this.stoppickerPlaceHolder);
            this.tabPage1.Controls.Add(this.startSecondComboBox);
            this.tabPage1.Controls.Add(this.startMinuteComboBox);
            this.tabPage1.Controls.Add(this.startHourComboBox);
            this.tabPage1.Controls.Add(this.startpickerPlaceHolder);
            this.tabPage1.Controls.Add(this.saveSettingsButton);
            this.tabPage1.Controls.Add(this.audioCheckBox);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Enabled = ((bool)(resources.GetObject("tabPage1.Enabled")));
            this.tabPage1.Location = ((System.Drawing.Point)(resources.GetObject("tabPage1.Location")));
            this.tabPage1.Size = ((System.Drawing.Size)(resources.GetObject("tabPage1.Size")));
            this.tabPage1.Text = resources.GetString("tabPage1.Text");
            // 
            // circulatorSecondComboBox
            // 
            this.circulatorSecondComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.circulatorSecondComboBox.Enabled = ((bool)(resources.GetObject("circulatorSecondComboBox.Enabled")));
            this.circulatorSecondComboBox.Font = ((System.Drawing.Font)(resources.GetObject("circulatorSecondComboBox.Font")));
            this.circulatorSecondComboBox.Location = ((System.Drawing.Point)(resources.GetObject("circulatorSecondComboBox.Location")));
            this.circulatorSecondComboBox.Size = ((System.Drawing.Size)(resources.GetObject("circulatorSecondComboBox.Size")));
            this.circulatorSecondComboBox.Text = resources.GetString("circulatorSecondComboBox.Text");
            this.circulatorSecondComboBox.Visible = ((bool)(resources.GetObject("circulatorSecondComboBox.Visible")));
            this.circulatorSecondComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
            // 
            // circulatorMinuteComboBox
            // 
            this.circulatorMinuteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.circulatorMinuteComboBox.Enabled = ((bool)(resources.GetObject("circulatorMinuteComboBox.Enabled")));
            this.circulatorMinuteComboBox.Font = ((System.Drawing.Font)(resources.GetObject("circulatorMinuteComboBox.Font")));
            this.circulatorMinuteComboBox.Location = ((System.Drawing.Point)(resources.GetObject("circulatorMinuteComboBox.Location")));
            this.circulatorMinuteComboBox.Size = ((System.Drawing.Size)(resources.GetObject("circulatorMinuteComboBox.Size")));
            this.circulatorMinuteComboBox.Text = resources.GetString("circulatorMinuteComboBox.Text");
            this.circulatorMinuteComboBox.Visible = ((bool)(resources.GetObject("circulatorMinuteComboBox.Visible")));
            this.circulatorMinuteComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
            // 
            // warmupSecondComboBox
            // 
            this.warmupSecondComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.warmupSecondComboBox.Enabled = ((bool)(resources.GetObject("warmupSecondComboBox.Enabled")));
            this.warmupSecondComboBox.Font = ((System.Drawing.Font)(resources.GetObject("warmupSecondComboBox.Font")));
            this.warmupSecondComboBox.Location = ((System.Drawing.Point)(resources.GetObject("warmupSecondComboBox.Location")));
            this.warmupSecondComboBox.Size = ((System.Drawing.Size)(resources.GetObject("warmupSecondComboBox.Size")));
            this.warmupSecondComboBox.Text = resources.GetString("warmupSecondComboBox.Text");
            this.warmupSecondComboBox.Visible = ((bool)(resources.GetObject("warmupSecondComboBox.Visible")));
            this.warmupSecondComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
            // 
            // warmupMinuteComboBox
            // 
            this.warmupMinuteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.warmupMinuteComboBox.Enabled = ((bool)(resources.GetObject("warmupMinuteComboBox.Enabled")));
            this.warmupMinuteComboBox.Font = ((System.Drawing.Font)(resources.GetObject("warmupMinuteComboBox.Font")));
            this.warmupMinuteComboBox.Location = ((System.Drawing.Point)(resources.GetObject("warmupMinuteComboBox.Location")));
            this.warmupMinuteComboBox.Size = ((System.Drawing.Size)(resources.GetObject("warmupMinuteComboBox.Size")));
            this.warmupMinuteComboBox.Text = resources.GetString("warmupMinuteComboBox.Text");
            this.warmupMinuteComboBox.Visible = ((bool)(resources.GetObject("warmupMinuteComboBox.Visible")));
            this.warmupMinuteComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
            // 
            // intervalSecondComboBox
            // 
            this.intervalSecondComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.intervalSecondComboBox.Enabled = ((bool)(resources.GetObject("intervalSecondComboBox.Enabled")));
            this.intervalSecondComboBox.Font = ((System.Drawing.Font)(resources.GetObject("intervalSecondComboBox.Font")));
            this.intervalSecondComboBox.Location = ((System.Drawing.Point)(resources.GetObject("intervalSecondComboBox.Location")));
            this.intervalSecondComboBox.Size = ((System.Drawing.Size)(resources.GetObject("intervalSecondComboBox.Size")));
            this.intervalSecondComboBox.Text = resources.GetString("intervalSecondComboBox.Text");
            this.intervalSecondComboBox.Visible = ((bool)(resources.GetObject("intervalSecondComboBox.Visible")));
            this.intervalSecondComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
            // 
            // intervalMinuteComboBox
            // 
            this.intervalMinuteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.intervalMinuteComboBox.Enabled = ((bool)(resources.GetObject("intervalMinuteComboBox.Enabled")));
            this.intervalMinuteComboBox.Font = ((System.Drawing.Font)(resources.GetObject("intervalMinuteComboBox.Font")));
            this.intervalMinuteComboBox.Location = ((System.Drawing.Point)(resources.GetObject("intervalMinuteComboBox.Location")));
            this.intervalMinuteComboBox.Size = ((System.Drawing.Size)(resources.GetObject("intervalMinuteComboBox.Size")));
            this.intervalMinuteComboBox.Text = resources.GetString("intervalMinuteComboBox.Text");
            this.intervalMinuteComboBox.Visible = ((bool)(resources.GetObject("intervalMinuteComboBox.Visible")));
            this.intervalMinuteComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
            // 
            // intervalHourComboBox
            // 
            this.intervalHourComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.intervalHourComboBox.Enabled = ((bool)(resources.GetObject("intervalHourComboBox.Enabled")));
            this.intervalHourComboBox.Font = ((System.Drawing.Font)(resources.GetObject("intervalHourComboBox.Font")));
            this.intervalHourComboBox.Location = ((System.Drawing.Point)(resources.GetObject("intervalHourComboBox.Location")));
            this.intervalHourComboBox.Size = ((System.Drawing.Size)(resources.GetObject("intervalHourComboBox.Size")));
            this.intervalHourComboBox.Text = resources.GetString("intervalHourComboBox.Text");
            this.intervalHourComboBox.Visible = ((bool)(resources.GetObject("intervalHourComboBox.Visible")));
            this.intervalHourComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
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
            this.stopSecondComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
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
            this.stopMinuteComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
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
            this.stopHourComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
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
            // startSecondComboBox
            // 
            this.startSecondComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.startSecondComboBox.Enabled = ((bool)(resources.GetObject("startSecondComboBox.Enabled")));
            this.startSecondComboBox.Font = ((System.Drawing.Font)(resources.GetObject("startSecondComboBox.Font")));
            this.startSecondComboBox.Location = ((System.Drawing.Point)(resources.GetObject("startSecondComboBox.Location")));
            this.startSecondComboBox.Size = ((System.Drawing.Size)(resources.GetObject("startSecondComboBox.Size")));
            this.startSecondComboBox.Text = resources.GetString("startSecondComboBox.Text");
            this.startSecondComboBox.Visible = ((bool)(resources.GetObject("startSecondComboBox.Visible")));
            this.startSecondComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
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
            this.startMinuteComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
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
            this.startHourComboBox.SelectedValueChanged += new System.EventHandler(this.SetupVariableChanged);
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
            // saveSettingsButton
            // 
            this.saveSettingsButton.Enabled = ((bool)(resources.GetObject("saveSettingsButton.Enabled")));
            this.saveSettingsButton.Font = ((System.Drawing.Font)(resources.GetObject("saveSettingsButton.Font")));
            this.saveSettingsButton.Location = ((System.Drawing.Point)(resources.GetObject("saveSettingsButton.Location")));
            this.saveSettingsButton.Size = ((System.Drawing.Size)(resources.GetObject("saveSettingsButton.Size")));
            this.saveSettingsButton.Text = resources.GetString("saveSettingsButton.Text");
            this.saveSettingsButton.Visible = ((bool)(resources.GetObject("saveSettingsButton.Visible")));
            this.saveSettingsButton.Click += new System.EventHandler(this.saveSettingsButton_Click);
            // 
            // audioCheckBox
            // 
            this.audioCheckBox.Enabled = ((bool)(resources.GetObject("audioCheckBox.Enabled")));
            this.audioCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("audioCheckBox.Font")));
            this.audioCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("audioCheckBox.Location")));
            this.audioCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("audioCheckBox.Size")));
            this.audioCheckBox.Text = resources.GetString("audioCheckBox.Text");
            this.audioCheckBox.Visible = ((bool)(resources.GetObject("audioCheckBox.Visible")));
            this.audioCheckBox.CheckStateChanged += new System.EventHandler(this.SetupVariableChanged);
            // 
            // label5
            // 
            this.label5.Enabled = ((bool)(resources.GetObject("label5.Enabled")));
            this.label5.Font = ((System.Drawing.Font)(resources.GetObject("label5.Font")));
            this.label5.Location = ((System.Drawing.Point)(resources.GetObject("label5.Location")));
            this.label5.Size = ((System.Drawing.Size)(resources.GetObject("label5.Size")));
            this.label5.Text = resources.GetString("label5.Text");
            this.label5.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label5.TextAlign")));
            this.label5.Visible = ((bool)(resources.GetObject("label5.Visible")));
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
            // label1
            // 
            this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
            this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
            this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
            this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
            this.label1.Text = resources.GetString("label1.Text");
            this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
            this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
            this.label1.ParentChanged += new System.EventHandler(this.label1_ParentChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.button1);
            this.tabPage2.Controls.Add(this.downButton);
            this.tabPage2.Controls.Add(this.upButton);
            this.tabPage2.Controls.Add(this.paramListView);
            this.tabPage2.Enabled = ((bool)(resources.GetObject("tabPage2.Enabled")));
            this.tabPage2.Location = ((System.Drawing.Point)(resources.GetObject("tabPage2.Location")));
            this.tabPage2.Size = ((System.Drawing.Size)(resources.GetObject("tabPage2.Size")));
            this.tabPage2.Text = resources.GetString("tabPage2.Text");
            // 
            // button1
            // 
            this.button1.Enabled = ((bool)(resources.GetObject("button1.Enabled")));
            this.button1.Font = ((System.Drawing.Font)(resources.GetObject("button1.Font")));
            this.button1.Location = ((System.Drawing.Point)(resources.GetObject("button1.Location")));
            this.button1.Size = ((System.Drawing.Size)(resources.GetObject("button1.Size")));
            this.button1.Text = resources.GetString("button1.Text");
            this.button1.Visible = ((bool)(resources.GetObject("button1.Visible")));
            this.button1.Click += new System.EventHandler(this.saveSettingsButton_Click);
            // 
            // downButton
            // 
            this.downButton.Enabled = ((bool)(resources.GetObject("downButton.Enabled")));
            this.downButton.Font = ((System.Drawing.Font)(resources.GetObject("downButton.Font")));
            this.downButton.Location = ((System.Drawing.Point)(resources.GetObject("downButton.Location")));
            this.downButton.Size = ((System.Drawing.Size)(resources.GetObject("downButton.Size")));
            this.downButton.Text = resources.GetString("downButton.Text");
            this.downButton.Visible = ((bool)(resources.GetObject("downButton.Visible")));
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // upButton
            // 
            this.upButton.Enabled = ((bool)(resources.GetObject("upButton.Enabled")));
            this.upButton.Font = ((System.Drawing.Font)(resources.GetObject("upButton.Font")));
            this.upButton.Location = ((System.Drawing.Point)(resources.GetObject("upButton.Location")));
            this.upButton.Size = ((System.Drawing.Size)(resources.GetObject("upButton.Size")));
            this.upButton.Text = resources.GetString("upButton.Text");
            this.upButton.Visible = ((bool)(resources.GetObject("upButton.Visible")));
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // paramListView
            // 
            this.paramListView.CheckBoxes = true;
            this.paramListView.Columns.Add(this.columnHeader1);
            this.paramListView.Columns.Add(this.columnHeader2);
            this.paramListView.Enabled = ((bool)(resources.GetObject("paramListView.Enabled")));
            this.paramListView.FullRowSelect = true;
            this.paramListView.Location = ((System.Drawing.Point)(resources.GetObject("paramListView.Location")));
            this.paramListView.Size = ((System.Drawing.Size)(resources.GetObject("paramListView.Size")));
            this.paramListView.Text = resources.GetString("paramListView.Text");
            this.paramListView.View = System.Windows.Forms.View.Details;
            this.paramListView.Visible = ((bool)(resources.GetObject("paramListView.Visible")));
            this.paramListView.SelectedIndexChanged += new System.EventHandler(this.paramListView_SelectedIndexChanged);
            this.paramListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.paramListView_ItemCheck);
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
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.Enabled = ((bool)(resources.GetObject("menuItem1.Enabled")));
            this.menuItem1.MenuItems.Add(this.loadMenuItem);
            this.menuItem1.MenuItems.Add(this.saveMenuItem);
            this.menuItem1.Text = resources.GetString("menuItem1.Text");
            // 
            // loadMenuItem
            // 
            this.loadMenuItem.Enabled = ((bool)(resources.GetObject("loadMenuItem.Enabled")));
            this.loadMenuItem.Text = resources.GetString("loadMenuItem.Text");
            // 
            // saveMenuItem
            // 
            this.saveMenuItem.Enabled = ((bool)(resources.GetObject("saveMenuItem.Enabled")));
            this.saveMenuItem.Text = resources.GetString("saveMenuItem.Text");
            this.saveMenuItem.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // TLogFileSetupForm
            // 
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.tabControl1);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Menu = this.mainMenu1;
            this.Text = resources.GetString("$this.Text");
            this.Visible = ((bool)(resources.GetObject("$this.Visible")));
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TLogFileSetupForm_Closing);
            this.Load += new System.EventHandler(this.TLogFileSetupForm_Load);
        }
        #endregion

        /// <summary>
        /// Builds one submenu item per template name found in the file; each item's text is the
        /// exact name selectTemplate later looks up.
        /// </summary>
        private void AddDynamicMenus()
        {
            // Clearing first keeps a rebuild from adding the same names twice.
            this.loadMenuItem.MenuItems.Clear();

            ArrayList TemplateList = GetTemplateNames();
            foreach (String TemplateName in TemplateList)
            {
                MenuItem currentMenuItem = new MenuItem();
                currentMenuItem.Text = TemplateName;
                currentMenuItem.Click += new System.EventHandler(this.selectTemplate);
                this.loadMenuItem.MenuItems.Add(currentMenuItem);

            }
        }

        private void TLogFileSetupForm_Load(object sender, System.EventArgs e)
        {
            int i;
            
            Cursor.Current = Cursors.WaitCursor;

            // insert ALL parameters now available for this Sonde into the lefthand listbox
            foreach (TParameterSetup parameter in this.sonde.Parameters)
            {
                // A position of -1 appends, so every parameter starts in sonde order;
                // ShowLogFileConfig later moves the logged ones to the top.
                this.InsertParameterInList(parameter, -1);
            }

            ArrayList SelectedParameters = new ArrayList();

            // When no setup is cached or it is not marked loaded, it is fetched from the sonde and
            // LogFileSetup is rebound to the fresh record.
            if (this.sonde.LogFileSetups[LogFileIndex] == null || !this.sonde.LogFileSetups[LogFileIndex].Loaded)
            {
                this.sonde.GetLogFileSetup(LogFileIndex, false);
                this.LogFileSetup = this.sonde.LogFileSetups[LogFileIndex];
            }

            // Parameter slots are 1-based, 1 to LogFileSetupParameterCount; null slots are
            // skipped, so the handle list keeps the logged order without gaps.
            for (i = 1; i <= LogFileSetup.LogFileSetupParameterCount; i++)
            {
                if (LogFileSetup.Parameters[i] != null)
                {
                    SelectedParameters.Add(LogFileSetup.Parameters[i].Handle);
                }
            }

            this.ShowLogFileConfig(LogFileSetup.StartDT, LogFileSetup.StopDT, LogFileSetup.IntervalSeconds, LogFileSetup.WarmupSeconds, LogFileSetup.CirculatorSeconds, LogFileSetup.Audio, SelectedParameters);
            // Filling the controls raises the change handlers; clearing both flags here keeps the
            // load itself from counting as an unsaved edit.
            LogFileParamsChanged = false;
            LogFileVarsChanged = false;
            Cursor.Current = Cursors.Default;          
        }

        /// <summary>
        /// Builds a row from the translated full name and units, the units first passed through
        /// ToolClass.OEMToChar. The parameter handle is kept in ImageIndex, and every other method
        /// maps a row back to its parameter through it. A negative position appends; otherwise the
        /// row is inserted at that index.
        /// </summary>
        private void InsertParameterInList(TParameterSetup setup, int position)
        {
            ListViewItem lvItem;

            lvItem = new ListViewItem(this.sonde.globalOptions.TranslateText(setup.Setup.FullName));
            lvItem.SubItems.Add(this.sonde.globalOptions.TranslateText(ToolClass.OEMToChar(setup.Setup.Units)));
            lvItem.ImageIndex = setup.Setup.Handle;
            if (position < 0)
                this.paramListView.Items.Add(lvItem);
            else
                this.paramListView.Items.Insert(position, lvItem);
        }

        private TParameterSetup GetParameterSetupByListIndex(int index)
        {
            // The handle stored in the row's ImageIndex is the lookup key for the sonde's
            // parameter setup.
            UInt16 handle = (UInt16)this.paramListView.Items[index].ImageIndex;
            return sonde.GetParameterSetupByHandle(handle);

        }

        /// <summary>
        /// Pushes a configuration into the controls and reorders the parameter list so the given
        /// handles come first, checked, in the given order. It is used both for the sonde's own
        /// setup and for a loaded template.
        /// </summary>
        private void ShowLogFileConfig(DateTime StartDT, DateTime StopDT, int IntervalSeconds, int WarmupSeconds, int CirculatorSeconds, bool Audio, System.Collections.ArrayList Handles)
                        
        {
            DateTime TheDT;
            int warmupsecs, interval, circulatorsecs, hours, minutes, seconds;
            TParameterSetup setup;
            String ErrorText = "";

            // Bit 128 of the type status marks the file disabled; a scan count of zero marks it
            // empty.
            LogFileDisabled = (this.sonde.LogStatusFiles[LogFileIndex].LogFileTypeStatus & 128) != 0;
            LogFileEmpty = this.sonde.LogStatusFiles[LogFileIndex].FileSizeScans == 0;

             
            // fill the controls with the Dates times and seconds from the logfilesetupfile
            TheDT = StartDT;
            this.startpicker.Value = TheDT;
            // Assigning the hour, minute and second straight to SelectedIndex relies on each
            // item's index equalling its value.
            this.startHourComboBox.SelectedIndex = TheDT.Hour;
            this.startMinuteComboBox.SelectedIndex = TheDT.Minute;
            this.startSecondComboBox.SelectedIndex = TheDT.Second;

            TheDT = StopDT;
            this.stoppicker.Value = TheDT;
            this.stopHourComboBox.SelectedIndex = TheDT.Hour;
            this.stopMinuteComboBox.SelectedIndex = TheDT.Minute;
            this.stopSecondComboBox.SelectedIndex = TheDT.Second;   

            interval = IntervalSeconds;
            // Splits seconds into hours, minutes and seconds; for example 3725 gives hours 1,
            // minutes (3725 - 3600) / 60 = 2, seconds 3725 - 3600 - 120 = 5.
            hours = interval / 3600;
            minutes = (interval - 3600 * hours) / 60;
            seconds = interval - 3600 * hours - 60 * minutes;
            this.intervalHourComboBox.SelectedIndex = hours;
            this.intervalMinuteComboBox.SelectedIndex = minutes;
            this.intervalSecondComboBox.SelectedIndex = seconds;
            
            warmupsecs = WarmupSeconds;
            // Hours are computed but only minutes and seconds are shown; 90 seconds becomes 1
            // minute, 30 seconds.
            hours = warmupsecs / 3600;
            minutes = (warmupsecs - 3600 * hours) / 60;
            seconds = warmupsecs - 3600 * hours - 60 * minutes;
            this.warmupMinuteComboBox.SelectedIndex = minutes;
            this.warmupSecondComboBox.SelectedIndex = seconds;

            circulatorsecs = CirculatorSeconds;
            hours = circulatorsecs / 3600;
            minutes = (circulatorsecs - 3600 * hours) / 60;
            seconds = circulatorsecs - 3600 * hours - 60 * minutes;
            this.circulatorMinuteComboBox.SelectedIndex = minutes;
            this.circulatorSecondComboBox.SelectedIndex = seconds;

            this.audioCheckBox.Checked = Audio;

            // clear all the checkboxes
           for (int i = 0; i < this.paramListView.Items.Count; i++)
           {
               // Unchecking every row first means only handles in the given list end up checked.
               this.paramListView.Items[i].Checked = false;
           }

           // Next top slot to fill. Each found handle's row is checked and moved to this slot, so
           // the selected parameters end up in rows 0 to n-1 in list order; handles [7, 3] put 7's
           // row at 0 and 3's row at 1.
           int pos = 0;
           
           foreach (UInt16 handle in Handles)
           {
               setup = sonde.GetParameterSetupByHandle(handle);
               if (setup != null)
               {
                   // Turn on all the checkboxes of the selected parameters and move them to the top
                   for (int i = 0; i < this.paramListView.Items.Count; i++)
                   {

                       if (this.paramListView.Items[i].ImageIndex == handle)
                       {
                           this.paramListView.Items[i].Checked = true;
                           // Moving row i to pos (never after i) removes it from i and reinserts
                           // it higher up, which leaves the row after it back at i + 1, so the
                           // scan still reaches every remaining row.
                           this.MoveListItem(i, pos);
                           pos++;
                       }
                   }
               }
               else
               {
                   // An unknown handle is skipped; after the loop one error message is shown,
                   // however many handles were unknown.
                   ErrorText = sonde.globalOptions.GetResString("LogFileUnknownParams","","");
               }
           }
           // Checking and moving rows raises ItemCheck, so both flags are reset to make the shown
           // configuration start as unchanged.
           LogFileParamsChanged = false;
           LogFileVarsChanged = false;
           if (ErrorText != "") MessageBox.Show(ErrorText, sonde.globalOptions.GetResString("Error","",""));
        }

        /// <summary>
        /// Moves the first selected row up one place. The button is enabled only when that row is
        /// not the first, which keeps the new index from going negative.
        /// </summary>
        private void upButton_Click(object sender, System.EventArgs e)
        {
            if (paramListView.SelectedIndices.Count == 0)
                return;
            int oldindex = paramListView.SelectedIndices[0];
            int newindex = oldindex - 1;
            MoveListItem(oldindex, newindex);
            this.LogFileParamsChanged = true;
        }

        /// <summary>
        /// Moves the first selected row down one place; the button is enabled only when that row is
        /// not the last.
        /// </summary>
        private void downButton_Click(object sender, System.EventArgs e)
        {
            if (paramListView.SelectedIndices.Count == 0)
                return;
            
            int oldindex = paramListView.SelectedIndices[0];
            int newindex = oldindex + 1;
            MoveListItem(oldindex, newindex);
            this.LogFileParamsChanged = true;
        }

        /// <summary>
        /// Moves a row by removing it and inserting a row rebuilt from its parameter setup. The
        /// checked state is saved first and restored afterwards, and the moved row is selected
        /// again. newindex counts positions in the list after the removal.
        /// </summary>
        private void MoveListItem(int oldindex, int newindex)
        {
            TParameterSetup setup;
            bool check;
            setup = GetParameterSetupByListIndex(oldindex);

            // first store the check on the listitem
            check = paramListView.Items[oldindex].Checked;
             this.paramListView.Items.RemoveAt(oldindex);
            this.InsertParameterInList(setup, newindex);
            paramListView.Items[newindex].Selected = true;
            paramListView.Items[newindex].Checked = check;
        }

        private void paramListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Up needs a selection that is not on row 0; down needs a selection that is not on the
            // last row.
            this.upButton.Enabled = paramListView.SelectedIndices.Count > 0 && paramListView.SelectedIndices[0] > 0;
            this.downButton.Enabled = paramListView.SelectedIndices.Count > 0 && paramListView.SelectedIndices[0] < paramListView.Items.Count - 1;
        }

        private void OnValueChanged(object sender, System.EventArgs e)
        {

        }

        private void OnCloseUp(object sender, System.EventArgs e)
        {

        }

        private void OnDropDown(object sender, System.EventArgs e)
        {
    
        }

        /// <summary>
        /// Reads the controls back into values. Start and stop are each picker's date part plus the
        /// combo-box time; a 01:02:03 selection adds 3723 seconds to midnight of the picked date.
        /// Interval uses hours, minutes and seconds; warmup and circulator use minutes * 60 +
        /// seconds. Every shown path returns true.
        /// </summary>
        private bool GetVariableSettingsFromGUI
            (ref DateTime StartDT, ref DateTime StopDT, ref int IntervalSeconds, ref int WarmupSeconds,
                    ref int CirculatorSeconds, ref Boolean Audio)
        {
            // Return all datetime and audio information from GUI
            int hours = this.startHourComboBox.SelectedIndex;
            int minutes = this.startMinuteComboBox.SelectedIndex;
            int seconds = this.startSecondComboBox.SelectedIndex;
            seconds = 3600 * hours + 60 * minutes + seconds;
            StartDT = this.startpicker.Value.Date.AddSeconds(seconds);

            hours = this.stopHourComboBox.SelectedIndex;
            minutes = this.stopMinuteComboBox.SelectedIndex;
            seconds = this.stopSecondComboBox.SelectedIndex;
            seconds = 3600 * hours + 60 * minutes + seconds;
            StopDT = this.stoppicker.Value.Date.AddSeconds(seconds);

            hours = this.intervalHourComboBox.SelectedIndex;
            minutes = this.intervalMinuteComboBox.SelectedIndex;
            seconds = this.intervalSecondComboBox.SelectedIndex;
            IntervalSeconds = 3600 * hours + 60 * minutes + seconds;

            minutes = this.warmupMinuteComboBox.SelectedIndex;
            seconds = this.warmupSecondComboBox.SelectedIndex;
            WarmupSeconds = 60 * minutes + seconds;

            minutes = this.circulatorMinuteComboBox.SelectedIndex;
            seconds = this.circulatorSecondComboBox.SelectedIndex;
            CirculatorSeconds = 60 * minutes + seconds;

            Audio = this.audioCheckBox.Checked;

            return true;
        }


        /// <summary>
        /// Closes only when SaveSettings reports success; SaveSettings has then cleared both flags,
        /// so the Closing handler does not prompt.
        /// </summary>
        private void saveSettingsButton_Click(object sender, System.EventArgs e)
        {
            if (this.SaveSettings())
            {
                this.Close();
            }
        }

        /// <summary>
        /// Returns false without writing anything when no parameter is checked. Otherwise it writes
        /// the fields into the setup record, sends the changed groups to the sonde, rereads the
        /// setup and reports whether every variable was accepted.
        /// </summary>
        private Boolean SaveSettings()
        {

            TStringList ErrorList = new TStringList();
            int i;
            Boolean Empty = true;

            i = 0;
            // The scan stops at the first checked row.
            while ((Empty) && (i < this.paramListView.Items.Count))
            {
                if (this.paramListView.Items[i].Checked) Empty = false;
                i++;
            }

            if (Empty)
            {
                MessageBox.Show(sonde.globalOptions.GetResString("NoParamsSelected", "", ""));
                // Switches to the second tab, the one holding the parameter list, so the user can
                // check a parameter.
                this.tabControl1.SelectedIndex = 1;
                return false;
            }
            TParameterSetup Setup;
            DateTime StartDT = new DateTime(0), StopDT = new DateTime(0);
            int IntervalSeconds = 0, WarmupSeconds = 0, CirculatorSeconds = 0;
            Boolean Audio = false;

            Cursor.Current = Cursors.WaitCursor;


            // fill the controls with the Dates times and seconds from the controls
            if (!this.GetVariableSettingsFromGUI(ref StartDT, ref StopDT, ref IntervalSeconds, ref WarmupSeconds, ref CirculatorSeconds, ref Audio))
            {
                return false;
            }
            // store the configuration in the log file setup of this sonde
            this.LogFileSetup.StartDT = StartDT;
            this.LogFileSetup.StopDT = StopDT;
            this.LogFileSetup.IntervalSeconds = IntervalSeconds;
            this.LogFileSetup.WarmupSeconds = WarmupSeconds;
            this.LogFileSetup.CirculatorSeconds = CirculatorSeconds;
            this.LogFileSetup.Audio = Audio;

            if (this.LogFileParamsChanged)
            {
                // first clear the LogConfigurations of the Parameters selected before
                for (i = 1; i <= this.sonde.LogStatusFiles[LogFileIndex].NoParameters; i++)
                {
                    this.sonde.SetLogFileDeleteParameter(LogFileIndex, sonde.LogFileSetups[LogFileIndex].Parameters[i].Handle);
                }

                // then assign the new LogConfigurations to the parameters
                for (i = 0; i < this.paramListView.Items.Count; i++)
                {
                    if (this.paramListView.Items[i].Checked)
                    {
                        Setup = GetParameterSetupByListIndex(i);
                        this.sonde.SetLogFileAddParameter(LogFileIndex, Setup.Setup.Handle);
                    }
                }
            }

            if (this.LogFileVarsChanged)
            {
                
                // Each variable is sent on its own, and a failure only adds a message to
                // ErrorList, so the rest are still sent; the "Sensor" variable carries the warmup
                // time, as its error message shows.
                if (!this.sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Start DT", ""))
                    ErrorList.Add(sonde.globalOptions.GetResString("StartTimeNotCorrect","",""));
                if (!this.sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Stop DT", ""))
                    ErrorList.Add(sonde.globalOptions.GetResString("EndTimeNotCorrect","",""));
                if (!this.sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Interval", ""))
                    ErrorList.Add(sonde.globalOptions.GetResString("IntervalNotCorrect","",""));
                if (!this.sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Sensor", ""))
                    ErrorList.Add(sonde.globalOptions.GetResString("WarmupTimeNotCorrect","",""));
                if (!this.sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Circltr", ""))
                    ErrorList.Add(sonde.globalOptions.GetResString("CirculatorTimeNotCorrect","",""));
                if (!this.sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Audio", ""))
                    ErrorList.Add("Audio Setting not correct");
            }


            if (this.LogFileParamsChanged)
            {
                // we need to update the log Setup ID, since the sonde has been adjusted by changing the Log configuration
                this.sonde.GetLogStatus(LogFileIndex);
            }
            // The setup is reread after every save, changed or not, and LogFileSetup is rebound to
            // the fresh record.
            this.sonde.GetLogFileSetup(LogFileIndex, false);
            this.LogFileSetup = sonde.LogFileSetups[LogFileIndex];
            

            Cursor.Current = Cursors.Default;

            if (ErrorList.Count > 0)
            {
                // All collected messages are shown together in one box.
                MessageBox.Show(ErrorList.Text, sonde.globalOptions.GetResString("Error","",""), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }

            // Now we know for sure that the log configuration is correct
            LogFileIsConfigured = true;
            // Both flags are cleared even when errors were collected; the false result then keeps
            // the form open through saveSettingsButton_Click and the Closing handler.
            this.LogFileVarsChanged = false;
            this.LogFileParamsChanged = false;

            if (ErrorList.Count == 0) return true; else return false;

        }

        /// <summary>
        /// Builds one template block: the name, type TIME, the start time of day only, the duration
        /// as stop minus start in seconds, interval, warmup, circulator, audio as 0 or 1, and the
        /// checked handles as numbered tags &lt;1&gt;, &lt;2&gt;... in list order. The start date
        /// is not stored; start 08:00 and stop 08:00 the next day give DURATION 86400. The name is
        /// inserted as given.
        /// </summary>
        public string GetSettingsAsXMLString(string name)
        {
            DateTime StartDT = new DateTime(0), StopDT = new DateTime(0);
            int IntervalSeconds = 0, WarmupSeconds = 0, CirculatorSeconds = 0;
            Boolean Audio = false;

            if (!this.GetVariableSettingsFromGUI(ref StartDT, ref StopDT, ref IntervalSeconds, ref WarmupSeconds, ref CirculatorSeconds, ref Audio))
            {
                return "";
            }

            string tempstr = "<TEMPLATE>\r\n";
            tempstr += "<NAME>" + name + "</NAME>\r\n";
            tempstr += "<TYPE>TIME</TYPE>\r\n";
            tempstr += "<STARTTIME>" + StartDT.ToString("HH:mm:ss") + "</STARTTIME>\r\n";
            // Both times come from whole-second values, so TotalSeconds holds whole seconds, which
            // ReadSettingsFromXMLFile reads back with int.Parse.
            TimeSpan dur = new TimeSpan(StopDT.Ticks - StartDT.Ticks);
            tempstr += "<DURATION>" + dur.TotalSeconds.ToString() + "</DURATION>\r\n";
            tempstr += "<INTERVAL>" + IntervalSeconds.ToString() + "</INTERVAL>\r\n";
            tempstr += "<WARMUP>" + WarmupSeconds.ToString() + "</WARMUP>\r\n";
            tempstr += "<CIRCULATOR>" + CirculatorSeconds.ToString() + "</CIRCULATOR>\r\n";
            if (Audio)
            {
                tempstr += "<AUDIO>1</AUDIO>\r\n";
            }
            else
            {
                tempstr += "<AUDIO>0</AUDIO>\r\n";
            }
            tempstr += "<PARAMETERS>\r\n";
            // Numbering starts at 1 and counts only checked rows, so the tags are contiguous, as
            // the reader's loop needs.
            int j = 1;
            for (int i= 0; i < this.paramListView.Items.Count; i++)
            {
                if (this.paramListView.Items[i].Checked)
                {
                    TParameterSetup setup = GetParameterSetupByListIndex(i);
                    tempstr += "<" + j.ToString() + ">" + setup.Setup.Handle.ToString() + "</" + j.ToString() + ">\r\n";
                    j++;
                }
            }
            tempstr += "</PARAMETERS>\r\n";
            tempstr += "</TEMPLATE>\r\n";
            return tempstr;
        }

        /// <summary>
        /// Finds the template with the given name in the file and shows it. Missing tags keep the
        /// defaults: start at today's midnight, stop 24 hours later, and 30 seconds each for
        /// interval, warmup and circulator. If no template has that name, the defaults are shown.
        /// </summary>
        public void ReadSettingsFromXMLFile(string name)
        {
            DateTime StartDT = DateTime.Today;
            DateTime StopDT = DateTime.Today.AddDays(1);
            int IntervalSeconds = 30, WarmupSeconds = 30, CirculatorSeconds = 30;
            Boolean Audio = false;
            ArrayList Handles = new ArrayList();

            FileStream fs;
            StreamReader sr;

            string TheStr, TemplateStr;

            int hour = 0, min = 0, sec =0;
            String PathAndFileName = sonde.globalOptions.appPath + "\\LogTemplates.txt";   
            fs = new FileStream(PathAndFileName, FileMode.Open, FileAccess.Read, FileShare.None);
            sr = new StreamReader(fs);
            TheStr = sr.ReadToEnd();
            sr.Close();

            // ExtractAndRemoveTag takes one template at a time off the front of the file text; the
            // loop ends when none is left or once a match sets TemplateStr to "".
            TemplateStr = ToolClass.ExtractAndRemoveTag("TEMPLATE", ref TheStr);
            while (TemplateStr != "")
            {
                if (ToolClass.ExtractTag("NAME", TemplateStr) == name)
                {
                    TheStr = ToolClass.ExtractTag("STARTTIME", TemplateStr);
                    if (TheStr != "")
                    {                       
                        ToolClass.StrToTime(TheStr,ref hour, ref min, ref sec);
                        // The start is today's date plus the stored time of day, and the duration
                        // counts from it; STARTTIME 06:30:00 with DURATION 3600 gives today 06:30
                        // to 07:30.
                        StartDT = StartDT.AddSeconds(3600 * hour + 60 * min + sec);
                    }
                    TheStr = ToolClass.ExtractTag("DURATION", TemplateStr);
                    if (TheStr != "")
                    {
                        StopDT = StartDT.AddSeconds(int.Parse(TheStr));   
                    }
                    TheStr = ToolClass.ExtractTag("INTERVAL", TemplateStr);
                    if (TheStr != "")
                    {
                        IntervalSeconds = int.Parse(TheStr);
                    }
                    TheStr = ToolClass.ExtractTag("WARMUP", TemplateStr);
                    if (TheStr != "")
                    {
                        WarmupSeconds = int.Parse(TheStr);
                    }
                    TheStr = ToolClass.ExtractTag("CIRCULATOR", TemplateStr);
                    if (TheStr != "")
                    {
                        CirculatorSeconds = int.Parse(TheStr);
                    }
                    TheStr = ToolClass.ExtractTag("AUDIO", TemplateStr);
                    Audio = (TheStr == "1"); 
                    // Handles are read from <1>, <2>, ... up to the first missing number, so a
                    // template's numbering must run without gaps from 1.
                    TemplateStr = ToolClass.ExtractTag("PARAMETERS", TemplateStr);
                    int i = 1;
                    TheStr = ToolClass.ExtractTag(i.ToString(), TemplateStr);
                    while (TheStr != "")
                    {
                        Handles.Add(UInt16.Parse(TheStr));
                        i++;
                        TheStr = ToolClass.ExtractTag(i.ToString(), TemplateStr);
                    }
                    TemplateStr = "";
                }
                else
                {
                    TemplateStr = ToolClass.ExtractAndRemoveTag("TEMPLATE", ref TheStr);
                }
            }

            // ShowLogFileConfig resets the flags; setting both afterwards makes the loaded
            // template count as unsaved, so a save sends both the parameters and the variables.
            ShowLogFileConfig(StartDT, StopDT, IntervalSeconds, WarmupSeconds, CirculatorSeconds, Audio, Handles);
            this.LogFileParamsChanged = true;
            this.LogFileVarsChanged = true;
        }

        /// <summary>
        /// Asks for a name in an InputBox seeded with the existing names; an empty result ends the
        /// save. The whole file is then rewritten: every template with a different name is kept,
        /// and the new one is appended. Saving under an existing name therefore replaces that
        /// template and moves it to the end.
        /// </summary>
        private void saveTemplate()
        {
            InputBox Box = new InputBox(sonde.globalOptions.GetResString("TemplateName","",""), "", GetTemplateNames(), true);
            Box.ShowDialog();
            string name = Box.Result;
            Box.Dispose();

            if (name == "")
            {
                return;
            }

            String PathAndFileName = sonde.globalOptions.appPath + "\\LogTemplates.txt";   
            
            string newtemplatestr = GetSettingsAsXMLString(name);

            // OpenOrCreate lets the first save work when the template file does not yet exist.
            FileStream fs = new FileStream(PathAndFileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.None);
            StreamReader sr = new StreamReader(fs);
            string OldTemplatesStr = sr.ReadToEnd();
            sr.Close();

            string TemplateStr;
            string NewTemplatesStr = "";

            TemplateStr = ToolClass.ExtractAndRemoveTag("TEMPLATE", ref OldTemplatesStr);
            while (TemplateStr != "")
            {
                if (ToolClass.ExtractTag("NAME", TemplateStr) != name)
                {
                    // The extracted text is the inner content, so it is wrapped again in TEMPLATE
                    // tags to keep the block intact.
                    NewTemplatesStr += "<TEMPLATE>" + TemplateStr + "</TEMPLATE>\r\n";
                }
                TemplateStr = ToolClass.ExtractAndRemoveTag("TEMPLATE", ref OldTemplatesStr);
            }
            NewTemplatesStr += newtemplatestr;


            // FileMode.Create truncates, so the file holds exactly the rebuilt text.
            fs = new FileStream(PathAndFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(NewTemplatesStr);
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// Returns the template names in file order; the list is empty when the file does not
        /// exist.
        /// </summary>
        private ArrayList GetTemplateNames()
        {
            ArrayList retval = new ArrayList();
            string TemplatesStr;
            string TemplateStr;

            string PathAndFileName = sonde.globalOptions.appPath + "\\LogTemplates.txt";   
            if (File.Exists(PathAndFileName))
            {
                FileStream fs = new FileStream(PathAndFileName, FileMode.Open, FileAccess.Read, FileShare.None);
                StreamReader sr = new StreamReader(fs);
                TemplatesStr = sr.ReadToEnd();
                sr.Close();

                TemplateStr = ToolClass.ExtractAndRemoveTag("TEMPLATE", ref TemplatesStr);
                while (TemplateStr != "")
                {
                    retval.Add(ToolClass.ExtractTag("NAME", TemplateStr));
                    TemplateStr = ToolClass.ExtractAndRemoveTag("TEMPLATE", ref TemplatesStr);
                }

            }
            return retval;
        }

        /// <summary>
        /// Handler for the Save menu item.
        /// </summary>
        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            saveTemplate();
        }

        /// <summary>
        /// Picks a template name through an InputBox and loads it; does nothing when the file has
        /// no templates.
        /// </summary>
        private void menuItem2_Click(object sender, System.EventArgs e)
        {

            ArrayList TemplateList = GetTemplateNames();
            if (TemplateList.Count == 0)
                return;
            InputBox Box = new InputBox(sonde.globalOptions.GetResString("TemplateName", "", ""), "", TemplateList, false);
            Box.ShowDialog();
            string name = Box.Result;
            ReadSettingsFromXMLFile(name);

        }

        private void selectTemplate(object sender, System.EventArgs e)
        {
            // The menu item's text is the template name, as set in AddDynamicMenus.
            string name = ((MenuItem)sender).Text;
            ReadSettingsFromXMLFile(name);
        }

        /// <summary>
        /// Shared handler for every time control, both date pickers and the audio check box.
        /// </summary>
        private void SetupVariableChanged(object sender, System.EventArgs e)
        {
            LogFileVarsChanged = true;
        }

        private void paramListView_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // Check changes made by code, in ShowLogFileConfig and MoveListItem, also set this
            // flag, which is why both flags are cleared after the controls are filled.
            LogFileParamsChanged = true;
        }

        /// <summary>
        /// With no pending edits the form closes without asking. Otherwise: Yes saves and closes
        /// only if the save succeeds, No closes and discards the edits, and Cancel keeps the form
        /// open.
        /// </summary>
        private void TLogFileSetupForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // if there are unsaved changes, give a warning as the user leaves this form.
            if ((LogFileVarsChanged) || (LogFileParamsChanged))
            {
                
                DialogResult result = MessageBox.Show(sonde.globalOptions.GetResString("SetupNotSaved","","") + "\r\n" + sonde.globalOptions.GetResString("SaveSetupNow","",""), "Warning", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    if (this.SaveSettings())
                    {
                        e.Cancel = false;  // No cancel the close event
                    }
                    else
                    {
                        e.Cancel = true;   // Yes cancel the close events
                    }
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
        }

        private void label1_ParentChanged(object sender, EventArgs e)
        {

        }
    }
}
