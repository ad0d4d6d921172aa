/*
 * Acoustic part names, passed with LegacyHipckey to CreateBrandedInstrumentFromLegacyHipckey.
 */
namespace Syrora.MpConfig
{
    public class LegacyAcoustics
    {
        public string Earpiece;
        public string Vent;
        public string Tubing;
        public string Hook;
        public string SpeakerUnit;
    }
}
