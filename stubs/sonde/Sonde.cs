// Stand-in for the sonde (the multi-parameter water-quality probe) on the serial line: not its
// firmware, only enough of it for the program to run. It owns a pseudo-terminal, links the slave
// side as COM1: (or the name given as first argument) in the directory it is started in, and
// answers the program's Modbus RTU requests from the state below, which the requests change.
// Function codes for what the program's callers never send themselves (TModBusKom uses the same):
// 65 login (level, password; reply: the level), 66 logout, 17 Report Slave ID (slave id, run
// indicator 0xFF, then Manufacturer 16, Model 16, SerialNumber 16, SoftwareRevision 8,
// ModbusSupportRevision 8, each NUL-padded). Usage: mono Sonde.exe [port name] [login password].
// Runs until killed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Comments in this file would have to say where it differs from a public class or standard. The
/// one difference worth noting is at the frame loop below.
/// </summary>
class Var
{
    public string Full, Abbr, Units, Fmt, Prompt;
    public double Min, Max;
    public byte[] Val = new byte[16];

    public Var(string full, string abbr, string units, string fmt, double min, double max, string prompt, double v)
    {
        Full = full; Abbr = abbr; Units = units; Fmt = fmt; Min = min; Max = max; Prompt = prompt;
        Set(v);
    }

    public string Range => Fmt == "S" || Fmt == "C" ? "" : Min + " to " + Max;

    public double Get() => Fmt.Contains("F") ? BitConverter.ToSingle(Val, 0)
        : Fmt.Contains("L") ? (Fmt.Contains("I") ? BitConverter.ToInt32(Val, 0) : (double)BitConverter.ToUInt32(Val, 0))
        : Fmt.Contains("I") ? (sbyte)Val[0] : Val[0];

    public void Set(double v)
    {
        byte[] b = Fmt.Contains("F") ? BitConverter.GetBytes((float)v) : Fmt.Contains("L") ? BitConverter.GetBytes((uint)(long)v) : new[] { (byte)(long)v };
        Array.Clear(Val, 0, 16);
        b.CopyTo(Val, 0);
    }
}

class Param
{
    public ushort Handle;
    public string Full, Abbr, Units, Range, Fmt;
    public double Base, Amp;
    public List<Var> Vars = new List<Var>(), Cals = new List<Var>();
}

class LogFile
{
    public byte Handle, Type;
    public string Name;
    public bool Disabled;
    public long SetupDT;
    public int Scans;
    public List<ushort> Params;
    public List<Var> Setup;
}

class ModbusEx : Exception
{
    public byte Code;
    public ModbusEx(byte code) { Code = code; }
}

class ReplyWriter
{
    public List<byte> Bytes = new List<byte>();
    public ReplyWriter Add(params byte[] b) { Bytes.AddRange(b); return this; }
    public ReplyWriter Text(string s, int n) { byte[] b = Sonde.Latin1.GetBytes(s); for (int i = 0; i < n; i++) Bytes.Add(i < b.Length ? b[i] : (byte)0); return this; }
    public ReplyWriter U16(int v) => Add((byte)v, (byte)(v >> 8));
    public ReplyWriter U32(long v) => Add(BitConverter.GetBytes((uint)v));
    public ReplyWriter Float(double v) => Add(BitConverter.GetBytes((float)v));
}

