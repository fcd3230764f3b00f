/*
 * Drives mainForm and its dialogs as a user would, calling their private handlers by reflection
 * against a SondeStandIn process, and checks results by reading them back from the sonde. Run
 * connects through ConnectToSonde, runs a job and always closes the port. Answer runs one step and
 * replies to the modal dialogs it opens. Dialogs answered through Answer's queue must match the
 * order in which they open. A dialog opened outside Answer would block the test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Hydras3LTPocket;
using Xunit;

// The main window's jobs against the sonde stand-in, run as its handlers run them.
public class SondeJobsTests
{
    /// <summary>
    /// NonPublic is included because the handlers and controls reached here are private.
    /// </summary>
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Looks a method up by name alone, so the name must not be overloaded on the type, or
    /// GetMethod throws AmbiguousMatchException.
    /// </summary>
    static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, All).Invoke(o, args);
    /// <summary>
    /// Calls a handler with the (sender, EventArgs) shape WinForms gives; sender matters where one
    /// handler serves several buttons or menu items.
    /// </summary>
    static object Click(object o, string handler, object sender = null) => Call(o, handler, sender, EventArgs.Empty);
    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, All).GetValue(o);

    // Runs act; message boxes it shows are answered with their first button (OK/Yes) and their
    // texts returned, other dialogs get the next of answers in turn.
    static List<string> Answer(Action act, params Action<Form>[] answers)
    {
        List<string> texts = new List<string>();
        Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
        HashSet<Form> seen = new HashSet<Form>();
        // A WinForms timer ticks on this thread's message loop, so it runs while act is blocked
        // inside a dialog's ShowDialog, which pumps messages.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += delegate
        {
            // seen holds every form already handled, so a dialog that stays open over several
            // ticks is answered once; ToArray snapshots OpenForms before any answer can change it.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToArray())
            {
                // The message box form's type is not public, so it is recognised by type name and
                // read through its private fields.
                if (f.GetType().Name == "MessageBoxForm")
                {
                    texts.Add(Field<string>(f, "msgbox_text"));
                    // BeginInvoke posts the click, so it runs after this tick returns, inside the
                    // dialog's own loop.
                    f.BeginInvoke((Action)(() => Field<Button[]>(f, "buttons")[0].PerformClick()));
                }
                else
                {
                    // Dequeue throws InvalidOperationException if more non-message-box dialogs
                    // open than answers were given.
                    Action<Form> answer = queue.Dequeue();
                    f.BeginInvoke((Action)(() => answer(f)));
                }
            }
        };
        timer.Start();
        // The timer is disposed even when act throws, so it cannot answer dialogs of a later test.
        try { act(); }
        finally { timer.Dispose(); }
        return texts;
    }

    // Connects the main window to a stand-in, runs the job and closes the port.
    static void Run(Action<mainForm> job)
    {
        using (SondeStandIn standIn = new SondeStandIn())
        {
            // en-US fixes number formatting, so texts such as "1.91" and "2.5" match what the
            // forms show and parse.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            mainForm main = new mainForm();
            main.sonde.globalOptions.COM_Nr = standIn.ComNr;
            Assert.True((bool)Call(main, "ConnectToSonde"));
            try { job(main); }
            finally { main.sonde.ModBusKom.ClosePort(); }
        }
    }

    /// <summary>
    /// Message texts are compared with the program's own resource strings, which keeps the
    /// assertions independent of the wording.
    /// </summary>
    static string Res(mainForm main, string name, string arg = "") => main.sonde.globalOptions.GetResString(name, arg, "");

    /// <summary>
    /// Refreshes every slave variable before reading one, so a value a handler just wrote is read
    /// back from the sonde. Reads of other variables without a refresh, such as those at 273, 274
    /// and 324, rely on this call made just before them.
    /// </summary>
    static TSondeValue SondeValue(TSelvenorSonde sonde, string abbrev, string units = "")
    {
        sonde.GetAllSlaveVariableSetups();
        return sonde.GetSlaveVariableValue(abbrev, units);
    }

    [Fact]
    public void ConnectDisconnectAndConnectAgain()
    {
        Run(main =>
        {
            TSelvenorSonde first = main.sonde;
            Assert.True(first.IsConnected);
            Assert.Equal(2, first.LoginLevel);
            Assert.Equal(12, first.Parameters.Count);
            Assert.Equal(new List<byte> { 1, 2, 5, 7, 8 }, first.ParameterDisplay.Cast<byte>());
            // Disconnecting asks for confirmation, and Answer presses Yes.
            Assert.Equal(new List<string> { Res(main, "ReallyDisconnect") }, Answer(() => Click(main, "disconnectButton_Click")));
            Assert.False(first.IsConnected);
            // After disconnecting, the window holds a fresh sonde object, shared with ToolClass,
            // that reuses the same globalOptions.
            Assert.NotSame(first, main.sonde);
            Assert.Same(main.sonde, ToolClass.sonde);
            Assert.Same(first.globalOptions, main.sonde.globalOptions);
            Assert.True((bool)Call(main, "ConnectToSonde"));
            Assert.Equal("Stand-in", main.sonde.ModBusKom.Manufacturer);
            Call(main, "DisconnectFromSonde");
        });
    }

    [Fact]
    public void ConnectWithoutAnsweringSondeShowsNoSondeFound()
    {
        using (SondeStandIn standIn = new SondeStandIn("another password"))
        {
            mainForm main = new mainForm();
            main.sonde.globalOptions.COM_Nr = standIn.ComNr;
            List<string> texts = Answer(() => Assert.False((bool)Call(main, "ConnectToSonde")));
            Assert.Equal(new List<string> { Res(main, "NoSondeFound") }, texts);
            Assert.False(main.sonde.IsConnected);
        }
    }

    [Fact]
    public void LoginLevelsAskForTheirPasswords()
    {
        Run(main =>
        {
            // Answers the password dialog: the text goes into its input box and OK is pressed.
            Func<string, Action<Form>> type = text => f => { Field<TextBox>(f, "inputControl").Text = text; Click(f, "okButton_Click"); };
            // At login level 2, this menu item refuses with NeedLevel, naming level 3.
            Assert.Equal(new List<string> { Res(main, "NeedLevel", "3") }, Answer(() => Click(main, "menuItem1_Click")));
            // One handler serves every level item, and the sender chooses the level. No Answer
            // surrounds this call, so moving to level 3 must open no dialog.
            Click(main, "menuItemLevel0_Click", Field<MenuItem>(main, "menuItemLevel3"));
            Assert.Equal(3, main.sonde.LoginLevel);
            // At level 3 the password dialog opens; "abc" is set as the third password and saved.
            Answer(() => Click(main, "menuItem1_Click"), f => { Field<TextBox[]>(f, "passwordTextBoxes")[2].Text = "abc"; Click(f, "saveButton_Click"); });
            // The local copy is cleared so the following read proves the password was stored on
            // the sonde.
            main.sonde.Passwords[2] = "";
            Assert.True(main.sonde.GetPasswords());
            Assert.Equal("abc", main.sonde.Passwords[2]);
            Click(main, "menuItemLevel0_Click", Field<MenuItem>(main, "menuItemLevel0"));
            // A wrong password for level 2 shows WrongPassword and leaves the level at 0; the
            // correct one shows nothing and sets level 2.
            Assert.Equal(new List<string> { Res(main, "WrongPassword") },
                Answer(() => Click(main, "menuItemLevel0_Click", Field<MenuItem>(main, "menuItemLevel2")), type("xyz")));
            Assert.Equal(0, main.sonde.LoginLevel);
            Assert.Empty(Answer(() => Click(main, "menuItemLevel0_Click", Field<MenuItem>(main, "menuItemLevel2")), type("abc")));
            Assert.Equal(2, main.sonde.LoginLevel);
            Assert.EndsWith(" 2", Field<MenuItem>(main, "menuItemLevel").Text);
            // Level 1 is reached without a dialog.
            Click(main, "menuItemLevel0_Click", Field<MenuItem>(main, "menuItemLevel1"));
            Assert.Equal(1, main.sonde.LoginLevel);
        });
    }

    [Fact]
    public void SettingsInfoCommunicationOrderAndBattery()
    {
        Run(main =>
        {
            TSelvenorSonde sonde = main.sonde;
            // The form reads its fields from the connected sonde when it is constructed.
            TSettingsForm form = new TSettingsForm(sonde);
            Assert.Equal("Multiprobe", Field<Label>(form, "modelLabel").Text);
            Assert.Equal("Temp/Depth", Field<ListView>(form, "listView").Items[0].SubItems[1].Text);
            TextBox id = Field<TextBox>(form, "instrumentIDTextBox");
            Assert.Equal("LAKE-01", id.Text);
            id.Text = "RIVER-7";
            Click(form, "setIDButton_Click");
            // SiteID is stored NUL-terminated: the seven characters of "RIVER-7" followed by a
            // zero.
            Assert.Equal("RIVER-7\0", SondeValue(sonde, "SiteID").AsString.Substring(0, 8));
            Click(form, "circStartButton_Click", Field<Button>(form, "circStartButton"));
            // Both audio buttons share one handler; the off button as sender stores 0.
            Click(form, "audioOnButton_Click", Field<Button>(form, "audioOffButton"));
            Assert.Equal(1, SondeValue(sonde, "Circltr").AsByte);
            Assert.Equal(0, SondeValue(sonde, "Audio").AsByte);

            // Disabling SDI-12 stores the address 'X', and the first baud rate entry stores the
            // character '9'.
            Field<CheckBox>(form, "SDIEnabledCheckBox").Checked = false;
            Field<NumericUpDown>(form, "SDIDelayUpDown").Value = 20;
            Field<ComboBox>(form, "baudrateComboBox").SelectedIndex = 0;
            Click(form, "communicationSaveSettingsButton_Click");
            Assert.Equal('X', SondeValue(sonde, "SDI-12", "Address").AsCharacter);
            Assert.Equal(20, sonde.GetSlaveVariableValue("SDI-12", "Delay").AsByte);
            Assert.Equal('9', sonde.GetSlaveVariableValue("BaudRate", "").AsCharacter);

            SetParameterOrderForm order = new SetParameterOrderForm(sonde);
            // DisplaySelection fills the list. Checking "Int. battery" appends its handle 3 after
            // the existing order, which turns {1,2,5,7,8} into {1,2,5,7,8,3}.
            Call(order, "DisplaySelection");
            ListView list = Field<ListView>(order, "paramListView");
            Assert.Equal("Int. battery", list.Items[5].Text);
            list.Items[5].Checked = true;
            Assert.Equal(new List<string> { Res(main, "OKParameterOrder") }, Answer(() => Click(order, "saveButton_Click")));
            Assert.Equal(new List<byte> { 1, 2, 5, 7, 8, 3 }, sonde.ParameterDisplay.Cast<byte>());

            Field<TextBox>(form, "batteryCapacityTextBox").Text = "2.5";
            Field<TextBox>(form, "batteryStartVoltageTextBox").Text = "12.6";
            Field<TextBox>(form, "batteryEndVoltageTextBox").Text = "12.6";
            // An end voltage equal to the start voltage is refused with EndVoltageLowerStart;
            // 10.5, below 12.6, saves without a message.
            Assert.Equal(new List<string> { Res(main, "EndVoltageLowerStart") }, Answer(() => Click(form, "batterySaveSettingsbutton_Click")));
            Field<TextBox>(form, "batteryEndVoltageTextBox").Text = "10.5";
            Assert.Empty(Answer(() => Click(form, "batterySaveSettingsbutton_Click")));
            // Everything is saved, so closing shows nothing.
            Call(form, "TSettingsForm_Closing", null, new CancelEventArgs());
            form.Dispose();
        });
    }

    [Fact]
    public void SettingsClockDateFormatLogFilesAndUnsavedChanges()
    {
        Run(main =>
        {
            TSelvenorSonde sonde = main.sonde;
            TSettingsForm form = new TSettingsForm(sonde);
            TabControl tabs = Field<TabControl>(form, "TabControl");
            tabs.SelectedTab = Field<TabPage>(form, "dateTimeTabPage");
            Click(form, "TabControl_SelectedIndexChanged");
            Assert.Equal(DateTime.Now.ToString("HH:mm"), Field<Label>(form, "sondeTimeLabel").Text.Substring(0, 5));
            Field<DateTimePickerControl.DateTimePicker>(form, "manualpicker").Value = new DateTime(2024, 2, 29);
            // Hour entry 13 and minute entry 0 set 13:00 on the picked day; the read-back is
            // allowed one minute of drift.
            Field<ComboBox>(form, "hourComboBox").SelectedIndex = 13;
            Field<ComboBox>(form, "minuteComboBox").SelectedIndex = 0;
            Answer(() => Click(form, "setClockManuallyButton_Click"));
            Assert.InRange(sonde.ReadSondeTime(), new DateTime(2024, 2, 29, 13, 0, 0), new DateTime(2024, 2, 29, 13, 1, 0));
            Answer(() => Click(form, "setToPocketPCTimeButton_Click"));
            Assert.InRange((sonde.ReadSondeTime() - DateTime.Now).TotalSeconds, -5, 5);

            Field<ComboBox>(form, "dateFormatComboBox").SelectedIndex = 0;
            Field<CheckBox>(form, "useDTDelimiterCheckBox").CheckState = CheckState.Unchecked;
            // Changing the combo box and the check box alone stores the format, with no save
            // click, as the read-back of 0 and 0 shows.
            Assert.True(sonde.GetDateTimeFormat());
            Assert.Equal(new[] { 0, 0 }, new[] { (int)sonde.DateFormat, (int)sonde.LogDateTimeDelemiterEnable });

            // The third log-file entry is stored as 9.
            Field<ComboBox>(form, "logFilesComboBox").SelectedIndex = 2;
            Click(form, "logFilesSaveSettingsButton_Click");
            Field<CheckBox>(form, "autoLogCheckBox").Checked = true;
            Click(form, "autoLogSaveSettingButton_Click");
            Assert.Equal(9, SondeValue(sonde, "Files").AsByte);
            Assert.Equal(1, sonde.GetSlaveVariableValue("AutoLog", "").AsByte);

            Field<TextBox>(form, "batteryCapacityTextBox").Text = "3";
            Field<NumericUpDown>(form, "modbusAddressUpDown").Value = 2;
            CancelEventArgs closing = new CancelEventArgs();
            // With battery and Modbus changes unsaved, the first close is cancelled with
            // BatterySettingsNotSaved, and the battery tab is shown.
            Assert.Equal(new List<string> { Res(main, "BatterySettingsNotSaved") }, Answer(() => Call(form, "TSettingsForm_Closing", null, closing)));
            Assert.True(closing.Cancel);
            Assert.Same(Field<TabPage>(form, "BatteryTabPage"), tabs.SelectedTab);
            // The same close attempt again moves on to the next tab with unsaved changes.
            Answer(() => Call(form, "TSettingsForm_Closing", null, closing));
            Assert.Same(Field<TabPage>(form, "communicationTabPage"), tabs.SelectedTab);
            Call(form, "TSettingsForm_Closing", null, new CancelEventArgs());
            form.Dispose();
            // The sonde still answers once the form is gone.
            Assert.True(sonde.EnterTTYMode());
        });
    }

    // setupButton -> TSelectParameterForm -> TParameterSetupCalibrationForm, as for calibration.
    static Action<Form> Select(ushort handle) => f =>
    {
        ListView list = Field<ListView>(f, "paramListView");
        list.Items.Cast<ListViewItem>().First(i => i.ImageIndex == handle).Selected = true;
        Click(f, "selectButton_Click");
    };

    [Fact]
    public void ParameterSetupStoresVariablesAndRefusesIllegalValues()
    {
        Run(main =>
        {
            // The setup form opens from the selection dialog's handler, so Select comes before the
            // form's answer in the queue.
            List<string> texts = Answer(() => Click(main, "setupButton_Click"), Select(8), f =>
            {
                TextBox box = f.Controls.OfType<Panel>().Single().Controls.OfType<TextBox>().Single();
                Assert.Equal("1.91", box.Text);
                // "5" is refused with IllegalValue, "2.5" is stored, and "abc" adds no text, so
                // exactly two messages are expected.
                box.Text = "5";
                Click(f, "saveSettingsButton_Click");
                box.Text = "2.5";
                Click(f, "saveSettingsButton_Click");
                // A text that does not parse leaves the value as it was and is not reported stored.
                box.Text = "abc";
                Click(f, "saveSettingsButton_Click");
                f.Close();
        });
        Assert.Equal(new List<string> { Res(main, "IllegalValue"), Res(main, "SetupSuccessful") }, texts);
        TParameterSetup setup = main.sonde.GetParameterSetupByHandle(8);
        setup.GetAllVariableSetups();
        Assert.Equal(2.5f, ((TParameterVariableSetupRec)setup.Variables[0]).CurrentValue.AsSingle);

        // A choice box with nothing chosen keeps the value (Filter 1:Low).
        texts = Answer(() => Click(main, "setupButton_Click"), Select(1), f =>
            {
                // With no entry chosen, saving succeeds and the stored value stays 1.
                f.Controls.OfType<ComboBox>().Single().SelectedIndex = -1;
                Click(f, "saveSettingsButton_Click");
                f.Close();
        });
        Assert.Equal(new List<string> { Res(main, "SetupSuccessful") }, texts);
        setup = main.sonde.GetParameterSetupByHandle(1);
        setup.GetAllVariableSetups();
        Assert.Equal(1, ((TParameterVariableSetupRec)setup.Variables[0]).CurrentValue.AsShortUnsignedInt);
        });
    }

    [Fact]
    public void CalibrationShowsLiveValuesAndStoresCalibrationValues()
    {
        Run(main =>
        {
            string live = null;
            List<string> texts = Answer(() => Click(main, "calibrationButton_Click"), Select(35), f =>
            {
                // Captures both live labels while the form is open, so the format can be checked
                // after it closes.
                live = Field<Label>(f, "CurrentValueLabel").Text + "|" + Field<Label>(f, "CurrentVoltageLabel").Text;
                TextBox offset = f.Controls.OfType<Panel>().First().Controls.OfType<TextBox>().Single();
                offset.Text = "0.5";
                Click(f, "saveSettingsButton_Click");
                // A text that does not parse leaves the value as it was and fails the calibration.
                offset.Text = "";
                // An empty offset fails the calibration, and the stored value stays 0.5.
                Click(f, "saveSettingsButton_Click");
                f.Close();
        });
        Assert.Matches(@": \d+\.\d\d \[pH\]\|.*: -?\d+\.\d \[mV\]$", live);
        Assert.Equal(new List<string> { Res(main, "CalibrationSuccessful"), Res(main, "CalibrationFailed") }, texts);
        TParameterSetup setup = main.sonde.GetParameterSetupByHandle(35);
        setup.GetAllCalibValSetups();
        Assert.Equal(0.5f, ((TParameterCalibrationValueRec)setup.CalibVals[0]).CurrentValue.AsSingle);
        });
    }

    [Fact]
    public void OptionsAndAboutOpenFromTheMainWindow()
    {
        // Options and About need no sonde, so no connection is made.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        mainForm main = new mainForm();
        List<string> opened = new List<string>();
        Action<Form> close = f => { opened.Add(f.GetType().Name); f.Close(); };
        Answer(() => { Click(main, "optionsButton_Click"); Click(main, "menuItem2_Click"); }, close, close);
        Assert.Equal(new List<string> { "TOptionsForm", "TAboutForm" }, opened);
    }
}
