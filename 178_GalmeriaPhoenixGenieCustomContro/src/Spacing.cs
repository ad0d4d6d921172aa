namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// This enum defines sizes for spacing
    /// </summary>
    public enum Spacing
    {
        /// <summary>
        /// Values are sizes: each name equals its numeric size, in steps of 4 up to 8 and of 8
        /// beyond.
        /// </summary>
        Zero = 0,
        XXS = 4,
        XS = 8,
        S = 16,
        M = 24,
        L = 32,
        XL = 40,
        XXL = 48,
        XXXL = 56,
        XXXXL = 64,
    }
}
