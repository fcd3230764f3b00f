namespace PPC_Serial
{
    /// <summary>
    /// The framing of a serial connection; ExtendedSerialPortParameters forwards its four framing
    /// properties to an object of this class.
    /// </summary>
    public class SerialPortParameters
    {
        public BaudRates Baudrate { get; set; } = BaudRates.CBR_19200;
        public byte Bytesize { get; set; } = 8;
        public Parity Paritybit { get; set; } = Parity.none;
        public StopBits Stopbits { get; set; } = StopBits.one;
    }
}
