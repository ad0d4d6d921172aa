/*
 * Lists DMA data width codes from 0x00 to 0x07, plus alias names that reuse two of those values.
 */
namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// DMA data width
    /// </summary>
    public enum DmaDataWidth
    {
        EightTo8 = 0x00,
        EightTo32RightAligned = 0x01,
        SixteenTo32RightAligned = 0x02,
        TwentyFourTo32RightAligned = 0x03,
        EightTo32LeftAligned = 0x04,
        SixteenTo32LeftAligned = 0x05,
        TwentyFourTo32LeftAligned = 0x06,
        ThirtyTwoTo32 = 0x07,
        /// <summary>
        /// W1 and Width8 equal EightTo8 (0x00), and W4 and Width32 equal ThirtyTwoTo32 (0x07).
        /// ToString on such a value may therefore return any of the names sharing it.
        /// </summary>
        W1 = EightTo8,
        W4 = ThirtyTwoTo32,
        Width8 = EightTo8,
        Width32 = ThirtyTwoTo32,
    }
}
