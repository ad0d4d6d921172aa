namespace Syrora.MpHal.Ninjago.Protocol.StackLayer
{
    /// <summary>
    /// Layer codes used to indicate the layer in the software or communication stack<br/>
    /// that a message was originated from. Mostly used for error diagnostics.
    /// </summary>
    public enum LayerCode
    {
        MediumLayer = 0x01,
        ProtocolLayer = 0x02,
        TransportLayer = 0x03,
        UnlockProfileLayer = 0x04,
        BaseProfileLayer = 0x05,

        InstrumentSequenceLayer = 0x0F,

        /// <summary>
        /// 0xFF is the top value of one byte.
        /// </summary>
        MetaXLayer = 0xFF,

        /// <summary>
        /// Used to indicate an undefined or unsupplied layer, which may for example
        /// indicate that a new response was received that is not yet supported.
        /// </summary>
        Undefined = 0x00
    }
}
