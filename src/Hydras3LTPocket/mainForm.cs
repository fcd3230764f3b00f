/*
 * Provides a login-level gate that enables registered controls and the main window that connects
 * to a sonde, gates features by login level and opens modal dialogs for each task. The form
 * creates one sonde object, shares it through ToolClass.sonde and gives it DisplayStatus as its
 * progress callback. On load it checks the licence key and may exit or close. The connect button
 * logs in, reads the sonde's setups and picks a starting login level. Disconnect swaps in a fresh
 * sonde object that keeps only the global options.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	/// <summary>
	/// 
	/// We have four login levels
	/// 
	/// Level: Description:			controls accessible from this level
	/// -----  ------------			-----------------------------------
	/// 
	/// 0      no login				automatic calibration
	/// 1      monitor login		all items on level 0, monitor port
	/// 2      owner login			all items on level 1, settings, slave setup,
	///                                                                        parameter setup
	/// 3      setup login			all items on level 2, setup advanced options
	/// </summary>

	public class ControlInformation
	{
		/// <summary>
		/// Stores the control, the minimum login level and the firmware value as given, with no
		/// checks.
		/// </summary>
		public ControlInformation(Control c, byte level, uint firmware)
		{
			control = c;
			loginLevel = level;
			firmwareVersion = firmware;
		}

		public Control control;
		public byte loginLevel;
		public uint firmwareVersion;
	}

	/// <summary>
	/// Keeps a list of registered controls plus one current level; SetLevel stores the level and
	/// then re-evaluates every registered entry.
	/// </summary>
	public class LoginLevelManager
	{
		public LoginLevelManager()
		{
			controlList = new ArrayList();
		}

		/// <summary>
		/// Registering does not change the control's state until SetLevel or AdjustControlsState
		/// runs. A control added twice is evaluated once per entry, in list order, so the last
		/// entry decides its Enabled state.
		/// </summary>
		public void AddControl(Control c, byte level, uint firmware)
		{
			controlList.Add(new ControlInformation(c, level, firmware));
		}

		public void SetLevel(byte level)
		{
			currentLevel = level;
			AdjustControlsState();
		}

		/// <summary>
		/// A control is enabled only when currentLevel is at least the entry's loginLevel. With
		/// current level 1, an entry at level 2 is disabled, and entries at 0 or 1 are enabled.
		/// </summary>
		public void AdjustControlsState()
		{
			foreach(ControlInformation controlInfo in controlList)
			{
				controlInfo.control.Enabled = ((currentLevel >= controlInfo.loginLevel) &&
					(controlInfo.firmwareVersion >= 0));
            }
		}

		private ArrayList controlList;
		/// <summary>
		/// Starts at 0 until SetLevel is called.
		/// </summary>
		private byte currentLevel;
	}


	/// <summary>
	/// This is the main form of the Hydras3 pocket application. 
	/// </summary>
	public class mainForm : System.Windows.Forms.Form
	{
        private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button monitoringButton;
		private System.Windows.Forms.Button settingsButton;
		private System.Windows.Forms.Button LogFilesButton;
		private System.Windows.Forms.Button setupButton;
		private System.Windows.Forms.Button calibrationButton;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemLevel;
		private System.Windows.Forms.MenuItem menuItemLevel1;
		private System.Windows.Forms.MenuItem menuItemLevel2;
		private System.Windows.Forms.MenuItem menuItemLevel3;
		private System.Windows.Forms.MenuItem menuItemLevel0;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.Button optionsButton;
		private System.Windows.Forms.Button disconnectButton;
		private System.Windows.Forms.Button connectButton;
		
		private TSelectParameterForm SelectParamForm;

		/// <summary>
		/// Replaced by a new object on disconnect, so ToolClass.sonde and the status callback must
		/// be reassigned whenever this field changes.
		/// </summary>
		public TSelvenorSonde sonde;
		private TOnlineMonitoringManager onlineMgr;
		private TAgreementForm AgreementForm;
		private TOnlineMonitoringConfigForm monitoringConfigForm;
		private TParameterSetupCalibrationForm ParameterSetupCalibrationForm;
		private TLogFileForm LogFileForm;
		private TSettingsForm SettingsForm;
		
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Timer IdleTimer;
		private System.Windows.Forms.PictureBox selvenorPictureBox;
		private System.Windows.Forms.PictureBox pictureBox1;

		public mainForm()
		{
			// Must run first: it loads pictureBox1.Image, which the logo code below reads.
			InitializeComponent();

			// Create the Selvenor sonde object:
			sonde = new TSelvenorSonde();
            ToolClass.sonde = sonde;

			// Specify that this form (mainForm) displays the status:
			sonde.DispStatus = new DisplayStatusCallback(DisplayStatus);

			/* Make logo transparent: */
            Bitmap logo_bitmap = new Bitmap(pictureBox1.Image);
            pictureBox1.Visible = true;
			// The form's background takes the colour of the logo's top-left pixel.
			this.BackColor = logo_bitmap.GetPixel(0,0);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(mainForm));
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.monitoringButton = new System.Windows.Forms.Button();
			this.settingsButton = new System.Windows.Forms.Button();
			this.LogFilesButton = new System.Windows.Forms.Button();
			this.setupButton = new System.Windows.Forms.Button();
			this.calibrationButton = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemLevel = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemLevel0 = new System.Windows.Forms.MenuItem();
			this.menuItemLevel1 = new System.Windows.Forms.MenuItem();
			this.menuItemLevel2 = new System.Windows.Forms.MenuItem();
			this.menuItemLevel3 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.optionsButton = new System.Windows.Forms.Button();
			this.connectButton = new System.Windows.Forms.Button();
			this.disconnectButton = new System.Windows.Forms.Button();
			this.IdleTimer = new System.Windows.Forms.Timer();
			this.selvenorPictureBox = new System.Windows.Forms.PictureBox();
			// 
			// progressBar1
			// 
			this.progressBar1.Enabled = ((bool)(resources.GetObject("progressBar1.Enabled")));
			this.progressBar1.Location = ((System.Drawing.Point)(resources.GetObject("progressBar1.Location")));
			this.progressBar1.Size = ((System.Drawing.Size)(resources.GetObject("progressBar1.Size")));
			this.progressBar1.Text = resources.GetString("progressBar1.Text");
			this.progressBar1.Visible = ((bool)(resources.GetObject("progressBar1.Visible")));
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = ((System.Drawing.Point)(resources.GetObject("pictureBox1.Location")));
			this.pictureBox1.Size = ((System.Drawing.Size)(resources.GetObject("pictureBox1.Size")));
			this.pictureBox1.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pictureBox1.SizeMode")));
			this.pictureBox1.Text = resources.GetString("pictureBox1.Text");
			this.pictureBox1.Visible = ((bool)(resources.GetObject("pictureBox1.Visible")));
			// 
			// monitoringButton
			// 
			this.monitoringButton.Enabled = ((bool)(resources.GetObject("monitoringButton.Enabled")));
			this.monitoringButton.Font = ((System.Drawing.Font)(resources.GetObject("monitoringButton.Font")));
			this.monitoringButton.Location = ((System.Drawing.Point)(resources.GetObject("monitoringButton.Location")));
			this.monitoringButton.Size = ((System.Drawing.Size)(resources.GetObject("monitoringButton.Size")));
			this.monitoringButton.Text = resources.GetString("monitoringButton.Text");
			this.monitoringButton.Visible = ((bool)(resources.GetObject("monitoringButton.Visible")));
			this.monitoringButton.Click += new System.EventHandler(this.monitoringButton_Click);
			// 
			// settingsButton
			// 
			this.settingsButton.Enabled = ((bool)(resources.GetObject("settingsButton.Enabled")));
			this.settingsButton.Font = ((System.Drawing.Font)(resources.GetObject("settingsButton.Font")));
			this.settingsButton.Location = ((System.Drawing.Point)(resources.GetObject("settingsButton.Location")));
			this.settingsButton.Size = ((System.Drawing.Size)(resources.GetObject("settingsButton.Size")));
			this.settingsButton.Text = resources.GetString("settingsButton.Text");
			this.settingsButton.Visible = ((bool)(resources.GetObject("settingsButton.Visible")));
			this.settingsButton.Click += new System.EventHandler(this.settingsButton_Click);
			// 
			// LogFilesButton
			// 
			this.LogFilesButton.Enabled = ((bool)(resources.GetObject("LogFilesButton.Enabled")));
			this.LogFilesButton.Font = ((System.Drawing.Font)(resources.GetObject("LogFilesButton.Font")));
			this.LogFilesButton.Location = ((System.Drawing.Point)(resources.GetObject("LogFilesButton.Location")));
			this.LogFilesButton.Size = ((System.Drawing.Size)(resources.GetObject("LogFilesButton.Size")));
			this.LogFilesButton.Text = resources.GetString("LogFilesButton.Text");
			this.LogFilesButton.Visible = ((bool)(resources.GetObject("LogFilesButton.Visible")));
			this.LogFilesButton.Click += new System.EventHandler(this.LogFilesButton_Click);
			// 
			// setupButton
			// 
			this.setupButton.Enabled = ((bool)(resources.GetObject("setupButton.Enabled")));
			this.setupButton.Font = ((System.Drawing.Font)(resources.GetObject("setupButton.Font")));
			this.setupButton.Location = ((System.Drawing.Point)(resources.GetObject("setupButton.Location")));
			this.setupButton.Size = ((System.Drawing.Size)(resources.GetObject("setupButton.Size")));
			this.setupButton.Text = resources.GetString("setupButton.Text");
			this.setupButton.Visible = ((bool)(resources.GetObject("setupButton.Visible")));
			this.setupButton.Click += new System.EventHandler(this.setupButton_Click);
			// 
			// calibrationButton
			// 
			this.calibrationButton.Enabled = ((bool)(resources.GetObject("calibrationButton.Enabled")));
			this.calibrationButton.Font = ((System.Drawing.Font)(resources.GetObject("calibrationButton.Font")));
			this.calibrationButton.Location = ((System.Drawing.Point)(resources.GetObject("calibrationButton.Location")));
			this.calibrationButton.Size = ((System.Drawing.Size)(resources.GetObject("calibrationButton.Size")));
			this.calibrationButton.Text = resources.GetString("calibrationButton.Text");
			this.calibrationButton.Visible = ((bool)(resources.GetObject("calibrationButton.Visible")));
			this.calibrationButton.Click += new System.EventHandler(this.calibrationButton_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemLevel);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItemLevel
			// 
			this.menuItemLevel.Enabled = ((bool)(resources.GetObject("menuItemLevel.Enabled")));
			this.menuItemLevel.MenuItems.Add(this.menuItem1);
			this.menuItemLevel.MenuItems.Add(this.menuItemLevel0);
			this.menuItemLevel.MenuItems.Add(this.menuItemLevel1);
			this.menuItemLevel.MenuItems.Add(this.menuItemLevel2);
			this.menuItemLevel.MenuItems.Add(this.menuItemLevel3);
			this.menuItemLevel.Text = resources.GetString("menuItemLevel.Text");
			this.menuItemLevel.Popup += new System.EventHandler(this.menuItemLevel_Popup);
			// 
			// menuItem1
			// 
			this.menuItem1.Enabled = ((bool)(resources.GetObject("menuItem1.Enabled")));
			this.menuItem1.Text = resources.GetString("menuItem1.Text");
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItemLevel0
			// 
			this.menuItemLevel0.Enabled = ((bool)(resources.GetObject("menuItemLevel0.Enabled")));
			this.menuItemLevel0.Text = resources.GetString("menuItemLevel0.Text");
			this.menuItemLevel0.Click += new System.EventHandler(this.menuItemLevel0_Click);
			// 
			// menuItemLevel1
			// 
			this.menuItemLevel1.Enabled = ((bool)(resources.GetObject("menuItemLevel1.Enabled")));
			this.menuItemLevel1.Text = resources.GetString("menuItemLevel1.Text");
			this.menuItemLevel1.Click += new System.EventHandler(this.menuItemLevel0_Click);
			// 
			// menuItemLevel2
			// 
			this.menuItemLevel2.Enabled = ((bool)(resources.GetObject("menuItemLevel2.Enabled")));
			this.menuItemLevel2.Text = resources.GetString("menuItemLevel2.Text");
			this.menuItemLevel2.Click += new System.EventHandler(this.menuItemLevel0_Click);
			// 
			// menuItemLevel3
			// 
			this.menuItemLevel3.Enabled = ((bool)(resources.GetObject("menuItemLevel3.Enabled")));
			this.menuItemLevel3.Text = resources.GetString("menuItemLevel3.Text");
			this.menuItemLevel3.Click += new System.EventHandler(this.menuItemLevel0_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Enabled = ((bool)(resources.GetObject("menuItem2.Enabled")));
			this.menuItem2.Text = resources.GetString("menuItem2.Text");
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// optionsButton
			// 
			this.optionsButton.Enabled = ((bool)(resources.GetObject("optionsButton.Enabled")));
			this.optionsButton.Font = ((System.Drawing.Font)(resources.GetObject("optionsButton.Font")));
			this.optionsButton.Location = ((System.Drawing.Point)(resources.GetObject("optionsButton.Location")));
			this.optionsButton.Size = ((System.Drawing.Size)(resources.GetObject("optionsButton.Size")));
			this.optionsButton.Text = resources.GetString("optionsButton.Text");
			this.optionsButton.Visible = ((bool)(resources.GetObject("optionsButton.Visible")));
			this.optionsButton.Click += new System.EventHandler(this.optionsButton_Click);
			// 
			// connectButton
			// 
			this.connectButton.Enabled = ((bool)(resources.GetObject("connectButton.Enabled")));
			this.connectButton.Font = ((System.Drawing.Font)(resources.GetObject("connectButton.Font")));
			this.connectButton.Location = ((System.Drawing.Point)(resources.GetObject("connectButton.Location")));
			this.connectButton.Size = ((System.Drawing.Size)(resources.GetObject("connectButton.Size")));
			this.connectButton.Text = resources.GetString("connectButton.Text");
			this.connectButton.Visible = ((bool)(resources.GetObject("connectButton.Visible")));
			this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
			// 
			// disconnectButton
			// 
			this.disconnectButton.Enabled = ((bool)(resources.GetObject("disconnectButton.Enabled")));
			this.disconnectButton.Font = ((System.Drawing.Font)(resources.GetObject("disconnectButton.Font")));
			this.disconnectButton.Location = ((System.Drawing.Point)(resources.GetObject("disconnectButton.Location")));
			this.disconnectButton.Size = ((System.Drawing.Size)(resources.GetObject("disconnectButton.Size")));
			this.disconnectButton.Text = resources.GetString("disconnectButton.Text");
			this.disconnectButton.Visible = ((bool)(resources.GetObject("disconnectButton.Visible")));
			this.disconnectButton.Click += new System.EventHandler(this.disconnectButton_Click);
			// 
			// IdleTimer
			// 
			this.IdleTimer.Enabled = true;
			this.IdleTimer.Interval = 30000;
			this.IdleTimer.Tick += new System.EventHandler(this.IdleTimer_Tick);
			// 
			// selvenorPictureBox
			// 
			this.selvenorPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("selvenorPictureBox.Image")));
			this.selvenorPictureBox.Location = ((System.Drawing.Point)(resources.GetObject("selvenorPictureBox.Location")));
			this.selvenorPictureBox.Size = ((System.Drawing.Size)(resources.GetObject("selvenorPictureBox.Size")));
			this.selvenorPictureBox.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("selvenorPictureBox.SizeMode")));
			this.selvenorPictureBox.Text = resources.GetString("selvenorPictureBox.Text");
			this.selvenorPictureBox.Visible = ((bool)(resources.GetObject("selvenorPictureBox.Visible")));
			// 
			// mainForm
			// 
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.selvenorPictureBox);
			this.Controls.Add(this.disconnectButton);
			this.Controls.Add(this.connectButton);
			this.Controls.Add(this.optionsButton);
			this.Controls.Add(this.calibrationButton);
			this.Controls.Add(this.setupButton);
			this.Controls.Add(this.monitoringButton);
			this.Controls.Add(this.settingsButton);
			this.Controls.Add(this.LogFilesButton);
			this.Controls.Add(this.progressBar1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Menu = this.mainMenu1;
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.Load += new System.EventHandler(this.mainForm_Load);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			// Runs the message loop until the main form closes.
			Application.Run(new mainForm());
		}

		/// <summary>
		/// Only the percent is used; the string is ignored. A value outside the progress bar's
		/// Minimum..Maximum range makes the assignment throw.
		/// </summary>
		public void DisplayStatus(string s, byte percent)
		{
			progressBar1.Value = percent;
		}

		/// <summary>
		/// Each click builds a new modal log-file form on the current sonde and disposes it once it
		/// closes.
		/// </summary>
		private void LogFilesButton_Click(object sender, System.EventArgs e)
		{
            LogFileForm = new TLogFileForm(this.sonde);
			LogFileForm.ShowDialog();
			LogFileForm.Dispose();
		}

		private void settingsButton_Click(object sender, System.EventArgs e)
		{
			// The wait cursor covers only the form's construction and is reset before the dialog
			// appears.
			Cursor.Current = Cursors.WaitCursor;
			SettingsForm = new TSettingsForm(this.sonde);
			Cursor.Current = Cursors.Default;
			SettingsForm.ShowDialog();
			SettingsForm.Dispose();
		}

		private void monitoringButton_Click(object sender, System.EventArgs e)
		{
			// Monitoring needs login level 1 or higher; the resource message gets "1" as its
			// argument.
			if(this.sonde.LoginLevel < 1)
			{
				MessageBox.Show(sonde.globalOptions.GetResString("NeedLevel", "1", ""));
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			// The stability configuration is read at most once per sonde object. A disconnect
			// creates a new sonde, so the next monitoring session reads it again.
			if(!this.sonde.StabilityConfigLoaded)
			{
				this.sonde.ReadStabilityConfiguration();
			}

			monitoringConfigForm = new TOnlineMonitoringConfigForm(this.sonde);
			Cursor.Current = Cursors.Default;
			monitoringConfigForm.ShowDialog();
            monitoringConfigForm.Dispose();
            monitoringConfigForm = null;
		}

		/// <summary>
		/// Shows the task buttons, leaves only connect usable, then checks the licence. keyOK and
		/// demoMode are cleared before the registry read so no earlier state carries over. With an
		/// invalid key, the user must accept the agreement and then either enter a valid key or
		/// choose demo mode, or the application ends.
		/// </summary>
		private void mainForm_Load(object sender, System.EventArgs e)
		{
			LogFilesButton.Visible = true;
			monitoringButton.Visible = true;
			settingsButton.Visible = true;
			setupButton.Visible = true;
			calibrationButton.Visible = true;
			optionsButton.Visible = true;
			
			disconnectButton.Visible = false;
			connectButton.Visible = true;

			selvenorPictureBox.Visible = true;

			EnableSondeGUI(false);

			this.sonde.globalOptions.keyOK = false;
			this.sonde.globalOptions.demoMode = false;

			this.sonde.globalOptions.ReadKeyFromRegistry();
			if(!KeyCode.Key_OK(this.sonde.globalOptions.keyStr))
			{
				// display AgreementForm:
				AgreementForm = new TAgreementForm(this.sonde.globalOptions);
				AgreementForm.ShowDialog();
				AgreementForm.Dispose();
				if(!this.sonde.globalOptions.licenseAccepted)
				{
					// Returning here keeps the key-code dialog from being shown while the exit is
					// pending.
					Application.Exit();
					return;
				}

				// a license key is needed:
				KeyCodeForm keyCodeForm = new KeyCodeForm(this.sonde.globalOptions);
				keyCodeForm.ShowDialog();
				if(!this.sonde.globalOptions.demoMode && !this.sonde.globalOptions.keyOK)
				{
					this.Close();
					return;
				}
			}
			else
			{
				this.sonde.globalOptions.keyOK = true;
			}
		}

		/// <summary>
		/// Writes the resource text plus the numeric level into the menu caption, e.g. level 2
		/// gives "&lt;text&gt; 2".
		/// </summary>
		public void UpdateLoginLevel()
		{
			menuItemLevel.Text =
				sonde.globalOptions.GetResString("LoginLevel", "1", "") + " " +
				sonde.LoginLevel.ToString();
		}

		/// <summary>
		/// Lists parameters that have variables, except handle 16, then reads sonde.selectedHandle
		/// after the dialog closes. A handle of 0 or less opens nothing; otherwise the setup form
		/// opens in setup mode (false).
		/// </summary>
		private void setupButton_Click(object sender, System.EventArgs e)
		{
			// Open the select parameter form:
			TSelectParameterForm SelectParamForm = new TSelectParameterForm(ref sonde);

			// Tell the select parameter form which parameters to list:
			foreach (TParameterSetup setup in sonde.Parameters)
			{
				// Do not add the relay parameter, we don't 'really' have one:
				if ((setup.VariableCount > 0) && (setup.Setup.Handle != 16))
				{
					SelectParamForm.AddParamToList(setup);
				}
			}

			// Show the select parameter form:
			SelectParamForm.ShowDialog();
			SelectParamForm.Dispose();
			SelectParamForm = null;
            
			// Open a parameter setup form:
			if (sonde.selectedHandle > 0)
			{
				TParameterSetup thisParameterSetup;
				thisParameterSetup = sonde.GetParameterSetupByHandle(sonde.selectedHandle);
				ParameterSetupCalibrationForm = new TParameterSetupCalibrationForm(sonde, thisParameterSetup, false);
				ParameterSetupCalibrationForm.ShowDialog();
				ParameterSetupCalibrationForm.Dispose();
			}
		}

		/// <summary>
		/// Works like setupButton_Click but lists parameters with calibration values and opens the
		/// form in calibration mode (true).
		/// </summary>
		private void calibrationButton_Click(object sender, System.EventArgs e)
		{
			// Open the select parameter form:
			TSelectParameterForm SelectParamForm = new TSelectParameterForm(ref sonde);

			// Tell the select parameter form which parameters to list:
			foreach (TParameterSetup setup in sonde.Parameters)
			{
				if (setup.CalibValCount > 0)
				{
					SelectParamForm.AddParamToList(setup);
				}
			}

			// Show the select parameter form:
			SelectParamForm.ShowDialog();
			SelectParamForm.Dispose();
			SelectParamForm = null;
            
			// Open a parameter calibration form:
			if (sonde.selectedHandle > 0)
			{
				TParameterSetup thisParameterSetup;
				thisParameterSetup = sonde.GetParameterSetupByHandle(sonde.selectedHandle);
				ParameterSetupCalibrationForm = new TParameterSetupCalibrationForm(sonde, thisParameterSetup, true);
				ParameterSetupCalibrationForm.ShowDialog();
				ParameterSetupCalibrationForm.Dispose();
			}
		}

		/// <summary>
		/// One handler serves all four level items, and the sender decides the target. Level 0 is
		/// set at once, with no password. For levels 1 to 3, an empty stored password grants the
		/// level directly; otherwise the input must match exactly. A mismatch shows a warning and
		/// returns before the caption is updated.
		/// </summary>
		private void menuItemLevel0_Click(object sender, EventArgs e)
		{
			byte newLoginLevel = 0;
			if(sender == menuItemLevel0)
			{
				sonde.LoginLevel = 0;
			}
			else if(sender == menuItemLevel1)
			{
				newLoginLevel = 1;
			}
			else if(sender == menuItemLevel2)
			{
				newLoginLevel = 2;
			}
			else if(sender == menuItemLevel3)
			{
				newLoginLevel = 3;
			}
			else
			{
				// Any other sender changes nothing.
				return;
			}

			if(newLoginLevel > 0)
			{
				if(sonde.Passwords[newLoginLevel] != "")
				{
					string input;
					InputBox inputBox = new InputBox(sonde.globalOptions.GetResString("Password", "", "") + " " +
						newLoginLevel.ToString(), "",
						null, true);
					inputBox.ShowDialog();
					input = inputBox.Result;
					inputBox.Dispose();
					if(input == sonde.Passwords[newLoginLevel])
					{
						sonde.LoginLevel = newLoginLevel;
					}
					else
					{
						MessageBox.Show(sonde.globalOptions.GetResString("WrongPassword", "", ""),
							sonde.globalOptions.GetResString("Error", "", ""),
							MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						return;
					}
				}
				else
				{
					sonde.LoginLevel = newLoginLevel;
				}
			}

			UpdateLoginLevel();
		}

		/// <summary>
		/// Checks exactly the item matching the current level; a level outside 0..3 leaves all four
		/// unchecked.
		/// </summary>
		private void menuItemLevel_Popup(object sender, System.EventArgs e)
		{
			menuItemLevel0.Checked = (sonde.LoginLevel == 0);
			menuItemLevel1.Checked = (sonde.LoginLevel == 1);
			menuItemLevel2.Checked = (sonde.LoginLevel == 2);
			menuItemLevel3.Checked = (sonde.LoginLevel == 3);
		}

		/// <summary>
		/// Editing passwords requires level 3.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			if(sonde.LoginLevel < 3)
			{
				MessageBox.Show(sonde.globalOptions.GetResString("NeedLevel", "3", ""));
				return;
			}

			TPasswordsForm passwordForm = new TPasswordsForm(this.sonde);
			passwordForm.ShowDialog();
			passwordForm.Dispose();
		}

		private void optionsButton_Click(object sender, System.EventArgs e)
		{
			TOptionsForm optionsForm = new TOptionsForm(this.sonde.globalOptions);
			optionsForm.ShowDialog();
			optionsForm.Dispose();
		}

		/// <summary>
		/// Hides the logo and shows the progress bar from 0 during the connection attempt. The
		/// sonde controls are enabled only if ConnectToSonde succeeds; the bar and logo are
		/// restored either way.
		/// </summary>
		private void connectButton_Click(object sender, System.EventArgs e)
		{
			selvenorPictureBox.Visible = false;

			progressBar1.Value = 0;
			progressBar1.Visible = true;
			Cursor.Current = Cursors.WaitCursor;

			if(ConnectToSonde())
			{
				EnableSondeGUI(true);
			}

			Cursor.Current = Cursors.Default;
			progressBar1.Visible = false;

			selvenorPictureBox.Visible = true;
		}

		private void disconnectButton_Click(object sender, System.EventArgs e)
		{
			// The default button is No (Button2), so a stray Enter keeps the connection.
			DialogResult result = MessageBox.Show(sonde.globalOptions.GetResString("ReallyDisconnect", "",""),
				sonde.globalOptions.GetResString("Disconnect","",""),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

			if(result == DialogResult.Yes)
			{
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					// Exceptions are swallowed so the GUI and sonde object are still reset when
					// the link is already broken.
					DisconnectFromSonde();
				}
				catch{}
				EnableSondeGUI(false);

				//+ reset the sonde:
				TGlobalOptions globalOptions = sonde.globalOptions;
				// Login level, passwords, parameter setups and the stability-loaded flag belonged
				// to the old object and are dropped with it.
				sonde = null;
				// The new sonde gets the status callback, the options (with the licence state)
				// and ToolClass.sonde again.
				sonde = new TSelvenorSonde();
				sonde.globalOptions = globalOptions;
				ToolClass.sonde = sonde;
				sonde.DispStatus = new DisplayStatusCallback(DisplayStatus);
				//- reset the sonde
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Returns true only after the login and every read below complete. A failed login on the
		/// first port opening closes the port, reopens it with the other setting and logs in once
		/// more. Any exception closes the port and returns false.
		/// </summary>
		private bool ConnectToSonde()
		{
			bool loggedIn = false;

			sonde.ModBusKom.ComNr = sonde.globalOptions.COM_Nr;
            
            try
            {
                if (sonde.ModBusKom.OpenPort(false))
                {
                    // Try to open with a short timeout:
                    if (!sonde.Login('3', "<SONDE_LOGIN_PASSWORD>"))
                    {
                        sonde.ModBusKom.ClosePort();

                        sonde.ModBusKom.OpenPort(true);

                        // Try open with a long timeout:
                        if (!sonde.Login('3', "<SONDE_LOGIN_PASSWORD>"))
                        {
                            Cursor.Current = Cursors.Default;
                            sonde.ModBusKom.ClosePort();
                            MessageBox.Show(sonde.globalOptions.GetResString("NoSondeFound", "", ""),
                                    sonde.globalOptions.GetResString("Error", "", ""),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            return false;
                        }
                        else
                        {
                            loggedIn = true;
                        }

                    }
                    else
                    {
                        loggedIn = true;
                    }
                    if (loggedIn)
                    {
                        // Each read gets its own part of the status range (0.0–0.5 for slave
                        // variables, 0.5–1.0 for parameters), so the two reads share one progress
                        // bar.
                        sonde.SetProgressRange(0.0f, 0.5f);

                        sonde.GetAllSlaveVariableSetups();

                        sonde.SetProgressRange(0.5f, 1.0f);

                        sonde.GetAllParameterSetups();

                        // The comparisons are strict, so firmware 3.21 still uses slot 4. Firmware
                        // 3.30, for example, gets slot 0 and driver information but no display or
                        // date-format read.
                        if (sonde.ModBusKom.firmware_version > 3.21)
                        {
                            // first driver slot is 0
                            sonde.ModBusKom.FirstDriverSlot = 0;
                        }
                        else
                        {
                            // first driver slot is 4
                            sonde.ModBusKom.FirstDriverSlot = 4;
                        }

                        if (sonde.ModBusKom.firmware_version > 3.35)
                        {
                            // get what is displayed on the sonde display
                            sonde.GetParameterDisplay();
                            // read the sonde's date and time format
                            sonde.GetDateTimeFormat();
                        }

                        if (sonde.ModBusKom.firmware_version > 3.14)
                        {
                            sonde.GetDriverInformation();
                        }

                        // Resets the progress bar to 0 once all reads are done.
                        DisplayStatus("", 0);

                        // Now that everything was problem-free, set the login level:    
                        this.sonde.LoginLevel = 0;

                        // automatically set level 1 or 2 when the passwords are not set:
                        if ((sonde.Passwords[1] == "") && (sonde.Passwords[2] == ""))
                        {
                            this.sonde.LoginLevel = 2; // user level
                        }
                        else if (sonde.Passwords[1] == "")
                        {
                            this.sonde.LoginLevel = 1; // 1
                        }

                        UpdateLoginLevel();
                        // Set last, so IdleTimer_Tick acts only on a fully read connection.
                        this.sonde.IsConnected = true;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // The port may be open and logged in already, so it is closed again.
                sonde.ModBusKom.ClosePort();
                // The caption here is a fixed English string, not a resource text.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
        }

		/// <summary>
		/// Logs out before closing the port. If either call throws, IsConnected stays true on this
		/// object; the caller then replaces the object anyway.
		/// </summary>
		private void DisconnectFromSonde()
		{
			sonde.ModBusKom.Logout();
			sonde.ModBusKom.ClosePort();
			sonde.IsConnected = false;
		}

		/// <summary>
		/// The five sonde buttons and the level menu follow the flag, while connect and disconnect
		/// swap places. The options button is left alone, so it stays usable while disconnected.
		/// </summary>
		private void EnableSondeGUI(bool enable)
		{
			LogFilesButton.Enabled = enable;
			monitoringButton.Enabled = enable;
			settingsButton.Enabled = enable;
			setupButton.Enabled = enable;
			calibrationButton.Enabled = enable;

			connectButton.Enabled = !enable;
			connectButton.Visible = !enable;
			disconnectButton.Enabled = enable;
			disconnectButton.Visible = enable;

			menuItemLevel.Enabled = enable;
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			TAboutForm aboutForm = new TAboutForm();
			aboutForm.ShowDialog();
			aboutForm.Dispose();
		}

		/// <summary>
		/// Ticks every 30000 ms (30 seconds); the sonde's idle timer is reset only while
		/// IsConnected is true.
		/// </summary>
		private void IdleTimer_Tick(object sender, System.EventArgs e)
		{
			if(sonde.IsConnected)
			{
				sonde.ResetIdleTimer();
			}
		}
    }
}
