using System.Reflection;

namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// This interface provides the Preference Manager access to the assemblies containing
/// preference objects and preference layouts
/// </summary>
public interface IPreferenceAssemblyRegistry
{
    /// <summary>
    /// Gets an array of assemblies that contain embedded preferences and main objects
    /// </summary>
    Assembly[] AssembliesForPreferenceLookup { get; }
}
