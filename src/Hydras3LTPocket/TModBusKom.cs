namespace Hydras3LTPocket
{
    using System;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Modbus RTU master for the sonde on PPCCommunication. A frame is the slave address, the
    /// function, the data and the CRC-16, low byte first; replies are handed back whole, one char
    /// per byte. Functions that no caller sends itself: 65 login (level, password; the reply
    /// holds the level), 66 logout, and 17, Modbus's Report Slave ID, for the identity strings
    /// (slave id, run indicator, then Manufacturer 16, Model 16, SerialNumber 16,
    /// SoftwareRevision 8, ModbusSupportRevision 8, each NUL-padded). firmware_version is the
    /// SoftwareRevision as a number.
    /// </summary>
    public class TModBusKom
    {
        private PPCCommunication Comm;
        private int ReplyTimeout;
        public int ComNr;
        public byte SlaveAdr = 1;
        public int FirstDriverSlot;
        public double firmware_version;
        public string Manufacturer = "";
        public string Model = "";
        public string SerialNumber = "";
        public string SoftwareRevision = "";
        public string ModbusSupportRevision = "";
        /// <summary>
        /// The function with bit 7 set and the exception code of the last exception reply.
        /// </summary>
        public byte[] ExceptionCode = new byte[2];

        /// <summary>
        /// Without a communication object (null) the port gets one of its own.
        /// </summary>
        public TModBusKom(int ComNr, PPCCommunication Comm)
        {
            this.ComNr = ComNr;
            this.Comm = Comm ?? new PPCCommunication();
        }

        /// <summary>
        /// Opens COM&lt;ComNr&gt;: and waits 0.5 s for a reply, or 2 s with a long timeout.
        /// </summary>
        public bool OpenPort(bool longTimeout)
        {
            ReplyTimeout = longTimeout ? 2000 : 500;
            Comm.ComPort = "COM" + ComNr + ":";
            return Comm.OpenPort();
        }

        public void ClosePort()
        {
            Comm.ClosePort();
        }

        /// <summary>
        /// Returns the login reply and reads the sonde's identity, or "" when the sonde refuses
        /// or does not answer. Level becomes the level the sonde granted.
        /// </summary>
        public string Login(ref byte level, string password)
        {
            string reply = RTUWriteRead(65, (char)level + password);
            if (reply == "")
            {
                return "";
            }
            string id = RTUWriteRead(17, "");
            if (id.Length != 71)
            {
                return "";
            }
            level = (byte)reply[3];
            Manufacturer = IdString(id, 5, 16);
            Model = IdString(id, 21, 16);
            SerialNumber = IdString(id, 37, 16);
            SoftwareRevision = IdString(id, 53, 8);
            ModbusSupportRevision = IdString(id, 61, 8);
            firmware_version = double.Parse(SoftwareRevision, CultureInfo.InvariantCulture);
            return reply;
        }

        public void Logout()
        {
            RTUWriteRead(66, "");
        }

        private string IdString(string s, int start, int count)
        {
            return s.Substring(start, count).Split('\0')[0];
        }

        /// <summary>
        /// Sends one request and returns the whole reply frame, or "" on timeout, a bad CRC or an
        /// exception reply, which is kept in ExceptionCode.
        /// </summary>
        public string RTUWriteRead(byte func, string data)
        {
            byte[] frame = new byte[data.Length + 4];
            byte[] reply = new byte[1280];
            int len = 0;
            int written;
            int i;

            ExceptionCode = new byte[2];
            frame[0] = SlaveAdr;
            frame[1] = func;
            for (i = 0; i < data.Length; i++)
            {
                frame[i + 2] = (byte)data[i];
            }
            ushort crc = CRC16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)(crc & 0xFF);
            frame[frame.Length - 1] = (byte)(crc >> 8);

            Comm.m_Mutex.WaitOne();
            Comm.ReceiverBufCount = 0;
            Comm.m_Mutex.ReleaseMutex();
            Comm.Send(frame, out written);
            int start = Environment.TickCount;
            // The reply is complete when it holds its byte count plus address, function, count
            // and CRC, or 5 bytes for an exception reply.
            while (len == 0 && Environment.TickCount - start < ReplyTimeout)
            {
                Thread.Sleep(10);
                Comm.m_Mutex.WaitOne();
                int count = Comm.ReceiverBufCount;
                if ((count >= 5) && ((Comm.ReceiverBuf[1] & 0x80) != 0))
                {
                    len = 5;
                }
                else if ((count >= 3) && (count >= Comm.ReceiverBuf[2] + 5))
                {
                    len = Comm.ReceiverBuf[2] + 5;
                }
                Array.Copy(Comm.ReceiverBuf, reply, len);
                Comm.m_Mutex.ReleaseMutex();
            }
            if ((len == 0) || (CRC16(reply, len - 2) != (reply[len - 2] | (reply[len - 1] << 8))))
            {
                return "";
            }
            if ((reply[1] & 0x80) != 0)
            {
                ExceptionCode[0] = reply[1];
                ExceptionCode[1] = reply[2];
                return "";
            }
            char[] chars = new char[len];
            for (i = 0; i < len; i++)
            {
                chars[i] = (char)reply[i];
            }
            return new string(chars);
        }

        // Modbus CRC-16: polynomial 0xA001 (reflected 0x8005), start value 0xFFFF
        private static ushort CRC16(byte[] buf, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= buf[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (ushort)(((crc & 1) != 0) ? ((crc >> 1) ^ 0xA001) : (crc >> 1));
                }
            }
            return crc;
        }
    }
}
