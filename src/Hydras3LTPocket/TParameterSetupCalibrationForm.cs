/*
 * Shows a Windows CE form that either edits a parameter's variable setups or calibrates it,
 * depending on the calibrate flag passed in. On load, BuildDynamicUI creates one input control per
 * record, stacks them downward, and stores each control in its record's InputControl. The save
 * button works from login level 2 and up: it reads every control back into its record and writes
 * through TParameterSetup. In calibration mode a 900 ms timer keeps refreshing labels with the
 * current value, the temperature and, for some pages, the voltage. Closing the form clears each
 * InputControl and stops the timer and the input panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Hydras3LTPocket
{
	public class TParameterSetupCalibrationForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button saveSettingsButton;
		private TParameterSetup setup;
		private System.Windows.Forms.MainMenu mainMenu1;
        private TSelvenorSonde sonde;
        private System.Windows.Forms.Label CurrentValueLabel;
        private System.Windows.Forms.Label CurrentTempLabel;
        /// <summary>
        /// Fixed for the form's life. It decides which record list is built, read back and cleared,
        /// and whether the timer runs.
        /// </summary>
        bool calibrate;
        private System.Windows.Forms.Timer timer;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
        private System.Windows.Forms.Label CurrentVoltageLabel;
        /// <summary>
        /// Running top position in pixels for the next control. Each added control moves it down,
        /// and the save button is placed beneath it.
        /// </summary>
        int lastpos;
        bool first_edit_field;

		public TParameterSetupCalibrationForm(TSelvenorSonde sonde, TParameterSetup setup, bool calibrate)
		{
			InitializeComponent();
            this.sonde = sonde;
            this.setup = setup;
            this.calibrate = calibrate;
            // The button caption follows the mode, using the Calibrate or SaveSettings resource
            // string.
            if (calibrate)
            {
                saveSettingsButton.Text = sonde.globalOptions.GetResString("Calibrate", "", "");
            }
            else
            {
                saveSettingsButton.Text = sonde.globalOptions.GetResString("SaveSettings", "", "");
            }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TParameterSetupCalibrationForm));
            this.saveSettingsButton = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.timer = new System.Windows.Forms.Timer();
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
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
            // timer
            // 
            this.timer.Interval = 900;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // TParameterSetupCalibrationForm
            // 
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.saveSettingsButton);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Menu = this.mainMenu1;
            this.Text = resources.GetString("$this.Text");
            this.Visible = ((bool)(resources.GetObject("$this.Visible")));
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TParameterSetupForm_Closing);
            this.Load += new System.EventHandler(this.TParameterSetupForm_Load);

		}
		#endregion

		private void TParameterSetupForm_Load(object sender, System.EventArgs e)
		{
            this.first_edit_field = true;
            // The UI must be built first, because DisplayCalibValue writes to labels that
            // BuildDynamicUI creates.
            BuildDynamicUI();
            if (calibrate)
            {
                DisplayCalibValue();
            }
            // The timer only runs in calibration mode, where there are live values to refresh.
            timer.Enabled = calibrate;
		}

        private void BuildDynamicUI()
        {
            lastpos = 2;
            string unitStr = "";
            if (calibrate)
            {
                // Records load only when the form first opens. Later forms reuse them, so they
                // show the values last copied into them.
                if (!setup.CalibValsLoaded) setup.GetAllCalibValSetups();
                // DisplayCalibValue checks the same handle list and reads the voltage from handle
                // + 1. The two lists must match, or the voltage label is either missing or never
                // filled.
                bool voltagePage = ((setup.Setup.Handle == 105) || (setup.Setup.Handle == 107) || (setup.Setup.Handle == 35) || (setup.Setup.Handle == 39) || (setup.Setup.Handle == 41) || (setup.Setup.Handle == 121) || (setup.Setup.Handle == 123));
                CurrentValueLabel = new System.Windows.Forms.Label();
                CurrentValueLabel.Parent = this;
                CurrentValueLabel.Left = 4;
                CurrentValueLabel.Top = lastpos;
                CurrentValueLabel.Width = 230;
                // Each label moves lastpos down by its height plus a 1-pixel gap.
                lastpos += CurrentValueLabel.Height + 1;
                CurrentTempLabel = new System.Windows.Forms.Label();
                CurrentTempLabel.Parent = this;
                CurrentTempLabel.Left = 4;
                CurrentTempLabel.Top = lastpos;
                CurrentTempLabel.Width = 230;
                lastpos += CurrentTempLabel.Height + 1;
                if (voltagePage)
                {
                    CurrentVoltageLabel = new System.Windows.Forms.Label();
                    CurrentVoltageLabel.Parent = this;
                    CurrentVoltageLabel.Left = 4;
                    CurrentVoltageLabel.Top = lastpos;
                    CurrentVoltageLabel.Width = 230;
                    lastpos += CurrentVoltageLabel.Height + 1;
                }
                foreach (TParameterCalibrationValueRec vs in setup.CalibVals)
                {
                    // Units are converted with OEMToChar before translation, just as in the
                    // variable list below.
                    unitStr = ToolClass.OEMToChar(vs.Units);
                    // The record keeps the created control in InputControl so its value can be read
                    // back when saving.
                    AddDynamicUIElement(vs.RangePrompt, vs.DataFormat, sonde.globalOptions.TranslateText(vs.FullName), sonde.globalOptions.TranslateText(unitStr), vs.CurrentValue, ref (vs.InputControl));
                }
            }
            else
            {
                if (!setup.VariablesLoaded) setup.GetAllVariableSetups();
                foreach (TParameterVariableSetupRec vs in setup.Variables)
                {
                    unitStr = ToolClass.OEMToChar(vs.Units);
                    AddDynamicUIElement(vs.RangePrompt, vs.DataFormat, sonde.globalOptions.TranslateText(vs.FullName), sonde.globalOptions.TranslateText(unitStr), vs.CurrentValue, ref (vs.InputControl));
                }
           }
            
        }

        /// <summary>
        /// Picks the control type from the prompt text. A one-line prompt with "(" and "1:" but
        /// without "OFF" becomes a combo box. A "U" format whose prompt has "(", "ON" and "OFF"
        /// becomes a check box. Any other "U" or "F" format becomes a text box. Other formats get
        /// no control, and inputControl is left as it was.
        /// </summary>
        private void AddDynamicUIElement(string Prompt, string DataFormat, string FullName, string Units, TSondeValue Value, ref System.Windows.Forms.Control inputControl)
        {
            System.Windows.Forms.Label label, promptLabel;
            System.Windows.Forms.Panel panel;
            System.Windows.Forms.ComboBox cmb;
            System.Windows.Forms.CheckBox checkBox;
            System.Windows.Forms.TextBox txtbox;
            string formatStr = DataFormat.ToUpper();
            string resultStr;
            string overridestr = "";
            int x;
            int nextItemPos, itemLength;
            int parenPos;
            int itemNr;
            TStringList Items = new TStringList();
            // The prompt is loaded into a string list, and the combo parsing below only runs when
            // the list holds exactly one entry.
            Items.Text = Prompt;
            if ((Items.Count == 1) && (Items.Text.IndexOf("(") >= 0)&&(Items.Text.IndexOf("1:") >= 0)&&(Items.Text.ToUpper().IndexOf("OFF") < 0))
            {
                // The entry list is rebuilt from the numbered items. The text before "(" becomes
                // the combo label in place of the name and units.
                Items.Text = "";
                x = Prompt.IndexOf("(");
                if( x >= 0 ) overridestr = sonde.globalOptions.TranslateText(Prompt.Substring(0, x));
                // Numbering starts at 0 if the prompt contains "0:", otherwise at 1. The loop
                // stops at the first number whose "n:" is not found, so the numbers must run
                // without gaps.
                if (Prompt.IndexOf("0:") >= 0) itemNr = 0; else itemNr = 1;
                x = Prompt.IndexOf(itemNr.ToString() + ":");
                while (x >= 0)
                {
                    nextItemPos = Prompt.IndexOf((itemNr + 1).ToString() + ":");
                    if( nextItemPos < 0 ) nextItemPos = Prompt.Length;
                    resultStr = Prompt.Substring(x, nextItemPos -x);
                   itemLength = resultStr.Length;
                   // Up to two trailing ')' or ':' characters are dropped; for example, the last
                   // item "2:High)" becomes "2:High". Each item starts with "n:", so here it never
                   // shrinks below one character.
                   if ((resultStr[itemLength - 1] == ')') || (resultStr[itemLength - 1] == ':')) resultStr = resultStr.Remove(itemLength - 1, 1);
                   itemLength = resultStr.Length;
                   if ((resultStr[itemLength - 1] == ')') || (resultStr[itemLength - 1] == ':')) resultStr = resultStr.Remove(itemLength - 1, 1);
                  Items.Add(resultStr);
                   itemNr++;
                   x = Prompt.IndexOf(itemNr.ToString() + ":");
                 }
            }
            // Items are translated before the combo is filled. The selection below therefore
            // matches on translated text, which must still begin with its number.
            for (x = 0; x <= Items.Count - 1; x++)
            {
                resultStr = sonde.globalOptions.TranslateText(Items.Strings(x));
                Items[x] = resultStr;
            }
            // A prompt of several lines also lands here without parsing. Each line becomes an
            // item, and the label shows the name and units because overridestr is empty.
            if (Items.Count > 1)
            {
                label = new System.Windows.Forms.Label();
                label.Parent = this;
                label.Left = 4;
                label.Top = lastpos;
                label.Height = 20;
                label.Width = 230;
                if (overridestr != "") label.Text = overridestr;
                else
                  label.Text = FullName + @" [" + Units + @"]";
                cmb = new System.Windows.Forms.ComboBox();
                cmb.Parent = this;
                cmb.Left = 4;
                cmb.Top = lastpos + 20;
                cmb.Height = 21;
                cmb.Width = 230;
                cmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                foreach (string s in Items)
                {
                    cmb.Items.Add(s);
                }
                inputControl = cmb;
                // The item whose number before the ':' equals the formatted value gets selected, so
                // with a value of "2" the item "2:High" is picked. If nothing matches, nothing is
                // selected.
                resultStr = Value.SondeValToStr(DataFormat);
                cmb.SelectedIndex = -1;
                for(x = 0; x <= cmb.Items.Count-1;x++)
                {
                   if (cmb.Items[x].ToString().StartsWith(resultStr + ":")) cmb.SelectedIndex = x;
                }
                
                // The combo's row takes the 20-pixel label, the combo itself and a 2-pixel gap.
                lastpos = lastpos + 20 + cmb.Height + 2;
            }
            else if ((formatStr.IndexOf("U") >= 0) && (Items.Text.IndexOf("(") >= 0) && (Items.Text.ToUpper().IndexOf("ON") >= 0) && (Items.Text.ToUpper().IndexOf("OFF") >= 0))
            {
                // Check box for an unsigned value whose prompt offers ON and OFF; its caption is
                // the first entry up to its "(".
                checkBox = new System.Windows.Forms.CheckBox();
                checkBox.Parent = this;
                checkBox.Left = 4;
                checkBox.Top = lastpos;
                checkBox.Height = 21;
                checkBox.Width = 236;
                parenPos = Items.Strings(0).IndexOf("(");
                if (parenPos < 0) {
                    parenPos = Items.Strings(0).Length + 1;
                }
                checkBox.Text = Items.Strings(0).Substring(0, parenPos);
                // Checked only when the value is exactly 1; any other number shows unchecked.
                checkBox.Checked = (Value.AsShortUnsignedInt == 1);
                inputControl = checkBox;
                lastpos = lastpos + checkBox.Height + 2;
            }
            else if ((formatStr.IndexOf("U") >= 0) || (formatStr.IndexOf("F") >= 0))
            {
                // The panel is 64 pixels high and groups the name label, the text box and the
                // translated prompt, which appears as a hint under the box.
                panel = new System.Windows.Forms.Panel();
                panel.Parent = this;
                panel.Top = lastpos;
                panel.Width = 236;
                panel.Left = 4;
                panel.Height = 64;
                label = new System.Windows.Forms.Label();
                label.Parent = panel;
                label.Top = 2;
                label.Left = 4;
                label.Width = 230;
                label.Text = FullName + @" [" + Units + @"]";
                txtbox = new System.Windows.Forms.TextBox();
                txtbox.Parent = panel;
                txtbox.Left = 4;
                txtbox.Top = 22;
                txtbox.Height = 21;
                txtbox.Width = 100;
                txtbox.Text = Value.SondeValToStr(DataFormat);
                this.lastpos = lastpos + panel.Height + 2;
                // Focusing a text box shows the soft input panel; closing the form disables it
                // again.
                txtbox.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
                inputControl = txtbox;
                promptLabel = new System.Windows.Forms.Label();
                promptLabel.Parent = panel;
                promptLabel.Left = 4;
                promptLabel.Top = txtbox.Top + txtbox.Height + 2;
                promptLabel.Width = panel.ClientSize.Width - 16 - 16;
                promptLabel.Height = panel.ClientSize.Height - promptLabel.Top - 2;
                promptLabel.Text = sonde.globalOptions.TranslateText(Prompt);
            }
            // Runs after every element, so the button ends up 1 pixel below the lowest control,
            // even when a format creates no control.
            saveSettingsButton.Top = lastpos + 2 - 1;
        }

        /// <summary>
        /// Copies the control's value into the record. A text box is parsed into a copy first, which
        /// goes into the record only when parsing succeeds; if it throws, the box gets focus, the
        /// record keeps its value and false is returned.
        /// </summary>
        private bool GetValueFromUI(TParameterVariableSetupRec VS)
        {
            System.Windows.Forms.TextBox txtbox;
            System.Windows.Forms.ComboBox cmb;
            System.Windows.Forms.CheckBox checkBox;
            TSondeValue tempValue = new TSondeValue();
            // Working on a copy means a failed parse leaves the record's value untouched.
            VS.CurrentValue.CopyTo(tempValue);
            if( VS.InputControl is System.Windows.Forms.TextBox )
            {
                txtbox = VS.InputControl as System.Windows.Forms.TextBox;
                try
                {
                    tempValue.StrToSondeVal(txtbox.Text, VS.DataFormat);
                    tempValue.CopyTo(VS.CurrentValue);
                }
                catch
                {
                    txtbox.Focus();
                    return false;
                }
                return true;
            }
            if (VS.InputControl is System.Windows.Forms.ComboBox)
            {
                cmb = VS.InputControl as System.Windows.Forms.ComboBox;
                // The item number before the ':' is stored; with nothing selected the record keeps
                // its value.
                if (cmb.SelectedIndex >= 0)
                {
                    // Only the number before the ':' is parsed, so "2:High" stores 2.
                    tempValue.StrToSondeVal(cmb.Text.Substring(0, cmb.Text.IndexOf(':')), VS.DataFormat);
                    tempValue.CopyTo(VS.CurrentValue);
                }
                return true;
            }
            if (VS.InputControl is System.Windows.Forms.CheckBox)
            {
                checkBox = VS.InputControl as System.Windows.Forms.CheckBox;
                if (checkBox.Checked)
                {
                    // A check box stores 1 or 0, matching the test used when the box was shown.
                    VS.CurrentValue.AsByte = 1;
                }
                else{
                    VS.CurrentValue.AsByte = 0;
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the variables one at a time and stops at the first text that does not parse or
        /// the first write that fails. Earlier variables stay written.
        /// </summary>
        private void DoParameterSetup()
        {
            bool _error = false;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            foreach (TParameterVariableSetupRec vs in setup.Variables)
            {
                // A parse failure stops the loop before anything more is written, and
                // GetValueFromUI has already focused the box.
                if (!GetValueFromUI(vs))
                {
                    _error = true;
                    break;
                }
                if (!vs.StoreVariableSetup())
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    if (vs.InputControl != null) vs.InputControl.Focus();
                    // Only exception code 3, the Modbus illegal-data-value code, gets a message.
                    // Other write failures stop silently, with focus on the failing control.
                    if (sonde.ModBusKom.ExceptionCode[1] == 0x03) System.Windows.Forms.MessageBox.Show(sonde.globalOptions.GetResString("IllegalValue", "", ""), "Setup", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    _error = true;
                    break;
                }
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            // The success message appears only when every variable was both read and stored.
            if (_error == false) System.Windows.Forms.MessageBox.Show(sonde.globalOptions.GetResString("SetupSuccessful", "", ""));
        }

        /// <summary>
        /// The timer is stopped while sending so that a tick cannot start a bus read during the
        /// write. A text that does not parse fails the calibration before anything is sent.
        /// </summary>
        private void DoCalibration()
        {
            bool _error = false;
            timer.Enabled = false;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            foreach (TParameterCalibrationValueRec vs in setup.CalibVals)
            {
                // There is no break here, so every control is read and each parsable text updates
                // its record, even after an earlier failure.
                if (!GetValueFromUI(vs)) _error = true;
            }
            // With a parse error, short-circuit evaluation skips StoreCalibrationValues, so
            // nothing is sent.
            if (_error || !setup.StoreCalibrationValues())
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                System.Windows.Forms.MessageBox.Show(sonde.globalOptions.GetResString("CalibrationFailed", "", ""), sonde.globalOptions.GetResString("Calibrate", "", ""), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            else
            {
                // Refreshes the labels right after a successful store, before the success message.
                DisplayCalibValue();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                System.Windows.Forms.MessageBox.Show(sonde.globalOptions.GetResString("CalibrationSuccessful", "", ""));
            }
            // Restarted whatever the outcome, since this method only runs in calibration mode.
            timer.Enabled = true;
        }

        private void TParameterSetupForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the controls from the records, which live on in the setup after the form
            // closes; the next form assigns new ones.
            if (calibrate)
            {
                foreach (TParameterCalibrationValueRec vs in setup.CalibVals)
                {
                    vs.InputControl = null;
                }
            }
            else
            {
                foreach (TParameterVariableSetupRec vs in setup.Variables)
                {
                    vs.InputControl = null;
                }
            }
            // Stopping the timer keeps later ticks from writing to the closed form's labels.
            timer.Enabled = false;
            inputPanel.Enabled = false;
        }

        private void saveSettingsButton_Click(object sender, EventArgs e)
        {
            // Both saving and calibrating need login level 2 or higher.
            if (sonde.LoginLevel >= 2)
            {
                if (calibrate)
                {
                    DoCalibration();
                }
                else
                {
                    DoParameterSetup();
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(sonde.globalOptions.GetResString("NeedLevel", "2", ""));
            }
        }

        private void DisplayCalibValue()
        {
            string unitstr;
            bool voltagePage;
            ushort page;
            TParameterSetup ps = null;
            // Called before the CurrValue fields are read, and they are shown as they stand after
            // this call.
            sonde.GetAllParametersData();
            page = setup.Setup.Handle;
            voltagePage = (page == 105) || (page == 107) || (page == 35) || (page == 39) || (page == 41) || (page == 121) || (page == 123);
            unitstr = setup.Setup.Units.Trim();
            unitstr = ToolClass.OEMToChar(unitstr);
            // Each label shows the value formatted with DisplayMax, then the sonde's error symbol
            // for its flag, then the translated units in brackets.
            CurrentValueLabel.Text = sonde.globalOptions.GetResString("CurrentValue", "", "") + ": " + setup.CurrValue.SondeValToStr(setup.Setup.DisplayMax) + sonde.GetSelvenorErrorSymbol(setup.CurrValue.flag) + " [" + sonde.globalOptions.TranslateText(unitstr) + "]";
            // A preferred temperature unit of 1, 2 or 3 picks the setup with that handle; any
            // other value uses handle 2.
            switch (sonde.globalOptions.preferred_temp_unit)
            {
                case 1:
                    ps = sonde.GetParameterSetupByHandle(1);
                    break;
                case 2:
                    ps = sonde.GetParameterSetupByHandle(2);
                    break;
                case 3:
                    ps = sonde.GetParameterSetupByHandle(3);
                    break;
                default:
                    ps = sonde.GetParameterSetupByHandle(2);
                    break;
            }
            unitstr = ps.Setup.Units.Trim();
            unitstr = ToolClass.OEMToChar(unitstr);
            CurrentTempLabel.Text = sonde.globalOptions.TranslateText("TEMP") + ": " + ps.CurrValue.SondeValToStr(ps.Setup.DisplayMax) + sonde.GetSelvenorErrorSymbol(ps.CurrValue.flag) + " [" + sonde.globalOptions.TranslateText(unitstr) + "]";
            if (voltagePage)
            {
                // The voltage comes from the next handle; for example, page 105 reads handle 106.
                ps = sonde.GetParameterSetupByHandle((ushort)(page + 1));
                unitstr = ps.Setup.Units.Trim();
                unitstr = ToolClass.OEMToChar(unitstr);
                CurrentVoltageLabel.Text = sonde.globalOptions.GetResString("Voltage", "", "") + ": " + ps.CurrValue.SondeValToStr(ps.Setup.DisplayMax) + sonde.GetSelvenorErrorSymbol(ps.CurrValue.flag) + " [" + sonde.globalOptions.TranslateText(unitstr) + "]";
            }
            
        }
        /// <summary>
        /// Fires every 900 ms while enabled, which happens only in calibration mode.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            DisplayCalibValue();
        }

        private void TextBox_GotFocus(object sender, EventArgs e)
        {
            inputPanel.Enabled = true;
        }

    }
}
