using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Adaptation operations supported in version 0x01.0x02. 
    /// </summary>
    internal enum AdaptationOperationCode
    {
        /// <summary>
        /// Values 2 and 3 are not defined.
        /// </summary>
        PutGet = 0x00,
        Version = 0x01,
        Connect = 0x04,
        Disconnect = 0x05
    }
}
