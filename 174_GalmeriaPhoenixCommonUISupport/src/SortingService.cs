/*
 * Sorts item sequences with a strategy chosen by a context name, keeping strategies in a
 * dictionary keyed on that name. The dictionary can be filled by the public Register and is also
 * filled lazily from configuration on the first Sort call. Configuration reads a required base
 * document and then an optional overrides document. Base entries never replace a context that is
 * already registered, while override entries do. Contexts with no strategy get their items back
 * unsorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(CommonUI.ISortingService), IsSingleton = true)]
    class SortingService : Galmeria.Phoenix.CommonUI.ISortingService, ILoggable
    {
        private const string ConfigurationName = "SortingServiceConfiguration";
        private const string ConfigurationOverridesName = "SortingServiceConfigurationOverrides";

        public ILogging Logging => logging?.Value;

        private readonly Lazy<IQueryComponentConfiguration> configurationAccess;
        private bool configured;
        private readonly IDictionary<string, ISortingStrategy> strategies = new Dictionary<string, ISortingStrategy>(); 

        private readonly Lazy<ILogging<SortingService>> logging;
        
        [ImportingConstructor]
        public SortingService(
            Lazy<IQueryComponentConfiguration> configurationAccess,
            [Instance(IsOptional = true)] Lazy<ILogging<SortingService>> logging = null)
        {
            this.logging = logging;
            this.configurationAccess = configurationAccess;
        }

        public IEnumerable<T> Sort<T>(string context, IEnumerable<T> items, Func<T, string> idResolver, Func<T, string> labelResolver, bool ignoreCase = false)
        {   
            // Configuration runs once, before the first sort, so strategies registered earlier
            // through Register are kept by the base document but can be replaced by the overrides
            // document.
            if (!configured)
            {
                Configure();
            }

            if (!strategies.ContainsKey(context))
            {
                // An unknown context keeps the input order but still materializes the sequence
                // into a new list.
                return items.ToList(); // Default
            }

            return strategies[context].Sort(items, idResolver, labelResolver, ignoreCase);
        }

        public void Register(string context, ISortingStrategy strategy)
        {
            Register(context, strategy, true);
        }

        private void Register(string context, ISortingStrategy strategy, bool shouldWarnAboutOverriding)
        {
            // In practice this warning fires only through the public Register. Base configuration
            // skips contexts that already exist, and overrides pass false.
            if (strategies.ContainsKey(context) && shouldWarnAboutOverriding)
            {
                this.Log().Warn("Registering the sorting strategy '{0}' that is already registered in the dictionary", context);
            }

            strategies[context] = strategy;
        }

        private void Configure()
        {
            // The flag is set before loading, so a configuration that throws is not tried again on
            // later Sort calls.
            configured = true;

            try
            {
                var configuration = this.configurationAccess.Value.GetConfigurationDocument("CommonUI", ConfigurationName);

                Configure(configuration, ConfigurationName, false);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException)
            {
                LogConfigureException(ConfigurationName, ex);
                // A failing base document also skips the overrides document.
                return;
            }

            try
            {
                var configuration = this.configurationAccess.Value.TryGetConfigurationDocument("CommonUI", ConfigurationOverridesName);

                // The overrides document is optional, so a null result simply ends configuration.
                if (configuration == null)
                {
                    return;
                }

                Configure(configuration, ConfigurationOverridesName, true);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException)
            {
                LogConfigureException(ConfigurationOverridesName, ex);
            }
        }

        private void Configure(XElement sortingConfig, string rootElementName, bool shouldOverride)
        {
            // A document whose root name differs from the expected one is ignored without logging.
            if (sortingConfig == null || !(sortingConfig.Name.LocalName.Equals(rootElementName)))
            {
                return;
            }

            foreach (var element in sortingConfig.Elements())
            {
                // Each element must carry a context attribute; an element without one is skipped.
                var context = element.Attribute("context")?.Value;
                if (context == null)
                {
                    continue;
                }

                // For example, if the base maps context "x" to AlphabeticalSorting and the
                // overrides map "x" to ListBasedSorting, the list-based strategy replaces it. A
                // second base element for "x" is skipped.
                if (!strategies.ContainsKey(context) || shouldOverride)
                {
                    var strategy = CreateStrategy(element);
                    // An element with an unrecognised name leaves any earlier strategy for that
                    // context in place.
                    if (strategy != null)
                    {
                        Register(context, strategy, shouldWarnAboutOverriding: !shouldOverride);
                    }
                }
            }
        }

        private void LogConfigureException(string configurationName, Exception ex)
        {
            // Configuration failures are logged only at debug level and are not rethrown to the
            // Sort caller.
            this.Log().Debug("A problem occured while trying to configure the sorting service using '" + configurationName + "': " + ex.Message);
        }

        /// <summary>
        /// The element name picks the strategy; an unknown name yields null, which is not
        /// registered for its context.
        /// </summary>
        private static ISortingStrategy CreateStrategy(XElement sortElement)
        {
            switch (sortElement.Name.LocalName)
            {
                case "AlphabeticalSorting":
                    return new AlphabeticalStrategy();
                case "ListBasedSorting":
                    // The list-based strategy receives the whole element, so its settings come
                    // from that element's content.
                    return new ListBasedStrategy(sortElement);
                default:
                    return null;
            }
        }
    }
}
