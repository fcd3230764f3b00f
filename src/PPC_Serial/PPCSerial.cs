using System;
using System.Runtime.InteropServices;
using PPC_SerialCommunication;
using System.Threading;

namespace PPC_Serial
{
  //Providing the functionality to create a Serial Port Connection

  public class PPCSerial : IDisposable, IPPCSerialCommunication
  {
    //Event Declaration

    private event DataReceivedEvent m_DataReceived;
    public event DataReceivedEvent DataReceived {
      add {
        m_DataReceived += value;
      }
      remove {
        m_DataReceived -= value;
      }
    }
    private event ReceiveErrorEvent m_ReceiveError;
    public event ReceiveErrorEvent ReceiveError {
      add {
        m_ReceiveError += value;
      }
      remove {
        m_ReceiveError -= value;
      }
    }

    private event DataSendEvent m_DataSend;
    public event DataSendEvent DataSend {
      add
      {
        m_DataSend += value;
      }
      remove
      {
        m_DataSend -= value;
      }
    }
    private event SendErrorEvent m_SendError;
    public event SendErrorEvent SendError {
      add {
        m_SendError += value;
      }
      remove {
        m_SendError -= value;
      }
    }

    private event CommunicationOpenedEvent m_CommunicationOpened;
    public event CommunicationOpenedEvent CommunicationOpened {
      add
      {
        m_CommunicationOpened += value;
      }
      remove
      {
        m_CommunicationOpened -= value;
      }
    }
    private event OpenErrorEvent m_OpenError;
    public event OpenErrorEvent OpenError {
      add
      {
        m_OpenError += value;
      }
      remove
      {
        m_OpenError -= value;
      }
    }


    private event CommunicationClosedEvent m_CommunicationClosed;
    public event CommunicationClosedEvent CommunicationClosed {
      add {
        m_CommunicationClosed += value;
      }
      remove {
        m_CommunicationClosed -= value;
      }
    }

    #region Private members
    /// <summary>
    /// Win32 error code; Open returns false for it instead of throwing.
    /// </summary>
    private const int ERROR_ACCESS_DENIED = 5;

    private string m_strPortName;
    private ExtendedSerialPortParameters m_portSettings ;

    private bool m_bDisposed = false;
    /// <summary>
    /// -1 marks no open handle: Open compares CreateFile's result against it and Close restores it.
    /// </summary>
    private IntPtr m_hPort = (IntPtr)(-1);
    private bool m_bIsOpen = false;
    private UInt32 m_txBufferSize = 1024;
    /// <summary>
    /// Defaults unless a constructor overrides them; the receive size also feeds the DCB and the
    /// receiver buffer.
    /// </summary>
    private UInt32 m_rxBufferSize = 32768;

    private SerialReceiver m_SerialReceiver = new SerialReceiver();
    private SerialSender m_SerialSender = new SerialSender();
    private Thread m_ReceiveThread = null;
    #endregion

    #region Constructors and Destructor
    //Constructor for Serial Port Object
    //@param PortName name of connection to use for e.g. "COM1"
    public PPCSerial(string PortName)
    {
      m_strPortName = PortName;
      Init();
    }

    //Constructor for Serial Port Object with initial settings
    //@param PortName name of connection to use for e.g. "COM1"
    //@param InitialSettings structure holding the initial settings of the connection to be used, see @SerialPortParameters for more information
    public PPCSerial(string PortName, SerialPortParameters InitialSettings)
    {
      m_strPortName = PortName;
      Init();
      // Must follow Init, which replaces m_portSettings with defaults and would discard these
      // settings.
      m_portSettings.SerialPortparameters = InitialSettings;
    }

    //Constructor for Serial Port Object with initial settings including flow control settings
    //@param PortName name of connection to use for e.g. "COM1"
    //@param InitialSettings structure holding the initial settings of the connection to be used, see @ExtendedSerialPortParameters for more information
    public PPCSerial(string PortName, ExtendedSerialPortParameters InitialSettings)
    {
      m_strPortName = PortName;
      Init();
      // Must follow Init, which replaces m_portSettings with defaults and would discard these
      // settings.
      m_portSettings = InitialSettings;
    }

    //Constructor for Serial Port Object
    //@param PortName name of connection to use for e.g. "COM1"
    //@param RxBufferSize Size of receive buffer in bytes
    //@param TxBufferSize Size of transmit buffer in bytes
    public PPCSerial(string PortName, UInt32 RxBufferSize, UInt32 TxBufferSize)
    {
      m_strPortName = PortName;
      m_rxBufferSize = RxBufferSize;
      m_txBufferSize = TxBufferSize;

      Init();
    }

