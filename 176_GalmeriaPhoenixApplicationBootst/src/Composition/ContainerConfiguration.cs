using System;
using System.Windows;
using DryIoc;
using Prism.Modularity;
using Prism.Events;
using IEventAggregator = Prism.Events.IEventAggregator;
using Prism.Ioc;
using Prism.Regions;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.FittingSoftware;
using GodzillaEventListProvider = Galmeria.Phoenix.Application.FittingSoftware.GodzillaEventListProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Syrora.MpConfig.Core;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.Application.Bootstrapper.Composition;

/// <summary>
/// Class holding bootstrapper registrations for DryIoc container.
/// </summary>
public sealed class ContainerConfiguration
{
  #region Public

  /// <summary>
  /// Configure IoC container with all necessary registrations.
  /// </summary>
  public void Configure(IRegistrator builder)
  {
    // Prism services go first so the bootstrapper registrations sit on top of them. Both methods
    // only register delegates, and the delegates run when something resolves, so the call order
    // doesn't fix the construction order.
    ConfigurePrism(builder);
    ConfigureBootstrapper(builder);
  }

  #endregion


  #region Private

  private void ConfigurePrism(IRegistrator builder)
  {
    builder.RegisterDelegate<IServiceLocator>(
      static r =>
        new DryIocServiceLocator(r),
      Reuse.Singleton);

    builder.RegisterDelegate(
      r =>
        new RegionAdapterMappings(),
      Reuse.Singleton);

    // One factory instance is registered under both IRegionAdapter and the concrete adapter type.
    // Because of that, both service types share a single singleton instead of each creating its
    // own adapter.
    var selectorRegionAdapterFactory = DelegateFactory.Of(
      r =>
        new SelectorRegionAdapter(r.Resolve<IRegionBehaviorFactory>()),
      Reuse.Singleton);
    // Each region adapter adds another IRegionAdapter registration. Resolving many IRegionAdapter
    // returns all three adapters, but resolving a single IRegionAdapter is ambiguous.
    builder.Register(typeof(IRegionAdapter), selectorRegionAdapterFactory);
    builder.Register(typeof(SelectorRegionAdapter), selectorRegionAdapterFactory);

    var itemsControlRegionAdapterFactory = DelegateFactory.Of(
      r =>
        new ItemsControlRegionAdapter(r.Resolve<IRegionBehaviorFactory>()),
      Reuse.Singleton);
    builder.Register(typeof(IRegionAdapter), itemsControlRegionAdapterFactory);
    builder.Register(typeof(ItemsControlRegionAdapter), itemsControlRegionAdapterFactory);

    var contentControlRegionAdapterFactory = DelegateFactory.Of(
      r =>
        new ContentControlRegionAdapter(r.Resolve<IRegionBehaviorFactory>()),
      Reuse.Singleton);
    builder.Register(typeof(IRegionAdapter), contentControlRegionAdapterFactory);
    builder.Register(typeof(ContentControlRegionAdapter), contentControlRegionAdapterFactory);

    builder.RegisterDelegate<IRegionManager>(
      r =>
        new RegionManager(),
      Reuse.Singleton);

    builder.RegisterDelegate<IEventAggregator>(
      static r =>
        new EventAggregator(),
      Reuse.Singleton);

    // The journal entry is registered as transient, so every resolve returns a new entry
    // object.
    builder.RegisterDelegate<IRegionNavigationJournalEntry>(
      static r =>
        new RegionNavigationJournalEntry(),
      Reuse.Transient);

    builder.RegisterDelegate<IRegionViewRegistry>(
      r =>
        new RegionViewRegistry(r.Resolve<IContainerExtension>()),
      Reuse.Singleton);

    builder.RegisterDelegate<IRegionNavigationJournal>(
      static r =>
        new RegionNavigationJournal(),
      Reuse.Transient);

    builder.RegisterDelegate<IRegionNavigationContentLoader>(
      r =>
      new RegionNavigationContentLoader(r.Resolve<IContainerExtension>()),
      Reuse.Singleton);

    builder.RegisterDelegate<IRegionBehaviorFactory>(
      r =>
        new RegionBehaviorFactory(r.Resolve<IContainerExtension>()),
      Reuse.Singleton);

    // The module manager's delegate resolves IModuleCatalog when it runs, so a catalog must be
    // registered elsewhere before the manager is first resolved.
    builder.RegisterDelegate<IModuleManager>(
      r =>
        new ModuleManager(r.Resolve<IModuleInitializer>(), r.Resolve<IModuleCatalog>()),
      Reuse.Singleton);

    builder.RegisterDelegate<IModuleInitializer>(
      r =>
        new ModuleInitializer(r.Resolve<IContainerExtension>()),
      Reuse.Singleton);

    // The region behaviors are transient, so each resolve builds a new behavior instance.
    builder.RegisterDelegate(
      r =>
        new Prism.Regions.Behaviors.AutoPopulateRegionBehavior(r.Resolve<IRegionViewRegistry>()),
      Reuse.Transient);

    builder.RegisterDelegate(
      static r =>
        new Prism.Regions.Behaviors.BindRegionContextToDependencyObjectBehavior(),
      Reuse.Transient);

    builder.RegisterDelegate(
      static r =>
        new Prism.Regions.Behaviors.ClearChildViewsRegionBehavior(),
      Reuse.Transient);

    builder.RegisterDelegate(
      static r =>
        new Prism.Regions.Behaviors.RegionActiveAwareBehavior(),
      Reuse.Transient);

    builder.RegisterDelegate(
      static r =>
        new Prism.Regions.Behaviors.RegionManagerRegistrationBehavior(),
      Reuse.Transient);

    builder.RegisterDelegate(
      static r =>
        new Prism.Regions.Behaviors.RegionMemberLifetimeBehavior(),
      Reuse.Transient);

    builder.RegisterDelegate(
      static r =>
        new Prism.Regions.Behaviors.SelectorItemsSourceSyncBehavior(),
      Reuse.Transient);

    builder.RegisterDelegate(
          static r =>
            new Prism.Regions.Behaviors.SyncRegionContextWithHostBehavior(),
          Reuse.Transient);

    builder.RegisterDelegate(
      r =>
        new Prism.Regions.Behaviors.DelayedRegionCreationBehavior(r.Resolve<RegionAdapterMappings>()),
      Reuse.Transient);

#if WINDOWS
    builder.RegisterDelegate<IApplicationResourcesProvider>(
      r =>
        new ApplicationResourcesProvider(r.Resolve<Lazy<ILogging<ApplicationResourcesProvider>>>()),
      Reuse.Singleton);
#endif

    builder.RegisterDelegate(
      r =>
        new PcsBackgroundChecker(
          r.Resolve<IPcsConfigurationProvider>(),
          r.Resolve<IReleasePackageUpdater>(),
          r.Resolve<IHiidPackageUpdater>(),
          r.Resolve<Lazy<ILogging<PcsBackgroundChecker>>>(),
          r.Resolve<IApplicationUsageLogging>()),
      Reuse.Singleton);

    // The logging dependency uses ReturnDefaultIfNotRegistered. If no Lazy logging is registered,
    // the adapter gets null instead of resolution failing.
    var officeToRemAdapterRegistration = DelegateFactory.Of(
      r =>
        new OfficeToRemAdapter(
          r.Resolve<IOfficeImcAccessorProvider>(),
          r.Resolve<Lazy<ILogging<OfficeToRemAdapter>>>(IfUnresolved.ReturnDefaultIfNotRegistered)),
      Reuse.Singleton);
    // Like the region adapters, OfficeToRemAdapter and INoahModuleAccessor share one factory, so
    // both resolve to the same singleton adapter.
    builder.Register(typeof(OfficeToRemAdapter), officeToRemAdapterRegistration);
    builder.Register(typeof(INoahModuleAccessor), officeToRemAdapterRegistration);

    builder.RegisterDelegate<IListKnownGodzillaEvents>(
      static r =>
        new GodzillaEventListProvider(),
      Reuse.Transient);
  }



  private void ConfigureBootstrapper(IRegistrator builder)
  {
    // The resolver context passed in is the one active at resolve time. The singleton keeps it for
    // later lookups.
    builder.RegisterDelegate<IViewModelResolver>(
      static r =>
        new ViewModelResolver(r),
      Reuse.Singleton);

    builder.RegisterDelegate<ICCSCapabilitiesPreloader>(static r =>
      new CCSCapabilitiesPreloader(
        r.Resolve<ICapabilitiesService>(),
        r.Resolve<IRemoteAssistanceManager>(),
        r.Resolve<Lazy<ILogging<CCSCapabilitiesPreloader>>>()),
      Reuse.Singleton);
  }

  #endregion

}
