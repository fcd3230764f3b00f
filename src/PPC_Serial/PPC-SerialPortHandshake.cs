using System;

namespace PPC_Serial
{
    // alle Optionen - um Overhead zu sparen, wird der Einfachheit halber die Basis-Klasse überschrieben
    // auch die Zuweisung eines DCB-Strukt gibt es nicht ... die DCB.set() Funktion in der CommAPI funktioniert nicht
    // ergo, wird der gesamte Handshake manuell (in der Init Funktion) angelegt.
    public class ExtendedSerialPortParameters
    {
        private SerialPortParameters m_SerialPortParameters;
        /// <summary>
        /// These initial values match Init, and Init sets every one of them again, so a default has
        /// to be changed in both places.
        /// </summary>
        private bool m_OutCTS = false;
        private bool m_OutDSR = false;
        private DTRControlFlows m_DTRControl = DTRControlFlows.disable;
        private bool m_DSRSensitive = false;
        private bool m_TxContinueOnXOff = true;
        private bool m_OutX = false;
        private bool m_InX = false;
        private bool m_ReplaceErrorChar = false;
        private RTSControlFlows m_RTSControl = RTSControlFlows.disable;
        private bool m_DiscardNulls = false;
        private bool m_AbortOnError = false;
        private char m_XonChar = (char)0x11; //ASCII XON (DC1)
        private char m_XoffChar = (char)0x13; //ASCII XOFF (DC3)
        private char m_ErrorChar = (char)0x15; //ASCII NAK (Negative Acknowledge)
        private char m_EOFChar = (char)0x04; //ASCII EOT (End of transmission)
        private char m_EVTChar = (char)0x00; //ASCII NUL (NULL - keine Funktion)

        /// <summary>
        /// The virtual Init called here runs the most derived override, so new HandshakeXonXoff()
        /// comes out already configured. An override runs before the subclass constructor body, so
        /// it must not depend on anything set there.
        /// </summary>
        public ExtendedSerialPortParameters()
        {
            // Created before Init runs, because Baudrate, Bytesize, Paritybit and Stopbits forward
            // straight to this object.
            m_SerialPortParameters = new SerialPortParameters();
            Init();
        }

        #region SerialPort Datenaustauschparameter

        // Baudrate 
        // Default: CBR_19200
        public BaudRates Baudrate
        {
            get
            {
                return m_SerialPortParameters.Baudrate;
            }
            set
            {
                m_SerialPortParameters.Baudrate = value;
            }
        }

        // Anzahl der Anzahl der zu sendenden/empfangenden Datenbits für ein Byte 
        // Default: 8
        public byte Bytesize
        {
            get
            {
                return m_SerialPortParameters.Bytesize;
            }
            set
            {
                m_SerialPortParameters.Bytesize = value;
            }
        }

        // gibt an, welches Paritätsbit verwendet wird 
        // Default: none
        public Parity Paritybit
        {
            get
            {
                return m_SerialPortParameters.Paritybit;
            }
            set
            {
                m_SerialPortParameters.Paritybit = value;
            }
        }

        // gibt die Anzahl der Stoppbits an 
        // Default: 1
        public StopBits Stopbits
        {
            get
            {
                return m_SerialPortParameters.Stopbits;
            }
            set
            {
                m_SerialPortParameters.Stopbits = value;
            }
        }
        #endregion

        // ersetzt das zugrunde liegende SerialPortParameters Objekt
        public SerialPortParameters SerialPortparameters
        {
            // Write-only. The new object supplies Baudrate, Bytesize, Paritybit and Stopbits as
            // they are, and the defaults written by Init are not copied into it. It must not be
            // null, or those four properties throw.
            set
            {
                m_SerialPortParameters = value;
            }
        }
        #region Handshake

        /// <summary> Default: false </summary>
        public bool OutCTS
        {
            get
            {
                return m_OutCTS;
            }
            set
            {
                m_OutCTS = value;
            }
        }

