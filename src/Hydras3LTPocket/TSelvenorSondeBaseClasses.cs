/*
 * Decodes fixed-layout byte records that arrive as strings from a sonde into typed fields. Each
 * record class allocates a byte buffer sized for its layout. Callers pass the reply string to
 * ReadFromString, which copies it into the buffer and then runs the subclass's ReadFromArray.
 * ReadFromArray slices out single bytes, little-endian words, zero-terminated text fields and
 * 16-byte TSondeValue blocks at fixed offsets. TParameterVariableSetupRec can also write an edited
 * value back through its parent's ModBusKom link. TLogFileSetupRec gathers one log file's variable
 * and parameter records and exposes named variables such as start time and interval as typed
 * properties.
 */
namespace Hydras3LTPocket;

using System;
using System.Drawing;
using System.Windows.Forms;

public abstract partial class TSetupRec
{
    /// <summary>
    /// Raw record bytes, allocated by each subclass constructor at the size of its layout. The
    /// buffer is reused on every ReadFromString, so bytes past the end of a shorter input keep the
    /// values from the previous read.
    /// </summary>
    protected byte[] Arr;

    /// <summary>
    /// The byte cast keeps only the low 8 bits of each character, so characters above 255 lose
    /// their high byte. The public fields are filled only after this call, because it is the path
    /// that runs ReadFromArray.
    /// </summary>
    public void ReadFromString(string s)
    {
        // Avoids range-checking error if s is longer than the array
        for (int x = 0; x < s.Length && x < Arr.Length; x++)
        { Arr[x] = (byte)s[x]; }
        // Decoding runs only after the whole copy, so the subclass sees the new bytes at every
        // offset it reads.
        this.ReadFromArray();
    }

    /// <summary>
    /// Each subclass maps Arr offsets to its public fields, and every offset it reads must stay
    /// inside the array size set in its constructor.
    /// </summary>
    protected abstract void ReadFromArray();

    /// <summary>
    /// Reads at most count bytes, stops early at the first zero byte and trims surrounding
    /// whitespace. For example, bytes 'p', 'H', ' ', 0 at start give "pH". Each byte becomes the
    /// char with the same code, 0 to 255.
    /// </summary>
    protected string ArrayToString(int start, int count)
    {
        // Converts bytes 'count' large from position 'start' to pchar value stopping at '0'
        string tmp = "";
        for (int i = start; i < (start + count); i++)
        {
            if (Arr[i] == 0)
            { break; }
            tmp = tmp + Convert.ToChar(Arr[i]);
        }

        return tmp.Trim();
    }

    /// <summary>
    /// Copies into the existing ByteArray of v rather than replacing v, so v must already be
    /// constructed and start + 15 must lie inside Arr.
    /// </summary>
    protected void ArrayToSondeValue(TSondeValue v, int start)
    {
        // Converts 16 bytes at position 'start' to a Sondevalue record
        for (int i = 0; i < 16; i++)
        { v.ByteArray[i] = Arr[i + start]; }
    }
}

/// <summary>
/// Layout: bytes 0..3 are address, function, size and sub-function. Text fields of 33, 9, 9 and 9
/// bytes start at offset 4, a 16-byte value sits at 64, and text fields of 43 bytes at 80 and 131
/// bytes at 123 follow. The record ends at index 253 of the 256-byte buffer.
/// </summary>
public class TSlaveVariableSetupRec : TSetupRec
{
    public byte SlaveAddress;
    public byte Func;
    public byte Size;
    public byte SubFunc;
    public string FullName;
    public string AbbrevName;
    public string Units;
    public string DataFormat;
    /// <summary>
    /// Allocated once in the constructor, and ReadFromArray overwrites its bytes in place, so any
    /// reference held elsewhere sees each new value.
    /// </summary>
    public TSondeValue CurrentValue;
    public string Range;
    public string RangePrompt;
    public ushort CRC;

    // --------------------------------------------------------------------------------------
    public TSlaveVariableSetupRec()
    {
        // Constructor
        CurrentValue = new TSondeValue();

        Arr = new byte[256];
    }

