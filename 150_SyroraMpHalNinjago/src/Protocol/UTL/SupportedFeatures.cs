using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Features supported by the UTL connection.
    /// </summary>
    [Flags]
    public enum SupportedFeatures
    {
        /// <summary>
        /// A flags enum, so Default and Events can be combined.
        /// </summary>
        None = 0x0,
        Incompatible = 0x1,
        Default = 0x2,
        Events = 0x4
    }
}
