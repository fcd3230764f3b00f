using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Hydras3LTPocket;
using Xunit;

// The monitoring jobs from the status form on (TOnlineMonitoringConfigForm.startButton_Click
// makes the manager and the status form as here), against the sonde stand-in, whose parameters
// are Temp 1, Depth 18, IBatt 21/51, pH 35, pHmV 36, SpCond 8, DO% 12; then the rules they rest on.
public class MonitoringTests
{
    /// <summary>
    /// Any covers both public and private instance members, so Get and Call reach controls and
    /// handlers by name. A renamed member makes GetField or GetMethod return null, and the test
    /// then fails with a null reference.
    /// </summary>
    const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);
    static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Any).Invoke(o, args);

    // Connects as mainForm.ConnectToSonde does, in demo mode; files go to a folder of their own.
    static TSelvenorSonde Connect(SondeStandIn standIn)
    {
        // The en-US culture makes numbers print with a dot, which the text comparisons against
        // ToString results expect.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        TSelvenorSonde sonde = standIn.Connect();
        // Demo mode is what makes saving answer with the demo message in the circulator test.
        sonde.globalOptions.demoMode = true;
        sonde.globalOptions.appPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mon" + standIn.ComNr)).FullName;
        sonde.LoginLevel = 2;
        return sonde;
    }

    // A job against the stand-in; the port is closed after it, which ends the reader thread.
    static void Job(Action<TSelvenorSonde> body)
    {
        using (SondeStandIn standIn = new SondeStandIn())
        {
            TSelvenorSonde sonde = Connect(standIn);
            try { body(sonde); }
            finally { sonde.ModBusKom.ClosePort(); }
        }
    }

    static TOnlineMonitoringStatusForm Start(TSelvenorSonde sonde, int mode, ushort depthHandle, bool stability)
    {
        // Mode 0, 1 and 2 are used below for timed series, depth profile and manual capture. The
        // other arguments are an interval of 1, the depth handle, a depth step of 0.1, a false
        // flag and the stability switch.
        TOnlineMonitoringStatusForm form = new TOnlineMonitoringStatusForm(
            new TOnlineMonitoringManager(sonde, mode, 1, depthHandle, 0.1, false, stability));
        form.Show();
        return form;
    }

    static TOnlineMonitoringManager Mgr(TOnlineMonitoringStatusForm form) => Get<TOnlineMonitoringManager>(form, "onlineMgr");

    static void PumpUntil(Func<bool> done)
    {
        // The loop gives up after 15 seconds, and the final assertion then fails. DoEvents lets
        // the form's queued messages and timers run between checks.
        DateTime end = DateTime.Now.AddSeconds(15);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        Assert.True(done());
    }

    // Runs act (which opens a modal dialog) while a timer hands that dialog to handle and closes it.
    static void WithDialog(Action act, Action<Form> handle)
    {
        bool handled = false;
        // A Windows Forms timer ticks on the UI thread, and the modal dialog's own message loop
        // keeps it ticking while act blocks.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 50;
        timer.Tick += (s, e) =>
        {
            // OpenForms is copied first because closing a form changes that collection mid-loop.
            // The handled flag limits the work to the first visible modal dialog found.
            foreach (Form f in new ArrayList(Application.OpenForms))
            {
                if (f.Modal && f.Visible && !handled)
                {
                    handled = true;
                    handle(f);
                    f.Close();
                }
            }
        };
        timer.Start();
        try { act(); }
        finally { timer.Dispose(); }
        // This fails if no modal dialog appeared while act was running.
        Assert.True(handled);
    }

    // Pixels of the first and the second curve's colour when the graph form paints itself.
    static int[] PaintGraph(Form graphForm)
    {
        // The canvas has the graph form's size, but only rows above 212 are scanned. A pixel
        // counts only when its colour equals the curve colour exactly, so anti-aliased edges are
        // not counted.
        Bitmap bmp = new Bitmap(240, 268);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            Call(graphForm, "TOnlineMonitoringGraphForm_Paint", graphForm, new PaintEventArgs(g, new Rectangle(0, 0, 240, 268)));
        }
        int[] count = new int[2];
        for (int x = 0; x < 240; x++)
            for (int y = 0; y < 212; y++)
                for (int k = 0; k < 2; k++)
                    if (bmp.GetPixel(x, y).ToArgb() == TGraph.GraphColors[k].ToArgb()) count[k]++;
        return count;
    }

    [Fact]
    public void TimeSeriesCountsSamplesAndShowsBatteryGraphAndStatistics()
    {
        Job(sonde =>
        {
            TOnlineMonitoringStatusForm form = Start(sonde, 0, 0, false);
            TOnlineMonitoringManager mgr = Mgr(form);
            // Three samples are awaited so that the count label has been refreshed at least once
            // before it is compared.
            PumpUntil(() => mgr.memDB.valcount >= 3);
            Assert.Equal(mgr.memDB.valcount.ToString(), Get<Label>(form, "sampleCountLabel").Text);
            // Handle 51 holds the battery percentage, and the label shows it rounded to whole
            // units in brackets after the volts.
            Assert.EndsWith(" V [" + sonde.GetParameterSetupByHandle(51).CurrValue.AsSingle.ToString("0.") + " %]", Get<Label>(form, "internalBatteryLabel").Text);

            // Temperature and pH (second curve) over the last minute.
            WithDialog(() => Call(form, "graphButton_Click", null, null), f =>
            {
                // Before a second parameter is picked, the second curve leaves no pixels.
                Assert.Equal(0, PaintGraph(f)[1]);
                Get<ComboBox>(f, "param2ComboBox").SelectedIndex = 5;
                Get<ComboBox>(f, "rangeComboBox").SelectedIndex = 0;
                int[] pixels = PaintGraph(f);
                // Both curves need pixels after the change, which means the readings gathered so
                // far fall within the chosen range.
                Assert.True(pixels[0] > 0 && pixels[1] > 0);
            });
            // Closing the graph dialog leaves the manager without a graph.
            Assert.Null(mgr.graph);

            WithDialog(() => Call(form, "statisticsButton_Click", null, null), f =>
            {
                // Row 4 of the statistics list is pH. Its statistics are recalculated here, so the
                // mean in column 1 and the deviation in column 4 can be matched at two decimals.
                ListViewItem ph = Get<ListView>(f, "listView").Items[4];
                Assert.StartsWith("pH", ph.Text);
                mgr.memDB.CalculateBasicStatistics(4);
                Assert.Equal(mgr.memDB.MeanValues[4].ToString("0.00"), ph.SubItems[1].Text);
                Assert.Equal(mgr.memDB.StandardDeviation[4].ToString("0.00"), ph.SubItems[4].Text);
            });
            // Monitoring is stopped before the form closes, while the port is still open.
            Call(form, "stopButton_Click", null, null);
            form.Close();
        });
    }
    // A sonde without a line: two parameters, temperature (1) and pH (10).
    static TSelvenorSonde OfflineSonde()
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        // No port is opened here. The manager, database and file tests use only these two
        // parameters, with Temp as database column 0 and pH as column 1.
        TSelvenorSonde sonde = new TSelvenorSonde();
        foreach (ushort h in new ushort[] { 1, 10 })
        {
            TParameterSetup ps = new TParameterSetup();
            ps.SondeParent = sonde;
            ps.Setup.Handle = h;
            ps.Setup.FullName = ps.Setup.AbbrevName = (h == 1) ? "Temp" : "pH";
            ps.Setup.Units = (h == 1) ? "C" : "units";
            ps.Setup.DisplayMin = ps.Setup.DisplayMax = "5.2F";
            sonde.Parameters.Add(ps);
        }
        return sonde;
    }

    [Fact]
    public void TableAddsAndRemovesParametersKeptInItsFile()
    {
        Job(sonde =>
        {
            TOnlineMonitoringStatusForm form = Start(sonde, 0, 0, false);
            Action<Form> add = f =>
            {
                // Each add picks its entry through the dialog's own handle list: pH 35 first, then
                // temperature 1.
                Get<ComboBox>(f, "comboBox").SelectedIndex = Get<ArrayList>(f, "HandlesArray").IndexOf((ushort)35);
                Call(f, "addButton_Click", null, null);
                Get<ComboBox>(f, "comboBox").SelectedIndex = Get<ArrayList>(f, "HandlesArray").IndexOf((ushort)1);
                Call(f, "addButton_Click", null, null);
            };
            WithDialog(() => Call(form, "button1_Click", null, null), add);
            // The table file holds one handle per line, in the order the parameters were added.
            Assert.Equal(new[] { "35", "1" }, File.ReadAllLines(sonde.globalOptions.appPath + "\\HLMonitoringTable.txt"));
            WithDialog(() => Call(form, "button1_Click", null, null), f =>
            {
                ListView list = Get<ListView>(f, "listView");
                // The first row is pH, shown with its unit in brackets. Deleting it and refreshing
                // puts temperature on top, with its current value to two decimals.
                Assert.Equal("pH [pH]", list.Items[0].Text);
                list.Items[0].Selected = true;
                Call(f, "deleteButton_Click", null, null);
                Call(f, "UpdateDisplay");
                Assert.Equal(sonde.GetParameterSetupByHandle(1).CurrValue.AsSingle.ToString("0.00"), list.Items[0].SubItems[1].Text);
            });
            // Only temperature remains in the file after the delete.
            Assert.Equal(new[] { "1" }, File.ReadAllLines(sonde.globalOptions.appPath + "\\HLMonitoringTable.txt"));
            Call(form, "stopButton_Click", null, null);
            form.Close();
        });
    }

    [Fact]
    public void CirculatorStartsAndSaveAfterStopShowsTheDemoMessage()
    {
        Job(sonde =>
        {
            TOnlineMonitoringStatusForm form = Start(sonde, 0, 0, false);
            // Starting the circulator enables its stop button. Once the slave variables are read
            // back, the Circltr variable's first byte is 1.
            Get<Button>(form, "startCirculatorButton").PerformClick();
            Assert.True(Get<Button>(form, "stopCirculatorButton").Enabled);
            sonde.GetAllSlaveVariableSetups();
            Assert.Equal(1, sonde.SlaveVariables[sonde.GetSlaveVariablesIndexFromArray("Circltr", "")].CurrentValue.ByteArray[0]);

            Get<Button>(form, "stopButton").PerformClick();
            // Stop sets LoggingStopped but leaves saving available, and in demo mode saving only
            // shows the message box.
            Assert.True(Mgr(form).LoggingStopped);
            WithDialog(() => Get<Button>(form, "saveFileButton").PerformClick(),
                f => Assert.Equal("Not available in demo mode.", Get<string>(f, "msgbox_text")));
            form.Close();
        });
    }

    // With the check the target depth is reached within the depth's own stability delta, and the
    // row is stored at the target once its samples are stable.
    [Fact]
    public void DepthProfileStoresRowsOnTheStepGrid()
    {
        Job(sonde =>
        {
            // The depth parameter checks stability with a delta of 0.3 over two samples, and both
            // reaching the target and storing the row wait on that check.
            TParameterSetup depth = sonde.GetParameterSetupByHandle(18);
            depth.StabilityCheck = true;
            depth.StabilityDelta = 0.3f;
            depth.StabilitySamples = 2;
            TOnlineMonitoringStatusForm form = Start(sonde, 1, 18, true);
            TOnlineMonitoringManager mgr = Mgr(form);
            PumpUntil(() => mgr.memDB.valcount == 1);
            // The stored depth lies on the 0.1 step grid, so it equals itself rounded to one
            // decimal. The next target is one step further: for example, 5.3 gives "5.4 [m]".
            float stored = mgr.memDB.MValues[mgr.GetIndexOfDepthParameter(), 0];
            Assert.Equal(Math.Round(stored, 1), stored, 5);
            Assert.Equal(mgr.GetCurrentDepthAsString(), Get<Label>(form, "currentDepthLabel").Text);
            Assert.Equal(Math.Round(stored + 0.1, 2) + " [m]", mgr.GetNextDepthAsString());
            // The depth profile's graph draws its first curve.
            WithDialog(() => Call(form, "graphButton_Click", null, null), f => Assert.True(PaintGraph(f)[0] > 0));
            Call(form, "stopButton_Click", null, null);
            form.Close();
        });
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ManualCaptureStoresARowPerClick(bool stability)
    {
        Job(sonde =>
        {
            // As TStabilityConfigForm leaves them: pH needs 3 readings within 10 %.
            TParameterSetup ph = sonde.GetParameterSetupByHandle(35);
            ph.StabilityCheck = true;
            ph.StabilityInPercent = true;
            ph.StabilityDelta = 10;
            ph.StabilitySamples = 3;
            TOnlineMonitoringStatusForm form = Start(sonde, 2, 0, stability);
            TOnlineMonitoringManager mgr = Mgr(form);
            Button capture = Get<Button>(form, "captureButton");
            Assert.True(capture.Enabled);
            // Capture disables its button until the row has been stored, and enables it again
            // afterwards.
            DateTime clicked = DateTime.Now;
            capture.PerformClick();
            Assert.False(capture.Enabled);
            PumpUntil(() => capture.Enabled);
            Assert.Equal(1, mgr.memDB.valcount);
            // Readings come at most one a wall-clock second: three span three seconds, one at most two.
            long seconds = mgr.memDB.GetLastDateTime().Ticks / TimeSpan.TicksPerSecond - clicked.Ticks / TimeSpan.TicksPerSecond;
            Assert.Equal(stability, seconds >= 2);
            Call(form, "stopButton_Click", null, null);
            form.Close();
        });
    }

    [Fact]
    public void SelectedParametersToSaveAreKeptInTheListFile()
    {
        TSelvenorSonde sonde = OfflineSonde();
        sonde.dialogResult = DialogResult.OK;
        string list = Path.Combine(Path.GetTempPath(), "OnlineSaveList" + Environment.TickCount + ".txt");
        TSelectMultipleParametersForm form = new TSelectMultipleParametersForm(ref sonde, true, list);
        // Building the form alone sets the result to Cancel, and only okButton_Click turns it into
        // OK.
        Assert.Equal(DialogResult.Cancel, sonde.dialogResult);
        // The monitoring marks every parameter monitored; none is listed before.
        new TOnlineMonitoringManager(sonde, 0, 1, 0, 0, false, false);
        form = new TSelectMultipleParametersForm(ref sonde, true, list);
        ListView view = Get<ListView>(form, "paramListView");
        Assert.True(view.Items[0].Checked && view.Items[1].Checked);
        view.Items[0].Checked = false;
        // OK writes the checked handles to selectedHandleList and to the list file, so the
        // unchecked temperature is left out.
        Call(form, "okButton_Click", null, null);
        Assert.Equal(DialogResult.OK, sonde.dialogResult);
        Assert.Equal(new ArrayList { (ushort)10 }, sonde.selectedHandleList);
        Assert.Equal(new[] { "10" }, File.ReadAllLines(list));
        // A fresh form reads the file back and keeps temperature unchecked.
        form = new TSelectMultipleParametersForm(ref sonde, true, list);
        Assert.False(Get<ListView>(form, "paramListView").Items[0].Checked);
    }

    [Fact]
    public void StatisticsCoverTheNewest100Readings()
    {
        TMemoryDataBaseClass db = new TMemoryDataBaseClass(new ArrayList { (ushort)1 });
        for (int i = 0; i < 150; i++)
        {
            // The 50 oldest readings are 1000 and fall outside the window, while readings 50 to
            // 149 equal their index.
            db.SetValue(0, i, (i < 50) ? 1000 : i, 0);
        }
        db.valcount = 150;
        // The method returns the count it used, 100 of 150. The mean of 50..149 is 99.5, and the
        // squared deviations sum to 100·(100²−1)/12 = 83325. Dividing by n−1 = 99 gives 841.67 =
        // 100·101/12, so this is the sample standard deviation.
        Assert.Equal(100, db.CalculateBasicStatistics(0));
        Assert.Equal(99.5, db.MeanValues[0], 6);
        Assert.Equal(50f, db.MinValues[0]);
        Assert.Equal(149f, db.MaxValues[0]);
        Assert.Equal(Math.Sqrt(100 * 101 / 12.0), db.StandardDeviation[0], 6);
    }

    // Stable once the newest StabilitySamples readings lie within the delta; a jump keeps only
    // the stable tail, an invalid reading starts again.
    [Fact]
    public void StabilityCheckerNeedsSamplesWithinDelta()
    {
        TSelvenorSonde sonde = OfflineSonde();
        TOnlineMonitoringManager mgr = new TOnlineMonitoringManager(sonde, 2, 1, 0, 0, false, true);
        // The checker reports progress on the status bar, so one must be attached before it runs.
        mgr.statusBar = new StatusBar();
        TParameterSetup ph = sonde.GetParameterSetupByHandle(10);
        ph.StabilityCheck = true;
        ph.StabilityDelta = 0.5f;
        ph.StabilitySamples = 3;
        bool[] stable = new bool[11];
        float[] values = { 7.0f, 9.0f, 9.2f, 8.9f, 9.1f, 9.1f, 9.1f, 9.1f, 9.1f, 9.1f, 9.1f };
        for (int i = 0; i < values.Length; i++)
        {
            ph.CurrValue.AsSingle = values[i];
            // Flag 0x10 on the fifth reading marks it invalid.
            ph.CurrValue.flag = (byte)((i == 4) ? 0x10 : 0);
            stable[i] = mgr.stabilityChecker.CheckStabilityCriteria();
        }
        // 7.0 -> 9.0 drops the 7.0; 9.0 9.2 8.9 is stable; the invalid flag restarts the window,
        // and so does a window that was reported stable.
        Assert.Equal(new bool[] { false, false, false, true, false, false, false, true, false, false, true }, stable);
        // The bar shows the stable count against the needed count after the last reading, which
        // was stable.
        Assert.Equal("Check: 3/3", mgr.statusBar.Text);
    }

    // Without the check a row is stored when the rounded depth meets or passes the target, the
    // first target included (pH stands for the depth here).
    [Theory]
    [InlineData(5.1f)]
    [InlineData(5.27f)]
    public void DepthProfileWithoutCheckStoresWhenTheDepthMeetsTheTarget(float reached)
    {
        TSelvenorSonde sonde = OfflineSonde();
        // Depth handle 10 makes pH the depth, with a step of 0.1. StartLogging must run before
        // OnTimer stores any row.
        TOnlineMonitoringManager mgr = new TOnlineMonitoringManager(sonde, 1, 0, 10, 0.1, false, false);
        mgr.statusBar = new StatusBar();
        mgr.StartLogging();
        foreach (float depth in new float[] { 5.03f, reached })
        {
            sonde.GetParameterSetupByHandle(10).CurrValue.AsSingle = depth;
            bool updated = false;
            while (!updated)
            {
                Thread.Sleep(100);
                // OnTimer sets updated once it has taken a reading, and the loop sleeps between
                // calls until then.
                mgr.OnTimer(ref updated);
            }
        }
        // The reading of 5.03 stores nothing. The next reading, exactly 5.1 or past it at 5.27,
        // makes the single row and is kept unrounded in pH's column 1.
        Assert.Equal(1, mgr.memDB.valcount);
        Assert.Equal(reached, mgr.memDB.MValues[1, 0]);
    }

    // Timed monitoring saves on the seconds of the day that are multiples of the interval.
    [Fact]
    public void TimedIntervalOverAMinuteSavesOnItsOwnGrid()
    {
        // The interval is 300 seconds, which is longer than a minute.
        TOnlineMonitoringManager mgr = new TOnlineMonitoringManager(OfflineSonde(), 0, 300, 0, 0, false, false);
        FieldInfo now = typeof(TOnlineMonitoringManager).GetField("CurrentTimeStamp", Any);
        MethodInfo handle = typeof(TOnlineMonitoringManager).GetMethod("HandleTimeSeries", Any);
        bool[] saved = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            // 14:04, 14:05 and 14:06 are seconds 50640, 50700 and 50760 of the day. Only 50700 =
            // 169·300 is a multiple of the interval, so only the middle call saves.
            now.SetValue(mgr, new DateTime(2024, 3, 5, 14, 4 + i, 0));
            saved[i] = (bool)handle.Invoke(mgr, null);
        }
        Assert.Equal(new bool[] { false, true, false }, saved);
    }

    // Rows stop at what the database holds, one slot left free, and the file has them all.
    [Fact]
    public void RowsStopAtTheDatabaseCapacityAndAreSaved()
    {
        TOnlineMonitoringManager mgr = new TOnlineMonitoringManager(OfflineSonde(), 0, 1, 0, 0, false, false);
        MethodInfo store = typeof(TOnlineMonitoringManager).GetMethod("SaveCurrentValuesToDB", Any);
        // This makes 43201 stores although the database stops at 43199 rows; the extra calls add
        // nothing.
        for (int i = 0; i < 43201; i++)
        {
            store.Invoke(mgr, null);
        }
        Assert.Equal(43199, mgr.memDB.valcount);
        string file = Path.Combine(Path.GetTempPath(), "full.txt");
        mgr.SaveToFile(new ArrayList { (ushort)1 }, file);
        // The file has 13 header lines followed by one line per row.
        Assert.Equal(13 + 43199, File.ReadAllLines(file).Length);
    }

    // A section of the stability file for a handle the sonde lacks changes no parameter.
    [Fact]
    public void StabilityFileSkipsHandlesNotOnTheSonde()
    {
        TSelvenorSonde sonde = OfflineSonde();
        sonde.globalOptions.appPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "stab")).FullName;
        // Section [99] names a handle the sonde lacks, and its SAMPLES=7 must not reach handle 10,
        // which keeps the 3 from its own section.
        File.WriteAllLines(sonde.globalOptions.appPath + "/HLStability.txt", new[] { "[10]", "SAMPLES=3", "[99]", "SAMPLES=7" });
        sonde.ReadStabilityConfiguration();
        Assert.Equal(3, sonde.GetParameterSetupByHandle(10).StabilitySamples);
    }

    // The depth profile needs a parameter in the preferred depth unit; without one start refuses.
    [Fact]
    public void DepthProfileWithoutDepthSensorIsRefused()
    {
        TSelvenorSonde sonde = OfflineSonde();
        sonde.globalOptions.appPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nodepth")).FullName;
        TOnlineMonitoringConfigForm form = new TOnlineMonitoringConfigForm(sonde);
        // Tab 1 selects the depth profile. The offline sonde has no depth parameter, so start
        // answers with this message.
        Get<TabControl>(form, "modeTabControl").SelectedIndex = 1;
        WithDialog(() => Call(form, "startButton_Click", null, null),
            f => Assert.Equal("No depth sensor in the preferred depth unit!", Get<string>(f, "msgbox_text")));
        form.Dispose();
    }

    // The scale takes in the first reading past the visible end, not the one after it.
    [Fact]
    public void GraphScaleTakesTheFirstReadingPastTheVisibleEnd()
    {
        TMemoryDataBaseClass db = new TMemoryDataBaseClass(new ArrayList { (ushort)1 });
        for (int i = 0; i < 10; i++)
        {
            db.SetTime(i, new DateTime(2024, 3, 5, 12, i, 0));
            // Readings are one minute apart from 12:00 to 12:09, all 10 except 20 at 12:07 and 100
            // at 12:08.
            db.SetValue(0, i, (i == 7) ? 20 : (i == 8) ? 100 : 10, 0);
        }
        db.valcount = 10;
        TGraph graph = new TGraph(ref db, OfflineSonde(), 0, 0, DateTime.Now, DateTime.Now, 200, 10, 30, 230, false, 0);
        graph.graphcount = 1;
        using (Bitmap bmp = new Bitmap(240, 268))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            // 9 minutes, a third of them shown, halfway back: 12:03 to 12:06.
            graph.Draw(new PaintEventArgs(g, new Rectangle(0, 0, 240, 268)), 50, 3, 540, true, false);
        }
        // VisMax takes the 20 from 12:07, the first reading past 12:06, and leaves out the 100 at
        // 12:08.
        Assert.Equal(20f, Get<float[]>(graph, "VisMax")[0]);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void SaveToFileWritesHeaderOfTheFormatAndCsvRows(int format)
    {
        TSelvenorSonde sonde = OfflineSonde();
        // Format 2 quotes the header and uses comma-separated columns, while format 1 aligns them.
        // Date order 2 with separator 3 gives DD.MM.YYYY.
        sonde.globalOptions.log_file_format = format;
        sonde.globalOptions.HL_date_order = 2;
        sonde.globalOptions.HL_date_separator = 3;
        TOnlineMonitoringManager mgr = new TOnlineMonitoringManager(sonde, 0, 5, 0, 0, false, false);
        DateTime t = new DateTime(2024, 3, 5, 14, 7, 0);
        for (int i = 0; i < 2; i++)
        {
            mgr.memDB.SetTime(i, t.AddSeconds(5 * i));
            mgr.memDB.SetValue(0, i, 20.5f + i, 0);
            // The second pH value carries flag 0x20, which is written as # in the column after the
            // value.
            mgr.memDB.SetValue(1, i, 7.25f, (byte)(0x20 * i));
        }
        mgr.memDB.valcount = 2;
        Directory.SetCurrentDirectory(Path.GetTempPath());
        // Given "mon1.", the file is written as mon1.txt, and its header names it mon1.
        mgr.SaveToFile(new ArrayList { (ushort)10, (ushort)1 }, "mon" + format + ".");

        string[] lines = File.ReadAllLines("mon" + format + ".txt");
        string q = (format == 2) ? "\"" : "";
        Assert.Equal(q + "Log File Name : mon" + format + q, lines[1]);
        Assert.Equal(q + "Interval (HH:MM:SS) : 00:00:05" + q, lines[8]);
        Assert.Equal((format == 2) ? "\"Date\",\"Time\",\"pH\",\"\",\"Temp\",\"\"" : "  Time        pH   Temp", lines[10]);
        Assert.Equal((format == 2) ? "\"DD.MM.YYYY\",\"HH:MM:SS\",\"units\",\"\",\"C\",\"\"" : "HH:MM:SS   units      C", lines[11]);
        // Data rows are unquoted in both formats: date, time, then a value and a flag column per
        // handle in the order passed, pH before temperature.
        Assert.Equal("05.03.2024,14:07:00,7.25,,20.50,", lines[13]);
        Assert.Equal("05.03.2024,14:07:05,7.25,#,21.50,", lines[14]);
    }
}