    // --------------------------------------------------------------------------------------
    protected override void ReadFromArray()
    {
        // Assign array values to record
        SlaveAddress = Arr[0];
        Func = Arr[1];
        Size = Arr[2];
        SubFunc = Arr[3];
        FullName = ArrayToString(4, 33);
        AbbrevName = ArrayToString(37, 9);
        Units = ArrayToString(46, 9);
        DataFormat = ArrayToString(55, 9);
        ArrayToSondeValue(CurrentValue, 64);
        Range = ArrayToString(80, 43);
        RangePrompt = ArrayToString(123, 131);
    }
}

/// <summary>
/// Layout: header bytes 0..3, then a two-byte handle at 4..5 with the low byte first. Text fields
/// of 33, 9, 9, 32, 9 and 9 bytes start at offset 6, and the attribute byte is at 107.
/// </summary>
public class TParameterSetupRec : TSetupRec
{
    public byte SlaveAddress;
    public byte Func;
    public byte Size;
    public byte SubFunc;
    public ushort Handle;
    public string FullName;
    public string AbbrevName;
    public string Units;
    public string RangeMinMax;
    public string DisplayMin;
    public string DisplayMax;
    public byte Attributes;
    public ushort CRC;

    // --------------------------------------------------------------------------------------
    public TParameterSetupRec()
    {
        // Constructor
        Arr = new byte[110];
    }

    // --------------------------------------------------------------------------------------
    protected override void ReadFromArray()
    {
        // Assign array values to record
        SlaveAddress = Arr[0];
        Func = Arr[1];
        Size = Arr[2];
        SubFunc = Arr[3];
        // Example: bytes 44 and 1 give 44 + 256 * 1 = 300.
        Handle = (ushort)(Arr[4] + 256 * Arr[5]);
        FullName = ArrayToString(6, 33);
        AbbrevName = ArrayToString(39, 9);
        Units = ArrayToString(48, 9);
        RangeMinMax = ArrayToString(57, 32);
        DisplayMin = ArrayToString(89, 9);
        DisplayMax = ArrayToString(98, 9);
        Attributes = Arr[107];
        // No of bytes[108],  CRC[109,110]
    }
}

/// <summary>
/// Uses the same header as the slave variable record, except the sub-function is a little-endian
/// word at 3..4 followed by one more selector byte at 5. Every later field therefore sits two bytes
/// further on.
/// </summary>
public class TParameterVariableSetupRec : TSetupRec
{
    public byte SlaveAddress;
    public byte Func;
    public byte Size;
    public ushort SubFunc;
    public byte SubSubFunc;
    public string FullName;
    public string AbbrevName;
    public string Units;
    public string DataFormat;
    public TSondeValue CurrentValue;
    public string Range;
    public string RangePrompt;
    public ushort CRC;

    // TO BE USED BY VIEWS
    public bool Changed;
    public Control InputControl;
    public object ParameterParent;  // NOTE: 'inherits' from TParameterSetup, but needs 
    // to be generic to allow TParameterCalibrationSetup to use it!

    // --------------------------------------------------------------------------------------
    public TParameterVariableSetupRec()
    {
        // Constructor
        CurrentValue = new TSondeValue();
        Changed = false;

        Arr = new byte[256];
    }

    // --------------------------------------------------------------------------------------
    public TParameterVariableSetupRec(object parent)
    {
        // Constructor
        CurrentValue = new TSondeValue();
        ParameterParent = parent;
        Changed = false;

        Arr = new byte[256];
    }

    // --------------------------------------------------------------------------------------
    protected override void ReadFromArray()
    {
        // Assign array values to record
        SlaveAddress = Arr[0];
        Func = Arr[1];
        Size = Arr[2];
        SubFunc = (ushort)(Arr[3] + 256 * Arr[4]);
        SubSubFunc = Arr[5];
        FullName = ArrayToString(6, 33);
        AbbrevName = ArrayToString(39, 9);
        Units = ArrayToString(48, 9);
        DataFormat = ArrayToString(57, 9);
        ArrayToSondeValue(CurrentValue, 66);
        Range = ArrayToString(82, 43);
        // This field is two bytes shorter than in TSlaveVariableSetupRec, so it still ends at
        // index 253.
        RangePrompt = ArrayToString(125, 129);
    }

