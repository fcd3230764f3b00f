using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Hydras3LTPocket;
using Xunit;

public class ModBusKomTests
{
    // Connects as mainForm.ConnectToSonde does, drivers included.
    static TSelvenorSonde Connect(SondeStandIn standIn)
    {
        TSelvenorSonde sonde = standIn.Connect();
        // Driver information is read in a separate step after Connect, and the DriverInformation1
        // assertion depends on this call.
        sonde.GetDriverInformation();
        return sonde;
    }

    [Fact]
    public void ConnectReadsTheSondesSetup()
    {
        using (SondeStandIn standIn = new SondeStandIn())
        {
            TSelvenorSonde sonde = Connect(standIn);
            Assert.True(sonde.ModBusKom.firmware_version > 3.36);
            Assert.Equal("", sonde.Passwords[1]);
            Assert.True(sonde.GetSlaveVariablesIndexFromArray("Date-Time", "") > 0);
            Assert.Equal(12, sonde.Parameters.Count);
            TParameterSetup temp = sonde.GetParameterSetupByHandle(1);
            Assert.Equal("Temperature", temp.Setup.FullName);
            Assert.Equal(1, temp.VariableCount);
            // GetAllParametersData fills each parameter's CurrValue, so the temperature range
            // check below only means something after it returns true.
            Assert.True(sonde.GetAllParametersData());
            Assert.InRange(temp.CurrValue.AsSingle, 9f, 15f);
            Assert.Equal("Temp/Depth", sonde.DriverInformation1[0]);
            sonde.ModBusKom.Logout();
            sonde.ModBusKom.ClosePort();
        }
    }

    [Fact]
    public void WrongLoginPasswordIsRefused()
    {
        using (SondeStandIn standIn = new SondeStandIn("other"))
        {
            TSelvenorSonde sonde = new TSelvenorSonde();
            sonde.ModBusKom.ComNr = standIn.ComNr;
            Assert.True(sonde.ModBusKom.OpenPort(false));
            Assert.False(sonde.Login('3', "<SONDE_LOGIN_PASSWORD>"));
            sonde.ModBusKom.ClosePort();
        }
    }

    [Fact]
    public void StoreOutOfRangeGivesIllegalValue()
    {
        using (SondeStandIn standIn = new SondeStandIn())
        {
            TSelvenorSonde sonde = Connect(standIn);
            TParameterSetup temp = sonde.GetParameterSetupByHandle(1);
            temp.GetAllVariableSetups();
            TParameterVariableSetupRec filter = (TParameterVariableSetupRec)temp.Variables[0];
            filter.CurrentValue.AsByte = 5;
            // A value of 5 lies outside the filter variable's accepted range, so the store fails
            // and ExceptionCode[1] holds Modbus exception 03, illegal data value. A value of 2 is
            // within range and is stored.
            Assert.False(filter.StoreVariableSetup());
            Assert.Equal(0x03, sonde.ModBusKom.ExceptionCode[1]);
            filter.CurrentValue.AsByte = 2;
            Assert.True(filter.StoreVariableSetup());
            sonde.ModBusKom.ClosePort();
        }
    }

    /// <summary>
    /// These libc calls create a pseudo-terminal pair, and the test plays the sonde through the
    /// master descriptor.
    /// </summary>
    [DllImport("libc")] static extern int posix_openpt(int flags);
    [DllImport("libc")] static extern int grantpt(int fd);
    [DllImport("libc")] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc")] static extern int symlink(string target, string path);
    [DllImport("libc")] static extern IntPtr read(int fd, byte[] b, IntPtr n);
    [DllImport("libc")] static extern IntPtr write(int fd, byte[] b, IntPtr n);
    [DllImport("libc")] static extern int close(int fd);

    [Fact]
    public void ReplyWithBadCrcGivesEmptyString()
    {
        // A line of its own that answers any request with a password reply whose CRC is wrong.
        int master = posix_openpt(2 | 0x100);
        // The slave end can only be opened after grantpt and unlockpt have run, and ptsname then
        // gives its device path.
        grantpt(master);
        unlockpt(master);
        // Deriving the port number from the process id keeps test processes that run side by side
        // from sharing a link name.
        TModBusKom kom = new TModBusKom(System.Diagnostics.Process.GetCurrentProcess().Id * 100 + 99, null);
        // The link named after kom's port number points at the slave end, so OpenPort reaches this
        // pseudo-terminal.
        string link = Path.Combine(Environment.CurrentDirectory, "COM" + kom.ComNr + ":");
        symlink(Marshal.PtrToStringAnsi(ptsname(master)), link);
        try
        {
            Assert.True(kom.OpenPort(false));
            // Only the first three bytes are set, and the zeros that follow include the checksum
            // position, which the reply check must reject.
            byte[] reply = new byte[32];
            reply[0] = 1;
            reply[1] = 67;
            reply[2] = 27;
            Task answer = Task.Run(() =>
            {
                // Reading the request first makes the reply follow it instead of arriving before
                // it has been sent.
                read(master, new byte[64], (IntPtr)64);
                write(master, reply, (IntPtr)reply.Length);
            });
            Assert.Equal("", kom.RTUWriteRead(67, ""));
            // Waiting lets the write finish before the master descriptor is closed in finally.
            answer.Wait();
            kom.ClosePort();
        }
        finally
        {
            // The link and the master are removed even when an assertion fails.
            File.Delete(link);
            close(master);
        }
    }
}
