// Stand-in for DryIoc.Microsoft.DependencyInjection (not served): the adapter pieces the code calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace DryIoc.Microsoft.DependencyInjection
{
    public static class DryIocAdapter
    {
        /// <summary>Makes the container answer the Microsoft DI abstractions and adds the given descriptors.</summary>
        public static IContainer WithDependencyInjectionAdapter(this IContainer container, IEnumerable<ServiceDescriptor> descriptors = null)
        {
            (container as Container)?.UseLastRegisteredFactory();
            container.RegisterDelegate<IServiceScopeFactory>(r => new DryIocServiceScopeFactory(r), Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            container.RegisterDelegate<IServiceProvider>(r => r, Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            if (descriptors != null)
                container.Populate(descriptors);
            return container;
        }

        public static void Populate(this IContainer container, IEnumerable<ServiceDescriptor> descriptors)
        {
            foreach (var descriptor in descriptors)
                container.RegisterDescriptor(descriptor);
        }

        public static void RegisterDescriptor(this IContainer container, ServiceDescriptor descriptor)
        {
            var reuse = descriptor.Lifetime == ServiceLifetime.Singleton ? Reuse.Singleton
                : descriptor.Lifetime == ServiceLifetime.Scoped ? Reuse.Scoped : Reuse.Transient;
            var serviceKey = descriptor.IsKeyedService ? descriptor.ServiceKey : null;
            if (descriptor.IsKeyedService)
            {
                if (descriptor.KeyedImplementationType != null)
                    container.Register(descriptor.ServiceType, descriptor.KeyedImplementationType, reuse, serviceKey: serviceKey, ifAlreadyRegistered: IfAlreadyRegistered.AppendNotKeyed);
                else if (descriptor.KeyedImplementationFactory != null)
                    container.Register(new DelegateFactory(r => descriptor.KeyedImplementationFactory(r, serviceKey), reuse), descriptor.ServiceType, serviceKey, IfAlreadyRegistered.Replace, true);
                else
                    container.Register(new InstanceFactory(descriptor.KeyedImplementationInstance), descriptor.ServiceType, serviceKey, IfAlreadyRegistered.Replace, true);
                return;
            }
            if (descriptor.ImplementationType != null)
                container.Register(descriptor.ServiceType, descriptor.ImplementationType, reuse, ifAlreadyRegistered: IfAlreadyRegistered.AppendNotKeyed);
            else if (descriptor.ImplementationFactory != null)
                container.Register(new DelegateFactory(r => descriptor.ImplementationFactory(r), reuse), descriptor.ServiceType, null, IfAlreadyRegistered.AppendNotKeyed, true);
            else
                container.Register(new InstanceFactory(descriptor.ImplementationInstance), descriptor.ServiceType, null, IfAlreadyRegistered.AppendNotKeyed, true);
        }

        public static IServiceProvider BuildServiceProvider(this IContainer container) => container;
    }

    public sealed class DryIocServiceScopeFactory : IServiceScopeFactory
    {
        private readonly IResolverContext _resolver;
        public DryIocServiceScopeFactory(IResolverContext resolver) { _resolver = resolver; }
        public IServiceScope CreateScope() => new DryIocServiceScope(_resolver.OpenScope());
    }

    public sealed class DryIocServiceScope : IServiceScope
    {
        private readonly IResolverContext _resolverContext;
        public DryIocServiceScope(IResolverContext resolverContext) { _resolverContext = resolverContext; }
        public IServiceProvider ServiceProvider => _resolverContext;
        public void Dispose() => _resolverContext.Dispose();
    }

    public sealed class DryIocServiceProviderFactory : IServiceProviderFactory<IContainer>
    {
        private readonly IContainer _container;
        public DryIocServiceProviderFactory(IContainer container = null) { _container = container; }

        public IContainer CreateBuilder(IServiceCollection services) =>
            (_container ?? new Container()).WithDependencyInjectionAdapter(services);

        public IServiceProvider CreateServiceProvider(IContainer container) => container;
    }
}
