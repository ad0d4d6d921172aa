using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Used to group operations together to minimize transport overhead through sequences.
    /// </summary>
    internal interface ISequenceScheduler
    {
        /// <summary>
        /// Schedules multiple operations into the lowest number of requests for the size constraints of the instrument.
        /// Each operation is guaranteed to be user to consume all available memory in the instrument.
        /// </summary>
        /// <param name="state">shared state object for the programming protocol</param>
        /// <param name="operations">list of operations to schedule</param>
        /// <returns>Request </returns>
        IRequest Schedule(IProgrammingProtocolState state, IList<IOperationAurora> operations);
    }
}
