namespace PPC_SerialCommunication
{
    /// <summary>
    /// Handles new data received from the port
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="buffer"></param>
    /// <param name="received"></param>
    public delegate void DataReceivedEvent(object sender, byte[] buffer, int received);
    /// <summary>
    /// Handles an open error
    /// </summary>
    /// <param name="sender"></param>
    public delegate void OpenErrorEvent(object sender);
    /// <summary>
    /// Handles new data which will be sended
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="bytesWritten"></param>
    public delegate void DataSendEvent(object sender, int bytesWritten);
    /// <summary>
    /// Handles an send error
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="strError"></param>
    public delegate void SendErrorEvent(object sender, string strError);
    /// <summary>
    /// Handles an receive error
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="strError"></param>
    public delegate void ReceiveErrorEvent(object sender, string strError);
    /// <summary>
    /// Handles the event when an communication is opened
    /// </summary>
    /// <param name="sender"></param>
    public delegate void CommunicationOpenedEvent(object sender);
    /// <summary>
    /// Handles the event when an communication is closed
    /// </summary>
    /// <param name="sender"></param>
    public delegate void CommunicationClosedEvent(object sender);
}
