/*
 * Returned by CreateBrandedInstrumentFromHiidConfiguration: four flags checking the detected
 * configuration, plus the configuration itself.
 */
namespace Syrora.MpConfig
{
    public class DetectionResult
    {
        public bool IsValidInstrumentConfiguration { get; set; }
        public bool IsValidAcousticsConfiguration { get; set; }
        public bool IsKnownInternalInstrumentModel { get; set; }
        public bool IsKnownBrand { get; set; }
        public HearingDeviceConfiguration DetectedConfiguration { get; set; }
    }
}
