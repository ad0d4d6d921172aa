namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Different family IDs.
    /// </summary>
    public enum ChipFamilyId
    {
        /// <summary>
        /// Id not provided.
        /// </summary>
        None = 0,

        /// <summary>
        /// Jump3 family.
        /// </summary>
        Jump3 = 1,

        /// <summary>
        /// fusion family.
        /// </summary>
        Fusion = 2,

        /// <summary>
        /// Aurora family
        /// </summary>
        Aurora = 9,
        /// <summary>
        /// The values are not contiguous. Keep the numbers as they are, because families are
        /// matched by numeric value.
        /// </summary>
        Fusion2 = 11,
    }
}
