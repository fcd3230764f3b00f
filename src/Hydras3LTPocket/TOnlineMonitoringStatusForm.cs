/*
 * Shows a live status screen for a monitoring run that an injected manager drives. The constructor
 * hands the manager this form's status bar and starts logging. A half-second timer then polls the
 * manager and refreshes the labels and any open graph, table or statistics dialog. Buttons stop
 * logging, switch the circulator, request a capture and save the data. Closing is refused until
 * logging stops, and unsaved data can be saved first. Dispose stops the timer and logging.
 */
namespace Hydras3LTPocket
{
	using System;
	using System.Text;
	using System.Drawing;
	using System.Windows.Forms;

	public class TOnlineMonitoringStatusForm : Form
	{
		private System.Windows.Forms.TabPage tabPage6;
		private System.Windows.Forms.TabPage tabPage7;
		private System.Windows.Forms.TabPage tabPage8;
		private System.Windows.Forms.TabPage tabPage9;
		private System.Windows.Forms.TabPage tabPage10;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Label sampleCountLabel;
		private System.Windows.Forms.Label currentDepthLabel;
		private System.Windows.Forms.Button stopButton;
		private System.Windows.Forms.Button stopCirculatorButton;
		private System.Windows.Forms.Button startCirculatorButton;
		private System.Windows.Forms.Button saveFileButton;
		private System.Windows.Forms.Label currentDepthLabel2;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.Label nextDepthLabel;
		private System.Windows.Forms.Label internalBatteryLabel;
		private System.Windows.Forms.Label externalBatteryLabel;
		private System.Windows.Forms.Label nextDepthLabel2;
		/// <summary>
		/// Set only while its modal dialog is open and cleared when it closes, so timer_Tick
		/// refreshes it only while it is shown.
		/// </summary>
		private TOnlineMonitoringTableForm onlineTableForm;
		/// <summary>
		/// Shared with every child dialog; it holds the sonde, the in-memory database and the
		/// logging state that this form reads.
		/// </summary>
		private TOnlineMonitoringManager onlineMgr;
		/// <summary>
		/// Non-null only during graphButton_Click's modal dialog; timer_Tick invalidates it when
		/// OnTimer reports new data.
		/// </summary>
		private TOnlineMonitoringGraphForm onlineGraphForm;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button statisticsButton;
		private System.Windows.Forms.Button tableButton;
		private System.Windows.Forms.Button graphButton;
		private System.Windows.Forms.Button captureButton;
		/// <summary>
		/// Non-null only while the statistics dialog is shown modally, during which timer_Tick
		/// calls its UpdateDisplay.
		/// </summary>
		private TBasicStatisticsForm statisticsForm = null;

		public TOnlineMonitoringStatusForm(TOnlineMonitoringManager onlineMgr_)
		{
			InitializeComponent();
			onlineMgr = onlineMgr_;
			onlineMgr.statusBar = statusBar;

			// Seeds the circulator buttons from the stored slave variable, so only the action that
			// changes the state can be pressed.
			int index = onlineMgr.sonde.GetSlaveVariablesIndexFromArray("Circltr", "");
			if (index > 0) 
			{
				bool circulatorRunning = (onlineMgr.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] == 1);
				startCirculatorButton.Enabled = !circulatorRunning;
				stopCirculatorButton.Enabled = circulatorRunning;
			}
		
			// The four depth labels are enabled only in mode 1, matching UpdateStatusDisplay,
			// which writes depth text only in that mode.
			currentDepthLabel.Enabled = (onlineMgr.mode == 1);
			currentDepthLabel2.Enabled = currentDepthLabel.Enabled;
			nextDepthLabel.Enabled = currentDepthLabel.Enabled;
			nextDepthLabel2.Enabled = currentDepthLabel.Enabled;

			// The capture button is shown and usable only in mode 2.
			captureButton.Visible = (onlineMgr.mode == 2);
			captureButton.Enabled = (onlineMgr.mode == 2);
			captureButton.BackColor = Color.Red;

			// Logging starts before the timer, so the first tick already polls a running session.
			onlineMgr.StartLogging();
		
			timer.Enabled = true;
 		}

