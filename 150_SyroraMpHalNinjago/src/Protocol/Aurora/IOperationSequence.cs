using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Sequence is a tcp/ip messaging concept to group request with certain characteristics together.
    /// Common properites is that they all must be of same type, ex. Get, Post or Error and can be
    /// individually identified of a unique 8 bit number assigned to it. 
    /// </summary>
    public interface IOperationSequence: IPayloadOperation
    {
        /// <summary>
        /// The id to the sequence.
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// The type of the sequence
        /// </summary>
        OperationSequenceType SequenceType { get; set; }

        /// <summary>
        /// Add an operation to this sequence that is adhering to the group properties.
        /// </summary>
        /// <param name="operation">instance to be added to sequence</param>
        void Add(IOperationAurora operation);

        /// <summary>
        /// Remove an operation to this sequence.
        /// </summary>
        /// <param name="operation"> instance to be removed from sequence</param>
        void Remove(IOperationAurora operation);

        /// <summary>
        /// Groups a couple of operations together with a group identity and operation type.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IOperationAurora> Operations { get; }

        /// <summary>
        /// Data concatenated from individual operations data attributes 
        /// </summary>
        ByteBuffer Data { get; }

        /// <summary>
        /// False if all operations no of same sequence. If not all operations are containt by the same sequence
        /// each operation output data is has error.
        /// </summary>
        SequenceStatus Status { get;}

        /// <summary>
        /// Specifies the type of error returned to transport error.
        /// </summary>
        ExecutionResult Result { get; set; }

        /// <summary>
        /// Used to calculate overhead from transport layers. 
        /// If an operation sequence is added to a sequence protocol, the aggregates calculation will be wrong 
        /// otherwise.
        /// </summary>
        int ContributeWriteSizeIncludingSequenceOverhead { get;}

        /// <summary>
        /// Used to calculate overhead from transport layers. 
        /// If an operation sequence is added to a sequence protocol, the aggregates calculation will be wrong 
        /// otherwise.
        /// </summary>
        int ContributeReadSizeIncludingSequenceOverhead { get;}
    }
}
