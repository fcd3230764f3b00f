/*
 * Talks to a logging sonde through ModBusKom.RTUWriteRead, which takes a numeric function code and
 * a payload string whose chars each carry one byte. It checks each reply by its exact length and
 * caches what it reads in public fields: parameter setups, packed slave variables, log status per
 * file, log file setups and raw downloaded scans. Log file calls depend on cached status, because
 * GetLogFileHandleFromIndex returns 0 until GetLogStatus(0) has succeeded, and the converters read
 * RawMsgLines, which DownloadLogFile fills. The class also formats dates, times and numbers from
 * globalOptions, filters parameter handles by preferred units and saves per-parameter stability
 * settings in a text file.
 */
namespace Hydras3LTPocket
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// One instance holds the whole cached device state. Most arrays are indexed by device numbers
    /// that start at 1, so slot 0 is left empty by the shown code.
    /// </summary>
    public class TSelvenorSonde
    {
        /// <summary>
        /// ProgressMin and ProgressMax are fractions of the overall progress (0 to 1).
        /// DisplayStatus maps its own 0-100 percent into this window, so several loading steps can
        /// share one progress display.
        /// </summary>
        private double ProgressMin = 0.0;
        private double ProgressMax = 1.0;
        /// <summary>
        /// Cleared when DownloadLogFile starts and checked after each scan. The UI can set it
        /// during the Application.DoEvents call inside that loop to stop the download early.
        /// </summary>
        public bool cancelLogFileDownload;
        public DialogResult dialogResult;
        public char DateFormat;
        public bool DriverInformationLoaded;
        /// <summary>
        /// Seven slots so that driver slot numbers up to 6 can be used directly as indexes.
        /// </summary>
        public string[] DriverInformation1 = new string[7];
        public string[] DriverInformation2 = new string[7];
        public TGlobalOptions globalOptions;
        public bool IsConnected;
        public char LogDateTimeDelemiterEnable;
        /// <summary>
        /// Filled by log file number starting at 1. GetLogFileSetup rejects 0, and a fresh record
        /// replaces the old one on each read.
        /// </summary>
        public TLogFileSetupRec[] LogFileSetups = new TLogFileSetupRec[10];
        public bool LogStatusLoaded;
        public int LogStatusFileSetupCount;
        /// <summary>
        /// Filled by GetLogStatus for file numbers 1 to 9. File number 0 is the overall status,
        /// which goes into LogStatus instead.
        /// </summary>
        public TLogStatusFileRec[] LogStatusFiles = new TLogStatusFileRec[10];
        public byte LoginLevel;
        public TModBusKom ModBusKom;
        /// <summary>
        /// Count of entries packed into SlaveVariables from index 1. Only GetAllSlaveVariableSetups
        /// sets it, and lookups scan 1 to VariableCount.
        /// </summary>
        private uint VariableCount;
        public System.Collections.ArrayList Parameters;
        /// <summary>
        /// Set by GetAllParameterSetups from the device's reply. It can be -1 when that reply has
        /// the wrong length. GetAllParametersData uses it to work out the expected reply length.
        /// </summary>
        private int ParameterCount;
        public System.Collections.ArrayList ParameterDisplay;
        /// <summary>
        /// Indexes 1 to 3 hold the three passwords read by GetPasswords. Index 0 is not used.
        /// </summary>
        public string[] Passwords = new string[4];
        /// <summary>
        /// One raw reply per downloaded scan, in download order. GetLogFileDataForParams,
        /// GetLogFileDataAsMemoryDB and GetLogFileAsArrayList all read it.
        /// </summary>
        public string[] RawMsgLines;
        public byte selectedHandle;
        public System.Collections.ArrayList selectedHandleList;
        public DisplayStatusCallback DispStatus;
        public bool StabilityConfigLoaded;
        public int StabilityCurrSamplesCount;
        public int StabilityMaxSampleCount;
        public TLogStatusRec LogStatus;
        /// <summary>
        /// 21 slots so that indexes 1 to 20 can be used. GetSlaveVariablesInstalled caps the count
        /// at 20.
        /// </summary>
        public TSlaveVariableSetupRec[] SlaveVariables = new TSlaveVariableSetupRec[20 + 1];

/// <summary>
/// Windows CE API that resets the system idle timer, so the device does not suspend during long
/// transfers.
/// </summary>
[DllImport("coredll.dll")]
public static extern void SystemIdleTimerReset();

        /// <summary>
        /// globalOptions must be created before ModBusKom, because the port number comes from
        /// globalOptions.COM_Nr.
        /// </summary>
        public TSelvenorSonde()
        {
            this.IsConnected = false;
            this.globalOptions = new TGlobalOptions();
            this.globalOptions.WritePathToRegistry();
            this.ModBusKom = new TModBusKom(this.globalOptions.COM_Nr, 
                                            null);
            this.Parameters = new System.Collections.ArrayList();
            this.ParameterDisplay = new System.Collections.ArrayList();
            this.selectedHandleList = new System.Collections.ArrayList();
            this.LogStatus = new TLogStatusRec();
            this.LogStatusLoaded = false;
            this.LogStatusFileSetupCount = 0;
            this.StabilityConfigLoaded = false;
        }


        /// <summary>
        /// Called from DownloadLogFile every ten scans so the handheld stays awake during a long
        /// download.
        /// </summary>
        public void ResetIdleTimer()
        {
            SystemIdleTimerReset();
        }

        /// <summary>
        /// The level char is sent as its code point. The password is padded with NUL chars to at
        /// least 9 chars, but a longer password is sent unshortened. Any non-empty reply counts as
        /// success, and the stored passwords are then re-read into Passwords.
        /// </summary>
        public bool Login(char Level, string Password)
        {
            string s;
            byte l;

            l = (byte)Level;
            while (Password.Length < 9)
            {
                Password = Password + System.Convert.ToChar(0);             
            }
            s = ModBusKom.Login(ref l, Password);
            if (s != "")
            {
                GetPasswords();
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Logout()
        {
            ModBusKom.Logout();
        }

        /// <summary>
        /// Function 67 returns 32 chars holding three 9-char password fields, which start at
        /// offsets 3, 12 and 21. Passwords keeps its old contents when the reply has any other
        /// length.
        /// </summary>
        public bool GetPasswords()
        {
            string s;
            bool Result;
            int pc;
            int i;

            Result = false;
            s = ModBusKom.RTUWriteRead(67, "");
            if (s.Length == 32)
            {
                // Field start is 3 + 9 * (pc - 1). For pc = 2 that is 12, and chars 12 to 20 are
                // copied until the first NUL.
                for (pc = 1; pc <= 3; pc++)
                {
                    if (s[3 + 9 * (pc - 1)] == 0)
                    {
                        Passwords[pc] = "";
                    }
                    else
                    {
                        Passwords[pc] = "";
                        for (i = 0; i <= 8; i++)
                        {
                            if (s[3 + 9 * (pc - 1) + i] ==
                                0)
                            {
                                break;
                            }
                            else
                            {
                                Passwords[pc] = 
                                    Passwords[pc] + s[3 + 9 * (pc - 1) + i];
                            }
                        }
                    }
                }
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// Sends the password number as one char followed by Passwords[PasswordNr] padded with NUL
        /// to 9 chars (function 68). A 15-char reply means the device accepted it.
        /// </summary>
        public bool StorePassword(byte PasswordNr)
        {
            string s;

            s = 
                    (char)PasswordNr + 
                    Passwords[PasswordNr].PadRight(9, '\0');
                s = ModBusKom.RTUWriteRead(68, s);
            return s.Length == 15;
        }

        public void SetProgressRange(float min, float max)
        {
            ProgressMin = min;
            ProgressMax = max;
        }

        /// <summary>
        /// Rescales percent into the ProgressMin..ProgressMax window. With min 0.5, max 1.0 and
        /// percent 40, it reports 100 * (0.5 + 0.5 * 0.4) = 70. Nothing is reported when no
        /// DispStatus callback is set.
        /// </summary>
        private void DisplayStatus(string s, byte percent)
        {
            if (this.DispStatus != null)
            {
                percent = (byte)Math.Round(100.0 * 
                                           (ProgressMin + (ProgressMax-ProgressMin)*(percent/100.0)));
                this.DispStatus(s, percent);
            }
        }

        /// <summary>
        /// Function 72 with parameter number 0 asks for the count of installed parameters, which
        /// sits in char 4 of a 7-char reply. It returns -1 for a reply of another length and 0 for
        /// counts above 100.
        /// </summary>
        public int GetParametersInstalled()
        {
            string s;
            int result = -1;

            s = ModBusKom.RTUWriteRead(72, 
                                       System.Convert.ToChar(0).ToString());
            if (s.Length == 7)
            {
                result = s[4];
                if (result > 100)
                {
                    result = 0;
                }
            }
            return result;

        }

        /// <summary>
        /// Rebuilds Parameters from scratch by reading each parameter setup 1..N. Parameters whose
        /// read fails are left out, so Parameters.Count can be smaller than ParameterCount.
        /// </summary>
        public void GetAllParameterSetups()
        {
            TParameterSetup paramSetup;
            int j;

            Parameters.Clear();
            // A result of -1 or 0 skips the loop and leaves Parameters empty.
            ParameterCount = GetParametersInstalled();
            if (ParameterCount > 0)
            {
                 for (j = 1; j <= ParameterCount; j++)
                {
                    paramSetup = GetParametersSetup(j);
                    if (paramSetup != null)
                    {
                        paramSetup.VariableCount = 0;
                        // VariableCount is kept only when it lies between 1 and 20. Any other
                        // value, including a failed query, is stored as 0.
                        paramSetup.VariableCount = paramSetup.GetVariablesInstalled();
                        if ((paramSetup.VariableCount < 1) || (paramSetup.VariableCount > 20))
                        {
                            paramSetup.VariableCount = 0;
                        }
                        paramSetup.CalibValCount = paramSetup.GetCalibValsInstalled();
                        Parameters.Add(paramSetup);
                        // Progress uses integer division. For j = 2 of 3 parameters it reports 200
                        // / 3 = 66 percent before rescaling in DisplayStatus.
                        this.DisplayStatus(paramSetup.Setup.FullName,(byte)Math.Round((double)(j * 
                                                              100 / ParameterCount)));
                    }
                }
            }
        }

        /// <summary>
        /// Function 72 with a parameter number from 1 returns a 110-char setup record. It returns
        /// null for any other reply length. SondeParent is set so the setup can query the device
        /// for its own variables and calibration values.
        /// </summary>
        public TParameterSetup GetParametersSetup(int ParamNr)
        {
            TParameterSetup Result = null;
            string s;

			s = ModBusKom.RTUWriteRead(72, System.Convert.ToChar(ParamNr).ToString());
		  	if (s.Length == 110)
			{
			   Result = new TParameterSetup();
			   Result.SondeParent = this;
			   Result.Setup.ReadFromString(s);
			}

            return Result;
        }
        /// <summary>
        /// Returns null when no parameter has the handle.
        /// </summary>
        public TParameterSetup GetParameterSetupByHandle(
            ushort Hndl)
        {
            int i;
            TParameterSetup Result = null;

            // Linear search over the cached Parameters list, so GetAllParameterSetups must have
            // run first.
            for (i = 0; i < Parameters.Count; i++)
            {                     
                Result = Parameters[i] as TParameterSetup;
                if (Result.Setup.Handle == Hndl)
                {
                    return Result;
                }
            }
            return null;
        }

        /// <summary>
        /// Function 103 reads the list of displayed parameters. Char 2 holds the count, and one
        /// byte per entry follows from char 3. Only replies of 5 to 19 chars are accepted. On any
        /// other length the list stays cleared and false is returned.
        /// </summary>
        public bool GetParameterDisplay()
        {
            byte l;
            string s;
            bool result;

            result = false;
            ParameterDisplay.Clear();
            s = ModBusKom.RTUWriteRead(103, "");
            l = (byte)s.Length;
            if ((l >= 5) && (l <= 19))
            {
                byte numParams;
                byte i;

                numParams = 
                    System.Convert.ToByte(s[2]);
                for (i = 1; i <= numParams; i++)
                {
                    ParameterDisplay.Add(
                    System.Convert.ToByte(s[i+2]));
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Sends every ParameterDisplay entry as one char on function 103, in the same layout
        /// GetParameterDisplay reads. A 5-char reply means success. An empty list sends an empty
        /// payload.
        /// </summary>
        public bool SetParameterDisplay()
        {
            int i;
            string msg;

            msg = "";
            for (i = 0; i < ParameterDisplay.Count; i++)
            {
                msg = msg + System.Convert.ToChar(ParameterDisplay[i]);
            }
            msg = ModBusKom.RTUWriteRead(103, msg);
            return msg.Length == 5;
        }

        /// <summary>
        /// Function 70 with variable number 0 returns the slave variable count in char 4 of a
        /// 7-char reply. Counts above 20 are capped at 20 to fit SlaveVariables, and -1 means the
        /// reply had the wrong length.
        /// </summary>
        public int GetSlaveVariablesInstalled()
        {
            string s;
            int result = -1;

            s = ModBusKom.RTUWriteRead(70, 
                                       System.Convert.ToChar(0).ToString());
            if (s.Length == 7)
            {
                result = s[4];
                if (result > 20)
                {
                    result = 20;
                }
            }
            return result;
        }




        /// <summary>
        /// A SlaveAddress of 0 marks a failed read. It is set before the request and overwritten
        /// only when a 256-char record arrives, and GetAllSlaveVariableSetups relies on this
        /// marker.
        /// </summary>
        public TSlaveVariableSetupRec GetSlaveVariablesSetup(
                           byte VarNr)
        {
            TSlaveVariableSetupRec Result;
            string s;

            Result = new TSlaveVariableSetupRec();
            Result.SlaveAddress = 0;
            s = ModBusKom.RTUWriteRead(70, 
                                       System.Convert.ToChar(VarNr).ToString());
            if (s.Length == 256)
            {
                Result.ReadFromString(s);
            }
            return Result;
        }

        /// <summary>
        /// Only variables that were read successfully are stored, one after another from index 1,
        /// so VariableCount, the count used for lookups, covers all of them.
        /// </summary>
        public void GetAllSlaveVariableSetups()
        {
            int numSlaveVars;
            TSlaveVariableSetupRec slaveVar;
            byte VarNr;

            slaveVar = new TSlaveVariableSetupRec();
            this.VariableCount = 0;
            // A result of -1 or 0 leaves VariableCount at 0, which empties every later lookup.
            numSlaveVars = GetSlaveVariablesInstalled();
            if (numSlaveVars > 0)
            {
                for (VarNr = 1; VarNr <= numSlaveVars; VarNr++)
                {
                    slaveVar = GetSlaveVariablesSetup(VarNr);
                    // Failed reads are skipped without leaving a gap, so the array index can
                    // differ from the device variable number once any read has failed.
                    if (slaveVar.SlaveAddress != 0)
                    {
                        this.VariableCount++;
                        this.SlaveVariables[this.VariableCount] = slaveVar;
                        this.DisplayStatus(slaveVar.FullName,
                                           (byte)Math.Round((double)(VarNr * 
                                                 100 / numSlaveVars)));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the 1-based index of the first cached variable with a matching AbbrevName, or 0
        /// when none matches. An empty Units matches any units, and a non-empty one must match
        /// exactly.
        /// </summary>
        public int GetSlaveVariablesIndexFromArray(
                         string AbbrevName, string Units)
        {
            string s;
            int Result = 0;

            for (int i = 1; i <= this.VariableCount; i++)
            {
                s = this.SlaveVariables[i].AbbrevName;
                if (s == AbbrevName)
                {
                    if (Units.Length == 0)
                    {
                        Result = i;
                        break;
                    }
                    else
                    {
                        s = this.SlaveVariables[i].Units;
                        if (s == Units)
                        {
                            Result = i;
                            break;
                        }
                    }
                }
            }
            return Result;
        }


        /// <summary>
        /// Get the value of a certain variable
        /// </summary>
        /// <param name="AbbrevName">The name of the variable</param>
        /// <param name="Units">The units of the variable</param>
        /// <returns></returns>
        public TSondeValue GetSlaveVariableValue(string AbbrevName, string Units)
        {
            // Index 0 means not found, so null is returned.
            int i = GetSlaveVariablesIndexFromArray(AbbrevName, Units);
            if (i > 0)
            {
                return this.SlaveVariables[i].CurrentValue;
            }
            return null;
        }        




        /// <summary>
        /// Sets the slave variable value
        /// </summary>
        /// <param name="AbbrevName"></param>
        /// <param name="Units"></param>
        /// <param name="Value"></param>
        public void SetSlaveVariableValue(string AbbrevName,
                                          string Units,
                                          TSondeValue Value)
        {
            int slaveVariablesIndex = GetSlaveVariablesIndexFromArray(AbbrevName, Units);
            if (slaveVariablesIndex > 0)
            {
                // Changes only the cached copy. StoreSlaveVariablesSetup sends the value to the
                // device.
                Value.CopyTo(this.SlaveVariables[slaveVariablesIndex].CurrentValue);
            }
        }


        /// <summary>
        /// Sends one cached slave variable on function 71 as a 9-char name, 9-char units (both
        /// NUL-padded) and the value's AsString bytes. A 23-char reply means the device took it.
        /// </summary>
        public bool StoreSlaveVariablesSetup(int ArrayIdx)
        {
            TSlaveVariableSetupRec slaveVar;
            string s;

            s = "";
            slaveVar = SlaveVariables[ArrayIdx];
            s = slaveVar.AbbrevName.PadRight(9,'\0') + 
                slaveVar.Units.PadRight(9,'\0') + 
                slaveVar.CurrentValue.AsString;
            s = ModBusKom.RTUWriteRead(71, s);
            return s.Length == 23;
        }

        public void GetAllLogStatus()
        {
            int i;

            // The overall status (file 0) must be read first, because it provides
            // LoggingFilesCount, which bounds the per-file loop.
            GetLogStatus(0);
            for (i = 1; i <= LogStatus.LoggingFilesCount; i++)
            {
                GetLogStatus(i);
            }
        }

        /// <summary>
        /// File 0 reads a 37-char overall status and marks LogStatusLoaded, which
        /// GetLogFileHandleFromIndex and GetLogFileIndexFromHandle check. Other numbers read a
        /// 55-char per-file record. The result is false when the reply length does not match, and
        /// the cache keeps its old contents.
        /// </summary>
        public bool GetLogStatus(int FileNr)
        {
            string s;
            bool Result = false;

            if (FileNr == 0)
            {
                s = ModBusKom.RTUWriteRead(78, System.Convert.ToChar(0).ToString());
                if (s.Length == 37)
                {
	                LogStatus.ReadFromString(s);
                    LogStatusFileSetupCount = 
                        LogStatus.LoggingFilesCount;
                    Result = true;
                    LogStatusLoaded = true;
                }
            }
            else
            {
                // Numbers above 9 are clamped to 9, the last usable slot of LogStatusFiles.
                if (FileNr > 9)
                {
                    FileNr = 9;
                }
                s = ModBusKom.RTUWriteRead(78, 
                                           System.Convert.ToChar(FileNr).ToString());
                if (s.Length == 55)
                {
                    // The record is created once and then reused, so later reads overwrite it in
                    // place.
                    if (LogStatusFiles[FileNr] == null)
                    {
                        LogStatusFiles[FileNr] = new TLogStatusFileRec();
                    }
                    LogStatusFiles[FileNr].ReadFromString(s);
                    // The device sends file names in an 8-bit encoding, which is converted here
                    // for display. SetLogFileCreateFile and SetLogFileEraseFile convert names back
                    // before sending them.
                    LogStatusFiles[FileNr].FileName = 
                        globalOptions.EightBitToUnicode(LogStatusFiles[FileNr].FileName);
                    Result = true;
                }
            }
            return Result;
        }

        /// <summary>
        /// Reads the setup of one log file using the handle and counts cached in LogStatusFiles, so
        /// GetLogStatus for that file must have succeeded first. Each function 79 request is the
        /// handle, a kind byte (0 for a setup variable, 1 for a parameter) and a 1-based index. The
        /// result is false only for file number 0. Failed items are skipped without failing the
        /// call.
        /// </summary>
        public bool GetLogFileSetup(byte FileNr, bool VariablesOnly)
        {
            string s;
            byte FileHandle;
            int VariableCount;
            int ParameterCount;
            int TotalCount;
            int i;

            if (FileNr <= 0)
            {
                return false;
            }
            LogFileSetups[FileNr] = new TLogFileSetupRec();
            FileHandle = 
                        LogStatusFiles[FileNr].FileHandle;
            VariableCount = LogStatusFiles[FileNr].NoSetupVars;
            // At most 9 setup variables and 40 parameters are read, whatever counts the status
            // reports.
            if (VariableCount > 9)
            {
                VariableCount = 9;
            }
            ParameterCount = LogStatusFiles[FileNr].NoParameters;
            if (ParameterCount > 40)
            {
                ParameterCount = 40;
            }
            TotalCount = VariableCount + ParameterCount;
            LogFileSetups[FileNr].LogFileSetupVariableCount = 0;
            for (i = 1; i <= VariableCount; i++)
            {
                // Setup variables come back as 256-char records and parameters as 112-char
                // records. Other lengths leave that slot empty and uncounted.
                s = ModBusKom.RTUWriteRead(79, 
                                           System.Convert.ToChar(FileHandle).ToString() +
                                           System.Convert.ToChar(0) + 
                                           System.Convert.ToChar(i)
                                           );
                if (s.Length == 256)
                {
                    LogFileSetups[FileNr].Variables[i] = 
                            new TLogFileSetupVariableRec();
                    LogFileSetups[FileNr].Variables[i].ReadFromString(s);
                    LogFileSetups[FileNr].LogFileSetupVariableCount++;
                    this.DisplayStatus(this.LogStatusFiles[FileNr].FileName, 
                                            (byte)Math.Round((double)((i)*100 / TotalCount )));
                }
            }
            
            LogFileSetups[FileNr].LogFileSetupParameterCount = 0;
            // Loaded is set only after a full read that includes parameters. A variables-only read
            // leaves it false, so DownloadLogFile will read the setup again.
            if (!VariablesOnly)
            {
                for (i = 1; i <= ParameterCount; i++)
                {
                    s = ModBusKom.RTUWriteRead(79,
                                               System.Convert.ToChar(FileHandle).ToString() + 
                                               System.Convert.ToChar(1) +
                                               System.Convert.ToChar(i)
                                               );
                    if (s.Length == 112)
                    {
                        LogFileSetups[FileNr].Parameters[i] = new TLogFileSetupParameterRec();
                        LogFileSetups[FileNr].Parameters[i].ReadFromString(s);
                        LogFileSetups[FileNr].LogFileSetupParameterCount++;
                        this.DisplayStatus(this.LogStatusFiles[FileNr].FileName, 
                                           (byte)Math.Round((double)((VariableCount+i)*100 / TotalCount )));
                    }
                }
                LogFileSetups[FileNr].Loaded = true;
            }
            else
            {
                LogFileSetups[FileNr].Loaded = false;
            }
            return true;
        }

        /// <summary>
        /// Subcommand 0 of function 80 creates a file of the given type. The trimmed, 8-bit name is
        /// padded with NUL to 33 chars. On a 7-char reply every cached log status and setup is
        /// marked stale, because file numbering and handles may have changed.
        /// </summary>
        public bool SetLogFileCreateFile(byte type, string newFileName)
        {
            string s;
            bool Result = false;

            s = ModBusKom.RTUWriteRead(80,
                                       System.Convert.ToChar(0).ToString() +
                                       System.Convert.ToChar(type).ToString() +
                                       globalOptions.UnicodeToEightBit(newFileName)
                                                .Trim().PadRight(33, 
                                                        System.Convert.ToChar(0)));
            if (s.Length == 7)
            {
                Result = true;
                LogStatusLoaded = false;
                LogStatusFileSetupCount = 0;
                for (int i = 0; i < 10; i++)
                {
                    if (LogFileSetups[i] != null)
                    {
                        LogFileSetups[i].Loaded = false;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Does nothing and returns false unless log status has been loaded, since the handle and
        /// name come from the cache. The request on function 82 is the handle followed by the 8-bit
        /// file name, NUL-padded so the whole payload is 33 chars. A 6-char reply means success and
        /// invalidates the caches.
        /// </summary>
        public bool SetLogFileEraseFile(byte FileNr)
        {
            string s;
            bool Result = false;

            if (this.LogStatusFileSetupCount == 0)
            {
                return Result;
            }
            s = System.Convert.ToChar(GetLogFileHandleFromIndex(FileNr)).ToString();
            s = s + globalOptions.UnicodeToEightBit(LogStatusFiles[FileNr].FileName);
            while (s.Length < 33)
            {
                s = s + System.Convert.ToChar(0);
            }
            s = ModBusKom.RTUWriteRead(82, s);
            if (s.Length == 6)
            {
                Result = true;
                LogStatusLoaded = false;
                LogStatusFileSetupCount = 0;               
                for (int i = 1; i < 10; i++)
                {
                    if (LogFileSetups[i] != null)
                    {
                        LogFileSetups[i].Loaded = false;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Subcommand 1 of function 80 followed by the cached handle for FileNr. A 7-char reply
        /// means success.
        /// </summary>
        public bool SetLogFileEnableFile(byte FileNr)
        {
            string s;

            s = ModBusKom.RTUWriteRead(80,
                                       System.Convert.ToChar(1).ToString() + 
                                       System.Convert.ToChar(GetLogFileHandleFromIndex(FileNr)));
            return s.Length == 7;
        }

        /// <summary>
        /// Subcommand 2 of function 80, with the same layout and reply check as
        /// SetLogFileEnableFile.
        /// </summary>
        public bool SetLogFileDisableFile(byte FileNr)
        {
            string s;

            s = ModBusKom.RTUWriteRead(80,
                                       System.Convert.ToChar(2).ToString() + 
                                       System.Convert.ToChar(GetLogFileHandleFromIndex(FileNr)));
            return s.Length == 7;
        }

        /// <summary>
        /// Subcommand 3 of function 80. The payload is the handle, the 9-char name, the 9-char
        /// units taken from the cached setup variable and 16 raw value bytes from its CurrentValue.
        /// The setup must already be cached with GetLogFileSetup, and a 25-char reply means
        /// success.
        /// </summary>
        public bool SetLogFileChangeSetupVariable(int FileNr, string AbbrevName, string Units)
        {
            int VarIdx;
            int i;
            string s;

            VarIdx = LogFileSetups[FileNr].GetLogFileVariableIndexFromArray(AbbrevName, Units);
            s = System.Convert.ToChar(GetLogFileHandleFromIndex(FileNr)) +
                                       AbbrevName.PadRight(9, 
                                                  System.Convert.ToChar(0)) +
                                       LogFileSetups[FileNr].Variables[VarIdx].Units.PadRight(9, 
                                                  System.Convert.ToChar(0));
            for (i = 0; i < 16; i++)
            {
                s = s + System.Convert.ToChar(LogFileSetups[FileNr].Variables[VarIdx].CurrentValue.ByteArray[i]);
            }
            s = ModBusKom.RTUWriteRead(80,
                                       System.Convert.ToChar(3) + s);
            return s.Length == 25;
        }

        /// <summary>
        /// Subcommand 4 of function 80 sends the file handle and then the 16-bit parameter handle,
        /// low byte first. Handle 300 is sent as 44 and then 1. A 9-char reply means success.
        /// </summary>
        public bool SetLogFileAddParameter(int FileNr, ushort ParamHandle)
        {
            string s;
            byte HandleHiByte;
            byte HandleLoByte;

            HandleHiByte = System.Convert.ToByte(ParamHandle / 256);
            HandleLoByte = System.Convert.ToByte(ParamHandle & 255);
            s = ModBusKom.RTUWriteRead(80, 
                                       System.Convert.ToChar(4).ToString() +
                                       System.Convert.ToChar(GetLogFileHandleFromIndex(FileNr)) +
                                       System.Convert.ToChar(HandleLoByte) +
                                       System.Convert.ToChar(HandleHiByte));
            return s.Length == 9;
        }

        /// <summary>
        /// Subcommand 5 of function 80, laid out like SetLogFileAddParameter.
        /// </summary>
        public bool SetLogFileDeleteParameter(int FileNr, ushort ParamHandle)
        {
            string s;
            byte HandleHiByte;
            byte HandleLoByte;

            HandleHiByte = System.Convert.ToByte(ParamHandle / 256);
            HandleLoByte = System.Convert.ToByte(ParamHandle & 255);
            s = ModBusKom.RTUWriteRead(80, 
                                       System.Convert.ToChar(5).ToString() +
                                       System.Convert.ToChar(GetLogFileHandleFromIndex(FileNr)) +
                                       System.Convert.ToChar(HandleLoByte) +
                                       System.Convert.ToChar(HandleHiByte)
                                       );
            return s.Length == 9;
        }

        /// <summary>
        /// Returns 0 when the index is outside 1..9 or the log status is not loaded. Requests built
        /// with that 0 then carry handle 0.
        /// </summary>
        public byte GetLogFileHandleFromIndex(int ArrayIdx)
        {
            byte Result = 0;

            if ((ArrayIdx > 0) && (ArrayIdx < 10) && (LogStatusLoaded))
            {
                Result = LogStatusFiles[ArrayIdx].FileHandle;
            }
            return Result;
        }

        /// <summary>
        /// Reverse lookup over files 1 to LogStatusFileSetupCount. It returns 0 when the status is
        /// not loaded or no file has the handle.
        /// </summary>
        public byte GetLogFileIndexFromHandle(byte FileHandle)
        {
            byte Result = 0;

            if (LogStatusLoaded)
            {
                for (byte i = 1; i <= LogStatusFileSetupCount; i++)
                {
                    if (FileHandle == LogStatusFiles[i].FileHandle)
                    {
                        Result = i;
                        break;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Asks the device, through subcommand 1 of function 81, for the scan number that belongs
        /// to a time. The result is -1 when the reply is not 15 chars long or bit 128 of char 6 is
        /// clear.
        /// </summary>
        public int GetLogFileScanNr(byte FileNr, DateTime ScanDT)
        {
            int unixT;
            int Result = -1;
            byte HiWord_Hi, HiWord_Lo, LoWord_Hi, LoWord_Lo;
            string s;

            // The 32-bit time is split into bytes that are sent low word first, low byte first,
            // and then the high word with its high byte before its low byte. For 0x12345678 the
            // payload is 1, handle, 0x78, 0x56, 0x12, 0x34.
            unixT = ToolClass.DateTimeToUnixTime(ScanDT);
            LoWord_Hi = System.Convert.ToByte((unixT & 65535) >> 8);
            LoWord_Lo = System.Convert.ToByte(unixT & 255);
            HiWord_Hi = System.Convert.ToByte(unixT >> 16 >> 8);
            HiWord_Lo = System.Convert.ToByte(unixT >> 16 & 255);
            byte[] array = new byte[6];
            array[0] = 1;
            array[1] = GetLogFileHandleFromIndex(FileNr);
            array[2] = LoWord_Lo;
            array[3] = LoWord_Hi;
            array[4] = HiWord_Hi;
            array[5] = HiWord_Lo;
            s = ChrArrStr(array);
			s = ModBusKom.RTUWriteRead(81, s);
            // The scan number is a 24-bit value with its most significant byte in char 7. Chars 7,
            // 8 and 9 of 0x00, 0x01, 0x02 give 258.
            if ((s.Length == 15) && ((System.Convert.ToByte(s[6]) & 128) > 0))
            {
                Result = System.Convert.ToByte(s[9]) + 
                         System.Convert.ToByte(s[8]) * 256 + 
                         System.Convert.ToByte(s[7]) * 65536;
            }
            return Result;
        }

        /// <summary>
        /// Reads scans one at a time into RawMsgLines. StartScan and EndScan both 0 means the whole
        /// file. Otherwise the range is inclusive, so 5 to 9 gives 5 scans. It returns true only
        /// when the number of iterations equals the expected scan count, so a stopped, cancelled or
        /// failed run returns false.
        /// </summary>
        public bool DownloadLogFile(byte FileNr, ProgressBar progressBar, int StartScan, int EndScan)
        {
            int numScans;
            int numScansToDownload;
            bool downloadAll;
            int ParameterCount;
            byte FileHandle;
            int scanNr;
            string s;
            byte ScanNrHiByte, ScanNrLoByte, ScanNrHiHiByte;
            int msg96BytesLength;
            int scanLength;
            int i;

            downloadAll = (StartScan == 0) && (EndScan == 0); //Download all File
            this.cancelLogFileDownload = false;
            // Loads the full setup when it is not cached yet, because the expected scan length
            // depends on the parameter count.
            if (!LogFileSetups[FileNr].Loaded)
            {
                GetLogFileSetup(FileNr, false);
            }
            ParameterCount = LogFileSetups[FileNr].LogFileSetupParameterCount;
            FileHandle = GetLogFileHandleFromIndex(FileNr);
            scanNr = 0;
            numScans = (int)LogStatusFiles[FileNr].FileSizeScans;
            if (downloadAll)
            {
                numScansToDownload = numScans;
            }
            else
            {
                // An EndScan of 0 with a non-zero StartScan still sizes the array from this
                // formula. The loop below treats that EndScan as the end of the file.
                numScansToDownload = EndScan - StartScan + 1;
            }
            RawMsgLines = new string[numScansToDownload];
            if ((numScans > 0) && (scanNr < 0) || (scanNr == 65536))
            {
                scanNr = 0;
            }
            // A scan reply carries 11 header chars plus 5 chars (an attribute byte and 4 value
            // bytes) for a time slot and for each parameter. With 3 parameters that is 11 + 4 * 5
            // = 31 chars.
            scanLength = 11 + (1 + ParameterCount) * 5;
            if (StartScan > 0)
            {
                scanNr = StartScan;
            }
            if (EndScan == 0)
            {
                EndScan = numScans;
            }
            i = 0;
            // Stops at EndScan, at the last scan of the file (numScans - 1), or once scanNr has
            // gone negative after an error.
            while ((scanNr >= 0) && (scanNr <= EndScan) && (scanNr <= (numScans - 1)))
            {
                // The scan number is sent as 24 bits, low byte first, after subcommand 0 and the
                // file handle.
                ScanNrHiByte = System.Convert.ToByte((scanNr & 65535) >> 8);
                ScanNrLoByte = System.Convert.ToByte(scanNr & 255);
                ScanNrHiHiByte = System.Convert.ToByte(scanNr >> 16 & 255);


                msg96BytesLength = 96;

                byte[] array = new byte[6];
                array[0] = 0;
                array[1] = FileHandle;
                array[2] = ScanNrLoByte;
                array[3] = ScanNrHiByte;
                array[4] = ScanNrHiHiByte;
                array[5] = 128;
                s = ModBusKom.RTUWriteRead(81, ChrArrStr(array));
                // Accepts either a 96-char reply, which GetLogFileAsArrayList can show as a text
                // line, or a normal scan of scanLength chars.
                if ((s.Length == msg96BytesLength) || (s.Length == scanLength))
                {
                    RawMsgLines[i] = s;
                    if (progressBar != null)
                    {
                        progressBar.Value = (int)Math.Round((double)(scanNr * 100 / numScans));
                    }
                }
                else
                {
                    // Set to -2 so that the increment below leaves -1 and the loop condition ends
                    // the download.
                    scanNr = -2;
                }
                scanNr++;
                i++;
                // After the increment this matches scans 1, 11, 21 and so on, resetting the idle
                // timer once every ten requests.
                if ((scanNr % 10) == 1)
                {
                    ResetIdleTimer();
                }
                // Lets the UI repaint and handle input, which is how cancelLogFileDownload can
                // become true during the loop.
                Application.DoEvents();
                if (this.cancelLogFileDownload)
                {
                    break;
                }
            }
            return (i == numScansToDownload);
        }

        /// <summary>
        /// Builds a DateTime format pattern from the HL_year_digits, HL_date_separator and
        /// HL_date_order options. Order 2 with 2-digit years and separator 3 gives "dd.MM.yy".
        /// Unknown separator codes fall back to "/", and unknown orders fall back to "yyyy/MM/dd".
        /// </summary>
        public string GetSelvenorDateFormat()
        {
            string yearFormat;
            string Result;
            string pattern;
            string separator;
            int i;

            Result = "";
            if (globalOptions.HL_year_digits == 2)
            {
                yearFormat = "yy";
            }
            else
            {
                yearFormat = "yyyy";
            }
            if (globalOptions.HL_date_separator == 0) //System
            {
                separator = System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator;
            }
            else if (globalOptions.HL_date_separator == 1) //None
            {
                separator = "";
            }
            else if (globalOptions.HL_date_separator == 2) //Slash
            {
                separator = "/";
            }
            else if (globalOptions.HL_date_separator == 3) //Dot
            {
                separator = ".";
            }
            else
            {
                separator = "/";//unknown case
            }

            // Order 0 takes the culture's short date pattern, whose own separators are replaced by
            // the configured one in the loop below.
            if (globalOptions.HL_date_order == 0) //System
            {
                pattern = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
            }
            else if (globalOptions.HL_date_order == 1)//Year Month Day
            {
                pattern = yearFormat + separator + "MM" + separator + "dd";
            }
            else if (globalOptions.HL_date_order == 2)//Day Month Year
            {
                pattern = "dd" + separator + "MM" + separator + yearFormat;
            }
            else if (globalOptions.HL_date_order == 3)//Month Day Year
            {
                pattern = "MM" + separator + "dd" + separator + yearFormat;
            }
            else //Invalid
            {
                pattern = "yyyy/MM/dd";
            }
            // Keeps d, M and y letters and turns every other char into the separator. The system
            // pattern "M/d/yyyy" with "." becomes "M.d.yyyy", and with no separator it becomes
            // "Mdyyyy".
            for (i = 0; i < pattern.Length; i++)
            {
                if ((pattern[i] == 'd') || (pattern[i] == 'M') || (pattern[i] == 'y'))
                {
                    Result = Result + pattern[i];
                }
                else
                {
                    Result += separator;
                }
            }
            return Result;
        }


        /// <summary>
        /// Produces a date made only of digits and the configured separator. The separator is
        /// recomputed here the same way as in GetSelvenorDateFormat.
        /// </summary>
        public string FormatSelvenorDateString(DateTime DT)
        {
            string tmpC;
            string Result;
            string separator;
            int i;

            Result = "";
            tmpC = GetSelvenorDateFormat();
            if (globalOptions.HL_date_separator == 0) //System
            {
                separator = System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator;
            }
            else if (globalOptions.HL_date_separator == 1) //None
            {
                separator = "";
            }
            else if (globalOptions.HL_date_separator == 2) //Slash
            {
                separator = "/";
            }
            else if (globalOptions.HL_date_separator == 3) //Dot
            {
                separator = ".";
            }
            else
            {
                separator = "/";//unknown case
            }

            // In .NET custom formats a "/" in the pattern prints the culture's date separator, so
            // this output can contain a separator other than the configured one.
            tmpC = DT.ToString(tmpC);
            // Every non-digit is replaced by the configured separator, which makes the output
            // independent of the culture. With an empty separator only the digits remain.
            for (i = 0; i < tmpC.Length; i++)
            {
                if ((tmpC[i] >= '0') && (tmpC[i] <= '9'))
                {
                    Result = Result + tmpC[i];
                }
                else
                {
                    Result += separator;
                }
            }
            return Result;
        }




        public string FormatSelvenorTimeString(DateTime DT)
        {
            // 24-hour time. In .NET custom formats ":" prints the culture's time separator.
            return (DT.ToString("HH:mm:ss"));
        }

        /// <summary>
        /// Convert the string into the configured decimal separator
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string ForceDecSeparator(string s)
        {
            // HL_dec_sep 1 forces a point and 2 forces a comma. Any other value uses the first
            // char of the culture's decimal separator. The swap changes every "," or "." in the
            // string, so it should only be given plain numbers.
            string Result = s;
            switch (globalOptions.HL_dec_sep)
            {
                case 1: //Decimal Point (.)
                    {
                        Result = Result.Replace(",", ".");
                        break;
                    }
                case 2: //Decimal Comma (,)
                    {
                        Result = Result.Replace(".", ",");
                        break;
                    }
                default: // use regional setting
                    {
                        char dSep = 
                            System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];
                        if (dSep == '.')
                        {
                            Result = Result.Replace(",", ".");
                        }
                        else
                        {
                            Result = Result.Replace(".", ",");
                        }
                        break;
                    }
            }
            return Result;
        }


        /// <summary>
        /// Uses only bits 4 to 6 of the attribute (mask 112). Codes 16 to 96 map to a marker. Code
        /// 0, code 112 and the other bits give an empty string. Attribute 0x23 masks to 32 and
        /// gives "#".
        /// </summary>
        public string GetSelvenorErrorSymbol(byte attr)
        {
            byte mask;
            string Result;

            Result = "";
            mask = 112;
            if ((attr & mask) == 16)
            {
                Result = "N/A"; 
            }
            if ((attr & mask) == 32)
            {
                Result = "#"; 
            }
            if ((attr & mask) == 48)
            {
                Result = "?"; 
            }
            if ((attr & mask) == 64)
            {
                Result = "*"; 
            }
            if ((attr & mask) == 80)
            {
                Result = "~"; 
            }
            if ((attr & mask) == 96)
            {
                Result = "@"; 
            }
            return Result;
        }


	    /// <summary>
	    /// Takes one parameter's values out of RawMsgLines for charting. Results are stored from
	    /// index 1 of Values (row index) and Times, so both must be larger than the number of
	    /// scans. startDT, endDT, ValMin and ValMax return the ranges seen. When there are no
	    /// usable lines, these keep their MaxValue and MinValue start values and valcount is 0.
	    /// </summary>
	    public void GetLogFileDataForParams(int index, int FileNr, int ParamNr,
                                            ref float[,] Values,
                                            ref DateTime[] Times,
                                            ref int valcount,
                                            ref DateTime startDT,
                                            ref DateTime endDT,
                                            ref float[] ValMax, ref float[] ValMin)
        {
            int ParameterCount;
            DateTime tmpDT;
            char attr;
            TSondeValue val;
            int i;
            int vOfs;
            string RawMsgLine;

            valcount = 0;
            startDT = DateTime.MaxValue;
            endDT = DateTime.MinValue;
            ValMax[index] = float.MinValue;
            ValMin[index] = float.MaxValue;
            ParameterCount = LogFileSetups[FileNr].LogFileSetupParameterCount;
            val = new TSondeValue();
            for (int j = 0; j < RawMsgLines.Length; j++)
            {
                RawMsgLine = RawMsgLines[j];
                // 96-char text lines and empty entries carry no measurements and are skipped.
                if ((RawMsgLine.Length != 96) && (RawMsgLine.Length > 0))
				{
					// Chars 10 to 13 hold the scan time as a 32-bit little-endian Unix time.
					tmpDT = ToolClass.UnixTimeToDateTime(System.Convert.ToByte(RawMsgLine[10]) +
                                                     System.Convert.ToByte(RawMsgLine[11]) * 256 +
                                                     System.Convert.ToByte(RawMsgLine[12]) * 65536 +
                                                     System.Convert.ToByte(RawMsgLine[13]) * 65536 * 256);
					// Values follow at offset 15 in 5-char slots whose first char is the
					// attribute. ParamNr 2 gives vOfs 20 with value bytes 20 to 23.
					vOfs = 15 + (ParamNr - 1) * 5;
					attr = RawMsgLine[vOfs - 1];
					for (i = 0; i < 4; i++)
					{
						val.ByteArray[i] = System.Convert.ToByte(RawMsgLine[vOfs + i]);
					}
					valcount = valcount + 1;
					Values[index, valcount] = val.AsSingle;
					Times[valcount] = tmpDT;
					if (tmpDT < startDT)
					{
						startDT = tmpDT;
					}
					if (tmpDT > endDT)
					{
						endDT = tmpDT;
					}
					if (Values[index, valcount] > ValMax[index])
					{
						ValMax[index] = Values[index, valcount];
					}
					if (Values[index, valcount] < ValMin[index])
					{
						ValMin[index] = Values[index, valcount];
					}
				}
            }
        }

		/// <summary>
		/// Builds one database row per scan line, with one column per parameter in setup order.
		/// Columns are keyed by the parameter handles of the cached setup, so GetLogFileSetup must
		/// have loaded the parameters.
		/// </summary>
		public TMemoryDataBaseClass GetLogFileDataAsMemoryDB(int FileNr)
        {
            int ParameterCount;
            DateTime tmpDT;
            char attr;
            int rowCount;
            int ParamIdx;
            int i;
            TSondeValue val;
            int vOfs;
            string RawMsgLine;

            ParameterCount = LogFileSetups[FileNr].LogFileSetupParameterCount;
            
            //Setup
            System.Collections.ArrayList AllParameters = new ArrayList();
            // Parameters in a setup are numbered from 1, so column j comes from Parameters[j + 1].
            for (int j = 0; j < ParameterCount; j++)
            {
                AllParameters.Add(LogFileSetups[FileNr].Parameters[j + 1].Handle);
            }      

            //Create db
            TMemoryDataBaseClass db = new TMemoryDataBaseClass(AllParameters);
            rowCount = 0;
            val = new TSondeValue();
            for (int k = 0; k < this.RawMsgLines.Length; k++)
            {
                RawMsgLine = this.RawMsgLines[k];
                if ((RawMsgLine.Length != 96) && (RawMsgLine.Length > 0))
				{
                    for (ParamIdx = 0; ParamIdx < ParameterCount; ParamIdx++)
                    {
                        tmpDT = ToolClass.UnixTimeToDateTime(
                                            System.Convert.ToByte(RawMsgLine[10]) +
                                            System.Convert.ToByte(RawMsgLine[11]) * 256 +
                                            System.Convert.ToByte(RawMsgLine[12]) * 65536 +
                                            System.Convert.ToByte(RawMsgLine[13]) * 65536 * 256);
                        // The time is stored once per row, on the first column. Rows are
                        // zero-based, so the first scan goes to row 0.
                        if (ParamIdx == 0)
                        {
                            rowCount++;
                            db.SetTime(rowCount - 1, tmpDT);
                        }
                        // Same 5-char slot layout as in GetLogFileDataForParams, here with the
                        // attribute passed along with the value.
                        vOfs = 15 + ParamIdx * 5;
                        attr = RawMsgLine[vOfs - 1];
                        for (i = 0; i < 4; i++)
                        {
                            val.ByteArray[i] = System.Convert.ToByte(RawMsgLine[vOfs + i]);
                        }
                        db.SetValue(ParamIdx, rowCount - 1, val.AsSingle, (byte)attr);
                    }
                }
            }

            // The final row count tells the database how many rows hold data.
            db.valcount = rowCount;            
            return db;
        }


        /// <summary>
        /// Turns RawMsgLines into output lines for a text file (type 1) or a CSV file (type 2). The
        /// header comes first, then one line per text message or scan in download order. emptyFile
        /// stays true unless at least one scan line is produced.
        /// </summary>
        public ArrayList GetLogFileAsArrayList(byte FileNr, byte type, ref bool emptyFile)
        {
            /*type=1 txt file*/
            /*type=2 csv file*/
            bool firstScan;
            string RawMsgLine;
            string tmpC;
            string s;
            string symbol;
            byte attr;
            DateTime tmpDT;
            int i;
            TSondeValue val;
            int MsgLength;
            int ParameterCount;
            int vOfs;
            string dateFormat;
            ArrayList AL;
            ArrayList Result;

            emptyFile = true;
            val = new TSondeValue();
            ParameterCount = LogFileSetups[FileNr].LogFileSetupParameterCount;
            dateFormat = GetSelvenorDateFormat();
            Result = new ArrayList();
            // The header lines are added to Result here, before any scan lines.
            GetLogFileHeader(FileNr, type, Result);
            firstScan = true;
            for (int j=0; j<this.RawMsgLines.Length;j++)
            {
                RawMsgLine = this.RawMsgLines[j];
                if (RawMsgLine.Length == 96)
                {
                   // Only 96-char replies with bit 64 set in char 8 hold a text message. The
                   // others add nothing.
                   if ((System.Convert.ToByte(RawMsgLine[8]) & 64) > 0)
                    {
                        // The message sits in the 80 chars starting at 13 and ends at the first
                        // NUL.
                        tmpC = RawMsgLine.Substring(13, 80);
                        MsgLength = tmpC.IndexOf('\0');
                        if (MsgLength > -1)
                        {
                            tmpC = tmpC.Substring(0, MsgLength);
                        }
                        if (type == 2)
                        {
                            tmpC = '\"' + tmpC + '\"';
                        }
                        Result.Add(tmpC);
                    }
                }
                else if (RawMsgLine.Length > 0)
                {
                    tmpDT = ToolClass.UnixTimeToDateTime(
                                           System.Convert.ToByte(RawMsgLine[10]) +
                                           System.Convert.ToByte(RawMsgLine[11]) * 256 +
                                           System.Convert.ToByte(RawMsgLine[12]) * 65536 +
                                           System.Convert.ToByte(RawMsgLine[13]) * 65536 * 256);
                    // The text format writes the date once, above the first scan, and then times
                    // only. The CSV format repeats the date on every row.
                    if (firstScan)
                    {
                        firstScan = false;
                        if (type == 1)
                        {
                            Result.Add("Date (" + dateFormat.ToUpper() + ") : "
                                               + FormatSelvenorDateString(tmpDT));
                        }
                    }
                    tmpC = "";
                    switch (type)
                    {
                        case 1:
                            {
                                tmpC = FormatSelvenorTimeString(tmpDT) + "    ";
                                break;
                            }
                        case 2:
                            {
                                tmpC = FormatSelvenorDateString(tmpDT) + "," +
                                                   FormatSelvenorTimeString(tmpDT) + ',' +
                                                   '\"' + '\"';
                                break;
                            }
                    }
                    // Walks the 5-char value slots from offset 15: attribute at vOfs - 1, then 4
                    // value bytes, then 5 chars on to the next parameter.
                    vOfs = 15;
                    for (i = 1; i <= ParameterCount; i++)
                    {
                        attr = System.Convert.ToByte(RawMsgLine[vOfs - 1]);
                        for (int k = 0; k < 4; k++)
                        {
                            val.ByteArray[k] = System.Convert.ToByte(RawMsgLine[vOfs + k]);
                        }
                        s = val.SondeValToStr(LogFileSetups[FileNr].Parameters[i].DisplayMax).Trim();
                        if ((type == 1) || (type == 2))
                        {
                            // Files always use a decimal point, whatever the regional or
                            // configured separator.
                            s = s.Replace(',', '.');//decimal point for txt and csv
                        }
                        switch (type)
                        {
                            case 1:
                                {
                                    symbol = GetSelvenorErrorSymbol(attr);
                                    // A text column is the value right-aligned in 6 chars plus one
                                    // marker char (a space when there is none). A multi-char
                                    // marker such as "N/A" shows "-" and the marker's first char
                                    // instead of the value.
                                    if (symbol.Length == 0)
                                    {
                                        tmpC = tmpC + s.PadLeft(6, ' ') + ' ';
                                    }
                                    if (symbol.Length == 1)
                                    {
                                        tmpC = tmpC + s.PadLeft(6, ' ') + symbol;
                                    }
                                    if (symbol.Length > 1)
                                    {
                                        tmpC = tmpC + "-".PadLeft(6, ' ') + symbol[0];
                                    }
                                    break;
                                }
                            case 2:
                                {
                                    // Each parameter adds two quoted CSV cells, the value and its
                                    // marker. This matches the empty header cell after each
                                    // parameter name.
                                    tmpC = tmpC + ',' + '\"' + s.Trim() + '\"' + ',' + 
                                        '\"' + GetSelvenorErrorSymbol(attr) +
                                           '\"';
                                    break;
                                }
                        }
                        vOfs += 5;
                    }
                    Result.Add(tmpC);
                    emptyFile = false;
                }
            }
            return Result;
        }

        /// <summary>
        /// Wraps the text in double quotes for CSV header lines.
        /// </summary>
        private string AddQM(string s)
        {
            return '\"' + s + '\"';
        }

        /// <summary>
        /// Appends header lines to AL, quoting each info line for CSV. The return value is always
        /// the empty string. Type values outside 1..2 are treated as CSV. The setup variables of
        /// the file must be cached, because the start, stop, interval and warm-up values come from
        /// them.
        /// </summary>
        public string GetLogFileHeader(int FileNr, int Type, ArrayList AL)
        {
            string Result;
            int ParameterCount;
            int j;
            DateTime tmpDT;
            int VarIdx;
            string tmpC;
            string tmpL;
            string tmpD;
            string s;

            Result = "";
            tmpD = "";
            if ((Type < 1) || (Type > 2))
            {
                Type = 2; //csv default
            }
            tmpC = GetSelvenorDateFormat();
            tmpL = "HH:MM:SS";
            // The first line is the device model and serial number from the connection object.
            tmpD = ModBusKom.Model + ' ' + ModBusKom.SerialNumber; 
            s = "Log File Name : " + LogStatusFiles[FileNr].FileName.Trim();
            if (Type == 2)
            {
                AL.Add(tmpD);
                AL.Add(AddQM(s));
            }
            else
            {
                AL.Add(tmpD);
                AL.Add(s);
            }
            // SetupDT from the file status is a Unix time and is printed as date and time lines.
            tmpDT = ToolClass.UnixTimeToDateTime(LogStatusFiles[FileNr].SetupDT);
            s = "Setup Date (" + tmpC.ToUpper() + ") : " + FormatSelvenorDateString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            s = "Setup Time (" + tmpL.ToUpper() + ") : " + FormatSelvenorTimeString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            VarIdx = LogFileSetups[FileNr].GetLogFileVariableIndexFromArray("Start DT", "");
            tmpDT = ToolClass.UnixTimeToDateTime(LogFileSetups[FileNr].Variables[VarIdx].CurrentValue.AsLongInt);
            s = "Starting Date (" + tmpC.ToUpper() + ") : " + FormatSelvenorDateString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            s = "Starting Time (" + tmpL.ToUpper() + ") : " + FormatSelvenorTimeString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            VarIdx = LogFileSetups[FileNr].GetLogFileVariableIndexFromArray("Stop DT", "");
            tmpDT = ToolClass.UnixTimeToDateTime(LogFileSetups[FileNr].Variables[VarIdx].CurrentValue.AsLongInt);
            s = "Stopping Date (" + tmpC.ToUpper() + ") : " + FormatSelvenorDateString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            s = "Stopping Time (" + tmpL.ToUpper() + ") : " + FormatSelvenorTimeString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            VarIdx = LogFileSetups[FileNr].GetLogFileVariableIndexFromArray("Interval", "");
            // The interval and the warm-up values are converted like times and only their
            // time-of-day part is printed, so whole days do not show.
            tmpDT = ToolClass.UnixTimeToDateTime(LogFileSetups[FileNr].Variables[VarIdx].CurrentValue.AsLongInt);
            s = "Interval (" + tmpL.ToUpper() + ") : " + FormatSelvenorTimeString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            VarIdx = LogFileSetups[FileNr].GetLogFileVariableIndexFromArray("Sensor", "");
            tmpDT = ToolClass.UnixTimeToDateTime(LogFileSetups[FileNr].Variables[VarIdx].CurrentValue.AsLongInt);
            s = "Sensor warmup (" + tmpL.ToUpper() + ") : " + FormatSelvenorTimeString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            VarIdx = LogFileSetups[FileNr].GetLogFileVariableIndexFromArray("Circltr", "");
            tmpDT = ToolClass.UnixTimeToDateTime(LogFileSetups[FileNr].Variables[VarIdx].CurrentValue.AsLongInt);
            s = "Circltr warmup (" + tmpL.ToUpper() + ") : " + FormatSelvenorTimeString(tmpDT);
            if (Type == 2)
            {
                s = AddQM(s);
            }
            AL.Add(s);
            // Column header rows are built here. tmpD must take the "HH:MM:SS" label before the
            // loop below reuses tmpL for each parameter's units.
            if (Type == 1)
            {
                tmpC = "  Time   ";
                tmpD = tmpL;
                while (tmpD.Length < 9)
                {
                    tmpD += " ";
                }
            }
            if (Type == 2)
            {
                // The CSV header gives Date, Time and an empty cell, then name and an empty marker
                // cell per parameter, matching the data rows.
                tmpC = "\"Date\",\"Time\",\"\"";
                tmpD = '\"' + GetSelvenorDateFormat().ToUpper() + "\",\"" + tmpL.ToUpper() + "\",\"\"";
            }
            AL.Add("");
            ParameterCount = LogFileSetups[FileNr].LogFileSetupParameterCount;
            for (j = 1; j <= ParameterCount; j++)
            {
                s = LogFileSetups[FileNr].Parameters[j].AbbrevName.TrimStart().Trim();
                // Units are converted from the device's OEM char set for display.
                tmpL = ToolClass.OEMToChar(LogFileSetups[FileNr].Parameters[j].Units.TrimStart().Trim());
                if (Type == 1)
                {
                    tmpC = tmpC + s.PadLeft(7, ' ');
                    // Text columns are right-aligned in 7 chars. This matches 6 value chars plus 1
                    // marker char in the data rows.
                    tmpD = tmpD + tmpL.PadLeft(7, ' ');
                }
                if (Type == 2)
                {
                    tmpC = tmpC + ",\"" + s + "\",\"\"";
                    tmpD = tmpD + ",\"" + tmpL + "\",\"\"";
                }
            }
            AL.Add(tmpC);
            AL.Add(tmpD);
            AL.Add("");
            return Result;
        }

        /// <summary>
        /// Function 102 takes the selection char followed by three floats, amp-hours, start voltage
        /// and end voltage, as the first 4 chars of their byte form. A 6-char reply means success.
        /// </summary>
        public bool SetBatteryType(char Select, float AmpHours,
                                   float StartVoltage, float EndVoltage)
        {
            TSondeValue val;
            string s;

            val = new TSondeValue();
            s = "" + Select.ToString();
            val.AsSingle = AmpHours;
            s = s + val.AsString.Substring(0, 4);
            val.AsSingle = StartVoltage;
            s = s + val.AsString.Substring(0, 4);
            val.AsSingle = EndVoltage;
            s = s + val.AsString.Substring(0, 4);
            s = ModBusKom.RTUWriteRead(102, s);
            return s.Length == 6;
        }



        /// <summary>
        /// Turns one byte into a one-char string whose code equals the byte.
        /// </summary>
        private string ChrStr(byte b)
        {
            return System.Convert.ToChar(b).ToString();
        }

        /// <summary>
        /// Builds a payload string with one char per byte, in array order.
        /// </summary>
        private string ChrArrStr(byte[] arr)
        {
           string res = "";

           for (int i = 0; i < arr.Length; i++)
           {
               res = res + System.Convert.ToChar(arr[i]).ToString();
           }

           return res;
        }

        /// <summary>
        /// Function 77 with 0 and flag 128 returns the current values of all parameters at once.
        /// The reply must be exactly 7 + 5 * ParameterCount chars long. With 2 parameters that is
        /// 17 chars: flag at 5 and value at 6 to 9 for the first, flag at 10 and value at 11 to 14
        /// for the second.
        /// </summary>
        public bool GetAllParametersData()
        {
            bool Result;
            int l;
            string s;
            TParameterSetup param;
            int param_len;
            int i;
            int j;

            Result = false;
            // Needs ParameterCount from GetAllParameterSetups. Otherwise nothing is requested and
            // false is returned.
            if (ParameterCount > 0)
            {
                param_len = 7 + ParameterCount * 5;

                s = ModBusKom.RTUWriteRead(77,
                                           System.Convert.ToChar(0).ToString() +
                                           (char)128);
                if (s.Length == param_len)
                {
                    Result = true;
                    param = null;
                    for (i = 0; i < Parameters.Count; i++)
                    {
                        param = Parameters[i] as TParameterSetup;
                        for (j = 0; j < 4; j++)
                        {
                            // Reply slots are matched to the Parameters list by position.
                            param.CurrValue.ByteArray[j] = System.Convert.ToByte(s[6 + 5 * i + j]);
                        }
                        param.CurrValue.flag = System.Convert.ToByte(s[6 + 5 * i - 1]);
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Reads HLStability.txt from the application folder. A "[handle]" line selects a
        /// parameter, and the SAMPLES=, CHECK=, DELTA= and PERCENT= lines after it set that
        /// parameter's stability fields. Lines before any section, or under a handle with no loaded
        /// parameter, are ignored, so GetAllParameterSetups must have run first.
        /// </summary>
        public void ReadStabilityConfiguration()
        {
            ushort handle;
            bool enabled;
            float delta;
            int samples;
            TParameterSetup param = null;
            string s;
            TStringList strList;
  

            strList = new TStringList();
            strList.LoadFromFile(globalOptions.appPath + 
                                 "\\HLStability.txt");
            for (int k = 0; k < strList.Count; k++)
            {
                s = strList.Strings(k);
                if (s.IndexOf('[') > -1)
                {
                    s = s.Replace('[', ' ').Replace(']', ' ').Trim();
                    handle = System.Convert.ToUInt16(s);
                    param = GetParameterSetupByHandle(handle);
                }
                else if (s.IndexOf("SAMPLES") > -1)
                {
                    // The Remove counts 8, 6, 6 and 8 are the lengths of "SAMPLES=", "CHECK=",
                    // "DELTA=" and "PERCENT=", so only the value after the key is left.
                    s = s.Remove(0, 8);
                    samples = System.Convert.ToInt32(s);
                    if (param != null)
                    {
                        param.StabilitySamples = samples;
                    }
                }
                else if (s.IndexOf("CHECK") > -1)
                {
                    s = s.Remove(0, 6);
                    // Only the exact text "1" enables the flag. Anything else turns it off.
                    enabled = s == "1";
                    if (param != null)
                    {
                        param.StabilityCheck = enabled;
                    }
                }
                else if (s.IndexOf("DELTA") > -1)
                {
                    s = s.Remove(0, 6);
                    // DELTA goes through ToolClass.ConvertSeparator before being parsed with the
                    // current culture.
                    delta = float.Parse(ToolClass.ConvertSeparator(s));
                    if (param != null)
                    {
                        param.StabilityDelta = delta;
                    }
                }
                else if (s.IndexOf("PERCENT") > -1)
                {
                    s = s.Remove(0, 8);
                    enabled = s == "1";
                    if (param != null)
                    {
                        param.StabilityInPercent = enabled;
                    }
                }
            }
            // The flag is set even when no lines matched.
            StabilityConfigLoaded = true;
        }

        /// <summary>
        /// Writes one section per loaded parameter in the format ReadStabilityConfiguration parses,
        /// replacing the whole file.
        /// </summary>
        public void WriteStabilityConfiguration()
        {
            TStringList strList;
            TParameterSetup param;

            strList = new TStringList();
            param = null;
            for (int i = 0; i < Parameters.Count; i++)
            {
                param = Parameters[i] as TParameterSetup;
                strList.Add("[" + param.Setup.Handle + "]");
                strList.Add("SAMPLES=" + param.StabilitySamples);
                if (param.StabilityCheck)
                {
                    strList.Add("CHECK=1");
                }
                else
                {
                    strList.Add("CHECK=0");
                }
                // Up to five decimals. The decimal separator follows the current culture, and the
                // reader handles it through ConvertSeparator.
                strList.Add("DELTA=" + param.StabilityDelta.ToString("0.#####"));
                if (param.StabilityInPercent)
                {
                    strList.Add("PERCENT=1");
                }
                else
                {
                    strList.Add("PERCENT=0");
                }
            }
            strList.SaveToFile(globalOptions.appPath + "\\HLStability.txt");
        }

        /// <summary>
        /// Depth handles 18 to 20 and 25 to 33 come in groups of three, mapped in turn to
        /// preferred_depth_unit 1, 2 and 3. A preference of 0 accepts every depth handle. Handles
        /// outside these ranges, including 21 to 24, return false. Handle 29 is accepted with
        /// preference 2 and rejected with preference 1.
        /// </summary>
        public bool IsPreferredDepthUnit(ushort Handle_)
        {
            if ((Handle_ < 18) || (Handle_ > 33))
            {
                return false;
            }
            if ((Handle_ > 20) && (Handle_ < 25))
            {
                return false;
            }
            if (globalOptions.preferred_depth_unit == 0)
            {
                return true;
            }
            if ((Handle_ == 18) && 
                (globalOptions.preferred_depth_unit != 1))
            {
                return false;
            }
            if ((Handle_ == 19) && 
                (globalOptions.preferred_depth_unit != 2))
            {
                return false;
            }
            if ((Handle_ == 20) && 
                (globalOptions.preferred_depth_unit != 3))
            {
                return false;
            }
            if ((Handle_ == 25) &&
                (globalOptions.preferred_depth_unit != 1))
            {
                return false;
            }
            if ((Handle_ == 26) &&
                (globalOptions.preferred_depth_unit != 2))
            {
                return false;
            }
            if ((Handle_ == 27) &&
                (globalOptions.preferred_depth_unit != 3))
            {
                return false;
            }
            if ((Handle_ == 28) &&
                (globalOptions.preferred_depth_unit != 1))
            {
                return false;
            }
            if ((Handle_ == 29) &&
                (globalOptions.preferred_depth_unit != 2))
            {
                return false;
            }
            if ((Handle_ == 30) &&
                (globalOptions.preferred_depth_unit != 3)) 
            {
                return false;
            }
            if ((Handle_ == 31) &&
                (globalOptions.preferred_depth_unit != 1))
            {
                return false;
            }
            if ((Handle_ == 32) &&
                (globalOptions.preferred_depth_unit != 2))
            {
                return false;
            }
            if ((Handle_ == 33) &&
                (globalOptions.preferred_depth_unit != 3))
            {
                return false;
            }
            return true;
        }

        public bool IsPreferredUnit(
            ushort Handle_)
        {
            // Temperature handles 1 to 3 must match preferred_temp_unit 1 to 3, and the battery
            // handles pair 21 and 22 with unit 1 and 51 and 52 with unit 2. A preference of 0
            // accepts all of them, and handles not listed here return true.
            if ((Handle_ == 1) &&
                (globalOptions.preferred_temp_unit > 0) &&
                (globalOptions.preferred_temp_unit != 1))
            {
                return false;
            }
            if ((Handle_ == 2) &&
                (globalOptions.preferred_temp_unit > 0) &&
                (globalOptions.preferred_temp_unit != 2))
            {
                return false;
            }
            if ((Handle_ == 3) &&
                (globalOptions.preferred_temp_unit > 0) &&
                (globalOptions.preferred_temp_unit != 3))
            {
                return false;
            }
            if ((Handle_ == 21) &&
                (globalOptions.preferred_battery_unit > 0) &&
                (globalOptions.preferred_battery_unit != 1))
            {
                return false;
            }
            if ((Handle_ == 22) &&
                (globalOptions.preferred_battery_unit > 0) &&
                (globalOptions.preferred_battery_unit != 1))
            {
                return false;
            }
            if ((Handle_ == 51) &&
                (globalOptions.preferred_battery_unit > 0) &&
                (globalOptions.preferred_battery_unit != 2))
            {
                return false;
            }
            if ((Handle_ == 52) &&
                (globalOptions.preferred_battery_unit > 0) &&
                (globalOptions.preferred_battery_unit != 2))
            {
                return false;
            }
            // For 18 to 20 the depth check decides the result alone. For 25 to 33 it can only
            // reject.
            if ((Handle_ == 18) || (Handle_ == 19) || (Handle_ == 20))
            {
                return IsPreferredDepthUnit(Handle_);
            }
            if (((Handle_ >= 25) && (Handle_ <= 33)) &&
                !IsPreferredDepthUnit(Handle_))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True for handles 16, 18 to 22, 24 to 33, 45, 64 to 69 and 81 to 82, and false for any
        /// other handle.
        /// </summary>
        public bool IsAuxiliaryParam(ushort Handle_)
        {
            bool Result = false;

            if (Handle_ == 16)
            {
                Result = true;
            }
            else if ((Handle_ >= 18) && (Handle_ <= 22))
            {
                Result = true;
            }
            else if ((Handle_ >= 24) && (Handle_ <= 33))
            {
                Result = true;
            }
            else if ((Handle_ >= 64) && (Handle_ <= 69))
            {
                Result = true;
            }
            else if ((Handle_ >= 81) && (Handle_ <= 82))
            {
                Result = true;
            }
            else if (Handle_ == 45)
            {
                Result = true;
            }
            return Result;
        }

        public bool GetDateTimeFormat()
        {
            string s;
            bool Result = false;

            // Function 105 with 255 and 0 is used as a read request. A 7-char reply carries the
            // date format in char 3 and the delimiter flag in char 4.
            s = ModBusKom.RTUWriteRead(105,
                                       System.Convert.ToChar(255).ToString() +
                                       System.Convert.ToChar(0));
            Result = s.Length == 7;
            if (Result)
            {
                DateFormat = s[3];
                LogDateTimeDelemiterEnable = s[4];
            }
            return Result;
        }

        /// <summary>
        /// Sends the two cached chars back on function 105 in the same order they were read.
        /// </summary>
        public bool SetDateTimeFormat()
        {
            string s;

            s = ModBusKom.RTUWriteRead(105,
                                       DateFormat.ToString() +
                                       LogDateTimeDelemiterEnable.ToString());
            return s.Length == 7;
        }

        /// <summary>
        /// Finds "Date-Time" in the cached slave variables, then reads that variable again from the
        /// device so the value is current, and reads the value as a Unix time.
        /// </summary>
        public DateTime ReadSondeTime()
        {
            TSlaveVariableSetupRec slaveVar;
            int i;

            i = GetSlaveVariablesIndexFromArray("Date-Time", "");
            slaveVar = GetSlaveVariablesSetup((byte)i);
            return ToolClass.UnixTimeToDateTime(slaveVar.CurrentValue.AsLongInt);
        }

        /// <summary>
        /// Function 100 with no payload. A 5-char reply means the device accepted the switch.
        /// </summary>
        public bool EnterTTYMode()
        {
            string s;

            s = ModBusKom.RTUWriteRead(100, "");
            return (s.Length == 5);
        }

        /// <summary>
        /// Queries driver slots from ModBusKom.FirstDriverSlot to 6 with function 99. Both arrays
        /// are cleared first, so a slot that does not answer reads as an empty string.
        /// </summary>
        public bool GetDriverInformation()
        {
            string s;
            bool Result;
            int slot;

            Result = false;
            slot = ModBusKom.FirstDriverSlot;
            for (; slot <= 6; slot++)
            {
                DriverInformation1[slot] = "";
                DriverInformation2[slot] = "";
            }
            slot = ModBusKom.FirstDriverSlot;
            for (; slot <= 6; slot++)
            {
                s = ModBusKom.RTUWriteRead(99, System.Convert.ToChar(slot).ToString());
                // A 31-char reply holds a 16-char field at char 4 and a 9-char field at char 20,
                // both trimmed.
                if (s.Length == 31)
                {
                    DriverInformation1[slot] = s.Substring(4, 16).Trim();
                    DriverInformation2[slot] = s.Substring(20, 9).Trim();
                    Result = true;
                }
            }
            // True as soon as at least one slot answered.
            DriverInformationLoaded = Result;
            return Result;
        }
    }
}
