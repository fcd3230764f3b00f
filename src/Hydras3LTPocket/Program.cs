/*
 * Two classes live here. TMemoryDataBaseClass keeps fixed-size in-memory tables of float samples
 * and flag bytes for each parameter, with one timestamp column shared by all parameters. It tracks
 * running extremes as values are written and computes mean, minimum, maximum and sample standard
 * deviation over the newest 100 or fewer samples. PPCCommunication wraps a serial port and appends
 * incoming bytes to a 1280-byte buffer under a mutex. It reports errors to the user through
 * message boxes.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Hydras3LTPocket {
    // Memory Databases are handled seperately for each parameter ...
    #region TMemoryDataBaseClass

    public class TMemoryDataBaseClass {
        /// <summary>
        /// Indexed [parameter, sample], with 43200 sample slots per parameter, as is MFlags.
        /// </summary>
        public float[,] MValues;
        public byte[,] MFlags;
        /// <summary>
        /// One timestamp per sample index, shared by every parameter.
        /// </summary>
        public DateTime[] MTimes;
        /// <summary>
        /// ValMax and ValMin are extremes over every value ever passed to SetValue, whereas
        /// MinValues and MaxValues only cover the window used by CalculateBasicStatistics.
        /// </summary>
        public float[] ValMax;
        public float[] ValMin;
        public ushort[] Handles;
        public int paramcount;
        /// <summary>
        /// Number of filled samples. SetValue and SetTime never change it, so callers must keep it
        /// current; GetLastDateTime and CalculateBasicStatistics rely on it.
        /// </summary>
        public int valcount;
        private const int maxvalcount = 43200;
        public float[] MinValues;
        public float[] MaxValues;
        public double[] MeanValues;
        public double[] StandardDeviation;
        /// <summary>
        /// Each element of al must be a boxed ushort, because unboxing any other type throws. The
        /// list order fixes each parameter's index.
        /// </summary>
        public TMemoryDataBaseClass(ArrayList al) {
            valcount = 0;
            paramcount = al.Count;
            MValues = new float[paramcount, maxvalcount];
            MFlags = new byte[paramcount, maxvalcount];
            MTimes = new DateTime[maxvalcount];
            ValMax = new float[paramcount];
            ValMin = new float[paramcount];
            Handles = new ushort[paramcount];
            MinValues = new float[paramcount];
            MaxValues = new float[paramcount];
            MeanValues = new double[paramcount];
            StandardDeviation = new double[paramcount];
            for (int iIndex = 0; iIndex < paramcount; iIndex++)
                Handles[iIndex] = (ushort)al[iIndex];
            for (int iIndex = 0; iIndex < paramcount; iIndex++) {
                // Opposite extremes are seeded so the first SetValue replaces both; for example, a
                // first value of 3.5 makes ValMax and ValMin both 3.5.
                ValMax[iIndex] = System.Single.MinValue;
                ValMin[iIndex] = System.Single.MaxValue;
            }
        }
        /// <summary>
        /// A valIndex of 43200 or more is silently ignored. A negative valIndex or an out-of-range
        /// paramIndex throws IndexOutOfRangeException.
        /// </summary>
        public void SetValue(int paramIndex, int valIndex, float Value, byte Flag) {
            if (valIndex >= maxvalcount)
                return;
            MValues[paramIndex, valIndex] = Value;
            MFlags[paramIndex, valIndex] = Flag;
            if (MValues[paramIndex, valIndex] > ValMax[paramIndex])
                ValMax[paramIndex] = MValues[paramIndex, valIndex];
            if (MValues[paramIndex, valIndex] < ValMin[paramIndex])
                ValMin[paramIndex] = MValues[paramIndex, valIndex];
        }
        public void SetTime(int valIndex, DateTime dt) {
            if (valIndex >= maxvalcount)
                return;
            MTimes[valIndex] = dt;
        }
        /// <summary>
        /// When valcount is 0 this returns the default DateTime held in slot 0.
        /// </summary>
        public DateTime GetFirstDateTime() {
            return MTimes[0];
        }
        /// <summary>
        /// An empty table falls back to the current time.
        /// </summary>
        public DateTime GetLastDateTime() {
            DateTime dt;
            if (valcount > 0)
                dt = MTimes[valcount - 1];
            else
                dt = DateTime.Now;
            return dt;
        }
        /// <summary>
        /// Scans every handle and keeps the last match. An unknown handle returns 0, which looks
        /// the same as a match on parameter 0.
        /// </summary>
        public int GetIndexFromHandle(ushort hndl) {
            int pindex = 0;
            for (int iLoop = 0; iLoop < paramcount; iLoop++) {
                if (hndl == Handles[iLoop])
                    pindex = iLoop;
            }
            return pindex;
        }

        // Calculates the average, minimum and maximum values of the parameters
        public int CalculateBasicStatistics(int paramIndex) {
            double fSum = 0;
            double fSumSquared = 0;
            double meanValue = 0;
            if (valcount == 0)
                return 0;
            int index = valcount - 1;

            // preset Min and Max
            MinValues[paramIndex] = MValues[paramIndex, index];
            MaxValues[paramIndex] = MValues[paramIndex, index];

            // summieren der letzten 100 Messungen wenn die Anzahl ausreicht, ansonsten alle Messungen
            int meanCount = 0;
            int deviationCount = 0;
            for (int iLoop = 0; iLoop < 100 && index >= 0; iLoop++, index--) {
                fSum += MValues[paramIndex, index];
                if (MValues[paramIndex, index] < MinValues[paramIndex])
                    MinValues[paramIndex] = MValues[paramIndex, index];
                if (MValues[paramIndex, index] > MaxValues[paramIndex])
                    MaxValues[paramIndex] = MValues[paramIndex, index];
                meanCount++;
            }
            if (meanCount == 0)
                return 0;
            meanValue = fSum / meanCount;
            MeanValues[paramIndex] = meanValue;

            // standardabweichung von der anzahl der letzten messungen
            index = valcount - 1;
            // A second pass is needed because the deviation uses the finished mean. It covers the
            // same window, so deviationCount equals meanCount.
            for (int iLoop = 0; iLoop < 100 && index >= 0; iLoop++, index--) {
                fSumSquared += (MValues[paramIndex, index] - meanValue) * (MValues[paramIndex, index] - meanValue);
                deviationCount++;
            }
            // Dividing by n-1 gives the sample standard deviation. A single sample has no spread
            // and gets 0.
            if (deviationCount > 1)
                StandardDeviation[paramIndex] = Math.Sqrt(fSumSquared / (deviationCount - 1));
            else
                StandardDeviation[paramIndex] = 0;
            return deviationCount;
        }
    }

    #endregion

    #region public class PPCCommunication
    public class PPCCommunication {
        public PPC_SerialCommunication.IPPCSerialCommunication SerPort;
        public string ComPort;

        /// <summary>
        /// Serializes the appends to ReceiverBuf and ReceiverBufCount made by the receive handler.
        /// </summary>
        public System.Threading.Mutex m_Mutex = new System.Threading.Mutex();

        /// <summary>
        /// Fixed capacity. Once ReceiverBufCount reaches 1280, later bytes are dropped until the
        /// count is lowered elsewhere.
        /// </summary>
        public byte[] ReceiverBuf = new byte[1280];
        public int ReceiverBufCount = 0;

        public PPC_Serial.BaudRates Baudrate = PPC_Serial.BaudRates.CBR_19200;
        public byte Datenbits = 8;
        public PPC_Serial.Parity Paritybit = PPC_Serial.Parity.none;
        public PPC_Serial.StopBits Stopbits = PPC_Serial.StopBits.one;

        public PPCCommunication() {
            PPC_Serial.HandshakeNone Hs = new PPC_Serial.HandshakeNone();
            // The port starts named "COM1:" without handshaking. OpenPort and ReOpenPort overwrite
            // the name with ComPort, so ComPort must be set before either is called.
            SerPort = new PPC_Serial.PPCSerial("COM1:", Hs);

            SerPort.DataReceived += new PPC_SerialCommunication.DataReceivedEvent(m_Serial_DataReceived);
            SerPort.ReceiveError += new PPC_SerialCommunication.ReceiveErrorEvent(m_Serial_ReceiveError);
            SerPort.OpenError += new PPC_SerialCommunication.OpenErrorEvent(m_Serial_OpenError);
            SerPort.CommunicationOpened += new PPC_SerialCommunication.CommunicationOpenedEvent(m_Serial_CommunicationOpened);
            SerPort.CommunicationClosed += new PPC_SerialCommunication.CommunicationClosedEvent(m_Serial_CommunicationClosed);
        }

        /// <summary>
        /// Closes a port that is already open, so the new name and line settings take effect.
        /// Returns false after showing a message. Only the generic exception path also closes the
        /// port.
        /// </summary>
        public bool OpenPort() {
            bool result = true;
            try {
                if (SerPort.IsOpen)
                    this.ClosePort();
                ((PPC_Serial.PPCSerial)SerPort).Port = ComPort;
                ((PPC_Serial.PPCSerial)SerPort).Parameters.Baudrate = Baudrate;
                ((PPC_Serial.PPCSerial)SerPort).Parameters.Bytesize = Datenbits;
                ((PPC_Serial.PPCSerial)SerPort).Parameters.Paritybit = Paritybit;
                ((PPC_Serial.PPCSerial)SerPort).Parameters.Stopbits = Stopbits;
                if (!SerPort.Open()) {
                    MessageBox.Show("Open failed (" + ComPort + ")");
                    result = false;
                }
            } catch (PPC_Serial.SerialException SeEx) {
                MessageBox.Show("SerialException: " + SeEx.Message);
                result = false;
            } catch (Exception ex) {
                MessageBox.Show("Exception: " + ex.Message);
                SerPort.Close();
                result = false;
            }
            return result;
        }

        public void ClosePort() {
            SerPort.Close();
        }

        /// <summary>
        /// Unlike OpenPort, this has no exception handling and ignores the result of Open.
        /// </summary>
        public void ReOpenPort() {
            SerPort.Close();
            ((PPC_Serial.PPCSerial)SerPort).Port = ComPort;
            ((PPC_Serial.PPCSerial)SerPort).Parameters.Baudrate = Baudrate;
            ((PPC_Serial.PPCSerial)SerPort).Parameters.Bytesize = Datenbits;
            ((PPC_Serial.PPCSerial)SerPort).Parameters.Paritybit = Paritybit;
            ((PPC_Serial.PPCSerial)SerPort).Parameters.Stopbits = Stopbits;
            SerPort.Open();
        }

        /// <summary>
        /// byteswritten stays 0 when no port object exists. Otherwise it takes the count reported
        /// by Write.
        /// </summary>
        public void Send(byte[] buffer, out int byteswritten) {
            byteswritten = 0;
            if (SerPort == null)
                return;
            SerPort.Write(buffer, out byteswritten);
        }

        /// <summary>
        /// Copies only what fits. For example, with 1200 bytes already held and 100 received,
        /// iLoopEnd becomes 80, so 20 bytes are lost and the count reaches 1280.
        /// </summary>
        void m_Serial_DataReceived(object sender, byte[] buffer, int received) {
            if (SerPort == null)
                return;
            try {
                m_Mutex.WaitOne();
                int iLoopEnd = received;
                if (ReceiverBufCount + received > 1280)
                    iLoopEnd = 1280 - ReceiverBufCount;
                int iLoop;
                for (iLoop = 0; iLoop < iLoopEnd; iLoop++)
                    ReceiverBuf[ReceiverBufCount + iLoop] = buffer[iLoop];
                ReceiverBufCount += iLoopEnd;
                // The lock is released before DoEvents, so the pumped UI messages run without the
                // mutex being held.
                m_Mutex.ReleaseMutex();
                Application.DoEvents();
            } catch (Exception ex) {
                MessageBox.Show("DataReceived Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Receive and open failures are only shown to the user. Nothing is retried and no state
        /// changes.
        /// </summary>
        void m_Serial_ReceiveError(object sender, string strError) {
            MessageBox.Show("Receive Error: " + strError);
        }

        void m_Serial_OpenError(object sender) {
            MessageBox.Show("Open failed Event");
        }

        void m_Serial_CommunicationOpened(object sender) {

        }

        void m_Serial_CommunicationClosed(object sender) {

        }
    }
    #endregion
}
