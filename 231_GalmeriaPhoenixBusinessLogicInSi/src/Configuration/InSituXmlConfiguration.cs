/*
 * Maps the InSituAudiometryConfiguration XML root onto an object. Assigning either option array
 * also rebuilds per-variant dictionaries of its upper and lower limits. Those dictionaries are
 * marked XmlIgnore, so they are derived data and are never written back to XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration
{
    [XmlRoot(ElementName = "InSituAudiometryConfiguration")]
    public sealed class InSituXmlConfiguration
    {
        /// <summary>
        /// Backing fields let the property setters also rebuild the derived dictionaries on
        /// assignment.
        /// </summary>
        private FrequencyRangeOption[] bandWidthOptions;
        private FrequencyRangeOption[] toneRangeOptions;

        /// <summary>
        /// These dictionaries stay null until the matching option array has been assigned.
        /// </summary>
        [XmlIgnore]
        public IDictionary<string, double> VariantBandWidthUpperLimits { get; private set; }
        [XmlIgnore]
        public IDictionary<string, double> VariantBandWidthLowerLimits { get; private set; }
        [XmlIgnore]
        public IDictionary<string, double> VariantToneRangeUpperLimits { get; private set; }
        [XmlIgnore]
        public IDictionary<string, double> VariantToneRangeLowerLimits { get; private set; }
        public double SoundLevelSafetyLimit { get; set; }
        public double MinThreshold { get; set; }
        public FrequencyRangeOption[]? BandWidthOptions
        {
            get => bandWidthOptions;
            set
            {
                bandWidthOptions = value;
                // Each dictionary is keyed by FvmVariant, so ToDictionary throws if the array is
                // null, if two options share the same variant text, or if an option has no text.
                VariantBandWidthUpperLimits = value.ToDictionary(e => e.FvmVariant, e => e.UpperLimit);
                VariantBandWidthLowerLimits = value.ToDictionary(e => e.FvmVariant, e => e.LowerLimit);
            }
        }
        public FrequencyRangeOption[]? ToneRangeOptions
        {
            get => toneRangeOptions;
            set
            {
                toneRangeOptions = value;
                // Assigning tone-range options rebuilds both dictionaries, with the same duplicate
                // and null rules as the bandwidth options.
                VariantToneRangeUpperLimits = value.ToDictionary(e => e.FvmVariant, e => e.UpperLimit);
                VariantToneRangeLowerLimits = value.ToDictionary(e => e.FvmVariant, e => e.LowerLimit);
            }
        }
        public ConfigurationKeys ConfigurationKeys { get; set; }
    }
}
