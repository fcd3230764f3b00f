namespace PPC_Serial
{
    /// <summary>
    /// A c# enumeration of all possible DTR Control Flows
    /// </summary>
    public enum DTRControlFlows : int
    {
        /// <summary>
        /// Disables the DTR line when the device is opened and leaves it disabled.
        /// </summary>
        disable = 0,
        /// <summary>
        /// Enables the DTR line when the device is opened and leaves it on.
        /// </summary>
        enable = 1,
        /// <summary>
        /// Enables DTR handshaking. If handshaking is enabled, it is an error for the application to adjust the line by using the EscapeCommFunction function.
        /// </summary>
        handshake = 2
    }
}
