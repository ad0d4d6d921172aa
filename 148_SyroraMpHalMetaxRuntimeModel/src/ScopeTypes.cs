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
        NvRam = 4,
        Ram = 5,
        Undefined = 6,
        Shadow = 7,
        Live = 8,
        User = 9,
        Conditional = 10,
        Diagnostic = 11,
        Version = 12,
    }
}
