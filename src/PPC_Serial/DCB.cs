using System.Runtime.InteropServices;

namespace PPC_Serial
{
    /// <summary>
    /// The Windows CE DCB structure (device control block) that GetCommState fills and
    /// SetCommState applies. Its bit fields share one uint, as in the native structure: bit 0
    /// fBinary, 1 fParity, 2 fOutxCtsFlow, 3 fOutxDsrFlow, 4-5 fDtrControl, 6 fDsrSensitivity,
    /// 7 fTXContinueOnXoff, 8 fOutX, 9 fInX, 10 fErrorChar, 11 fNull, 12-13 fRtsControl,
    /// 14 fAbortOnError.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class DCB
    {
        private uint DCBlength = 28;
        public uint BaudRate;
        private uint m_Flags;
        private ushort wReserved;
        private ushort XonLim;
        private ushort XoffLim;
        public byte ByteSize;
        public byte ParityBits;
        public byte StopBits;
        private byte XonChar;
        private byte XoffChar;
        private byte ErrorChar;
        private byte EofChar;
        private byte EvtChar;
        private ushort wReserved1;

        /// <summary>
        /// Takes every setting from Parameters; flow control by characters starts when a quarter
        /// of the receive buffer is free or still in use.
        /// </summary>
        public DCB(ExtendedSerialPortParameters Parameters, uint rxBufferSize)
        {
            BaudRate = (uint)Parameters.Baudrate;
            ByteSize = Parameters.Bytesize;
            ParityBits = (byte)Parameters.Paritybit;
            StopBits = (byte)Parameters.Stopbits;
            // Windows CE supports binary mode only, so fBinary is always set.
            m_Flags = 1u | (Parameters.Paritybit != Parity.none ? 1u << 1 : 0)
                | (uint)Parameters.DTRControl << 4 | (uint)Parameters.RTSControl << 12
                | (Parameters.DSRSensitive ? 1u << 6 : 0) | (Parameters.TxContinueOnXOff ? 1u << 7 : 0)
                | (Parameters.OutX ? 1u << 8 : 0) | (Parameters.InX ? 1u << 9 : 0)
                | (Parameters.ReplaceErrorChar ? 1u << 10 : 0) | (Parameters.DiscardNulls ? 1u << 11 : 0)
                | (Parameters.AbortOnError ? 1u << 14 : 0);
            fOutxCtsFlow = Parameters.OutCTS;
            fOutxDsrFlow = Parameters.OutDSR;
            XonLim = XoffLim = (ushort)(rxBufferSize / 4);
            XonChar = (byte)Parameters.XonChar;
            XoffChar = (byte)Parameters.XoffChar;
            ErrorChar = (byte)Parameters.ErrorChar;
            EofChar = (byte)Parameters.EOFChar;
            EvtChar = (byte)Parameters.EVTChar;
        }

        public bool fOutxCtsFlow
        {
            get { return GetBits(2, 1) != 0; }
            set { SetBits(2, 1, value ? 1u : 0); }
        }

        public bool fOutxDsrFlow
        {
            get { return GetBits(3, 1) != 0; }
            set { SetBits(3, 1, value ? 1u : 0); }
        }

        public DTRControlFlows fDtrControl
        {
            get { return (DTRControlFlows)GetBits(4, 3); }
            set { SetBits(4, 3, (uint)value); }
        }

        public RTSControlFlows fRtsControl
        {
            get { return (RTSControlFlows)GetBits(12, 3); }
            set { SetBits(12, 3, (uint)value); }
        }

        private uint GetBits(int shift, uint mask)
        {
            return (m_Flags >> shift) & mask;
        }

        private void SetBits(int shift, uint mask, uint value)
        {
            m_Flags = (m_Flags & ~(mask << shift)) | ((value & mask) << shift);
        }
    }
}
