namespace Syrora.OneApp.Lib.Storage.Contracts
{
    /// <summary>
    /// Applies to methods and their return values and holds no data, so it serves purely as a marker.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.ReturnValue)]
    public sealed class SecureReturnAttribute : Attribute
    {
    }
}
