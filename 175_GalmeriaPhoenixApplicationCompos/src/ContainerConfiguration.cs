/*
 * Builds the application's DryIoc wiring. Each registration pairs a service interface with a
 * delegate that constructs the concrete class from the resolver context, so nothing is built here
 * and every dependency is looked up only when a service is first resolved. Several services are
 * layered as decorator chains joined by string service keys, where the unkeyed registration wraps
 * a keyed inner one. Consumers gather conditions, business-logic event handlers, lockable office
 * handlers, Phoenix modules and cache data accessors by resolving all registrations of an
 * interface at once. Where one instance must answer to several interfaces, a single
 * DelegateFactory object is registered under each of them.
 */
using System;
using Syrora.MpConfig;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache;
using Galmeria.Phoenix.Application.BusinessTierFacade.Conditions;
using Galmeria.Phoenix.Application.BusinessTierFacade.Conditions.Common;
using Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers;
using Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging;
using Galmeria.Phoenix.Application.StateMachineEngine;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.Composition
{
    /// <summary>
    /// Holds no state. Its only work is Configure, which has to run on the registrator before the
    /// container can resolve any service listed here.
    /// </summary>
    public sealed class ContainerConfiguration
    {
        /// <summary>
        /// Adds every registration in one pass. Each factory body runs only at resolve time, so the
        /// order of the Register calls does not have to follow the dependency graph.
        /// ConditionSupport, for instance, is registered after the many conditions that resolve it.
        /// Singleton here means one instance per container, created on first resolve. Transient
        /// means a new instance on every resolve.
        /// </summary>
        public void Configure(IRegistrator builder)
        {
            // One status controller per container. OfficeSystemCallback, TaskQueue and the state
            // machine core each resolve IApplicationStatusController below, so all three receive
            // this same instance.
            builder.Register(typeof(IApplicationStatusController),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Resolves the unkeyed IEventAggregator, which is the
                        // EventAggregatorWrapper registered below. The controller therefore
                        // receives the wrapper, not the Prism aggregator.
                        return new ApplicationStatusController(r.Resolve<IEventAggregator>());
                    },
                    Reuse.Singleton
                )
            );
            // BusinessLogicCommands, MediumWatcher, NavigationFlowController and the state machine
            // core all resolve ICommandCatalog. They therefore share this one catalog instance.
            builder.Register(typeof(ICommandCatalog),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The logger is requested as Lazy with ReturnDefaultIfNotRegistered.
                        // Building the catalog therefore does not fail when no
                        // ILogging<CommandCatalog> is registered. The same optional-logger pattern
                        // recurs throughout this method.
                        return new CommandCatalog(r.Resolve<Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<CommandCatalog>>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            // Conditions reach this catalog through ConditionSupport. It is also handed directly
            // to EvtenoStatusEventHandler, GuardEvaluator, NavigationFlowController and
            // OfficeSystemCallbackFilter. OfficeClientChangedHandler and NoahEventHandlerSupport
            // receive it through Lazy.
            builder.Register(typeof(IConditionCatalog),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new ConditionCatalog(r.Resolve<Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ConditionCatalog>>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            // The application-wide IEventAggregator is a wrapper, not Prism's aggregator. Many
            // services in this method resolve this interface, and all of them share the one
            // singleton wrapper.
            builder.Register(typeof(IEventAggregator),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Both arguments are Lazy, so the Prism aggregator is not resolved until
                        // the wrapper first reads Value. Prism.Events is not imported, so its
                        // IEventAggregator is named in full. The unqualified IEventAggregator used
                        // elsewhere in this file is a different interface.
                        return new EventAggregatorWrapper(
                            r.Resolve<Lazy<Prism.Events.IEventAggregator>>(),
                            r.Resolve<Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<EventAggregatorWrapper>>>(
                                IfUnresolved.ReturnDefaultIfNotRegistered
                            )
                        );
                    },
                    Reuse.Singleton
                )
            );
            // Has no dependencies. Its single instance is passed into BusinessLogicConditions.
            builder.Register(typeof(IPhoenixVersion),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new PhoenixVersion();
                    },
                    Reuse.Singleton
                )
            );
            // Has no dependencies. Its single instance is the one SplashScreenSettingsStorage is
            // built on.
            builder.Register(typeof(ISplashScreenSettingsFile),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new SplashScreenSettingsFile();
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ISplashScreenSettingsStorage),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The storage receives whatever ISplashScreenSettingsFile resolves to.
                        // Replacing that registration therefore changes the file object under the
                        // storage without touching this one.
                        return new SplashScreenSettingsStorage(r.Resolve<ISplashScreenSettingsFile>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ISupportFile),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Both arguments use ReturnDefaultIfNotRegistered. The log file provider
                        // is resolved directly, so when none is registered the constructor
                        // receives null. The logger is optional through Lazy, as elsewhere.
                        return new SupportFile(r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogFileProvider>(IfUnresolved.ReturnDefaultIfNotRegistered), r.Resolve<Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<SupportFile>>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            // Transient, so each resolve yields a new AgeHelper. ClientHelper is a singleton, so
            // it causes only one such construction per container.
            builder.Register(typeof(IAgeHelper),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new AgeHelper();
                    },
                    Reuse.Transient
                )
            );
            // Registered by its concrete type, not by an interface. BusinessTierFacadeModule asks
            // for it that way.
            builder.Register(typeof(BusinessLogicCommands),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Receives factories rather than command instances. Each call of a factory
                        // builds a fresh ExecutePendingActionsCommand,
                        // UnconditionallyExitPediatricMode or ExecutePendingEventsCommand, even
                        // though this holder lives as long as the container.
                        return new BusinessLogicCommands(r.Resolve<ICommandCatalog>(), r.Resolve<ExecutePendingActionsCommand.Factory>(), r.Resolve<UnconditionallyExitPediatricMode.Factory>(), r.Resolve<ExecutePendingEventsCommand.Factory>(), r.Resolve<IViewController>());
                    },
                    Reuse.Singleton
                )
            );
            // Transient, but its consumer here is the singleton BusinessTierFacadeModule. That
            // module resolves it once, when the module is first built.
            builder.Register(typeof(BusinessLogicConditions),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // ICondition[] and IBusinessLogicEventHandler[] are collection
                        // resolutions. Each array holds one element per ICondition or
                        // IBusinessLogicEventHandler registration. Adding a condition or handler
                        // therefore needs only another Register call with that service type. Each
                        // condition is a singleton, so the array elements are the shared
                        // instances.
                        return new BusinessLogicConditions(r.Resolve<IPhoenixVersion>(), r.Resolve<IFittingContextController>(), r.Resolve<ISessionManager>(), r.Resolve<IEventAggregator>(), r.Resolve<ICondition[]>(), r.Resolve<IBusinessLogicEventHandler[]>(), r.Resolve<IQueryFeatureTogglesConfiguration>());
                    },
                    Reuse.Transient
                )
            );
            // One factory object backs two registrations below. DryIoc ties a singleton to its
            // factory, so the "BusinessTierFacadeCache" cache broker and the IPhoenixModule entry
            // both yield the same BusinessTierFacadeModule instance.
            DelegateFactory businessTierFacadeModuleFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    // Resolves BusinessLogicConditions and BusinessLogicCommands by the concrete
                    // types they are registered under above.
                    return new BusinessTierFacadeModule(r.Resolve<BusinessLogicConditions>(), r.Resolve<BusinessLogicCommands>());
                },
                Reuse.Singleton
            );
            // Carries the "BusinessTierFacadeCache" key, so a plain ICacheBroker request does not
            // find it. CacheBroker, near the end of this method, reaches it by that key.
            builder.Register(typeof(ICacheBroker), businessTierFacadeModuleFactory, serviceKey: "BusinessTierFacadeCache");
            // Also adds the module to the IPhoenixModule set, next to CoreDumpLoggingModule and
            // MediumWatcher.
            builder.Register(typeof(IPhoenixModule), businessTierFacadeModuleFactory);
            // Transient registration of the command class itself, for callers that resolve it
            // directly. BusinessLogicCommands uses the Factory delegate registered next instead.
            builder.Register(typeof(ExecutePendingActionsCommand),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The logger is resolved directly here, not through Lazy, so it is
                        // constructed together with the command. ReturnDefaultIfNotRegistered
                        // still turns a missing logger registration into null.
                        return new ExecutePendingActionsCommand(r.Resolve<IPendingActionExecutor>(), r.Resolve<IFittingContextController>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ExecutePendingActionsCommand>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Transient
                )
            );
            // Registers the command's Factory delegate type. The outer delegate runs each time the
            // Factory is resolved. The inner delegate runs each time that factory is invoked, and
            // every invocation produces a new command.
            builder.RegisterDelegate<ExecutePendingActionsCommand.Factory>(
                delegate(IResolverContext r)
                {
                    // The inner delegate captures r and resolves IPendingActionExecutor and
                    // IFittingContextController when it is called. Both are singletons, so every
                    // command it produces shares them, even though the command itself is new each
                    // time.
                    return new ExecutePendingActionsCommand.Factory(delegate()
                    {
                        // Repeats the constructor call of the direct registration above. A change
                        // to this command's constructor arguments has to be made in both places.
                        return new ExecutePendingActionsCommand(r.Resolve<IPendingActionExecutor>(), r.Resolve<IFittingContextController>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ExecutePendingActionsCommand>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    }
                    );
                }
                , Reuse.Transient
            );
            // Follows the same pattern as ExecutePendingActionsCommand: a transient direct
            // registration, then a Factory delegate registered next.
            builder.Register(typeof(ExecutePendingEventsCommand),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Takes the same three dependencies as ExecutePendingActionsCommand,
                        // including the singleton IPendingActionExecutor. Both kinds of command
                        // therefore share the one executor, which is built on IActionQueue.
                        return new ExecutePendingEventsCommand(r.Resolve<IPendingActionExecutor>(), r.Resolve<IFittingContextController>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ExecutePendingEventsCommand>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Transient
                )
            );
            // The Factory itself is transient. Each invocation of it yields a new
            // ExecutePendingEventsCommand.
            builder.RegisterDelegate<ExecutePendingEventsCommand.Factory>(
                delegate(IResolverContext r)
                {
                    return new ExecutePendingEventsCommand.Factory(delegate()
                    {
                        // Matches the direct registration above. Both must change together if the
                        // constructor changes.
                        return new ExecutePendingEventsCommand(r.Resolve<IPendingActionExecutor>(), r.Resolve<IFittingContextController>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ExecutePendingEventsCommand>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    }
                    );
                }
                , Reuse.Transient
            );
            // Transient. BusinessLogicCommands obtains it only through the Factory delegate that
            // follows.
            builder.Register(typeof(UnconditionallyExitPediatricMode),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new UnconditionallyExitPediatricMode(r.Resolve<IClinicalDataManager>(), r.Resolve<IFittingContextController>());
                    },
                    Reuse.Transient
                )
            );
            // Built like the two command factories above. The captured resolver context looks up
            // the clinical data manager and the fitting context controller again on every call of
            // the factory.
            builder.RegisterDelegate<UnconditionallyExitPediatricMode.Factory>(
                delegate(IResolverContext r)
                {
                    return new UnconditionallyExitPediatricMode.Factory(delegate()
                    {
                        return new UnconditionallyExitPediatricMode(r.Resolve<IClinicalDataManager>(), r.Resolve<IFittingContextController>());
                    }
                    );
                }
                , Reuse.Transient
            );
            // The inner implementation is held under the "Implementation" key. A plain
            // ICompressionConceptSupport request skips it and gets the cached wrapper registered
            // next.
            builder.Register(typeof(ICompressionConceptSupport),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Both inputs are Lazy. The instrument selection manager and the
                        // variability model are resolved only when this implementation first reads
                        // them.
                        return new CompressionConceptSupport(r.Resolve<Lazy<Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.IInstrumentSelectionManager>>(), r.Resolve<Lazy<IQueryVariabilityModel>>());
                    },
                    Reuse.Singleton
                ),
                serviceKey: "Implementation"
            );
            // The unkeyed ICompressionConceptSupport is the cached wrapper. Consumers of the
            // interface get this decorator, and it holds the keyed implementation as its inner
            // service.
            builder.Register(typeof(ICompressionConceptSupport),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Looks up the inner layer by the same "Implementation" key used above.
                        // Renaming the key in one place without the other breaks this resolution.
                        return new CompressionConceptSupportCached(r.Resolve<ICompressionConceptSupport>("Implementation"), r.Resolve<IEventAggregator>());
                    },
                    Reuse.Singleton
                )
            );
            // Each ICondition registration adds one singleton to the array that
            // BusinessLogicConditions receives. ConditionSupport is transient, so every condition
            // is built with its own ConditionSupport. All of those share the singleton condition
            // catalog, event aggregator and IConditionInvalidatingEventHandler.
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new AlwaysFalseCondition(r.Resolve<ConditionSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The unkeyed ITrimmerManager resolved here is the
                        // TrimmerManagerUsageLoggingWrapper. That wrapper sits over the keyed
                        // TrimmerManagerCached. The same holds for every condition below that asks
                        // for ITrimmerManager.
                        return new AreAnyEusSpokenNotificationEnabledCondition(r.Resolve<ConditionSupport>(), r.Resolve<IQueryFeatureTogglesConfiguration>(), r.Resolve<IInstrumentSelectionManager>(), r.Resolve<ITrimmerManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // ConditionSupport is the last argument here, while most conditions take
                        // it first. Keep that order when changing the constructor.
                        return new AudibleIndicatorsOnSEUSEnabledCondition(r.Resolve<IInstrumentSelectionManager>(), r.Resolve<IQueryFeatureTogglesConfiguration>(), r.Resolve<ConditionSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // A class without the Condition suffix still joins the ICondition
                        // collection, because registration is by service type and not by name.
                        return new AudioClipSupported(r.Resolve<ConditionSupport>(), r.Resolve<ITrimmerManager>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new BatteryProtectionModePreferenceAvailableCondition(r.Resolve<ConditionSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // ISessionManager resolves to the SessionManagerCached decorator, not to
                        // the keyed inner session manager.
                        return new BatteryProtectionModeSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>(), r.Resolve<ISessionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Combines the CROS manager with the trimmer and instrument selection
                        // managers. Each is a single shared instance when resolved through its
                        // interface here.
                        return new BimodalAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<ITrimmerManager>(), r.Resolve<ICROSManager>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Needs only ConditionSupport. It gets no manager of its own to query.
                        return new ClientSelectedCondition(r.Resolve<ConditionSupport>());
                    },
                    Reuse.Singleton
                )
            );
            // Transient, so each resolve builds a new ConditionSupport. Because each condition is
            // a singleton, each condition triggers this construction once.
            builder.Register(typeof(ConditionSupport),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Of these four dependencies, the catalog, aggregator and invalidating
                        // handler are singletons in this method. Every ConditionSupport therefore
                        // points at the same three instances.
                        return new ConditionSupport(r.Resolve<IConditionCatalog>(), r.Resolve<IEventAggregator>(), r.Resolve<IQueryVariabilityModel>(), r.Resolve<IConditionInvalidatingEventHandler>());
                    },
                    Reuse.Transient
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new ControlsSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Depends only on ConditionSupport and the CROS manager.
                        return new CrosEnabledCondition(r.Resolve<ConditionSupport>(), r.Resolve<ICROSManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new DemoFlexInstrumentsSelectedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new FeedbackIndicatorAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The only condition here that depends on IFeedbackMeasurementManager.
                        return new FeedbackManagerAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<IFeedbackMeasurementManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Reads feature toggles in addition to instrument selection. The toggle
                        // configuration is resolved as IQueryFeatureTogglesConfiguration, like
                        // everywhere else in this method.
                        return new FittingInTheChargerSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>(), r.Resolve<IQueryFeatureTogglesConfiguration>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new FrequencyLoweringSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<ITrimmerManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new HasAnyWirelessRfOrMagnetDetectorCondition(r.Resolve<ConditionSupport>(), r.Resolve<ITrimmerManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new HasDynamicFeedbackCancellerCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Registered under ICondition without the Condition suffix, so it is still
                        // part of the ICondition[] handed to BusinessLogicConditions.
                        return new HasHybridFeedbackCanceller(r.Resolve<ConditionSupport>(), r.Resolve<ITrimmerManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Named without the Condition suffix as well, and still collected with the
                        // other conditions.
                        return new HasSmartFeedbackCanceller(r.Resolve<ConditionSupport>(), r.Resolve<ITrimmerManager>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new InstrumentSelectedCondition(r.Resolve<ConditionSupport>(), r.Resolve<ISessionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The Telriria programmer manager comes first here and ConditionSupport
                        // second, which is the reverse of most conditions.
                        return new IsTelririaProgrammerInOffsiteSessionCondition(r.Resolve<ITelririaProgrammerManager>(), r.Resolve<ConditionSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new IsCallControlSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<ITrimmerManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new IsFeedbackMeasurementInRemoteFittingSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>(), r.Resolve<IQueryFeatureTogglesConfiguration>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new IsThreeStateFeedbackShieldCondition(r.Resolve<ConditionSupport>(), r.Resolve<ITrimmerManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Takes the tinnitus manager as Lazy, so that manager is not constructed
                        // with the condition. TinnitusEnabledCondition and the two tinnitus
                        // conditions after it resolve ITinnitusManager directly.
                        return new IsTinnitusVolumeControlAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>(), r.Resolve<Lazy<ITinnitusManager>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Also lazy, so merely building this singleton does not construct
                        // ITinnitusManager.
                        return new IsTinnitusVolumeControlEnabledCondition(r.Resolve<ConditionSupport>(), r.Resolve<Lazy<ITinnitusManager>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new IsVisualButtonsAndTapsAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The Lazy still resolves the unkeyed trimmer manager, the usage-logging
                        // wrapper, only when Value is first read.
                        return new IsVisualIndicatorsAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<Lazy<ITrimmerManager>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Combines the CROS manager and instrument selection. Both are resolved
                        // directly, so both are built when this condition is.
                        return new MonauralAndCrosSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<ICROSManager>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // This condition and the six after it all take
                        // INoiseSuppressionVariantSupport. That is a singleton, so all seven query
                        // one shared NoiseSuppressionVariantSupport instance.
                        return new AdaptiveFeaturesGen7SupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<INoiseSuppressionVariantSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new AdaptiveFeaturesNextSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<INoiseSuppressionVariantSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new NoiseSuppressionAdvancedNextGen7SupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<INoiseSuppressionVariantSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new NoiseSuppressionAdvancedNextSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<INoiseSuppressionVariantSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new NoiseSuppressionAdvancedSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<INoiseSuppressionVariantSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new NoiseSuppressionBasicSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<INoiseSuppressionVariantSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Last of the seven noise suppression conditions built over the shared
                        // variant support.
                        return new NoiseSuppressionVariantSupportedForCurrentSelectionCondition(r.Resolve<ConditionSupport>(), r.Resolve<INoiseSuppressionVariantSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Needs only ConditionSupport.
                        return new PediatricFittingModePreferenceAvailableCondition(r.Resolve<ConditionSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new RealEarMeasurementSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new RechargeabilityAndReplaceableBatterySupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new RechargeabilitySupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Needs only ConditionSupport.
                        return new RemoteAssistanceAvailableCondition(r.Resolve<ConditionSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The only condition here that takes both ISessionManager and
                        // IOfficeSessionManager.
                        return new SessionDefinedCondition(r.Resolve<ConditionSupport>(), r.Resolve<ISessionManager>(), r.Resolve<IOfficeSessionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Gets the SessionManagerCached decorator through ISessionManager.
                        return new SessionSavedCondition(r.Resolve<ConditionSupport>(), r.Resolve<ISessionManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // This condition and the two after it resolve ITinnitusManager directly,
                        // so resolving any of them constructs the tinnitus manager.
                        return new TinnitusEnabledCondition(r.Resolve<ConditionSupport>(), r.Resolve<ITinnitusManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new TinnitusSupportedAndEnabledCondition(r.Resolve<ConditionSupport>(), r.Resolve<ITinnitusManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new TinnitusSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<ITinnitusManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Needs only ConditionSupport.
                        return new TransferSettingsEnabledCondition(r.Resolve<ConditionSupport>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new VisualIndicatorSupportedCondition(r.Resolve<ConditionSupport>(), r.Resolve<IInstrumentSelectionManager>());
                    },
                    Reuse.Singleton
                )
            );
            // Has its own factory, so unlike the facade module and MediumWatcher this instance
            // answers to IPhoenixModule only.
            builder.Register(typeof(IPhoenixModule),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new CoreDumpLoggingModule(r.Resolve<IEventAggregator>(), r.Resolve<ICoreDumpFlowProcessor>(), r.Resolve<IFittingContextController>());
                    },
                    Reuse.Singleton
                )
            );
            // Each IBusinessLogicEventHandler registration lands in the array given to
            // BusinessLogicConditions.
            builder.Register(typeof(IBusinessLogicEventHandler),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new EvtenoStatusEventHandler(r.Resolve<IConditionCatalog>(), r.Resolve<IEventAggregator>());
                    },
                    Reuse.Singleton
                )
            );
            // ClientHelper is a singleton. Its transient IAgeHelper is therefore resolved once,
            // when the helper is built.
            builder.Register(typeof(IClientHelper),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new ClientHelper(r.Resolve<IOfficeClientManager>(), r.Resolve<IClinicalDataManager>(), r.Resolve<IAgeHelper>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(IBusinessLogicEventHandler),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Depends only on the event aggregator.
                        return new CommunicationMediumsMonitor(r.Resolve<IEventAggregator>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(IBusinessLogicEventHandler),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The localization provider is named in full with its ApplicationCore
                        // namespace.
                        return new InstrumentDataLoggingDataReady(r.Resolve<IEventAggregator>(), r.Resolve<Galmeria.Phoenix.Application.ApplicationCore.ILocalizationTextProvider>(), r.Resolve<ISessionManager>());
                    },
                    Reuse.Singleton
                )
            );
            // One factory object backs both registrations that follow.
            // OfficeOfficeClientChangedHandler is the same instance in the
            // IBusinessLogicEventHandler array and in the ILockableOfficeHandler collection that
            // OfficeEventHandlerLocker enumerates.
            DelegateFactory officeClientChangedHandlerFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    // The first four collaborators are Lazy, so none of them is resolved while
                    // this handler is built. The logger is resolved directly with
                    // ReturnDefaultIfNotRegistered.
                    return new OfficeClientChangedHandler(r.Resolve<Lazy<IConditionCatalog>>(), r.Resolve<Lazy<IEventAggregator>>(), r.Resolve<Lazy<IClientHelper>>(), r.Resolve<Lazy<IApplicationUsageLogging>>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<NoahSwitchPatientCompletedHandler>>(
                        IfUnresolved.ReturnDefaultIfNotRegistered
                    ));
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IBusinessLogicEventHandler), officeClientChangedHandlerFactory);
            // Makes this handler visible to OfficeEventHandlerLocker through
            // ILockableOfficeHandler.
            builder.Register(typeof(ILockableOfficeHandler), officeClientChangedHandlerFactory);
            builder.Register(typeof(IBusinessLogicEventHandler),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Uses the action queue directly, not the pending action executor.
                        return new SessionClosedEventHandler(r.Resolve<IEventAggregator>(), r.Resolve<IActionQueue>());
                    },
                    Reuse.Singleton
                )
            );
            // One fitting context controller per container. The commands, many conditions,
            // CoreDumpLoggingModule, NavigationFlowController and OfficeSystemCallback all share
            // it.
            builder.Register(typeof(IFittingContextController),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new FittingContextController(r.Resolve<IEventAggregator>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<FittingContextController>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            // Innermost layer of the fitting-engine broker chain. ApplicationCacheController
            // resolves it by this key. AggregatingFittingEngineEventBroker resolves the controller
            // by "FittingEngineCacheSupport". Every IFittingEngineEventBroker registration in this
            // method carries a key, so each consumer chooses its layer by key.
            builder.Register(typeof(IFittingEngineEventBroker),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new FittingEngineEventBrokerCallback(r.Resolve<IEventAggregator>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<FittingEngineEventBrokerCallback>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                ),
                serviceKey: "FittingEngineEventBrokerCallback"
            );
            // Has no dependencies. One instance is shared.
            builder.Register(typeof(IGlobalizationSupport),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new GlobalizationSupport();
                    },
                    Reuse.Singleton
                )
            );
            // One factory object backs the next two registrations, so IMediumWatcher and the
            // IPhoenixModule entry yield the same MediumWatcher.
            DelegateFactory mediumWatcherFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    // Every dependency here is resolved directly, so resolving the watcher also
                    // builds the communication medium detection manager, the cached session
                    // manager, the command catalog and the aggregator wrapper.
                    return new MediumWatcher(r.Resolve<ICommunicationMediumDetectionManager>(), r.Resolve<ISessionManager>(), r.Resolve<ICommandCatalog>(), r.Resolve<IEventAggregator>());
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IMediumWatcher), mediumWatcherFactory);
            builder.Register(typeof(IPhoenixModule), mediumWatcherFactory);
            builder.Register(typeof(INavigationFlowController),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Holds the command and condition catalogs together with the fitting
                        // context controller. The state machine core receives this controller
                        // through Lazy.
                        return new NavigationFlowController(r.Resolve<ICommandCatalog>(), r.Resolve<IConditionCatalog>(), r.Resolve<IFittingContextController>(), r.Resolve<IEventAggregator>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<NavigationFlowController>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(INoiseSuppressionVariantSupport),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Resolved by the seven noise suppression conditions above.
                        return new NoiseSuppressionVariantSupport(r.Resolve<IInstrumentSelectionManager>(), r.Resolve<IQueryHipcModel>(), r.Resolve<IQueryVariabilityModel>());
                    },
                    Reuse.Singleton
                )
            );
            // Lazy<IEnumerable<ILockableOfficeHandler>> defers collecting the handlers until Value
            // is read. It then yields the five handlers registered under ILockableOfficeHandler in
            // this method, each the same singleton as its IBusinessLogicEventHandler entry. The
            // locker itself is registered only as IBusinessLogicEventHandler, so it is not in its
            // own list.
            builder.Register(typeof(IBusinessLogicEventHandler),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new OfficeEventHandlerLocker(r.Resolve<Lazy<System.Collections.Generic.IEnumerable<ILockableOfficeHandler>>>(), r.Resolve<Lazy<IEventAggregator>>(), r.Resolve<Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<OfficeEventHandlerLocker>>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            // Held under the "OfficeCallback" key, so a plain IOfficeSystemCallback request does
            // not reach it.
            builder.Register(typeof(Galmeria.Phoenix.BusinessLogic.Office.IOfficeSystemCallback),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The status controller, aggregator and callback filter are resolved while
                        // the callback is built. The session manager, fitting context, feature
                        // toggles and logger are deferred through Lazy.
                        return new OfficeSystemCallback(r.Resolve<IApplicationStatusController>(), r.Resolve<IEventAggregator>(), r.Resolve<ICallbackFilter>(), r.Resolve<Lazy<ISessionManager>>(), r.Resolve<Lazy<IFittingContextController>>(), r.Resolve<Lazy<IQueryFeatureTogglesConfiguration>>(), r.Resolve<Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<OfficeSystemCallback>>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                ),
                serviceKey: "OfficeCallback"
            );
            builder.Register(typeof(ICallbackFilter),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The filter works over the shared condition catalog. Its logger is
                        // optional and lazy.
                        return new OfficeSystemCallbackFilter(r.Resolve<IConditionCatalog>(), r.Resolve<Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<OfficeSystemCallbackFilter>>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            // Singleton executor over IActionQueue. ExecutePendingActionsCommand and
            // ExecutePendingEventsCommand instances all receive this one executor.
            builder.Register(typeof(IPendingActionExecutor),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new PendingActionExecutor(r.Resolve<IActionQueue>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(IFrequencyLoweringTrimmerHelper),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Has no dependencies. One instance is shared.
                        return new FrequencyLoweringTrimmerHelper();
                    },
                    Reuse.Singleton
                )
            );
            // The first of two IListKnownGodzillaEvents registrations without a key. The fully
            // qualified names tell apart the two classes that share the name
            // GodzillaEventListProvider. A collection resolve of the interface sees both.
            builder.Register(typeof(IListKnownGodzillaEvents),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging.GodzillaEventListProvider();
                    },
                    Reuse.Transient
                )
            );
            // Outermost layer for ITrimmerManager. This usage-logging wrapper holds the
            // TrimmerManagerCached registered under "ServiceWrapperForUsageLogging". That cached
            // layer in turn holds whatever is registered under "ServiceWrapperForCache".
            builder.Register(typeof(ITrimmerManager),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The inner trimmer manager and the usage logging service are Lazy. The
                        // cached layer is therefore built only when this wrapper first reads
                        // Value.
                        return new TrimmerManagerUsageLoggingWrapper(r.Resolve<Lazy<ITrimmerManager>>("ServiceWrapperForUsageLogging"), r.Resolve<Lazy<IApplicationUsageLogging>>(), r.Resolve<Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<TrimmerManagerUsageLoggingWrapper>>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            // Transient. NewAudiogramOrActHandler takes it through Lazy, so one is built when that
            // handler first reads it. Each of its six inputs is deferred as well.
            builder.Register(typeof(INewAudiogramInSituSupport),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new NewAudiogramInSituSupport(r.Resolve<Lazy<ISessionManager>>(), r.Resolve<Lazy<INoahEventHandlerSupport>>(), r.Resolve<Lazy<IOfficeSessionManager>>(), r.Resolve<Lazy<IOfficeClientManager>>(), r.Resolve<Lazy<IClinicalDataManager>>(), r.Resolve<Lazy<IInstrumentSelectionManager>>());
                    },
                    Reuse.Transient
                )
            );
            // One factory object backs the next two registrations, so the event handler array and
            // the lockable office handlers share one NewAudiogramOrActHandler.
            DelegateFactory newAudiogramOrActHandlerFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    // Every collaborator is Lazy. The logger, however, is resolved directly
                    // without ReturnDefaultIfNotRegistered, so ILogging<NewAudiogramOrActHandler>
                    // has to be registered for this handler to build.
                    return new NewAudiogramOrActHandler(r.Resolve<Lazy<ISessionManager>>(), r.Resolve<Lazy<IClinicalDataManager>>(), r.Resolve<Lazy<INewAudiogramInSituSupport>>(), r.Resolve<Lazy<IOfficeClientManager>>(), r.Resolve<Lazy<INoahEventHandlerSupport>>(), r.Resolve<Lazy<IBusinessLogicOrchestrator>>(), r.Resolve<Lazy<IAudiogramConfirmationService>>(), r.Resolve<Lazy<IApplicationUsageLogging>>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<NewAudiogramOrActHandler>>());
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IBusinessLogicEventHandler), newAudiogramOrActHandlerFactory);
            builder.Register(typeof(ILockableOfficeHandler), newAudiogramOrActHandlerFactory);
            // One factory object backs both registrations below, so the same disconnect handler is
            // in both collections.
            DelegateFactory noahDisconnectRequestHandlerFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    // The office event handler is taken lazily. The logger is optional through
                    // ReturnDefaultIfNotRegistered.
                    return new NoahDisconnectRequestHandler(r.Resolve<Lazy<IEventAggregator>>(), r.Resolve<Lazy<IOfficeEventHandler>>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<NoahDisconnectRequestHandler>>(
                        IfUnresolved.ReturnDefaultIfNotRegistered
                    ));
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IBusinessLogicEventHandler), noahDisconnectRequestHandlerFactory);
            builder.Register(typeof(ILockableOfficeHandler), noahDisconnectRequestHandlerFactory);
            // One shared support object. NewAudiogramInSituSupport and NewAudiogramOrActHandler
            // both take it through Lazy.
            builder.Register(typeof(INoahEventHandlerSupport),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Each input is Lazy, so constructing this support object resolves none of
                        // them.
                        return new NoahEventHandlerSupport(r.Resolve<Lazy<IEventAggregator>>(), r.Resolve<Lazy<IInsituConfirmationService>>(), r.Resolve<Lazy<IConditionCatalog>>());
                    },
                    Reuse.Singleton
                )
            );
            // One factory object backs both registrations below.
            DelegateFactory noahSwitchPatientCompletedHandlerFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    // The logger has no ReturnDefaultIfNotRegistered here, so a registered
                    // ILogging<NoahSwitchPatientCompletedHandler> is required.
                    return new NoahSwitchPatientCompletedHandler(r.Resolve<Lazy<IEventAggregator>>(), r.Resolve<Lazy<IOfficeEventHandler>>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<NoahSwitchPatientCompletedHandler>>());
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IBusinessLogicEventHandler), noahSwitchPatientCompletedHandlerFactory);
            builder.Register(typeof(ILockableOfficeHandler), noahSwitchPatientCompletedHandlerFactory);
            // Shared between the event handler array and the lockable handlers, like the other
            // office handlers.
            DelegateFactory noahSwitchPatientRequestHandlerFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    // The logger is resolved directly and without a fallback, so resolution needs
                    // it to be registered.
                    return new NoahSwitchPatientRequestHandler(r.Resolve<Lazy<IEventAggregator>>(), r.Resolve<Lazy<IOfficeEventHandler>>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<NoahSwitchPatientCompletedHandler>>());
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IBusinessLogicEventHandler), noahSwitchPatientRequestHandlerFactory);
            builder.Register(typeof(ILockableOfficeHandler), noahSwitchPatientRequestHandlerFactory);
            // Resolves the memory data manager and the trimmer manager directly. The six
            // data-logging conditions after it take the memory data manager and the session
            // manager as Lazy instead.
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new DataLoggingAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<IMemoryDataManager>(), r.Resolve<ITrimmerManager>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // First of the six conditions whose memory data manager and session
                        // manager are deferred until read.
                        return new DataLoggingEnvironmentAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<Lazy<IMemoryDataManager>>(), r.Resolve<Lazy<ISessionManager>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new DataLoggingSoundEqualizerAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<Lazy<IMemoryDataManager>>(), r.Resolve<Lazy<ISessionManager>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new DataLoggingSpeechActivityAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<Lazy<IMemoryDataManager>>(), r.Resolve<Lazy<ISessionManager>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new DataLoggingSummaryAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<Lazy<IMemoryDataManager>>(), r.Resolve<Lazy<ISessionManager>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new DataLoggingUsageAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<Lazy<IMemoryDataManager>>(), r.Resolve<Lazy<ISessionManager>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(ICondition),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Last data-logging condition. It uses the same lazy pair as the five
                        // before it.
                        return new DataLoggingVolumeControlAvailableCondition(r.Resolve<ConditionSupport>(), r.Resolve<Lazy<IMemoryDataManager>>(), r.Resolve<Lazy<ISessionManager>>());
                    },
                    Reuse.Singleton
                )
            );
            // One instance, injected into every ConditionSupport that is built.
            builder.Register(typeof(IConditionInvalidatingEventHandler),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new ConditionInvalidatingEventHandler(r.Resolve<IEventAggregator>());
                    },
                    Reuse.Singleton
                )
            );
            // Outermost fitting-engine broker, under the "FittingEngineAggregating" key. It wraps
            // the ApplicationCacheController registered as "FittingEngineCacheSupport", and that
            // controller wraps the callback broker.
            builder.Register(typeof(IFittingEngineEventBroker),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new AggregatingFittingEngineEventBroker(r.Resolve<IFittingEngineEventBroker>("FittingEngineCacheSupport"));
                    },
                    Reuse.Singleton
                ),
                serviceKey: "FittingEngineAggregating"
            );
            // The unkeyed ICacheBroker is this composite over the "ApplicationCache" and
            // "BusinessTierFacadeCache" brokers. Both are Lazy, so resolving CacheBroker builds
            // neither ApplicationCacheController nor BusinessTierFacadeModule until Value is read.
            builder.Register(typeof(ICacheBroker),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new CacheBroker(r.Resolve<Lazy<ICacheBroker>>("ApplicationCache"), r.Resolve<Lazy<ICacheBroker>>("BusinessTierFacadeCache"));
                    },
                    Reuse.Singleton
                )
            );
            // One factory object backs three registrations below. The "FittingEngineCacheSupport"
            // broker, the "ApplicationCache" cache broker and IApplicationCacheController are
            // therefore the same controller instance.
            DelegateFactory applicationCacheControllerFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    // Lazy<IApplicationCacheDataAccessor>[] collects every accessor registration.
                    // This method adds four: instrument selection, program manager, response
                    // manager and trimmer manager. None of them is built until the controller
                    // reads the element's Value.
                    return new ApplicationCacheController(r.Resolve<IFittingEngineEventBroker>("FittingEngineEventBrokerCallback"), r.Resolve<IApplicationCacheDataStorage>(), r.Resolve<Lazy<IApplicationCacheDataAccessor>[]>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ApplicationCacheController>>(
                        IfUnresolved.ReturnDefaultIfNotRegistered
                    ));
                },
                Reuse.Singleton
            );
            // Makes the controller the middle layer of the fitting-engine broker chain.
            builder.Register(typeof(IFittingEngineEventBroker), applicationCacheControllerFactory, serviceKey: "FittingEngineCacheSupport");
            builder.Register(typeof(ICacheBroker), applicationCacheControllerFactory, serviceKey: "ApplicationCache");
            // SessionManagerCached resolves this interface and so shares the controller with both
            // keyed registrations above.
            builder.Register(typeof(IApplicationCacheController), applicationCacheControllerFactory);
            builder.Register(typeof(IApplicationCacheDataStorage),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // One storage instance per container. ApplicationCacheController and the
                        // program, response and trimmer accessors are all built on it.
                        return new ApplicationCacheDataStorage();
                    },
                    Reuse.Singleton
                )
            );
            // Shared so that IInstrumentSelectionSupportCacheAccessor and the accessor collection
            // hold one instance. Unlike the other three accessors, it takes no storage.
            DelegateFactory instrumentSelectionSupportCacheAccessorFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    return new InstrumentSelectionSupportCacheAccessor();
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IInstrumentSelectionSupportCacheAccessor), instrumentSelectionSupportCacheAccessorFactory);
            builder.Register(typeof(IApplicationCacheDataAccessor), instrumentSelectionSupportCacheAccessorFactory);
            // The unkeyed IInstrumentSelectionSupport is a cached decorator. Its inner service is
            // looked up lazily under "ServiceWrapperForCache", and its accessor is the shared one
            // above.
            builder.Register(typeof(Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.IInstrumentSelectionSupport),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new InstrumentSelectionSupportCached(r.Resolve<Lazy<Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.IInstrumentSelectionSupport>>("ServiceWrapperForCache"), r.Resolve<IInstrumentSelectionSupportCacheAccessor>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<InstrumentSelectionSupportCached>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(IProgramManager),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The unkeyed IProgramManager is this cached decorator over the
                        // "ServiceWrapperForCache" program manager. ResponseManagerCached and
                        // TrimmerManagerCached both receive it.
                        return new ProgramManagerCached(r.Resolve<Lazy<IProgramManager>>("ServiceWrapperForCache"), r.Resolve<IProgramManagerCacheDataAccessor>());
                    },
                    Reuse.Singleton
                )
            );
            // One factory object backs the next two registrations, so the typed accessor and the
            // collection entry are one instance.
            DelegateFactory programManagerCacheDataAccessorFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    return new ProgramManagerCacheDataAccessor(r.Resolve<IApplicationCacheDataStorage>());
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IProgramManagerCacheDataAccessor), programManagerCacheDataAccessorFactory);
            builder.Register(typeof(IApplicationCacheDataAccessor), programManagerCacheDataAccessorFactory);
            builder.Register(typeof(IResponseManager),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Takes the cached IProgramManager as well as its own lazily resolved
                        // inner response manager and its accessor.
                        return new ResponseManagerCached(r.Resolve<IProgramManager>(), r.Resolve<Lazy<IResponseManager>>("ServiceWrapperForCache"), r.Resolve<IResponseManagerCacheDataAccessor>());
                    },
                    Reuse.Singleton
                )
            );
            // Shared between its own interface and the accessor collection. It is built on the
            // shared storage.
            DelegateFactory responseManagerCacheDataAccessorFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    return new ResponseManagerCacheDataAccessor(r.Resolve<IApplicationCacheDataStorage>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ResponseManagerCacheDataAccessor>>(
                        IfUnresolved.ReturnDefaultIfNotRegistered
                    ));
                },
                Reuse.Singleton
            );
            builder.Register(typeof(IResponseManagerCacheDataAccessor), responseManagerCacheDataAccessorFactory);
            builder.Register(typeof(IApplicationCacheDataAccessor), responseManagerCacheDataAccessorFactory);
            // The unkeyed ISessionManager is this cached decorator. It pairs the inner
            // "ServiceWrapperForCache" session manager, taken lazily, with the shared
            // ApplicationCacheController.
            builder.Register(typeof(ISessionManager),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new SessionManagerCached(r.Resolve<Lazy<ISessionManager>>("ServiceWrapperForCache"), r.Resolve<IApplicationCacheController>());
                    },
                    Reuse.Singleton
                )
            );
            // Middle layer of the trimmer chain, held under "ServiceWrapperForUsageLogging". Only
            // TrimmerManagerUsageLoggingWrapper reaches it, by that key.
            builder.Register(typeof(ITrimmerManager),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Resolves the unkeyed IProgramManager, which is ProgramManagerCached. The
                        // trimmer cache layer therefore sits on the cached program manager.
                        return new TrimmerManagerCached(r.Resolve<IProgramManager>(), r.Resolve<Lazy<ITrimmerManager>>("ServiceWrapperForCache"), r.Resolve<ITrimmerManagerCacheDataAccessor>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<TrimmerManagerCached>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Singleton
                ),
                serviceKey: "ServiceWrapperForUsageLogging"
            );
            // One factory object backs the next two registrations. It is the last of the four
            // accessors added to the collection.
            DelegateFactory trimmerManagerCacheDataAccessorFactory = DelegateFactory.Of(
                delegate(IResolverContext r)
                {
                    return new TrimmerManagerCacheDataAccessor(r.Resolve<IApplicationCacheDataStorage>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<TrimmerManagerCacheDataAccessor>>(
                        IfUnresolved.ReturnDefaultIfNotRegistered
                    ));
                },
                Reuse.Singleton
            );
            builder.Register(typeof(ITrimmerManagerCacheDataAccessor), trimmerManagerCacheDataAccessorFactory);
            builder.Register(typeof(IApplicationCacheDataAccessor), trimmerManagerCacheDataAccessorFactory);
            builder.Register(typeof(IApplicationStateMachineEngine),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // A singleton built over a transient core and a transient task queue. Each
                        // of those is therefore constructed once for this state machine. Its
                        // logger is resolved without a fallback and has to be registered.
                        return new ApplicationStateMachine(r.Resolve<IApplicationStateMachineEngineCore>(), r.Resolve<ITaskQueue>(), r.Resolve<IEventAggregator>(), r.Resolve<IActiveViewBusyWatcher>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ApplicationStateMachine>>());
                    },
                    Reuse.Singleton
                )
            );
            builder.Register(typeof(IApplicationStateMachineEngineCore),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // The view controller and navigation flow controller are Lazy, so neither
                        // is built while the core is built. The logger is optional.
                        return new ApplicationStateMachineEngineCore(r.Resolve<ICommandCatalog>(), r.Resolve<IGuardEvaluator>(), r.Resolve<IApplicationStatusController>(), r.Resolve<Lazy<IViewController>>(), r.Resolve<Lazy<INavigationFlowController>>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<ApplicationStateMachineEngineCore>>(
                            IfUnresolved.ReturnDefaultIfNotRegistered
                        ));
                    },
                    Reuse.Transient
                )
            );
            builder.Register(typeof(IGuardEvaluator),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Transient. Each resolve builds a new evaluator, but every evaluator
                        // shares the singleton condition catalog.
                        return new GuardEvaluator(r.Resolve<IConditionCatalog>());
                    },
                    Reuse.Transient
                )
            );
            builder.Register(typeof(ITaskQueue),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        // Transient. The logger has no ReturnDefaultIfNotRegistered fallback, so
                        // ILogging<TaskQueue> has to be registered.
                        return new TaskQueue(r.Resolve<IApplicationStatusController>(), r.Resolve<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<TaskQueue>>());
                    },
                    Reuse.Transient
                )
            );
            // Second unkeyed IListKnownGodzillaEvents registration. It is the
            // UsageLoggingServiceInterface provider, distinct from the BusinessTierFacade one
            // added earlier.
            builder.Register(typeof(IListKnownGodzillaEvents),
                DelegateFactory.Of(
                    delegate(IResolverContext r)
                    {
                        return new Galmeria.Phoenix.ApplicationService.UsageLoggingServiceInterface.GodzillaEventListProvider();
                    },
                    Reuse.Transient
                )
            );
        }
    }
}
