/*
 * Describes a request that collects operation sequences, or single operations. It exposes read,
 * write and total size figures, an emptiness flag, the current sequence and operation, and a
 * settable Delay task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    internal interface IRequest
    {
        int ContributeReadSize { get; }
        int ContributeWriteSize { get; }
        int TotalContributeSize { get; }
        bool IsEmpty { get; }
        IList<IOperationSequence> Sequences { get; }
        IOperationSequence CurrentSequence { get; }
        IOperationAurora CurrentOperation { get; }
        Task Delay { get; set; }

        /// <summary>
        /// Add and Remove are each overloaded, taking either a whole sequence or a single Aurora
        /// operation.
        /// </summary>
        void Add(IOperationSequence operationSequence);
        void Remove(IOperationSequence operationSequence);
        void Add(IOperationAurora operation);
        void Remove(IOperationAurora operation);
    }
}
