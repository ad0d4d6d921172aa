namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// DMA sizes used for defining number of elements to be read/written per DMA operation
    /// </summary>
    public enum DmaSize
    {
        /// <summary>
        /// The element count minus one is encoded, so One is 0 and Four is 3.
        /// </summary>
        One = 0x00,
        Two = 0x01,
        Three = 0x02,
        Four = 0x03,
    }
}
