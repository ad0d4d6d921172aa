using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines the contract for an object that declares the services it needs.
    /// </summary>
    public interface IViewModelSupport
    {
        /// <summary>
        /// Gets the service providing UI synchronization context.
        /// </summary>
        IProvideUiSynchronizationContext ProvideUiSynchronizationContext { get; }

        /// <summary>
        /// Gets the command catalog.
        /// </summary>
        Lazy<ICommandCatalog> CommandCatalog { get; }

        /// <summary>
        /// Gets the condition catalog.
        /// </summary>
        Lazy<IConditionCatalog> ConditionCatalog { get; }

        /// <summary>
        /// Gets the provider that provides the unique global fitting session ID. 
        /// This is available only for the UI flows that have a starting point for the fitting (flows which are prelande-related).
        /// </summary>
        Lazy<IProvideFittingSession> ProvideFittingSession { get; }

        /// <summary>
        /// Gets the event aggregator.
        /// </summary>
        Lazy<IEventAggregator> EventAggregator { get; }

        /// <summary>
        /// Gets the string resolver.
        /// </summary>
        Lazy<IPhoenixStringResolver> StringResolver { get; }

        /// <summary>
        /// Gets the feature toggles service.
        /// </summary>
        Lazy<IQueryFeatureTogglesConfiguration> FeatureToggles { get; }
    }
}