		protected override void Dispose( bool disposing )
		{
			// The timer is stopped before logging so that no tick polls the manager while it is
			// being shut down.
			timer.Enabled = false;
			onlineMgr.StopLogging();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.startCirculatorButton = new System.Windows.Forms.Button();
			this.stopCirculatorButton = new System.Windows.Forms.Button();
			this.stopButton = new System.Windows.Forms.Button();
			this.saveFileButton = new System.Windows.Forms.Button();
			this.currentDepthLabel2 = new System.Windows.Forms.Label();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.sampleCountLabel = new System.Windows.Forms.Label();
			this.currentDepthLabel = new System.Windows.Forms.Label();
			this.timer = new System.Windows.Forms.Timer();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.tabPage10 = new System.Windows.Forms.TabPage();
			this.tabPage9 = new System.Windows.Forms.TabPage();
			this.tabPage8 = new System.Windows.Forms.TabPage();
			this.tabPage7 = new System.Windows.Forms.TabPage();
			this.tabPage6 = new System.Windows.Forms.TabPage();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.nextDepthLabel2 = new System.Windows.Forms.Label();
			this.nextDepthLabel = new System.Windows.Forms.Label();
			this.internalBatteryLabel = new System.Windows.Forms.Label();
			this.externalBatteryLabel = new System.Windows.Forms.Label();
			this.statisticsButton = new System.Windows.Forms.Button();
			this.tableButton = new System.Windows.Forms.Button();
			this.graphButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.captureButton = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			base.SuspendLayout();

			//Resources
			System.Resources.ResourceManager rm =
				new System.Resources.ResourceManager(typeof(TOnlineMonitoringStatusForm));

			//label4
			this.label4.Enabled = (bool)rm.GetObject("label4.Enabled");
			this.label4.Font = (System.Drawing.Font)rm.GetObject("label4.Font");
			this.label4.Location = (System.Drawing.Point)rm.GetObject("label4.Location");
			this.label4.Size = (System.Drawing.Size)rm.GetObject("label4.Size");
			this.label4.Text = rm.GetString("label4.Text");
			this.label4.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("label4.TextAlign");
			this.label4.Visible = (bool)rm.GetObject("label4.Visible");

			//label5
			this.label5.Enabled = (bool)rm.GetObject("label5.Enabled");
			this.label5.Font = (System.Drawing.Font)rm.GetObject("label5.Font");
			this.label5.Location = (System.Drawing.Point)rm.GetObject("label5.Location");
			this.label5.Size = (System.Drawing.Size)rm.GetObject("label5.Size");
			this.label5.Text = rm.GetString("label5.Text");
			this.label5.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("label5.TextAlign");
			this.label5.Visible = (bool)rm.GetObject("label5.Visible");

			//label6
			this.label6.Enabled = (bool)rm.GetObject("label6.Enabled");
			this.label6.Font = (System.Drawing.Font)rm.GetObject("label6.Font");
			this.label6.Location = (System.Drawing.Point)rm.GetObject("label6.Location");
			this.label6.Size = (System.Drawing.Size)rm.GetObject("label6.Size");
			this.label6.Text = rm.GetString("label6.Text");
			this.label6.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("label6.TextAlign");
			this.label6.Visible = (bool)rm.GetObject("label6.Visible");

			//label7
			this.label7.Enabled = (bool)rm.GetObject("label7.Enabled");
			this.label7.Font = (System.Drawing.Font)rm.GetObject("label7.Font");
			this.label7.Location = (System.Drawing.Point)rm.GetObject("label7.Location");
			this.label7.Size = (System.Drawing.Size)rm.GetObject("label7.Size");
			this.label7.Text = rm.GetString("label7.Text");
			this.label7.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("label7.TextAlign");
			this.label7.Visible = (bool)rm.GetObject("label7.Visible");

			//startCirculatorButton
			this.startCirculatorButton.Enabled = (bool)rm.GetObject("startCirculatorButton.Enabled");
			this.startCirculatorButton.Font = (System.Drawing.Font)rm.GetObject("startCirculatorButton.Font");
			this.startCirculatorButton.Location = (System.Drawing.Point)rm.GetObject("startCirculatorButton.Location");
			this.startCirculatorButton.Size = (System.Drawing.Size)rm.GetObject("startCirculatorButton.Size");
			this.startCirculatorButton.Text = rm.GetString("startCirculatorButton.Text");
			this.startCirculatorButton.Visible = (bool)rm.GetObject("startCirculatorButton.Visible");
			this.startCirculatorButton.Click += new System.EventHandler(this.startCirculatorButton_Click);

			//stopCirculatorButton
			this.stopCirculatorButton.Enabled = (bool)rm.GetObject("stopCirculatorButton.Enabled");
			this.stopCirculatorButton.Font = (System.Drawing.Font)rm.GetObject("stopCirculatorButton.Font");
			this.stopCirculatorButton.Location = (System.Drawing.Point)rm.GetObject("stopCirculatorButton.Location");
			this.stopCirculatorButton.Size = (System.Drawing.Size)rm.GetObject("stopCirculatorButton.Size");
			this.stopCirculatorButton.Text = rm.GetString("stopCirculatorButton.Text");
			this.stopCirculatorButton.Visible = (bool)rm.GetObject("stopCirculatorButton.Visible");
			this.stopCirculatorButton.Click += new System.EventHandler(this.startCirculatorButton_Click);

			//stopButton
			this.stopButton.Enabled = (bool)rm.GetObject("stopButton.Enabled");
			this.stopButton.Font = (System.Drawing.Font)rm.GetObject("stopButton.Font");
			this.stopButton.Location = (System.Drawing.Point)rm.GetObject("stopButton.Location");
			this.stopButton.Size = (System.Drawing.Size)rm.GetObject("stopButton.Size");
			this.stopButton.Text = rm.GetString("stopButton.Text");
			this.stopButton.Visible = (bool)rm.GetObject("stopButton.Visible");
			this.stopButton.Click += new System.EventHandler(this.stopButton_Click);

			//saveFileButton
			this.saveFileButton.Enabled = (bool)rm.GetObject("saveFileButton.Enabled");
			this.saveFileButton.Font = (System.Drawing.Font)rm.GetObject("saveFileButton.Font");
			this.saveFileButton.Location = (System.Drawing.Point)rm.GetObject("saveFileButton.Location");
			this.saveFileButton.Size = (System.Drawing.Size)rm.GetObject("saveFileButton.Size");
			this.saveFileButton.Text = rm.GetString("saveFileButton.Text");
			this.saveFileButton.Visible = (bool)rm.GetObject("saveFileButton.Visible");
			this.saveFileButton.Click += new System.EventHandler(this.saveFileButton_Click);

			//currentDepthLabel2
			this.currentDepthLabel2.Enabled = (bool)rm.GetObject("currentDepthLabel2.Enabled");
			this.currentDepthLabel2.Font = (System.Drawing.Font)rm.GetObject("currentDepthLabel2.Font");
			this.currentDepthLabel2.Location = (System.Drawing.Point)rm.GetObject("currentDepthLabel2.Location");
			this.currentDepthLabel2.Size = (System.Drawing.Size)rm.GetObject("currentDepthLabel2.Size");
			this.currentDepthLabel2.Text = rm.GetString("currentDepthLabel2.Text");
			this.currentDepthLabel2.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("currentDepthLabel2.TextAlign");
			this.currentDepthLabel2.Visible = (bool)rm.GetObject("currentDepthLabel2.Visible");

			//statusBar
			this.statusBar.Enabled = (bool)rm.GetObject("statusBar.Enabled");
			this.statusBar.Font = (System.Drawing.Font)rm.GetObject("statusBar.Font");
			this.statusBar.Location = (System.Drawing.Point)rm.GetObject("statusBar.Location");
			this.statusBar.Size = (System.Drawing.Size)rm.GetObject("statusBar.Size");
			this.statusBar.Text = rm.GetString("statusBar.Text");
			this.statusBar.Visible = (bool)rm.GetObject("statusBar.Visible");

			//sampleCountLabel
			this.sampleCountLabel.Enabled = (bool)rm.GetObject("sampleCountLabel.Enabled");
			this.sampleCountLabel.Font = (System.Drawing.Font)rm.GetObject("sampleCountLabel.Font");
			this.sampleCountLabel.Location = (System.Drawing.Point)rm.GetObject("sampleCountLabel.Location");
			this.sampleCountLabel.Size = (System.Drawing.Size)rm.GetObject("sampleCountLabel.Size");
			this.sampleCountLabel.Text = rm.GetString("sampleCountLabel.Text");
			this.sampleCountLabel.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("sampleCountLabel.TextAlign");
			this.sampleCountLabel.Visible = (bool)rm.GetObject("sampleCountLabel.Visible");

			//currentDepthLabel
			this.currentDepthLabel.Enabled = (bool)rm.GetObject("currentDepthLabel.Enabled");
			this.currentDepthLabel.Font = (System.Drawing.Font)rm.GetObject("currentDepthLabel.Font");
			this.currentDepthLabel.Location = (System.Drawing.Point)rm.GetObject("currentDepthLabel.Location");
			this.currentDepthLabel.Size = (System.Drawing.Size)rm.GetObject("currentDepthLabel.Size");
			this.currentDepthLabel.Text = rm.GetString("currentDepthLabel.Text");
			this.currentDepthLabel.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("currentDepthLabel.TextAlign");
			this.currentDepthLabel.Visible = (bool)rm.GetObject("currentDepthLabel.Visible");

			//timer
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);

