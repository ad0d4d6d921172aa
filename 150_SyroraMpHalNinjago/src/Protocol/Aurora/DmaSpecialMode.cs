/*
 * Lists four DMA special-mode codes, 0x00 to 0x03. SwDebugFillPattern reuses Fill8Bit's value,
 * 0x00.
 */
namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// DMA special modes
    /// </summary>
    public enum DmaSpecialMode
    {
        Fill8Bit = 0x00,
        Fill32Bit = 0x01,
        ReadModifyWrite8Bit = 0x02,
        ReadModifyWrite32Bit = 0x03,
        SwDebugFillPattern = Fill8Bit
    }
}
