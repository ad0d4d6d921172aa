/*
 * Registers the callback wrapper in a service collection as a transient service built from the
 * logger provider that the container resolves.
 */
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HearingInstrumentCore.Composition
{
    public sealed class ContainerConfiguration
    {
        /// <summary>
        /// Configures the composition root for the application
        /// </summary>
        public void Configure(IServiceCollection serviceCollection)
        {
            
            // Each resolution creates a new wrapper. Resolving fails if no ILoggerProvider has
            // been registered.
            serviceCollection.AddTransient(provider => new ExternalCallbackWrapper(provider.GetRequiredService<ILoggerProvider>()) as IExternalCallbackWrapper);
        }        
    }
}
