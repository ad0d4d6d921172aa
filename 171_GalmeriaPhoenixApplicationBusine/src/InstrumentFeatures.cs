/*
 * Answers yes/no questions about an instrument's hardware by comparing the HIPC string values in
 * its configuration against fixed constants and lists of values. Most predicates take an
 * InstrumentKey, go through its InstrumentId to a per-feature accessor, and compare the result
 * with a private constant. When the key or its configuration is null, they return false instead of
 * throwing. Style, vent, earpiece and capability lists group single values into families such as
 * BTE or custom styles. Sideable overloads combine the single-instrument checks across ears. The
 * public FeatureName properties expose the same constants so callers compare against identical
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// using Galmeria.Phoenix.Application.ApplicationCore.Domain.Instrument.Enum;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public static partial class InstrumentFeatures
    {
        private const string NoPushButtonCapability = "HIPC.PushButton.None";
        private const string SinglePushButtonCapability = "HIPC.PushButton.Single";
        private const string DoublePushButtonCapability = "HIPC.PushButton.Double";
        private const string SingleAndDoublePushButtonCapability = "HIPC.PushButton.SingleAndDouble";
        private const string NoWirelessRFCapability = "HIPC.WirelessRF.No";
        private const string WirelessRFCapability = "HIPC.WirelessRF.Yes";
        private const string WirelessNL4Capability = "HIPC.NearlinkRadio.NL4";
        private const string ControlWheelCapability = "HIPC.ControlWheel.Digital";
        private const string TelecoilCapability = "HIPC.Telecoil.Yes";
        private const string MagnetDetectorCapability = "HIPC.MagnetDetector.Yes";
        private const string RemovableSpeakerCapability = "HIPC.RemovableSpeaker.Yes";
        private const string BatterySize312 = "HIPC.BatterySize.Size312";
        private const string BatterySize312Plus = "HIPC.BatterySize.Size312Plus";
        private const string BatterySize675 = "HIPC.BatterySize.Size675";
        private const string BatterySize675P = "HIPC.BatterySize.Size675P";
        private const string ItcStyle = "HIPC.Style.ITC";
        private const string ItefsStyle = "HIPC.Style.ITEFS";
        private const string ItehsStyle = "HIPC.Style.ITEHS";
        private const string CicStyle = "HIPC.Style.CIC";
        private const string MicStyle = "HIPC.Style.MIC";
        private const string IicStyle = "HIPC.Style.IIC";
        private const string MiniBTE312MStyle = "HIPC.Style.MiniBTE312M";
        private const string MiniBTERcStyle = "HIPC.Style.MiniBTEMRc";
        private const string BTE13MStyle = "HIPC.Style.BTE13M";
        private const string BTE13PPStyle = "HIPC.Style.BTE13PP";
        private const string BTE13SPStyle = "HIPC.Style.BTE13SP";
        private const string BTE675UPStyle = "HIPC.Style.BTE675UP";
        private const string BCXStyle = "HIPC.Style.BCX";
        private const string BCXminiStyle = "HIPC.Style.BCXmini";
        private const string BCX5miniStyle = "HIPC.Style.BCX5mini";
        private const string BCIminiStyle = "HIPC.Style.BCImini";

        /// <summary>
        /// The null-conditional chain makes a missing key or configuration compare as null, so the
        /// result is false rather than an exception.
        /// </summary>
        public static bool IsBoneConducted(this InstrumentKey instrument) // 179 UserInstructionReportViewModel calls it as an extension
        {
            return instrument?.InstrumentId?.HearingDeviceType() == "HIPC.HearingDeviceType.BAHS";
        }

        /// <summary>
        /// Values counted as wireless by IsWireless: either the NL4 radio value or the RF yes
        /// value.
        /// </summary>
        private static readonly string[] WirelessCapabilities = new[]
        {
            WirelessNL4Capability, WirelessRFCapability
        };

        /// <summary>
        /// The six in-ear style values that IsCustom treats as custom-made shells.
        /// </summary>
        private static readonly string[] CustomStyles = new[]
        {
            ItcStyle,
            ItefsStyle,
            ItehsStyle,
            CicStyle,
            IicStyle,
            MicStyle
        };

        /// <summary>
        /// The two BTE styles that IsBteSpOrUp accepts; they are also part of BTEStyles.
        /// </summary>
        private static readonly string[] BteSpUpStyles = new[] { BTE13SPStyle, BTE675UPStyle };

        private static readonly string[] MiniBTEStyles = new[]
        {
            MiniBTE312MStyle,
            MiniBTERcStyle
        };

        /// <summary>
        /// Static field initializers run in textual order, so BteSpUpStyles and MiniBTEStyles must
        /// stay declared above this field. If either moved below it, Concat would receive a null
        /// array and type initialization would throw. The result holds eight styles: two SP/UP
        /// styles, two mini styles, then 13M and 13PP.
        /// </summary>
        private static readonly string[] BTEStyles = BteSpUpStyles
            .Concat(MiniBTEStyles)
            .Concat(new[] { BTE13MStyle, BTE13PPStyle }).ToArray();

        private static readonly string[] BCXStyles = new[]
        {
            BCXStyle,
            BCXminiStyle,
            BCX5miniStyle
        };

        private static readonly string[] BCIStyles = new[]
        {
            BCIminiStyle
        };

        private static readonly string[] CordaHooks = new[]
        {
            "HIPC.Hook.Corda2PHook", "HIPC.Hook.CordaMiniFit", "HIPC.Hook.CordaHook", "HIPC.Hook.CordaMiniFitHook", "HIPC.Hook.CordaPMiniFitHook"
        };

        /// <summary>
        /// Exact, case-sensitive membership test against the five hook names; a null name simply
        /// returns false.
        /// </summary>
        public static bool IsCordaHook(string hookName)
        {
            return CordaHooks.Contains(hookName);
        }

        /// <summary>
        /// An extension on string that rejects null or empty input with an ArgumentException. It
        /// then matches exactly against eight dome-type earpiece values, so both grip tips count as
        /// domes.
        /// </summary>
        public static bool IsDome(this string earpieceName)
        {
            if (string.IsNullOrEmpty(earpieceName))
            {
                throw new ArgumentException("Earpiece can not be null or empty.", nameof(earpieceName));
            }

            switch (earpieceName)
            {
                case "HIPC.Earpiece.BassDomeDoubleVented":
                case "HIPC.Earpiece.BassDomeSingleVented":
                case "HIPC.Earpiece.GripTipClosed":
                case "HIPC.Earpiece.PowerPlusDome":
                case "HIPC.Earpiece.GripTipOpen":
                case "HIPC.Earpiece.OpenDome":
                case "HIPC.Earpiece.PerceivedOpenDome":
                case "HIPC.Earpiece.PowerDome":
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// Accepts only the exact open dome value. PerceivedOpenDome returns false here, although
        /// IsDome accepts it.
        /// </summary>
        public static bool IsOpenDome(string earpieceName)
        {
            if (string.IsNullOrEmpty(earpieceName))
            {
                throw new ArgumentException("Earpiece can not be null or empty.", nameof(earpieceName));
            }

            return earpieceName == "HIPC.Earpiece.OpenDome";
        }

        /// <summary>
        /// A case-insensitive prefix test, so any value that continues after the CustomEarpiece
        /// prefix also matches.
        /// </summary>
        public static bool IsCustomEarpiece(string earpieceName)
        {
            if (string.IsNullOrEmpty(earpieceName))
            {
                throw new ArgumentException("Earpiece can not be null or empty.", nameof(earpieceName));
            }

            return earpieceName.StartsWith("HIPC.Earpiece.CustomEarpiece", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A prefix test, so sized variants such as MicroMouldVent3mm and MicroMouldVent3mmLong
        /// both return true. Null or empty input throws instead of returning false.
        /// </summary>
        public static bool IsMicroMouldVent(this string ventName)
        {
            if (string.IsNullOrEmpty(ventName))
            {
                throw new ArgumentException("Vent can not be null or empty.", nameof(ventName));
            }

            return ventName.StartsWith("HIPC.Vent.MicroMouldVent", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same prefix rule as IsMicroMouldVent, applied to the micro shell vent family.
        /// </summary>
        public static bool IsMicroShellVent(this string ventName)
        {
            if (string.IsNullOrEmpty(ventName))
            {
                throw new ArgumentException("Vent can not be null or empty.", nameof(ventName));
            }

            return ventName.StartsWith("HIPC.Vent.MicroShellVent", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Any push-button value other than the explicit none value counts, including values that
        /// are not among the three known button constants. A missing key, configuration or value
        /// gives false.
        /// </summary>
        public static bool HasAnyPushButton(this InstrumentKey instrument)
        {
            var pushButton = instrument?.InstrumentId?.PushButton();
            return pushButton != null && pushButton != NoPushButtonCapability;
        }

        /// <summary>
        /// The three exact-match button checks are mutually exclusive: a single-and-double device
        /// fails both IsSinglePushButton and IsDoublePushButton.
        /// </summary>
        public static bool IsSinglePushButton(InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.PushButton() == SinglePushButtonCapability;
        }

        public static bool IsDoublePushButton(InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.PushButton() == DoublePushButtonCapability;
        }

        public static bool IsSingleAndDoublePushButton(InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.PushButton() == SingleAndDoublePushButtonCapability;
        }

        public static string NoPushButtonFeatureName => NoPushButtonCapability;
        public static string SinglePushButtonFeatureName => SinglePushButtonCapability;
        public static string DoublePushButtonFeatureName => DoublePushButtonCapability;
        
        /// <summary>
        /// Requires both sides to pass IsWireless. A side with no instrument makes the pair
        /// incompatible, because IsWireless returns false for null.
        /// </summary>
        public static bool BinauralCompatibleInstruments(Sideable<InstrumentKey> instruments)
        {
            return IsWireless(instruments.Left) && IsWireless(instruments.Right);
        }

        /// <summary>
        /// The capabilities that count as volume control: the digital wheel plus the three
        /// push-button variants. The none values for both wheel and button are left out.
        /// </summary>
        public static readonly IReadOnlyCollection<string> VolumeControlCapabilities = new[]
        {
            ControlWheelCapability,
            SinglePushButtonCapability,
            DoublePushButtonCapability,
            SingleAndDoublePushButtonCapability
        };
        
        public static readonly IReadOnlyCollection<string> PushButtonCapabilities = new[]
        {
            SinglePushButtonCapability, DoublePushButtonCapability, SingleAndDoublePushButtonCapability
        };

        /// <summary>
        /// Like HasAnyPushButton, this excludes only the none value, so any wheel value other than
        /// Digital also counts as a wheel.
        /// </summary>
        public static bool HasControlWheel(this InstrumentKey instrument)
        {
            var controlWheel = instrument?.InstrumentId?.ControlWheel();
            return controlWheel != null && controlWheel != "HIPC.ControlWheel.None";
        }

        public static string ControlWheelFeatureName { get; } = ControlWheelCapability;

        /// <summary>
        /// Scans every StringProperty of the configuration regardless of its name and returns true
        /// as soon as one value is the NL4 radio or RF yes constant. A null key, configuration or
        /// property array gives false through the null-coalescing operator.
        /// </summary>
        public static bool IsWireless(InstrumentKey instrument)
        {
            var properties = instrument?.InstrumentId?.Properties;
            return properties?.OfType<StringProperty>().Any(c => WirelessCapabilities.Contains(c.Value)) ?? false;
        }

        /// <summary>
        /// Uses the same name-agnostic scan as IsWireless. For example, a configuration holding the
        /// value HIPC.PushButton.Double under any property gives true.
        /// </summary>
        public static bool HasVolumeControl(InstrumentKey instrument)
        {
            var properties = instrument?.InstrumentId?.Properties;
            return properties?.OfType<StringProperty>()
                .Any(c => VolumeControlCapabilities.Contains(c.Value)) ?? false;
        }

        public static bool HasTelecoil(InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.Telecoil() == TelecoilCapability;
        }

        public static string TelecoilFeatureName => TelecoilCapability;

        /// <summary>
        /// Takes a nullable key; null on any link in the chain makes the comparison fail and the
        /// result false.
        /// </summary>
        public static bool HasSingleMicrophone(InstrumentKey? instrument)
        {
            return instrument?.InstrumentId?.Microphone() == "HIPC.Microphone.Single";
        }

        /// <summary>
        /// The empty check returns false early, before the list lookup.
        /// </summary>
        public static bool IsMiniBTE(string style)
        {
            return !string.IsNullOrEmpty(style) && MiniBTEStyles.Contains(style);
        }

        /// <summary>
        /// Checks only the key for null, then delegates the style string to the string overload.
        /// </summary>
        public static bool IsBTE(InstrumentKey instrument)
        {
            return instrument != null && IsBTE(instrument.InstrumentId.Style());
        }

        public static bool IsBTE(string style)
        {
            return !string.IsNullOrEmpty(style) && BTEStyles.Contains(style);
        }

        public static bool IsBteSpOrUp(string style)
        {
            return !string.IsNullOrEmpty(style) && BteSpUpStyles.Contains(style);
        }

        /// <summary>
        /// True for any of the three BCX variants; IsBCXmini and IsBCX5mini below test one variant
        /// each by equality.
        /// </summary>
        public static bool IsBCX(InstrumentKey instrument)
        {
            return instrument != null && BCXStyles.Contains(instrument.InstrumentId.Style());
        }

        public static bool IsBCImini(InstrumentKey instrument)
        {
            return instrument != null && BCIStyles.Contains(instrument.InstrumentId.Style());
        }

        public static bool IsBCXmini(InstrumentKey instrument)
        {
            return instrument != null && instrument.InstrumentId.Style() == BCXminiStyle;
        }

        public static bool IsBCX5mini(InstrumentKey instrument)
        {
            return instrument != null && instrument.InstrumentId.Style() == BCX5miniStyle;
        }

        /// <summary>
        /// Delegates to the configuration overload, which treats a null configuration as not
        /// custom.
        /// </summary>
        public static bool IsCustom(InstrumentKey instrument)
        {
            return instrument != null && IsCustom(instrument.InstrumentId);
        }

        public static bool IsCustom(HipcConfiguration hipcConfiguration)
        {
            return hipcConfiguration != null && CustomStyles.Contains(hipcConfiguration.Style());
        }

        public static bool HasSmartSpeakerModule(InstrumentKey instrument)
        {
            return instrument != null && instrument.SmartSpeakerModuleData != null;
        }

        /// <summary>
        /// Checks that the module is present before passing its data, non-null at that point, to
        /// the overload that inspects the module data.
        /// </summary>
        public static bool HasSmartSpeakerModuleWithData(InstrumentKey instrument)
        {
            return HasSmartSpeakerModule(instrument) && HasSmartSpeakerModuleWithData(instrument.SmartSpeakerModuleData!);
        }

        public static string BCXStyleName => BCXStyle;
        public static string BCXminiStyleName => BCXminiStyle;
        public static string BCX5miniStyleName => BCX5miniStyle;
        public static string BCIminiStyleStyleName => BCIminiStyle;

        public static string BatterySize312Name => BatterySize312;
        public static string BatterySize312PlusName => BatterySize312Plus;
        public static string BatterySize675Name => BatterySize675;
        public static string BatterySize675PName => BatterySize675P;

        public static bool HasRemovableSpeaker(this InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.RemovableSpeaker() == RemovableSpeakerCapability;
        }

        /// <summary>
        /// Reads the battery type through its accessor. HasRechargeableBattery reaches the same
        /// answer by looking the property up by name.
        /// </summary>
        public static bool IsRechargeable(this InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.BatteryType() == "HIPC.BatteryType.LiIon";
        }

        public static bool HasFixedBattery(this InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.FixedBattery() == "HIPC.FixedBattery.Yes";
        }

        public static bool HasMagnetDetector(InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.MagnetDetector() == MagnetDetectorCapability;
        }

        public static string MagnetDetectorFeatureName => MagnetDetectorCapability;

        public static bool HasWirelessRF(this InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.WirelessRF() == WirelessRFCapability;
        }

        public static bool HasDAIConnector(InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.DaiFMConnector() == "HIPC.DAIFMConnector.Yes";
        }

        public static string WirelessRFFeatureName => WirelessRFCapability;

        public static string NoWirelessRFFeatureName => NoWirelessRFCapability;

        public static bool HasWirelessNL4(InstrumentKey instrument)
        {
            return instrument?.InstrumentId?.NearLinkRadio() == WirelessNL4Capability;
        }

        public static string WirelessNL4FeatureName => WirelessNL4Capability;

        /// <summary>
        /// ORs the per-side result over every strict side without stopping early, so each side is
        /// evaluated. A null instrument on a side contributes false, because HasWirelessRF
        /// tolerates null.
        /// </summary>
        public static bool HasAnyWirelessRF(Sideable<InstrumentKey> instruments)
        {
            var hasWirelessRf = false;
            foreach (StrictSide side in instruments.StrictSides())
            {
                hasWirelessRf |= HasWirelessRF(instruments.Value(side));
            }

            return hasWirelessRf;
        }

        /// <summary>
        /// Same accumulation pattern as HasAnyWirelessRF, applied to the magnet detector check.
        /// </summary>
        public static bool HasAnyMagnetDetector(Sideable<InstrumentKey> instruments)
        {
            var hasMagnetDetector = false;
            foreach (StrictSide side in instruments.StrictSides())
            {
                hasMagnetDetector |= HasMagnetDetector(instruments.Value(side));
            }

            return hasMagnetDetector;
        }

        /// <summary>
        /// Same accumulation pattern again; HasDAIConnector also returns false for a null
        /// instrument.
        /// </summary>
        public static bool HasAnyDAIConnector(Sideable<InstrumentKey> instruments)
        {
            var hasDaiConnector = false;
            foreach (StrictSide side in instruments.StrictSides())
            {
                hasDaiConnector |= HasDAIConnector(instruments.Value(side));
            }

            return hasDaiConnector;
        }

        /// <summary>
        /// Only a missing key or configuration returns false early; after that, any LED value other
        /// than the none value counts as having an LED.
        /// </summary>
        public static bool HasLed(InstrumentKey instrument)
        {
            if (instrument?.InstrumentId == null)
            {
                return false;
            }

            return instrument.InstrumentId.Led() != "HIPC.LED.None";
        }

        /// <summary>
        /// A null capability list gives null, and null == true is false, so a filter without
        /// capabilities never reports a removable speaker.
        /// </summary>
        public static bool FilterHasRemovableSpeaker(InstrumentFilter inputFilter)
        {
            return inputFilter.HardwareCapabilities?.Contains(RemovableSpeakerCapability) == true;
        }

        /// <summary>
        /// A substring test on the raw value rather than a lookup in PushButtonCapabilities.
        /// </summary>
        public static bool VolumeControlIsPushButton(string volumeControl)
        {
            return volumeControl.Contains("PushButton");
        }

        /// <summary>
        /// Substring test for the control wheel prefix, so every ControlWheel value matches, None
        /// included.
        /// </summary>
        public static bool VolumeControlIsWheel(string volumeControl)
        {
            return volumeControl.Contains("HIPC.ControlWheel");
        }

        /// <summary>
        /// Exact match against the three button capabilities; the none value returns false.
        /// </summary>
        public static bool IsPushButton(string feature)
        {
            return PushButtonCapabilities.Any(pbC => pbC == feature);
        }

        /// <summary>
        /// Merges the two feature arrays, selectable first, keeping duplicates, and treats both
        /// being null as empty. It then keeps only button and wheel capabilities. Example:
        /// selectable {ControlWheel.Digital, Telecoil.Yes} and fixed {PushButton.Single} yield
        /// {ControlWheel.Digital, PushButton.Single}.
        /// </summary>
        public static string[] GetVolumeControls(string[]? selectableFeatures, string[]? fixedFeatures)
        {
            var features = Concat(selectableFeatures, fixedFeatures) ?? Array.Empty<string>();
            var volumeControls = new List<string>();
            volumeControls.AddRange(features.Where(feature => PushButtonCapabilities.Contains(feature) || feature == ControlWheelCapability));
            return volumeControls.ToArray();
        }

        /// <summary>
        /// Returns false only for the one excluded internal model value; any other name, null
        /// included, is shown.
        /// </summary>
        public static bool ShowFamilyName(string familyName)
        {
            return familyName != "HIPC.InternalInstrumentModel.BelmerexMedicalPlutoS";
        }

        /// <summary>
        /// The acoustics count as open if either the vent or the earpiece is in its open list, so
        /// one open part is enough. A null key or configuration leaves both flags false.
        /// </summary>
        public static bool IsAcousticsOpen(InstrumentKey instrument)
        {
            var vent = instrument?.InstrumentId?.Vent();
            var isVentOpen = vent != null && OpenVents.Contains(vent);

            var earpiece = instrument?.InstrumentId?.Earpiece();
            var isEarmoldOpen = earpiece != null && OpenEarpieces.Contains(earpiece);

            return isVentOpen || isEarmoldOpen;
        }

        /// <summary>
        /// Declared below its only user; that is safe because static initializers have finished
        /// before any method can run.
        /// </summary>
        private static readonly string[] OpenVents = new[]
        {
            "HIPC.Vent.FreeVentL", "HIPC.Vent.FreeVentXL", "HIPC.Vent.OvalVent17x34", "HIPC.Vent.OvalVent21x42", "HIPC.Vent.OvalVent28x57",
            "HIPC.Vent.CollectionVent3mm", "HIPC.Vent.Vent3mm", "HIPC.Vent.Vent4mm", "HIPC.Vent.OpenVent", "HIPC.Vent.MicroMouldVent3mm",
            "HIPC.Vent.MicroMouldVent3mmLong", "HIPC.Vent.GripTipOpenVent", "HIPC.Vent.PerceivedOpenDomeVent"
        };

        private static readonly string[] OpenEarpieces = new[] { "HIPC.Earpiece.GripTipOpen", "HIPC.Earpiece.OpenDome" };

        /// <summary>
        /// Looks up the battery type property by name and compares its string value. A missing
        /// property, a non-string property, or a null key all give false.
        /// </summary>
        public static bool HasRechargeableBattery(InstrumentKey instrument)
        {
            if (instrument != null)
            {
                var batteryTypeProperty = GetStringProperty(instrument, "HIPC.BatteryType");
                if (batteryTypeProperty?.Value == "HIPC.BatteryType.LiIon")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A missing fixed-battery property counts as replaceable, because null differs from the
        /// yes value. Only a null key or an explicit yes gives false.
        /// </summary>
        public static bool HasReplaceableBattery(InstrumentKey instrument)
        {
            if (instrument != null)
            {
                var fixedBatteryProperty = GetStringProperty(instrument, "HIPC.FixedBattery");

                if (fixedBatteryProperty?.Value != "HIPC.FixedBattery.Yes")
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Array.Find returns the first property with the given name. The as cast yields null when
        /// that first match is not a StringProperty, even if a later one is. A null property array
        /// also gives null.
        /// </summary>
        private static StringProperty? GetStringProperty(InstrumentKey instrument, string hipcKey)
        {
            var properties = instrument.InstrumentId?.Properties;
            if (properties == null)
            {
                return null;
            }
            return Array.Find(properties, p => p.Name == hipcKey) as StringProperty;
        }

        /// <summary>
        /// Returns the other array itself when one side is null, returns null when both are, and
        /// otherwise builds a new array with selectable features first.
        /// </summary>
        private static string[]? Concat(string[]? selectableFeatures, string[]? fixedFeatures)
        {
            if (selectableFeatures == null) return fixedFeatures;
            if (fixedFeatures == null) return selectableFeatures;

            return selectableFeatures.Concat(fixedFeatures).ToArray();
        }
    }
}
