namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// DMA type
    /// </summary>
    public enum DmaType
    {
        /// <summary>
        /// SpecialMode selects one of the DmaSpecialMode values.
        /// </summary>
        Normal = 0x00,
        SpecialMode = 0x01,
        NonShadowRam = Normal
    }
}