    /// <summary>
    /// ParameterParent must be a TParameterSetup. With any other parent, the 'as' cast gives null
    /// and reading parameterSetup.Setup throws.
    /// </summary>
    public bool StoreVariableSetup()
    {
        string buf;
        ushort handle;
        byte handle_l;
        byte handle_h;
        bool result = false;
        TParameterSetup parameterSetup = ParameterParent as TParameterSetup;

        // The handle of the parent's Setup record identifies which parameter this value belongs
        // to.
        handle = parameterSetup.Setup.Handle;
        // The handle is split into a high and a low byte; for example, 300 gives handle_h = 1 and
        // handle_l = 44, and the low byte is sent first.
        handle_h = (byte)(handle / 256);
        handle_l = (byte)(handle & 255);

        // The payload is the two handle characters, then the abbreviation and the units each
        // padded with zero characters to at least 9, then all 16 value characters from AsString.
        // That gives 36 characters when both names fit in 9. PadRight never shortens a longer
        // name, so a longer name moves every later field.
        buf = Convert.ToChar(handle_l).ToString() + Convert.ToChar(handle_h).ToString() + this.AbbrevName.PadRight(9, '\0') + this.Units.PadRight(9, '\0') + this.CurrentValue.AsString;
        // The request goes out through the parent sonde's ModBusKom link with 74 as the first
        // argument, and the reply string replaces buf.
        buf = parameterSetup.SondeParent.ModBusKom.RTUWriteRead(74, buf);
        // Success is judged by reply length alone, so a reply of any other length, including an
        // empty one, returns false.
        result = buf.Length == 25;

        return result;
    }
}

/// <summary>
/// Adds no fields or decoding of its own and reuses the parameter-variable layout and
/// StoreVariableSetup, so storing only works when its parent is a TParameterSetup.
/// </summary>
public class TParameterCalibrationValueRec : TParameterVariableSetupRec
{
    // --------------------------------------------------------------------------------------
    public TParameterCalibrationValueRec(object parent)
    {
        // Constructor
        CurrentValue = new TSondeValue();
        // The implicit base() call has already allocated Arr and CurrentValue through the
        // parameterless constructor; this body replaces them and stores the parent.
        ParameterParent = parent;
        Changed = false;

        Arr = new byte[256];
    }
}

/// <summary>
/// Layout: header bytes 0..3, three status bytes at 4..6, then seven four-byte little-endian counts
/// from offset 7 through 34. The last five counts are held in float fields.
/// </summary>
public class TLogStatusRec : TSetupRec
{
    public byte SlaveAddress;
    public byte Func;
    public byte Size;
    public byte SubFunc;
    public byte LoggingSupported;
    public byte LoggingFilesCount;
    public byte LoggingFilesMax;
    public uint MemoryLifeFull;
    public uint MemoryLifeLeft;
    public float MemoryLifeDaysLeft;
    public float IntBatLifeLeft;
    public float IntBatLifeDaysLeft;
    public float ExtBatLifeLeft;
    public float ExtBatLifeDaysLeft;

    // --------------------------------------------------------------------------------------
    public TLogStatusRec()
    {
        // Constructor
        Arr = new byte[37];
    }

