/*
 * Hands out sequence numbers that cycle through 0 to 15, starting from a random value kept in
 * InitialSequenceNumber.
 */
using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal class GattAdaptationSequencer : IGattAdaptationSequencer
{
    private const byte MaxSequenceNumber = 15;
    private uint sequenceNumber;

    public GattAdaptationSequencer()
    {
        this.sequenceNumber = (uint)new Random().Next(0, MaxSequenceNumber + 1);
        this.InitialSequenceNumber = this.sequenceNumber;
    }

    public uint InitialSequenceNumber { get; }

    public uint Value => this.sequenceNumber;

    public uint GetAndIncrement()
    {
        var sequenceNumberToReturn = this.sequenceNumber;
        // Returns the current value, then advances, with 15 wrapping to 0; a start of 14 yields
        // 14, 15, 0, 1.
        this.sequenceNumber = this.sequenceNumber == MaxSequenceNumber ? 0 : ++this.sequenceNumber;

        return sequenceNumberToReturn;
    }
}
