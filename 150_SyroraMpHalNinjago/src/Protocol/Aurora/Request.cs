/*
 * Request gathers operation sequences and keeps a cursor on the last added sequence and operation,
 * so each added operation goes into the current sequence. Its sizes sum every sequence's
 * contribution, including per-sequence overhead. A sequence must be added before any operation,
 * and each removal moves the cursor back to the last item left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>   A request. </summary>
    /// <seealso cref="IRequest"/>
    internal class Request : IRequest {
        public IOperationAurora CurrentOperation { get; private set; }
        public IOperationSequence CurrentSequence { get; private set; }

        private readonly List<IOperationSequence> operationSequences = new List<IOperationSequence>();
        public IList<IOperationSequence> Sequences => operationSequences;

        public int ContributeWriteSize => operationSequences.Sum(s => s.ContributeWriteSizeIncludingSequenceOverhead);

        public int ContributeReadSize => operationSequences.Sum(s => s.ContributeReadSizeIncludingSequenceOverhead);

        public int TotalContributeSize => ContributeReadSize + ContributeWriteSize;

        /// <summary>
        /// Defaults to an already finished zero-length delay.
        /// </summary>
        public Task Delay { get; set; } = Task.Delay(0);

        public bool IsEmpty => !operationSequences.Any();

        public void Add(IOperationSequence operationSequence)
        {
            operationSequences.Add(operationSequence);
            // CurrentOperation is left as it was, so it may still point into the previous
            // sequence.
            CurrentSequence = operationSequence;
        }

        public void Add(IOperationAurora operation)
        {
            if (CurrentSequence == null)
            {
                throw new InvalidOperationException("Missing sequence. Add one first");
            }
            CurrentSequence.Add(operation);
            CurrentOperation = operation;
        }

        public void Remove(IOperationSequence operationSequence)
        {
            if (!operationSequences.Remove(operationSequence))
            {
                throw new ArgumentOutOfRangeException(nameof(operationSequence));
            }
            // The cursor falls back to the last remaining sequence, or null once the list is
            // empty.
            CurrentSequence = operationSequences.LastOrDefault();
        }

        public void Remove(IOperationAurora operation)
        {
            if (CurrentSequence == null)
            {
                throw new InvalidOperationException("Missing sequence. Add one first");
            }
            CurrentSequence.Remove(operation);
            // Only removing the current operation moves the cursor, to the last operation left in
            // the current sequence, or null.
            if (CurrentOperation == operation)
            {
                CurrentOperation = CurrentSequence.Operations.LastOrDefault();
            }
        }
    }
}
