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
        Program = 3
    }
}
