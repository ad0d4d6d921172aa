/*
 * Reads and edits the named properties kept in a HipcConfiguration's Properties array, through
 * extension methods keyed by fixed property names. Most getters go through GetStringProperty,
 * which takes the first property whose name matches and keeps it only if it is a StringProperty. A
 * null array, a missing name or a property of another type therefore all give null, and a few
 * getters swap that null for a fixed "No" value. SetProperty and ClearReleasePackageVersion
 * replace entries in place, or build a longer array and assign it back. Compare checks two
 * configurations name by name, skipping names picked from the compare options.
 */
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {
    public static class HipcConfigurationExtensions {

        /// <summary>
        /// The configuration is handed to the selection support unchanged, and its array is
        /// returned as is.
        /// </summary>
        public static string[] HardwareCapabilities(this HipcConfiguration configuration, IInstrumentSelectionSupport selectionSupport) {
            return selectionSupport.GetInstrumentCapabilities(configuration);
        }

        public static string BatterySize(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.BatterySize");
        }

        public static string BatteryType(this HipcConfiguration configuration) {
            return TryGetStringPropertyValue(configuration, "HIPC.BatteryType", out string batteryType) ? batteryType : null;
        }

        /// <summary>
        /// The control wheel wins: if the ControlWheel value equals the feature name, it is
        /// returned even when a push button is also set. The push button is returned only when its
        /// value is listed in PushButtonCapabilities, and null comes back when neither check
        /// passes.
        /// </summary>
        public static string VolumeControl(this HipcConfiguration configuration) {
            var controlWheel = configuration.ControlWheel();
            if (controlWheel != null && controlWheel == InstrumentFeatures.ControlWheelFeatureName) {
                return controlWheel;
            }

            var pushButton = configuration.PushButton();
            if (InstrumentFeatures.PushButtonCapabilities.Contains(pushButton)) {
                return pushButton;
            }

            return null;
        }

        /// <summary>
        /// Runs the same two checks as VolumeControl but keeps both hits, so the array holds zero,
        /// one or two entries, wheel first.
        /// </summary>
        public static string[] VolumeControls(this HipcConfiguration configuration) {
            var volumeControls = new List<string>();

            var controlWheel = configuration.ControlWheel();
            if (controlWheel != null && controlWheel == InstrumentFeatures.ControlWheelFeatureName) {
                volumeControls.Add(controlWheel);
            }

            var pushButton = configuration.PushButton();
            if (InstrumentFeatures.PushButtonCapabilities.Contains(pushButton)) {
                volumeControls.Add(pushButton);
            }

            return volumeControls.ToArray();
        }

        public static string FittingLevel(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.FittingLevel");
        }

        /// <summary>
        /// Keeps the text after the last dot, so a value "A.B.C" gives "C"; a value with no dot is
        /// returned whole, and a missing fitting level gives null.
        /// </summary>
        public static string FittingLevelValue(this HipcConfiguration configuration) {
            var fittingLevel = configuration.FittingLevel();
            return (fittingLevel == null ? null : fittingLevel.Split('.').Last());
        }

        public static string AttachmentMethod(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.AttachmentMethod");
        }

        public static string ProductModel(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.InternalInstrumentModel");
        }

        /// <summary>
        /// Unlike the string getters, this looks the name up as a VersionProperty. A same-named
        /// property of another type gives null, as does a null configuration or array. All version
        /// components are kept.
        /// </summary>
        public static Version ReleasePackageVersionFull(this HipcConfiguration configuration) {
            var props = configuration?.Properties;
            var versionProperty = props == null ? null : Array.Find(props, p => p.Name == "ReleasePackageVersion") as VersionProperty;
            return versionProperty?.Value;
        }

        /// <summary>
        /// Keeps only Major and Minor, so 3.2.15 becomes 3.2; the two-argument Version constructor
        /// leaves Build and Revision at -1.
        /// </summary>
        public static Version ReleasePackageVersion(this HipcConfiguration configuration) {
            var releasePackageVersion = configuration.ReleasePackageVersionFull();
            return releasePackageVersion != null ? new Version(releasePackageVersion.Major, releasePackageVersion.Minor) : null;
        }

        public static string Style(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.Style");
        }

        public static string StyleCategory(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.StyleCategory");
        }

        public static string EarSidePhysical(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.EarSidePhysical");
        }

        public static string AccelerationDetection(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.AccelerationDetection");
        }

        public static string ControlWheel(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.ControlWheel");
        }

        public static string DaiFMConnector(this HipcConfiguration configuration) {
            // A missing or non-string property falls back to the "No" value, so this getter never
            // returns null; MagnetDetector and PhoneCoil follow the same pattern.
            return GetStringPropertyValue(configuration, "HIPC.DAIFMConnector") ?? "HIPC.DAIFMConnector.No";
        }

        public static string Microphone(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.Microphone");
        }

        public static string Led(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.LED");
        }

        public static string MagnetDetector(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.MagnetDetector") ?? "HIPC.MagnetDetector.No";
        }

        public static string PhoneCoil(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.PhoneCoil") ?? "HIPC.PhoneCoil.No";
        }

        public static string PushButton(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.PushButton");
        }

        public static string RemovableSpeaker(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.RemovableSpeaker");
        }

        public static string Telecoil(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.Telecoil");
        }

        public static string NearLinkRadio(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.NearlinkRadio");
        }

        public static string WirelessRF(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.WirelessRF");
        }

        public static string Rechargeable(this HipcConfiguration configuration) {
            // Tests for a property whose name is "HIPC.BatteryType.LiIon" itself. The value of
            // "HIPC.BatteryType" is not consulted.
            return TryGetStringPropertyValue(configuration, "HIPC.BatteryType.LiIon", out string batteryTypeRechargeable) ? batteryTypeRechargeable : null;
        }

        public static string FixedBattery(this HipcConfiguration configuration) {
            return TryGetStringPropertyValue(configuration, "HIPC.FixedBattery", out string fixedBattery) ? fixedBattery : null;
        }

        /// <summary>
        /// An existing ReleasePackageVersion keeps its slot and gets a null Value; otherwise a
        /// VersionProperty with a null Value is appended.
        /// </summary>
        public static void ClearReleasePackageVersion(this HipcConfiguration configuration) {
            var properties = configuration.Properties;
            var propertyBase = Array.Find(properties, p => p.Name == "ReleasePackageVersion");

            if (propertyBase != null) {
                (propertyBase as VersionProperty).Value = null;
            }
            else {
                // Array.Resize builds a new array and points the local at it, while the
                // configuration still holds the old one; the assignment below is what makes the
                // appended entry visible.
                Array.Resize(ref properties, properties.Length + 1);
                properties[properties.Length - 1] = new VersionProperty("ReleasePackageVersion", null);
                configuration.Properties = properties;
            }
        }

        public static string HearingDeviceType(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.HearingDeviceType");
        }

        public static string HIInterfaceType(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.HIInterface");
        }

        public static string Vent(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.Vent");
        }

        public static string Earpiece(this HipcConfiguration configuration) {
            return GetStringPropertyValue(configuration, "HIPC.Earpiece");
        }

        /// <summary>
        /// A null configuration throws, but a null property is silently ignored. A
        /// ReleasePackageVersion is checked before anything changes, so a rejected version leaves
        /// the configuration as it was.
        /// </summary>
        public static void SetProperty(this HipcConfiguration configuration, PropertyBase property) {
            if (configuration == null) {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (property == null) {
                return;
            }

            if (property.Name == "ReleasePackageVersion") {
                // The direct cast throws InvalidCastException if a property with this name is not
                // a VersionProperty.
                ThrowOnInvalidReleasePackageVersion((VersionProperty)property);
            }

            var props = configuration.Properties;
            if (props == null) {
                configuration.Properties = new[] { property };
                return;
            }

            // Only the first property with the same name is replaced. The swap happens inside the
            // array the configuration already holds, so no reassignment is needed.
            var index = Array.FindIndex(props, p => p.Name == property.Name);
            if (index >= 0) {
                props[index] = property;
                return;
            }

            // Existing entries keep their order and the new property goes last, in a fresh array
            // one element longer.
            var length = props.Length;
            var properties = new PropertyBase[length + 1];
            Array.Copy(props, properties, length);
            properties[length] = property;
            configuration.Properties = properties;
        }

        /// <summary>
        /// Checks one way only, iterating this configuration's properties; properties found only in
        /// other do not make the result false. The same reference, including both null, counts as
        /// equal.
        /// </summary>
        public static bool Compare(this HipcConfiguration configuration, HipcConfiguration other, HipcConfigurationCompareOptions options = HipcConfigurationCompareOptions.None) {

            if (configuration == other) {
                return true;
            }

            // Null and empty arrays are distinct here: null equals only null, and empty equals
            // only empty.
            if (configuration.Properties == null) {
                return other.Properties == null;
            }

            if (!configuration.Properties.Any()) {
                return other.Properties != null && !other.Properties.Any();
            }

            if (other.Properties == null || !other.Properties.Any()) {
                return false;
            }

            var ignoredKeys = InitializeIgnoredKeys(configuration, other, options);

            // A name missing from other yields null and fails the per-property check.
            // SingleOrDefault throws InvalidOperationException if other holds the same name twice.
            return configuration.Properties.All(property => ignoredKeys.Contains(property.Name) ||
                Compare(property, other.Properties.SingleOrDefault(p2 => p2.Name == property.Name)));
        }

        private static string GetStringPropertyValue(HipcConfiguration configuration, string propertyName) {
            return GetStringProperty(configuration, propertyName)?.Value;
        }

        private static bool TryGetStringPropertyValue(HipcConfiguration configuration, string propertyName, out string propertyValue) {
            var stringProperty = GetStringProperty(configuration, propertyName);
            if (stringProperty != null) {
                propertyValue = stringProperty.Value;
                return true;
            }

            propertyValue = null;
            return false;
        }

        /// <summary>
        /// The "as" cast makes a matching name whose property is not a StringProperty count as
        /// absent.
        /// </summary>
        private static StringProperty GetStringProperty(HipcConfiguration configuration, string propertyName) {
            var props = configuration?.Properties;
            return props == null ? null : Array.Find(props, p => p.Name == propertyName) as StringProperty;
        }

        /// <summary>
        /// Two nulls are equal and one null is not. Runtime types must match exactly, so a subclass
        /// never equals its base type. Only then is the value comparison handed to the comparer
        /// that PropertyComparerFactory returns for that type.
        /// </summary>
        private static bool Compare(PropertyBase propertyBase1, PropertyBase propertyBase2) {
            if (propertyBase1 == null) {
                return propertyBase2 == null;
            }

            if (propertyBase2 == null) {
                return false;
            }

            var type1 = propertyBase1.GetType();
            var type2 = propertyBase2.GetType();
            if (type1 != type2) {
                return false;
            }

            return PropertyComparerFactory.GetComparer(type1)(propertyBase1, propertyBase2);
        }

        /// <summary>
        /// Version fills components it was not given with -1. So 1.2 is rejected because its Build
        /// is -1, and at least Major, Minor and Build must be set; Revision is not checked.
        /// </summary>
        private static void ThrowOnInvalidReleasePackageVersion(VersionProperty versionProperty) {
            var version = versionProperty.Value;
            if (version.Major == -1 || version.Minor == -1 || version.Build == -1) {
                throw new ArgumentException(FormattableString.Invariant($"An attempt was made to set an invalid release package version number {version}"));
            }
        }

        /// <summary>
        /// The compare options add names to skip. FittingLevel is skipped only when
        /// ConsiderRemovableSpeaker is set and both configurations report
        /// "HIPC.RemovableSpeaker.Yes". IgnoreAcoustics adds five acoustic names, Hook and Tubing
        /// among them. IgnoreReleasePackageVersion adds the version entry.
        /// </summary>
        private static List<string> InitializeIgnoredKeys(HipcConfiguration configuration, HipcConfiguration other, HipcConfigurationCompareOptions options) {

            var ignoredKeys = new List<string>();

            if (options.HasFlag(HipcConfigurationCompareOptions.ConsiderRemovableSpeaker) &&
                RemovableSpeaker(configuration) == "HIPC.RemovableSpeaker.Yes" &&
                RemovableSpeaker(other) == "HIPC.RemovableSpeaker.Yes") {
                ignoredKeys.Add("HIPC.FittingLevel");
            }

            if (options.HasFlag(HipcConfigurationCompareOptions.IgnoreAcoustics)) {
                ignoredKeys.AddRange(new[] { "HIPC.Earpiece", "HIPC.Hook", "HIPC.Vent", "HIPC.Tubing", "HIPC.AttachmentMethod" });
            }

            if (options.HasFlag(HipcConfigurationCompareOptions.IgnoreReleasePackageVersion)) {
                ignoredKeys.Add("ReleasePackageVersion");
            }

            return ignoredKeys;
        }
    }
}
