/*
 * Registers the Uda workflow, function executor and context factories as transient services, each
 * built with a plain constructor, and a single shared CBOR serializer.
 */
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.MetaxRuntimeModel.Composition
{
    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            serviceCollection.AddTransient<IUdaWorkflowFactory>(_ => new UdaWorkflowFactory());
            serviceCollection.AddTransient<IUdaFunctionExecutorFactory>(_ => new UdaFunctionExecutorFactory());
            serviceCollection.AddTransient<IUdaContextFactory>(_ => new UdaContextFactory());
            // Singleton, unlike the factories above: every resolution in the container gets the
            // same serializer instance.
            serviceCollection.AddSingleton<Cbor.ICborSerializer>(_ => new Cbor.CborSerializer());
        }
    }
}
