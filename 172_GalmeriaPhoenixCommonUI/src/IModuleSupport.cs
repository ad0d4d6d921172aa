/*
 * Bundles the services a module needs. Apart from the UI synchronization context provider, each
 * service is wrapped in Lazy<T>, so resolving it can wait until its Value is first read. This lets
 * a module hold all these services without creating each of them up front.
 */
using System;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IModuleSupport
    {
        /// <summary>
        /// Given directly rather than through Lazy&lt;T&gt;, unlike the other members.
        /// </summary>
        IProvideUiSynchronizationContext ProvideUiSynchronizationContext { get; }

        Lazy<IViewCreator> ViewCreator { get; }

        Lazy<IViewFactoryCatalog> ViewFactoryCatalog { get; }

        Lazy<IViewModelResolver> ViewModelResolver { get; }

        Lazy<ICommandCatalog> CommandCatalog { get; }

        Lazy<IConditionCatalog> ConditionCatalog { get; }

        Lazy<IEventAggregator> EventAggregator { get; }

        Lazy<IQueryFeatureTogglesConfiguration> FeatureToggle { get; }

        Lazy<IPerformanceGodzillaSensorFactory> PerformanceGodzillaSensorFactory { get; }

        /// <summary>
        /// Shows and closes views in the regions.
        /// </summary>
        Lazy<IViewController> ViewController { get; }
    }
}
