using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>   A sequence scheduler. </summary>
    /// <seealso cref="ISequenceScheduler"/>
    internal class SequenceScheduler : ISequenceScheduler
    {
        /// <summary>
        /// The retry back-off is in milliseconds and is indexed by the failed check count. Counts
        /// of 4 or more stay at 100.
        /// </summary>
        private static readonly int[] Delays = {0, 10, 25, 50, 100};

        private readonly IBufferManager bufferManager;
        
        /// <summary>   Constructor. </summary>
        /// <param name="bufferManager"> The buffer manager. </param>
        public SequenceScheduler(IBufferManager bufferManager)
        {
            ArgumentNullException.ThrowIfNull(bufferManager);

            this.bufferManager = bufferManager;
        }

        public IRequest Schedule(IProgrammingProtocolState state, IList<IOperationAurora> operations)
        {
            
            var request = new Request();
            // Posts are scheduled first, so that gets can then be sized against the request the
            // posts have already filled.
            SchedulePosts(request, state, operations);
            ScheduleGets(request, state, operations);
            return request;
        }

        

        private void SchedulePosts(IRequest request, IProgrammingProtocolState state, IList<IOperationAurora> operations)
        {
            while (DoSchedulePost(state, operations))
            {
                var nextOperation = GetNextOperation(state, operations);
                // First the scheduler tries to append the operation to the current post sequence.
                // If that overflows a buffer, the operation is taken out again and a new sequence
                // is tried instead.
                if (Concatenate(request, nextOperation))
                {
                    request.Add(nextOperation);
                    if (FitsInBuffers(request))
                    {
                        // Concatenation always takes the head of the queue here. That holds
                        // because a pending status check is never concatenable with a different
                        // opcode.
                        operations.RemoveAt(0);
                        bufferManager.CyclicMemoryUsed += nextOperation.TotalContributeSize;
                        continue;
                    }
                    request.Remove(nextOperation);
                }

                if (!AddPostCondition(request, nextOperation, state))
                {
                    break;
                }

                
                // AddPostCondition has already ensured that NextSequenceId has a value.
                var sequence = OperationSequence.CreatePost(state.NextSequenceId!.Value);
                request.Add(sequence);
                request.Add(nextOperation);
                if (!FitsInBuffers(request))
                {
                    request.Remove(sequence);
                    // Throwing only when nothing at all is scheduled or in flight prevents an
                    // endless loop on an operation that can never fit. Otherwise the operation
                    // waits for the next request.
                    if (request.IsEmpty && !state.PostSequences.Any())
                    {
                        throw new InvalidOperationException("The operation size exceeds buffers: " + sequence + ", " + bufferManager);
                    }
                    break;
                }
                state.PostSequences.Add(sequence);
                operations.Remove(nextOperation);
                // A pending status check is consumed once it has been placed in a post.
                state.CheckApplicationStatus = null;
                bufferManager.CyclicMemoryUsed += sequence.TotalContributeSize;
                
            }

            ScheduleDelay(request, state);
        }

        private static void ScheduleDelay(IRequest request, IProgrammingProtocolState state)
        {
            // The delay grows with the failed checks of the last scheduled sequence. With no
            // sequence, the delay is 0.
            var failedCheckCount = request.CurrentSequence == null ? 0 : state.GetFailedCheckCount(request.CurrentSequence.Id);
            request.Delay = Task.Delay(Delays[Math.Min(failedCheckCount, Delays.Length - 1)]);
        }

        private static bool DoSchedulePost(IProgrammingProtocolState state, IList<IOperationAurora> operations) =>
            (operations.Any() || state.CheckApplicationStatus != null) && !state.StopExecution;

        private static IOperationAurora GetNextOperation(IProgrammingProtocolState state, IList<IOperationAurora> operations)
        {
            IOperationAurora? nextOperation = state.CheckApplicationStatus;
            return nextOperation ?? operations.First();
        }

        private void ScheduleGets(IRequest request, IProgrammingProtocolState state, IList<IOperationAurora> operations)
        {
            // When execution is stopped, no gets are scheduled, so outstanding posts are left
            // unread.
            if (state.StopExecution)
            {
                return;
            }           

            var processedSequences = PostsToProcess(request, state, operations);

            foreach (var queuedSequence in processedSequences)
            {
                var sequence = OperationSequence.CreateGet(queuedSequence.Id, queuedSequence.Operations);
                request.Add(sequence);

                // Gets that do not fit the transport buffers are dropped silently and left for a
                // later request.
                if (!bufferManager.FitsInTransportBuffers(request.ContributeWriteSize, request.ContributeReadSize))
                {
                    request.Remove(sequence);
                }
            }
        }

        private static IList<IOperationSequence> PostsToProcess(IRequest request, IProgrammingProtocolState state,
            IList<IOperationAurora> operations)
        {
            // In these cases a get is scheduled for every outstanding post.
            if (request.IsEmpty || !operations.Any() || !Combinable(state))
            {
                return state.PostSequences;
            }

            // If combinable we want to add the next post sequences to the get request
            var processedSequences = state.PostSequences.Except(request.Sequences).ToList();
            if (processedSequences.Any())
            {
                return processedSequences;
            }

            // If combinable we want to add a get request if there isn't already something somewhere
            return new List<IOperationSequence>();
        }

        private static bool AddPostCondition(IRequest request, IOperationAurora operation,
            IProgrammingProtocolState state)
        {
            // Always add posts if we have a next sequence id. The protocol should always be allowed to add posts. Not to 
            // mix post and gets together we determine if the last operation..
            if (!state.NextSequenceId.HasValue)
            {
                return false;
            }
            
            if (request.IsEmpty && Combinable(state))
            {
                // .. If there isn't a previous one, and the protocol state is combinable (this is used to make sure that 
                // after for instance a writeMemory we always add a read to readback stuff to ensure the command applied).
                return true;
            }
            
            // Or if there is a previous one and they are both combinable. If a combinable isn't added we will add a get request and 
            // freeze the state until the request is done. If we then get a nextSequenceId we can add a new sequence after the post.
            return request.CurrentOperation?.Combinable == true && operation.Combinable;
        }

        private static bool Concatenate(IRequest request, IOperationAurora nextOperation)
        {
            var previousOperation = request.CurrentOperation;
            if (previousOperation is null)
            {
                return false;
            }
            var numOfConcatenations = request.CurrentSequence?.Operations.Count();
            var concatenate = (nextOperation.IsConcatenable() &&
                nextOperation.OperationCode == previousOperation.OperationCode);
            // When MaxConcatenations is zero or negative, there is no limit.
            concatenate &= numOfConcatenations.HasValue &&
                (numOfConcatenations.Value < previousOperation.MaxConcatenations ||
                !(previousOperation.MaxConcatenations > 0));

            return concatenate;
        }

        private static bool Combinable(IProgrammingProtocolState state)
        {
            // The state counts as combinable only when no outstanding post holds a non-combinable
            // operation. With no posts, it is true.
            return !state.PostSequences.Any(s => s.Operations.Any(o => !o.Combinable));
        }

        // This is not 100% accurate as we don't know the type of command yet
        private bool FitsInBuffers(IRequest request)
        {
            var operationSequence = request.CurrentSequence!;
            if (operationSequence.SequenceType != OperationSequenceType.Post)
            {
                throw new ArgumentException("Current sequence must be a of type post", nameof(request));
            }
            var operation = request.CurrentOperation!;
            var fitsInBuffers =
                bufferManager.FitsInScratchpad(operationSequence.TotalContributeSize);
            // Cyclic memory is checked per operation and not per sequence, because each
            // operation's size is added to CyclicMemoryUsed on its own.
            fitsInBuffers &= bufferManager.FitsInCyclicMemory(operation.TotalContributeSize);
            fitsInBuffers &=
                bufferManager.FitsInTransportBuffers(request.ContributeWriteSize, request.ContributeReadSize);

            // We also need to check that the read buffers will fit to be able to add relevant get requests
            var getRequest = OperationSequence.CreateGet(operationSequence.Id, operationSequence.Operations);
            fitsInBuffers &= bufferManager.FitsInTransportBuffers(0, getRequest.ContributeReadSizeIncludingSequenceOverhead);
            return fitsInBuffers;
        }
    }
}
