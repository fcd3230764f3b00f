namespace PPC_Serial
{
    /// <summary>
    /// A c# enumeration of all possible handshakes
    /// </summary>
    public enum Handshake : int
    {
        /// <summary>
        /// No handshaking
        /// </summary>
        none = 0,
        /// <summary>
        /// XON/XOFF handshaking
        /// </summary>
        XonXoff = 1,
        /// <summary>
        /// CTS/RTS handshaking
        /// </summary>
        CtsRts = 2,
        /// <summary>
        /// DSR/DTR handshaking
        /// </summary>
        DsrDtr = 3
    }
}
