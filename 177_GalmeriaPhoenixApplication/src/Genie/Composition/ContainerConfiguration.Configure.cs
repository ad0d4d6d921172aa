using System;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock.Predicates;
using Galmeria.Phoenix.Application.RemoteAssistance.VisibilityProvider;
using Galmeria.Phoenix.BrandViews;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.CommonUI.Support;
using Syrora.MpConfig;
using Syrora.MpConfig.Core;

namespace Galmeria.Phoenix.Application.Genie.Composition
{
    /// <summary>
    /// The brand's registrations: every [Export] of the brand's parts that are in the build (the providers of
    /// this part, the brand's remote-assistance predicates of Galmeria.Phoenix.BrandViews), in the form the
    /// application's ContainerConfiguration uses; and the [Export]s of the application's UI assemblies next to the
    /// program (the common UI and its support, the remote-assistance module, the brand's shared views and its views with
    /// their modules), as the business-logic composition registers its own.
    /// </summary>
    public sealed partial class ContainerConfiguration
    {
        private static readonly string[] ApplicationAssemblies = { "Phoenix.Application.CommonUI*.dll", "Galmeria.Phoenix.Application.RemoteAssistance.dll", "Phoenix.Application.GenieSharedViews.dll", "Galmeria.Phoenix.GenieViews.dll" };

        public void Configure(IRegistrator builder)
        {
            var folder = System.IO.Path.GetDirectoryName(typeof(ContainerConfiguration).Assembly.Location);
            Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration.RegisterExports(builder, ApplicationAssemblies
                .SelectMany(pattern => System.IO.Directory.GetFiles(folder, pattern)).Select(file => System.Reflection.Assembly.Load(System.Reflection.AssemblyName.GetAssemblyName(file))));
            builder.Register(typeof(IPcsConfigurationProvider),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new FittingSoftwarePcsConfigurationProvider(r.Resolve<ICapabilitiesService>(), r.Resolve<ILoggerFactory>(IfUnresolved.ReturnDefaultIfNotRegistered));
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(IDduPackageCacheConfiguration),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new DduPackageCacheConfigurationProvider(r.Resolve<IConfigurationDataAddressProvider>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(IOrganizerStepBasedRemoteAssistanceVisibilityProvider),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new RemoteAssistanceVisibilityProvider();
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(IRemoteAssistanceToggleLockPredicate),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new NavigationStepTogglePredicate(r.Resolve<Lazy<IEventAggregator>>(), r.Resolve<Lazy<INavigationControl>>());
                    },
                    Reuse.Transient
                )
            );
        }
    }
}