static class Sonde
{
    public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    static string Password = "<SONDE_LOGIN_PASSWORD>";
    static bool LoggedIn;
    static long Offset;
    static string[] Passwords = { "", "", "" };
    static byte DateFormat = 2, Delimiter = 1;
    static byte BatteryType;
    static float BatteryAh = 2, BatteryStartV = 12.6f, BatteryEndV = 10.5f;
    // Stop DT of a file that logs until it is stopped
    const long Unset = 3155759999;
    static long Clock => (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds + Offset;

    static List<Var> SlaveVars = new List<Var> {
        new Var("Date and time", "Date-Time", "", "LU", 0, uint.MaxValue, "", 0),
        new Var("Site ID", "SiteID", "", "S", 0, 255, "Up to 15 characters", 0),
        new Var("Baud rate", "BaudRate", "", "C", '1', '9', "9: 9600\n1: 19200", '1'),
        new Var("Circulator", "Circltr", "", "U", 0, 1, "Circulator (ON/OFF)", 0),
        new Var("Audio", "Audio", "", "U", 0, 1, "Audio (ON/OFF)", 1),
        new Var("Auto logging", "AutoLog", "", "U", 0, 1, "Auto logging (ON/OFF)", 0),
        new Var("Modbus address", "HYDBUS", "Address", "U", 1, 247, "", 1),
        new Var("SDI-12 address", "SDI-12", "Address", "C", '0', 'X', "0..9, X: off", '0'),
        new Var("SDI-12 delay", "SDI-12", "Delay", "U", 5, 255, "", 10),
        new Var("SDI-12 continuous", "SDI-12", "Cont", "U", 0, 1, "", 0),
        new Var("Log files", "Files", "", "U", 1, 9, "1 File\n3 Files\n9 Files", 3) };

    static List<Param> Params = new List<Param> {
        new Param { Handle = 1, Full = "Temperature", Abbr = "Temp", Units = "\u00f8C", Range = "-5.00 to 50.00", Fmt = "5.2F", Base = 12, Amp = 3,
            Vars = { new Var("Filter", "Filter", "", "U", 0, 2, "Filter (0:None 1:Low 2:High)", 1) },
            Cals = { new Var("Offset", "Offset", "\u00f8C", "5.2F", -5, 5, "-5.00 to 5.00", 0) } },
        new Param { Handle = 18, Full = "Depth", Abbr = "Depth", Units = "m", Range = "0.00 to 100.00", Fmt = "6.2F", Base = 5, Amp = 0.5,
            Vars = { new Var("Water density", "Density", "kg/l", "5.3F", 0.9, 1.1, "0.900 to 1.100", 1) },
            Cals = { new Var("Zero offset", "Offset", "m", "6.2F", -10, 10, "-10.00 to 10.00", 0) } },
        new Param { Handle = 21, Full = "Int. battery", Abbr = "IBatt", Units = "V", Range = "0.0 to 20.0", Fmt = "4.1F", Base = 12.2, Amp = 0.2 },
        new Param { Handle = 51, Full = "Int. battery", Abbr = "IBatt", Units = "%", Range = "0 to 100", Fmt = "3.0F" },
        new Param { Handle = 35, Full = "pH", Abbr = "pH", Units = "pH", Range = "0.00 to 14.00", Fmt = "5.2F", Base = 7.2, Amp = 0.3,
            Vars = { new Var("Temp. compensation", "TempComp", "", "U", 0, 1, "Temp. compensation (ON/OFF)", 1) },
            Cals = { new Var("Offset", "Offset", "pH", "5.2F", -2, 2, "-2.00 to 2.00", 0), new Var("Slope", "Slope", "%", "5.1F", 80, 120, "80.0 to 120.0", 100) } },
        new Param { Handle = 36, Full = "pH mV", Abbr = "pHmV", Units = "mV", Range = "-600 to 600", Fmt = "5.1F" },
        new Param { Handle = 8, Full = "Specific conductance", Abbr = "SpCond", Units = "uS/cm", Range = "0 to 100000", Fmt = "7.1F", Base = 450, Amp = 20,
            Vars = { new Var("Temp. coefficient", "TempCo", "%/\u00f8C", "4.2F", 0, 4, "0.00 to 4.00", 1.91) },
            Cals = { new Var("Slope", "Slope", "%", "5.1F", 50, 150, "50.0 to 150.0", 100) } },
        new Param { Handle = 12, Full = "Dissolved oxygen", Abbr = "DO%", Units = "%Sat", Range = "0.0 to 500.0", Fmt = "5.1F", Base = 98, Amp = 4,
            Vars = { new Var("Salinity", "Salinity", "ppt", "4.1F", 0, 70, "0.0 to 70.0", 0) },
            Cals = { new Var("Slope", "Slope", "%", "5.1F", 50, 150, "50.0 to 150.0", 100) } },
        new Param { Handle = 2, Full = "Temperature", Abbr = "Temp", Units = "\u00f8F", Range = "23.00 to 122.00", Fmt = "5.2F" },
        new Param { Handle = 3, Full = "Temperature", Abbr = "Temp", Units = "\u00f8K", Range = "268.15 to 323.15", Fmt = "6.2F" },
        new Param { Handle = 22, Full = "Ext. battery", Abbr = "EBatt", Units = "V", Range = "0.0 to 20.0", Fmt = "4.1F", Base = 11.8, Amp = 0.1 },
        new Param { Handle = 52, Full = "Ext. battery", Abbr = "EBatt", Units = "%", Range = "0 to 100", Fmt = "3.0F" } };

    static List<byte> Display = new List<byte> { 1, 2, 5, 7, 8 };
    static string[] Drivers = { "Temp/Depth 1.10", "pH/ORP 2.03", "Conductivity 1.21", "Optical DO 1.05" };
    static List<LogFile> Files = new List<LogFile>();

    static LogFile NewFile(byte h, string name, long start, long stop, int interval, params ushort[] ps) => new LogFile {
        Handle = h, Type = 4, Name = name, SetupDT = start, Params = ps.ToList(), Setup = new List<Var> {
            new Var("Start date/time", "Start DT", "", "LU", 0, uint.MaxValue, "", start),
            new Var("Stop date/time", "Stop DT", "", "LU", 0, uint.MaxValue, "", stop),
            new Var("Log interval", "Interval", "s", "LU", 1, 86400, "1 to 86400", interval),
            new Var("Sensor warmup", "Sensor", "s", "LU", 0, 3599, "0 to 3599", 0),
            new Var("Circulator warmup", "Circltr", "s", "LU", 0, 3599, "0 to 3599", 0),
            new Var("Audio", "Audio", "", "U", 0, 1, "Audio (ON/OFF)", 0) } };

    static Var Find(List<Var> vars, byte[] d, int at) =>
        vars.First(v => v.Abbr == Str(d, at, 9) && v.Units == Str(d, at + 9, 9));
    static string Str(byte[] d, int at, int n) => Latin1.GetString(d, at, Math.Min(n, d.Length - at)).Split('\0')[0];
    static Param ByHandle(int h) => Params.First(p => p.Handle == h);
    static LogFile FileByHandle(byte h) => Files.First(f => f.Handle == h);
    static byte[] Part(byte[] d, int at, int n) => d.Skip(at).Take(n).ToArray();

    static void Store(Var v, byte[] val)
    {
        byte[] old = v.Val;
        v.Val = val.Take(16).Concat(new byte[16]).Take(16).ToArray();
        if (v.Get() < v.Min || v.Get() > v.Max) { v.Val = old; throw new ModbusEx(3); }
    }

    static double Live(Param p, long t)
    {
        double v = p.Handle == 2 ? Live(ByHandle(1), t) * 1.8 + 32
            : p.Handle == 3 ? Live(ByHandle(1), t) + 273.15
            : p.Handle == 36 ? (7 - Live(ByHandle(35), t)) * 59
            : p.Handle == 51 || p.Handle == 52 ? Math.Max(0, Math.Min(100, (Live(ByHandle(p.Handle - 30), t) - BatteryEndV) / (BatteryStartV - BatteryEndV) * 100))
            : p.Base + p.Amp * Math.Sin(t / 300.0 + p.Handle);
        foreach (Var c in p.Cals)
            v = c.Abbr == "Slope" ? v * c.Get() / 100 : v + c.Get();
        return v;
    }

    // A variable's record fills the reply data up to 251 bytes after the prefix already in w.
    static ReplyWriter VarRec(ReplyWriter w, Var v)
    {
        int prompt = 251 - w.Bytes.Count - 119;
        return w.Text(v.Full, 33).Text(v.Abbr, 9).Text(v.Units, 9).Text(v.Fmt, 9).Add(v.Val).Text(v.Range, 43).Text(v.Prompt, prompt);
    }
    static ReplyWriter ParamRec(ReplyWriter w, Param p) => w.U16(p.Handle).Text(p.Full, 33).Text(p.Abbr, 9).Text(p.Units, 9).Text(p.Range, 32).Text(p.Fmt, 9).Text(p.Fmt, 9).Add(0);
    static long Get(LogFile f, string abbr) => (long)f.Setup.First(v => v.Abbr == abbr).Get();

    // Files that are enabled log a scan every interval from their start until their stop time.
    static void Log()
    {
        foreach (LogFile f in Files.Where(f => !f.Disabled && Clock >= Get(f, "Start DT")))
            f.Scans = (int)Math.Max(f.Scans, (Math.Min(Clock, Get(f, "Stop DT")) - Get(f, "Start DT")) / Get(f, "Interval") + 1);
    }

    static ReplyWriter Answer(byte functionCode, byte[] d)
    {
        ReplyWriter w = new ReplyWriter();
        if (functionCode == 65)
        {
            if (Str(d, 1, d.Length) != Password) throw new ModbusEx(3);
            LoggedIn = true;
            return w.Add(d[0]);
        }
        if (functionCode == 17)
            return w.Add((byte)SlaveVars[6].Get(), 0xFF).Text("Stand-in", 16).Text("Multiprobe", 16).Text("000042", 16).Text("3.40", 8).Text("1.02", 8);
        if (!LoggedIn) throw new ModbusEx(1);
        Log();
        switch (functionCode)
        {
            case 66: LoggedIn = false; return w;
            case 67: foreach (string p in Passwords) w.Text(p, 9); return w;
            case 68: Passwords[d[0] - 1] = Str(d, 1, 9); return w.Add(Part(d, 0, 10));
            case 70:
                if (d[0] == 0) return w.Add(0, (byte)SlaveVars.Count);
                SlaveVars[0].Set(Clock);
                return VarRec(w.Add(d[0]), SlaveVars[d[0] - 1]);
            case 71:
                {
                    Var v = Find(SlaveVars, d, 0);
                    Store(v, Part(d, 18, 16));
                    if (v == SlaveVars[0]) Offset += (long)v.Get() - Clock;
                    return w.Add(Part(d, 0, 18));
                }
            case 72: return d[0] == 0 ? w.Add(0, (byte)Params.Count) : ParamRec(w.Add(d[0]), Params[d[0] - 1]);
            case 73:
            case 75:
                {
                    List<Var> vars = functionCode == 73 ? ByHandle(d[0] | d[1] << 8).Vars : ByHandle(d[0] | d[1] << 8).Cals;
                    return d[2] == 0 ? w.Add(d[0], d[1], 0, (byte)vars.Count) : VarRec(w.Add(d[0], d[1], d[2]), vars[d[2] - 1]);
                }
            case 74: Store(Find(ByHandle(d[0] | d[1] << 8).Vars, d, 2), Part(d, 20, 16)); return w.Add(Part(d, 0, 20));
            case 76:
                for (int at = 2; at + 34 <= d.Length; at += 34)
                    Store(Find(ByHandle(d[0] | d[1] << 8).Cals, d, at), Part(d, at + 18, 16));
                return w.Add(d[0], d[1]);
            case 77:
                w.Add(d[0], d[1]);
                foreach (Param p in Params) w.Add(0).Float(Live(p, Clock));
                return w;
            case 78:
                {
                    long used = Files.Sum(x => (long)x.Scans * (4 + 5 * x.Params.Count)), full = 1000000;
                    long pct = (long)Live(ByHandle(51), Clock), days = (long)(BatteryAh * 15 * pct / 100);
                    if (d[0] == 0)
                        return w.Add(0, 1, (byte)Files.Count, (byte)SlaveVars[10].Get()).U32(full).U32(full - used).U32(365)
                            .U32(BatteryType == 0 ? pct : 0).U32(BatteryType == 0 ? days : 0).U32(BatteryType == 1 ? pct : 0).U32(BatteryType == 1 ? days : 0);
                    LogFile x = Files[d[0] - 1];
                    return w.Add(d[0], x.Handle, (byte)(x.Type | (x.Disabled ? 0x80 : 0))).Text(x.Name, 33).U32(x.SetupDT)
                        .U32((long)x.Scans * (4 + 5 * x.Params.Count)).U32(x.Scans).Add((byte)x.Params.Count, (byte)x.Setup.Count);
                }
            case 79:
                {
                    LogFile x = FileByHandle(d[0]);
                    w.Add(d[0], d[1], d[2]);
                    return d[1] == 0 ? VarRec(w, x.Setup[d[2] - 1]) : ParamRec(w, ByHandle(x.Params[d[2] - 1]));
                }
            case 80:
                switch (d[0])
                {
                    case 0:
                        if (Files.Count >= 9) throw new ModbusEx(3);
                        LogFile x = NewFile((byte)(Files.Max(y => (int?)y.Handle).GetValueOrDefault() + 1), Str(d, 2, 33), Clock, Unset, 60);
                        x.Type = d[1];
                        x.Disabled = true;
                        Files.Add(x);
                        return w.Add(0, x.Handle);
                    case 1: FileByHandle(d[1]).Disabled = false; return w.Add(d[0], d[1]);
                    case 2: FileByHandle(d[1]).Disabled = true; return w.Add(d[0], d[1]);
                    case 3:
                        Store(Find(FileByHandle(d[1]).Setup, d, 2), Part(d, 20, 16));
                        FileByHandle(d[1]).SetupDT = Clock;
                        return w.Add(Part(d, 0, 20));
                    case 4:
                        if (!FileByHandle(d[1]).Params.Contains(ByHandle(d[2] | d[3] << 8).Handle))
                            FileByHandle(d[1]).Params.Add(ByHandle(d[2] | d[3] << 8).Handle);
                        return w.Add(Part(d, 0, 4));
                    case 5: FileByHandle(d[1]).Params.Remove((ushort)(d[2] | d[3] << 8)); return w.Add(Part(d, 0, 4));
                }
                throw new ModbusEx(1);
            case 81:
                {
                    LogFile x = FileByHandle(d[1]);
                    if (d[0] == 1)
                    {
                        long t = (uint)(d[2] | d[3] << 8 | d[5] << 16 | d[4] << 24);
                        long k = Math.Max(0, (t - Get(x, "Start DT") + Get(x, "Interval") - 1) / Get(x, "Interval"));
                        return w.Add(d[0], d[1], d[2], (byte)(k < x.Scans ? 0x80 : 0), (byte)(k >> 16), (byte)(k >> 8), (byte)k, 0, 0, 0);
                    }
                    int scan = d[2] | d[3] << 8 | d[4] << 16;
                    if (scan >= x.Scans) throw new ModbusEx(2);
                    long time = Get(x, "Start DT") + scan * Get(x, "Interval");
                    w.Add(Part(d, 0, 6)).Add((byte)x.Params.Count).U32(time);
                    foreach (ushort h in x.Params) w.Add(0).Float(Live(ByHandle(h), time));
                    return w;
                }
            case 82: Files.Remove(FileByHandle(d[0])); return w.Add(d[0]);
            case 99:
                if (d[0] >= Drivers.Length) throw new ModbusEx(2);
                return w.Add(d[0]).Text(Drivers[d[0]].Substring(0, Drivers[d[0]].LastIndexOf(' ')).PadRight(16), 16)
                    .Text(Drivers[d[0]].Substring(Drivers[d[0]].LastIndexOf(' ') + 1).PadRight(9), 9);
            case 100: return w;
            case 102:
                {
                    float ah = BitConverter.ToSingle(d, 1), start = BitConverter.ToSingle(d, 5), end = BitConverter.ToSingle(d, 9);
                    if (d[0] > 1 || ah <= 0 || start <= end) throw new ModbusEx(3);
                    BatteryType = d[0]; BatteryAh = ah; BatteryStartV = start; BatteryEndV = end;
                    return w.Add(d[0]);
                }
            case 103:
                if (d.Length == 0) return w.Add(Display.ToArray());
                if (d.Length > 14 || d.Any(n => n < 1 || n > Params.Count)) throw new ModbusEx(3);
                Display = d.ToList();
                return w;
            case 105:
                if (d[0] == 255) return w.Add(DateFormat, Delimiter);
                if (d[0] > 2 || d[1] > 1) throw new ModbusEx(3);
                DateFormat = d[0]; Delimiter = d[1];
                return w.Add(d[0], d[1]);
        }
        throw new ModbusEx(1);
    }

    static ushort Crc(IList<byte> b, int n)
    {
        ushort c = 0xFFFF;
        for (int i = 0; i < n; i++)
        {
            c ^= b[i];
            for (int k = 0; k < 8; k++) c = (ushort)((c & 1) != 0 ? (c >> 1) ^ 0xA001 : c >> 1);
        }
        return c;
    }

    static byte[] Reply(List<byte> req)
    {
        List<byte> r = new List<byte> { req[0], req[1] };
        try
        {
            List<byte> data = Answer(req[1], req.Skip(2).Take(req.Count - 4).ToArray()).Bytes;
            r.Add((byte)data.Count);
            r.AddRange(data);
        }
        catch (ModbusEx e) { r[1] |= 0x80; r.Add(e.Code); }
        catch (Exception) { r[1] |= 0x80; r.Add(2); }
        ushort c = Crc(r, r.Count);
        r.Add((byte)c); r.Add((byte)(c >> 8));
        return r.ToArray();
    }

    struct PollFd { public int fd; public short events, revents; }
    [DllImport("libc")] static extern int posix_openpt(int flags);
    [DllImport("libc")] static extern int grantpt(int fd);
    [DllImport("libc")] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc")] static extern int open(string path, int flags);
    [DllImport("libc")] static extern int tcgetattr(int fd, byte[] t);
    [DllImport("libc")] static extern void cfmakeraw(byte[] t);
    [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] t);
    [DllImport("libc")] static extern int unlink(string path);
    [DllImport("libc")] static extern int symlink(string target, string path);
    [DllImport("libc")] static extern int poll(ref PollFd fd, uint n, int timeout);
    [DllImport("libc")] static extern IntPtr read(int fd, byte[] b, IntPtr n);
    [DllImport("libc")] static extern IntPtr write(int fd, byte[] b, IntPtr n);

