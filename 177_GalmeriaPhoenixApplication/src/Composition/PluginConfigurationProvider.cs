/*
 * Loads each named plugin assembly and lets it register its services. For every name, in array
 * order, an assembly already loaded in the current domain is reused, or else it is loaded by name.
 * Then the single type marked with PluginConfigurationAttribute is constructed with the
 * registrator, and that constructor does the registration.
 */
using DryIoc;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.Composition
{
    /// <summary>
    /// Class for configuring plugins.
    /// </summary>
    public class PluginConfigurationProvider
    {
        #region Fields

        private readonly string[] assemblyNames;

        #endregion

        #region Constructors

        public PluginConfigurationProvider(string[] assemblyNames)
        {
            this.assemblyNames = assemblyNames;
        }

        #endregion

        #region Methods
        public void Configure(IRegistrator registrator)
        {
            Assembly TryLoadAssembly(string assemblyName)
            {
                // Reuses an assembly already in the AppDomain, matched by simple name, before
                // trying to load it.
                var result = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(@in => @in.GetName().Name == assemblyName);
                if (result != null)
                {
                    return result;
                }

                // Only a missing file is tolerated, and that plugin is then skipped; other load
                // failures propagate.
                try
                {
                    return Assembly.Load(assemblyName);
                }
                catch (FileNotFoundException)
                {
                }

                return null;
            }

            foreach (var assemblyName in this.assemblyNames)
            {
                var pluginAssembly = TryLoadAssembly(assemblyName);
                if (pluginAssembly != null)
                {
                    ConfigureAssembly(pluginAssembly, registrator);
                }
            }
        }

        private void ConfigureAssembly(Assembly pluginAssembly, IRegistrator registrator)
        {
            // SingleOrDefault throws if two or more types carry the attribute; if none does, the
            // check below throws.
            var configuratorType = pluginAssembly.GetTypes().SingleOrDefault(t => t.GetCustomAttribute<PluginConfigurationAttribute>() != null);
            if (configuratorType == null)
            {
                throw new InvalidOperationException($"Unable to find single type with {nameof(PluginConfigurationAttribute)} in {pluginAssembly} assembly");
            }
            // The configurator needs a public constructor taking exactly one IRegistrator.
            var constructor = configuratorType.GetConstructor(new[] { typeof(IRegistrator) });
            if (constructor == null)
            {
                throw new InvalidOperationException($"Unable to find constructor with single parameter of type {nameof(IRegistrator)} in {configuratorType} type");
            }
            constructor.Invoke(new object[] { registrator });
        }

        #endregion
    }
}
