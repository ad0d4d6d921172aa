using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Hear Instrument Infrastructure message flags
    /// </summary>
    [Flags]
    public enum MessageFlags
    {
        /// <summary>
        /// No message flag
        /// </summary>
        None = 0,
        /// <summary>
        /// Flags can be combined, so a last fragment that also ends the message is 3.
        /// </summary>
        EndFragment = 1,
        EndMessage = 2
    }
}
