using System;
using System.Threading;

using PPC_SerialCommunication;

namespace PPC_Serial
{
    internal class SerialReceiver : IPPCSerialCommunicationReceiver
    {
        private enum ReceiveStatus
        {
            receiving, idle
        }

        private const int INVALID_HANDLE_VALUE = -1;

        public event DataReceivedEvent DataReceived;
        public event ReceiveErrorEvent ReceiveError;

        // Driverhandle
        private IntPtr m_hPort = new IntPtr(INVALID_HANDLE_VALUE);

        private byte[] m_Buffer;
        private uint m_BufferSize = 1024;

        // für Threading
        private ReceiveStatus m_ReceiveStatus = ReceiveStatus.idle;

        public SerialReceiver()
        {

        }

        public bool IsOpen
        {
            get
            {
                return m_ReceiveStatus == ReceiveStatus.receiving;
            }
        }

        /// <summary>
        /// Call before Open. Open sizes the buffer from bufferSize, and Listen passes that same
        /// size to ReadFile.
        /// </summary>
        public void Init(IntPtr hPort, uint bufferSize)
        {
            m_hPort = hPort;
            m_BufferSize = bufferSize;
        }

        public void Open()
        {
            m_Buffer = new byte[m_BufferSize];
            m_ReceiveStatus = ReceiveStatus.receiving;
        }

        public void Close()
        {
            m_ReceiveStatus = ReceiveStatus.idle;
        }

        // der Thread ruft diese Funktion, um ReadFile am Port aufzurufen
        public void Listen()
        {
            // Runs on the reader thread until Close clears the status or the handle is invalid.
            // Close does not wait for this loop to end.
            try
            {
                int BytesRead = 0;
                while (m_hPort != (IntPtr)INVALID_HANDLE_VALUE)
                {
                    // nicht offen - gehe raus
                    if (!IsOpen)
                    {
                        break;
                    }

                    BytesRead = 0;

                    CommAPI.ReadFile(m_hPort, m_Buffer, m_BufferSize, ref BytesRead);
                    if (BytesRead > 0 && DataReceived != null)
                    {
                        // The same buffer is refilled on every pass, so handlers must copy the
                        // first BytesRead bytes before returning.
                        DataReceived(this, m_Buffer, BytesRead);
                    }

                    // Pauses 10 ms between polls, so reads that return no data do not keep the
                    // thread busy.
                    Thread.Sleep(10);
                }
            }
            catch (ThreadAbortException)
            {
                // The runtime ends this background thread when the program exits; that is no
                // receive error.
            }
            catch (Exception ex)
            {
                // A failed read ends the loop. The error goes only to ReceiveError and is not
                // rethrown, so Listen has to be called again to resume receiving.
                if (ReceiveError != null)
                {
                    ReceiveError(this, ex.Message);
                }
            }
        }
    }
}
