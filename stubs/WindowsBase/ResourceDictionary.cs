// Stand-in for WPF's System.Windows.ResourceDictionary (PresentationFramework) for the plain net10.0 builds: only the members the project calls.
using System.Collections.Generic;

namespace System.Windows
{
    /// <summary>
    /// Resources by key (the string resources the resource manager merges from the resource files). The XAML resource files themselves
    /// are loaded by the WPF program only.
    /// </summary>
    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> resources = new Dictionary<object, object>();

        public object this[object key]
        {
            get => resources.TryGetValue(key, out var value) ? value : null;
            set => resources[key] = value;
        }

        public bool Contains(object key) => resources.ContainsKey(key);

        public void Add(object key, object value) => resources.Add(key, value);

        /// <summary>
        /// The XAML resource file to load (a pack URI): compiled XAML resources are read by the WPF program only, so here none can
        /// be located (as WPF reports a resource it cannot locate).
        /// </summary>
        public Uri Source
        {
            get => null;
            set => throw new System.IO.IOException("Cannot locate resource '" + value + "': XAML resources are read by the WPF program only.");
        }
    }
}