    static void Main(string[] args)
    {
        string link = args.Length > 0 ? args[0] : "COM1:";
        if (args.Length > 1) Password = args[1];
        long now = Clock;
        Files.Add(NewFile(1, "Lake survey", now - 7200, now - 3600, 120, 1, 35, 8, 12));
        Files.Add(NewFile(2, "Depth profile", now - 1800, now - 1500, 10, 1, 18, 8));
        Files.Add(NewFile(3, "Continuous", now - 2400, Unset, 60, 1, 21, 51));
        SlaveVars[1].Val = Latin1.GetBytes("LAKE-01".PadRight(16, '\0'));
        Log();
        // O_RDWR | O_NOCTTY. The slave side stays open here, so it keeps raw mode and the program
        // can close and reopen the port without the master seeing a hang-up.
        int master = posix_openpt(2 | 0x100);
        grantpt(master);
        unlockpt(master);
        string pts = Marshal.PtrToStringAnsi(ptsname(master));
        int slave = open(pts, 2 | 0x100);
        byte[] t = new byte[256];
        tcgetattr(slave, t);
        cfmakeraw(t);
        tcsetattr(slave, 0, t);
        unlink(link);
        symlink(pts, link);
        Console.WriteLine(link + " -> " + pts);
        byte[] buf = new byte[512];
        List<byte> req = new List<byte>();
        while (true)
        {
            // A frame ends with a pause on the line.
            PollFd p = new PollFd { fd = master, events = 1 };
            // Twenty milliseconds of silence end a frame here. Modbus RTU sets the gap between
            // frames at 3.5 character times, which is about 2 ms at 19200 baud. The
            // pseudo-terminal has no baud rate, so this delay alone decides where a frame stops.
            if (poll(ref p, 1, req.Count == 0 ? -1 : 20) > 0)
            {
                req.AddRange(buf.Take((int)read(master, buf, (IntPtr)buf.Length)));
                continue;
            }
            // A frame is answered only when it is sent to this sonde's own Modbus address. A
            // broadcast to address 0 is dropped without being carried out, whereas a Modbus slave
            // carries out a broadcast and sends no reply.
            if (req.Count >= 4 && Crc(req, req.Count - 2) == (req[req.Count - 2] | req[req.Count - 1] << 8) && req[0] == (byte)SlaveVars[6].Get())
            {
                byte[] r = Reply(req);
                write(master, r, (IntPtr)r.Length);
            }
            req.Clear();
        }
    }
}
