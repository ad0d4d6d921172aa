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
        Record = Program
    }
}
