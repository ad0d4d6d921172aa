/*
 * Creates a DryIoc container with the Microsoft DI adapter and runs a fixed sequence of
 * composition steps, timing each one. Some steps register directly through the container's
 * IRegistrator. Others fill a ServiceCollection, which the final step copies into the container.
 * The logger is resolved only after every step has run, and it then records the collected timings.
 * Last, an instrument filter provider that accepts all instruments replaces any earlier
 * registration. The container and logger are returned as a pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using ContainerConfiguration = Galmeria.Phoenix.Application.Composition.ContainerConfiguration;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// The container builder.
    /// </summary>
    public class ContainerBuilder
    {
        /// <summary>
        /// Builds the container.
        /// </summary>
        /// <param name="additionalExportsProvider">The additional exports provider.</param>
        /// <returns>The container created.</returns>
        public (IContainer container, ILogging logger) Build(IRegisterExports<IRegistrator> additionalExportsProvider)
        {
            // WithDependencyInjectionAdapter lets the container accept the ServiceCollection
            // through Populate below.
            var container = new Container().WithDependencyInjectionAdapter();

            var registrator = (IRegistrator)container;

            // Each entry pairs a step name with its Stopwatch tick count, in the order the steps
            // ran.
            var startupStats = new List<(string componentName, long elapsedTicks)>();
            var serviceCollection = new ServiceCollection();

            // Array elements are evaluated left to right, so the steps run in the listed order,
            // and Populate runs last. Populate therefore picks up everything the earlier steps
            // added to serviceCollection. If any step throws, the exception leaves Build and no
            // timings are logged.
            startupStats.AddRange(new[]
            {
                Stopper("Application.Bootstrapper.Composition", () =>
                    new Galmeria.Phoenix.Application.Bootstrapper.Composition.ContainerConfiguration()
                        .Configure(registrator)),
                Stopper("Common.Composition.Windows", () => new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(serviceCollection)),
                Stopper("Configuration.Composition", () => new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(serviceCollection)),
                Stopper("Syrora.MpConfig.Composition", () => Syrora.MpConfig.Composition.ContainerConfiguration.Configure(serviceCollection)),
                Stopper("BusinessLogic.Composition", () => new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(registrator)),
                Stopper("BusinessLogic.Composition.CloudTransportExportsProvider", () => new Galmeria.Phoenix.BusinessLogic.Composition.CloudTransportExportsProvider().RegisterExports(registrator)),
                Stopper("Galmeria.Phoenix.HardwareAbstraction.Composition", () => new Galmeria.Phoenix.HardwareAbstraction.Composition.ContainerConfiguration().Configure(registrator)),
                Stopper("Syrora.MpHal.Composition.Windows", () => new Syrora.MpHal.Composition.Windows.ContainerConfiguration().Configure(serviceCollection)),
                Stopper("Syrora.MpHal.Composition.Common.Extensions.EmulationComposition",
                    () => Syrora.MpHal.Composition.Common.Extensions.EmulationComposition.Composition.Configure(serviceCollection)),
                Stopper("Syrora.MpHal.Composition.Extensions", () => new Syrora.MpHal.Composition.Extensions.ContainerConfiguration().Configure(serviceCollection)),
                Stopper("Application.Composition",
                    () => new Galmeria.Phoenix.Application.Composition.ContainerConfiguration().Configure(registrator)),
                Stopper("Brand.Composition", () => additionalExportsProvider.RegisterExports(registrator)),

                Stopper(
                    "Populating composition",
                    () => container.Populate(serviceCollection))
            });
            // This resolve depends on the composition steps having registered ILogging, which is
            // why it comes after all of them.
            var logging = container.Resolve<ILogging<ContainerBuilder>>();
            using (var setContainerInitializationPerformanceLog = logging.CreatePerformanceSensor(
                       "ContainersInitialization",
                       "Bootstrapper"))
            {
                foreach (var stat in startupStats)
                {
                    // The value passed is raw Stopwatch ticks, not milliseconds. At a 10 MHz
                    // frequency, 10,000 ticks is 1 ms.
                    setContainerInitializationPerformanceLog.LogMeasuredTime(elapsedTicks: stat.elapsedTicks, stepDescription: stat.componentName);
                }
            }
            var instrumentFilterProvider = new AllInstrumentFilterProvider();
            // IfAlreadyRegistered.Replace overrides any IInstrumentFilterProvider registered by
            // the steps above, including the brand exports. The provider supports "*". This
            // registration is not timed.
            container.RegisterInstance(typeof(Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider), instrumentFilterProvider, IfAlreadyRegistered.Replace);
            return (container, logging);
        }

        /// <summary>
        /// Runs configure synchronously and returns its name with the elapsed Stopwatch ticks. An
        /// exception from configure propagates without a result.
        /// </summary>
        private static (string, long) Stopper(string componentName, Action configure)
        {
            var component = Stopwatch.StartNew();
            configure();
            component.Stop();
            return (componentName, component.ElapsedTicks);
        }

        private sealed class TypeName
        {
            public TypeName(string assemblyFileNameWithoutExtension, string typeFullName)
            {
                this.AssemblyName = assemblyFileNameWithoutExtension;

                var exeFilePath = typeof(ContainerBuilder).Assembly.Location;
                var exeDirectory = Path.GetDirectoryName(exeFilePath);

                this.AssemblyFileName = Path.Combine(exeDirectory, assemblyFileNameWithoutExtension + ".dll");
                this.TypeAssemblyQualifiedName = typeFullName + ", " + assemblyFileNameWithoutExtension;
            }

            public string AssemblyName { get; }

            public string AssemblyFileName { get; }

            public string TypeAssemblyQualifiedName { get; }
        }
    }
}
