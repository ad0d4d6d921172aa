/*
 * Answers questions about HiPC instrument configurations by querying the injected IQueryHipcModel.
 * GetModelLatestVersion filters the available portfolio by product model and puts the newest
 * release package version first. In match mode it also looks for a model with the same major and
 * minor version and calls InstrumentMatchesToVersion. That method fetches the model's instruments
 * tree and walks it through the private Matches overloads: first product model, then style, then
 * any hardware platform whose declared variations are all met by the configuration's string
 * properties. When the removable speaker property is "HIPC.RemovableSpeaker.Yes", fitting level is
 * left out of the variation check and checked against the model's available fitting levels
 * instead.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    /// <summary>
    /// Implements simpler access to common checks to configure HiPC properties.
    /// </summary>
    [Export(typeof(IInstrumentPropertiesReader), IsSingleton = true)]
    public class InstrumentPropertiesReaderImplementation : IInstrumentPropertiesReader
    {
        private readonly IQueryHipcModel hipcModel;

        [ImportingConstructor]
        public InstrumentPropertiesReaderImplementation(IQueryHipcModel hipcModel)
        {
            this.hipcModel = hipcModel;
        }

        public VersionedModel GetModelLatestVersion(HipcConfiguration instrumentKey, bool onlyIfMatches = false)
        {
            var product = instrumentKey.ProductModel();

            // Sorting descending means FirstOrDefault yields the highest release package version,
            // e.g. 3.0 over 2.1, or null when no portfolio entry has this product model.
            var models = hipcModel.GetAvailablePortfolio()
                .Where(e => e.InternalInstrumentModel == product)
                .OrderByDescending(v => v.ReleasePackageVersion)
                .ToList();

            if (onlyIfMatches)
            {
                // versions don't always exactly match, we care about the major and minor parts 
                // we look for a model with the same major and minor
                var instrumentVersion = instrumentKey.ReleasePackageVersion();
                // Without a version on the instrument there is nothing to compare, so match mode
                // returns null.
                if (instrumentVersion == null)
                {
                    return null;
                }

                // SingleOrDefault throws InvalidOperationException if two entries share major and
                // minor, e.g. 2.1.0 and 2.1.5 for the same product.
                var model = models.SingleOrDefault(item => item.ReleasePackageVersion.Major == instrumentVersion.Major && 
                                                           item.ReleasePackageVersion.Minor == instrumentVersion.Minor);
                if (model == null)
                {
                    return null;
                }

                // finally let's see if the instrument matches the version we found
                if (InstrumentMatchesToVersion(instrumentKey, model))
                {
                    return null;
                }
            }

            // Reached when onlyIfMatches is false, or when the instrument does not match the found
            // model; it returns the newest model overall, not the major/minor match.
            return models.FirstOrDefault();
        }

        public bool InstrumentMatchesToVersion(HipcConfiguration instrumentKey, VersionedModel version)
        {
            var tree = hipcModel.GetAvailableInstruments(version);
            return Matches(instrumentKey, tree);
        }

        public bool AreInstrumentSupportedByPlatform(Sideable<HipcConfiguration> instruments)
        {
            // A null or empty set has nothing to reject, so it counts as supported.
            if (instruments == null || !instruments.AsEnumerable().Any())
            {
                return true;
            }

            // Stops at the first instrument that the platform configuration does not support.
            foreach (var instrument in instruments.AsEnumerable())
            {
                if (!hipcModel.IsInstrumentSupportedByPlatformConfiguration(instrument.ToHearingDeviceConfiguration()))
                {
                    return false;
                }
            }

            return true;
        }

        public bool AreInstrumentsCofittable(Sideable<HipcConfiguration> instruments)
        {
            // Cofitting only concerns a left/right pair, so null input or a missing side is
            // accepted without querying the model.
            if (instruments?.Left == null || instruments.Right == null)
            {
                return true;
            }

            return hipcModel.AreCofittable(instruments.Left.ToHearingDeviceConfiguration(),
                                           instruments.Right.ToHearingDeviceConfiguration());
        }

        private bool Matches(HipcConfiguration instrumentId, InstrumentsTree instrumentTree)
        {
            if (instrumentId == null || instrumentTree == null)
            {
                return false;
            }

            // Product model and style are checked before any hardware platform is examined; a
            // mismatch on either rejects at once.
            if (instrumentId.ProductModel() != instrumentTree.InternalInstrumentModel)
            {
                return false;
            }

            var instrumentStyle = instrumentId.Style();

            var matchingStyle = instrumentTree.AvailableStyles.FirstOrDefault(e => e.Style == instrumentStyle);

            if (matchingStyle == null)
            {
                return false;
            }

            // One matching hardware platform under the style is enough.
            return matchingStyle.HardwarePlatforms.Any(h => Matches(instrumentId, h, instrumentTree.ReleasePackageVersion));
        }

        private bool Matches(HipcConfiguration hipcConfiguration, HardwarePlatformRelations hardwarePlatform, Version releasePackageVersion)
        {
            // Set only for removable-speaker instruments, whose fitting level is then verified
            // separately rather than through the platform's variations.
            var skipFittingLevel = hipcConfiguration.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes";

            if (!InstrumentMatchesHardwarePlatform(hardwarePlatform, hipcConfiguration, skipFittingLevel))
            {
                return false;
            }

            if (skipFittingLevel)
            {
                // now check the fitting level
                var withoutFittingLevel = hipcConfiguration.Copy();
                // Fitting level is removed and the tree's release package version is set, so the
                // model is asked which fitting levels exist for this configuration at that
                // version; the original fitting level must be among them.
                withoutFittingLevel.Properties = Array.FindAll(withoutFittingLevel.Properties, p => p.Name != "HIPC.FittingLevel");

                withoutFittingLevel.SetProperty(new VersionProperty("ReleasePackageVersion", releasePackageVersion));
                return hipcModel.GetAvailableFittingLevels(withoutFittingLevel.ToHearingDeviceConfiguration()).Contains(hipcConfiguration.FittingLevel());
            }

            return true;
        }

        private static bool InstrumentMatchesHardwarePlatform(HardwarePlatformRelations hardwarePlatform, HipcConfiguration configuration, bool skipFittingLevel)
        {
            // A null platform throws, whereas a configuration without properties simply fails to
            // match.
            if (hardwarePlatform == null)
            {
                throw new ArgumentNullException(nameof(hardwarePlatform));
            }

            if (configuration?.Properties == null)
            {
                return false;
            }

            // Every variation the platform declares must exist as a StringProperty whose value is
            // an allowed variant. For example, with allowed variants {A, B}, a value of C fails. A
            // missing property, or one of another property type, also fails.
            foreach (var variation in hardwarePlatform.AvailableVariations)
            {
                string name = variation.Variation;
                if (skipFittingLevel && name == "HIPC.FittingLevel")
                {
                    continue;
                }

                if (!(Array.Find(configuration.Properties, p => p.Name == name) is StringProperty strProp))
                {
                    return false;
                }
                if (!variation.AvailableVariants.Contains(strProp.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
