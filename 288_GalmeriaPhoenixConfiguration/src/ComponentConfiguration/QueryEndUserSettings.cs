/*
 * Produces the shared end-user settings map for a hearing instrument configuration. Only devices
 * whose generation is 6.1 or later get a map; for them it loads the Shared/SEUSMap document and
 * removes units, properties and possible values that the device's generation or feature toggles
 * exclude. The generation comes from the hipc model's version information. Each range check also
 * strips the StartGeneration and EndGeneration attributes from the element it examines. Elements
 * to drop are collected during the walk and removed only afterwards, so removal does not disturb
 * enumeration of the sibling elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Syrora.MpConfig;
using Syrora.MpConfig.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
    [Export(typeof(IQueryEndUserSettings), IsSingleton = true)]
    public sealed class QueryEndUserSettings : IQueryEndUserSettings
    {
        private readonly IQueryComponentConfiguration componentConfigurationService;
        private readonly IQueryHipcModel hipcModel;
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryFeatureTogglesConfiguration featureToggles;

        [ImportingConstructor]
        public QueryEndUserSettings(IQueryComponentConfiguration componentConfigurationService,
                                    IQueryHipcModel hipcModel,
                                    IQueryVariabilityModel variabilityModel,
                                    IQueryFeatureTogglesConfiguration featureToggles)
        {
            this.componentConfigurationService = componentConfigurationService;
            this.hipcModel = hipcModel;
            this.variabilityModel = variabilityModel;
            this.featureToggles = featureToggles;
        }

        public XElement GetSharedEndUserSettingsMap(Galmeria.Phoenix.HipcConfiguration hipcConfiguration)
        {
            // Returns null when the device generation is unknown or below 6.1.
            if (IsAnySharedEndUserSettingsSupported(hipcConfiguration, out var generation))
            {
                var seusMap = componentConfigurationService.GetConfigurationDocument("Shared", "SEUSMap");
                var seusUnitsElement = seusMap.Element("Units");
                // A map without a Units element yields null rather than an empty map.
                if (seusUnitsElement == null)
                    return null;


                var elementsToIgnore = new List<XElement>();

                foreach (var seusUnit in seusUnitsElement.Elements("SEUSUnit"))
                {
                    // a seus unit does not have to have a SEUSScope, in case a certain settings unit only contains non variability dependent settings
                    if (seusUnit.Attribute("SEUSScope")?.Value != null && IsGenerationWithinRange(generation, seusUnit) && IsFeatureEnabled(seusUnit))
                    {
                        foreach (var seusProperty in seusUnit.Element("Properties")?.Elements("Property") ?? Array.Empty<XElement>())
                        {
                            // Captured before the range check strips it from the property, so
                            // possible values lacking their own start can reuse it.
                            var startGeneration = seusProperty.Attribute("StartGeneration");
                            if (!IsGenerationWithinRange(generation, seusProperty))
                            {
                                elementsToIgnore.Add(seusProperty);
                            }
                            else
                            {
                                var possibleValues = seusProperty.Element("PossibleValues")?.Elements("PossibleValue").ToArray() ?? Array.Empty<XElement>();

                                if (possibleValues.Any())
                                {
                                    foreach (var possibleValue in possibleValues)
                                    {
                                        // Lets possible values omit StartGeneration, which the
                                        // range check otherwise requires; EndGeneration is not
                                        // inherited.
                                        if (possibleValue.Attribute("StartGeneration") == null)
                                        {
                                            // default to the StartGeneration for the Property
                                            possibleValue.Add(startGeneration);
                                        }

                                        if (!IsGenerationWithinRange(generation, possibleValue))
                                        {
                                            elementsToIgnore.Add(possibleValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        elementsToIgnore.Add(seusUnit);
                    }
                }

                foreach (var element in elementsToIgnore)
                {
                    element.Remove();
                }

                return seusMap;
            }

            return null;
        }

        /// <summary>
        /// Discards the generation and keeps only the 6.1-or-later verdict.
        /// </summary>
        public bool IsAnySharedEndUserSettingsSupported(Galmeria.Phoenix.HipcConfiguration hipcConfiguration)
        {
            return IsAnySharedEndUserSettingsSupported(hipcConfiguration, out var generation);
        }

        private bool IsAnySharedEndUserSettingsSupported(Galmeria.Phoenix.HipcConfiguration hipcConfiguration, out Version generation)
        {
            // Version comparison against a null generation yields false. For example, 6.0 gives
            // false, while 6.1 and 7.0 give true.
            generation = hipcModel.GetVersionInformation(hipcConfiguration.ToHearingDeviceConfiguration())?.Generation;
            return generation >= new Version(6, 1);
        }

        /// <summary>
        /// An element without a FeatureToggle attribute counts as enabled. A name that does not
        /// parse as a FeatureName throws instead of being ignored.
        /// </summary>
        private bool IsFeatureEnabled(XElement element)
        {
            var featureToggleAttribute = element.Attribute("FeatureToggle");
            if (featureToggleAttribute?.Value != null)
            {
                if (!Enum.TryParse(featureToggleAttribute?.Value, out FeatureName featureName))
                    throw new ArgumentException("SEUSMap contains FeatureToggle attribute, but FeatureName cannot be parsed.");

                return featureToggles.IsEnabled(featureName);
            }
            return true;
        }

        /// <summary>
        /// Start is inclusive and end exclusive; a missing or unparsable end leaves the range open.
        /// Example with start 6.1 and end 7.0: 6.1 and 6.5 pass, 7.0 fails. Because the attributes
        /// are removed, a second check on the same element throws for a missing start.
        /// </summary>
        private static bool IsGenerationWithinRange(Version hiGeneration, XElement element)
        {
            var startAttribute = element.Attribute("StartGeneration");
            var startAttributeExists = Version.TryParse(startAttribute?.Value, out var startGeneration);
            var endAttribute = element.Attribute("EndGeneration");
            var endAttributeExists = Version.TryParse(endAttribute?.Value, out var endGeneration);

            if (!startAttributeExists)
            {
                throw new ArgumentException("SEUSMap must contain start generation attribute for element: " + element);
            }

            startAttribute?.Remove();
            endAttribute?.Remove();

            return startGeneration <= hiGeneration && (!endAttributeExists || endGeneration > hiGeneration);
        }
    }
}