			//columnHeader1
			this.columnHeader1.Text = rm.GetString("columnHeader1.Text");
			this.columnHeader1.TextAlign = (HorizontalAlignment)rm.GetObject("columnHeader1.TextAlign");
			this.columnHeader1.Width = (int)rm.GetObject("columnHeader1.Width");
			//columnHeader3
			this.columnHeader3.Text = rm.GetString("columnHeader3.Text");
			this.columnHeader3.TextAlign = (HorizontalAlignment)rm.GetObject("columnHeader3.TextAlign");
			this.columnHeader3.Width = (int)rm.GetObject("columnHeader3.Width");
			//columnHeader2
			this.columnHeader2.Text = rm.GetString("columnHeader2.Text");
			this.columnHeader2.TextAlign = (HorizontalAlignment)rm.GetObject("columnHeader2.TextAlign");
			this.columnHeader2.Width = (int)rm.GetObject("columnHeader2.Width");

			//tabPage10
			this.tabPage10.Enabled = (bool)rm.GetObject("tabPage10.Enabled");
			this.tabPage10.Location = (System.Drawing.Point)rm.GetObject("tabPage10.Location");
			this.tabPage10.Size = (System.Drawing.Size)rm.GetObject("tabPage10.Size");
			this.tabPage10.Text = rm.GetString("tabPage10.Text");

