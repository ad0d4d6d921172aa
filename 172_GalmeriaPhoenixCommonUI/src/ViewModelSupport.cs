/*
 * Bundles the services a view model needs into one injected object. All services except the UI
 * synchronization context arrive as Lazy, so each is resolved only when a view model first reads
 * its Value.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// This class allows one vm to import all its needed services via one class.
	/// </summary>
	[Export(typeof(IViewModelSupport), IsSingleton = false)]
	public sealed class ViewModelSupport : IViewModelSupport
	{
		/// <summary>
		/// Stores each dependency as passed; nothing is resolved or checked for null here.
		/// </summary>
		[ImportingConstructor]
		public ViewModelSupport(
			IProvideUiSynchronizationContext provideUiSynchronizationContext,
			Lazy<ICommandCatalog> commandCatalog,
			Lazy<IConditionCatalog> conditionCatalog,
			Lazy<IProvideFittingSession> provideFittingSession,
			Lazy<IEventAggregator> eventAggregator, 
			Lazy<IPhoenixStringResolver> phoenixStringResolver,
			Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
		{
			ProvideUiSynchronizationContext = provideUiSynchronizationContext;
			CommandCatalog = commandCatalog;
			ConditionCatalog = conditionCatalog;
			ProvideFittingSession = provideFittingSession;
			EventAggregator = eventAggregator;
			StringResolver = phoenixStringResolver;
			FeatureToggles = featureToggles;
		}

		public IProvideUiSynchronizationContext ProvideUiSynchronizationContext { get; }
		public Lazy<ICommandCatalog> CommandCatalog { get; }
		public Lazy<IConditionCatalog> ConditionCatalog { get; }
		public Lazy<IProvideFittingSession> ProvideFittingSession { get; }
		public Lazy<IEventAggregator> EventAggregator { get; }
		public Lazy<IPhoenixStringResolver> StringResolver { get; }
		public Lazy<IQueryFeatureTogglesConfiguration> FeatureToggles { get; }
	}
}
