/*
 * Holds static tables that translate older HIPC identifiers and versions into current ones, or
 * supply default variants. Each table is an array of named tuples that callers search.
 */
using System;

namespace Syrora.MpConfig
{
    internal static class LegacyMappings
    {
        /// <summary>
        /// Each older hardware-capability flag corresponds to one current variant of its own
        /// variation.
        /// </summary>
        public static readonly (string legacyCapability, string hipcVariant)[] HardwareCapabilitiesToHipcVariants =
        {
            ("HIPC.HardwareCapability.WirelessNL4", "HIPC.NearlinkRadio.NL4"),
            ("HIPC.HardwareCapability.WirelessRF", "HIPC.WirelessRF.Yes"),
            ("HIPC.HardwareCapability.RemovableSpeaker", "HIPC.RemovableSpeaker.Yes"),
            ("HIPC.HardwareCapability.DualMicrophone", "HIPC.Microphone.Dual"),
            ("HIPC.HardwareCapability.MagnetDetection", "HIPC.MagnetDetector.Yes"),
            ("HIPC.HardwareCapability.PushButtonSingle", "HIPC.PushButton.Single"),
            ("HIPC.HardwareCapability.PushButtonDouble", "HIPC.PushButton.Double"),
            ("HIPC.HardwareCapability.Telecoil", "HIPC.Telecoil.Yes"),
            ("HIPC.HardwareCapability.DAIFMConnector", "HIPC.DAIFMConnector.Yes"),
            ("HIPC.HardwareCapability.LEDbiColor", "HIPC.LED.BiColor")
        };

        /// <summary>
        /// Gives one default variant per variation, and each default belongs to that same
        /// variation.
        /// </summary>
        public static readonly (string hipcVariation, string defaultVariant)[] HipcVariationDefaults =
        {
            ("HIPC.EarSidePhysical", "HIPC.EarSidePhysical.UniSide"),
            ("HIPC.AccelerationDetection", "HIPC.AccelerationDetection.No"),
            ("HIPC.ControlWheel", "HIPC.ControlWheel.None"),
            ("HIPC.DAIFMConnector", "HIPC.DAIFMConnector.No"),
            ("HIPC.Microphone", "HIPC.Microphone.Single"),
            ("HIPC.LED", "HIPC.LED.None"),
            ("HIPC.MagnetDetector", "HIPC.MagnetDetector.No"),
            ("HIPC.PhoneCoil", "HIPC.PhoneCoil.No"),
            ("HIPC.PushButton", "HIPC.PushButton.None"),
            ("HIPC.RemovableSpeaker", "HIPC.RemovableSpeaker.No"),
            ("HIPC.Telecoil", "HIPC.Telecoil.No"),
            ("HIPC.NearlinkRadio", "HIPC.NearlinkRadio.None"),
            ("HIPC.WirelessRF", "HIPC.WirelessRF.No")
        };
        /// <summary>
        /// Pairs two-part legacy versions with three-part versions of the same major.minor. The
        /// rows are not in ascending order, so a lookup must not rely on order.
        /// </summary>
        public static readonly (Version legacy, Version version)[] ReleasePackageVersionTranslation =
{
            (new Version(1, 10), new Version(1, 10, 97)),
            (new Version(2, 9), new Version(2, 9, 97)),
            (new Version(3, 11), new Version(3, 11, 99)),
            (new Version(1, 14), new Version(1, 14, 99))
        };

        /// <summary>
        /// The legacy MiniRITE splits into two current styles, chosen by the telecoil variant,
        /// while BTE has null in that column. HipcToHiidConversion searches this table by its third
        /// column to turn a current style back into the legacy name for HIID 1.11 and earlier.
        /// </summary>
        public static readonly (string legacyStyle, string requiredTelecoil, string style)[] LegacyStyleToStyle =
        {
            ("HIPC.Style.BTE", null, "HIPC.Style.BTE13PP"),
            ("HIPC.Style.MiniRITE", "HIPC.Telecoil.Yes", "HIPC.Style.MiniRiteT"),
            ("HIPC.Style.MiniRITE", "HIPC.Telecoil.No", "HIPC.Style.MiniRite")
        };
    }
}
