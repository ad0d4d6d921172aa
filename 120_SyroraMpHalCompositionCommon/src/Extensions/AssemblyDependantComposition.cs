/*
 * Finds a plugin assembly by its file name and loads it if it is not already in the process. It
 * then creates a named type from that assembly and calls that type's Configure method with the
 * caller's service collection. Subclasses supply the file name, the type name, the folders to
 * search relative to this library's directory, and whether subfolders are searched. Before
 * loading, Configure hooks AssemblyResolve so the plugin's dependencies are looked for next to
 * this library, then next to the plugin, then through dependency resolvers. That handler relies on
 * foundPluginBasePath, which Configure sets only when it finds the file on disk.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace Syrora.MpHal.Composition.Common.Extensions
{
    public abstract class AssemblyDependantComposition
    {
        /// <summary>
        /// Holds both full assembly names and file paths already tried, so a resolve that triggers
        /// itself again returns null instead of recursing.
        /// </summary>
        private readonly HashSet<string> AttemptedLoad = new HashSet<string>();
        private string foundPluginBasePath;
        private string basePath;

        private string BasePath
        {
            get
            {
                if (string.IsNullOrEmpty(basePath))
                {
                    // Resolves to the folder holding the Common assembly, computed once and then
                    // cached.
                    basePath = new FileInfo(typeof(ContainerConfiguration).Assembly.Location).Directory.FullName;
                }
                
                return basePath;
            }
        }
        protected abstract bool UseRecursiveSearch { get; }

        public abstract string AssemblyName { get; }

        public abstract string[] SearchFolders { get; }

        public abstract string AssemblyType { get; }

        public void Configure(IServiceCollection serviceCollection)
        {
            // Matches the simple name before the first comma plus ".dll", so
            // "Syrora.MpHal.Composition.Emulation, Version=..." matches
            // "Syrora.MpHal.Composition.Emulation.dll"; the comparison is case-sensitive and skips
            // dynamic assemblies.
            var assembly = AppDomain.CurrentDomain.GetAssemblies().Where(p => !p.IsDynamic).FirstOrDefault(x => x.FullName.Split(',').First() + ".dll" == AssemblyName);

            if (assembly == null)
            {
                string foundPath = null;

                foreach (var path in SearchFolders)
                {
                    // An empty entry never searches recursively, so the base folder itself is only
                    // checked directly, not the whole tree below it.
                    var searchRecursive = UseRecursiveSearch && string.IsNullOrEmpty(path) == false;

                    var fullSearchPath = Path.Combine(BasePath, path);

                    if (searchRecursive && Directory.Exists(fullSearchPath))
                    {
                        var paths = Directory.GetFiles(fullSearchPath, AssemblyName, SearchOption.AllDirectories);

                        // When the folder exists but holds no match, the loop moves to the next
                        // folder without also trying the direct path.
                        if (paths.Length == 0)
                        {
                            continue;
                        }

                        foundPath = paths.First();
                        // The folder of the first match becomes the plugin base that LoadAssembly
                        // searches second.
                        foundPluginBasePath = Path.GetDirectoryName(foundPath);
                        break;
                    }

                    var newPath = Path.Combine(fullSearchPath, AssemblyName);
                    if (File.Exists(newPath))
                    {
                        foundPath = newPath;
                        foundPluginBasePath = Path.GetDirectoryName(foundPath);
                        break;
                    }
                }

                if (string.IsNullOrEmpty(foundPath) == false)
                {
                    // Hooked before LoadFrom so dependencies requested while loading or
                    // instantiating go through LoadAssembly, and it stays hooked after Configure
                    // returns.
                    AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                    assembly = Assembly.LoadFrom(foundPath);
                }
            }

            // If the file is found in no folder, nothing is registered and no error is raised.
            if (assembly != null)
            {
                // The type needs a public parameterless constructor and a public instance method
                // named Configure that takes the collection.
                Type t = assembly.GetType(AssemblyType);
                var o = Activator.CreateInstance(t);
                var mi = t.GetMethod("Configure");

                mi.Invoke(o, new object[]
                {
                    serviceCollection
                });
            }
        }


        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return LoadAssembly(args.Name);
        }

        /// <summary>
        /// Tries, in order: an already loaded assembly with the same simple name, a matching .dll
        /// in BasePath, then one in the plugin folder, then the .deps.json based resolvers of this
        /// library and then of the plugin. It returns null when all of these fail.
        /// </summary>
        private Assembly LoadAssembly(string assemblyFullName)
        {
            if (AttemptedLoad.Contains(assemblyFullName))
            {
                return null;
            }
            
            AttemptedLoad.Add(assemblyFullName);

            var assemblyNameToResolve = assemblyFullName.Split(',').First();
            var loadedAlready = AppDomain.CurrentDomain.GetAssemblies().Where(p => !p.IsDynamic).FirstOrDefault(x => x.FullName.Split(',').First() == assemblyNameToResolve);
            if (loadedAlready != null)
            {
                return loadedAlready;
            }

            var filePath = Path.Combine(BasePath, assemblyNameToResolve + ".dll");
            var fileExist = File.Exists(filePath);
            // A path already passed to LoadAssemblyFrom is skipped, so a second request for it
            // falls through to the later lookups.
            if (fileExist && !AttemptedLoad.Contains(filePath))
            {
                return LoadAssemblyFrom(filePath);
            }

            // Requires foundPluginBasePath, which is set only when Configure located the plugin on
            // disk.
            filePath = Path.Combine(foundPluginBasePath, assemblyNameToResolve + ".dll");
            fileExist = File.Exists(filePath);
            if (fileExist && !AttemptedLoad.Contains(filePath))
            {
                return LoadAssemblyFrom(filePath);
            }


            // AssemblyDependencyResolver reads the component's .deps.json to map the requested
            // name to a file path.
            var dependencyResolver = new AssemblyDependencyResolver(typeof(ContainerConfiguration).Assembly.Location);
            var path = dependencyResolver.ResolveAssemblyToPath(new AssemblyName(assemblyFullName));

            if (path != null)
            {
                return Assembly.LoadFrom(path);
            }

            dependencyResolver = new AssemblyDependencyResolver(Path.Combine(foundPluginBasePath, AssemblyName));
            path = dependencyResolver.ResolveAssemblyToPath(new AssemblyName(assemblyFullName));

            if (path != null)
            {
                return Assembly.LoadFrom(path);
            }

            return null;
        }

        private Assembly LoadAssemblyFrom(string dllPath)
        {
            AttemptedLoad.Add(dllPath);
            return Assembly.LoadFrom(dllPath);
        }
    }
}
