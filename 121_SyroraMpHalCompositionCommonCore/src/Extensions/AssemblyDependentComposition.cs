/*
 * Runs a composition class from an assembly that is loaded only on demand. Configure first looks
 * for an already loaded, non-dynamic assembly whose simple name plus ".dll" equals AssemblyName.
 * If there is none, it probes SearchFolders under this library's directory, subscribes the
 * AssemblyResolve handler and loads the first file found. It then creates AssemblyType and invokes
 * its Configure with the collection. The handler and LoadAssembly share attemptedLoad, so each
 * requested name and each path is tried at most once across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.Composition.Common.Core.Extensions {
    public abstract class AssemblyDependentComposition {
        private string basePath;
        /// <summary>
        /// Holds both requested full assembly names and probed file paths, which keeps a resolve
        /// that triggers another resolve for the same name from looping.
        /// </summary>
        private readonly HashSet<string> attemptedLoad = new HashSet<string>();

        public abstract string AssemblyName { get; }
        public abstract string[] SearchFolders { get; }
        public abstract string AssemblyType { get; }

        private string BasePath {
            get {
                if (string.IsNullOrEmpty(basePath)) {
                    // Computed once from the location of this library's assembly and cached for
                    // later calls.
                    basePath = new FileInfo(typeof(ContainerConfiguration).Assembly.Location).Directory?.FullName;
                }

                return basePath;
            }
        }

        public void Configure(IServiceCollection serviceCollection) {
            // For example, "Syrora.MpHal.MediumService.JLink, Version=..." becomes
            // "Syrora.MpHal.MediumService.JLink.dll". The comparison is case-sensitive.
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().Where(p => !p.IsDynamic).FirstOrDefault(x => x.FullName?.Split(',').First() + ".dll" == AssemblyName);

            if (assembly == null) {
                string path = null;

                // Folders are tried in array order and the first existing file wins. An empty
                // entry means the base directory itself.
                foreach (string subFolder in SearchFolders) {
                    string dllPath = Path.Combine(BasePath, subFolder, AssemblyName);
                    if (File.Exists(dllPath)) {
                        path = dllPath;
                        break;
                    }
                }

                // When no file is found, nothing is loaded and Configure has no effect.
                if (!string.IsNullOrEmpty(path)) {
                    // The handler is subscribed before loading so that dependencies requested
                    // while loading or configuring can be located beside the assembly.
                    AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                    assembly = Assembly.LoadFrom(path);
                }
            }

            if (assembly != null) {
                // AssemblyType must be the namespace-qualified name, or this throws.
                Type composionType = assembly.GetType(AssemblyType) ?? throw new InvalidOperationException("Failed to get type from : " + AssemblyType);
                object objectInstance = Activator.CreateInstance(composionType);
                // When the type has no public method named Configure, nothing is invoked and no
                // error is raised.
                MethodInfo configureMethode = composionType.GetMethod("Configure");
                configureMethode?.Invoke(objectInstance, new object[] { serviceCollection });
            }
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            return LoadAssembly(args.Name);
        }

        private Assembly LoadAssembly(string assemblyFullName) {
            if (attemptedLoad.Contains(assemblyFullName)) {
                // Returning null lets the runtime try other handlers or report the assembly as not
                // found.
                return null;
            }

            attemptedLoad.Add(assemblyFullName);

            string assemblyNameToResolve = assemblyFullName.Split(',').First();

            Assembly loadedAssembly = AppDomain.CurrentDomain.GetAssemblies().Where(p => !p.IsDynamic).FirstOrDefault(x => x.FullName?.Split(',').First() == assemblyNameToResolve);

            if (loadedAssembly != null) {
                return loadedAssembly;
            }

            string dllPath = Path.Combine(BasePath, assemblyNameToResolve + ".dll");
            bool isAssemblyExistInBasePath = File.Exists(dllPath);
            if (isAssemblyExistInBasePath && !attemptedLoad.Contains(dllPath)) {
                return LoadMyDll(dllPath);
            }

            // The subdirectory search is recursive. Its result is used only when exactly one copy
            // exists, so duplicate copies are never loaded.
            var filesInSubDir = Directory.GetFiles(BasePath, assemblyNameToResolve + ".dll", SearchOption.AllDirectories);
            bool isAssemblyExistInSubDir = filesInSubDir.Length == 1;
            if (isAssemblyExistInSubDir && !attemptedLoad.Contains(filesInSubDir[0])) {
                return LoadMyDll(filesInSubDir[0]);
            }

            return null;
        }

        private Assembly LoadMyDll(string dllPath) {
            // The path is recorded so that a later resolve for the same file is refused.
            attemptedLoad.Add(dllPath);
            return Assembly.LoadFrom(dllPath);
        }
    }
}
