/*
 * Declares the coredll.dll serial functions and adds thin wrappers. CreateFile fixes the access,
 * sharing and creation arguments. The ReadFile and WriteFile wrappers pass no OVERLAPPED
 * structure, so every read and write blocks until it completes or the port's timeouts end it.
 * Every import sets SetLastError, so failures can be read after the call.
 */
using System;
using System.Runtime.InteropServices;

namespace PPC_Serial
{
    /// <summary>
    /// The Windows CE serial port calls in coredll.dll. Calls that fail leave the Win32 error code
    /// for Marshal.GetLastWin32Error.
    /// </summary>
    internal static class CommAPI
    {
        /// <summary>
        /// Standard Win32 access and creation values, combined in CreateFile.
        /// </summary>
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;

        /// <summary>
        /// Opens a port such as "COM1:" for exclusive reading and writing; returns -1 on failure.
        /// </summary>
        public static IntPtr CreateFile(string port)
        {
            // Share mode 0 refuses a second open of the port while this handle is held.
            // OPEN_EXISTING fails if the port does not exist instead of creating it.
            return CreateFileW(port, GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
        }

        public static bool ReadFile(IntPtr hPort, byte[] buffer, uint bytesToRead, ref int bytesRead)
        {
            // The count of bytes read comes back through bytesRead and may be smaller than
            // bytesToRead when a timeout set by SetCommTimeouts ends the read.
            return ReadFile(hPort, buffer, bytesToRead, ref bytesRead, IntPtr.Zero);
        }

        public static bool WriteFile(IntPtr hPort, byte[] buffer, uint bytesToWrite, ref int bytesWritten)
        {
            return WriteFile(hPort, buffer, bytesToWrite, ref bytesWritten, IntPtr.Zero);
        }

        /// <summary>
        /// ExactSpelling binds to CreateFileW under that exact name, and CharSet.Unicode passes the
        /// port name as a UTF-16 string.
        /// </summary>
        [DllImport("coredll.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr CreateFileW(string lpFileName, uint dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead,
            ref int lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite,
            ref int lpNumberOfBytesWritten, IntPtr lpOverlapped);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// DCB is a class, so it is passed by pointer; [In, Out] copies the fields the call fills
        /// back into the object.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool GetCommState(IntPtr hFile, [In, Out] DCB lpDCB);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool SetCommState(IntPtr hFile, DCB lpDCB);

        /// <summary>
        /// CommTimeouts is a class, so the native call receives a pointer to its five fields.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool SetCommTimeouts(IntPtr hFile, CommTimeouts lpCommTimeouts);

        /// <summary>
        /// The line stays in the break state until ClearCommBreak is called.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool SetCommBreak(IntPtr hFile);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool ClearCommBreak(IntPtr hFile);
    }
}