    // --------------------------------------------------------------------------------------
    protected override void ReadFromArray()
    {
        // Assign array values to record
        unsafe
        {
            SlaveAddress = Arr[0];
            Func = Arr[1];
            Size = Arr[2];
            SubFunc = Arr[3];
            LoggingSupported = Arr[4];
            LoggingFilesCount = Arr[5];
            LoggingFilesMax = Arr[6];
            // Each pinned read adds one byte times its place value, lowest byte first. For
            // example, bytes 16, 39, 0, 0 give 16 + 39 * 256 = 10000.
            fixed (byte* b1 = &Arr[7])
            { MemoryLifeFull = *b1; }
            fixed (byte* b1 = &Arr[8])
            { MemoryLifeFull = (uint)(MemoryLifeFull + (*b1) * 256); }
            fixed (byte* b1 = &Arr[9])
            { MemoryLifeFull = (uint)(MemoryLifeFull + (*b1) * 65536); }
            fixed (byte* b1 = &Arr[10])
            { MemoryLifeFull = (uint)(MemoryLifeFull + (*b1) * 16777216); }
            fixed (byte* b1 = &Arr[11])
            { MemoryLifeLeft = *b1; }
            fixed (byte* b1 = &Arr[12])
            { MemoryLifeLeft = (uint)(MemoryLifeLeft + (*b1) * 256); }
            fixed (byte* b1 = &Arr[13])
            { MemoryLifeLeft = (uint)(MemoryLifeLeft + (*b1) * 65536); }
            fixed (byte* b1 = &Arr[14])
            { MemoryLifeLeft = (uint)(MemoryLifeLeft + (*b1) * 16777216); }
            // The float fields are built the same way, but each partial sum is cast to uint before
            // the next byte is added, so the result is always a whole number.
            fixed (byte* b1 = &Arr[15])
            { MemoryLifeDaysLeft = (uint)(*b1); }
            fixed (byte* b1 = &Arr[16])
            { MemoryLifeDaysLeft = (uint)(MemoryLifeDaysLeft + (uint)(*b1 * 256)); }
            fixed (byte* b1 = &Arr[17])
            { MemoryLifeDaysLeft = (uint)(MemoryLifeDaysLeft + (uint)(*b1 * 65536)); }
            fixed (byte* b1 = &Arr[18])
            { MemoryLifeDaysLeft = (uint)(MemoryLifeDaysLeft + (uint)(*b1 * 16777216)); }
            fixed (byte* b1 = &Arr[19])
            { IntBatLifeLeft = (uint)(*b1); }
            fixed (byte* b1 = &Arr[20])
            { IntBatLifeLeft = (uint)(IntBatLifeLeft + (uint)(*b1 * 256)); }
            fixed (byte* b1 = &Arr[21])
            { IntBatLifeLeft = (uint)(IntBatLifeLeft + (uint)(*b1 * 65536)); }
            fixed (byte* b1 = &Arr[22])
            { IntBatLifeLeft = (uint)(IntBatLifeLeft + (uint)(*b1 * 16777216)); }
            fixed (byte* b1 = &Arr[23])
            { IntBatLifeDaysLeft = (uint)(*b1); }
            fixed (byte* b1 = &Arr[24])
            { IntBatLifeDaysLeft = (uint)(IntBatLifeDaysLeft + (uint)(*b1 * 256)); }
            fixed (byte* b1 = &Arr[25])
            { IntBatLifeDaysLeft = (uint)(IntBatLifeDaysLeft + (uint)(*b1 * 65536)); }
            fixed (byte* b1 = &Arr[26])
            { IntBatLifeDaysLeft = (uint)(IntBatLifeDaysLeft + (uint)(*b1 * 16777216)); }
            fixed (byte* b1 = &Arr[27])
            { ExtBatLifeLeft = (uint)(*b1); }
            fixed (byte* b1 = &Arr[28])
            { ExtBatLifeLeft = (uint)(ExtBatLifeLeft + (uint)(*b1 * 256)); }
            fixed (byte* b1 = &Arr[29])
            { ExtBatLifeLeft = (uint)(ExtBatLifeLeft + (uint)(*b1 * 65536)); }
            fixed (byte* b1 = &Arr[30])
            { ExtBatLifeLeft = (uint)(ExtBatLifeLeft + (uint)(*b1 * 16777216)); }
            fixed (byte* b1 = &Arr[31])
            { ExtBatLifeDaysLeft = (uint)(*b1); }
            fixed (byte* b1 = &Arr[32])
            { ExtBatLifeDaysLeft = (uint)(ExtBatLifeDaysLeft + (uint)(*b1 * 256)); }
            fixed (byte* b1 = &Arr[33])
            { ExtBatLifeDaysLeft = (uint)(ExtBatLifeDaysLeft + (uint)(*b1 * 65536)); }
            fixed (byte* b1 = &Arr[34])
            { ExtBatLifeDaysLeft = (uint)(ExtBatLifeDaysLeft + (uint)(*b1 * 16777216)); }
            // No of bytes[35],  CRC[36,37]
        }
    }
}

