namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Specifies the type of transport frame.
    /// </summary>
    public enum TransportFrameType
    {
        /// <summary>
        /// The continuation type follows a Data frame.
        /// </summary>
        Control = 0x0,
        Data = 0x01,
        DataContinuation = 0x02
    }
}
