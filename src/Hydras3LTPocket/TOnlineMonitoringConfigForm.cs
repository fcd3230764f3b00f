/*
 * Configuration dialog for online monitoring, where the selected tab picks the mode: 0 is a timed
 * series, 1 is a depth profile and 2 is the third tab. The constructor fills the interval and
 * depth-sensor lists from the sonde, then restores the saved choices from MonitoringOptions.txt in
 * the application path. The start button saves the choices back, checks them, and builds a
 * TOnlineMonitoringManager from them. It then shows the status form modally and closes this
 * dialog. depthComboBox and depthHandles are filled side by side, so a combo index doubles as an
 * index into the handle list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace Hydras3LTPocket
{
	public class TOnlineMonitoringConfigForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabPage tabPageTimeSeries;
		private System.Windows.Forms.ComboBox intervalSecondComboBox;
		private System.Windows.Forms.ComboBox intervalMinuteComboBox;
		private System.Windows.Forms.ComboBox intervalHourComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabPage tabPageDepthProfile;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button stabilityConfigurationButton1;
		private System.Windows.Forms.CheckBox stabilityCheckBox1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Button startButton;
		private System.Windows.Forms.TabControl modeTabControl;

		/// <summary>
		/// Sensor handles in the same order as depthComboBox items, so the item at index i belongs
		/// to the handle at index i.
		/// </summary>
		private System.Collections.ArrayList depthHandles;

		TSelvenorSonde sonde;
		TMemoryDataBaseClass memDB;
		TOnlineMonitoringManager onlineMgr;
		
		/// <summary>
		/// True for an upward profile. It decides which arrow picture is visible and is passed to
		/// the manager.
		/// </summary>
		bool ProfileDirectionUp;
		TOnlineMonitoringStatusForm statusForm = null;
		TStabilityConfigForm stabilityConfigForm;
		private System.Windows.Forms.ComboBox depthComboBox;
		private System.Windows.Forms.Label depthUnitLabel;

		private System.Windows.Forms.PictureBox upPictureBox;
		private System.Windows.Forms.PictureBox downPictureBox;
		private System.Windows.Forms.Button directionButton;
		private System.Windows.Forms.ComboBox step10ComboBox;
		private System.Windows.Forms.ComboBox step1ComboBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox step01ComboBox;
		private System.Windows.Forms.CheckBox stabilityCheckBox2;
		private System.Windows.Forms.Button stabilityConfigurationButton2;

		public TOnlineMonitoringConfigForm(TSelvenorSonde sonde_)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.sonde = sonde_;
			
			// Hours run 0–23 and minutes and seconds 0–59. Each item's index equals its value,
			// which the interval arithmetic elsewhere relies on.
			for (int i = 0; i < 24; i++)
				this.intervalHourComboBox.Items.Add(i.ToString().PadLeft(2,'0'));
			for (int i = 0; i < 60; i++)
				this.intervalMinuteComboBox.Items.Add(i.ToString().PadLeft(2,'0'));
			for (int i = 0; i < 60; i++)
				this.intervalSecondComboBox.Items.Add(i.ToString().PadLeft(2,'0'));

			this.intervalHourComboBox.SelectedIndex = 0;
			this.intervalMinuteComboBox.SelectedIndex = 0;
			// The default interval is 00:00:05.
			this.intervalSecondComboBox.SelectedIndex = 5;

			this.depthHandles = new ArrayList();

			// Only parameters that the sonde reports in a preferred depth unit are offered. If
			// there are none, the list stays empty and nothing is selected.
			foreach(TParameterSetup setup in sonde.Parameters)
			{
				if (sonde.IsPreferredDepthUnit(setup.Setup.Handle))
				{
					String unit = setup.Setup.Units;
					unit = ToolClass.OEMToChar(unit);
					this.depthComboBox.Items.Add(sonde.globalOptions.TranslateText(setup.Setup.FullName) + " [" + sonde.globalOptions.TranslateText(unit) + "]");
					this.depthHandles.Add(setup.Setup.Handle);
				}
			}
			// Selecting index 0 raises depthComboBox_SelectedIndexChanged, which fills in the unit
			// label.
			if (this.depthComboBox.Items.Count > 0)
				this.depthComboBox.SelectedIndex = 0;

			// Step indexes default to 0, 1 and 0, which gives a depth step of 0*10 + 1*1 + 0*0.1 =
			// 1.0.
			this.step10ComboBox.SelectedIndex = 0;
			this.step1ComboBox.SelectedIndex = 1;
			this.step01ComboBox.SelectedIndex = 0;

			this.ProfileDirectionUp = false;
			this.upPictureBox.Visible = this.ProfileDirectionUp;
			this.downPictureBox.Visible = !ProfileDirectionUp;
			// Both arrows share one position, and only one of them is visible at a time.
			this.downPictureBox.Left = this.upPictureBox.Left;

			// This runs last so saved values override the defaults above. It needs depthHandles
			// filled first to match the saved sensor.
			this.ReadSettingsFromFile();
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TOnlineMonitoringConfigForm));
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.modeTabControl = new System.Windows.Forms.TabControl();
            this.tabPageTimeSeries = new System.Windows.Forms.TabPage();
            this.intervalSecondComboBox = new System.Windows.Forms.ComboBox();
            this.intervalMinuteComboBox = new System.Windows.Forms.ComboBox();
            this.intervalHourComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageDepthProfile = new System.Windows.Forms.TabPage();
            this.step01ComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.step1ComboBox = new System.Windows.Forms.ComboBox();
            this.step10ComboBox = new System.Windows.Forms.ComboBox();
            this.directionButton = new System.Windows.Forms.Button();
            this.downPictureBox = new System.Windows.Forms.PictureBox();
            this.upPictureBox = new System.Windows.Forms.PictureBox();
            this.depthUnitLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.depthComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.stabilityConfigurationButton1 = new System.Windows.Forms.Button();
            this.stabilityCheckBox1 = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.stabilityConfigurationButton2 = new System.Windows.Forms.Button();
            this.stabilityCheckBox2 = new System.Windows.Forms.CheckBox();
            this.startButton = new System.Windows.Forms.Button();
            this.modeTabControl.SuspendLayout();
            this.tabPageTimeSeries.SuspendLayout();
            this.tabPageDepthProfile.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Enabled = ((bool)(resources.GetObject("statusBar.Enabled")));
            this.statusBar.Font = ((System.Drawing.Font)(resources.GetObject("statusBar.Font")));
            this.statusBar.Location = ((System.Drawing.Point)(resources.GetObject("statusBar.Location")));
            this.statusBar.Size = ((System.Drawing.Size)(resources.GetObject("statusBar.Size")));
            this.statusBar.Text = resources.GetString("statusBar.Text");
            this.statusBar.Visible = ((bool)(resources.GetObject("statusBar.Visible")));
            // 
            // modeTabControl
            // 
            this.modeTabControl.Controls.Add(this.tabPageTimeSeries);
            this.modeTabControl.Controls.Add(this.tabPageDepthProfile);
            this.modeTabControl.Controls.Add(this.tabPage2);
            this.modeTabControl.Enabled = ((bool)(resources.GetObject("modeTabControl.Enabled")));
            this.modeTabControl.Font = ((System.Drawing.Font)(resources.GetObject("modeTabControl.Font")));
            this.modeTabControl.Location = ((System.Drawing.Point)(resources.GetObject("modeTabControl.Location")));
            this.modeTabControl.SelectedIndex = 0;
            this.modeTabControl.Size = ((System.Drawing.Size)(resources.GetObject("modeTabControl.Size")));
            this.modeTabControl.Text = resources.GetString("modeTabControl.Text");
            this.modeTabControl.Visible = ((bool)(resources.GetObject("modeTabControl.Visible")));
            // 
            // tabPageTimeSeries
            // 
            this.tabPageTimeSeries.Controls.Add(this.intervalSecondComboBox);
            this.tabPageTimeSeries.Controls.Add(this.intervalMinuteComboBox);
            this.tabPageTimeSeries.Controls.Add(this.intervalHourComboBox);
            this.tabPageTimeSeries.Controls.Add(this.label1);
            this.tabPageTimeSeries.Enabled = ((bool)(resources.GetObject("tabPageTimeSeries.Enabled")));
            this.tabPageTimeSeries.Location = ((System.Drawing.Point)(resources.GetObject("tabPageTimeSeries.Location")));
            this.tabPageTimeSeries.Size = ((System.Drawing.Size)(resources.GetObject("tabPageTimeSeries.Size")));
            this.tabPageTimeSeries.Text = resources.GetString("tabPageTimeSeries.Text");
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
            // tabPageDepthProfile
            // 
            this.tabPageDepthProfile.Controls.Add(this.step01ComboBox);
            this.tabPageDepthProfile.Controls.Add(this.label4);
            this.tabPageDepthProfile.Controls.Add(this.step1ComboBox);
            this.tabPageDepthProfile.Controls.Add(this.step10ComboBox);
            this.tabPageDepthProfile.Controls.Add(this.directionButton);
            this.tabPageDepthProfile.Controls.Add(this.downPictureBox);
            this.tabPageDepthProfile.Controls.Add(this.upPictureBox);
            this.tabPageDepthProfile.Controls.Add(this.depthUnitLabel);
            this.tabPageDepthProfile.Controls.Add(this.label3);
            this.tabPageDepthProfile.Controls.Add(this.depthComboBox);
            this.tabPageDepthProfile.Controls.Add(this.label2);
            this.tabPageDepthProfile.Controls.Add(this.stabilityConfigurationButton1);
            this.tabPageDepthProfile.Controls.Add(this.stabilityCheckBox1);
            this.tabPageDepthProfile.Enabled = ((bool)(resources.GetObject("tabPageDepthProfile.Enabled")));
            this.tabPageDepthProfile.Location = ((System.Drawing.Point)(resources.GetObject("tabPageDepthProfile.Location")));
            this.tabPageDepthProfile.Size = ((System.Drawing.Size)(resources.GetObject("tabPageDepthProfile.Size")));
            this.tabPageDepthProfile.Text = resources.GetString("tabPageDepthProfile.Text");
            // 
            // step01ComboBox
            // 
            this.step01ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.step01ComboBox.Enabled = ((bool)(resources.GetObject("step01ComboBox.Enabled")));
            this.step01ComboBox.Font = ((System.Drawing.Font)(resources.GetObject("step01ComboBox.Font")));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource1"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource2"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource3"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource4"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource5"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource6"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource7"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource8"))));
            this.step01ComboBox.Items.Add(((object)(resources.GetObject("resource9"))));
            this.step01ComboBox.Location = ((System.Drawing.Point)(resources.GetObject("step01ComboBox.Location")));
            this.step01ComboBox.Size = ((System.Drawing.Size)(resources.GetObject("step01ComboBox.Size")));
            this.step01ComboBox.Text = resources.GetString("step01ComboBox.Text");
            this.step01ComboBox.Visible = ((bool)(resources.GetObject("step01ComboBox.Visible")));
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
            // step1ComboBox
            // 
            this.step1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.step1ComboBox.Enabled = ((bool)(resources.GetObject("step1ComboBox.Enabled")));
            this.step1ComboBox.Font = ((System.Drawing.Font)(resources.GetObject("step1ComboBox.Font")));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource10"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource11"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource12"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource13"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource14"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource15"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource16"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource17"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource18"))));
            this.step1ComboBox.Items.Add(((object)(resources.GetObject("resource19"))));
            this.step1ComboBox.Location = ((System.Drawing.Point)(resources.GetObject("step1ComboBox.Location")));
            this.step1ComboBox.Size = ((System.Drawing.Size)(resources.GetObject("step1ComboBox.Size")));
            this.step1ComboBox.Text = resources.GetString("step1ComboBox.Text");
            this.step1ComboBox.Visible = ((bool)(resources.GetObject("step1ComboBox.Visible")));
            // 
            // step10ComboBox
            // 
            this.step10ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.step10ComboBox.Enabled = ((bool)(resources.GetObject("step10ComboBox.Enabled")));
            this.step10ComboBox.Font = ((System.Drawing.Font)(resources.GetObject("step10ComboBox.Font")));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource20"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource21"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource22"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource23"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource24"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource25"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource26"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource27"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource28"))));
            this.step10ComboBox.Items.Add(((object)(resources.GetObject("resource29"))));
            this.step10ComboBox.Location = ((System.Drawing.Point)(resources.GetObject("step10ComboBox.Location")));
            this.step10ComboBox.Size = ((System.Drawing.Size)(resources.GetObject("step10ComboBox.Size")));
            this.step10ComboBox.Text = resources.GetString("step10ComboBox.Text");
            this.step10ComboBox.Visible = ((bool)(resources.GetObject("step10ComboBox.Visible")));
            // 
            // directionButton
            // 
            this.directionButton.Enabled = ((bool)(resources.GetObject("directionButton.Enabled")));
            this.directionButton.Font = ((System.Drawing.Font)(resources.GetObject("directionButton.Font")));
            this.directionButton.Location = ((System.Drawing.Point)(resources.GetObject("directionButton.Location")));
            this.directionButton.Size = ((System.Drawing.Size)(resources.GetObject("directionButton.Size")));
            this.directionButton.Text = resources.GetString("directionButton.Text");
            this.directionButton.Visible = ((bool)(resources.GetObject("directionButton.Visible")));
            this.directionButton.Click += new System.EventHandler(this.directionButton_Click);
            // 
            // downPictureBox
            // 
            this.downPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("downPictureBox.Image")));
            this.downPictureBox.Location = ((System.Drawing.Point)(resources.GetObject("downPictureBox.Location")));
            this.downPictureBox.Size = ((System.Drawing.Size)(resources.GetObject("downPictureBox.Size")));
            this.downPictureBox.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("downPictureBox.SizeMode")));
            this.downPictureBox.Text = resources.GetString("downPictureBox.Text");
            this.downPictureBox.Visible = ((bool)(resources.GetObject("downPictureBox.Visible")));
            // 
            // upPictureBox
            // 
            this.upPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("upPictureBox.Image")));
            this.upPictureBox.Location = ((System.Drawing.Point)(resources.GetObject("upPictureBox.Location")));
            this.upPictureBox.Size = ((System.Drawing.Size)(resources.GetObject("upPictureBox.Size")));
            this.upPictureBox.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("upPictureBox.SizeMode")));
            this.upPictureBox.Text = resources.GetString("upPictureBox.Text");
            this.upPictureBox.Visible = ((bool)(resources.GetObject("upPictureBox.Visible")));
            // 
            // depthUnitLabel
            // 
            this.depthUnitLabel.Enabled = ((bool)(resources.GetObject("depthUnitLabel.Enabled")));
            this.depthUnitLabel.Font = ((System.Drawing.Font)(resources.GetObject("depthUnitLabel.Font")));
            this.depthUnitLabel.Location = ((System.Drawing.Point)(resources.GetObject("depthUnitLabel.Location")));
            this.depthUnitLabel.Size = ((System.Drawing.Size)(resources.GetObject("depthUnitLabel.Size")));
            this.depthUnitLabel.Text = resources.GetString("depthUnitLabel.Text");
            this.depthUnitLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("depthUnitLabel.TextAlign")));
            this.depthUnitLabel.Visible = ((bool)(resources.GetObject("depthUnitLabel.Visible")));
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
            // depthComboBox
            // 
            this.depthComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.depthComboBox.Enabled = ((bool)(resources.GetObject("depthComboBox.Enabled")));
            this.depthComboBox.Font = ((System.Drawing.Font)(resources.GetObject("depthComboBox.Font")));
            this.depthComboBox.Location = ((System.Drawing.Point)(resources.GetObject("depthComboBox.Location")));
            this.depthComboBox.Size = ((System.Drawing.Size)(resources.GetObject("depthComboBox.Size")));
            this.depthComboBox.Text = resources.GetString("depthComboBox.Text");
            this.depthComboBox.Visible = ((bool)(resources.GetObject("depthComboBox.Visible")));
            this.depthComboBox.SelectedIndexChanged += new System.EventHandler(this.depthComboBox_SelectedIndexChanged);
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
            // stabilityConfigurationButton1
            // 
            this.stabilityConfigurationButton1.Enabled = ((bool)(resources.GetObject("stabilityConfigurationButton1.Enabled")));
            this.stabilityConfigurationButton1.Font = ((System.Drawing.Font)(resources.GetObject("stabilityConfigurationButton1.Font")));
            this.stabilityConfigurationButton1.Location = ((System.Drawing.Point)(resources.GetObject("stabilityConfigurationButton1.Location")));
            this.stabilityConfigurationButton1.Size = ((System.Drawing.Size)(resources.GetObject("stabilityConfigurationButton1.Size")));
            this.stabilityConfigurationButton1.Text = resources.GetString("stabilityConfigurationButton1.Text");
            this.stabilityConfigurationButton1.Visible = ((bool)(resources.GetObject("stabilityConfigurationButton1.Visible")));
            this.stabilityConfigurationButton1.Click += new System.EventHandler(this.stabilityConfigurationButton1_Click);
            // 
            // stabilityCheckBox1
            // 
            this.stabilityCheckBox1.Enabled = ((bool)(resources.GetObject("stabilityCheckBox1.Enabled")));
            this.stabilityCheckBox1.Font = ((System.Drawing.Font)(resources.GetObject("stabilityCheckBox1.Font")));
            this.stabilityCheckBox1.Location = ((System.Drawing.Point)(resources.GetObject("stabilityCheckBox1.Location")));
            this.stabilityCheckBox1.Size = ((System.Drawing.Size)(resources.GetObject("stabilityCheckBox1.Size")));
            this.stabilityCheckBox1.Text = resources.GetString("stabilityCheckBox1.Text");
            this.stabilityCheckBox1.Visible = ((bool)(resources.GetObject("stabilityCheckBox1.Visible")));
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.stabilityConfigurationButton2);
            this.tabPage2.Controls.Add(this.stabilityCheckBox2);
            this.tabPage2.Enabled = ((bool)(resources.GetObject("tabPage2.Enabled")));
            this.tabPage2.Location = ((System.Drawing.Point)(resources.GetObject("tabPage2.Location")));
            this.tabPage2.Size = ((System.Drawing.Size)(resources.GetObject("tabPage2.Size")));
            this.tabPage2.Text = resources.GetString("tabPage2.Text");
            // 
            // stabilityConfigurationButton2
            // 
            this.stabilityConfigurationButton2.Enabled = ((bool)(resources.GetObject("stabilityConfigurationButton2.Enabled")));
            this.stabilityConfigurationButton2.Font = ((System.Drawing.Font)(resources.GetObject("stabilityConfigurationButton2.Font")));
            this.stabilityConfigurationButton2.Location = ((System.Drawing.Point)(resources.GetObject("stabilityConfigurationButton2.Location")));
            this.stabilityConfigurationButton2.Size = ((System.Drawing.Size)(resources.GetObject("stabilityConfigurationButton2.Size")));
            this.stabilityConfigurationButton2.Text = resources.GetString("stabilityConfigurationButton2.Text");
            this.stabilityConfigurationButton2.Visible = ((bool)(resources.GetObject("stabilityConfigurationButton2.Visible")));
            this.stabilityConfigurationButton2.Click += new System.EventHandler(this.stabilityConfigurationButton1_Click);
            // 
            // stabilityCheckBox2
            // 
            this.stabilityCheckBox2.Enabled = ((bool)(resources.GetObject("stabilityCheckBox2.Enabled")));
            this.stabilityCheckBox2.Font = ((System.Drawing.Font)(resources.GetObject("stabilityCheckBox2.Font")));
            this.stabilityCheckBox2.Location = ((System.Drawing.Point)(resources.GetObject("stabilityCheckBox2.Location")));
            this.stabilityCheckBox2.Size = ((System.Drawing.Size)(resources.GetObject("stabilityCheckBox2.Size")));
            this.stabilityCheckBox2.Text = resources.GetString("stabilityCheckBox2.Text");
            this.stabilityCheckBox2.Visible = ((bool)(resources.GetObject("stabilityCheckBox2.Visible")));
            // 
            // startButton
            // 
            this.startButton.Enabled = ((bool)(resources.GetObject("startButton.Enabled")));
            this.startButton.Font = ((System.Drawing.Font)(resources.GetObject("startButton.Font")));
            this.startButton.Location = ((System.Drawing.Point)(resources.GetObject("startButton.Location")));
            this.startButton.Size = ((System.Drawing.Size)(resources.GetObject("startButton.Size")));
            this.startButton.Text = resources.GetString("startButton.Text");
            this.startButton.Visible = ((bool)(resources.GetObject("startButton.Visible")));
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // TOnlineMonitoringConfigForm
            // 
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.modeTabControl);
            this.Controls.Add(this.statusBar);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Text = resources.GetString("$this.Text");
            this.Visible = ((bool)(resources.GetObject("$this.Visible")));
            this.modeTabControl.ResumeLayout(false);
            this.tabPageTimeSeries.ResumeLayout(false);
            this.tabPageDepthProfile.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		#region Options file methods

		/// <summary>
		/// Reads key=value lines and skips any key whose value comes back empty, which leaves the
		/// constructor's default in place. If the file is absent, nothing changes. Parse errors are
		/// not caught here.
		/// </summary>
		void ReadSettingsFromFile()
		{
			int i = 0;
			int h,m,s;
			bool useStabilityCheck;
			UInt16 depthHandle;

			if ( !(File.Exists(this.sonde.globalOptions.appPath + "\\MonitoringOptions.txt")))
				return;

			TStringList ini = new TStringList();
			ini.LoadFromFile(this.sonde.globalOptions.appPath + "\\MonitoringOptions.txt");

			if (ini.Values("Mode") != "")
			{
				i = Int32.Parse(ini.Values("Mode"));
				this.modeTabControl.SelectedIndex = i;
			}

			if (ini.Values("Interval") != "")
			{
				i = Int32.Parse(ini.Values("Interval"));
				// Splits the stored seconds into combo indexes; for example, 3725 gives h=1,
				// leaves 125, then m=2 and s=5.
				h = i / 3600;
				i = i - 3600 * h;
				this.intervalHourComboBox.SelectedIndex = h;
				m = i / 60;
				i = i - 60 * m;
				this.intervalMinuteComboBox.SelectedIndex = m;
				this.intervalSecondComboBox.SelectedIndex = i;
			}

			// One stored flag sets the stability checkboxes on both tabs.
			if (ini.Values("UseStabilityCheck") != "")
			{
				useStabilityCheck = Boolean.Parse(ini.Values("UseStabilityCheck"));
				this.stabilityCheckBox1.Checked = useStabilityCheck;
				this.stabilityCheckBox2.Checked = useStabilityCheck;
			}

			// A saved handle that is no longer among the listed sensors leaves the current
			// selection unchanged.
			if (ini.Values("DepthSensorHandle") != "")
			{
				depthHandle = UInt16.Parse(ini.Values("DepthSensorHandle"));
				for (i = 0; i < depthHandles.Count; i++)
				{
					if ((UInt16)this.depthHandles[i] == depthHandle)
					{
						this.depthComboBox.SelectedIndex = i;
						break;
					}
				}
			}

			if (ini.Values("ProfileDirectionUp") != "")
			{
				ProfileDirectionUp = Boolean.Parse(ini.Values("ProfileDirectionUp"));

				this.upPictureBox.Visible = this.ProfileDirectionUp;
				this.downPictureBox.Visible = !ProfileDirectionUp;
			}

			// Each digit of the depth step is stored as the combo index, not as a value.
			if (ini.Values("DepthStep10") !="")
				this.step10ComboBox.SelectedIndex = Int32.Parse(ini.Values("DepthStep10"));
			if (ini.Values("DepthStep1") !="")
				this.step1ComboBox.SelectedIndex = Int32.Parse(ini.Values("DepthStep1"));
			if (ini.Values("DepthStep01") !="")
				this.step01ComboBox.SelectedIndex = Int32.Parse(ini.Values("DepthStep01"));
		}

		/// <summary>
		/// Saves the settings of every tab whatever the current mode, so switching modes later
		/// keeps them. The stability flag is taken from stabilityCheckBox1 only.
		/// </summary>
		void WriteSettingsToFile()
		{
			int interval;
			UInt16 depthHandle;
			TStringList ini=new TStringList();

			ini.SetValue("Mode",(this.modeTabControl.SelectedIndex).ToString());

			// Total interval in seconds; for example, 01:02:05 gives 3600 + 120 + 5 = 3725.
			interval = this.intervalHourComboBox.SelectedIndex * 3600 + this.intervalMinuteComboBox.SelectedIndex * 60 + this.intervalSecondComboBox.SelectedIndex;
			ini.SetValue("Interval",interval.ToString());

			ini.SetValue("UseStabilityCheck", this.stabilityCheckBox1.Checked.ToString());

			depthHandle = (UInt16)this.depthHandles[this.depthComboBox.SelectedIndex];
			ini.SetValue("DepthSensorHandle", depthHandle.ToString());

			ini.SetValue("ProfileDirectionUp", this.ProfileDirectionUp.ToString());

			ini.SetValue("DepthStep10", this.step10ComboBox.SelectedIndex.ToString());
			ini.SetValue("DepthStep1", this.step1ComboBox.SelectedIndex.ToString());
			ini.SetValue("DepthStep01", this.step01ComboBox.SelectedIndex.ToString());

			ini.SaveToFile(this.sonde.globalOptions.appPath  + "\\MonitoringOptions.txt");
		}
		#endregion

		/// <summary>
		/// Saving comes first, and any exception from it is swallowed, so a failed save never
		/// blocks starting.
		/// </summary>
		private void startButton_Click(object sender, System.EventArgs e)
		{
			// save the configuration settings to file
			try
			{
				WriteSettingsToFile();
			}
			catch(Exception)
			{
				// ignore any error silently
			}

			int selectedMode;
			int selectedInterval;
			UInt16 depthHandle;
			Double depthStep;
			bool useStabilityCheck;
			bool error = false;
			
			selectedMode = this.modeTabControl.SelectedIndex;
			selectedInterval = this.intervalHourComboBox.SelectedIndex * 3600 + this.intervalMinuteComboBox.SelectedIndex * 60 + this.intervalSecondComboBox.SelectedIndex;

			// Only the timed-series mode needs a non-zero interval; the other modes still receive
			// the interval value.
			if ((selectedMode == 0) && ( selectedInterval == 0 ))
			{
				MessageBox.Show("Interval must not be 0 seconds!");
				this.intervalSecondComboBox.Focus();
				return;
			}

			// The depth profile needs a depth sensor; with no parameter in a preferred depth unit
			// the list is empty.
			if ((selectedMode == 1) && (this.depthComboBox.SelectedIndex < 0))
			{
				MessageBox.Show("No depth sensor in the preferred depth unit!");
				return;
			}

			// get the depth sensor and depth interval settings for the depth profile mode
			if (selectedMode == 1)
			{
				depthHandle = (UInt16)this.depthHandles[this.depthComboBox.SelectedIndex];
				// Step from the three digit indexes; for example, indexes 1, 2 and 5 give 10 + 2 +
				// 0.5 = 12.5.
				depthStep = this.step10ComboBox.SelectedIndex * 10 + this.step1ComboBox.SelectedIndex * 1 + this.step01ComboBox.SelectedIndex * 0.1;
			}
			else
			{
				// Modes other than the depth profile pass zero for both the handle and the step.
				depthHandle = 0;
				depthStep = 0;
			}

			// Mode 0 never uses the stability check. Modes 1 and 2 each read the checkbox on their
			// own tab.
			useStabilityCheck=false;
			if (selectedMode == 1)
				useStabilityCheck = this.stabilityCheckBox1.Checked;
			if (selectedMode == 2)
				useStabilityCheck = this.stabilityCheckBox2.Checked;
			
			// start the online monitoring
			try
			{
				// If the manager constructor throws, the message is shown and this dialog stays
				// open.
				this.onlineMgr = new TOnlineMonitoringManager(this.sonde, selectedMode, selectedInterval, depthHandle, depthStep, this.ProfileDirectionUp, useStabilityCheck);
			}
			catch(Exception ex)
			{
				error = true;
				MessageBox.Show("Error: " + ex.Message);
			}
			
			// show the status form
			if (!error)
			{
				// show the online monitoring status window
				this.statusForm = new TOnlineMonitoringStatusForm(this.onlineMgr);
				// ShowDialog blocks until the status form closes. Only then is it disposed and
				// this form closed.
				this.statusForm.ShowDialog();
				this.statusForm.Dispose();

				// close the configuration form, too
				this.Close();
			}
		}

		/// <summary>
		/// Flips the direction and swaps which arrow picture is visible.
		/// </summary>
		private void directionButton_Click(object sender, System.EventArgs e)
		{
			this.ProfileDirectionUp = !this.ProfileDirectionUp;
			this.upPictureBox.Visible = this.ProfileDirectionUp;
			this.downPictureBox.Visible = !ProfileDirectionUp;
		}

		/// <summary>
		/// Runs whenever the selection changes, including from the constructor and the settings
		/// reader. It looks up the selected handle's parameter and shows its translated unit in
		/// brackets.
		/// </summary>
		private void depthComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UInt16 handle = (UInt16)this.depthHandles[this.depthComboBox.SelectedIndex];
			TParameterSetup setup = sonde.GetParameterSetupByHandle(handle);
			String unit = setup.Setup.Units;
			unit = ToolClass.OEMToChar(unit);
			this.depthUnitLabel.Text = "[" + sonde.globalOptions.TranslateText(unit) + "]";
		}

		/// <summary>
		/// Both stability buttons are wired to this handler, and each opens the same modal
		/// configuration form for the sonde.
		/// </summary>
		private void stabilityConfigurationButton1_Click(object sender, System.EventArgs e)
		{
			this.stabilityConfigForm = new TStabilityConfigForm(sonde);
			this.stabilityConfigForm.ShowDialog();
			this.stabilityConfigForm.Dispose();
		}
	}
}
