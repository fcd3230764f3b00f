namespace PPC_SerialCommunication
{
    /// <summary>
    /// Interface for an communication class with duplex data flow
    /// </summary>
    public interface IPPCSerialCommunication
    {
        #region Events

        /// <summary>
        /// Receives new data from the port
        /// </summary>
        event DataReceivedEvent DataReceived;
        /// <summary>
        /// Receives a receive error
        /// </summary>
        event ReceiveErrorEvent ReceiveError;
        /// <summary>
        /// Receives an event, when new data has been written to the port
        /// </summary>
        event DataSendEvent DataSend;
        /// <summary>
        /// Receives a send error
        /// </summary>
        event SendErrorEvent SendError;
        /// <summary>
        /// Receives an event, when the communication has been opened
        /// </summary>
        event CommunicationOpenedEvent CommunicationOpened;
        /// <summary>
        /// Receives an open error
        /// </summary>
        event OpenErrorEvent OpenError;
        /// <summary>
        /// Receives an event, when the communication has been closed
        /// </summary>
        event CommunicationClosedEvent CommunicationClosed;

        #endregion

        #region Properties

        /// <summary>
        /// Indicates how is the communication state
        /// </summary>
        bool IsOpen { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the communication
        /// </summary>
        /// <returns></returns>
        bool Close();
        /// <summary>
        /// Opens the communication
        /// </summary>
        /// <returns></returns>
        bool Open();
        /// <summary>
        /// Generates an break signal
        /// </summary>
        /// <param name="Period"></param>
        void BreakSignal(int Period);
        /// <summary>
        /// Writes data to the port
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bytesWritten"></param>
        void Write(byte[] data, out int bytesWritten);

        #endregion
    }

    /// <summary>
    /// Interface for an communication class which has only an receier
    /// </summary>
    public interface IPPCSerialCommunicationReceiver
    {
        #region Events

        /// <summary>
        /// Receives new data from the port
        /// </summary>
        event DataReceivedEvent DataReceived;
        /// <summary>
        /// Receives a receive error
        /// </summary>
        event ReceiveErrorEvent ReceiveError;

        #endregion

        #region Properties

        /// <summary>
        /// Indicates how is the communication state
        /// </summary>
        bool IsOpen { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the communication
        /// </summary>
        void Open();
        /// <summary>
        /// Closes the communication
        /// </summary>
        void Close();
        /// <summary>
        /// Starts the receiving thread which will raise an event for each received data
        /// </summary>
        void Listen();

        #endregion
    }

    /// <summary>
    /// Interface for an communication class which has only an sender
    /// </summary>
    public interface IPPCSerialCommunicationSender
    {
        #region Events

        /// <summary>
        /// Receives an event, when new data has been written to the port
        /// </summary>
        event DataSendEvent DataSend;
        /// <summary>
        /// Receives a send error
        /// </summary>
        event SendErrorEvent SendError;

        #endregion

        #region Proerties

        /// <summary>
        /// Indicates how is the communication state
        /// </summary>
        bool IsOpen { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the communication
        /// </summary>
        void Open();
        /// <summary>
        /// Closes the communication
        /// </summary>
        void Close();
        /// <summary>
        /// Writes data to the port
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bytesWritten"></param>
        void Write(byte[] data, out int bytesWritten);

        #endregion
    }
}
