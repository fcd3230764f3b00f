/*
 * Serial-port exception, thrown when opening the port fails with any error other than access
 * denied.
 */
using System;
using PPC_SerialCommunication;

namespace PPC_Serial
{
  public class SerialException : SerialCommunicationException
  {
    public SerialException()
    {
    }

    public SerialException(string message) : base(message)
    {
    }

    public SerialException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
