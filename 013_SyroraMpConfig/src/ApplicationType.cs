namespace Syrora.MpConfig
{
    /// <summary>
    /// Selects the core dump memory map variant in GetCoreDumpMemoryMapByApplicationType.
    /// </summary>
    public enum ApplicationType
    {
        Primary,
        Maintenance,
        Uninitialized,
        /// <summary>
        /// The runtime application image (the hardware abstraction model's name for <see cref="Primary"/>).
        /// </summary>
        Runtime = 200
    }
}
