/*
 * A settable set of optional string keys, read from XML as the ConfigurationKeys element of
 * InSituXmlConfiguration; any property whose element is absent stays null.
 */
namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration
{
    public sealed class ConfigurationKeys
    {
        public string? VariantInSituAudiometryKey { get; set; }
        public string? VariantInSituAudiometryAvailableValue { get; set; }
        public string? VariantBandWidthKey { get; set; }
        public string? VariantToneRangeKey { get; set; }
        public string? AudFrequenciesKey { get; set; }
        public string? MaxAmbientNoise { get; set; }
        public string? StandardFrequencies { get; set; }
    }
}
