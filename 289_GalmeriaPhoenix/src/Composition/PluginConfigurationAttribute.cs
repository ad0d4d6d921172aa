namespace Galmeria.Phoenix.Composition;

/// <summary>
/// Mark a class to resolve to a plugin instance if implementing <see cref="IPluginConfiguration"/>.
/// </summary>
[AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class PluginConfigurationAttribute : Attribute
{
    /// <summary>
    /// Create an instance of the <see cref="PluginConfigurationAttribute"/> attribute.
    /// </summary>
    public PluginConfigurationAttribute()
    { }
}
