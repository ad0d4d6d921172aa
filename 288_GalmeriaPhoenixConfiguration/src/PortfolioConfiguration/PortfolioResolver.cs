/*
 * Decides, for one instrument model, which features and styles are selectable or disabled and
 * which features should be activated later. It starts from the market configuration and lets local
 * configuration entries override it. Local entries for a style are applied in order, so the last
 * entry that applies wins.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syrora.MpConfig.Core;

namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
    internal class PortfolioResolver(string internalInstrumentModel, MarketConfiguration marketConfiguration, LocalPortfolioConfiguration localConfiguration) : IPortfolioResolver
    {
        public bool IsFeatureSelectable(string style, string feature)
        {
            var isSelectable = marketConfiguration.GetSelectableFeatures(style).Contains(feature);
            var localStyleConfiguration = localConfiguration.GetStyleConfiguration(internalInstrumentModel, style);
            return ApplyLocalConfiguration(feature, isSelectable, localStyleConfiguration);
        }

        /// <summary>
        /// Walks the local entries in order, each able to overwrite the running value. For example,
        /// if the market says false, the entries AllFeaturesSelectable and then one listing the
        /// feature as not Selectable give true and then false. An entry that is neither a sentinel
        /// nor lists the feature leaves the value as it is.
        /// </summary>
        private static bool ApplyLocalConfiguration(string feature, bool originalValue, IEnumerable<LocalPortfolioConfiguration.StyleConfiguration> localConfiguration)
        {
            bool isSelectable = originalValue;
            foreach (var localStyleConfiguration in localConfiguration)
            {
                if (localStyleConfiguration == LocalPortfolioConfiguration.StyleConfiguration.AllFeaturesSelectable)
                {
                    isSelectable = true;
                }
                else if (localStyleConfiguration == LocalPortfolioConfiguration.StyleConfiguration.AllFeaturesDisabled)
                {
                    isSelectable = false;
                }
                else if (localStyleConfiguration.Features.Contains(feature))
                {
                    isSelectable = localStyleConfiguration.State ==
                                   LocalPortfolioConfiguration.StyleConfiguration.ActivationState.Selectable;
                }
            }

            return isSelectable;
        }

        public bool IsStyleDisabled(string style)
        {
            var isTotallyDisabled = marketConfiguration.IsDisabled(style);
            // Any local entry overrides the market value and the last one decides:
            // AllFeaturesDisabled disables, and every other entry enables. With no entries the
            // market value stands.
            foreach (var localStyleConfiguration in localConfiguration.GetStyleConfiguration(internalInstrumentModel, style))
            {
                if (localStyleConfiguration == LocalPortfolioConfiguration.StyleConfiguration.AllFeaturesDisabled)
                {
                    isTotallyDisabled = true;
                }
                else
                {
                    isTotallyDisabled = false;
                }
            }

            return isTotallyDisabled;
        }

        /// <summary>
        /// Evaluated lazily: nothing is read until the caller enumerates the result.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string[]>> ResolveConfigurationToDelayedActivate(ReadOnlyDictionary<string, object> instrument)
        {
            var delayedActivatedFeatures = marketConfiguration.GetDelayedActivatedFeatures();
            if (marketConfiguration.ShouldDelayedActivateStyleOnly)
            {
                // Without a string style value, instrumentStyle is null, so only a null key would
                // match.
                var instrumentStyle = instrument.TryGetValue<string>("HIPC.Style", out var styleValue) ? styleValue : null;
                delayedActivatedFeatures = delayedActivatedFeatures.Where(style => style.Key == instrumentStyle);
            }
            
            foreach (var style in delayedActivatedFeatures)
            {
                var localStyleConfiguration = localConfiguration.GetStyleConfiguration(internalInstrumentModel, style.Key);
                // Starting from true, each delayed feature is activated unless local entries turn
                // it off; styles left with no features are skipped.
                var featuresToActivate = style.Value.Where(feature => ApplyLocalConfiguration(feature, true, localStyleConfiguration));
                if(featuresToActivate.Any())
                    yield return new KeyValuePair<string, string[]>(style.Key, featuresToActivate.ToArray());
            }
        }
    }
}
