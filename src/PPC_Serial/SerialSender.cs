/*
 * Writes byte arrays to a port handle through CommAPI.WriteFile, gated by a sending/idle flag.
 * Callers must call Init with the handle and then Open before Write; otherwise Write returns with
 * zero bytes written. After each attempted write, DataSend reports the count; any exception raises
 * SendError and is then rethrown as SerialException.
 */
using System;

using PPC_SerialCommunication;

namespace PPC_Serial
{
    internal class SerialSender : IPPCSerialCommunicationSender
    {
        public enum SenderStatus
        {
            sending, idle
        }

        private const int INVALID_HANDLE_VALUE = -1;

        public event DataSendEvent DataSend;
        public event SendErrorEvent SendError;

        // Driverhandle
        private IntPtr m_hPort = new IntPtr(INVALID_HANDLE_VALUE);
        private SenderStatus m_SenderStatus = SenderStatus.idle;

        public SerialSender()
        {

        }

        public bool IsOpen
        {
            get
            {
                return m_SenderStatus == SenderStatus.sending;
            }
        }

        public void Init(IntPtr hPort)
        {
            m_hPort = hPort;
        }

        public void Open()
        {
            m_SenderStatus = SenderStatus.sending;
        }

        public void Close()
        {
            m_SenderStatus = SenderStatus.idle;
        }

        #region Daten senden
        public void Write(Byte[] data, out int bytesWritten)
        {
            try
            {
                // Assigned first so the out parameter holds zero on every early return below.
                bytesWritten = 0;

                if (data.Length == 0)
                {
                    return;
                }

                // nicht offen .. gehe zum Ende der Funktion
                if (!IsOpen)
                {
                    return;
                }

                // ungültiger Handle ?
                if (m_hPort == (IntPtr)INVALID_HANDLE_VALUE)
                {
                    return;
                }

                CommAPI.WriteFile(m_hPort, data, (uint)(data.Length), ref bytesWritten);

                // Fires with whatever count WriteFile reported, including zero.
                if (DataSend != null)
                {
                    DataSend(this, bytesWritten);
                }
            }
            catch (Exception ex)
            {
                if (SendError != null)
                {
                    SendError(this, ex.Message);
                }
                // Subscribers are notified first, and the caller still gets the exception, with
                // the original kept as the inner exception.
                throw new SerialException(ex.Message, ex);
            }
        }
        #endregion
    }
}
