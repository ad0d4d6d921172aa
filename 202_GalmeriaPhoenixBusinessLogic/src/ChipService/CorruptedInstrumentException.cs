/*
 * An exception type that adds no members of its own; each constructor passes its arguments to the
 * base Exception.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.ChipService
{
    public class CorruptedInstrumentException : Exception
    {
        public CorruptedInstrumentException() : base(string.Empty) { }
        
        public CorruptedInstrumentException(string message) : base(message) { }
        
        public CorruptedInstrumentException(string message, Exception innerException) : base(message,innerException) { }
    }
}
