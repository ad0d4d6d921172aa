/*
 * Serves in-situ audiometry settings. Scalar limits, limit tables and configuration keys come from
 * an XML document that is deserialized on first use. Per-device data (audiometric frequencies, max
 * ambient noise, in-situ availability) comes from the constants and variability models, keyed by
 * the device's hearing-device configuration. GetAvailableFrequencies narrows the device's
 * frequency table using a tone-range variant or, when that is absent, a bandwidth variant, with
 * bounds from the XML tables. The constructor only wires lazy dependencies, so the first member
 * that touches configuration triggers the load.
 */
using Syrora.MpConfig;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
    [Export(typeof(IInSituAudiometryConfiguration), IsSingleton = true)]
    public sealed class InSituAudiometryConfiguration : IInSituAudiometryConfiguration, ILoggable
    {
        private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;
        private readonly Lazy<IQueryConstantsModel> constantsModel;
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        /// <summary>
        /// Default Lazy mode runs LoadConfiguration at most once across threads; if deserialization
        /// throws, the same exception is rethrown on every later access.
        /// </summary>
        private readonly Lazy<InSituXmlConfiguration> configuration;

        [ImportingConstructor]
        public InSituAudiometryConfiguration(
            Lazy<IQueryVariabilityModel> queryVariabilityModel,
            Lazy<IQueryConstantsModel> constantsModel,
            Lazy<IQueryComponentConfiguration> componentConfiguration,
            [Instance(IsOptional = true)]ILogging<InSituAudiometryConfiguration> logging = null)
        {
            this.queryVariabilityModel = queryVariabilityModel;
            this.constantsModel = constantsModel;
            this.componentConfiguration = componentConfiguration;

            this.configuration = new Lazy<InSituXmlConfiguration>(this.LoadConfiguration);
            this.Logging = logging;
        }

        public ILogging Logging { get; private set; }

        public double SoundLevelSafetyLimit
        {
            get { return configuration.Value.SoundLevelSafetyLimit; }
        }

        public double MinThreshold
        {
            get { return this.configuration.Value.MinThreshold; }
        }

        public double[] GetAvailableFrequencies(HipcConfiguration hipcConfiguration)
        {
            var hearingDeviceConfiguration = hipcConfiguration.ToHearingDeviceConfiguration();
            var frequencies = this.constantsModel.Value.GetConstant<double[]>(this.configuration.Value.ConfigurationKeys.AudFrequenciesKey, hearingDeviceConfiguration);
            // Table extremes are the fallback bounds; an empty frequency table makes Max throw.
            double maxBound = frequencies.Max();
            double minBound = frequencies.Min();

            // Tone range takes precedence: when its variant is present, the bandwidth variant is
            // never consulted.
            string toneRangeValue = this.queryVariabilityModel.Value.GetVariant(hearingDeviceConfiguration, configuration.Value.ConfigurationKeys.VariantToneRangeKey);
            if (!string.IsNullOrEmpty(toneRangeValue))
            {
                // A failed TryGetValue sets maxBound to 0, so it is reset to the table maximum;
                // without the reset the filter would drop every positive frequency.
                if (!this.configuration.Value.VariantToneRangeUpperLimits.TryGetValue(toneRangeValue, out maxBound))
                {
                    this.Log().Warn($"Upper bound not defined for '{toneRangeValue}'");
                    maxBound = frequencies.Max();
                }

                if (!this.configuration.Value.VariantToneRangeLowerLimits.TryGetValue(toneRangeValue, out minBound))
                {
                    this.Log().Warn($"Lower bound not defined for '{toneRangeValue}'");
                    minBound = frequencies.Min();
                }

                // Inclusive filter that keeps table order; {250, 500, 1000, 2000, 4000, 8000} with
                // bounds 500 and 4000 returns {500, 1000, 2000, 4000}.
                return frequencies.Where(f => f >= minBound && f <= maxBound).ToArray();
            }

            // Bandwidth limits follow the same fallback rules, with their own limit tables.
            string bandWidthValue = this.queryVariabilityModel.Value.GetVariant(hearingDeviceConfiguration, configuration.Value.ConfigurationKeys.VariantBandWidthKey);
            if (!string.IsNullOrEmpty(bandWidthValue))
            {
                if (!this.configuration.Value.VariantBandWidthUpperLimits.TryGetValue(bandWidthValue, out maxBound))
                {
                    this.Log().Warn($"Upper bound not defined for '{bandWidthValue}'");
                    maxBound = frequencies.Max();
                }

                if (!this.configuration.Value.VariantBandWidthLowerLimits.TryGetValue(bandWidthValue, out minBound))
                {
                    this.Log().Warn($"Lower bound not defined for '{bandWidthValue}'");
                    minBound = frequencies.Min();
                }

                return frequencies.Where(f => f >= minBound && f <= maxBound).ToArray();
            }

            // When neither variant is present, the full unfiltered table is returned.
            this.Log().Warn($"Neither '{this.configuration.Value.ConfigurationKeys.VariantToneRangeKey}' nor '{this.configuration.Value.ConfigurationKeys.VariantBandWidthKey}' variants available. Using default frequency range.");
            return frequencies;
        }

        public bool IsInSituAvailable(HipcConfiguration hipcConfiguration)
        {
            var val = this.queryVariabilityModel.Value.GetVariant(hipcConfiguration.ToHearingDeviceConfiguration(), this.configuration.Value.ConfigurationKeys.VariantInSituAudiometryKey);

            // True only when the variant exactly equals the configured available value (ordinal
            // string equality); a missing variant gives false.
            return (val != null && val == this.configuration.Value.ConfigurationKeys.VariantInSituAudiometryAvailableValue) ? true : false;
        }

        public T GetAudiometryMaxAmbientNoise<T>(HipcConfiguration instrument)
        {
            return this.constantsModel.Value.GetConstant<T>(configuration.Value.ConfigurationKeys.MaxAmbientNoise, instrument.ToHearingDeviceConfiguration());
        }

        public double[] GetStandardFrequencies()
        {
            return AudiologicalConstants.StandardSpecificationFrequencies;
        }

        private InSituXmlConfiguration LoadConfiguration()
        {
            // Reads the component's XML document and deserializes it whole into
            // InSituXmlConfiguration; every configuration-backed member depends on this load.
            var xCfg = this.componentConfiguration.Value.GetConfigurationDocument("InSituAudiometryEngine", "Configuration");

            var serializer = new XmlSerializer(typeof(InSituXmlConfiguration));
            return (InSituXmlConfiguration)serializer.Deserialize(xCfg.CreateReader());
        }
    }
}
