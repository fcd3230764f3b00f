namespace PPC_Serial
{
    /// <summary>
    /// A c# enumeration of all possible parities
    /// </summary>
    public enum Parity : byte
    {
        /// <summary>
        /// no parity
        /// </summary>
        none = 0,
        /// <summary>
        /// odd parity
        /// </summary>
        odd = 1,
        /// <summary>
        /// even parity
        /// </summary>
        even = 2,
        /// <summary>
        /// mark parity
        /// </summary>
        mark = 3,
        /// <summary>
        /// space parity
        /// </summary>
        space = 4
    }
}