        /// <summary> Default: false </summary>
        public bool OutDSR
        {
            get
            {
                return m_OutDSR;
            }
            set
            {
                m_OutDSR = value;
            }
        }

        /// <summary> Default: disable </summary>
        public DTRControlFlows DTRControl
        {
            get
            {
                return m_DTRControl;
            }
            set
            {
                m_DTRControl = value;
            }
        }

        /// <summary> Default: false </summary>
        public bool DSRSensitive
        {
            get
            {
                return m_DSRSensitive;
            }
            set
            {
                m_DSRSensitive = value;
            }
        }

        /// <summary> Default: true </summary>
        public bool TxContinueOnXOff
        {
            get
            {
                return m_TxContinueOnXOff;
            }
            set
            {
                m_TxContinueOnXOff = value;
            }
        }

        /// <summary> Default: false </summary>
        public bool OutX
        {
            get
            {
                return m_OutX;
            }
            set
            {
                m_OutX = value;
            }
        }

        /// <summary> Default: false </summary>
        public bool InX
        {
            get
            {
                return m_InX;
            }
            set
            {
                m_InX = value;
            }
        }

        /// <summary> Default: false </summary>
        public bool ReplaceErrorChar
        {
            // ErrorChar only takes effect while this is true.
            get
            {
                return m_ReplaceErrorChar;
            }
            set
            {
                m_ReplaceErrorChar = value;
            }
        }

        /// <summary> Default: disable </summary>
        public RTSControlFlows RTSControl
        {
            get
            {
                return m_RTSControl;
            }
            set
            {
                m_RTSControl = value;
            }
        }

        /// <summary> Default: false </summary>
        public bool DiscardNulls
        {
            get
            {
                return m_DiscardNulls;
            }
            set
            {
                m_DiscardNulls = value;
            }
        }

        /// <summary> Default: false </summary>
        public bool AbortOnError
        {
            get
            {
                return m_AbortOnError;
            }
            set
            {
                m_AbortOnError = value;
            }
        }
        #endregion

        //Char Codes zur Steuerung des Datenflusses
        #region Char Codes

        /// <summary> gibt das Zeichen, das als XON-Zeichen in dem Datenstrom dient ... Default: ASCII XON (DC1) = 0x11 </summary>
        public char XonChar
        {
            get
            {
                return m_XonChar;
            }
            set
            {
                m_XonChar = value;
            }
        }

        /// <summary> gibt das Zeichen, das als XOFF-Zeichen in dem Datenstrom dient ... Default: ASCII XOFF (DC3) = 0x13 </summary>
        public char XoffChar
        {
            get
            {
                return m_XoffChar;
            }
            set
            {
                m_XoffChar = value;
            }
        }

        /// <summary> gibt das Zeichen, dass für Übertragungsfehler steht, die eine Parität, Overrun oder Framingfehler enthalten ... Default: ASCII NAK = 0x15 </summary>
        public char ErrorChar
        {
            get
            {
                return m_ErrorChar;
            }
            set
            {
                m_ErrorChar = value;
            }
        }

        /// <summary> End of File Zeichen und wird vom LT Pocket nicht verwendet und ist hier der Vollständigkeit halber enthalten ... Default: ASCII EOT oder ^D = 0x04 </summary>
        public char EOFChar
        {
            get
            {
                return m_EOFChar;
            }
            set
            {
                m_EOFChar = value;
            }
        }

        /// <summary> gibt das Event-Zeichen an, das hier nichts bewirkt. Verwendung lt. MS etwa in Chattanwendungen - nicht benötigt ... Default: ASCII 0 (keine Funktion) </summary>
        public char EVTChar
        {
            get
            {
                return m_EVTChar;
            }
            set
            {
                m_EVTChar = value;
            }
        }
        #endregion

