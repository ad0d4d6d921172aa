namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Enum represents the Chip family.
    /// </summary>
    public enum ChipFamilyId
    {
        /// <summary>
        /// The None family id.
        /// </summary>
        None = 0,

        /// <summary>
        /// The Jump3 family id.
        /// </summary>
        Jump3 = 1,

        /// <summary>
        /// The Fusion family id.
        /// </summary>
        Fusion = 2,

        /// <summary>
        /// The Aurora family id.
        /// </summary>
        Aurora = 9,

        /// <summary>
        /// The Fusion2 family id.
        /// </summary>
        Fusion2 = 11,
    }
}