/// <summary>
/// Layout: header bytes 0..3, file handle and type/status bytes at 4..5, a 33-byte name from 6,
/// four-byte fields at 39, 43 and 47, and two count bytes at 51 and 52.
/// </summary>
public class TLogStatusFileRec : TSetupRec
{
    public byte SlaveAddress;
    public byte Func;
    public byte Size;
    public byte SubFunc;
    public byte FileHandle;
    public byte LogFileTypeStatus;
    public string FileName;
    public int SetupDT;
    public uint FileSizeBytes;
    public uint FileSizeScans;
    public byte NoParameters;
    public byte NoSetupVars;

    // --------------------------------------------------------------------------------------
    public TLogStatusFileRec()
    {
        // Constructor
        Arr = new byte[55];
    }

    // -------------------------------------------------------------------------
    public override string ToString()
    {
        // Returns the file name, so the record shows as its name wherever it is converted to text.
        return this.FileName;
    }

    // --------------------------------------------------------------------------------------
    protected override void ReadFromArray()
    {
        // Assign array values to record
        SlaveAddress = Arr[0];
        Func = Arr[1];
        Size = Arr[2];
        SubFunc = Arr[3];
        FileHandle = Arr[4];
        LogFileTypeStatus = Arr[5];
        FileName = ArrayToString(6, 33);
        // ArrayToInt and ArrayToUint take only a start offset, and these three fields sit four
        // bytes apart.
        SetupDT = ArrayToInt(39);
        FileSizeBytes = ArrayToUint(43);
        FileSizeScans = ArrayToUint(47);
        NoParameters = Arr[51];
        NoSetupVars = Arr[52];
    }
}

/// <summary>
/// Follows the same byte layout as TParameterVariableSetupRec from offset 6 on. The difference is
/// that byte 3 holds the file handle, and the sub-function and its selector are single bytes at 4
/// and 5.
/// </summary>
public class TLogFileSetupVariableRec : TSetupRec
{
    public byte SlaveAddress;
    public byte Func;
    public byte Size;
    public byte FileHandle;
    public byte SubFunc;
    public byte SubSubFunc;
    public string FullName;
    public string AbbrevName;
    public string Units;
    public string DataFormat;
    public TSondeValue CurrentValue;
    public string Range;
    public string RangePrompt;

    // --------------------------------------------------------------------------------------
    public TLogFileSetupVariableRec()
    {
        // Constructor
        Arr = new byte[256];
        CurrentValue = new TSondeValue();
    }

    // --------------------------------------------------------------------------------------
    protected override void ReadFromArray()
    {
        // Assign array values to record
        SlaveAddress = Arr[0];
        Func = Arr[1];
        Size = Arr[2];
        FileHandle = Arr[3];
        SubFunc = Arr[4];
        SubSubFunc = Arr[5];
        FullName = ArrayToString(6, 33);
        AbbrevName = ArrayToString(39, 9);
        Units = ArrayToString(48, 9);
        DataFormat = ArrayToString(57, 9);
        ArrayToSondeValue(CurrentValue, 66);
        Range = ArrayToString(82, 43);
        // 128 bytes starting at 125 end at index 252.
        RangePrompt = ArrayToString(125, 128);
    }
}

/// <summary>
/// This is the parameter layout of TParameterSetupRec shifted two bytes to make room for the file
/// handle and selector bytes at 3..5. The handle is little-endian at 6..7 and the attributes sit at
/// 109.
/// </summary>
public class TLogFileSetupParameterRec : TSetupRec
{
    public byte SlaveAddress;
    public byte Func;
    public byte Size;
    public byte FileHandle;
    public byte SubFunc;
    public byte SubSubFunc;
    public ushort Handle;
    public string FullName;
    public string AbbrevName;
    public string Units;
    public string RangeMinMax;
    public string DisplayMin;
    public string DisplayMax;
    public byte Attributes;
    public ushort CRC;

    // --------------------------------------------------------------------------------------
    public TLogFileSetupParameterRec()
    {
        // Constructor
        Arr = new byte[112];
    }

