/*
 * Bundles the services a UI module uses into one object, which the composition container builds
 * through the importing constructor; it is exported with IsSingleton set to false. The constructor
 * only stores each argument in a matching read-only property. Apart from the UI synchronization
 * context, every service arrives wrapped in Lazy, so it is created only when a module first reads
 * its Value.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// The services a UI module imports through one class (the module counterpart of ViewModelSupport).
	/// </summary>
	[Export(typeof(IModuleSupport), IsSingleton = false)]
	public sealed class ModuleSupport : IModuleSupport
	{
		[ImportingConstructor]
		public ModuleSupport(
			IProvideUiSynchronizationContext provideUiSynchronizationContext,
			Lazy<IViewCreator> viewCreator,
			Lazy<IViewFactoryCatalog> viewFactoryCatalog,
			Lazy<IViewModelResolver> viewModelResolver,
			Lazy<ICommandCatalog> commandCatalog,
			Lazy<IConditionCatalog> conditionCatalog,
			Lazy<IEventAggregator> eventAggregator,
			Lazy<IQueryFeatureTogglesConfiguration> featureToggle,
			Lazy<IPerformanceGodzillaSensorFactory> performanceGodzillaSensorFactory,
			Lazy<IViewController> viewController = null)
		{
			ProvideUiSynchronizationContext = provideUiSynchronizationContext;
			ViewCreator = viewCreator;
			ViewFactoryCatalog = viewFactoryCatalog;
			ViewModelResolver = viewModelResolver;
			CommandCatalog = commandCatalog;
			ConditionCatalog = conditionCatalog;
			EventAggregator = eventAggregator;
			FeatureToggle = featureToggle;
			PerformanceGodzillaSensorFactory = performanceGodzillaSensorFactory;
			ViewController = viewController;
		}

		public IProvideUiSynchronizationContext ProvideUiSynchronizationContext { get; }
		public Lazy<IViewCreator> ViewCreator { get; }
		public Lazy<IViewFactoryCatalog> ViewFactoryCatalog { get; }
		public Lazy<IViewModelResolver> ViewModelResolver { get; }
		public Lazy<ICommandCatalog> CommandCatalog { get; }
		public Lazy<IConditionCatalog> ConditionCatalog { get; }
		public Lazy<IEventAggregator> EventAggregator { get; }
		public Lazy<IQueryFeatureTogglesConfiguration> FeatureToggle { get; }
		public Lazy<IPerformanceGodzillaSensorFactory> PerformanceGodzillaSensorFactory { get; }
		/// <summary>
		/// viewController is optional and defaults to null, so this property can be null and must
		/// be checked before reading its Value.
		/// </summary>
		public Lazy<IViewController> ViewController { get; }
	}
}
