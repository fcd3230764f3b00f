using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Hydras3LTPocket;
using Xunit;

// The log file jobs from TLogFileForm on, against the sonde stand-in. Its files: 1 "Lake survey"
// (4 parameters, 31 scans at 120 s), 2 "Depth profile", 3 "Continuous" (stop time unset, 60 s).
public class LogFileTests
{
    /// <summary>
    /// These flags let Get and Call reach the designer's private fields and event handlers, not
    /// just public members.
    /// </summary>
    const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

    // Runs job on a sonde connected to the stand-in as mainForm.ConnectToSonde does; demo mode at
    // level 2.
    static void WithSonde(Action<TSelvenorSonde> job)
    {
        using (SondeStandIn standIn = new SondeStandIn())
        {
            // en-US fixes the decimal point that expected texts depend on, such as the [ 0-9.]
            // value pattern in the TXT test.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            TSelvenorSonde sonde = standIn.Connect();
            sonde.globalOptions.demoMode = true;
            try
            {
                sonde.LoginLevel = 2;
                job(sonde);
            }
            finally { sonde.ModBusKom.ClosePort(); }
        }
    }

    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);
    static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Any).Invoke(o, args);

    static TLogFileForm OpenList(TSelvenorSonde sonde, int select)
    {
        TLogFileForm form = new TLogFileForm(sonde);
        form.Show();
        Get<ListBox>(form, "logFileListBox").SelectedIndex = select;
        return form;
    }

    // Runs act while a timer answers the dialogs it opens: each handler gets the innermost modal
    // form until it returns true, then the next one takes over. After 20 s the dialogs are
    // cancelled, so a missing answer fails instead of hanging.
    static void WithDialogs(Action act, params Func<Form, bool>[] handlers)
    {
        // next points at the handler still waiting for its dialog. ticks counts only the ticks on
        // which a modal form is showing, because of the && in the tick handler. 400 ticks of 50 ms
        // each make the 20 s limit.
        int next = 0, ticks = 0;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 50;
        timer.Tick += (s, e) =>
        {
            Form top = null;
            // The forms are copied into a snapshot first. Later forms in OpenForms are newer, so
            // the last visible modal one is taken as the innermost.
            foreach (Form f in new ArrayList(Application.OpenForms))
            {
                if (f.Modal && f.Visible) top = f;
            }
            // After a timeout the top dialog is cancelled without advancing next, so the assert at
            // the end reports which answer never came.
            if ((top != null) && (++ticks > 400)) top.DialogResult = DialogResult.Cancel;
            else if ((top != null) && (next < handlers.Length) && handlers[next](top)) next++;
        };
        timer.Start();
        // act usually blocks in ShowDialog. The modal message loop still dispatches WinForms timer
        // ticks, and that is the only reason the answering handlers get to run.
        try { act(); }
        finally { timer.Dispose(); }
        // Every handler must have returned true. If an expected dialog never appeared, next falls
        // short and the test fails here.
        Assert.Equal(handlers.Length, next);
    }

    // Clicks from the message loop, so a dialog the click opens does not block the answering timer.
    static void Click(Form f, string button) => f.BeginInvoke(new MethodInvoker(Get<Button>(f, button).PerformClick));

    /// <summary>
    /// For any other form type this returns false, so the handler keeps waiting until its own
    /// dialog is on top.
    /// </summary>
    static Func<Form, bool> On<T>(Func<T, bool> handle) where T : Form => f => (f is T) && handle((T)f);

    // Answers a message box and checks its text (unless null).
    static Func<Form, bool> Message(string text, DialogResult answer) => f =>
    {
        // The message box is matched by type name, because this file refers to no such type
        // directly.
        if (f.GetType().Name != "MessageBoxForm") return false;
        if (text != null) Assert.Equal(text, Get<string>(f, "msgbox_text"));
        f.DialogResult = answer;
        return true;
    };

    static Func<Form, bool> Input(string text) => On<InputBox>(f =>
    {
        // The name is typed into the input control, and OK is then clicked through the message
        // loop so that any dialog it opens can be answered in turn.
        Get<Control>(f, "inputControl").Text = text;
        Click(f, "okButton");
        return true;
    });

    // Chooses the range in TLogFileSelectRangeForm (after its warning that the file ends early,
    // if any), then takes the preview's lines and saves them.
    static List<string> Download(TLogFileForm form, bool warning, Action<TLogFileSelectRangeForm> range)
    {
        List<string> lines = null;
        string saveTo = Path.GetTempFileName();
        WithDialogs(() => Call(form, "downloadButton_Click", null, null),
            warning ? Message(null, DialogResult.OK) : f => true,
            On<TLogFileSelectRangeForm>(f => { range(f); Click(f, "okButton"); return true; }),
            On<TLogFilePreviewForm>(f =>
            {
                // Returning false retries on every tick until the save button is enabled, and only
                // then are the lines read and saved.
                if (!Get<Button>(f, "saveButton").Enabled) return false;
                lines = new List<string>();
                foreach (object o in Get<ListBox>(f, "previewListBox").Items) lines.Add((string)o);
                Call(f, "SaveToFile", saveTo);
                f.Close();
                return true;
            }));
        // The saved file must contain exactly the lines the preview listed, in the same order.
        Assert.Equal(lines, File.ReadAllLines(saveTo));
        File.Delete(saveTo);
        return lines;
    }

    [Fact]
    public void ListShowsFilesAndTheSelectedStatus()
    {
        WithSonde(sonde =>
        {
            TLogFileForm form = OpenList(sonde, 0);
            Assert.Equal(new object[] { "Lake survey", "Depth profile", "Continuous" },
                         Array.ConvertAll(new ArrayList(Get<ListBox>(form, "logFileListBox").Items).ToArray(), o => (object)o.ToString()));
            Assert.Equal(sonde.globalOptions.GetResString("Enabled", "", ""), Get<Label>(form, "statusLabel").Text);
            Assert.Equal("744/31", Get<Label>(form, "sizeLabel").Text);
            // An enabled file cannot be edited.
            Assert.False(Get<Button>(form, "editButton").Enabled);
            form.Close();
        });
    }

    [Fact]
    public void NewFileIsRefusedInDemoModeAndCreatedOtherwise()
    {
        WithSonde(sonde =>
        {
            TLogFileForm form = OpenList(sonde, 0);
            WithDialogs(() => Call(form, "newButton_Click", null, null),
                Message(sonde.globalOptions.GetResString("NotInDemoMode", "", ""), DialogResult.OK));
            sonde.globalOptions.demoMode = false;
            // An empty name creates nothing.
            WithDialogs(() => Call(form, "newButton_Click", null, null), Input(""));
            Assert.Equal(3, Get<ListBox>(form, "logFileListBox").Items.Count);
            // After the name is given, the setup form that follows is closed unchanged, and the
            // new file still appears as the fourth entry.
            WithDialogs(() => Call(form, "newButton_Click", null, null),
                Input("Night"),
                On<TLogFileSetupForm>(f => { f.Close(); return true; }));
            Assert.Equal("Night", Get<ListBox>(form, "logFileListBox").Items[3].ToString());
            form.Close();
        });
    }

    static TLogFileSetupForm OpenSetup(TSelvenorSonde sonde, byte index)
    {
        // The file is disabled first and the assert checks that the sonde accepted this. Here
        // index is the file handle, so 3 is Continuous and 1 is Lake survey.
        Assert.True(sonde.SetLogFileDisableFile(index));
        TLogFileSetupForm form = new TLogFileSetupForm(sonde, index);
        form.Show();
        return form;
    }

    static void SetCombos(Form form, params object[] nameIndex)
    {
        for (int i = 0; i < nameIndex.Length; i += 2)
        {
            Get<ComboBox>(form, (string)nameIndex[i]).SelectedIndex = (int)nameIndex[i + 1];
        }
    }

    [Fact]
    public void SetupEditIsSavedToTheSonde()
    {
        WithSonde(sonde =>
        {
            sonde.GetAllLogStatus();
            TLogFileSetupForm form = OpenSetup(sonde, 3);
            Get<DateTimePickerControl.DateTimePicker>(form, "startpicker").Value = DateTime.Today;
            Get<DateTimePickerControl.DateTimePicker>(form, "stoppicker").Value = DateTime.Today.AddDays(1);
            SetCombos(form, "startHourComboBox", 6, "startMinuteComboBox", 0, "startSecondComboBox", 0,
                      "stopHourComboBox", 18, "stopMinuteComboBox", 30, "stopSecondComboBox", 0,
                      "intervalHourComboBox", 0, "intervalMinuteComboBox", 5, "intervalSecondComboBox", 0,
                      "warmupMinuteComboBox", 0, "warmupSecondComboBox", 30, "circulatorMinuteComboBox", 1, "circulatorSecondComboBox", 0);
            Get<CheckBox>(form, "audioCheckBox").Checked = true;
            // Logged 1, 21, 51 stand first; tick pH and move temperature one down.
            Get<TabControl>(form, "tabControl1").SelectedIndex = 1;
            ListView list = Get<ListView>(form, "paramListView");
            list.Items[4].Checked = true;
            list.Items[0].Selected = true;
            // Moving the selected first item down swaps it with the second, so 1, 21, 51 becomes
            // 21, 1, 51, with the ticked pH after them.
            Call(form, "downButton_Click", null, null);
            Call(form, "saveSettingsButton_Click", null, null);

            sonde.GetLogFileSetup(3, false);
            TLogFileSetupRec setup = sonde.LogFileSetups[3];
            Assert.Equal(DateTime.Today.AddHours(6), setup.StartDT);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(18.5), setup.StopDT);
            // Five interval minutes give 300 s, thirty warmup seconds give 30 s, and one
            // circulator minute gives 60 s.
            Assert.Equal(new[] { 300, 30, 60 }, new[] { setup.IntervalSeconds, setup.WarmupSeconds, setup.CirculatorSeconds });
            Assert.True(setup.Audio);
            // Parameters is read from index 1 up to 4, and the expected order 21, 1, 51, 35 comes
            // from the move down and the ticked pH.
            Assert.Equal(new ushort[] { 21, 1, 51, 35 }, Array.ConvertAll(new[] { 1, 2, 3, 4 }, i => setup.Parameters[i].Handle));
        });
    }

    [Fact]
    public void TemplateIsSavedAndPicked()
    {
        WithSonde(sonde =>
        {
            sonde.GetAllLogStatus();
            // The template file next to the assembly is deleted, so the load menu holds only what
            // this test saves.
            File.Delete(Path.Combine(Path.GetDirectoryName(typeof(TLogFileSetupForm).Assembly.Location), "LogTemplates.txt"));
            TLogFileSetupForm form = OpenSetup(sonde, 1);
            SetCombos(form, "intervalMinuteComboBox", 10, "intervalSecondComboBox", 0);
            WithDialogs(() => Call(form, "menuItem3_Click", null, null), Input("Ten minutes"));
            string notSaved = sonde.globalOptions.GetResString("SetupNotSaved", "", "") + "\r\n" + sonde.globalOptions.GetResString("SaveSetupNow", "", "");
            // Closing with unsaved changes asks whether to save, and answering No closes the form
            // without writing to the sonde.
            WithDialogs(form.Close, Message(notSaved, DialogResult.No));

            // A record that lacks its closing tags ends the list instead of throwing.
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(typeof(TLogFileSetupForm).Assembly.Location), "LogTemplates.txt"), "<TEMPLATE><NAME>Cut</TEMPLATE><TEMPLATE>");
            form = OpenSetup(sonde, 1);
            // The interval and the first parameter's tick are changed away from the template, so
            // the assert can see picking it restore 10 minutes and the tick.
            SetCombos(form, "intervalMinuteComboBox", 1);
            Get<ListView>(form, "paramListView").Items[0].Checked = false;
            Assert.Equal(2, Get<MenuItem>(form, "loadMenuItem").MenuItems.Count);
            MenuItem pick = Get<MenuItem>(form, "loadMenuItem").MenuItems[0];
            Assert.Equal("Ten minutes", pick.Text);
            pick.PerformClick();
            Assert.Equal(10, Get<ComboBox>(form, "intervalMinuteComboBox").SelectedIndex);
            Assert.True(Get<ListView>(form, "paramListView").Items[0].Checked);
            WithDialogs(form.Close, Message(notSaved, DialogResult.No));
        });
    }

    [Fact]
    public void EnableAndDisableReachTheSonde()
    {
        WithSonde(sonde =>
        {
            TLogFileForm form = OpenList(sonde, 1);
            Call(form, "toggleStatusButton_Click", null, null);
            sonde.GetLogStatus(2);
            Assert.Equal(0x80, sonde.LogStatusFiles[2].LogFileTypeStatus & 0x80);
            Assert.True(Get<Button>(form, "editButton").Enabled);
            Call(form, "toggleStatusButton_Click", null, null);
            sonde.GetLogStatus(2);
            Assert.Equal(0, sonde.LogStatusFiles[2].LogFileTypeStatus & 0x80);
            form.Close();
        });
    }

    [Fact]
    public void DeleteAsksFirstAndNeedsLevel2()
    {
        WithSonde(sonde =>
        {
            TLogFileForm form = OpenList(sonde, 1);
            string really = sonde.globalOptions.GetResString("ReallyDeleteFile", "", "");
            WithDialogs(() => Call(form, "deleteButton_Click", null, null), Message(really, DialogResult.No));
            Assert.Equal(3, Get<ListBox>(form, "logFileListBox").Items.Count);
            // At level 1 deleting is refused with the NeedLevel message. Level 2 is then restored
            // for the delete that is answered Yes.
            sonde.LoginLevel = 1;
            WithDialogs(() => Call(form, "deleteButton_Click", null, null),
                Message(sonde.globalOptions.GetResString("NeedLevel", "2", ""), DialogResult.OK));
            sonde.LoginLevel = 2;
            WithDialogs(() => Call(form, "deleteButton_Click", null, null), Message(really, DialogResult.Yes));
            Assert.Equal(new object[] { "Lake survey", "Continuous" },
                         Array.ConvertAll(new ArrayList(Get<ListBox>(form, "logFileListBox").Items).ToArray(), o => (object)o.ToString()));
            form.Close();
        });
    }

    // TXT: header, the date once, then a time column and values padded to 6 plus a flag.
    [Fact]
    public void WholeFileIsShownAsTxtAndSaved()
    {
        WithSonde(sonde =>
        {
            sonde.globalOptions.log_file_format = 1;
            TLogFileForm form = OpenList(sonde, 0);
            List<string> lines = Download(form, false, f => { });
            DateTime start = sonde.LogFileSetups[1].StartDT;
            Assert.Equal("Multiprobe 000042", lines[0]);
            Assert.Equal("Log File Name : Lake survey", lines[1]);
            Assert.Equal("  Time      Temp     pH SpCond    DO%", lines[12]);
            Assert.Equal("Date (" + sonde.GetSelvenorDateFormat().ToUpper() + ") : " + sonde.FormatSelvenorDateString(start), lines[15]);
            Assert.Equal(31, lines.Count - 16);
            // lines[46] is 16+30, the 31st scan, logged at start + 30×120 s = 3600 s, which is
            // Lake survey's stop time.
            Assert.Matches("^" + start.AddSeconds(30 * 120).ToString("HH:mm:ss") + "    ([ 0-9.]{6} ){4}$", lines[46]);
            form.Close();
        });
    }

    // A range reaching past the last scan is clipped to it; CSV quotes texts and values.
    [Fact]
    public void TimeRangeIsClippedToTheLastScanAndShownAsCsv()
    {
        WithSonde(sonde =>
        {
            sonde.globalOptions.log_file_format = 2;
            TLogFileForm form = OpenList(sonde, 2);
            int scans = (int)sonde.LogStatusFiles[3].FileSizeScans;
            // The true argument expects the warning message before the range form, and the range
            // is then moved 5 minutes later.
            List<string> lines = Download(form, true, f =>
            {
                Get<RadioButton>(f, "timerangeRadioButton").Checked = true;
                ComboBox minute = Get<ComboBox>(f, "startMinuteComboBox");
                // The start minute moves 5 ahead and wraps at 60, carrying into the hour; for
                // example, 58 becomes 3 and the hour goes up by one.
                minute.SelectedIndex = (minute.SelectedIndex + 5) % 60;
                if (minute.SelectedIndex < 5) Get<ComboBox>(f, "startHourComboBox").SelectedIndex++;
            });
            Assert.Equal("\"Log File Name : Continuous\"", lines[1]);
            Assert.Equal("\"Date\",\"Time\",\"\",\"Temp\",\"\",\"IBatt\",\"\",\"IBatt\",\"\"", lines[12]);
            Assert.Equal(scans - 5, lines.Count - 15);
            DateTime first = sonde.LogFileSetups[3].StartDT.AddMinutes(5);
            // Date and time stand unquoted, followed by an empty quoted column. Each of the three
            // values is quoted and also followed by an empty quoted column.
            Assert.Matches("^" + sonde.FormatSelvenorDateString(first) + "," + first.ToString("HH:mm:ss") + ",\"\"(,\"[0-9.]+\",\"\"){3}$", lines[15]);
            form.Close();
        });
    }

    [Fact]
    public void CancelStopsTheDownloadAndClosesThePreview()
    {
        WithSonde(sonde =>
        {
            TLogFileForm form = OpenList(sonde, 0);
            WithDialogs(() => Call(form, "downloadButton_Click", null, null),
                On<TLogFileSelectRangeForm>(f => { Click(f, "okButton"); return true; }),
                On<TLogFilePreviewForm>(f =>
                {
                    // The handler waits until the progress bar has moved, so the cancel lands in
                    // the middle of the download instead of before it starts.
                    if (Get<ProgressBar>(f, "progressBar").Value == 0) return false;
                    Click(f, "cancelButton");
                    return true;
                }));
            Assert.True(sonde.cancelLogFileDownload);
            Assert.Contains(null, sonde.RawMsgLines);
            form.Close();
        });
    }
}