			//tabPage9
			this.tabPage9.Enabled = (bool)rm.GetObject("tabPage9.Enabled");
			this.tabPage9.Location = (System.Drawing.Point)rm.GetObject("tabPage9.Location");
			this.tabPage9.Size = (System.Drawing.Size)rm.GetObject("tabPage9.Size");
			this.tabPage9.Text = rm.GetString("tabPage9.Text");

			//tabPage8
			this.tabPage8.Enabled = (bool)rm.GetObject("tabPage8.Enabled");
			this.tabPage8.Location = (System.Drawing.Point)rm.GetObject("tabPage8.Location");
			this.tabPage8.Size = (System.Drawing.Size)rm.GetObject("tabPage8.Size");
			this.tabPage8.Text = rm.GetString("tabPage8.Text");

			//tabPage7
			this.tabPage7.Enabled = (bool)rm.GetObject("tabPage7.Enabled");
			this.tabPage7.Location = (System.Drawing.Point)rm.GetObject("tabPage7.Location");
			this.tabPage7.Size = (System.Drawing.Size)rm.GetObject("tabPage7.Size");
			this.tabPage7.Text = rm.GetString("tabPage7.Text");

			//tabPage6
			this.tabPage6.Enabled = (bool)rm.GetObject("tabPage6.Enabled");
			this.tabPage6.Location = (System.Drawing.Point)rm.GetObject("tabPage6.Location");
			this.tabPage6.Size = (System.Drawing.Size)rm.GetObject("tabPage6.Size");
			this.tabPage6.Text = rm.GetString("tabPage6.Text");

			//saveFileDialog
			this.saveFileDialog.Filter = rm.GetString("saveFileDialog.Filter");
			//nextDepthLabel2
			this.nextDepthLabel2.Enabled = (bool)rm.GetObject("nextDepthLabel2.Enabled");
			this.nextDepthLabel2.Font = (System.Drawing.Font)rm.GetObject("nextDepthLabel2.Font");
			this.nextDepthLabel2.Location = (System.Drawing.Point)rm.GetObject("nextDepthLabel2.Location");
			this.nextDepthLabel2.Size = (System.Drawing.Size)rm.GetObject("nextDepthLabel2.Size");
			this.nextDepthLabel2.Text = rm.GetString("nextDepthLabel2.Text");
			this.nextDepthLabel2.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("nextDepthLabel2.TextAlign");
			this.nextDepthLabel2.Visible = (bool)rm.GetObject("nextDepthLabel2.Visible");

