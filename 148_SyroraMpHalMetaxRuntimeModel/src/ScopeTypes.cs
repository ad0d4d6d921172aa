namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// The numeric values are stable, so persisted scopes must keep them.
    /// </summary>
    public enum ScopeTypes
    {
        General = 0,
        Boot = 1,
        Group = 2,
        Program = 3,

        // Earlier names of the same scopes, still used by the protocol layer's cache.
        Session = General,
        Runtime = Boot,
        Identification = Group,
        Record = Program,
        // The chip service's names of the general scope and the boot scope below it (NvRam / Ram, Shadow / Live,
        // General / User, General / Conditional) and of the program scope and the group scope below it
        // (Version / Diagnostic).
        NvRam = General,
        Ram = Boot,
        Undefined = 6,
        Shadow = General,
        Live = Boot,
        User = Boot,
        Conditional = Boot,
        Diagnostic = Group,
        Version = Program,
    }
}
