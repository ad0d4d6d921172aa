using System;
using System.Windows;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Loads the resource dictionary a pack URI names (the strings and styles of a resource package,
/// e.g. "/Phoenix.Application.Resources.StringLibrary.en;component/AllStrings.xaml"), for the
/// appearance managers that merge them into the application's resources.
/// </summary>
[Export(typeof(IResourceDictionaryFactory), IsSingleton = true)]
public sealed class ResourceDictionaryFactory : IResourceDictionaryFactory
{
    public ResourceDictionary Create(Uri uri)
    {
        return new ResourceDictionary { Source = uri };
    }
}