			//nextDepthLabel
			this.nextDepthLabel.Enabled = (bool)rm.GetObject("nextDepthLabel.Enabled");
			this.nextDepthLabel.Font = (System.Drawing.Font)rm.GetObject("nextDepthLabel.Font");
			this.nextDepthLabel.Location = (System.Drawing.Point)rm.GetObject("nextDepthLabel.Location");
			this.nextDepthLabel.Size = (System.Drawing.Size)rm.GetObject("nextDepthLabel.Size");
			this.nextDepthLabel.Text = rm.GetString("nextDepthLabel.Text");
			this.nextDepthLabel.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("nextDepthLabel.TextAlign");
			nextDepthLabel.Visible = (bool)rm.GetObject("nextDepthLabel.Visible");

			//internalBatteryLabel
			this.internalBatteryLabel.Enabled = (bool)rm.GetObject("internalBatteryLabel.Enabled");
			this.internalBatteryLabel.Font = (System.Drawing.Font)rm.GetObject("internalBatteryLabel.Font");
			this.internalBatteryLabel.Location = (System.Drawing.Point)rm.GetObject("internalBatteryLabel.Location");
			this.internalBatteryLabel.Size = (System.Drawing.Size)rm.GetObject("internalBatteryLabel.Size");
			this.internalBatteryLabel.Text = rm.GetString("internalBatteryLabel.Text");
			this.internalBatteryLabel.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("internalBatteryLabel.TextAlign");
			this.internalBatteryLabel.Visible = (bool)rm.GetObject("internalBatteryLabel.Visible");

			//externalBatteryLabel
			this.externalBatteryLabel.Enabled = (bool)rm.GetObject("externalBatteryLabel.Enabled");
			this.externalBatteryLabel.Font = (System.Drawing.Font)rm.GetObject("externalBatteryLabel.Font");
			this.externalBatteryLabel.Location = (System.Drawing.Point)rm.GetObject("externalBatteryLabel.Location");
			this.externalBatteryLabel.Size = (System.Drawing.Size)rm.GetObject("externalBatteryLabel.Size");
			this.externalBatteryLabel.Text = rm.GetString("externalBatteryLabel.Text");
			this.externalBatteryLabel.TextAlign = (System.Drawing.ContentAlignment)rm.GetObject("externalBatteryLabel.TextAlign");
			this.externalBatteryLabel.Visible = (bool)rm.GetObject("externalBatteryLabel.Visible");

			//panel1
			this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panel1.Controls.Add(this.captureButton);
			this.panel1.Controls.Add(this.statisticsButton);
			this.panel1.Controls.Add(this.tableButton);
			this.panel1.Controls.Add(this.graphButton);
			this.panel1.Enabled = (bool)rm.GetObject("panel1.Enabled");
			this.panel1.Location = (System.Drawing.Point)rm.GetObject("panel1.Location");
			this.panel1.Size = (System.Drawing.Size)rm.GetObject("panel1.Size");
			this.panel1.Text = rm.GetString("panel1.Text");
			this.panel1.Visible = (bool)rm.GetObject("panel1.Visible");

			//captureButton
			this.captureButton.Enabled = (bool)rm.GetObject("captureButton.Enabled");
			this.captureButton.Font = (System.Drawing.Font)rm.GetObject("captureButton.Font");
			this.captureButton.Location = (System.Drawing.Point)rm.GetObject("captureButton.Location");
			this.captureButton.Size = (System.Drawing.Size)rm.GetObject("captureButton.Size");
			this.captureButton.Text = rm.GetString("captureButton.Text");
			this.captureButton.Visible = (bool)rm.GetObject("captureButton.Visible");
			this.captureButton.Click += new System.EventHandler(this.captureButton_Click);

			//statisticsButton
			this.statisticsButton.Enabled = (bool)rm.GetObject("statisticsButton.Enabled");
			this.statisticsButton.Font = (System.Drawing.Font)rm.GetObject("statisticsButton.Font");
			this.statisticsButton.Location = (System.Drawing.Point)rm.GetObject("statisticsButton.Location");
			this.statisticsButton.Size = (System.Drawing.Size)rm.GetObject("statisticsButton.Size");
			this.statisticsButton.Text = rm.GetString("statisticsButton.Text");
			this.statisticsButton.Visible = (bool)rm.GetObject("statisticsButton.Visible");
			this.statisticsButton.Click += new System.EventHandler(this.statisticsButton_Click);

