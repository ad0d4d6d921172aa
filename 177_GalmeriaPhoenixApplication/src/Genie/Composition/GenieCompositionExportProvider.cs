/*
 * Registers the application's services into a DryIoc registrator in three steps: general container
 * configuration, plugin configuration built from a fixed list of assembly names, and then three
 * singleton providers. The providers are registered last with Replace, so they take precedence
 * over any earlier registration of the same service types, including any made by the two
 * configuration steps.
 */
using System;
using DryIoc;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Syrora.MpConfig;
using Syrora.MpConfig.Core;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.Application.Genie.Composition
{
    public sealed class GenieCompositionExportProvider : IRegisterExports<DryIoc.IRegistrator>
    {
        /// <summary>
        /// These assembly names are passed to PluginConfigurationProvider. The array is static and
        /// not readonly, so every instance shares it.
        /// </summary>
        private static string[] PluginAssemblies =
 new string[] { "Phoenix.Application.TelririaCloud" };

        public void RegisterExports(DryIoc.IRegistrator registrator)
        {
            var containerConfiguration = new ContainerConfiguration();
            containerConfiguration.Configure(registrator);

            var pluginConfigurationProvider = new PluginConfigurationProvider(PluginAssemblies);
            pluginConfigurationProvider.Configure(registrator);

            // Register the singleton providers, replacing any implementation that is already registered
            registrator.Register(typeof(IPcsConfigurationProvider),
                DryIoc.DelegateFactory.Of(r => new FittingSoftwarePcsConfigurationProvider(r.Resolve<ICapabilitiesService>(), r.Resolve<ILoggerFactory>()), DryIoc.Reuse.Singleton),
                ifAlreadyRegistered: DryIoc.IfAlreadyRegistered.Replace);

            // Each delegate resolves its constructor dependencies only when the service is first
            // requested. Singleton reuse then keeps that instance for later requests.
            registrator.Register(typeof(IDduPackageCacheConfiguration),
                DryIoc.DelegateFactory.Of(r => new DduPackageCacheConfigurationProvider(r.Resolve<IConfigurationDataAddressProvider>()), DryIoc.Reuse.Singleton),
                ifAlreadyRegistered: DryIoc.IfAlreadyRegistered.Replace);

            registrator.Register(typeof(IApplicationVersionProvider),
                DryIoc.DelegateFactory.Of(r => new FittingSoftwareApplicationVersionProvider(r.Resolve<IPhoenixVersion>()), DryIoc.Reuse.Singleton),
                ifAlreadyRegistered: DryIoc.IfAlreadyRegistered.Replace);
        }
    }
}
