using System;
using System.Globalization;

namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Tracks the size of the buffers used within Ninjago. Keeps track of the overhead and available space for outgoing
    /// and ingoing NTF Frames/Fragments.
    /// </summary>
    public class BufferManager : IBufferManager
    {
        #region private parameters

        private int mediumTxBufferSize;

        private int mediumRxBufferSize;

        #endregion

        public int TransportOutgoingOverhead { get; private set; }

        public int TransportIngoingOverhead { get; private set; }

        /// <summary>
        /// These public setters let callers override the computed limits until the next
        /// recalculation replaces them.
        /// </summary>
        public int MaxIngoingDataSize { get; set; }

        public int MaxOutgoingDataSize { get; set; }

        /// <summary>
        /// The NinjaGo scratchpad is used to read and reassemble response messages, as well as events.
        /// The standard scratch pad is 2048 bytes.
        /// </summary>
        public int ScratchpadSize { get; private set; } = 2048;

        /// <summary>
        /// The NinjaGo cyclic memory size keeps track of fragments, transaction and classes resources size.
        /// Standard NinjaGo memory size is 4096.
        /// </summary>
        public int CyclicMemorySize { get; private set; } = 4096;

        public int InstrumentTxBufferSize { get; private set; } = 1600;

        public int InstrumentRxBufferSize { get; private set; } = 1600;

        public int CyclicMemoryUsed { get; set; }

        /// <summary>
        /// Constructor. Needs the buffer sizes for the Medium and the transport protocol overhead, in order to calculate available buffer sizes
        /// </summary>
        /// <param name="mediumTxBufferSize"></param>
        /// <param name="mediumRxBufferSize"></param>
        /// <param name="transportOutgoingOverhead"></param>
        /// <param name="transportIngoingOverhead"></param>
        public BufferManager(int mediumTxBufferSize, int mediumRxBufferSize, int transportOutgoingOverhead, int transportIngoingOverhead)
        {
            this.mediumTxBufferSize = mediumTxBufferSize;
            this.mediumRxBufferSize = mediumRxBufferSize;
            TransportOutgoingOverhead = transportOutgoingOverhead;
            TransportIngoingOverhead = transportIngoingOverhead;

            // Derived sizes must be computed before validation, since a too-large overhead shows
            // up only as a negative MaxIngoingDataSize or MaxOutgoingDataSize.
            CaluculateInAndOutgoingBufferSizes();
            ValidateBufferSizesNonNegative();
        }

        /// <summary>
        /// Returns true when the cyclic memory already used plus memoryUse stays within
        /// CyclicMemorySize; equality counts as fitting.
        /// </summary>
        public bool FitsInCyclicMemory(int memoryUse)
        {
            var totalSize = CyclicMemoryUsed + memoryUse;
            return totalSize <= CyclicMemorySize;
        }

        /// <summary>
        /// Scratchpad fit is checked alone, without adding CyclicMemoryUsed, so each message is
        /// measured against the whole scratchpad.
        /// </summary>
        public bool FitsInScratchpad(int memoryUse)
        {
            return memoryUse <= ScratchpadSize;
        }

        /// <summary>
        /// Each direction must fit on its own; both limits are inclusive.
        /// </summary>
        public bool FitsInTransportBuffers(int outgoingDataSize, int ingoingDataSize)
        {
            var largerThanTxBuffer = outgoingDataSize > MaxOutgoingDataSize;
            var largerThanRxBuffer = ingoingDataSize > MaxIngoingDataSize;

            return !largerThanTxBuffer && !largerThanRxBuffer;
        }

        /// <summary>
        /// Sets the TransportOverhead (following command to UpdateSesssionParametersRequest) of this client, e.g. the GATT-MTU - 3 Bytes of NTF Overhead
        /// </summary>
        public void SetTransportBufferSize(int ingoingTransportOverhead, int outgoingTransportOverhead)
        {
            TransportIngoingOverhead = ingoingTransportOverhead;
            TransportOutgoingOverhead = outgoingTransportOverhead;

            CaluculateInAndOutgoingBufferSizes();
            ValidateBufferSizesNonNegative();
        }

        /// <summary>
        /// When not set ignores the parameter.
        /// This method enables the possibility of setting the buffer sizes, and is usefull for environments with memory-constraints.
        /// </summary>
        /// <param name="newCyclicMemorySize"></param>
        /// <param name="newScratchpadSize"></param>
        /// <param name="newInstrumentTxBufferSize"></param>
        /// <param name="newInstrumentRxBufferSize"></param>
        /// <param name="newMediumTxBufferSize"></param>
        /// <param name="newMediumRxBufferSize"></param>
        public void SetBufferSizes(int newCyclicMemorySize, int newScratchpadSize, int newInstrumentTxBufferSize, int newInstrumentRxBufferSize, int newMediumTxBufferSize, int newMediumRxBufferSize)
        {
            // Zero means leave unchanged, so a size can never be set to zero through this method;
            // negatives are taken and then rejected by the validation below.
            if (newCyclicMemorySize != 0) CyclicMemorySize = newCyclicMemorySize;
            if (newScratchpadSize != 0) ScratchpadSize = newScratchpadSize;
            if (newInstrumentRxBufferSize != 0) InstrumentRxBufferSize = newInstrumentRxBufferSize;
            if (newInstrumentTxBufferSize != 0) InstrumentTxBufferSize = newInstrumentTxBufferSize;
            if (newMediumTxBufferSize != 0) mediumTxBufferSize = newMediumTxBufferSize;
            if (newMediumRxBufferSize != 0) mediumRxBufferSize = newMediumRxBufferSize;

            CaluculateInAndOutgoingBufferSizes();
            ValidateBufferSizesNonNegative();
        }

        /// <summary>
        /// Each direction is capped by the smaller of the medium buffer and the instrument's
        /// opposite buffer, less the transport overhead. With defaults 1600 and a medium Rx of 2000
        /// and overhead 3, MaxIngoingDataSize is min(1997, 1597) = 1597.
        /// </summary>
        private void CaluculateInAndOutgoingBufferSizes()
        {
            // Incoming data is sent by the instrument, so it is limited by InstrumentTxBufferSize,
            // not the Rx size.
            MaxIngoingDataSize = Math.Min(mediumRxBufferSize - TransportIngoingOverhead, InstrumentTxBufferSize - TransportIngoingOverhead);
            MaxOutgoingDataSize = Math.Min(mediumTxBufferSize - TransportOutgoingOverhead, InstrumentRxBufferSize - TransportOutgoingOverhead);
        }

        private void ValidateBufferSizesNonNegative()
        {
            if (mediumTxBufferSize < 0 || mediumRxBufferSize < 0 || TransportOutgoingOverhead < 0 || TransportIngoingOverhead < 0 || InstrumentTxBufferSize
                < 0 || InstrumentRxBufferSize < 0 || CyclicMemorySize < 0 || ScratchpadSize < 0 || MaxIngoingDataSize < 0 || MaxOutgoingDataSize < 0 ||
                CyclicMemoryUsed < 0)
            {
                // The exception fires after the fields are already assigned, so the instance keeps
                // the rejected values.
                throw new InvalidOperationException("Buffers sizes must be non-negative. " + this);
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Buffer sizes\n" +
                "Cyclic memory: {0}\n" +
                "Scratchpad: {1}\n" +
                "Max ingoing data: {2}\n" +
                "Max outgoing data: {3}\n",
                CyclicMemorySize, ScratchpadSize, MaxIngoingDataSize, MaxOutgoingDataSize);
        }
    }
}
