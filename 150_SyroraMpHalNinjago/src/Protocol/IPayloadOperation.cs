namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// A set of operations offered to interact with operations that interacts with payloads.
    /// Depending on the operation the data sent to transport protocol may be with or without a protocol overhead.
    /// The data interacted with through the operation has no overhead.
    /// Transport/Sequence protocol overhead is calculated through instances implementing the operation.
    /// </summary>
    public interface IPayloadOperation
    {
        /// <summary>
        /// Get size of read-operations continious contribution to payload size. To be used with IBufferManager.FitsInTransportBuffers.
        /// </summary>
        int ContributeReadSize { get; }

        /// <summary>
        /// Get size of write-operations continious contribution to payload size. To be used with IBufferManager.FitsInTransportBuffers.
        /// </summary>
        int ContributeWriteSize { get; }

        /// <summary>
        /// Get total operation contribution to payload size.
        /// </summary>
        int TotalContributeSize { get; }
        /// <summary>
        /// Specify the payload for this operation before concatenating.
        /// </summary>
        /// <param name="payload"></param>
        void AppendPayload(ByteBuffer payload);

        /// <summary>
        /// Should not generate any protocol headers and data should have 
        /// its origianl values. The mode of transport should be taken in to account.
        /// I/O (RX/TX).
        /// </summary>
        /// <param name="payload"></param>
        void ExtractPayload(ByteBuffer payload);

        /// <summary>
        /// A read operation will generate TX and RX (IO) data and write will only 
        /// generate a send (TX) of data to the instrument. If an operation is write,
        /// from he instruments perspective hte masters send data from the mater to 
        /// the slave and the instrument will acknowledge the command with Ack (valid and the receibed command) or Nack
        /// (Invalid received). IO payload in this context means that an instrument
        /// will Send an Ack/Nack back and this applies to instrument commands that exceeds
        /// the transport buffers in the MPHAL host.
        /// </summary>
        /// <returns></returns>
        bool IsRead();
    }
}
