using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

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

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        File.Delete(link);
    }
}
