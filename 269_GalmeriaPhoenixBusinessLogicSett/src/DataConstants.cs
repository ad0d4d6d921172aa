/*
 * Constants the settings validation compares instrument configuration values and product-register
 * names against. Also holds a lookup that reads one string property from an instrument
 * configuration.
 */
namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    /// <summary>
    /// Names and values of the instrument properties (HIPC) and ProdRegs the settings validation reads.
    /// </summary>
    internal static class DataConstants
    {
        /// <summary>
        /// Each value here carries its property name as a prefix, so it is compared whole.
        /// </summary>
        internal static class HIPC
        {
            /// <summary>
            /// Push button values. SingleAndDouble is a value of its own, not Single and Double
            /// combined.
            /// </summary>
            internal static class PushButton
            {
                internal const string None = "HIPC.PushButton.None";
                internal const string Single = "HIPC.PushButton.Single";
                internal const string Double = "HIPC.PushButton.Double";
                internal const string SingleAndDouble = "HIPC.PushButton.SingleAndDouble";
            }

            /// <summary>
            /// Control wheel values. DigitalWithStopPoints is distinct from plain Digital.
            /// </summary>
            internal static class ControlWheel
            {
                internal const string None = "HIPC.ControlWheel.None";
                internal const string Digital = "HIPC.ControlWheel.Digital";
                internal const string DigitalWithStopPoints = "HIPC.ControlWheel.DigitalWithStopPoints";
            }

            /// <summary>
            /// Only the None value is held for the Nearlink radio.
            /// </summary>
            internal static class NearlinkRadio
            {
                internal const string None = "HIPC.NearlinkRadio.None";
            }
        }

        /// <summary>
        /// Hearing instrument register names, written without a HIPC prefix.
        /// </summary>
        internal static class HI
        {
            internal const string TinnitusSound = "TinnitusSound";
            internal const string TinnitusLocalVolumeControl = "TinnitusLocalVolumeControl";
            internal const string LocalTinnitusVolumeControlEnable = "LocalTinnitusVolumeControlEnable";
        }

        /// <summary>
        /// The two product-register groups: the general one and the per-program one.
        /// </summary>
        internal static class GetProdRegs
        {
            internal const string General = "General";
            internal const string Program = "Program";
        }
    }

    /// <summary>
    /// Register names and values shared by several units.
    /// </summary>
    internal static class DataSharedConstants
    {
        internal const string SignalGeneratorOn = "SignalGeneratorOn";
        internal const string On = "On";
    }

    internal partial class SettingsValidationEngine
    {
        /// <summary>
        /// Returns the property's value. It returns null when the configuration, its property list
        /// or a matching string property is absent.
        /// </summary>
        private static string GetHIPCStringProperty(HipcConfiguration instrumentKey, string propertyName)
        {
            // Matching takes the first exact, case-sensitive name. A property of another type with
            // that name gives null.
            var property = instrumentKey?.Properties == null ? null : Array.Find(instrumentKey.Properties, p => p.Name == propertyName) as StringProperty;
            return property?.Value;
        }
    }
}
