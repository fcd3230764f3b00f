using System.Runtime.InteropServices;

namespace PPC_Serial
{
    /// <summary>
    /// The Windows CE COMMTIMEOUTS structure, all values in milliseconds; a class, so that
    /// SetCommTimeouts receives a pointer to it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class CommTimeouts
    {
        public uint ReadIntervalTimeout;
        public uint ReadTotalTimeoutMultiplier;
        public uint ReadTotalTimeoutConstant;
        public uint WriteTotalTimeoutMultiplier;
        public uint WriteTotalTimeoutConstant;
    }
}