    // --------------------------------------------------------------------------------------
    protected override void ReadFromArray()
    {
        // Assign array values to record
        SlaveAddress = Arr[0];
        Func = Arr[1];
        Size = Arr[2];
        FileHandle = Arr[3];
        SubFunc = Arr[4];
        SubSubFunc = Arr[5];
        Handle = (ushort)(Arr[6] + 256 * Arr[7]);
        FullName = ArrayToString(8, 33);
        AbbrevName = ArrayToString(41, 9);
        Units = ArrayToString(50, 9);
        RangeMinMax = ArrayToString(59, 32);
        DisplayMin = ArrayToString(91, 9);
        DisplayMax = ArrayToString(100, 9);
        Attributes = Arr[109];
        // No of bytes[110],  CRC[111,112]
    }

    // -------------------------------------------------------------------------
    public override string ToString()
    {
        // Shows the translated full name with the translated units in brackets; units pass through
        // OEMToChar before translation. For example, "Depth" and "m" give "Depth [m]" when
        // translation leaves them unchanged.
        return ToolClass.sonde.globalOptions.TranslateText(this.FullName) + " [" + ToolClass.sonde.globalOptions.TranslateText(ToolClass.OEMToChar(this.Units)) + "]";
    }
}

/// <summary>
/// Layout: header bytes 0..2, sensor and constant numbers at 3 and 4, text of 33 and 9 bytes from
/// 5, and a four-byte float at 47. Text of 55 bytes at 51 and 129 bytes at 106 follows.
/// </summary>
public class TSensorConstantRec : TSetupRec
{
    public byte SlaveAddress;
    public byte Func;
    public byte Size;
    public byte SensorNo;
    public byte ConstantNo;
    public string SensorName;
    public string DataType;
    public float Value;
    public string Reserved;
    public string Prompt;
    public ushort CRC;

    // --------------------------------------------------------------------------------------
    public TSensorConstantRec()
    {
        // Constructor
        Arr = new byte[237];
    }

    // --------------------------------------------------------------------------------------
    protected override void ReadFromArray()
    {
        unsafe
        {
            // Assign array values to record
            SlaveAddress = Arr[0];
            Func = Arr[1];
            Size = Arr[2];
            SensorNo = Arr[3];
            ConstantNo = Arr[4];
            SensorName = ArrayToString(5, 33);
            DataType = ArrayToString(38, 9);
            // The four bytes are reinterpreted as a float in the machine's native byte order, with
            // no conversion step.
            fixed (byte* v = &Arr[47])
            { Value = *(float*)v; }
            Reserved = ArrayToString(51, 55);
            Prompt = ArrayToString(106, 129);
            // No of bytes[236],  CRC[237,238]
        }
    }
}

/// <summary>
/// Variables has 9 slots but lookups search only slots 1 to 8. Parameters has 41 slots, and a null
/// slot means no parameter is selected there.
/// </summary>
public class TLogFileSetupRec
{
    public bool Loaded;
    public int LogFileSetupVariableCount;
    public int LogFileSetupParameterCount;
    public TLogFileSetupVariableRec[] Variables = new TLogFileSetupVariableRec[9];
    public TLogFileSetupParameterRec[] Parameters = new TLogFileSetupParameterRec[41];

    /// <summary>
    /// Sends only the parts flagged as changed. Parameters go in slot order, with one
    /// SetLogFileAddParameter call for each non-null slot.
    /// </summary>
    public void SendToSonde(int LogFileIndex, TSelvenorSonde sonde, bool LogFileParamsChanged, bool LogFileVarsChanged)
    {
        int i;

        if (LogFileParamsChanged)
        {
            // 41 parameters is the limit (0..40)
            for (i = 0; i < 41; i++)
            {
                // Add selected parameters
                if (this.Parameters[i] != null)
                {
                    sonde.SetLogFileAddParameter(LogFileIndex, Parameters[i].Handle);
                }
            }
        }
        if (LogFileVarsChanged)
        {
            // The six named variables are sent in this fixed order with an empty second argument.
            // The properties below look up these same names.
            sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Start DT", "");
            sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Stop DT", "");
            sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Interval", "");
            sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Sensor", "");
            sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Circltr", "");
            sonde.SetLogFileChangeSetupVariable(LogFileIndex, "Audio", "");
        }
    }