        /// <summary>
        /// Resets everything to the plain defaults: 19200 baud, 8 data bits, no parity, one stop
        /// bit, no flow control, and the standard XON/XOFF/NAK/EOT characters. Overrides call this
        /// first and then change only handshake fields, so any setting they leave alone keeps the
        /// value set here.
        /// </summary>
        protected virtual void Init()
        {
            Baudrate = BaudRates.CBR_19200;
            Bytesize = 8;
            Paritybit = Parity.none;
            Stopbits = StopBits.one;
            OutCTS = false;
            OutDSR = false;
            DTRControl = DTRControlFlows.disable;
            DSRSensitive = false;
            TxContinueOnXOff = true;
            OutX = false;
            InX = false;
            ReplaceErrorChar = false;
            RTSControl = RTSControlFlows.disable;
            DiscardNulls = false;
            AbortOnError = false;
            XonChar = (char)0x11; //ASCII XON (DC1)
            XoffChar = (char)0x13; //ASCII XOFF (DC3)
            ErrorChar = (char)0x15; //ASCII NAK (Negative Acknowledge)
            EOFChar = (char)0x04; //ASCII EOT (End of transmission)
            EVTChar = (char)0x00; //ASCII NUL (NULL - keine Funktion)
        }
    }

    // kein Handshake
    public class HandshakeNone : ExtendedSerialPortParameters
    {
        /// <summary>
        /// No flow control in either direction. RTS and DTR are switched from disable to enable, so
        /// both lines are held raised while no handshake is applied.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            OutCTS = false;
            OutDSR = false;
            OutX = false;
            InX = false;
            RTSControl = RTSControlFlows.enable;
            DTRControl = DTRControlFlows.enable;
            TxContinueOnXOff = true;
            DSRSensitive = false;
        }
        public HandshakeNone() : base() { }
    }

    public class HandshakeXonXoff : ExtendedSerialPortParameters
    {
        /// <summary>
        /// Software flow control both ways. OutX pauses sending when XoffChar arrives. InX makes
        /// the driver send XoffChar and XonChar as its own input buffer fills and drains. Both
        /// hardware lines stay enabled and take no part.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            OutCTS = false;
            OutDSR = false;
            OutX = true;
            InX = true;
            RTSControl = RTSControlFlows.enable;
            DTRControl = DTRControlFlows.enable;
            TxContinueOnXOff = true;
            DSRSensitive = false;
            // Set again although base.Init already uses these values, so this preset keeps the
            // standard pair even if the base defaults change.
            XonChar = (char)0x11; //ASCII XON (DC1)
            XoffChar = (char)0x13; //ASCII XOFF (DC3)
        }
        public HandshakeXonXoff() : base() { }
    }

    // HW Handshake - auf diese Art reagieren die LTs eigentlich
    public class HandshakeCtsRts : ExtendedSerialPortParameters
    {
        /// <summary>
        /// Hardware flow control on RTS/CTS. Output waits while CTS is low, and the driver drives
        /// RTS according to its input buffer space. DTR stays simply enabled.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            OutCTS = true;
            OutDSR = false;
            OutX = false;
            InX = false;
            RTSControl = RTSControlFlows.handshake;
            DTRControl = DTRControlFlows.enable;
            TxContinueOnXOff = true;
            DSRSensitive = false;
        }
        public HandshakeCtsRts() : base() { }
    }

    // HW Handshake analog zu CTS/RTS
    public class HandshakeDsrDtr : ExtendedSerialPortParameters
    {
        /// <summary>
        /// Same scheme on the DSR/DTR pair. Output waits while DSR is low, the driver drives DTR,
        /// and RTS stays simply enabled. DSRSensitive stays false, so received bytes are not
        /// dropped while DSR is low.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            OutCTS = false;
            OutDSR = true;
            OutX = false;
            InX = false;
            RTSControl = RTSControlFlows.enable;
            DTRControl = DTRControlFlows.handshake;
            TxContinueOnXOff = true;
            DSRSensitive = false;
        }
        public HandshakeDsrDtr() : base() { }
    }
}
