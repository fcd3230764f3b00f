using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Hydras3LTPocket;
using Xunit;

/// <summary>
/// Starts the sonde stand-in (Sonde.exe, next to the test assembly) on a port of its own in the
/// working directory, as the program finds it: set the sonde's ModBusKom.ComNr (or
/// globalOptions.COM_Nr) to ComNr. Dispose stops it.
/// </summary>
public sealed class SondeStandIn : IDisposable
{
    static int count;
    public readonly int ComNr = Process.GetCurrentProcess().Id * 100 + Interlocked.Increment(ref count);
    readonly Process process;
    readonly string link;

    public SondeStandIn(string loginPassword = "<SONDE_LOGIN_PASSWORD>")
    {
        link = Path.Combine(Environment.CurrentDirectory, "COM" + ComNr + ":");
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sonde.exe");
        process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" COM" + ComNr + ": \"" + loginPassword + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
        // The stand-in prints its port once the link is in place.
        process.StandardOutput.ReadLine();
    }

    /// <summary>
    /// A new sonde connected to the stand-in as mainForm.ConnectToSonde does: port with the long
    /// reply timeout that it falls back on, login, slave variables and parameter setups. A failed
    /// step closes the port again, so that no reader thread outlives the test.
    /// </summary>
    public TSelvenorSonde Connect()
    {
        TSelvenorSonde sonde = new TSelvenorSonde();
        ToolClass.sonde = sonde;
        sonde.ModBusKom.ComNr = ComNr;
        Assert.True(sonde.ModBusKom.OpenPort(true));
        try
        {
            Assert.True(sonde.Login('3', "<SONDE_LOGIN_PASSWORD>"));
            sonde.GetAllSlaveVariableSetups();
            sonde.GetAllParameterSetups();
        }
        catch
        {
            sonde.ModBusKom.ClosePort();
            throw;
        }
        return sonde;
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        File.Delete(link);
    }
}
