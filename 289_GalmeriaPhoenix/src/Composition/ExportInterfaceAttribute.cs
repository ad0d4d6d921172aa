namespace Galmeria.Phoenix.Composition;

/// <summary>
/// Marks an interface whose implementations are exported as that interface.
/// </summary>
[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
public class ExportInterfaceAttribute : Attribute
{
    /// <summary>
    /// Gets or sets a value indicating whether the implementation is a singleton service.
    /// </summary>
    public bool IsSingleton { get; set; }
}
