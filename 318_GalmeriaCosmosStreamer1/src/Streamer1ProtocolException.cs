/*
 * Exception type for Streamer1 protocol errors that passes its optional message and inner
 * exception straight to the base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Cosmos.Streamer1
{
  [Serializable]
  public class Streamer1ProtocolException : Exception
  {
    public Streamer1ProtocolException() { }
    public Streamer1ProtocolException(string exceptionText) : base(exceptionText) { }
    public Streamer1ProtocolException(string exceptionText, Exception innerException) : base(exceptionText, innerException) { }
    /// <summary>
    /// Serialization constructor, which lets the base Exception rebuild its state when the
    /// exception is deserialized.
    /// </summary>
    protected Streamer1ProtocolException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  } // class Streamer1ProtocolException
} // Galmeria.Cosmos.Streamer1