    //Constructor for Serial Port Object with initial settings
    //@param PortName name of connection to use for e.g. "COM1"
    //@param InitialSettings structure holding the initial settings of the connection to be used, see @SerialPortParameters for more information
    //@param RxBufferSize Size of receive buffer in bytes
    //@param TxBufferSize Size of transmit buffer in bytes
    public PPCSerial(string PortName, SerialPortParameters InitialSettings, UInt32 RxBufferSize, UInt32 TxBufferSize)
    {
      m_strPortName = PortName;
      m_rxBufferSize = RxBufferSize;
      m_txBufferSize = TxBufferSize;
      Init();
      m_portSettings.SerialPortparameters = InitialSettings;
    }

    //Constructor for Serial Port Object with initial settings including flow control settings
    //@param PortName name of connection to use for e.g. "COM1"
    //@param InitialSettings structure holding the initial settings of the connection to be used, see @ExtendedSerialPortParameters for more information
    //@param RxBufferSize Size of receive buffer in bytes
    //@param TxBufferSize Size of transmit buffer in bytes
    public PPCSerial(string PortName, ExtendedSerialPortParameters InitialSettings, UInt32 RxBufferSize, UInt32 TxBufferSize)
    {
      m_strPortName = PortName;
      m_rxBufferSize = RxBufferSize;
      m_txBufferSize = TxBufferSize;

      Init();
      m_portSettings = InitialSettings;
    }

    ~PPCSerial()
    {
      // Closes the port if the object is collected while still open without Dispose.
      Dispose();
    }
    #endregion

    #region Properties

    //returns state of Serial Port Object
    //@retval true Serial Port Object is open
    //@retval false Serial Port Object is closed
    public bool IsOpen {
      get {
        return m_bIsOpen;
      }
    }

    public string Port {
      get {
        return m_strPortName;
      }
      set 
      {
        // Takes effect only at the next Open, since the handle is created from this name there.
        m_strPortName = value;
      }
    }
   
    // Gets Serial Parameters 
    public ExtendedSerialPortParameters Parameters
    {
      get
      {
        return m_portSettings;
      }
    }
    #endregion

    #region Member functions

    //Initialization of Serial Port Object
    private void Init() {

      //init serial parameters
      m_portSettings = new ExtendedSerialPortParameters();

      //init event handlers
      m_SerialReceiver.DataReceived += new DataReceivedEvent(m_SerialReceiver_DataReceived);
      m_SerialReceiver.ReceiveError += new ReceiveErrorEvent(m_SerialReceiver_ReceiveError);

      m_SerialSender.DataSend += new DataSendEvent(m_SerialSender_DataSend);
      m_SerialSender.SendError += new SendErrorEvent(m_SerialSender_SendError);

    }
    
    //Close Serial Port Object
    //@retval true close successful
    //@retval false close failed
    public bool Close() {

      // Sender and receiver are stopped even when the port is not open.
      m_SerialSender.Close();
      m_SerialReceiver.Close();
      // Waits for the reader thread to end, so a following Open cannot leave two of them on one
      // handle.
      if (m_ReceiveThread != null && m_ReceiveThread != Thread.CurrentThread)
        m_ReceiveThread.Join();
      m_ReceiveThread = null;

      // Already closed: returns false and raises no CommunicationClosed.
      if (!m_bIsOpen) {
        return false;
      }

      // State is reset and the event raised only if the handle closes; on failure the object stays
      // open so Close can be retried.
      if (CommAPI.CloseHandle(m_hPort)) {
        m_bIsOpen = false;
        m_hPort = (IntPtr)(-1);

        if (m_CommunicationClosed != null)
        {
          m_CommunicationClosed(this);
        }
        return true;
      }

      return false;
    }

