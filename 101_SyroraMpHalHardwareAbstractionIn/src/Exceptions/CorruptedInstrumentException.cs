using System;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.Exceptions
{
    /// <summary>
    /// Instrument corruption is a temporary situation, occurring between when the corruption is detected and a recovery process succeeds or fails.
    /// If a recovery process fails, the instrument transitions to a corrupted state.
    /// If a recovery process succeeds, the instrument transitions back to a stable state.
    /// </summary>
    public sealed class CorruptedInstrumentException : Exception
    {
        public CorruptedInstrumentException() : base ("The instrument is corrupted.")
        {
        }
        
        /// <summary>
        /// Use this when the caller can say more precisely which part of the instrument is
        /// corrupted.
        /// </summary>
        public CorruptedInstrumentException(string message) : base (message)
        {
        }
        
        /// <summary>
        /// Keeps the original failure as the inner exception so its stack trace is preserved.
        /// </summary>
        public CorruptedInstrumentException(string message, Exception innerException) : base (message, innerException)
        {
        }
    }
}
