/*
 * Base exception for the communication layer; catching it also catches the derived
 * SerialException, and its constructors only forward to Exception.
 */
using System;

namespace PPC_SerialCommunication
{
  public class SerialCommunicationException : Exception
  {
    public SerialCommunicationException()
    {
    }

    public SerialCommunicationException(string message) : base(message)
    {
    }

    public SerialCommunicationException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
