/*
 * Fields of a legacy hipckey as plain strings and versions, the input to the
 * CreateBrandedInstrumentFromLegacyHipckey methods.
 */
namespace Syrora.MpConfig
{
    public class LegacyHipckey
    {
        public string ProductModel;
        public System.Version ProductModelVersion;
        public System.Version ReleasePackageVersion;
        public string Style;
        public string BatterySize;
        public string FittingLevel;
        public string[] HardwareCapabilities;
    }
}
