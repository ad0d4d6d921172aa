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
    }
}
