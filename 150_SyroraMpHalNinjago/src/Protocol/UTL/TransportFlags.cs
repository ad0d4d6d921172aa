using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// UTL transport flags.
    /// </summary>
    [Flags]
    public enum TransportFlags
    {
        /// <summary>
        /// Bits 0x20 and 0x10 are combined with other header bits in the same byte.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// The transport part is the final part of the message.
        /// </summary>
        Final = 0x20,

        /// <summary>
        /// Indicates that the supporting encryption layer shall handle encryption.
        /// </summary>
        Secure = 0x10
    }
}
