using System;
using System.Collections.Generic;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Logical.Hiid;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Turns operations into UTL messages with rising message counters.
    /// </summary>
    internal interface IUtlMessageScheduler
    {
        /// <summary>
        /// Optional method if you want to override the default ranges
        /// Default ML Version 1: 0x0000_0000..0x00FF_FFFF
        /// Default ML Version 2: 0x0100_0000..0x01FF_FFFF.
        /// </summary>
        void ResetMessageCounter(int value);

        /// <summary>
        /// Schedules an operation to be sent over UTL
        /// </summary>
        /// <param name="operation">Operation to be scheduled</param>
        /// <param name="services">Services of instrument</param>
        /// <returns>Created UTL message</returns>
        UtlMessage Schedule(IOperation operation, IDictionary<int, ServiceInfo> services);
    }
}
