using Syrora.MpConfig;
using Galmeria.Phoenix.Extensions;

namespace Galmeria.Phoenix.Extensions
{
    /// <summary>
    /// Extensions to retrieve properties with hearing instrument specific names from hearing instrument configurations
    /// </summary>
    public static class HearingDeviceConfigurationExtension
    {
        /// <summary>
        /// Gets the Internal Instrument Model which is the same as Marketing Variant described as e.g. 48 SX SP in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Instrument model or null if model not can be found</returns>
        public static string InternalInstrumentModel(this HearingDeviceConfiguration instrument)
        {
            // Returns null both when the key is missing and when the lookup fails, so callers
            // cannot tell those two cases apart.
            if (!instrument.TryGetPropertyValue<string>("HIPC.InternalInstrumentModel", out var internalInstrumentModel)) return null;
            return internalInstrumentModel;
        }

        /// <summary>
        /// Gets the style as described in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Style or null if style not can be found</returns>
        public static string Style(this HearingDeviceConfiguration instrument)
        {
            // Null means the "HIPC.Style" value was not found or could not be read as a string.
            if (!instrument.TryGetPropertyValue<string>("HIPC.Style", out var style)) return null;
            return style;
        }

        /// <summary>
        /// Gets the audiological style as described in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Audiological style or null if audiological style not can be found</returns>
        public static string AudiologicalStyle(this HearingDeviceConfiguration instrument)
        {
            // Null means the "HIPC.AudiologicalStyle" value was not found or could not be read as
            // a string.
            if (!instrument.TryGetPropertyValue<string>("HIPC.AudiologicalStyle", out var audiologicalStyle)) return null;
            return audiologicalStyle;
        }

        /// <summary>
        /// Gets the fitting level as described in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Fitting level or null if fitting level not can be found</returns>
        public static string FittingLevel(this HearingDeviceConfiguration instrument)
        {
            // Null means the "HIPC.FittingLevel" value was not found or could not be read as a
            // string.
            if (!instrument.TryGetPropertyValue<string>("HIPC.FittingLevel", out var fittingLevel)) return null;
            return fittingLevel;
        }

        /// <summary>
        /// Gets the telecoil as described in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Telecoil or null if telecoil not can be found</returns>
        public static string Telecoil(this HearingDeviceConfiguration instrument)
        {
            // Null means the "HIPC.Telecoil" value was not found or could not be read as a string.
            if (!instrument.TryGetPropertyValue<string>("HIPC.Telecoil", out var telecoil)) return null;
            return telecoil;
        }

        /// <summary>
        /// Gets the earpiece as described in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Earpiece or null if earpiece not can be found</returns>
        public static string Earpiece(this HearingDeviceConfiguration instrument)
        {
            // Null means the "HIPC.Earpiece" value was not found or could not be read as a string.
            if (!instrument.TryGetPropertyValue<string>("HIPC.Earpiece", out var earpiece)) return null;
            return earpiece;
        }

        /// <summary>
        /// Gets the hook as described in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Hook or null if hook not can be found</returns>
        public static string Hook(this HearingDeviceConfiguration instrument)
        {
            // Null means the "HIPC.Hook" value was not found or could not be read as a string.
            if (!instrument.TryGetPropertyValue<string>("HIPC.Hook", out var hook)) return null;
            return hook;
        }

        /// <summary>
        /// Gets the vent as described in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Vent or null if vent not can be found</returns>
        public static string Vent(this HearingDeviceConfiguration instrument)
        {
            // Null means the "HIPC.Vent" value was not found or could not be read as a string.
            if (!instrument.TryGetPropertyValue<string>("HIPC.Vent", out var vent)) return null;
            return vent;
        }

        /// <summary>
        /// Gets the tubing as described in the NPD for the given instrument
        /// </summary>
        /// <param name="instrument">instrument to operate on</param>
        /// <returns>Tubing or null if tubing not can be found</returns>
        public static string Tubing(this HearingDeviceConfiguration instrument)
        {
            // Null means the "HIPC.Tubing" value was not found or could not be read as a string.
            if (!instrument.TryGetPropertyValue<string>("HIPC.Tubing", out var tubing)) return null;
            return tubing;
        }
    }
}
