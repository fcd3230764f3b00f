/*
 * Provides a tabbed settings dialog for a connected sonde, covering instrument info, driver slots,
 * communication, battery, date and time, TTY mode and log files. On construction, DisplaySettings
 * reads values from the sonde object into the controls, hides or removes tabs and controls that
 * the reported firmware version does not support, and then clears the four pending-edit flags.
 * Control change events set those flags and enable the matching Save button. Each Save handler
 * checks the login level, writes sonde slave variables and stores them on the instrument. On
 * close, the form stops the close while any flag is set and shows the tab with unsaved edits. A
 * 900 ms timer refreshes the sonde clock only while the date/time tab is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace Hydras3LTPocket
{
    public class TSettingsForm : Form
    {
        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, and put in the place and
        /// size of manualpickerPlaceHolder, which is then removed from the panel.
        /// </summary>
        private DateTimePickerControl.DateTimePicker manualpicker;
        private TSelvenorSonde sonde;
        /// <summary>
        /// These four pending-edit flags are set by control change events and cleared by the
        /// matching Save handler. TSettingsForm_Closing checks them in this order: battery,
        /// communication, log file count, auto-log.
        /// </summary>
        private bool batterySettingsChanged;
        private bool communicationSettingsChanged;
        private bool logfileCountSettingsChanged;
        private bool autoLogSettingsChanged;
        private TabControl TabControl;
        private TabPage infoTabPage;
        private TabPage communicationTabPage;
        private TabPage logFilesTabPage;
        private TabPage TTYTabPage;
        private TabPage dateTimeTabPage;
        private Label logFileslabel;
        private CheckBox autoLogCheckBox;
        private Button activateTTYModeButton;
        private Button setToPocketPCTimeButton;
        private TabPage BatteryTabPage;
        private Label label8;
        private TextBox batteryCapacityTextBox;
        private ComboBox logFilesComboBox;
        private Label label9;
        private TextBox batteryStartVoltageTextBox;
        private Label label10;
        private TextBox batteryEndVoltageTextBox;
        private Label label11;
        private ComboBox batteryTypeComboBox;
        private Label label12;
        private Label label13;
        private Label label14;
        private Label label15;
        private Label label16;
        private Label label17;
        private TextBox instrumentIDTextBox;
        private Label manufacturerLabel;
        private Label modelLabel;
        private Label serialLabel;
        private Label softwareLabel;
        private Label modbusLabel;
        private MainMenu mainMenu1;
        private Button setIDButton;
        private System.Windows.Forms.Timer timer;
        private Panel panel1;
        private Label label18;
        private Label sondeTimeLabel;
        private Label sondeDateLabel;
        private Label label7;
        private Label label6;
        private Panel panel2;
        private Label manualpickerPlaceHolder;
        private ComboBox secondComboBox;
        private ComboBox minuteComboBox;
        private ComboBox hourComboBox;
        private Button batterySaveSettingsButton;
        private Panel panel3;
        private CheckBox SDIContinuousModeCheckBox;
        private NumericUpDown SDIDelayUpDown;
        private NumericUpDown SDIAddressUpDown;
        private CheckBox SDIEnabledCheckBox;
        private Label label3;
        private NumericUpDown modbusAddressUpDown;
        private Label label2;
        private Label label1;
        private ComboBox baudrateComboBox;
        private Button communicationSaveSettingsButton;
        private Label sdi2label;
        private Label sdi1label;
        private Button setClockManuallyButton;
        private ComboBox dateFormatComboBox;
        private CheckBox useDTDelimiterCheckBox;
        private Label label5;
        private Label label19;
        private Button circStartButton;
        private Button circStopButton;
        private Button audioOnButton;
        private Button audioOffButton;
        private Button autoLogSaveSettingButton;
        private InputPanel inputPanel;
        private Button SetParameterOrderButton;
        private TabPage DriversTabPage;
        private ListView listView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Label dateFormatLabel;
        private Button logFilesSaveSettingsButton;

        /// <summary>
        /// The sonde passed in is kept for the form's lifetime. Every handler reads from it and
        /// writes to it, and it also supplies the localized strings through globalOptions.
        /// </summary>
        public TSettingsForm(TSelvenorSonde sonde)
        {
            InitializeComponent();
            this.sonde = sonde;
            // The placeholder is only a layout marker. The picker takes its Location and Size, is
            // added to the same parent panel, and the label is then taken out so the two do not
            // overlap.
            this.manualpicker = new DateTimePickerControl.DateTimePicker();
            this.manualpicker.Location = this.manualpickerPlaceHolder.Location;
            this.manualpicker.Size = this.manualpickerPlaceHolder.Size;
            this.manualpickerPlaceHolder.Parent.Controls.Add(this.manualpicker);
            this.manualpickerPlaceHolder.Parent.Controls.Remove(this.manualpickerPlaceHolder);
            this.manualpicker.Format = DateTimePickerControl.DateTimePickerFormat.Short;
            // The entries are added in order with two-digit text, so an item's index equals its
            // numeric value: index 7 is "07". setClockManuallyButton_Click and
            // TabControl_SelectedIndexChanged rely on this and use SelectedIndex directly as
            // hours, minutes and seconds.
            for (int i = 0; i < 24; i++)
              this.hourComboBox.Items.Add(i.ToString().PadLeft(2, '0'));
            for (int i = 0; i < 60; i++)
              this.minuteComboBox.Items.Add(i.ToString().PadLeft(2, '0'));
            for (int i = 0; i < 60; i++)
              this.secondComboBox.Items.Add(i.ToString().PadLeft(2, '0'));
            // Clears the resource-loaded items before adding fixed codes. The order MMDDYY,
            // DDMMYY, YYMMDD sets the index (0, 1, 2) that is exchanged with sonde.DateFormat.
            this.dateFormatComboBox.Items.Clear();
            this.dateFormatComboBox.Items.Add("MMDDYY");
            this.dateFormatComboBox.Items.Add("DDMMYY");
            this.dateFormatComboBox.Items.Add("YYMMDD");
            // The resource-loaded items are replaced with localized names. The selected index (0
            // or 1) is later passed as the battery type character to SetBatteryType.
            this.batteryTypeComboBox.Items.Clear();
            this.batteryTypeComboBox.Items.Add(sonde.globalOptions.GetResString("Internal", "", ""));
            this.batteryTypeComboBox.Items.Add(sonde.globalOptions.GetResString("External", "", ""));
            this.batteryTypeComboBox.SelectedIndex = 0;
            // DisplaySettings and the SelectedIndex assignment above set control values, and that
            // fires the change handlers that raise the pending-edit flags. The flags are reset
            // after the displaying is done so a freshly opened form does not count as edited.
            this.DisplaySettings();
            this.batterySettingsChanged = false;
            this.communicationSettingsChanged = false;
            this.logfileCountSettingsChanged = false;
            this.autoLogSettingsChanged = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control from the form's resource file, fills the tabs and wires the events.
        /// Some handlers are shared: audioOnButton_Click serves both audio buttons,
        /// circStartButton_Click serves both circulator buttons, all battery inputs raise
        /// batterySettingsChanged, and every communication input uses
        /// baudrateComboBox_SelectedIndexChanged. The SDI delay is limited to 5 to 994 and the bus
        /// address to 1 to 255. The timer starts enabled at 900 ms.
        /// </summary>
        private void InitializeComponent()
        {
          System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (Hydras3LTPocket.TSettingsForm));
          this.TabControl = new TabControl();
          this.infoTabPage = new TabPage();
          this.audioOffButton = new Button();
          this.audioOnButton = new Button();
          this.circStopButton = new Button();
          this.circStartButton = new Button();
          this.label19 = new Label();
          this.label5 = new Label();
          this.setIDButton = new Button();
          this.modbusLabel = new Label();
          this.softwareLabel = new Label();
          this.serialLabel = new Label();
          this.modelLabel = new Label();
          this.manufacturerLabel = new Label();
          this.instrumentIDTextBox = new TextBox();
          this.label17 = new Label();
          this.label16 = new Label();
          this.label15 = new Label();
          this.label14 = new Label();
          this.label13 = new Label();
          this.label12 = new Label();
          this.BatteryTabPage = new TabPage();
          this.batterySaveSettingsButton = new Button();
          this.batteryTypeComboBox = new ComboBox();
          this.label11 = new Label();
          this.batteryEndVoltageTextBox = new TextBox();
          this.label10 = new Label();
          this.batteryStartVoltageTextBox = new TextBox();
          this.label9 = new Label();
          this.batteryCapacityTextBox = new TextBox();
          this.label8 = new Label();
          this.dateTimeTabPage = new TabPage();
          this.useDTDelimiterCheckBox = new CheckBox();
          this.dateFormatComboBox = new ComboBox();
          this.dateFormatLabel = new Label();
          this.panel2 = new Panel();
          this.setClockManuallyButton = new Button();
          this.manualpickerPlaceHolder = new Label();
          this.secondComboBox = new ComboBox();
          this.minuteComboBox = new ComboBox();
          this.hourComboBox = new ComboBox();
          this.panel1 = new Panel();
          this.label18 = new Label();
          this.sondeTimeLabel = new Label();
          this.sondeDateLabel = new Label();
          this.label7 = new Label();
          this.label6 = new Label();
          this.setToPocketPCTimeButton = new Button();
          this.TTYTabPage = new TabPage();
          this.activateTTYModeButton = new Button();
          this.DriversTabPage = new TabPage();
          this.listView = new ListView();
          this.columnHeader1 = new ColumnHeader();
          this.columnHeader2 = new ColumnHeader();
          this.columnHeader3 = new ColumnHeader();
          this.communicationTabPage = new TabPage();
          this.SetParameterOrderButton = new Button();
          this.panel3 = new Panel();
          this.SDIContinuousModeCheckBox = new CheckBox();
          this.SDIDelayUpDown = new NumericUpDown();
          this.sdi2label = new Label();
          this.SDIAddressUpDown = new NumericUpDown();
          this.sdi1label = new Label();
          this.SDIEnabledCheckBox = new CheckBox();
          this.label3 = new Label();
          this.modbusAddressUpDown = new NumericUpDown();
          this.label2 = new Label();
          this.label1 = new Label();
          this.baudrateComboBox = new ComboBox();
          this.communicationSaveSettingsButton = new Button();
          this.logFilesTabPage = new TabPage();
          this.autoLogSaveSettingButton = new Button();
          this.logFilesSaveSettingsButton = new Button();
          this.autoLogCheckBox = new CheckBox();
          this.logFilesComboBox = new ComboBox();
          this.logFileslabel = new Label();
          this.mainMenu1 = new MainMenu();
          this.timer = new System.Windows.Forms.Timer();
          this.inputPanel = new InputPanel();
          this.TabControl.Controls.Add(this.infoTabPage);
          this.TabControl.Controls.Add(this.DriversTabPage);
          this.TabControl.Controls.Add(this.communicationTabPage);
          this.TabControl.Controls.Add(this.BatteryTabPage);
          this.TabControl.Controls.Add(this.dateTimeTabPage);
          this.TabControl.Controls.Add(this.TTYTabPage);
          this.TabControl.Controls.Add(this.logFilesTabPage);
          this.TabControl.Enabled = (bool) resources.GetObject("TabControl.Enabled");
          this.TabControl.Font = (Font) resources.GetObject("TabControl.Font");
          this.TabControl.Location = (Point) resources.GetObject("TabControl.Location");
          this.TabControl.SelectedIndex = 0;
          this.TabControl.Size = (Size) resources.GetObject("TabControl.Size");
          this.TabControl.Text = resources.GetString("TabControl.Text");
          this.TabControl.Visible = (bool) resources.GetObject("TabControl.Visible");
          this.TabControl.SelectedIndexChanged += new EventHandler(this.TabControl_SelectedIndexChanged);
          this.infoTabPage.Controls.Add(this.audioOffButton);
          this.infoTabPage.Controls.Add(this.audioOnButton);
          this.infoTabPage.Controls.Add(this.circStopButton);
          this.infoTabPage.Controls.Add(this.circStartButton);
          this.infoTabPage.Controls.Add(this.label19);
          this.infoTabPage.Controls.Add(this.label5);
          this.infoTabPage.Controls.Add(this.setIDButton);
          this.infoTabPage.Controls.Add(this.modbusLabel);
          this.infoTabPage.Controls.Add(this.softwareLabel);
          this.infoTabPage.Controls.Add(this.serialLabel);
          this.infoTabPage.Controls.Add(this.modelLabel);
          this.infoTabPage.Controls.Add(this.manufacturerLabel);
          this.infoTabPage.Controls.Add(this.instrumentIDTextBox);
          this.infoTabPage.Controls.Add(this.label17);
          this.infoTabPage.Controls.Add(this.label16);
          this.infoTabPage.Controls.Add(this.label15);
          this.infoTabPage.Controls.Add(this.label14);
          this.infoTabPage.Controls.Add(this.label13);
          this.infoTabPage.Controls.Add(this.label12);
          this.infoTabPage.Enabled = (bool) resources.GetObject("infoTabPage.Enabled");
          this.infoTabPage.Location = (Point) resources.GetObject("infoTabPage.Location");
          this.infoTabPage.Size = (Size) resources.GetObject("infoTabPage.Size");
          this.infoTabPage.Text = resources.GetString("infoTabPage.Text");
          this.audioOffButton.Enabled = (bool) resources.GetObject("audioOffButton.Enabled");
          this.audioOffButton.Font = (Font) resources.GetObject("audioOffButton.Font");
          this.audioOffButton.Location = (Point) resources.GetObject("audioOffButton.Location");
          this.audioOffButton.Size = (Size) resources.GetObject("audioOffButton.Size");
          this.audioOffButton.Text = resources.GetString("audioOffButton.Text");
          this.audioOffButton.Visible = (bool) resources.GetObject("audioOffButton.Visible");
          this.audioOffButton.Click += new EventHandler(this.audioOnButton_Click);
          this.audioOnButton.Enabled = (bool) resources.GetObject("audioOnButton.Enabled");
          this.audioOnButton.Font = (Font) resources.GetObject("audioOnButton.Font");
          this.audioOnButton.Location = (Point) resources.GetObject("audioOnButton.Location");
          this.audioOnButton.Size = (Size) resources.GetObject("audioOnButton.Size");
          this.audioOnButton.Text = resources.GetString("audioOnButton.Text");
          this.audioOnButton.Visible = (bool) resources.GetObject("audioOnButton.Visible");
          this.audioOnButton.Click += new EventHandler(this.audioOnButton_Click);
          this.circStopButton.Enabled = (bool) resources.GetObject("circStopButton.Enabled");
          this.circStopButton.Font = (Font) resources.GetObject("circStopButton.Font");
          this.circStopButton.Location = (Point) resources.GetObject("circStopButton.Location");
          this.circStopButton.Size = (Size) resources.GetObject("circStopButton.Size");
          this.circStopButton.Text = resources.GetString("circStopButton.Text");
          this.circStopButton.Visible = (bool) resources.GetObject("circStopButton.Visible");
          this.circStopButton.Click += new EventHandler(this.circStartButton_Click);
          this.circStartButton.Enabled = (bool) resources.GetObject("circStartButton.Enabled");
          this.circStartButton.Font = (Font) resources.GetObject("circStartButton.Font");
          this.circStartButton.Location = (Point) resources.GetObject("circStartButton.Location");
          this.circStartButton.Size = (Size) resources.GetObject("circStartButton.Size");
          this.circStartButton.Text = resources.GetString("circStartButton.Text");
          this.circStartButton.Visible = (bool) resources.GetObject("circStartButton.Visible");
          this.circStartButton.Click += new EventHandler(this.circStartButton_Click);
          this.label19.Enabled = (bool) resources.GetObject("label19.Enabled");
          this.label19.Font = (Font) resources.GetObject("label19.Font");
          this.label19.Location = (Point) resources.GetObject("label19.Location");
          this.label19.Size = (Size) resources.GetObject("label19.Size");
          this.label19.Text = resources.GetString("label19.Text");
          this.label19.TextAlign = (ContentAlignment) resources.GetObject("label19.TextAlign");
          this.label19.Visible = (bool) resources.GetObject("label19.Visible");
          this.label5.Enabled = (bool) resources.GetObject("label5.Enabled");
          this.label5.Font = (Font) resources.GetObject("label5.Font");
          this.label5.Location = (Point) resources.GetObject("label5.Location");
          this.label5.Size = (Size) resources.GetObject("label5.Size");
          this.label5.Text = resources.GetString("label5.Text");
          this.label5.TextAlign = (ContentAlignment) resources.GetObject("label5.TextAlign");
          this.label5.Visible = (bool) resources.GetObject("label5.Visible");
          this.setIDButton.Enabled = (bool) resources.GetObject("setIDButton.Enabled");
          this.setIDButton.Font = (Font) resources.GetObject("setIDButton.Font");
          this.setIDButton.Location = (Point) resources.GetObject("setIDButton.Location");
          this.setIDButton.Size = (Size) resources.GetObject("setIDButton.Size");
          this.setIDButton.Text = resources.GetString("setIDButton.Text");
          this.setIDButton.Visible = (bool) resources.GetObject("setIDButton.Visible");
          this.setIDButton.Click += new EventHandler(this.setIDButton_Click);
          this.modbusLabel.Enabled = (bool) resources.GetObject("modbusLabel.Enabled");
          this.modbusLabel.Font = (Font) resources.GetObject("modbusLabel.Font");
          this.modbusLabel.Location = (Point) resources.GetObject("modbusLabel.Location");
          this.modbusLabel.Size = (Size) resources.GetObject("modbusLabel.Size");
          this.modbusLabel.Text = resources.GetString("modbusLabel.Text");
          this.modbusLabel.TextAlign = (ContentAlignment) resources.GetObject("modbusLabel.TextAlign");
          this.modbusLabel.Visible = (bool) resources.GetObject("modbusLabel.Visible");
          this.softwareLabel.Enabled = (bool) resources.GetObject("softwareLabel.Enabled");
          this.softwareLabel.Font = (Font) resources.GetObject("softwareLabel.Font");
          this.softwareLabel.Location = (Point) resources.GetObject("softwareLabel.Location");
          this.softwareLabel.Size = (Size) resources.GetObject("softwareLabel.Size");
          this.softwareLabel.Text = resources.GetString("softwareLabel.Text");
          this.softwareLabel.TextAlign = (ContentAlignment) resources.GetObject("softwareLabel.TextAlign");
          this.softwareLabel.Visible = (bool) resources.GetObject("softwareLabel.Visible");
          this.serialLabel.Enabled = (bool) resources.GetObject("serialLabel.Enabled");
          this.serialLabel.Font = (Font) resources.GetObject("serialLabel.Font");
          this.serialLabel.Location = (Point) resources.GetObject("serialLabel.Location");
          this.serialLabel.Size = (Size) resources.GetObject("serialLabel.Size");
          this.serialLabel.Text = resources.GetString("serialLabel.Text");
          this.serialLabel.TextAlign = (ContentAlignment) resources.GetObject("serialLabel.TextAlign");
          this.serialLabel.Visible = (bool) resources.GetObject("serialLabel.Visible");
          this.modelLabel.Enabled = (bool) resources.GetObject("modelLabel.Enabled");
          this.modelLabel.Font = (Font) resources.GetObject("modelLabel.Font");
          this.modelLabel.Location = (Point) resources.GetObject("modelLabel.Location");
          this.modelLabel.Size = (Size) resources.GetObject("modelLabel.Size");
          this.modelLabel.Text = resources.GetString("modelLabel.Text");
          this.modelLabel.TextAlign = (ContentAlignment) resources.GetObject("modelLabel.TextAlign");
          this.modelLabel.Visible = (bool) resources.GetObject("modelLabel.Visible");
          this.manufacturerLabel.Enabled = (bool) resources.GetObject("manufacturerLabel.Enabled");
          this.manufacturerLabel.Font = (Font) resources.GetObject("manufacturerLabel.Font");
          this.manufacturerLabel.Location = (Point) resources.GetObject("manufacturerLabel.Location");
          this.manufacturerLabel.Size = (Size) resources.GetObject("manufacturerLabel.Size");
          this.manufacturerLabel.Text = resources.GetString("manufacturerLabel.Text");
          this.manufacturerLabel.TextAlign = (ContentAlignment) resources.GetObject("manufacturerLabel.TextAlign");
          this.manufacturerLabel.Visible = (bool) resources.GetObject("manufacturerLabel.Visible");
          this.instrumentIDTextBox.Enabled = (bool) resources.GetObject("instrumentIDTextBox.Enabled");
          this.instrumentIDTextBox.Font = (Font) resources.GetObject("instrumentIDTextBox.Font");
          this.instrumentIDTextBox.Location = (Point) resources.GetObject("instrumentIDTextBox.Location");
          this.instrumentIDTextBox.MaxLength = (int) resources.GetObject("instrumentIDTextBox.MaxLength");
          this.instrumentIDTextBox.Multiline = (bool) resources.GetObject("instrumentIDTextBox.Multiline");
          this.instrumentIDTextBox.PasswordChar = (char) resources.GetObject("instrumentIDTextBox.PasswordChar");
          this.instrumentIDTextBox.ScrollBars = (ScrollBars) resources.GetObject("instrumentIDTextBox.ScrollBars");
          this.instrumentIDTextBox.Size = (Size) resources.GetObject("instrumentIDTextBox.Size");
          this.instrumentIDTextBox.Text = resources.GetString("instrumentIDTextBox.Text");
          this.instrumentIDTextBox.TextAlign = (HorizontalAlignment) resources.GetObject("instrumentIDTextBox.TextAlign");
          this.instrumentIDTextBox.Visible = (bool) resources.GetObject("instrumentIDTextBox.Visible");
          this.instrumentIDTextBox.WordWrap = (bool) resources.GetObject("instrumentIDTextBox.WordWrap");
          this.instrumentIDTextBox.GotFocus += new EventHandler(this.instrumentIDTextBox_GotFocus);
          this.instrumentIDTextBox.TextChanged += new EventHandler(this.instrumentIDTextBox_TextChanged);
          this.label17.Enabled = (bool) resources.GetObject("label17.Enabled");
          this.label17.Font = (Font) resources.GetObject("label17.Font");
          this.label17.Location = (Point) resources.GetObject("label17.Location");
          this.label17.Size = (Size) resources.GetObject("label17.Size");
          this.label17.Text = resources.GetString("label17.Text");
          this.label17.TextAlign = (ContentAlignment) resources.GetObject("label17.TextAlign");
          this.label17.Visible = (bool) resources.GetObject("label17.Visible");
          this.label16.Enabled = (bool) resources.GetObject("label16.Enabled");
          this.label16.Font = (Font) resources.GetObject("label16.Font");
          this.label16.Location = (Point) resources.GetObject("label16.Location");
          this.label16.Size = (Size) resources.GetObject("label16.Size");
          this.label16.Text = resources.GetString("label16.Text");
          this.label16.TextAlign = (ContentAlignment) resources.GetObject("label16.TextAlign");
          this.label16.Visible = (bool) resources.GetObject("label16.Visible");
          this.label15.Enabled = (bool) resources.GetObject("label15.Enabled");
          this.label15.Font = (Font) resources.GetObject("label15.Font");
          this.label15.Location = (Point) resources.GetObject("label15.Location");
          this.label15.Size = (Size) resources.GetObject("label15.Size");
          this.label15.Text = resources.GetString("label15.Text");
          this.label15.TextAlign = (ContentAlignment) resources.GetObject("label15.TextAlign");
          this.label15.Visible = (bool) resources.GetObject("label15.Visible");
          this.label14.Enabled = (bool) resources.GetObject("label14.Enabled");
          this.label14.Font = (Font) resources.GetObject("label14.Font");
          this.label14.Location = (Point) resources.GetObject("label14.Location");
          this.label14.Size = (Size) resources.GetObject("label14.Size");
          this.label14.Text = resources.GetString("label14.Text");
          this.label14.TextAlign = (ContentAlignment) resources.GetObject("label14.TextAlign");
          this.label14.Visible = (bool) resources.GetObject("label14.Visible");
          this.label13.Enabled = (bool) resources.GetObject("label13.Enabled");
          this.label13.Font = (Font) resources.GetObject("label13.Font");
          this.label13.Location = (Point) resources.GetObject("label13.Location");
          this.label13.Size = (Size) resources.GetObject("label13.Size");
          this.label13.Text = resources.GetString("label13.Text");
          this.label13.TextAlign = (ContentAlignment) resources.GetObject("label13.TextAlign");
          this.label13.Visible = (bool) resources.GetObject("label13.Visible");
          this.label12.Enabled = (bool) resources.GetObject("label12.Enabled");
          this.label12.Font = (Font) resources.GetObject("label12.Font");
          this.label12.Location = (Point) resources.GetObject("label12.Location");
          this.label12.Size = (Size) resources.GetObject("label12.Size");
          this.label12.Text = resources.GetString("label12.Text");
          this.label12.TextAlign = (ContentAlignment) resources.GetObject("label12.TextAlign");
          this.label12.Visible = (bool) resources.GetObject("label12.Visible");
          this.BatteryTabPage.Controls.Add(this.batterySaveSettingsButton);
          this.BatteryTabPage.Controls.Add(this.batteryTypeComboBox);
          this.BatteryTabPage.Controls.Add(this.label11);
          this.BatteryTabPage.Controls.Add(this.batteryEndVoltageTextBox);
          this.BatteryTabPage.Controls.Add(this.label10);
          this.BatteryTabPage.Controls.Add(this.batteryStartVoltageTextBox);
          this.BatteryTabPage.Controls.Add(this.label9);
          this.BatteryTabPage.Controls.Add(this.batteryCapacityTextBox);
          this.BatteryTabPage.Controls.Add(this.label8);
          this.BatteryTabPage.Enabled = (bool) resources.GetObject("BatteryTabPage.Enabled");
          this.BatteryTabPage.Location = (Point) resources.GetObject("BatteryTabPage.Location");
          this.BatteryTabPage.Size = (Size) resources.GetObject("BatteryTabPage.Size");
          this.BatteryTabPage.Text = resources.GetString("BatteryTabPage.Text");
          this.batterySaveSettingsButton.Enabled = (bool) resources.GetObject("batterySaveSettingsButton.Enabled");
          this.batterySaveSettingsButton.Font = (Font) resources.GetObject("batterySaveSettingsButton.Font");
          this.batterySaveSettingsButton.Location = (Point) resources.GetObject("batterySaveSettingsButton.Location");
          this.batterySaveSettingsButton.Size = (Size) resources.GetObject("batterySaveSettingsButton.Size");
          this.batterySaveSettingsButton.Text = resources.GetString("batterySaveSettingsButton.Text");
          this.batterySaveSettingsButton.Visible = (bool) resources.GetObject("batterySaveSettingsButton.Visible");
          this.batterySaveSettingsButton.Click += new EventHandler(this.batterySaveSettingsbutton_Click);
          this.batteryTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
          this.batteryTypeComboBox.Enabled = (bool) resources.GetObject("batteryTypeComboBox.Enabled");
          this.batteryTypeComboBox.Font = (Font) resources.GetObject("batteryTypeComboBox.Font");
          this.batteryTypeComboBox.Items.Add(resources.GetString("resource"));
          this.batteryTypeComboBox.Items.Add(resources.GetString("resource1"));
          this.batteryTypeComboBox.Location = (Point) resources.GetObject("batteryTypeComboBox.Location");
          this.batteryTypeComboBox.Size = (Size) resources.GetObject("batteryTypeComboBox.Size");
          this.batteryTypeComboBox.Text = resources.GetString("batteryTypeComboBox.Text");
          this.batteryTypeComboBox.Visible = (bool) resources.GetObject("batteryTypeComboBox.Visible");
          this.batteryTypeComboBox.SelectedIndexChanged += new EventHandler(this.batteryCapacityTextBox_TextChanged);
          this.label11.Enabled = (bool) resources.GetObject("label11.Enabled");
          this.label11.Font = (Font) resources.GetObject("label11.Font");
          this.label11.Location = (Point) resources.GetObject("label11.Location");
          this.label11.Size = (Size) resources.GetObject("label11.Size");
          this.label11.Text = resources.GetString("label11.Text");
          this.label11.TextAlign = (ContentAlignment) resources.GetObject("label11.TextAlign");
          this.label11.Visible = (bool) resources.GetObject("label11.Visible");
          this.batteryEndVoltageTextBox.Enabled = (bool) resources.GetObject("batteryEndVoltageTextBox.Enabled");
          this.batteryEndVoltageTextBox.Font = (Font) resources.GetObject("batteryEndVoltageTextBox.Font");
          this.batteryEndVoltageTextBox.Location = (Point) resources.GetObject("batteryEndVoltageTextBox.Location");
          this.batteryEndVoltageTextBox.MaxLength = (int) resources.GetObject("batteryEndVoltageTextBox.MaxLength");
          this.batteryEndVoltageTextBox.Multiline = (bool) resources.GetObject("batteryEndVoltageTextBox.Multiline");
          this.batteryEndVoltageTextBox.PasswordChar = (char) resources.GetObject("batteryEndVoltageTextBox.PasswordChar");
          this.batteryEndVoltageTextBox.ScrollBars = (ScrollBars) resources.GetObject("batteryEndVoltageTextBox.ScrollBars");
          this.batteryEndVoltageTextBox.Size = (Size) resources.GetObject("batteryEndVoltageTextBox.Size");
          this.batteryEndVoltageTextBox.Text = resources.GetString("batteryEndVoltageTextBox.Text");
          this.batteryEndVoltageTextBox.TextAlign = (HorizontalAlignment) resources.GetObject("batteryEndVoltageTextBox.TextAlign");
          this.batteryEndVoltageTextBox.Visible = (bool) resources.GetObject("batteryEndVoltageTextBox.Visible");
          this.batteryEndVoltageTextBox.WordWrap = (bool) resources.GetObject("batteryEndVoltageTextBox.WordWrap");
          this.batteryEndVoltageTextBox.TextChanged += new EventHandler(this.batteryCapacityTextBox_TextChanged);
          this.label10.Enabled = (bool) resources.GetObject("label10.Enabled");
          this.label10.Font = (Font) resources.GetObject("label10.Font");
          this.label10.Location = (Point) resources.GetObject("label10.Location");
          this.label10.Size = (Size) resources.GetObject("label10.Size");
          this.label10.Text = resources.GetString("label10.Text");
          this.label10.TextAlign = (ContentAlignment) resources.GetObject("label10.TextAlign");
          this.label10.Visible = (bool) resources.GetObject("label10.Visible");
          this.batteryStartVoltageTextBox.Enabled = (bool) resources.GetObject("batteryStartVoltageTextBox.Enabled");
          this.batteryStartVoltageTextBox.Font = (Font) resources.GetObject("batteryStartVoltageTextBox.Font");
          this.batteryStartVoltageTextBox.Location = (Point) resources.GetObject("batteryStartVoltageTextBox.Location");
          this.batteryStartVoltageTextBox.MaxLength = (int) resources.GetObject("batteryStartVoltageTextBox.MaxLength");
          this.batteryStartVoltageTextBox.Multiline = (bool) resources.GetObject("batteryStartVoltageTextBox.Multiline");
          this.batteryStartVoltageTextBox.PasswordChar = (char) resources.GetObject("batteryStartVoltageTextBox.PasswordChar");
          this.batteryStartVoltageTextBox.ScrollBars = (ScrollBars) resources.GetObject("batteryStartVoltageTextBox.ScrollBars");
          this.batteryStartVoltageTextBox.Size = (Size) resources.GetObject("batteryStartVoltageTextBox.Size");
          this.batteryStartVoltageTextBox.Text = resources.GetString("batteryStartVoltageTextBox.Text");
          this.batteryStartVoltageTextBox.TextAlign = (HorizontalAlignment) resources.GetObject("batteryStartVoltageTextBox.TextAlign");
          this.batteryStartVoltageTextBox.Visible = (bool) resources.GetObject("batteryStartVoltageTextBox.Visible");
          this.batteryStartVoltageTextBox.WordWrap = (bool) resources.GetObject("batteryStartVoltageTextBox.WordWrap");
          this.batteryStartVoltageTextBox.TextChanged += new EventHandler(this.batteryCapacityTextBox_TextChanged);
          this.label9.Enabled = (bool) resources.GetObject("label9.Enabled");
          this.label9.Font = (Font) resources.GetObject("label9.Font");
          this.label9.Location = (Point) resources.GetObject("label9.Location");
          this.label9.Size = (Size) resources.GetObject("label9.Size");
          this.label9.Text = resources.GetString("label9.Text");
          this.label9.TextAlign = (ContentAlignment) resources.GetObject("label9.TextAlign");
          this.label9.Visible = (bool) resources.GetObject("label9.Visible");
          this.batteryCapacityTextBox.Enabled = (bool) resources.GetObject("batteryCapacityTextBox.Enabled");
          this.batteryCapacityTextBox.Font = (Font) resources.GetObject("batteryCapacityTextBox.Font");
          this.batteryCapacityTextBox.Location = (Point) resources.GetObject("batteryCapacityTextBox.Location");
          this.batteryCapacityTextBox.MaxLength = (int) resources.GetObject("batteryCapacityTextBox.MaxLength");
          this.batteryCapacityTextBox.Multiline = (bool) resources.GetObject("batteryCapacityTextBox.Multiline");
          this.batteryCapacityTextBox.PasswordChar = (char) resources.GetObject("batteryCapacityTextBox.PasswordChar");
          this.batteryCapacityTextBox.ScrollBars = (ScrollBars) resources.GetObject("batteryCapacityTextBox.ScrollBars");
          this.batteryCapacityTextBox.Size = (Size) resources.GetObject("batteryCapacityTextBox.Size");
          this.batteryCapacityTextBox.Text = resources.GetString("batteryCapacityTextBox.Text");
          this.batteryCapacityTextBox.TextAlign = (HorizontalAlignment) resources.GetObject("batteryCapacityTextBox.TextAlign");
          this.batteryCapacityTextBox.Visible = (bool) resources.GetObject("batteryCapacityTextBox.Visible");
          this.batteryCapacityTextBox.WordWrap = (bool) resources.GetObject("batteryCapacityTextBox.WordWrap");
          this.batteryCapacityTextBox.TextChanged += new EventHandler(this.batteryCapacityTextBox_TextChanged);
          this.label8.Enabled = (bool) resources.GetObject("label8.Enabled");
          this.label8.Font = (Font) resources.GetObject("label8.Font");
          this.label8.Location = (Point) resources.GetObject("label8.Location");
          this.label8.Size = (Size) resources.GetObject("label8.Size");
          this.label8.Text = resources.GetString("label8.Text");
          this.label8.TextAlign = (ContentAlignment) resources.GetObject("label8.TextAlign");
          this.label8.Visible = (bool) resources.GetObject("label8.Visible");
          this.dateTimeTabPage.Controls.Add(this.useDTDelimiterCheckBox);
          this.dateTimeTabPage.Controls.Add(this.dateFormatComboBox);
          this.dateTimeTabPage.Controls.Add(this.dateFormatLabel);
          this.dateTimeTabPage.Controls.Add(this.panel2);
          this.dateTimeTabPage.Controls.Add(this.panel1);
          this.dateTimeTabPage.Controls.Add(this.setToPocketPCTimeButton);
          this.dateTimeTabPage.Enabled = (bool) resources.GetObject("dateTimeTabPage.Enabled");
          this.dateTimeTabPage.Location = (Point) resources.GetObject("dateTimeTabPage.Location");
          this.dateTimeTabPage.Size = (Size) resources.GetObject("dateTimeTabPage.Size");
          this.dateTimeTabPage.Text = resources.GetString("dateTimeTabPage.Text");
          this.useDTDelimiterCheckBox.Enabled = (bool) resources.GetObject("useDTDelimiterCheckBox.Enabled");
          this.useDTDelimiterCheckBox.Font = (Font) resources.GetObject("useDTDelimiterCheckBox.Font");
          this.useDTDelimiterCheckBox.Location = (Point) resources.GetObject("useDTDelimiterCheckBox.Location");
          this.useDTDelimiterCheckBox.Size = (Size) resources.GetObject("useDTDelimiterCheckBox.Size");
          this.useDTDelimiterCheckBox.Text = resources.GetString("useDTDelimiterCheckBox.Text");
          this.useDTDelimiterCheckBox.Visible = (bool) resources.GetObject("useDTDelimiterCheckBox.Visible");
          this.dateFormatComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
          this.dateFormatComboBox.Enabled = (bool) resources.GetObject("dateFormatComboBox.Enabled");
          this.dateFormatComboBox.Font = (Font) resources.GetObject("dateFormatComboBox.Font");
          this.dateFormatComboBox.Items.Add(resources.GetString("resource2"));
          this.dateFormatComboBox.Items.Add(resources.GetString("resource3"));
          this.dateFormatComboBox.Items.Add(resources.GetString("resource4"));
          this.dateFormatComboBox.Location = (Point) resources.GetObject("dateFormatComboBox.Location");
          this.dateFormatComboBox.Size = (Size) resources.GetObject("dateFormatComboBox.Size");
          this.dateFormatComboBox.Text = resources.GetString("dateFormatComboBox.Text");
          this.dateFormatComboBox.Visible = (bool) resources.GetObject("dateFormatComboBox.Visible");
          this.dateFormatLabel.Enabled = (bool) resources.GetObject("dateFormatLabel.Enabled");
          this.dateFormatLabel.Font = (Font) resources.GetObject("dateFormatLabel.Font");
          this.dateFormatLabel.Location = (Point) resources.GetObject("dateFormatLabel.Location");
          this.dateFormatLabel.Size = (Size) resources.GetObject("dateFormatLabel.Size");
          this.dateFormatLabel.Text = resources.GetString("dateFormatLabel.Text");
          this.dateFormatLabel.TextAlign = (ContentAlignment) resources.GetObject("dateFormatLabel.TextAlign");
          this.dateFormatLabel.Visible = (bool) resources.GetObject("dateFormatLabel.Visible");
          this.panel2.BackColor = Color.WhiteSmoke;
          this.panel2.Controls.Add(this.setClockManuallyButton);
          this.panel2.Controls.Add(this.manualpickerPlaceHolder);
          this.panel2.Controls.Add(this.secondComboBox);
          this.panel2.Controls.Add(this.minuteComboBox);
          this.panel2.Controls.Add(this.hourComboBox);
          this.panel2.Enabled = (bool) resources.GetObject("panel2.Enabled");
          this.panel2.Location = (Point) resources.GetObject("panel2.Location");
          this.panel2.Size = (Size) resources.GetObject("panel2.Size");
          this.panel2.Text = resources.GetString("panel2.Text");
          this.panel2.Visible = (bool) resources.GetObject("panel2.Visible");
          this.setClockManuallyButton.Enabled = (bool) resources.GetObject("setClockManuallyButton.Enabled");
          this.setClockManuallyButton.Font = (Font) resources.GetObject("setClockManuallyButton.Font");
          this.setClockManuallyButton.Location = (Point) resources.GetObject("setClockManuallyButton.Location");
          this.setClockManuallyButton.Size = (Size) resources.GetObject("setClockManuallyButton.Size");
          this.setClockManuallyButton.Text = resources.GetString("setClockManuallyButton.Text");
          this.setClockManuallyButton.Visible = (bool) resources.GetObject("setClockManuallyButton.Visible");
          this.setClockManuallyButton.Click += new EventHandler(this.setClockManuallyButton_Click);
          this.manualpickerPlaceHolder.Enabled = (bool) resources.GetObject("manualpickerPlaceHolder.Enabled");
          this.manualpickerPlaceHolder.Font = (Font) resources.GetObject("manualpickerPlaceHolder.Font");
          this.manualpickerPlaceHolder.Location = (Point) resources.GetObject("manualpickerPlaceHolder.Location");
          this.manualpickerPlaceHolder.Size = (Size) resources.GetObject("manualpickerPlaceHolder.Size");
          this.manualpickerPlaceHolder.Text = resources.GetString("manualpickerPlaceHolder.Text");
          this.manualpickerPlaceHolder.TextAlign = (ContentAlignment) resources.GetObject("manualpickerPlaceHolder.TextAlign");
          this.manualpickerPlaceHolder.Visible = (bool) resources.GetObject("manualpickerPlaceHolder.Visible");
          this.secondComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
          this.secondComboBox.Enabled = (bool) resources.GetObject("secondComboBox.Enabled");
          this.secondComboBox.Font = (Font) resources.GetObject("secondComboBox.Font");
          this.secondComboBox.Location = (Point) resources.GetObject("secondComboBox.Location");
          this.secondComboBox.Size = (Size) resources.GetObject("secondComboBox.Size");
          this.secondComboBox.Text = resources.GetString("secondComboBox.Text");
          this.secondComboBox.Visible = (bool) resources.GetObject("secondComboBox.Visible");
          this.minuteComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
          this.minuteComboBox.Enabled = (bool) resources.GetObject("minuteComboBox.Enabled");
          this.minuteComboBox.Font = (Font) resources.GetObject("minuteComboBox.Font");
          this.minuteComboBox.Location = (Point) resources.GetObject("minuteComboBox.Location");
          this.minuteComboBox.Size = (Size) resources.GetObject("minuteComboBox.Size");
          this.minuteComboBox.Text = resources.GetString("minuteComboBox.Text");
          this.minuteComboBox.Visible = (bool) resources.GetObject("minuteComboBox.Visible");
          this.hourComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
          this.hourComboBox.Enabled = (bool) resources.GetObject("hourComboBox.Enabled");
          this.hourComboBox.Font = (Font) resources.GetObject("hourComboBox.Font");
          this.hourComboBox.Location = (Point) resources.GetObject("hourComboBox.Location");
          this.hourComboBox.Size = (Size) resources.GetObject("hourComboBox.Size");
          this.hourComboBox.Text = resources.GetString("hourComboBox.Text");
          this.hourComboBox.Visible = (bool) resources.GetObject("hourComboBox.Visible");
          this.panel1.BackColor = Color.WhiteSmoke;
          this.panel1.Controls.Add(this.label18);
          this.panel1.Controls.Add(this.sondeTimeLabel);
          this.panel1.Controls.Add(this.sondeDateLabel);
          this.panel1.Controls.Add(this.label7);
          this.panel1.Controls.Add(this.label6);
          this.panel1.Enabled = (bool) resources.GetObject("panel1.Enabled");
          this.panel1.Location = (Point) resources.GetObject("panel1.Location");
          this.panel1.Size = (Size) resources.GetObject("panel1.Size");
          this.panel1.Text = resources.GetString("panel1.Text");
          this.panel1.Visible = (bool) resources.GetObject("panel1.Visible");
          this.label18.Enabled = (bool) resources.GetObject("label18.Enabled");
          this.label18.Font = (Font) resources.GetObject("label18.Font");
          this.label18.Location = (Point) resources.GetObject("label18.Location");
          this.label18.Size = (Size) resources.GetObject("label18.Size");
          this.label18.Text = resources.GetString("label18.Text");
          this.label18.TextAlign = (ContentAlignment) resources.GetObject("label18.TextAlign");
          this.label18.Visible = (bool) resources.GetObject("label18.Visible");
          this.sondeTimeLabel.Enabled = (bool) resources.GetObject("sondeTimeLabel.Enabled");
          this.sondeTimeLabel.Font = (Font) resources.GetObject("sondeTimeLabel.Font");
          this.sondeTimeLabel.Location = (Point) resources.GetObject("sondeTimeLabel.Location");
          this.sondeTimeLabel.Size = (Size) resources.GetObject("sondeTimeLabel.Size");
          this.sondeTimeLabel.Text = resources.GetString("sondeTimeLabel.Text");
          this.sondeTimeLabel.TextAlign = (ContentAlignment) resources.GetObject("sondeTimeLabel.TextAlign");
          this.sondeTimeLabel.Visible = (bool) resources.GetObject("sondeTimeLabel.Visible");
          this.sondeDateLabel.Enabled = (bool) resources.GetObject("sondeDateLabel.Enabled");
          this.sondeDateLabel.Font = (Font) resources.GetObject("sondeDateLabel.Font");
          this.sondeDateLabel.Location = (Point) resources.GetObject("sondeDateLabel.Location");
          this.sondeDateLabel.Size = (Size) resources.GetObject("sondeDateLabel.Size");
          this.sondeDateLabel.Text = resources.GetString("sondeDateLabel.Text");
          this.sondeDateLabel.TextAlign = (ContentAlignment) resources.GetObject("sondeDateLabel.TextAlign");
          this.sondeDateLabel.Visible = (bool) resources.GetObject("sondeDateLabel.Visible");
          this.label7.Enabled = (bool) resources.GetObject("label7.Enabled");
          this.label7.Font = (Font) resources.GetObject("label7.Font");
          this.label7.Location = (Point) resources.GetObject("label7.Location");
          this.label7.Size = (Size) resources.GetObject("label7.Size");
          this.label7.Text = resources.GetString("label7.Text");
          this.label7.TextAlign = (ContentAlignment) resources.GetObject("label7.TextAlign");
          this.label7.Visible = (bool) resources.GetObject("label7.Visible");
          this.label6.Enabled = (bool) resources.GetObject("label6.Enabled");
          this.label6.Font = (Font) resources.GetObject("label6.Font");
          this.label6.Location = (Point) resources.GetObject("label6.Location");
          this.label6.Size = (Size) resources.GetObject("label6.Size");
          this.label6.Text = resources.GetString("label6.Text");
          this.label6.TextAlign = (ContentAlignment) resources.GetObject("label6.TextAlign");
          this.label6.Visible = (bool) resources.GetObject("label6.Visible");
          this.setToPocketPCTimeButton.Enabled = (bool) resources.GetObject("setToPocketPCTimeButton.Enabled");
          this.setToPocketPCTimeButton.Font = (Font) resources.GetObject("setToPocketPCTimeButton.Font");
          this.setToPocketPCTimeButton.Location = (Point) resources.GetObject("setToPocketPCTimeButton.Location");
          this.setToPocketPCTimeButton.Size = (Size) resources.GetObject("setToPocketPCTimeButton.Size");
          this.setToPocketPCTimeButton.Text = resources.GetString("setToPocketPCTimeButton.Text");
          this.setToPocketPCTimeButton.Visible = (bool) resources.GetObject("setToPocketPCTimeButton.Visible");
          this.setToPocketPCTimeButton.Click += new EventHandler(this.setToPocketPCTimeButton_Click);
          this.TTYTabPage.Controls.Add(this.activateTTYModeButton);
          this.TTYTabPage.Enabled = (bool) resources.GetObject("TTYTabPage.Enabled");
          this.TTYTabPage.Location = (Point) resources.GetObject("TTYTabPage.Location");
          this.TTYTabPage.Size = (Size) resources.GetObject("TTYTabPage.Size");
          this.TTYTabPage.Text = resources.GetString("TTYTabPage.Text");
          this.activateTTYModeButton.Enabled = (bool) resources.GetObject("activateTTYModeButton.Enabled");
          this.activateTTYModeButton.Font = (Font) resources.GetObject("activateTTYModeButton.Font");
          this.activateTTYModeButton.Location = (Point) resources.GetObject("activateTTYModeButton.Location");
          this.activateTTYModeButton.Size = (Size) resources.GetObject("activateTTYModeButton.Size");
          this.activateTTYModeButton.Text = resources.GetString("activateTTYModeButton.Text");
          this.activateTTYModeButton.Visible = (bool) resources.GetObject("activateTTYModeButton.Visible");
          this.activateTTYModeButton.Click += new EventHandler(this.activateTTYModeButton_Click);
          this.DriversTabPage.Controls.Add(this.listView);
          this.DriversTabPage.Enabled = (bool) resources.GetObject("DriversTabPage.Enabled");
          this.DriversTabPage.Location = (Point) resources.GetObject("DriversTabPage.Location");
          this.DriversTabPage.Size = (Size) resources.GetObject("DriversTabPage.Size");
          this.DriversTabPage.Text = resources.GetString("DriversTabPage.Text");
          this.listView.Columns.Add(this.columnHeader1);
          this.listView.Columns.Add(this.columnHeader2);
          this.listView.Columns.Add(this.columnHeader3);
          this.listView.Enabled = (bool) resources.GetObject("listView.Enabled");
          this.listView.Location = (Point) resources.GetObject("listView.Location");
          this.listView.Size = (Size) resources.GetObject("listView.Size");
          this.listView.Text = resources.GetString("listView.Text");
          this.listView.View = View.Details;
          this.listView.Visible = (bool) resources.GetObject("listView.Visible");
          this.columnHeader1.Text = resources.GetString("columnHeader1.Text");
          this.columnHeader1.TextAlign = (HorizontalAlignment) resources.GetObject("columnHeader1.TextAlign");
          this.columnHeader1.Width = (int) resources.GetObject("columnHeader1.Width");
          this.columnHeader2.Text = resources.GetString("columnHeader2.Text");
          this.columnHeader2.TextAlign = (HorizontalAlignment) resources.GetObject("columnHeader2.TextAlign");
          this.columnHeader2.Width = (int) resources.GetObject("columnHeader2.Width");
          this.columnHeader3.Text = resources.GetString("columnHeader3.Text");
          this.columnHeader3.TextAlign = (HorizontalAlignment) resources.GetObject("columnHeader3.TextAlign");
          this.columnHeader3.Width = (int) resources.GetObject("columnHeader3.Width");
          this.communicationTabPage.Controls.Add(this.SetParameterOrderButton);
          this.communicationTabPage.Controls.Add(this.panel3);
          this.communicationTabPage.Controls.Add(this.communicationSaveSettingsButton);
          this.communicationTabPage.Enabled = (bool) resources.GetObject("communicationTabPage.Enabled");
          this.communicationTabPage.Location = (Point) resources.GetObject("communicationTabPage.Location");
          this.communicationTabPage.Size = (Size) resources.GetObject("communicationTabPage.Size");
          this.communicationTabPage.Text = resources.GetString("communicationTabPage.Text");
          this.SetParameterOrderButton.Enabled = (bool) resources.GetObject("SetParameterOrderButton.Enabled");
          this.SetParameterOrderButton.Font = (Font) resources.GetObject("SetParameterOrderButton.Font");
          this.SetParameterOrderButton.Location = (Point) resources.GetObject("SetParameterOrderButton.Location");
          this.SetParameterOrderButton.Size = (Size) resources.GetObject("SetParameterOrderButton.Size");
          this.SetParameterOrderButton.Text = resources.GetString("SetParameterOrderButton.Text");
          this.SetParameterOrderButton.Visible = (bool) resources.GetObject("SetParameterOrderButton.Visible");
          this.SetParameterOrderButton.Click += new EventHandler(this.SetParameterOrderButton_Click);
          this.panel3.BackColor = Color.Gainsboro;
          this.panel3.Controls.Add(this.SDIContinuousModeCheckBox);
          this.panel3.Controls.Add(this.SDIDelayUpDown);
          this.panel3.Controls.Add(this.sdi2label);
          this.panel3.Controls.Add(this.SDIAddressUpDown);
          this.panel3.Controls.Add(this.sdi1label);
          this.panel3.Controls.Add(this.SDIEnabledCheckBox);
          this.panel3.Controls.Add(this.label3);
          this.panel3.Controls.Add(this.modbusAddressUpDown);
          this.panel3.Controls.Add(this.label2);
          this.panel3.Controls.Add(this.label1);
          this.panel3.Controls.Add(this.baudrateComboBox);
          this.panel3.Enabled = (bool) resources.GetObject("panel3.Enabled");
          this.panel3.Location = (Point) resources.GetObject("panel3.Location");
          this.panel3.Size = (Size) resources.GetObject("panel3.Size");
          this.panel3.Text = resources.GetString("panel3.Text");
          this.panel3.Visible = (bool) resources.GetObject("panel3.Visible");
          this.SDIContinuousModeCheckBox.Enabled = (bool) resources.GetObject("SDIContinuousModeCheckBox.Enabled");
          this.SDIContinuousModeCheckBox.Font = (Font) resources.GetObject("SDIContinuousModeCheckBox.Font");
          this.SDIContinuousModeCheckBox.Location = (Point) resources.GetObject("SDIContinuousModeCheckBox.Location");
          this.SDIContinuousModeCheckBox.Size = (Size) resources.GetObject("SDIContinuousModeCheckBox.Size");
          this.SDIContinuousModeCheckBox.Text = resources.GetString("SDIContinuousModeCheckBox.Text");
          this.SDIContinuousModeCheckBox.Visible = (bool) resources.GetObject("SDIContinuousModeCheckBox.Visible");
          this.SDIContinuousModeCheckBox.CheckStateChanged += new EventHandler(this.baudrateComboBox_SelectedIndexChanged);
          this.SDIDelayUpDown.Enabled = (bool) resources.GetObject("SDIDelayUpDown.Enabled");
          this.SDIDelayUpDown.Location = (Point) resources.GetObject("SDIDelayUpDown.Location");
          this.SDIDelayUpDown.Maximum = new Decimal(new int[4]
          {
            994,
            0,
            0,
            0
          });
          this.SDIDelayUpDown.Minimum = new Decimal(new int[4]
          {
            5,
            0,
            0,
            0
          });
          this.SDIDelayUpDown.Size = (Size) resources.GetObject("SDIDelayUpDown.Size");
          this.SDIDelayUpDown.Value = new Decimal(new int[4]
          {
            5,
            0,
            0,
            0
          });
          this.SDIDelayUpDown.Visible = (bool) resources.GetObject("SDIDelayUpDown.Visible");
          this.SDIDelayUpDown.ValueChanged += new EventHandler(this.baudrateComboBox_SelectedIndexChanged);
          this.sdi2label.Enabled = (bool) resources.GetObject("sdi2label.Enabled");
          this.sdi2label.Font = (Font) resources.GetObject("sdi2label.Font");
          this.sdi2label.Location = (Point) resources.GetObject("sdi2label.Location");
          this.sdi2label.Size = (Size) resources.GetObject("sdi2label.Size");
          this.sdi2label.Text = resources.GetString("sdi2label.Text");
          this.sdi2label.TextAlign = (ContentAlignment) resources.GetObject("sdi2label.TextAlign");
          this.sdi2label.Visible = (bool) resources.GetObject("sdi2label.Visible");
          this.SDIAddressUpDown.Enabled = (bool) resources.GetObject("SDIAddressUpDown.Enabled");
          this.SDIAddressUpDown.Location = (Point) resources.GetObject("SDIAddressUpDown.Location");
          this.SDIAddressUpDown.Size = (Size) resources.GetObject("SDIAddressUpDown.Size");
          this.SDIAddressUpDown.Visible = (bool) resources.GetObject("SDIAddressUpDown.Visible");
          this.SDIAddressUpDown.ValueChanged += new EventHandler(this.baudrateComboBox_SelectedIndexChanged);
          this.sdi1label.Enabled = (bool) resources.GetObject("sdi1label.Enabled");
          this.sdi1label.Font = (Font) resources.GetObject("sdi1label.Font");
          this.sdi1label.Location = (Point) resources.GetObject("sdi1label.Location");
          this.sdi1label.Size = (Size) resources.GetObject("sdi1label.Size");
          this.sdi1label.Text = resources.GetString("sdi1label.Text");
          this.sdi1label.TextAlign = (ContentAlignment) resources.GetObject("sdi1label.TextAlign");
          this.sdi1label.Visible = (bool) resources.GetObject("sdi1label.Visible");
          this.SDIEnabledCheckBox.Enabled = (bool) resources.GetObject("SDIEnabledCheckBox.Enabled");
          this.SDIEnabledCheckBox.Font = (Font) resources.GetObject("SDIEnabledCheckBox.Font");
          this.SDIEnabledCheckBox.Location = (Point) resources.GetObject("SDIEnabledCheckBox.Location");
          this.SDIEnabledCheckBox.Size = (Size) resources.GetObject("SDIEnabledCheckBox.Size");
          this.SDIEnabledCheckBox.Text = resources.GetString("SDIEnabledCheckBox.Text");
          this.SDIEnabledCheckBox.Visible = (bool) resources.GetObject("SDIEnabledCheckBox.Visible");
          this.SDIEnabledCheckBox.CheckStateChanged += new EventHandler(this.SDIEnabledCheckBox_CheckStateChanged);
          this.label3.Enabled = (bool) resources.GetObject("label3.Enabled");
          this.label3.Font = (Font) resources.GetObject("label3.Font");
          this.label3.Location = (Point) resources.GetObject("label3.Location");
          this.label3.Size = (Size) resources.GetObject("label3.Size");
          this.label3.Text = resources.GetString("label3.Text");
          this.label3.TextAlign = (ContentAlignment) resources.GetObject("label3.TextAlign");
          this.label3.Visible = (bool) resources.GetObject("label3.Visible");
          this.modbusAddressUpDown.Enabled = (bool) resources.GetObject("modbusAddressUpDown.Enabled");
          this.modbusAddressUpDown.Location = (Point) resources.GetObject("modbusAddressUpDown.Location");
          this.modbusAddressUpDown.Maximum = new Decimal(new int[4]
          {
            (int) byte.MaxValue,
            0,
            0,
            0
          });
          this.modbusAddressUpDown.Minimum = new Decimal(new int[4]
          {
            1,
            0,
            0,
            0
          });
          this.modbusAddressUpDown.Size = (Size) resources.GetObject("modbusAddressUpDown.Size");
          this.modbusAddressUpDown.Value = new Decimal(new int[4]
          {
            1,
            0,
            0,
            0
          });
          this.modbusAddressUpDown.Visible = (bool) resources.GetObject("modbusAddressUpDown.Visible");
          this.modbusAddressUpDown.ValueChanged += new EventHandler(this.baudrateComboBox_SelectedIndexChanged);
          this.label2.Enabled = (bool) resources.GetObject("label2.Enabled");
          this.label2.Font = (Font) resources.GetObject("label2.Font");
          this.label2.Location = (Point) resources.GetObject("label2.Location");
          this.label2.Size = (Size) resources.GetObject("label2.Size");
          this.label2.Text = resources.GetString("label2.Text");
          this.label2.TextAlign = (ContentAlignment) resources.GetObject("label2.TextAlign");
          this.label2.Visible = (bool) resources.GetObject("label2.Visible");
          this.label1.Enabled = (bool) resources.GetObject("label1.Enabled");
          this.label1.Font = (Font) resources.GetObject("label1.Font");
          this.label1.Location = (Point) resources.GetObject("label1.Location");
          this.label1.Size = (Size) resources.GetObject("label1.Size");
          this.label1.Text = resources.GetString("label1.Text");
          this.label1.TextAlign = (ContentAlignment) resources.GetObject("label1.TextAlign");
          this.label1.Visible = (bool) resources.GetObject("label1.Visible");
          this.baudrateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
          this.baudrateComboBox.Enabled = (bool) resources.GetObject("baudrateComboBox.Enabled");
          this.baudrateComboBox.Font = (Font) resources.GetObject("baudrateComboBox.Font");
          this.baudrateComboBox.Location = (Point) resources.GetObject("baudrateComboBox.Location");
          this.baudrateComboBox.Size = (Size) resources.GetObject("baudrateComboBox.Size");
          this.baudrateComboBox.Text = resources.GetString("baudrateComboBox.Text");
          this.baudrateComboBox.Visible = (bool) resources.GetObject("baudrateComboBox.Visible");
          this.baudrateComboBox.SelectedIndexChanged += new EventHandler(this.baudrateComboBox_SelectedIndexChanged);
          this.communicationSaveSettingsButton.Enabled = (bool) resources.GetObject("communicationSaveSettingsButton.Enabled");
          this.communicationSaveSettingsButton.Font = (Font) resources.GetObject("communicationSaveSettingsButton.Font");
          this.communicationSaveSettingsButton.Location = (Point) resources.GetObject("communicationSaveSettingsButton.Location");
          this.communicationSaveSettingsButton.Size = (Size) resources.GetObject("communicationSaveSettingsButton.Size");
          this.communicationSaveSettingsButton.Text = resources.GetString("communicationSaveSettingsButton.Text");
          this.communicationSaveSettingsButton.Visible = (bool) resources.GetObject("communicationSaveSettingsButton.Visible");
          this.communicationSaveSettingsButton.Click += new EventHandler(this.communicationSaveSettingsButton_Click);
          this.logFilesTabPage.Controls.Add(this.autoLogSaveSettingButton);
          this.logFilesTabPage.Controls.Add(this.logFilesSaveSettingsButton);
          this.logFilesTabPage.Controls.Add(this.autoLogCheckBox);
          this.logFilesTabPage.Controls.Add(this.logFilesComboBox);
          this.logFilesTabPage.Controls.Add(this.logFileslabel);
          this.logFilesTabPage.Enabled = (bool) resources.GetObject("logFilesTabPage.Enabled");
          this.logFilesTabPage.Location = (Point) resources.GetObject("logFilesTabPage.Location");
          this.logFilesTabPage.Size = (Size) resources.GetObject("logFilesTabPage.Size");
          this.logFilesTabPage.Text = resources.GetString("logFilesTabPage.Text");
          this.autoLogSaveSettingButton.Enabled = (bool) resources.GetObject("autoLogSaveSettingButton.Enabled");
          this.autoLogSaveSettingButton.Font = (Font) resources.GetObject("autoLogSaveSettingButton.Font");
          this.autoLogSaveSettingButton.Location = (Point) resources.GetObject("autoLogSaveSettingButton.Location");
          this.autoLogSaveSettingButton.Size = (Size) resources.GetObject("autoLogSaveSettingButton.Size");
          this.autoLogSaveSettingButton.Text = resources.GetString("autoLogSaveSettingButton.Text");
          this.autoLogSaveSettingButton.Visible = (bool) resources.GetObject("autoLogSaveSettingButton.Visible");
          this.autoLogSaveSettingButton.Click += new EventHandler(this.autoLogSaveSettingButton_Click);
          this.logFilesSaveSettingsButton.Enabled = (bool) resources.GetObject("logFilesSaveSettingsButton.Enabled");
          this.logFilesSaveSettingsButton.Font = (Font) resources.GetObject("logFilesSaveSettingsButton.Font");
          this.logFilesSaveSettingsButton.Location = (Point) resources.GetObject("logFilesSaveSettingsButton.Location");
          this.logFilesSaveSettingsButton.Size = (Size) resources.GetObject("logFilesSaveSettingsButton.Size");
          this.logFilesSaveSettingsButton.Text = resources.GetString("logFilesSaveSettingsButton.Text");
          this.logFilesSaveSettingsButton.Visible = (bool) resources.GetObject("logFilesSaveSettingsButton.Visible");
          this.logFilesSaveSettingsButton.Click += new EventHandler(this.logFilesSaveSettingsButton_Click);
          this.autoLogCheckBox.Enabled = (bool) resources.GetObject("autoLogCheckBox.Enabled");
          this.autoLogCheckBox.Font = (Font) resources.GetObject("autoLogCheckBox.Font");
          this.autoLogCheckBox.Location = (Point) resources.GetObject("autoLogCheckBox.Location");
          this.autoLogCheckBox.Size = (Size) resources.GetObject("autoLogCheckBox.Size");
          this.autoLogCheckBox.Text = resources.GetString("autoLogCheckBox.Text");
          this.autoLogCheckBox.Visible = (bool) resources.GetObject("autoLogCheckBox.Visible");
          this.autoLogCheckBox.CheckStateChanged += new EventHandler(this.autoLogCheckBox_CheckStateChanged);
          this.logFilesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
          this.logFilesComboBox.Enabled = (bool) resources.GetObject("logFilesComboBox.Enabled");
          this.logFilesComboBox.Font = (Font) resources.GetObject("logFilesComboBox.Font");
          this.logFilesComboBox.Location = (Point) resources.GetObject("logFilesComboBox.Location");
          this.logFilesComboBox.Size = (Size) resources.GetObject("logFilesComboBox.Size");
          this.logFilesComboBox.Text = resources.GetString("logFilesComboBox.Text");
          this.logFilesComboBox.Visible = (bool) resources.GetObject("logFilesComboBox.Visible");
          this.logFilesComboBox.SelectedIndexChanged += new EventHandler(this.logFilesComboBox_SelectedIndexChanged);
          this.logFileslabel.Enabled = (bool) resources.GetObject("logFileslabel.Enabled");
          this.logFileslabel.Font = (Font) resources.GetObject("logFileslabel.Font");
          this.logFileslabel.Location = (Point) resources.GetObject("logFileslabel.Location");
          this.logFileslabel.Size = (Size) resources.GetObject("logFileslabel.Size");
          this.logFileslabel.Text = resources.GetString("logFileslabel.Text");
          this.logFileslabel.TextAlign = (ContentAlignment) resources.GetObject("logFileslabel.TextAlign");
          this.logFileslabel.Visible = (bool) resources.GetObject("logFileslabel.Visible");
          this.timer.Enabled = true;
          this.timer.Interval = 900;
          this.timer.Tick += new EventHandler(this.timer_Tick);
          this.ClientSize = (Size) resources.GetObject("$this.ClientSize");
          this.Controls.Add(this.TabControl);
          this.Enabled = (bool) resources.GetObject("$this.Enabled");
          this.Font = (Font) resources.GetObject("$this.Font");
          this.Icon = (Icon) resources.GetObject("$this.Icon");
          this.Location = (Point) resources.GetObject("$this.Location");
          this.Menu = this.mainMenu1;
          this.Text = resources.GetString("$this.Text");
          this.Visible = (bool) resources.GetObject("$this.Visible");
          this.Closing += new CancelEventHandler(this.TSettingsForm_Closing);
          this.Load += new EventHandler(this.TSettingsForm_Load);
        }

        /// <summary>
        /// Fills all tabs from the sonde's current slave variables and ModBusKom identity data. It
        /// adjusts the UI to the firmware version and ends with the Save buttons in their initial
        /// state. Lookups that return an index of 0 or less are treated as absent, and those
        /// controls are left at their design values.
        /// </summary>
        private void DisplaySettings()
        {
            int circIndex = this.sonde.GetSlaveVariablesIndexFromArray("Circltr", "");
            // The Start button is enabled only while the circulator value is not 1, and Stop only
            // while it is 1, so only the action that changes the state can be pressed.
            if (circIndex > 0)
            {
                bool circRunning = this.sonde.SlaveVariables[circIndex].CurrentValue.AsByte == 1;
                this.circStartButton.Enabled = !circRunning;
                this.circStopButton.Enabled = circRunning;
            }
            int audioIndex = this.sonde.GetSlaveVariablesIndexFromArray("Audio", "");
            if (audioIndex > 0)
            {
                // A stored 0 enables On and disables Off. Any other value does the reverse, so
                // exactly one audio button is enabled.
                this.audioOnButton.Enabled = this.sonde.SlaveVariables[audioIndex].CurrentValue.AsByte == 0;
                this.audioOffButton.Enabled = !this.audioOnButton.Enabled;
            }
            int siteIDIndex = this.sonde.GetSlaveVariablesIndexFromArray("SiteID", "");
            // Filling the text box fires TextChanged, which enables setIDButton. The next line
            // disables it again so the button only lights up after the user edits the ID.
            if (siteIDIndex > 0)
                this.instrumentIDTextBox.Text = this.sonde.globalOptions.EightBitToUnicode(this.sonde.SlaveVariables[siteIDIndex].CurrentValue.AsString);
            this.setIDButton.Enabled = false;
            this.manufacturerLabel.Text = this.sonde.ModBusKom.Manufacturer;
            this.modelLabel.Text = this.sonde.ModBusKom.Model;
            this.serialLabel.Text = this.sonde.ModBusKom.SerialNumber;
            this.softwareLabel.Text = this.sonde.ModBusKom.SoftwareRevision;
            this.modbusLabel.Text = this.sonde.ModBusKom.ModbusSupportRevision;
            this.baudrateComboBox.Items.Clear();
            this.baudrateComboBox.Items.Add("9600");
            this.baudrateComboBox.Items.Add("19200");
            // A stored rate starting with '9' selects 9600. Any other character selects 19200.
            // The save handler writes back the first character of the combo text, which keeps
            // this round trip consistent.
            if (this.sonde.GetSlaveVariableValue("BaudRate", "").AsCharacter == '9')
                this.baudrateComboBox.SelectedIndex = 0;
            else
                this.baudrateComboBox.SelectedIndex = 1;
            this.modbusAddressUpDown.Value = this.sonde.GetSlaveVariableValue("HYDBUS", "Address").AsByte;
            // SDI-12 address is held as one character: 'X' means disabled, otherwise an ASCII
            // digit.
            char sdiAddress = this.sonde.GetSlaveVariableValue("SDI-12", "Address").AsCharacter;
            this.SDIEnabledCheckBox.Checked = sdiAddress != 'X';
            // The sonde uses 'X' to mean SDI-12 is disabled. Any other character is taken as an
            // ASCII digit, so '3' gives address 3.
            if (sdiAddress != 'X')
                this.SDIAddressUpDown.Value = Convert.ToByte(sdiAddress) - 48;
            this.SDIDelayUpDown.Value = this.sonde.GetSlaveVariableValue("SDI-12", "Delay").AsByte;
            // The continuous-mode option is hidden below firmware 3.15 and read from the sonde at
            // 3.15 and above. It is still passed to SetSDI_GUI either way.
            if (this.sonde.ModBusKom.firmware_version < 3.15)
                this.SDIContinuousModeCheckBox.Visible = false;
            else
                this.SDIContinuousModeCheckBox.Checked = this.sonde.GetSlaveVariableValue("SDI-12", "Cont").AsByte == 1;
            this.SetSDI_GUI(this.SDIEnabledCheckBox.Checked);
            if (this.sonde.ModBusKom.firmware_version < 3.36)
                this.SetParameterOrderButton.Visible = false;
            this.DisplayLogFileSettings();
            // Below firmware 3.35 the whole Battery tab is removed. The loop finds its current
            // position because earlier removals can shift indexes. batterySaveSettingsbutton_Click
            // uses the same version limit.
            if (this.sonde.ModBusKom.firmware_version < 3.35)
            {
                int tabIndex = 0;
                while (tabIndex < this.TabControl.TabPages.Count && this.TabControl.TabPages[tabIndex] != this.BatteryTabPage)
                    ++tabIndex;
                if (tabIndex < this.TabControl.TabPages.Count)
                    this.TabControl.TabPages.RemoveAt(tabIndex);
            }
            // Date format and the date-time delimiter are shown only when the firmware is strictly
            // above 3.35, so version 3.35 itself hides them even though it keeps the Battery tab.
            if (this.sonde.ModBusKom.firmware_version > 3.35)
            {
                this.dateFormatComboBox.SelectedIndex = Convert.ToByte(this.sonde.DateFormat);
                this.useDTDelimiterCheckBox.Checked = this.sonde.LogDateTimeDelemiterEnable == 1;
            }
            else
            {
                this.dateFormatLabel.Visible = false;
                this.dateFormatComboBox.Visible = false;
                this.useDTDelimiterCheckBox.Visible = false;
            }
            // The handlers are attached only after the initial values are set. Attaching them
            // earlier would make the display step itself send a date format change to the sonde.
            this.dateFormatComboBox.SelectedIndexChanged += new EventHandler(this.dateFormatComboBox_SelectedIndexChanged);
            this.useDTDelimiterCheckBox.CheckStateChanged += new EventHandler(this.dateFormatComboBox_SelectedIndexChanged);
            this.logFilesSaveSettingsButton.Enabled = false;
            this.autoLogSaveSettingButton.Enabled = false;
            // The battery Save button starts enabled while the others start disabled. The others
            // are enabled by their controls' change events.
            this.batterySaveSettingsButton.Enabled = true;
            this.communicationSaveSettingsButton.Enabled = false;
            // One row per driver slot, from the first slot the bus reports through slot 6. The
            // slot number is the first column, and blank name or version strings are shown as
            // "---".
            for (int N = this.sonde.ModBusKom.FirstDriverSlot; N <= 6; ++N)
            {
                string driverName = this.sonde.DriverInformation1[N].Trim();
                if (driverName.Length == 0)
                    driverName = "---";
                string driverVersion = this.sonde.DriverInformation2[N].Trim();
                if (driverVersion.Length == 0)
                    driverVersion = "---";
                this.listView.Items.Add(new ListViewItem()
                {
                  Text = N.ToString(),
                  SubItems = {
                    driverName,
                    driverVersion
                  }
                });
            }
        }

        /// <summary>
        /// Rebuilds the Log Files tab from the "AutoLog" and "Files" variables. It is also called
        /// after a failed log save to put the controls back to the sonde's values. When neither
        /// variable exists the whole tab is removed. When only one is missing, just its controls
        /// are hidden.
        /// </summary>
        private void DisplayLogFileSettings()
        {
            this.logFilesComboBox.Items.Clear();
            TSondeValue autoLog = this.sonde.GetSlaveVariableValue("AutoLog", "");
            if (autoLog != null)
                this.autoLogCheckBox.Checked = autoLog.AsByte == 1;
            else
            {
                this.autoLogCheckBox.Visible = false;
                this.autoLogSaveSettingButton.Visible = false;
            }
            int filesIndex = this.sonde.GetSlaveVariablesIndexFromArray("Files", "");
            if (filesIndex > 0)
            {
                string rangePrompt = this.sonde.SlaveVariables[filesIndex].RangePrompt;
                // RangePrompt holds the options as LF-separated lines. Each pass takes the
                // text before the next LF as one entry, then removes that text and the LF from
                // rangePrompt.
                for (int startIndex = rangePrompt.IndexOf(Convert.ToChar(10)); startIndex > -1; startIndex = rangePrompt.IndexOf(Convert.ToChar(10)))
                {
                    this.logFilesComboBox.Items.Add(this.sonde.globalOptions.TranslateText(rangePrompt.Substring(0, startIndex)));
                    rangePrompt = rangePrompt.Remove(0, startIndex + 1);
                }
                if (rangePrompt != "")
                    this.logFilesComboBox.Items.Add(this.sonde.globalOptions.TranslateText(rangePrompt));
                string currentValue = this.sonde.SlaveVariables[filesIndex].CurrentValue.SondeValToStr(this.sonde.SlaveVariables[filesIndex].DataFormat);
                int valueLength = currentValue.Length;
                int selectedIndex = -1;
                int i = 0;
                while (i < this.logFilesComboBox.Items.Count)
                {
                    // Each entry is compared only on its first valueLength characters, because
                    // entries carry descriptive text after the value. For example, a current value
                    // "4" matches an entry "4 files". If several entries match, the last one wins.
                    // If none match, selectedIndex stays -1 and the combo box shows no selection.
                    if (this.logFilesComboBox.Items[i].ToString().Substring(0, valueLength) == currentValue)
                        selectedIndex = i;
                    ++i;
                }
                this.logFilesComboBox.SelectedIndex = selectedIndex;
            }
            else
            {
                this.logFilesComboBox.Visible = false;
                this.logFileslabel.Visible = false;
                this.logFilesSaveSettingsButton.Visible = false;
                // AutoLog still needs the tab, so only the file-count controls stay hidden.
                if (autoLog != null)
                    return;
                int tabIndex = 0;
                while (tabIndex < this.TabControl.TabPages.Count && this.TabControl.TabPages[tabIndex] != this.logFilesTabPage)
                    ++tabIndex;
                if (tabIndex < this.TabControl.TabPages.Count)
                    this.TabControl.TabPages.RemoveAt(tabIndex);
            }
        }


        /// <summary>
        /// Needs login level 2 and a Yes on the warning, because changing the clock can affect log
        /// files. The handheld's current time is converted to Unix time and stored in the sonde's
        /// Date-Time variable.
        /// </summary>
        private void setToPocketPCTimeButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 2)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                DialogResult dialogResult = MessageBox.Show(this.sonde.globalOptions.GetResString("AffectLogFiles", "", "") + "\r\n" + this.sonde.globalOptions.GetResString("SetTimeNow", "", ""), this.sonde.globalOptions.GetResString("Warning", "", ""), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (dialogResult != DialogResult.Yes)
                    return;
                TSondeValue timeValue = new TSondeValue();
                timeValue.AsLongInt = ToolClass.DateTimeToUnixTime(DateTime.Now);
                this.sonde.SetSlaveVariableValue("Date-Time", "", timeValue);
                this.sonde.StoreSlaveVariablesSetup(this.sonde.GetSlaveVariablesIndexFromArray("Date-Time", ""));
            }
        }

        /// <summary>
        /// Builds the new clock value from the picker's date plus the three combo boxes. For
        /// example, 13:05:30 gives 3600*13 + 60*5 + 30 = 47130 seconds added to midnight of the
        /// chosen date. The value is then stored on the sonde like the automatic option.
        /// </summary>
        private void setClockManuallyButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 2)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                DialogResult dialogResult = MessageBox.Show(this.sonde.globalOptions.GetResString("AffectLogFiles", "", "") + "\r\n" + this.sonde.globalOptions.GetResString("SetTimeNow", "", ""), this.sonde.globalOptions.GetResString("Warning", "", ""), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (dialogResult != DialogResult.Yes)
                    return;
                TSondeValue timeValue = new TSondeValue();
                int hour = this.hourComboBox.SelectedIndex;
                int minute = this.minuteComboBox.SelectedIndex;
                int second = this.secondComboBox.SelectedIndex;
                int secondsOfDay = 3600 * hour + 60 * minute + second;
                timeValue.AsLongInt = ToolClass.DateTimeToUnixTime(this.manualpicker.Value.Date.AddSeconds(secondsOfDay));
                this.sonde.SetSlaveVariableValue("Date-Time", "", timeValue);
                this.sonde.StoreSlaveVariablesSetup(this.sonde.GetSlaveVariablesIndexFromArray("Date-Time", ""));
            }
        }

        /// <summary>
        /// Firmware below 3.35 returns before any check, since the Battery tab is removed for those
        /// versions.
        /// </summary>
        private void batterySaveSettingsbutton_Click(object sender, EventArgs e)
        {
            if (this.sonde.ModBusKom.firmware_version < 3.35)
                return;
            if (this.sonde.LoginLevel < 2)
            {
              MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                // The flag is cleared before validation, so even an entry that is rejected below
                // no longer stops the form from closing.
                this.batterySettingsChanged = false;
                float Capacity;
                try
                {
                    // ConvertSeparator is applied before float.Parse for each field. Any parse
                    // failure shows NoFloat, focuses the bad box and stops without writing
                    // anything.
                    Capacity = float.Parse(ToolClass.ConvertSeparator(this.batteryCapacityTextBox.Text));
                }
                catch
                {
                    MessageBox.Show(this.sonde.globalOptions.GetResString("NoFloat", "", ""));
                    this.batteryCapacityTextBox.Focus();
                    return;
                }
                float InitVoltage;
                try
                {
                    InitVoltage = float.Parse(ToolClass.ConvertSeparator(this.batteryStartVoltageTextBox.Text));
                }
                catch
                {
                    MessageBox.Show(this.sonde.globalOptions.GetResString("NoFloat", "", ""));
                    this.batteryStartVoltageTextBox.Focus();
                    return;
                }
                float FinalVoltage;
                try
                {
                    FinalVoltage = float.Parse(ToolClass.ConvertSeparator(this.batteryEndVoltageTextBox.Text));
                }
                catch
                {
                    MessageBox.Show(this.sonde.globalOptions.GetResString("NoFloat", "", ""));
                    this.batteryEndVoltageTextBox.Focus();
                    return;
                }
                // The end voltage must be strictly below the start voltage. For example, 12.0 and
                // 10.5 passes, while 10.5 and 10.5 is rejected.
                if (FinalVoltage >= InitVoltage)
                {
                    MessageBox.Show(this.sonde.globalOptions.GetResString("EndVoltageLowerStart", "", ""));
                    this.batteryStartVoltageTextBox.Focus();
                }
                else
                {
                    // A true result ends silently. Only a failed SetBatteryType shows
                    // ErrorBattery.
                    if (this.sonde.SetBatteryType(Convert.ToChar(this.batteryTypeComboBox.SelectedIndex), Capacity, InitVoltage, FinalVoltage))
                        return;
                    MessageBox.Show(this.sonde.globalOptions.GetResString("ErrorBattery", "", ""));
                }
            }
        }

        /// <summary>
        /// Writes the edited site ID to the "SiteID" variable as 8-bit bytes and stores it. The
        /// login level must be 2 and the variable must exist (index 1 or higher).
        /// </summary>
        private void setIDButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 2)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                int index = this.sonde.GetSlaveVariablesIndexFromArray("SiteID", "");
                if (index < 1)
                    return;
                string siteID = this.sonde.globalOptions.UnicodeToEightBit(this.instrumentIDTextBox.Text.Trim());
                TSondeValue idValue = new TSondeValue();
                // The characters are copied one byte each and a 0 terminator is put after them, so
                // "AB" becomes 65, 66, 0. The loop after this copies only the first 15 bytes into
                // the slave variable.
                for (int i = 1; i <= siteID.Length; ++i)
                    idValue.ByteArray[i - 1] = Convert.ToByte(siteID[i - 1]);
                idValue.ByteArray[siteID.Length] = 0;
                for (int i = 0; i < 15; ++i)
                    this.sonde.SlaveVariables[index].CurrentValue.ByteArray[i] = idValue.ByteArray[i];
                this.sonde.StoreSlaveVariablesSetup(index);
                // The button is disabled again until the next edit, and the soft keyboard opened
                // in instrumentIDTextBox_GotFocus is closed.
                this.setIDButton.Enabled = false;
                this.inputPanel.Enabled = false;
            }
        }

        private void instrumentIDTextBox_TextChanged(object sender, EventArgs e)
        {
            this.setIDButton.Enabled = true;
        }

        /// <summary>
        /// Also called directly by TabControl_SelectedIndexChanged with null arguments. Reading the
        /// sonde clock is a device call, so it is skipped unless the date/time tab is the one
        /// selected.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.TabControl.TabPages[this.TabControl.SelectedIndex] != this.dateTimeTabPage)
                return;
            DateTime dateTime = this.sonde.ReadSondeTime();
            this.sondeDateLabel.Text = dateTime.ToShortDateString();
            this.sondeTimeLabel.Text = dateTime.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Each close attempt handles only the first pending flag: it clears that flag, switches to
        /// its tab, warns and cancels. A second close then moves to the next flag. With all four
        /// set, the fifth attempt closes, and only then is the timer stopped.
        /// </summary>
        private void TSettingsForm_Closing(object sender, CancelEventArgs e)
        {
            if (this.batterySettingsChanged)
            {
                this.batterySettingsChanged = false;
                this.TabControl.SelectedIndex = this.TabControl.TabPages.IndexOf(this.BatteryTabPage);
                MessageBox.Show(this.sonde.globalOptions.GetResString("BatterySettingsNotSaved", "", ""), this.sonde.globalOptions.GetResString("Warning", "", ""), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
            }
            else if (this.communicationSettingsChanged)
            {
                this.communicationSettingsChanged = false;
                this.TabControl.SelectedIndex = this.TabControl.TabPages.IndexOf(this.communicationTabPage);
                MessageBox.Show(this.sonde.globalOptions.GetResString("CommunicationSettingsNotSaved", "", ""), this.sonde.globalOptions.GetResString("Warning", "", ""), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
            }
            else if (this.logfileCountSettingsChanged)
            {
                this.logfileCountSettingsChanged = false;
                this.TabControl.SelectedIndex = this.TabControl.TabPages.IndexOf(this.logFilesTabPage);
                MessageBox.Show(this.sonde.globalOptions.GetResString("LogSettingsNotSaved", "", ""), this.sonde.globalOptions.GetResString("Warning", "", ""), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
            }
            else if (this.autoLogSettingsChanged)
            {
                this.autoLogSettingsChanged = false;
                this.TabControl.SelectedIndex = this.TabControl.TabPages.IndexOf(this.logFilesTabPage);
                MessageBox.Show(this.sonde.globalOptions.GetResString("AutoLogSettingNotSaved", "", ""), this.sonde.globalOptions.GetResString("Warning", "", ""), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
            }
            else
                this.timer.Enabled = false;
        }

        /// <summary>
        /// On entering the date/time tab, it shows the sonde clock at once instead of waiting for
        /// the next tick. The manual-set combos are preset to the handheld's current hour and
        /// minute, with the seconds at 00.
        /// </summary>
        private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.TabControl.TabPages[this.TabControl.SelectedIndex] != this.dateTimeTabPage)
                return;
            this.timer_Tick(null, null);
            this.hourComboBox.SelectedIndex = DateTime.Now.Hour;
            this.minuteComboBox.SelectedIndex = DateTime.Now.Minute;
            this.secondComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Stores the chosen number of log files. If the sonde rejects it, the old count is
        /// restored locally and the tab is redisplayed. The rejection message says the count can
        /// only change when the log files are empty.
        /// </summary>
        private void logFilesSaveSettingsButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 2)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                int index = this.sonde.GetSlaveVariablesIndexFromArray("Files", "");
                if (index < 1)
                    return;
                byte oldCount = this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0];
                // Only the first character of the entry counts, so "4 files" gives '4' (52), and
                // minus 48 gives 4.
                this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = (byte) (Convert.ToByte(this.logFilesComboBox.Text[0]) - 48);
                if (!this.sonde.StoreSlaveVariablesSetup(index))
                {
                    this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = oldCount;
                    MessageBox.Show(this.sonde.globalOptions.GetResString("LogNrNotChanged", "", "") + "\r\n" + this.sonde.globalOptions.GetResString("LogChangeOnlyEmptyFiles", "", ""), this.sonde.globalOptions.GetResString("Settings", "", ""), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    this.DisplayLogFileSettings();
                }
                // This runs whether or not the store succeeded. DisplayLogFileSettings re-selects
                // an entry and so sets the flag again, and clearing it here stops that from
                // blocking the close.
                this.logFilesSaveSettingsButton.Enabled = false;
                this.logfileCountSettingsChanged = false;
            }
        }

        /// <summary>
        /// Same store-and-restore pattern as the log file count: the checkbox becomes 1 or 0 in the
        /// first byte, and on failure the old byte is put back and the tab is redisplayed.
        /// </summary>
        private void autoLogSaveSettingButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 2)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                int index = this.sonde.GetSlaveVariablesIndexFromArray("AutoLog", "");
                if (index < 1)
                    return;
                byte oldAutoLog = this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0];
                if (this.autoLogCheckBox.Checked)
                    this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = 1;
                else
                    this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = 0;
                if (!this.sonde.StoreSlaveVariablesSetup(index))
                {
                    this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = oldAutoLog;
                    MessageBox.Show(this.sonde.globalOptions.GetResString("ErrorAutoLog", "", ""), this.sonde.globalOptions.GetResString("Settings", "", ""), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    this.DisplayLogFileSettings();
                }
                this.autoLogSaveSettingButton.Enabled = false;
                this.autoLogSettingsChanged = false;
            }
        }

        private void logFilesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.logFilesSaveSettingsButton.Enabled = true;
            this.logfileCountSettingsChanged = true;
        }

        private void autoLogCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            this.autoLogSaveSettingButton.Enabled = true;
            this.autoLogSettingsChanged = true;
        }

        /// <summary>
        /// Writes the SDI-12 address, SDI-12 delay, continuous mode (only if that variable exists),
        /// bus address and baud rate, storing each one separately in that order. A failed SDI
        /// address or delay store shows a message but does not stop the later writes.
        /// </summary>
        private void communicationSaveSettingsButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 2)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                Cursor.Current = Cursors.WaitCursor;
                int sdiAddressIndex = this.sonde.GetSlaveVariablesIndexFromArray("SDI-12", "Address");
                if (this.SDIEnabledCheckBox.Checked)
                    this.sonde.SlaveVariables[sdiAddressIndex].CurrentValue.ByteArray[0] = (byte) (this.SDIAddressUpDown.Value + 48);
                else
                    this.sonde.SlaveVariables[sdiAddressIndex].CurrentValue.AsCharacter = 'X';
                if (!this.sonde.StoreSlaveVariablesSetup(sdiAddressIndex))
                {
                  MessageBox.Show("ERROR: Setting SDI Address");
                }
                int sdiDelayIndex = this.sonde.GetSlaveVariablesIndexFromArray("SDI-12", "Delay");
                this.sonde.SlaveVariables[sdiDelayIndex].CurrentValue.AsByte = (byte) this.SDIDelayUpDown.Value;
                if (!this.sonde.StoreSlaveVariablesSetup(sdiDelayIndex))
                {
                  MessageBox.Show("ERROR: Setting SDI Delay");
                }
                int sdiContIndex = this.sonde.GetSlaveVariablesIndexFromArray("SDI-12", "Cont");
                if (sdiContIndex > 0)
                {
                    if (this.SDIContinuousModeCheckBox.Checked)
                        this.sonde.SlaveVariables[sdiContIndex].CurrentValue.AsByte = 1;
                    else
                        this.sonde.SlaveVariables[sdiContIndex].CurrentValue.AsByte = 0;
                    this.sonde.StoreSlaveVariablesSetup(sdiContIndex);
                }
                int busAddressIndex = this.sonde.GetSlaveVariablesIndexFromArray("HYDBUS", "Address");
                byte busAddress = (byte) this.modbusAddressUpDown.Value;
                this.sonde.SlaveVariables[busAddressIndex].CurrentValue.AsByte = busAddress;
                this.sonde.StoreSlaveVariablesSetup(busAddressIndex);
                // The local bus address is updated to the new value so that the following
                // baud-rate store and later requests go to the same address the sonde now uses.
                this.sonde.ModBusKom.SlaveAdr = busAddress;
                int baudRateIndex = this.sonde.GetSlaveVariablesIndexFromArray("BaudRate", "");
                // Stores only the first character of the selected rate, '9' for 9600 or '1' for
                // 19200, which is the form DisplaySettings expects.
                this.sonde.SlaveVariables[baudRateIndex].CurrentValue.AsCharacter = this.baudrateComboBox.Text[0];
                this.sonde.StoreSlaveVariablesSetup(baudRateIndex);
                Cursor.Current = Cursors.Default;
                this.communicationSaveSettingsButton.Enabled = false;
                this.communicationSettingsChanged = false;
            }
        }

        /// <summary>
        /// Turning SDI-12 on or off enables or disables its detail controls and counts as a pending
        /// communication change.
        /// </summary>
        private void SDIEnabledCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            this.SetSDI_GUI(this.SDIEnabledCheckBox.Checked);
            this.communicationSaveSettingsButton.Enabled = true;
            this.communicationSettingsChanged = true;
        }

        private void SetSDI_GUI(bool enabled)
        {
            this.SDIContinuousModeCheckBox.Enabled = enabled;
            this.SDIDelayUpDown.Enabled = enabled;
            this.SDIAddressUpDown.Enabled = enabled;
            this.sdi1label.Enabled = enabled;
            this.sdi2label.Enabled = enabled;
        }

        /// <summary>
        /// Needs login level 2 and a Yes, because the application ends afterwards. The logout, port
        /// close and exit happen only if EnterTTYMode reports success. Otherwise the form stays
        /// open with nothing else done.
        /// </summary>
        private void activateTTYModeButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 2)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                DialogResult result = MessageBox.Show(this.sonde.globalOptions.GetResString("EnterTTYMode", "", "") + Convert.ToChar(13) + Convert.ToChar(10) + this.sonde.globalOptions.GetResString("WillCloseApplication", "", ""), "TTY Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (result != DialogResult.Yes || !this.sonde.EnterTTYMode())
                    return;
                this.sonde.ModBusKom.Logout();
                this.sonde.ModBusKom.ClosePort();
                Application.Exit();
            }
        }

        /// <summary>
        /// Wired from DisplaySettings to both the format combo and the delimiter checkbox, and it
        /// saves at once with no Save button. It sends the format index (0 MMDDYY, 1 DDMMYY, 2
        /// YYMMDD) together with the delimiter flag (1 or 0) through one SetDateTimeFormat call.
        /// </summary>
        private void dateFormatComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.useDTDelimiterCheckBox.Checked)
                this.sonde.LogDateTimeDelemiterEnable = Convert.ToChar(1);
            else
                this.sonde.LogDateTimeDelemiterEnable = Convert.ToChar(0);
            this.sonde.DateFormat = Convert.ToChar(this.dateFormatComboBox.SelectedIndex);
            if (!this.sonde.SetDateTimeFormat())
            {
              MessageBox.Show(this.sonde.globalOptions.GetResString("ErrorDateTimeFormat", "", ""));
            }
        }

        private void useDTDelimiterCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            this.dateFormatComboBox_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Opens the parameter-order dialog modally and disposes it once the dialog closes. The
        /// button is hidden below firmware 3.36.
        /// </summary>
        private void SetParameterOrderButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 2)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
            else
            {
                SetParameterOrderForm orderForm = new SetParameterOrderForm(this.sonde);
                orderForm.ShowDialog();
                orderForm.Dispose();
            }
        }

        /// <summary>
        /// Shared by every communication input, including the SDI and bus address controls and the
        /// continuous-mode checkbox, so any of them raises the communication pending flag.
        /// </summary>
        private void baudrateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.communicationSaveSettingsButton.Enabled = true;
            this.communicationSettingsChanged = true;
        }

        /// <summary>
        /// Shared by the Start and Stop buttons. The sender decides whether 1 or 0 is written, the
        /// two buttons are set from that value, and the variable is stored right away. It needs
        /// only login level 1, and an index of 0 is treated as absent.
        /// </summary>
        private void circStartButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 1)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "1", ""));
            }
            else
            {
                int index = this.sonde.GetSlaveVariablesIndexFromArray("Circltr", "");
                if (index == 0)
                    return;
                if (object.ReferenceEquals(sender, this.circStartButton))
                    this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = 1;
                else
                    this.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = 0;
                bool circRunning = this.sonde.SlaveVariables[index].CurrentValue.AsByte == 1;
                this.circStartButton.Enabled = !circRunning;
                this.circStopButton.Enabled = circRunning;
                this.sonde.StoreSlaveVariablesSetup(index);
                // The input panel is switched on and then off, so this handler always finishes
                // with the panel disabled.
                this.inputPanel.Enabled = true;
                this.inputPanel.Enabled = false;
            }
        }

        /// <summary>
        /// Shared by the On and Off buttons, with the sender choosing 1 or 0. It needs login level
        /// 1. Both buttons' Enabled states are flipped rather than derived from the stored value,
        /// which keeps them opposite as DisplaySettings set them.
        /// </summary>
        private void audioOnButton_Click(object sender, EventArgs e)
        {
            if (this.sonde.LoginLevel < 1)
            {
                MessageBox.Show(this.sonde.globalOptions.GetResString("NeedLevel", "1", ""));
            }
            else
            {
                int index = this.sonde.GetSlaveVariablesIndexFromArray("Audio", "");
                if (object.ReferenceEquals(sender, this.audioOnButton))
                    this.sonde.SlaveVariables[index].CurrentValue.AsByte = 1;
                else
                    this.sonde.SlaveVariables[index].CurrentValue.AsByte = 0;
                this.audioOnButton.Enabled = !this.audioOnButton.Enabled;
                this.audioOffButton.Enabled = !this.audioOffButton.Enabled;
                this.sonde.StoreSlaveVariablesSetup(index);
            }
        }

        /// <summary>
        /// Opens the soft keyboard for ID entry. setIDButton_Click closes it after saving.
        /// </summary>
        private void instrumentIDTextBox_GotFocus(object sender, EventArgs e)
        {
            this.inputPanel.Enabled = true;
        }

        /// <summary>
        /// Shared by the three battery text boxes and the battery type combo, so any battery edit
        /// counts as unsaved until the Save button is pressed.
        /// </summary>
        private void batteryCapacityTextBox_TextChanged(object sender, EventArgs e)
        {
            this.batterySettingsChanged = true;
        }

        private void TSettingsForm_Load(object sender, EventArgs e)
        {
        }
    }
}
