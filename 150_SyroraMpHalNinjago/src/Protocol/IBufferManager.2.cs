using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Tracks instrument and host buffer sizes so that operations can be scheduled to fit them.
    /// </summary>
    public interface IBufferManager
    {
        #region Properties

        /// <summary>
        /// Overhead per direction, set through SetTransportBufferSize. It counts against the
        /// transport buffers in FitsInTransportBuffers.
        /// </summary>
        int TransportOutgoingOverhead { get;}
        int TransportIngoingOverhead { get;}
        int ScratchpadSize { get; }
        /// <summary>
        /// Settable so that the running usage can be checked against CyclicMemorySize.
        /// </summary>
        int CyclicMemoryUsed { get; set; }
        int InstrumentTxBufferSize { get; }
        int InstrumentRxBufferSize { get; }
        int CyclicMemorySize { get; }
        /// <summary>
        /// Settable outside SetBufferSizes, so a caller can narrow the limits after negotiation.
        /// </summary>
        int MaxOutgoingDataSize { get;  set; }
        int MaxIngoingDataSize { get;  set; }
        #endregion
        /// <summary>
        /// Define the sizes of the individual memory buffers.
        /// </summary>
        /// <param name="newCyclicMemorySize">Rx/Tx circular memory size</param>
        ///<param name="newScratchpadSize">Scratchpad size</param
        void SetBufferSizes(int newCyclicMemorySize, int newScratchpadSize, int newInstrumentTxBufferSize, int newInstrumentRxBufferSize, int newMediumTxBufferSize, int newMediumRxBufferSize);
        /// <summary>
        /// Takes the ingoing overhead first, which is the reverse of the property order above.
        /// </summary>
        void SetTransportBufferSize(int ingoingTransportOverhead, int outgoingTransportOverhead);
        /// <summary>
        /// Check if the memory use will fit in the cyclic memory.
        /// </summary>
        /// <param name="memoryUse">Amount of memory to check</param>
        /// <returns>true if the memory will fit</returns>
        bool FitsInCyclicMemory(int memoryUse);

        /// <summary>
        /// Check if the memory use will fit in the scratch pad.
        /// </summary>
        /// <param name="memoryUse">Amount of memory to check</param>
        /// <returns>true if the memory will fit</returns>
        bool FitsInScratchpad(int memoryUse);

        /// <summary>
        /// Verify if the request fits combined sum of outgoing and ingoing data reside in the transport buffers.
        /// </summary>
        /// <param name="outgoingDataSize"></param>
        /// <param name="ingoingDataSize"></param>
        /// <returns></returns>
        bool FitsInTransportBuffers(int outgoingDataSize, int ingoingDataSize);
    }
}
