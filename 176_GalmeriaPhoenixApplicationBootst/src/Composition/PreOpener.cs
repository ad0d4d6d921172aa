using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Galmeria.Phoenix.Application.Bootstrapper.Composition
{
    /// <summary>
    /// Loads the program's own assemblies next to the executable ahead of their first use: the compositions the
    /// container build runs first, the rest in the background after the start.
    /// </summary>
    public static class PreOpener
    {
        private static readonly string[] OwnPrefixes = { "Galmeria.", "Syrora.", "GALMERIA." };

        /// <summary>Loads the composition assemblies the container build needs.</summary>
        public static void PreOpenAssembliesNeededInInitialLoad()
        {
            PreOpen(name => name.Contains(".Composition", StringComparison.Ordinal));
        }

        /// <summary>Loads every other assembly of the program that is not loaded yet.</summary>
        public static void PreOpenAllAssemblies()
        {
            PreOpen(name => true);
        }

        private static void PreOpen(Func<string, bool> include)
        {
            var folder = Path.GetDirectoryName(typeof(PreOpener).Assembly.Location);
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (!OwnPrefixes.Any(p => name.StartsWith(p, StringComparison.Ordinal)) || loaded.Contains(name) || !include(name))
                {
                    continue;
                }

                try
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (BadImageFormatException)
                {
                    // A native library of the program: nothing to pre-open.
                }
            }
        }
    }
}
