  /*
   * Exposes an unsigned sequence number: its initial value, its current value, and a
   * GetAndIncrement step.
   */
  namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal interface IGattAdaptationSequencer
    {
        uint InitialSequenceNumber { get; }
        uint Value { get; }
        uint GetAndIncrement();
    }
}