    /// <summary>
    /// Returns the first slot from 1 to 8 whose AbbrevName equals the argument exactly. A non-empty
    /// Units must also equal that slot's Units, while an empty Units matches any. When nothing
    /// matches the result is 0, so callers then read or write slot 0.
    /// </summary>
    public int GetLogFileVariableIndexFromArray(string AbbrevName, string Units)
    {
        string encountered;
        int result = 0;

        for (int i = 1; i < 9; i++)
        {
            if (this.Variables[i] != null)
            {
                encountered = this.Variables[i].AbbrevName;
                if (encountered == AbbrevName)
                {
                    if (Units.Length == 0)
                    { result = i; break; }
                    encountered = this.Variables[i].Units;
                    if (encountered == Units)
                    { result = i; break; }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The stored 32-bit signed value is treated as Unix time and converted through ToolClass in
    /// both directions.
    /// </summary>
    public DateTime StartDT
    {
        get
        {
            int i = this.GetLogFileVariableIndexFromArray("Start DT", "");
            return ToolClass.UnixTimeToDateTime(this.Variables[i].CurrentValue.AsLongInt);
        }
        set
        {
            int i = this.GetLogFileVariableIndexFromArray("Start DT", "");
            this.Variables[i].CurrentValue.AsLongInt = ToolClass.DateTimeToUnixTime(value);
        }
    }
    public DateTime StopDT
    {
        get
        {
            int i = this.GetLogFileVariableIndexFromArray("Stop DT", "");
            // When the raw unsigned value equals 3155759999, reading the property first stores
            // StartDT plus one hour. This getter can therefore change the record before it
            // returns.
            if (this.Variables[i].CurrentValue.AsLongUnsignedInt == 3155759999u)
            { this.StopDT = this.StartDT.AddHours(1); }
            return ToolClass.UnixTimeToDateTime(this.Variables[i].CurrentValue.AsLongInt);
        }
        set
        {
            int i = this.GetLogFileVariableIndexFromArray("Stop DT", "");
            this.Variables[i].CurrentValue.AsLongInt = ToolClass.DateTimeToUnixTime(value);
        }
    }
    public int IntervalSeconds
    {
        get
        {
            int i = this.GetLogFileVariableIndexFromArray("Interval", "");
            // Interval and the other count properties pass the 32-bit signed value through
            // unchanged.
            return this.Variables[i].CurrentValue.AsLongInt;
        }
        set
        {
            int i = this.GetLogFileVariableIndexFromArray("Interval", "");
            this.Variables[i].CurrentValue.AsLongInt = value;
        }
    }
    public int WarmupSeconds
    {
        get
        {
            // The warm-up value is stored under the abbreviation "Sensor".
            int i = this.GetLogFileVariableIndexFromArray("Sensor", "");
            return this.Variables[i].CurrentValue.AsLongInt;
        }
        set
        {
            int i = this.GetLogFileVariableIndexFromArray("Sensor", "");
            this.Variables[i].CurrentValue.AsLongInt = value;
        }
    }
    public int CirculatorSeconds
    {
        get
        {
            int i = this.GetLogFileVariableIndexFromArray("Circltr", "");
            return this.Variables[i].CurrentValue.AsLongInt;
        }
        set
        {
            int i = this.GetLogFileVariableIndexFromArray("Circltr", "");
            this.Variables[i].CurrentValue.AsLongInt = value;
        }
    }
    public bool Audio
    {
        get
        {
            int i = this.GetLogFileVariableIndexFromArray("Audio", "");
            // Only a first byte of exactly 1 reads as true; any other value reads as false.
            return (this.Variables[i].CurrentValue.ByteArray[0] == 1);
        }
        set
        {
            int i = this.GetLogFileVariableIndexFromArray("Audio", "");
            // The setter writes only byte 0 and leaves the other 15 value bytes as they were.
            if (value)
            { this.Variables[i].CurrentValue.ByteArray[0] = 1; }
            else
            { this.Variables[i].CurrentValue.ByteArray[0] = 0; }
        }
    }
}
