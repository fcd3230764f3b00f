namespace Hydras3LTPocket
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

  /// <summary>
  /// TOnlineMonitoringManager class
  /// </summary>
  /// <remarks>
  /// Managment process of the online monitoring between sonde and Hydras 3 program
  /// </remarks>
  public class TOnlineMonitoringManager
  {
    /// <summary>
    /// Upper bound on stored rows, the rows TMemoryDataBaseClass holds; at one reading per second
    /// this is half a day of readings.
    /// </summary>
    private const int   maxvalcount = 43200; // 12 hours in seconds
    public  int         mode; // 0 for timed interval monitoring, 
                              // 1 for depth profile monitoring,
                              // 2 for manual capture
    private int         counter;
    private int         interval;
    private ushort      DepthHandle;
    private TParameterSetup DepthProfileParam;
    private double      DepthStep;
    private int         DepthAccuracy;
    private float       CurrentDepth, LastStoredDepth, NextDepth;
    private bool        ProfileDirectionUp;
    public  bool        CaptureRequest;
    private bool        CollectingMode;
    private int         CollectedSamples;
    private int         SamplesToCollect;
    public  bool        UseStabilityCheck;
    public  bool        LoggingStopped;
    public  bool        DataSaved;
    private DateTime    LastTimeStamp;
    private DateTime    CurrentTimeStamp;
    private string      lastTimestr;
    private DateTime    FirstTimeStamp;
    public  TSelvenorSonde sonde;

    public TGraph               graph; // Pocket PC GUI
    public  int                 paramcount;
    public  TMemoryDataBaseClass memDB;
    public  TStabilityChecker   stabilityChecker;
    public  StatusBar           statusBar;
    public  Button              CaptureButton;


    /// <summary>
    /// TOnlineMonitoring object constructor
    /// </summary>
    /// <remarks>
    /// Initialize to initial variables and objects
    /// </remarks>
    /// <param name="sonde">[TSelvenorSonde] sonde to communicate with</param>
    /// <param name="mode">[int] monitoring mode (0=TimedInterval, 1=DepthProfile, 2=CurrentCapture)</param>
    /// <param name="interval">[int] time interval between recordings within time interval monitoring</param>
    /// <param name="DepthHandle">[unsigned short] handle of the depth probe to monitor during profile monitoring</param>
    /// <param name="DepthStep">[double] step of the depth within profile monitoring</param>
    /// <param name="up">[bool] TRUE if direction of profile is up (default down)</param>
    /// <param name="UseStabilityCheck">[bool] TRUE if stability of values must be checked</param>
    public  TOnlineMonitoringManager(TSelvenorSonde sonde, 
                                    int mode,
                                    int interval,
                                    ushort DepthHandle,
                                    double DepthStep,
                                    bool up,
                                    bool UseStabilityCheck)
    {
      this.sonde = sonde;
      counter = 0;
      this.mode = mode;
      this.interval = interval;
      this.DepthHandle = DepthHandle;
      this.DepthStep = DepthStep;
      ProfileDirectionUp = up;
      this.UseStabilityCheck = UseStabilityCheck;
      SamplesToCollect = 1;

      paramcount = 0;
      
      // calculate number of monitored parameters
      TParameterSetup ParamSetup = null;
      ArrayList HandleList = new ArrayList();
      for (int i = 0; i < sonde.Parameters.Count; i++)
      {
        ParamSetup = sonde.Parameters[i] as TParameterSetup;
        // Every parameter is marked monitored here, so the handle list and the memory database
        // columns follow the sonde parameter order one to one.
        ParamSetup.IsMonitored = true;
        if (ParamSetup.IsMonitored)
        {
          HandleList.Add(ParamSetup.Setup.Handle);
        }
      }

      paramcount = HandleList.Count;
      // Column i of memDB belongs to the i-th monitored parameter; SaveCurrentValuesToDB relies on
      // the same IsMonitored filter and order.
      memDB = new TMemoryDataBaseClass(HandleList);

      LoggingStopped = true;
      DataSaved = true;

      stabilityChecker = new TStabilityChecker(this);
    }

    public void StartLogging()
    {
      LoggingStopped = false;
      DataSaved = false;

      Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);

      if (mode == 1)
      {
        DepthProfileParam = sonde.GetParameterSetupByHandle(DepthHandle);

        stabilityChecker.DepthProfile = true;
        stabilityChecker.DepthProfileParam = DepthProfileParam;

        DepthAccuracy = ToolClass.GetDecimalPlaces(DepthProfileParam.Setup.DisplayMin);
        // Sentinel checked in HandleDepthProfile, so the first reading sets the starting grid
        // depth.
        NextDepth = -99999;
        LastStoredDepth = 0;
      }

      CaptureRequest = false;
      CollectingMode = false;

      if (mode == 2)
      {
        // Manual capture starts with an empty stability sample count.
        sonde.StabilityCurrSamplesCount = 0;
      }
    }

    /// <summary>
    /// Only stops taking readings; collected rows stay in memDB until SaveToFile is called.
    /// </summary>
    public void StopLogging()
    {
      if (LoggingStopped)
      {
        return;
      }

      LoggingStopped = true;
    }


    /// <summary>
    /// Called from main thread every second;  calls subfunctions depending on monitoring mode
    /// </summary>
    /// <returns>[bool] true if values are collected to data base</returns>
    public bool OnTimer(ref bool valuesUpdated)
    {
      bool    result = false;
      valuesUpdated = false;

      if (LoggingStopped)
      {
        return result;
      }

      // The sonde idle timer is reset once every 61 calls, so the connection is kept alive during
      // long sessions.
      counter++;
      if (counter > 60)
      {
        sonde.ResetIdleTimer();
        counter = 0;
      }

      // The timer may fire more than once in the same wall-clock second; this check makes readings
      // and saves happen at most once per second.
      string nowTimestr = DateTime.Now.ToString("HHmmss");
      if (nowTimestr == lastTimestr)
      {
        return false;
      }

      CurrentTimeStamp = DateTime.Now;
      lastTimestr = CurrentTimeStamp.ToString("HHmmss");

      // All parameter values are refreshed before the mode handler runs, so each handler sees
      // values from the same second.
      sonde.GetAllParametersData();
      valuesUpdated = true;

      if (mode == 0)
      {
        result = this.HandleTimeSeries();
      }
      else if (mode == 1)
      {
        result = this.HandleDepthProfile();
      }
      else if (mode == 2)
      {
        result = this.HandleManualCapture();
      }
      
      return result;
    }

    public void RefreshGraph(PaintEventArgs e, int rangeInSeconds, bool axisOfFirstParam, int paramIndex1, int paramIndex2, bool withStatistics)
    {
      graph.ParamNr1 = paramIndex1;
      graph.ParamNr2 = paramIndex2;

      // A negative index means that graph is not shown; only when both indices are valid are two
      // graphs drawn.
      if ((paramIndex1 >= 0) && (paramIndex2 >= 0))
      {
        graph.graphcount = 2;
      }
      else
      {
        graph.graphcount = 1;
      }
      
      // Statistics are calculated for the parameter whose axis is shown.
      if (withStatistics)
      {
        if (axisOfFirstParam)
        {
          memDB.CalculateBasicStatistics(paramIndex1);
        }
        else
        {
          memDB.CalculateBasicStatistics(paramIndex2);
        }
      }

      graph.Draw(e, 0, 1, rangeInSeconds, axisOfFirstParam, withStatistics);
    }

    #region handle Capture types

    /// <summary>
    /// Function for handling depth profile monitoring after timer signal
    /// </summary>
    /// <returns>[bool] true if values are collected to date base</returns>
    private bool HandleDepthProfile()
    {
      bool result = false;
      bool stability = false;          // stability check indicator float value

			// The flag is always false here, so the depth is always taken from the probe reading
			// below.
			if (stability)
			{
        if (!CaptureRequest)         // still no capture request
        {
          if (ProfileDirectionUp == true)
          {
            CurrentDepth = (float)Math.Round(CurrentDepth - 0.1, DepthAccuracy); // if moving up
          }
          else
          {
            CurrentDepth = (float)Math.Round(CurrentDepth + 0.1, DepthAccuracy); // if moving down
          }
        }
        DepthProfileParam.CurrValue.AsSingle = CurrentDepth;
        DepthProfileParam.CurrValue.flag = 0;
			}
			else
			{
        // The depth is rounded to the display precision of the depth parameter so it can be
        // compared with the grid depths from CalculateNextDepth.
        CurrentDepth = (float)Math.Round(DepthProfileParam.CurrValue.AsSingle, DepthAccuracy);
			}

      if (NextDepth == -99999)
      {   // if this is first measurement
        CalculateNextDepth(CurrentDepth, true);
      }

      if (!CaptureRequest)
      {
        if (UseStabilityCheck && DepthProfileParam.StabilityCheck)
        {
          float SDelta;
          if (DepthProfileParam.StabilityInPercent)
          {
            // Percent tolerance scales with the target depth: NextDepth 10 with StabilityDelta 5
            // gives 0.5, so any depth from 9.5 to 10.5 triggers a capture.
            SDelta = Math.Abs(NextDepth) * DepthProfileParam.StabilityDelta / 100;
          }
          else
          {
            SDelta = DepthProfileParam.StabilityDelta;
          }

          if (Math.Abs(NextDepth - CurrentDepth) <= SDelta)
          {
            CaptureRequest = true;
          }
        }
        else
        {
          // Without a stability check, a capture needs the rounded depth to reach the target, or
          // to have passed it in the profile's direction.
          CaptureRequest = ProfileDirectionUp ? (CurrentDepth <= NextDepth) : (CurrentDepth >= NextDepth);
        }
      }

      if (CaptureRequest)
      {
        CurrentTimeStamp = DateTime.Now;

        if (!CollectingMode)
        {
          if (UseStabilityCheck)
          {
            statusBar.Text = sonde.globalOptions.GetResString("CheckStability", "", "");
            stabilityChecker.NextDepth = NextDepth;
          }

          // Collecting starts only once the stability criteria hold; until then this runs again on
          // each later timer second while CaptureRequest stays set.
          if (stabilityChecker.CheckStabilityCriteria())
          {
            if (UseStabilityCheck)
            {
              statusBar.Text = sonde.globalOptions.GetResString("Check", "", "") + ": " + sonde.StabilityCurrSamplesCount.ToString() + "/" + sonde.StabilityMaxSampleCount.ToString();
            }

            sonde.StabilityCurrSamplesCount = 0;
            statusBar.Text = "";
            CollectingMode = true;
            CollectedSamples = 0;
          }
        }

        if (CollectingMode)
        {
          CollectedSamples++;

          if (UseStabilityCheck && DepthProfileParam.StabilityCheck)
          {
            // With a stability tolerance, the stored depth is the target grid depth and not the
            // measured one, so logged rows sit exactly on the step grid.
            DepthProfileParam.CurrValue.AsSingle = NextDepth;
          }
          SaveCurrentValuesToDB();
          result = true;

          if (CollectedSamples == SamplesToCollect)
          {
            CaptureRequest = false;
            CollectingMode = false;
            statusBar.Text = "";

            if (UseStabilityCheck && DepthProfileParam.StabilityCheck)
            {
              // The next target is computed from the grid depth, not the measured depth, so a
              // measurement within the tolerance does not shift the grid.
              CurrentDepth = NextDepth;
            }

            LastStoredDepth = CurrentDepth;
            // A new target is only computed after SamplesToCollect rows are saved at the current
            // depth.
            CalculateNextDepth(CurrentDepth, false);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Function for handling manual monitoring after timer signal
    /// </summary>
    /// <returns>[bool] true if values are collected to date base</returns>
    private bool HandleManualCapture()
    {
      // Only a pending request does anything; the capture button sets CaptureRequest and is
      // enabled again once all samples are stored.
      if (!CaptureRequest)
      {
        return false;
      }

      if (!CollectingMode)
      {
        if (UseStabilityCheck)
        {
          statusBar.Text = sonde.globalOptions.GetResString("CheckStability", "", "");
        }

        if (stabilityChecker.CheckStabilityCriteria())
        {
          if (UseStabilityCheck)
          {
            statusBar.Text = "";
          }

          sonde.StabilityCurrSamplesCount = 0;
          statusBar.Text = "";
          CollectingMode = true;
          CollectedSamples = 0;
        }
      }

      if (CollectingMode)
      {
        CollectedSamples++;

        SaveCurrentValuesToDB();

        if (SamplesToCollect > 1)
        {
          statusBar.Text = sonde.globalOptions.GetResString("Capture", "", "") + ": " + CollectedSamples.ToString() + "/" + SamplesToCollect.ToString();
        }

        if (CollectedSamples == SamplesToCollect)
        {
          CaptureButton.Enabled = true;
          CaptureRequest = false;
          CollectingMode = false;
          statusBar.Text = "";
        }
      }

      // Returns true for every second a capture is pending, even while still waiting for
      // stability.
      return true;
    }

    /// <summary>
    /// Function for handling depth monitoring after timer signal
    /// </summary>
    /// <returns>[bool] true if values are collected to data base</returns>
    private bool HandleTimeSeries()
    {
      // interval must be nonzero. Saves happen on seconds of the day that are multiples of it:
      // interval 15 saves at :00, :15, :30 and :45, interval 300 every five minutes.
      bool result = false;

      if (((int)CurrentTimeStamp.TimeOfDay.TotalSeconds % interval) != 0) // if the timer is right now
      {
        return result;
      }

      SaveCurrentValuesToDB();
      
      result = true;

      return result;
    }

    #endregion

    /// <summary>
    /// Save current and sonde parameters formatted values into memory database
    /// </summary>
    private void SaveCurrentValuesToDB()
    {
      // A row is written and counted only while one slot stays free after it, so the last written
      // row index is maxvalcount - 2 and valcount never counts rows that were not stored.
      int column = -1;
      if (memDB.valcount + 1 < maxvalcount)
      {
        memDB.valcount++; // increment values counter
        memDB.SetTime(memDB.valcount - 1, CurrentTimeStamp);
        LastTimeStamp = CurrentTimeStamp;

        TParameterSetup ParamSetup = null;

        for (int i = 0; i < sonde.Parameters.Count; i++)
        {
          ParamSetup = sonde.Parameters[i] as TParameterSetup;
          if (ParamSetup.IsMonitored == true)
          {
            // column counts only monitored parameters, which matches the memDB column order set in
            // the constructor.
            column++;
            memDB.SetValue(column, memDB.valcount - 1, ParamSetup.CurrValue.AsSingle, ParamSetup.CurrValue.flag);
          }
        }
      }

      LastTimeStamp = CurrentTimeStamp;

      // The first saved row fixes the setup and start times written in the file header.
      if (memDB.valcount == 1)
      {
        FirstTimeStamp = CurrentTimeStamp;
      }
    }

    /// <summary>
    /// Save current memory database's collected values into file
    /// </summary>
    /// <param name="HandleList">[ArrayList] parameters handle list to save</param>
    public  void SaveToFile(ArrayList HandleList, string fname)
    {
      string          valuestr;

      ArrayList valuePositions = new ArrayList();

      // calculate valuePositions
      ArrayList IndexList = new ArrayList();
      foreach (ushort h in HandleList)
      {
        IndexList.Add(memDB.GetIndexFromHandle(h));
      }
      // Positions are memDB column indices. Because every parameter is monitored, they also index
      // ParamFormats, which is built in sonde parameter order.
      valuePositions = IndexList;

      // A name that ends with a dot gets the txt extension.
      if (fname.IndexOf('.') == fname.Length - 1)
      {
        fname += "txt";
      }

      StreamWriter sw = File.CreateText(fname);
      // The writer is closed even when building the header or a row throws.
      try
      {
        ArrayList ParamFormats = new ArrayList();
        foreach (TParameterSetup param in sonde.Parameters)
        {
          ParamFormats.Add(ToolClass.GetFormatString(param.Setup.DisplayMax));
        }

        ArrayList strings = new ArrayList();

        int separatorPos;
        // The extension and the directory are removed, so the header shows only the bare file name:
        // a path ending in "\\log1.txt" gives "log1".
        separatorPos = fname.LastIndexOf(".");
        if (separatorPos > -1)
        {
          fname = fname.Substring(0, separatorPos);
        }

        separatorPos = fname.LastIndexOf("\\");
        if (separatorPos > -1)
        {
          fname = fname.Remove(0, separatorPos + 1);
        }

        this.GetLogFileHeader(sonde.globalOptions.log_file_format, valuePositions, strings, true, fname);

        foreach (string line in strings)
        {
          sw.WriteLine(line);
        }

        int index = 0;
        for (int i = 0; i < memDB.valcount; i++)
        {
          valuestr = memDB.MTimes[i].ToString(sonde.GetSelvenorDateFormat()) + "," + memDB.MTimes[i].ToString("HH:mm:ss");

          foreach (int pos in valuePositions)
          {
            // Decimal commas from the culture are replaced by dots, so values do not break the
            // comma-separated fields.
            valuestr += "," + this.memDB.MValues[pos, i].ToString(ParamFormats[pos].ToString()).Replace(',', '.') + "," + sonde.GetSelvenorErrorSymbol(this.memDB.MFlags[pos, i]);
          }

          sw.WriteLine(valuestr);
        }
      }
      finally
      {
        sw.Close();
      }

      DataSaved = true;

      return;
    }

    /// <summary>
    /// Index 0 returns the date and time fields. Any other index returns the value and flag pair
    /// taken from between the matching commas.
    /// </summary>
    private string GetValueAndFlagByIndex(string s, int index)
    {
        int   start = 0;
        int   finish = 0;

        if (index == 0)
        {
            finish = GetCommaPos(s, 2) - 1;
            return s.Substring(start, finish - start + 1);
        }

        start = GetCommaPos(s, 2 * (index - 1)) + 1;
        finish = GetCommaPos(s, 2 * (index - 1) + 2) - 1;
        return s.Substring(start, finish - start + 1);
    }

    /// <summary>
    /// Returns 0 when s has fewer than n commas, and also when n is 0.
    /// </summary>
    private int GetCommaPos(string s, int n)
    {
        int   counter = 0;

        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == ',')
            {
                counter++;
                if (counter == n)
                {
                    return i;
                }
            }
        }

        return 0;
    }

    public string GetCurrentDepthAsString()
    {
      string units = ToolClass.OEMToChar(DepthProfileParam.Setup.Units);
      return Math.Round(DepthProfileParam.CurrValue.AsSingle, DepthAccuracy).ToString() + " [" + ToolClass.sonde.globalOptions.TranslateText(units) + "]";
    }

    public string GetNextDepthAsString()
    {
      string units = ToolClass.OEMToChar(DepthProfileParam.Setup.Units);
      return Math.Round(NextDepth,DepthAccuracy).ToString() + " [" + ToolClass.sonde.globalOptions.TranslateText(units) + "]";
    }

    /// <summary>
    /// Get lines of the Selvenor file
    /// </summary>
    /// <param name="TimeStamp">[DateTime] time stamp of values</param>
    /// <returns>[string] converted line to file of the collected values at one time</returns>
    private string GetFileLine(DateTime TimeStamp)
    {
      string valuestr = "";
      
      TParameterSetup ParamSetup = null;

      valuestr = TimeStamp.ToString(sonde.GetSelvenorDateFormat()) + "," + TimeStamp.ToString("HH:mm:ss");

      for (int i = 0; i < sonde.Parameters.Count; i++)
      {
          ParamSetup = sonde.Parameters[i] as TParameterSetup;
          if (ParamSetup.IsMonitored == true)
          {
              valuestr += "," + ParamSetup.CurrValue.AsSingle.ToString(ToolClass.GetFormatString(ParamSetup.Setup.DisplayMax)).Replace(',', '.') +
                  "," + sonde.GetSelvenorErrorSymbol(ParamSetup.CurrValue.flag);
          }
      }
      return valuestr;
    }

    /// <summary>
    /// Add quotation marks to string
    /// </summary>
    /// <param name="s">[string] string to convert</param>
    /// <returns>[string] converted string</returns>
    private string AddQM(string s)
    {
      return "\"" + s + "\"";
    }

    /// <summary>
    /// Copy of procedure get_log_file_header from HydraStd
    /// </summary>
    /// <param name="Type">[int] file format (1 - TXT, 2 - CSV)</param>
    /// <param name="ParamList">[ArrayList] indexes of the parameters to put there</param>
    /// <param name="AL">[ArrayList] where to put the header lines</param>
    /// <param name="complete">[bool] complete=TRUE -> COMPLETE else LIGHT TEXT</param>
    /// <param name="filename">[string] log file name</param>
    private void GetLogFileHeader(int Type, ArrayList ParamList, ArrayList AL, bool complete, string filename)
    {
      string                modelAndSerial;
      string                strlineboth, strlinename, strlineunit, units;
      string                dateFormat, timeFormat;
      DateTime              intervalTime;

      int                   i;

      TParameterSetup       ParamSetup = null;

      /*
       * NAME & UNIT
       */
      if (complete)
      {
          strlinename = "";
          strlineunit = "";

          // File types outside 1 (TXT) and 2 (CSV) fall back to CSV, but only when complete is
          // true.
          if ((Type < 1) || (Type > 2))
              Type = 2;

          dateFormat = sonde.GetSelvenorDateFormat();
          timeFormat = "HH:mm:ss";

          modelAndSerial = sonde.ModBusKom.Model.Trim('\0') + " " + sonde.ModBusKom.SerialNumber.Trim('\0');

          strlineboth = "Log File Name : " + filename;
          if (Type == 2)
          {  
              AL.Add(modelAndSerial);
              AL.Add(this.AddQM(strlineboth));
          }
          else
          {
              AL.Add(modelAndSerial);
              AL.Add(strlineboth);
          }

          // Setup and start both use the first saved row; stop uses the last saved row.
          strlineboth = "Setup Date (" + dateFormat.ToUpper() + ") : " + sonde.FormatSelvenorDateString(FirstTimeStamp);
          if (Type == 2)
          {
              strlineboth = this.AddQM(strlineboth);
          }
          AL.Add(strlineboth);

          strlineboth = "Setup Time (" + timeFormat.ToUpper() + ") : " + sonde.FormatSelvenorTimeString(FirstTimeStamp);
          if (Type == 2)
          {
              strlineboth = this.AddQM(strlineboth);
          }
          AL.Add(strlineboth);

          strlineboth = "Starting Date (" + dateFormat.ToUpper() + ") : " + sonde.FormatSelvenorDateString(FirstTimeStamp);
          if (Type == 2)
          {
              strlineboth = this.AddQM(strlineboth);
          }
          AL.Add(strlineboth);

          strlineboth = "Starting Time (" + timeFormat.ToUpper() + ") : " + sonde.FormatSelvenorTimeString(FirstTimeStamp);
          if (Type == 2)
          {
              strlineboth = this.AddQM(strlineboth);
          }
          AL.Add(strlineboth);

          strlineboth = "Stopping Date (" + dateFormat.ToUpper() + ") : " + sonde.FormatSelvenorDateString(LastTimeStamp);
          if (Type == 2)
          {
              strlineboth = this.AddQM(strlineboth);
          }
          AL.Add(strlineboth);

          strlineboth = "Stopping Time (" + timeFormat.ToUpper() + ") : " + sonde.FormatSelvenorTimeString(LastTimeStamp);
          if (Type == 2)
          {
              strlineboth = this.AddQM(strlineboth);
          }
          AL.Add(strlineboth);

          // The interval is shown as a clock time by adding its seconds to midnight: 90 seconds
          // gives 00:01:30.
          intervalTime = new DateTime(2000, 1, 1, 0, 0, 0);
          intervalTime = intervalTime.AddSeconds(interval);
          strlineboth = "Interval (" + timeFormat.ToUpper() + ") : " + sonde.FormatSelvenorTimeString(intervalTime);
          if (Type == 2)
          {
              strlineboth = this.AddQM(strlineboth);
          }
          AL.Add(strlineboth);

          if (Type == 1)
          {
              strlinename = "  Time   ";
              strlineunit = timeFormat.ToUpper();
              while (strlineunit.Length < 9)
              {
                  strlineunit += " ";
              }
          }

          if (Type == 2)
          {
              strlinename = "\"Date\",\"Time\",\"\"";
              strlineunit = "\"" + dateFormat.ToUpper() + "\",\"" + timeFormat.ToUpper() + "\",\"\"";
          }
      }

      // if no list of parameter handles specified to print, take all sonde parameter handles
      if (ParamList == null)
      {
        ParamList = new ArrayList();
        for (i = 0; i < sonde.Parameters.Count; i++)
        {
          ParamList.Add(i);
        }
      }

      ParamSetup = null;
      
      AL.Add("");

      // The name and unit lines are built again here, so the values set in the complete block
      // above are not used.
      strlinename = "";
      strlineunit = "";

      if (Type == 1)
      {
          strlinename = "  Time   ";
          strlineunit = "HH:MM:SS ";
      }
      else
      {
          if (Type == 2)
          {
              strlinename = "\"Date\",\"Time\"";
              strlineunit = "\"" + sonde.GetSelvenorDateFormat().ToUpper() + "\",\"HH:MM:SS\"";
          }
      }

      foreach (int n in ParamList) // scan sonde parameters
      {
          ParamSetup = sonde.Parameters[n] as TParameterSetup;

          strlineboth = ParamSetup.Setup.AbbrevName.TrimStart().Trim(); // name

          units = ParamSetup.Setup.Units.TrimStart().Trim();
          units = ToolClass.OEMToChar(units);

          if (Type == 1)
          {
              // TXT columns are right-aligned to 7 characters; longer names widen the column.
              strlinename = strlinename + strlineboth.PadLeft(7, ' ');
              strlineunit = strlineunit + units.PadLeft(7, ' ');
          }

          if (Type == 2)
          {
              // Each CSV parameter takes two columns, value and flag; the empty quoted field is
              // the flag column.
              strlinename = strlinename + ",\"" + strlineboth + "\",\"\"";
              strlineunit = strlineunit + ",\"" + units + "\",\"\"";
          }
      } // over all parameters

      AL.Add(strlinename);
      AL.Add(strlineunit);
      AL.Add("");

      return;
    }

    /// <summary>
    /// Calculate next depth to be measured
    /// </summary>
    /// <param name="depth">[float] depth given as argument</param>
    /// <param name="firstValue">[bool] if first value of profile</param>
    private void CalculateNextDepth(float depth, bool firstValue)
    {
      // DepthStep must be positive, otherwise these loops never end. The first target lies on the
      // grid of multiples of DepthStep starting from 0.
      if (firstValue)
      {
        float d;
        if (ProfileDirectionUp)
        {
          d = 0;
          // Moving up gives the grid depth strictly above the current depth (shallower): step 0.5
          // and depth 1.2 give 1.0, and depth 1.0 gives 0.5.
          while (d < depth)
          {
            d = (float)(d + DepthStep);
          }
          d = (float)(d - DepthStep);
        }
        else
        {
          d = 0;
          // Moving down gives the grid depth strictly below the current depth (deeper): step 0.5
          // and depth 1.2 give 1.5, and depth 1.0 gives 1.5.
          while (d <= depth)
          {
            d = (float)(d + DepthStep);
          }
        }

        NextDepth = (float)Math.Round(d, DepthAccuracy);
      }
      else
      {
        // Later targets are one step away from the stored depth: depth 2.0, step 0.5, one decimal
        // and moving down give 2.5.
        NextDepth = (float)Math.Round(depth, DepthAccuracy);

        if (ProfileDirectionUp)
        {
          if (NextDepth >= depth)
          {
            NextDepth = (float)Math.Round(NextDepth - DepthStep, DepthAccuracy);
          }
        }
        else
        {
          if (NextDepth <= depth)
          {
            NextDepth = (float)Math.Round(NextDepth + DepthStep, DepthAccuracy);
          }
        }
      }

    }

    /// <summary>
    /// Calculate index of the depth parameter of the sonde for data base
    /// </summary>
    /// <returns>[int] index number</returns>
    public  int GetIndexOfDepthParameter()
    {
      // Returns -1 when the depth handle is not in memDB; if the handle appears more than once,
      // the last match is used.
      int DepthIndex = -1;

      for (int i = 0; i < memDB.paramcount; i++)
          if (memDB.Handles[i] == DepthHandle)
              DepthIndex = i;

      return DepthIndex;
    }
    
    private bool CheckStabilityCriteria()
    {
      return true;
    }
  }
}