    //Open Serial Port Object
    //@retval true open successful
    //@retval false open failed
    public bool Open()
    {
        // A second Open returns false without raising OpenError.
        if (m_bIsOpen == true)
            return false;

        m_hPort = CommAPI.CreateFile(m_strPortName);
        if (m_hPort == (IntPtr)(-1))
        {
            int iError = Marshal.GetLastWin32Error();

            // Raised before deciding between returning false and throwing, so handlers see both
            // outcomes.
            if (m_OpenError != null)
            {
                m_OpenError(this);
            }

            if (iError == ERROR_ACCESS_DENIED)//File is busy, can be due to another application
                return false;
            else
            {
                throw new SerialException(String.Format("CreateFile Failed: {0}", iError));
            }
        }
        // Set before configuring, so Close can release the handle if a later step throws.
        m_bIsOpen = true;

        //Set Parameters
        DCB dcb = new DCB(m_portSettings, this.m_rxBufferSize);

        DCB WrkDcb = new DCB(m_portSettings, this.m_rxBufferSize);
        // Starts from the driver's current state; only the framing and flow fields below are
        // overwritten, all other DCB fields keep their driver values.
        CommAPI.GetCommState(m_hPort, WrkDcb);

        WrkDcb.BaudRate = dcb.BaudRate;
        WrkDcb.ByteSize = dcb.ByteSize;
        WrkDcb.ParityBits = dcb.ParityBits;
        WrkDcb.StopBits = dcb.StopBits;
        WrkDcb.fDtrControl = dcb.fDtrControl;
        WrkDcb.fRtsControl = dcb.fRtsControl;
        WrkDcb.fOutxCtsFlow = dcb.fOutxCtsFlow;
        WrkDcb.fOutxDsrFlow = dcb.fOutxDsrFlow;

        // A driver that refuses the settings fails the open, and the handle is released.
        if (!CommAPI.SetCommState(m_hPort, WrkDcb))
        {
            Close();
            return false;
        }

        //Set timeout behaviour
        CommTimeouts timeouts = new CommTimeouts();
        // Interval MaxValue with both read totals 0 makes each read return at once with whatever
        // is buffered, possibly nothing, hence the busy-waiting listener.
        timeouts.ReadIntervalTimeout = UInt32.MaxValue;
        timeouts.ReadTotalTimeoutConstant = 0;
        timeouts.ReadTotalTimeoutMultiplier = 0;
        // A write may take at most 100 ms regardless of length (multiplier 0), so fewer bytes than
        // requested can be written.
        timeouts.WriteTotalTimeoutConstant = 100;
        timeouts.WriteTotalTimeoutMultiplier = 0;

        if (!CommAPI.SetCommTimeouts(m_hPort, timeouts))
        {
            Close();
            return false;
        }

        //Initialize Receiver&Sender
        m_SerialReceiver.Init(m_hPort, m_rxBufferSize);
        // The receiver and sender share the one handle, and each is initialised before it is
        // opened.
        m_SerialReceiver.Open();

        m_SerialSender.Init(m_hPort);
        m_SerialSender.Open();

        //Listen to incoming data, use a separate thread due busy waiting
        m_ReceiveThread = new Thread(new ThreadStart(m_SerialReceiver.Listen));
        // A background thread does not keep the program running after its last window closes.
        m_ReceiveThread.IsBackground = true;

        // The listener starts only after the receiver is open, and CommunicationOpened follows it.
        m_ReceiveThread.Start();

        if (m_CommunicationOpened != null)
        {
            m_CommunicationOpened(this);
        }

        return true;
    }

    //Sends BREAK-signal on serial connection
    //@param Period Time in milliseconds
    public void BreakSignal(int Period)
    {
      // Blocks the calling thread for Period milliseconds while the line is held in break.
      CommAPI.SetCommBreak(m_hPort);
      Thread.Sleep(Period);
      CommAPI.ClearCommBreak(m_hPort);
    }

    //Write data to serial line
    //@param data array to write to serial line
    //@param bytesWritten actual count of written Bytes
    public void Write(byte[] data, out int bytesWritten)
    {
      // bytesWritten can be below data.Length when the write timeout expires.
      this.m_SerialSender.Write(data, out bytesWritten);
    }


    public void Dispose()
    {
      // Closes only on the first Dispose of an open port; later calls just set the flag again.
      if (!m_bDisposed && m_bIsOpen == true)
      {
        Close();
      }

      m_bDisposed = true;
      // Stops the finalizer from running Dispose a second time.
      GC.SuppressFinalize(this);
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Re-raised with this object as sender, so subscribers never see the internal receiver or
    /// sender.
    /// </summary>
    private void m_SerialReceiver_DataReceived(object sender, byte[] buffer, int received)
    {
      if (m_DataReceived != null)
      {
        m_DataReceived(this, buffer, received);
      }
    }

    private void m_SerialReceiver_ReceiveError(object sender, string strError)
    {
      if (m_ReceiveError != null)
      {
        m_ReceiveError(this, strError);
      }
    }

    private void m_SerialSender_DataSend(object sender, int bytesWritten)
    {
      if (m_DataSend != null)
      {
        m_DataSend(this, bytesWritten);
      }
    }

    private void m_SerialSender_SendError(object sender, string strError)
    {
      if (m_SendError != null)
      {
        m_SendError(this, strError);
      }
    }
    #endregion
  }
}
