/*
 * Sets the on/off value of each indicator tone setting. A setting is enabled only when its tone is
 * in the device's variant list, or in a fixed list for pediatric fittings, and when the instrument
 * has the hardware that tone needs. The base class holds the variant names, the lookup and the
 * hardware checks. Subclasses supply the literal enable and disable strings, so the same logic
 * writes "Enable"/"Disable" here and other strings elsewhere. Some settings are derived from
 * values written earlier in the same method.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeIndicator : PrescribeIndicatorBase, IPrescribeUnit
    {
        public override string ProdRegsUnitName => "Indicator";

        protected override string Enable => "Enable";
        protected override string Disable => "Disable";

        [ImportingConstructor]
        public PrescribeIndicator(IQueryVariabilityModel queryVariabilityModel, IPediatricConfiguration pediatricConfiguration) : base(queryVariabilityModel, pediatricConfiguration) { }

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            // The unit spec is looked up by ProdRegsUnitName, so that key must exist in the
            // context's unit specs.
            var commonUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);
            var (instrumentId, hearingDevice, indicatorTones) = SetupPrescriptionArguments(prescribeContext);

            // Level and frequency are always written as the Medium string, whatever the device.
            commonUnit["IndicatorLevel", false] = Medium;
            commonUnit["IndicatorFrequency", false] = Medium;
            commonUnit["BatteryFinalWarningBeep", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesBatteryEndofLife);
            commonUnit["BatteryPreWarningBeep", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesLowBatteryWarning);
            commonUnit["ProgramChangeBeep", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesProgramChange);
            commonUnit["StartupBeep", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesStartUp);

            // The setting is enabled if either incoming-call tone name passes, and the same value
            // is written to all three incoming-call settings.
            var incomingCallBeep = AnyIndicatorToneEnabled(instrumentId, indicatorTones, new [] {FvmIndicatorTonesSoundgateIncomingCall, FvmIndicatorTonesIncomingCall});
            commonUnit["IncomingCallBeep", false] = incomingCallBeep;
            commonUnit["IncomingCallBeepLandLine", true] = incomingCallBeep;
            commonUnit["IncomingCallBeepVoIP", true] = incomingCallBeep;
            commonUnit["VolumeControlClick", false] = AnyIndicatorToneEnabled(instrumentId, indicatorTones, new [] {FvmIndicatorTonesVolumeChange, FvmIndicatorTonesVolumeControlClicks});
            commonUnit["VolumeControlLimit", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesVolumeControlLimits);
            commonUnit["PreferredVolumeControl", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesPreferredVolume);
            commonUnit["FlightModeNotification", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesFlighMode);
            commonUnit["ErrorModeNotification", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesErrorMode);
            // Mute has no hardware check, so membership in the tone list alone decides it, and the
            // pediatric list leaves it disabled.
            commonUnit["Mute", true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesMute);

            // Single throws unless the tinnitus variant query returns exactly one value.
            var tinnitusAvailable = QueryVariabilityModel.GetVariants(hearingDevice, FvmTinnitusTreatment).Single() == FvmTinnitusTreatmentAvailable;
            // Reads values already written above, so these lines must stay after the
            // VolumeControlClick and VolumeControlLimit writes.
            commonUnit["TinnitusVolumeControlClick", true] = tinnitusAvailable ? commonUnit.Value<string>("VolumeControlClick") : Disable;
            commonUnit["TinnitusVolumeControlLimit", true] = tinnitusAvailable ? commonUnit.Value<string>("VolumeControlLimit") : Disable;
            commonUnit["TinnitusPreferredVolumeControl", true] = Disable;

            // Queries the device's full variant list rather than indicatorTones, so the pediatric
            // list does not affect the shutdown beep.
            var shutdownBeepSupportedByUnit = QueryVariabilityModel.GetVariants(hearingDevice, FvmIndicatorTones).Contains(FvmIndicatorTonesShutdown);
            commonUnit["ShutdownBeep", true] = instrumentId.IsRechargeable() && shutdownBeepSupportedByUnit ? Enable : Disable;

            commonUnit["AnswerCallControl", true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesAnswerCall);
            commonUnit["RejectOrEndCallControl", true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesRejectOrEndCall);
            return commonUnit.ToProdRegsUnit();
        }
    }

    /// <summary>
    /// Holds the shared indicator logic. Derived units provide the unit name and their own
    /// Enable/Disable strings, which every helper here returns.
    /// </summary>
    internal abstract class PrescribeIndicatorBase
    {
        protected const string FvmIndicatorTones = "FVM.IndicatorTones";
        protected const string FvmIndicatorTonesBatteryEndofLife = "FVM.IndicatorTones.BatteryEndofLife";
        protected const string FvmIndicatorTonesLowBatteryWarning = "FVM.IndicatorTones.LowBatteryWarning";
        protected const string FvmIndicatorTonesProgramChange = "FVM.IndicatorTones.ProgramChange";
        protected const string FvmIndicatorTonesStartUp = "FVM.IndicatorTones.StartUp";
        protected const string FvmIndicatorTonesSoundgateIncomingCall = "FVM.IndicatorTones.SoundgateIncomingCall";
        protected const string FvmIndicatorTonesIncomingCall = "FVM.IndicatorTones.IncomingCall";
        protected const string FvmIndicatorTonesVolumeChange = "FVM.IndicatorTones.VolumeChange";
        protected const string FvmIndicatorTonesVolumeControlClicks = "FVM.IndicatorTones.VolumeControlClicks";
        protected const string FvmIndicatorTonesVolumeControlLimits = "FVM.IndicatorTones.VolumeControlLimits";
        protected const string FvmIndicatorTonesPreferredVolume = "FVM.IndicatorTones.PreferredVolume";
        protected const string FvmIndicatorTonesFlighMode = "FVM.IndicatorTones.FlighMode";
        protected const string FvmIndicatorTonesErrorMode = "FVM.IndicatorTones.ErrorMode";
        protected const string FvmIndicatorTonesMute = "FVM.IndicatorTones.Mute";
        protected const string FvmIndicatorTonesShutdown = "FVM.IndicatorTones.Shutdown";
        protected const string FvmIndicatorTonesAnswerCall = "FVM.IndicatorTones.AnswerCall";
        protected const string FvmIndicatorTonesRejectOrEndCall = "FVM.IndicatorTones.RejectOrEndCall";
        protected const string FvmTinnitusTreatment = "FVM.TinnitusTreatment";
        protected const string FvmTinnitusTreatmentAvailable = "FVM.TinnitusTreatment.Available";
        protected const string FvmTapControls = "FVM.TapControls";
        protected const string FvmTapControlsCallControl = "FVM.TapControls.CallControl";
        protected const string FvmTwoWayAudioStreaming = "FVM.TwoWayAudioStreaming";
        protected const string FvmTwoWayAudioStreamingAvailable = "FVM.TwoWayAudioStreaming.Available";
        protected const string HipcPushButtonDouble = "HIPC.PushButton.Double";
        protected const string HipcPushButtonSingle = "HIPC.PushButton.Single";
        protected const string HipcPushButtonNone = "HIPC.PushButton.None";
        protected const string HipcDAIFMConnectorYes = "HIPC.DAIFMConnector.Yes";
        protected const string HipcMagnetDetectorYes = "HIPC.MagnetDetector.Yes";
        protected const string HipcNearlinkRadioNL1 = "HIPC.NearlinkRadio.NL1";
        protected const string HipcNearlinkRadioNL4 = "HIPC.NearlinkRadio.NL4";
        protected const string HipcWirelessRFYes = "HIPC.WirelessRF.Yes";
        protected const string HipcControlWheelDigital = "HIPC.ControlWheel.Digital";
        protected const string HipcControlWheelDigitalWithStopPoints = "HIPC.ControlWheel.DigitalWithStopPoints";
        protected const string HipcMicrophoneDual = "HIPC.Microphone.Dual";

        public abstract string ProdRegsUnitName { get; }
        protected abstract string Enable { get; }
        protected abstract string Disable { get; }
        /// <summary>
        /// Consulted only in SetupPrescriptionArguments to decide whether the fixed pediatric tone
        /// list replaces the device's variants.
        /// </summary>
        private IPediatricConfiguration pediatricConfiguration;
        public PrescribeIndicatorBase(IQueryVariabilityModel queryVariabilityModel, IPediatricConfiguration pediatricConfiguration)
        {
            QueryVariabilityModel = queryVariabilityModel;
            this.pediatricConfiguration = pediatricConfiguration;
        }

        /// <summary>
        /// Virtual so that derived units can write a different spelling of the medium value.
        /// </summary>
        protected virtual string Medium => "Medium";

        protected IQueryVariabilityModel QueryVariabilityModel { get; }

        /// <summary>
        /// Returns the instrument, its hearing-device configuration and the tone list that decides
        /// which settings may be enabled.
        /// </summary>
        protected (HipcConfiguration, HearingDeviceConfiguration, string[]) SetupPrescriptionArguments(IPrescribeContext prescribeContext)
        {
            var (instrumentId, _) = prescribeContext.SideInstrument();
            var hearingDevice = instrumentId.ToHearingDeviceConfiguration();
            var indicatorTones = QueryVariabilityModel.GetVariants(hearingDevice, FvmIndicatorTones);

            if (pediatricConfiguration.UsePediatricPrescription(prescribeContext.ClinicalPatient, prescribeContext.PreferenceData))
            {
                // The device's list is replaced, not filtered. Program change, volume, mute and
                // incoming-call tones are therefore disabled for pediatric fittings, and listed
                // tones still pass through the hardware checks.
                indicatorTones = [
                    FvmIndicatorTonesStartUp,
                    FvmIndicatorTonesBatteryEndofLife,
                    FvmIndicatorTonesLowBatteryWarning,
                    FvmIndicatorTonesFlighMode,
                    FvmIndicatorTonesErrorMode,
                    FvmIndicatorTonesAnswerCall,
                    FvmIndicatorTonesRejectOrEndCall
                ];
            }

            return (instrumentId, hearingDevice, indicatorTones);
        }

        /// <summary>
        /// Returns Enable as soon as one name passes the check; an empty name array gives Disable.
        /// </summary>
        protected string AnyIndicatorToneEnabled(HipcConfiguration instrumentId, IEnumerable<string> indicatorTones, string[] indicatorNames)
        {
            if (indicatorNames.Any(indicatorName => IsIndicatorToneEnabled(instrumentId, indicatorTones, indicatorName)))
            {
                return Enable;
            }

            return Disable;
        }

        protected string IndicatorToneEnabled(HipcConfiguration instrumentId, IEnumerable<string> indicatorTones, string indicatorName)
        {
            if (!IsIndicatorToneEnabled(instrumentId, indicatorTones, indicatorName))
            {
                return Disable;
            }

            return Enable;
        }
        /// <summary>
        /// A tone must first be in the list and then pass its hardware check. Tones without a case,
        /// such as StartUp or BatteryEndofLife, are enabled by list membership alone.
        /// </summary>
        protected bool IsIndicatorToneEnabled(HipcConfiguration instrumentId, IEnumerable<string> indicatorTones, string indicatorName)
        {

            if (!indicatorTones.Contains(indicatorName))
            {
                return false;
            }

            switch (indicatorName)
            {
                case FvmIndicatorTonesProgramChange:
                    {
                        var nearLinkRadio = instrumentId.NearLinkRadio();
                        var pushButton = instrumentId.PushButton();
                        // Any single or double push button, DAI/FM connector, magnet detector, NL1
                        // or NL4 radio, or wireless RF is enough.
                        bool programChange = (pushButton == HipcPushButtonDouble || pushButton == HipcPushButtonSingle
                            || instrumentId.DaiFMConnector() == HipcDAIFMConnectorYes || instrumentId.MagnetDetector() == HipcMagnetDetectorYes
                            || nearLinkRadio == HipcNearlinkRadioNL1 || nearLinkRadio == HipcNearlinkRadioNL4 || instrumentId.WirelessRF() == HipcWirelessRFYes);

                        return programChange;
                    }
                case FvmIndicatorTonesVolumeChange:
                case FvmIndicatorTonesVolumeControlClicks:
                case FvmIndicatorTonesVolumeControlLimits:
                case FvmIndicatorTonesPreferredVolume:
                    {
                        var nearLinkRadio = instrumentId.NearLinkRadio();
                        var pushButton = instrumentId.PushButton();
                        var controlWheel = instrumentId.ControlWheel();
                        // Same inputs as program change, except that a digital control wheel, with
                        // or without stop points, replaces the connector and magnet checks.
                        bool volumeChange = (pushButton == HipcPushButtonDouble || pushButton == HipcPushButtonSingle
                            || controlWheel == HipcControlWheelDigital || controlWheel == HipcControlWheelDigitalWithStopPoints
                            || nearLinkRadio == HipcNearlinkRadioNL1 || nearLinkRadio == HipcNearlinkRadioNL4 || instrumentId.WirelessRF() == HipcWirelessRFYes);

                        return volumeChange;
                    }
                case FvmIndicatorTonesFlighMode:
                    {
                        bool flightMode = instrumentId.WirelessRF() == HipcWirelessRFYes;
                        return flightMode;
                    }
                case FvmIndicatorTonesErrorMode:
                    {
                        bool errorMode = instrumentId.Microphone() == HipcMicrophoneDual;
                        return errorMode;
                    }
                case FvmIndicatorTonesRejectOrEndCall:
                case FvmIndicatorTonesAnswerCall:
                    {
                        // A null tap-controls list is treated as empty.
                        var tapControls = QueryVariabilityModel.GetVariants(instrumentId.ToHearingDeviceConfiguration(), FvmTapControls) ?? Array.Empty<string>();
                        // Two-way streaming must be available, and either a push button other than
                        // None or call-control tap controls must be present.
                        var reAndAnswerCallVisibleForCs = GetVariantAndCompare(instrumentId, FvmTwoWayAudioStreaming, FvmTwoWayAudioStreamingAvailable)
                            && (instrumentId.PushButton() != HipcPushButtonNone || tapControls.Contains(FvmTapControlsCallControl));

                        return reAndAnswerCallVisibleForCs;
                    }
            }

            return true;
        }

        protected bool GetVariantAndCompare(HipcConfiguration instrumentId, string variantName, string variationToCompareTo)
        {
            var variant = QueryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), variantName);
            // A missing variant gives false; otherwise an ordinal, case-sensitive comparison is
            // made.
            return variant != null && string.Equals(variant, variationToCompareTo);
        }
    }
}