			//tableButton
			this.tableButton.Enabled = (bool)rm.GetObject("tableButton.Enabled");
			this.tableButton.Font = (System.Drawing.Font)rm.GetObject("tableButton.Font");
			this.tableButton.Location = (System.Drawing.Point)rm.GetObject("tableButton.Location");
			this.tableButton.Size = (System.Drawing.Size)rm.GetObject("tableButton.Size");
			this.tableButton.Text = rm.GetString("tableButton.Text");
			this.tableButton.Visible = (bool)rm.GetObject("tableButton.Visible");
			this.tableButton.Click += new System.EventHandler(this.button1_Click);

			//graphButton
			this.graphButton.Enabled = (bool)rm.GetObject("graphButton.Enabled");
			this.graphButton.Font = (System.Drawing.Font)rm.GetObject("graphButton.Font");
			this.graphButton.Location = (System.Drawing.Point)rm.GetObject("graphButton.Location");
			this.graphButton.Size = (System.Drawing.Size)rm.GetObject("graphButton.Size");
			this.graphButton.Text = rm.GetString("graphButton.Text");
			this.graphButton.Visible = (bool)rm.GetObject("graphButton.Visible");
			this.graphButton.Click += new System.EventHandler(this.graphButton_Click);
			
			//TOnlineMonitoringStatusForm
			base.ClientSize = (System.Drawing.Size)rm.GetObject("$this.ClientSize");
			base.Controls.Add(this.panel1);
			base.Controls.Add(this.externalBatteryLabel);
			base.Controls.Add(this.internalBatteryLabel);
			base.Controls.Add(this.nextDepthLabel);
			base.Controls.Add(this.nextDepthLabel2);
			base.Controls.Add(this.currentDepthLabel);
			base.Controls.Add(this.sampleCountLabel);
			base.Controls.Add(this.statusBar);
			base.Controls.Add(this.currentDepthLabel2);
			base.Controls.Add(this.saveFileButton);
			base.Controls.Add(this.stopButton);
			base.Controls.Add(this.stopCirculatorButton);
			base.Controls.Add(this.startCirculatorButton);
			base.Controls.Add(this.label7);
			base.Controls.Add(this.label6);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.label4);
			base.Enabled = (bool)rm.GetObject("$this.Enabled");
			this.Font = (System.Drawing.Font)rm.GetObject("$this.Font");
			base.Icon = (System.Drawing.Icon)rm.GetObject("$this.Icon");
			base.Location = (System.Drawing.Point)rm.GetObject("$this.Location");
			this.Text = rm.GetString("$this.Text");
			base.Visible = (bool)rm.GetObject("$this.Visible");
			base.Load += new System.EventHandler(this.TOnlineMonitoringStatusForm_Load);
			base.Closing += new System.ComponentModel.CancelEventHandler(this.TOnlineMonitoringStatusForm_Closing);
			this.panel1.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Runs every 500 ms from the form timer.
		/// </summary>
		private void timer_Tick(object sender, System.EventArgs e)
		{
			bool valuesUpdated = false;
		
			if (onlineMgr != null)
			{
				// OnTimer reports new data to graph and statistics through its return value.
				// valuesUpdated is set separately when fresh values were read, and only then are
				// the labels and table refreshed.
				if (onlineMgr.OnTimer(ref valuesUpdated)) 
				{
					//Update the graph
					if (onlineGraphForm != null) 
					{
						// Invalidate repaints the open graph, so it redraws from the manager's
						// shared graph and data.
						onlineGraphForm.Invalidate();
					}

					//Update statistics
					if (statisticsForm != null)
						statisticsForm.UpdateDisplay();
				}

				if (valuesUpdated)
				{
					// Labels and the table are refreshed only on ticks that read fresh values, not
					// on every tick.
					UpdateStatusDisplay();

					//Update the table form if open
					if (onlineTableForm != null) 
						onlineTableForm.UpdateDisplay();
				}
			}
		}



		private void UpdateStatusDisplay()
		{
			// Depth text is written only in mode 1; otherwise the labels keep their text from the
			// resources.
			if (onlineMgr.mode == 1)
			{
				currentDepthLabel.Text = onlineMgr.GetCurrentDepthAsString();
				nextDepthLabel.Text = onlineMgr.GetNextDepthAsString();
			} 
			
			sampleCountLabel.Text = onlineMgr.memDB.valcount.ToString();
			
			//Update battery voltage display
			TParameterSetup param;
			// Each battery line joins a voltage and a percentage read from parameter handles. Each
			// value is formatted with the format string built from its DisplayMin and followed by
			// the symbol for its flag, giving the shape "<volts><symbol> V [<percent><symbol> %]".
			param = onlineMgr.sonde.GetParameterSetupByHandle(21);
			string internalBattery = param.CurrValue.AsSingle.ToString(ToolClass.GetFormatString(param.Setup.DisplayMin)) + onlineMgr.sonde.GetSelvenorErrorSymbol(param.CurrValue.flag) + " V [";
			param = onlineMgr.sonde.GetParameterSetupByHandle(51);
			internalBattery = internalBattery + param.CurrValue.AsSingle.ToString(ToolClass.GetFormatString(param.Setup.DisplayMin)) + onlineMgr.sonde.GetSelvenorErrorSymbol(param.CurrValue.flag) + " %]";
			param = onlineMgr.sonde.GetParameterSetupByHandle(22);
			string externalBattery = param.CurrValue.AsSingle.ToString(ToolClass.GetFormatString(param.Setup.DisplayMin)) + onlineMgr.sonde.GetSelvenorErrorSymbol(param.CurrValue.flag) + " V [";
			param = onlineMgr.sonde.GetParameterSetupByHandle(52);
			externalBattery = externalBattery + param.CurrValue.AsSingle.ToString(ToolClass.GetFormatString(param.Setup.DisplayMin)) + onlineMgr.sonde.GetSelvenorErrorSymbol(param.CurrValue.flag) + " %]";
			internalBatteryLabel.Text = internalBattery;
			externalBatteryLabel.Text = externalBattery;

			// Stop and save are mutually exclusive: saving is offered only once logging has
			// stopped.
			saveFileButton.Enabled = onlineMgr.LoggingStopped;
			stopButton.Enabled = !onlineMgr.LoggingStopped;
		

		}

		private void graphButton_Click(object sender, System.EventArgs e)
		{
			// Plot area in pixels: x runs from 10 to 212 and y from 5 to 180.
			int width = 240;
			int topY = 5;
			int bottomY = 180;
			int leftX = 10;

			// The right edge is derived from the width: 240 - 28 = 212.
			int rightX = width - 28;
		

			DateTime now = DateTime.Now;
			// The graph shows the last 300 seconds, i.e. a five-minute window ending now.
			DateTime start = now.AddSeconds(-300d);

			bool depthProfile = (onlineMgr.mode == 1);
			int DepthIndex = onlineMgr.GetIndexOfDepthParameter();

			TGraph Graph = new TGraph(ref onlineMgr.memDB, onlineMgr.sonde, 1, 2, start, now, bottomY, topY, leftX, 
									  rightX, depthProfile, DepthIndex);
			// The graph is published on the manager for the graph form to use, and is cleared
			// again once the modal dialog returns.
			onlineMgr.graph = Graph;

			onlineGraphForm = new TOnlineMonitoringGraphForm(onlineMgr);
			onlineGraphForm.ShowDialog();

			 onlineGraphForm.Dispose();
			onlineGraphForm = null;
			onlineMgr.graph = null;
		}

		private void stopButton_Click(object sender, System.EventArgs e)
		{
			onlineMgr.StopLogging();
			saveFileButton.Enabled = true;
			stopButton.Enabled = false;
		}

		private void startCirculatorButton_Click(object sender, System.EventArgs e)
		{
			// Handles both circulator buttons; the sender decides whether byte 0 is set to 1
			// (start) or 0 (stop).
			int index = onlineMgr.sonde.GetSlaveVariablesIndexFromArray("Circltr", "");
			if (index == 0) return;

			if (sender == startCirculatorButton) onlineMgr.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = 1;
			else onlineMgr.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] = 0;

			bool circulatorRunning = (onlineMgr.sonde.SlaveVariables[index].CurrentValue.ByteArray[0] == 1);
			startCirculatorButton.Enabled = !circulatorRunning;
			stopCirculatorButton.Enabled = circulatorRunning;

			// The new state is stored for the variable at this index.
			onlineMgr.sonde.StoreSlaveVariablesSetup(index);
		}

		private void captureButton_Click(object sender, System.EventArgs e)
		{
			// Passes the button to the manager and disables it so a second request cannot be
			// queued. This form does not re-enable it.
			onlineMgr.CaptureButton = captureButton;
			captureButton.Enabled = false;
			onlineMgr.CaptureRequest = true;
		}

		private void saveFileButton_Click(object sender, System.EventArgs e)
		{
			// Saving is blocked in demo mode with a message.
			if (onlineMgr.sonde.globalOptions.demoMode)
			{
				MessageBox.Show(onlineMgr.sonde.globalOptions.GetResString("NotInDemoMode", "", ""));
				return;
			}

			SaveFile();
		}

		private void SaveFile()
		{
			// Ask user which parameters to save
			TSelectMultipleParametersForm dlg = new TSelectMultipleParametersForm(ref onlineMgr.sonde, true, (onlineMgr.sonde.globalOptions.appPath + "\\OnlineSaveList.txt"));
			// The parameter choice comes back through the sonde's dialogResult and
			// selectedHandleList, not through this dialog's return value.
			dlg.ShowDialog();

			if (onlineMgr.sonde.dialogResult != DialogResult.OK) return;

			// Ask user where to save the file
			saveFileDialog.InitialDirectory = onlineMgr.sonde.globalOptions.appPath + "\\Monitoring";  //pocket pc
			// Builds a default name from the date and the long time pattern. Colons are replaced,
			// so a time of 14:05:09 appears as 14-05-09.
			saveFileDialog.FileName = "Monitoring " + System.DateTime.Now.ToString("dd-MM-yy ") + System.DateTime.Now.ToString("T").Replace(':','-');
			
			if(saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				//Save file
				Cursor.Current = Cursors.WaitCursor;	
				onlineMgr.SaveToFile(onlineMgr.sonde.selectedHandleList, saveFileDialog.FileName);
				Cursor.Current = Cursors.Default;
					
			}
	
	
		}

		/// <summary>
		/// Opens the table view; its handler name differs from the button it serves.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			onlineTableForm = new TOnlineMonitoringTableForm(onlineMgr);
			onlineTableForm.ShowDialog();

			// After the table dialog closes, the manager's status bar and capture button are
			// pointed back at this form's controls.
			onlineMgr.statusBar = statusBar;
			onlineMgr.CaptureButton = captureButton;

			onlineTableForm.Dispose();
			onlineTableForm = null;
		}

		private void statisticsButton_Click(object sender, EventArgs e)
		{
			statisticsForm = new TBasicStatisticsForm(onlineMgr);
			statisticsForm.ShowDialog();
			statisticsForm.Dispose();
			statisticsForm = null;
		}

		/// <summary>
		/// Closing is refused while logging is still running. For unsaved data outside demo mode,
		/// the user is asked Yes/No/Cancel. Yes saves and closes even if the save dialogs were
		/// cancelled, No closes, and Cancel or dismissing keeps the form open. In demo mode,
		/// unsaved data closes without asking.
		/// </summary>
		private void TOnlineMonitoringStatusForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//Ask to stop first if running
			if (!onlineMgr.LoggingStopped)
			{
				MessageBox.Show(onlineMgr.sonde.globalOptions.GetResString("MonitoringMustBeStopped", "", "") ,
								"Monitoring", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
				e.Cancel = true;
				return;
			}


			if (!onlineMgr.DataSaved)
			{
				if (!onlineMgr.sonde.globalOptions.demoMode)
				{
					DialogResult result = MessageBox.Show(onlineMgr.sonde.globalOptions.GetResString("MonitoringNotSaved", "", "") + "\r\n" +
														  onlineMgr.sonde.globalOptions.GetResString("SaveNow", "", "") ,"Monitoring",MessageBoxButtons.YesNoCancel , 
														  MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					if (result == DialogResult.Yes)
					{
						//Save and then close
						SaveFile();
						e.Cancel = false;
						return;
					}
					else if (result == DialogResult.No)
					{
						//Do not save but close
						e.Cancel = false;
						return;
					}
				
					//Cancel
					e.Cancel = true;
				}
			}
		}

		private void TOnlineMonitoringStatusForm_Load(object sender, EventArgs e)
		{

		}
	
	}
}
