namespace PPC_Serial
{
    /// <summary>
    /// A c# enumeration of all possible RTS Control Flows
    /// </summary>
    public enum RTSControlFlows : int
    {
        /// <summary>
        /// Disables the RTS line when device is opened and leaves it disabled.
        /// </summary>
        disable = 0,
        /// <summary>
        /// Enables the RTS line when device is opened and leaves it on.
        /// </summary>
        enable = 1,
        /// <summary>
        ///  Enables RTS handshaking. The driver raises the RTS line when the "type-ahead" (input) buffer is less than one-half full and lowers the RTS line when the buffer is more than three-quarters full. If handshaking is enabled, it is an error for the application to adjust the line by using the EscapeCommFunction function.
        /// </summary>
        handshake = 2,
        /// <summary>
        /// Specifies that the RTS line will be high if bytes are available for transmission. After all buffered bytes have been sent, the RTS line will be low. 
        /// </summary>
        toggle = 3
    }
}
