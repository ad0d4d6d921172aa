namespace Syrora.OneApp.Lib.Storage.Contracts
{
    /// <summary>
    /// Applies to methods only and holds no data, so it serves purely as a marker.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SecureReturnAttribute : Attribute
    {
    }
}
