namespace Syrora.MpConfig
{
    /// <summary>
    /// Selects the core dump memory map variant in GetCoreDumpMemoryMapByApplicationType.
    /// </summary>
    public enum ApplicationType
    {
        Primary,
        Maintenance,
        Uninitialized
    }
}
