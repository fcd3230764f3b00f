namespace PPC_Serial
{
    /// <summary>
    /// A enumeration of all possible stopbits
    /// </summary>
    public enum StopBits : byte
    {
        /// <summary>
        /// one stopbit
        /// </summary>
        one = 0,
        /// <summary>
        /// one and a half stopbit
        /// </summary>
        onePointFive = 1,
        /// <summary>
        /// two stopbits
        /// </summary>
        two = 2
    }
}
