/*
 * Exercises PPCCommunication and PPCSerial over a pseudo-terminal pair made through libc calls.
 * The constructor opens the master, puts the slave in raw mode and links its path under a
 * per-process port name, and Dispose undoes all three. Each test opens the program's port by that
 * name, writes to or reads from the master, and waits on either side through polling helpers that
 * give up after three seconds. The polling lets a missing byte fail an assertion instead of
 * hanging the test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Hydras3LTPocket;
using PPC_Serial;
using Xunit;

/// <summary>
/// The serial layer as PPCCommunication uses it, over a pseudo-terminal: its slave is linked as the
/// port name in the working directory (as the sonde stand-in does), and the test plays the sonde on
/// its master.
/// </summary>
public sealed class SerialPortTests : IDisposable
{
    /// <summary>
    /// Direct libc entry points: the pty calls build the pair, termios calls set its line mode, and
    /// read/write/close drive the master.
    /// </summary>
    [DllImport("libc")] static extern int posix_openpt(int flags);
    [DllImport("libc")] static extern int grantpt(int fd);
    [DllImport("libc")] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc")] static extern int open(string path, int flags);
    /// <summary>
    /// termios is passed as an opaque byte buffer of 256 bytes, large enough for the struct, so no
    /// managed layout is needed.
    /// </summary>
    [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
    [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] termios);
    [DllImport("libc")] static extern int symlink(string target, string path);
    [DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
    [DllImport("libc")] static extern int close(int fd);

    /// <summary>
    /// Open flags with their Linux values, since they are passed straight to libc.
    /// </summary>
    const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800;
    /// <summary>
    /// The process id keeps the name distinct between concurrent test runs; for example, pid 4321
    /// gives "COM43217:", a relative link in the working directory.
    /// </summary>
    readonly string port = "COM" + Process.GetCurrentProcess().Id + "7:";
    readonly int master, slave;

    public SerialPortTests()
    {
        // The master is non-blocking, so read in ReadMaster returns -1 at once when nothing is
        // waiting instead of stalling the loop.
        master = posix_openpt(O_RDWR | O_NOCTTY | O_NONBLOCK);
        grantpt(master);
        unlockpt(master);
        string path = Marshal.PtrToStringAnsi(ptsname(master));
        // Held open so the pair outlives the program's closing and reopening of the port.
        slave = open(path, O_RDWR | O_NOCTTY);
        // cfmakeraw turns off echo, CR/LF translation and XON/XOFF flow control on the slave,
        // which SendAndReceive_PassBytesUnchanged depends on.
        var termios = new byte[256];
        tcgetattr(slave, termios);
        cfmakeraw(termios);
        // The second argument 0 applies the settings immediately (TCSANOW).
        tcsetattr(slave, 0, termios);
        symlink(path, port);
    }

    public void Dispose()
    {
        // The link is removed first so no later open can find a name whose pty is already closed.
        File.Delete(port);
        close(slave);
        close(master);
    }

    /// <summary>
    /// Collects bytes from the master every 10 ms until count arrive or 3 s pass. On timeout it
    /// returns fewer bytes, and one read may return more than count; in both cases the caller's
    /// Assert.Equal fails.
    /// </summary>
    byte[] ReadMaster(int count)
    {
        var got = new List<byte>();
        var buffer = new byte[256];
        for (var until = DateTime.Now.AddSeconds(3); got.Count < count && DateTime.Now < until; Thread.Sleep(10))
            got.AddRange(buffer.Take(Math.Max(0, (int)read(master, buffer, (IntPtr)buffer.Length))));
        return got.ToArray();
    }

    /// <summary>
    /// Waits up to 3 s for the program's receive buffer to hold count bytes, then returns only the
    /// ReceiverBufCount filled bytes.
    /// </summary>
    static byte[] Received(PPCCommunication com, int count)
    {
        for (var until = DateTime.Now.AddSeconds(3); com.ReceiverBufCount < count && DateTime.Now < until; )
            Thread.Sleep(10);
        return com.ReceiverBuf.Take(com.ReceiverBufCount).ToArray();
    }

    [Fact]
    public void SendAndReceive_PassBytesUnchanged()
    {
        var com = new PPCCommunication { ComPort = port };
        Assert.True(com.OpenPort());
        // CR, LF, XON and XOFF must pass untouched both ways.
        byte[] request = { 0x01, 0x41, 0x0D, 0x0A, 0x11, 0x13, 0xFF }, reply = { 0x01, 0x0A, 0x0D, 0x13, 0x11, 0x00 };
        com.Send(request, out int written);
        Assert.Equal(request.Length, written);
        Assert.Equal(request, ReadMaster(request.Length));
        // Bytes written to the master come out of the slave, where the program's reader picks them
        // up.
        write(master, reply, (IntPtr)reply.Length);
        Assert.Equal(reply, Received(com, reply.Length));
        com.ClosePort();
    }

    [Fact]
    public void ReOpenPort_LeavesOneReaderOnTheHandle()
    {
        var com = new PPCCommunication { ComPort = port };
        Assert.True(com.OpenPort());
        // Closes and reopens at once, as ConnectToSonde does.
        com.ReOpenPort();
        var readers = new HashSet<int>();
        // Records the thread that delivers each chunk; if a reader from before ReOpenPort were
        // still running, a second thread id would appear.
        com.SerPort.DataReceived += (sender, buffer, received) => { lock (readers) readers.Add(Thread.CurrentThread.ManagedThreadId); };
        byte[] reply = Enumerable.Range(0, 250).Select(i => (byte)i).ToArray();
        // Sends 250 bytes as 25 chunks of 10 with short pauses, so delivery spans many separate
        // reads.
        for (int i = 0; i < reply.Length; i += 10)
        {
            write(master, reply.Skip(i).Take(10).ToArray(), (IntPtr)10);
            Thread.Sleep(3);
        }
        Assert.Equal(reply, Received(com, reply.Length));
        com.ClosePort();
        // One distinct thread id means a single reader handled every chunk after the reopen.
        Assert.Single(readers);
    }

    [Fact]
    public void Open_MissingPort_ThrowsWithFileNotFound()
    {
        // The "x" suffix names a path with no link, so Open fails and throws SerialException; the
        // assertion pins the exact message text, including the error code.
        var ex = Assert.Throws<SerialException>(() => new PPCSerial(port + "x", new HandshakeNone()).Open());
        Assert.Equal("CreateFile Failed: 2", ex.Message);
    }
}
