using System.Windows;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Provides resource dictionaries for reloading.
/// </summary>
public interface IResourceDictionaryFactory
{
    /// <summary>
    /// Creates a dictionary from the given URI so resources can be reloaded.
    /// </summary>
    ResourceDictionary Create(Uri uri);
}
