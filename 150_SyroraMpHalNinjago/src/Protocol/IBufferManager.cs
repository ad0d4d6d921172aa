namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Tracks the size of the buffers used within Ninjago. Keeps track of the overhead and available space for outgoing
    /// and ingoing NTF Frames/Fragments.
    /// </summary>
    public interface IBufferManager
    {
        /// <summary>
        /// The maximum size of a data that is allowed to be made outgoing
        /// </summary>
        int MaxOutgoingDataSize { get; }

        /// <summary>
        /// The size of the overhead for outgoing data, meaning how many excess bytes are needed to be added to a message,
        /// that is passed to Ninjago, in order for it to be sent to the Instrument
        /// </summary>
        int TransportOutgoingOverhead { get; }

        /// <summary>
        /// The size of the overhead for ingoing data, meaning how many excess bytes are will need to be able to be sent to Ninjago,
        /// in order for Ninjago to reassemble the whole message and pass it to the Medium.
        /// </summary>
        int TransportIngoingOverhead { get; }

        /// <summary>
        /// The maximum size of a data that is allowed to be received as ingoing
        /// </summary>
        int MaxIngoingDataSize { get; }

        /// <summary>
        /// The size of the Scratchpad used by the Ninjago instance
        /// </summary>
        int ScratchpadSize { get; }

        /// <summary>
        /// The size of the Cyclic Memory used by the Ninjago instance
        /// </summary>
        int CyclicMemorySize { get; }

        /// <summary>
        /// The memory buffer that is available to an Instrument
        /// </summary>
        int InstrumentTxBufferSize { get; }

        /// <summary>
        /// The size of the memory buffer that is available to Ninjago
        /// </summary>
        int InstrumentRxBufferSize { get; }

        /// <summary>
        /// The amount of Cyclic Memory that has been used
        /// </summary>
        int CyclicMemoryUsed { get; set; }
    }
}
