namespace Syrora.OneApp.Lib.Hal.Wrapper.Infrastructure;

/// <summary>
/// Marks a class with the service it is registered as; the compositions register it.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class ContainerRegisteredAttribute : Attribute
{
    public Type As { get; set; }
    public bool Singleton { get; set; }
}
