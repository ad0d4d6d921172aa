#nullable enable

using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Same tone rules as PrescribeIndicator, but with lowercase tonal values and extra
    /// spoken-notification entries.
    /// </summary>
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeIndicatorSEUS : PrescribeIndicatorBase, IPrescribeUnit
    {
        private const string DisableSpoken = "disable_spoken";
        public override string ProdRegsUnitName => "IndicatorSEUS";

        protected override string Enable => "enable_tonal";
        protected override string Disable => "disable_tonal";

        [ImportingConstructor]
        public PrescribeIndicatorSEUS(IQueryVariabilityModel queryVariabilityModel, IPediatricConfiguration pediatricConfiguration) : base(queryVariabilityModel, pediatricConfiguration) { }

        protected override string Medium => "medium";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var commonUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);
            var (instrumentId, hearingDevice, indicatorTones) = SetupPrescriptionArguments(prescribeContext);

            commonUnit["IndicatorLevel", readOnly: false] = Medium;
            commonUnit["IndicatorFrequency", readOnly: false] = Medium;
            commonUnit["SpokenNotificationLevel", readOnly: false] = Medium;
            // Spoken notifications are always disabled here, whatever the device variants say.
            commonUnit["ReplaceWaxFilter", readOnly: false] = DisableSpoken;
            commonUnit["BatteryWarning20", readOnly: false] = DisableSpoken;
            commonUnit["BatteryWarning30", readOnly: false] = DisableSpoken;
            commonUnit["BatteryStartupPackage", readOnly: false] = DisableSpoken;
            commonUnit["BatteryFinalWarningBeep", readOnly: false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesBatteryEndofLife);

            commonUnit["BatteryPreWarningBeep", readOnly: false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesLowBatteryWarning);
            commonUnit["ProgramChangeBeep", readOnly: false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesProgramChange);
            commonUnit["StartupBeep", readOnly: false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesStartUp);

            var incomingCallBeep = AnyIndicatorToneEnabled(instrumentId, indicatorTones, new [] {FvmIndicatorTonesSoundgateIncomingCall, FvmIndicatorTonesIncomingCall});
            commonUnit["IncomingCallBeep", readOnly: false] = incomingCallBeep;
            commonUnit["IncomingCallBeepLandLine", readOnly: true] = incomingCallBeep;
            commonUnit["IncomingCallBeepVoIP", readOnly: true] = incomingCallBeep;
            commonUnit["VolumeControlClick", readOnly: false] = AnyIndicatorToneEnabled(instrumentId, indicatorTones, new [] {FvmIndicatorTonesVolumeChange, FvmIndicatorTonesVolumeControlClicks});
            commonUnit["VolumeControlLimit", readOnly: false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesVolumeControlLimits);
            commonUnit["PreferredVolumeControl", readOnly: false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesPreferredVolume);
            commonUnit["FlightModeNotification", readOnly: false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesFlighMode);
            commonUnit["ErrorModeNotification", readOnly: false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesErrorMode);
            commonUnit["Mute", readOnly: true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesMute);

            var tinnitusAvailable = QueryVariabilityModel.GetVariants(hearingDevice, FvmTinnitusTreatment).Single() == FvmTinnitusTreatmentAvailable;
            // This again depends on the VolumeControlClick and VolumeControlLimit values written
            // above, so the order of assignments matters.
            commonUnit["TinnitusVolumeControlClick", readOnly: true] = tinnitusAvailable ? commonUnit.Value<string>("VolumeControlClick") : Disable;
            commonUnit["TinnitusVolumeControlLimit", readOnly: true] = tinnitusAvailable ? commonUnit.Value<string>("VolumeControlLimit") : Disable;
            commonUnit["TinnitusPreferredVolumeControl", readOnly: true] = Disable;

            var shutdownBeepSupportedByUnit = QueryVariabilityModel.GetVariants(hearingDevice, FvmIndicatorTones).Contains(FvmIndicatorTonesShutdown);
            commonUnit["ShutdownBeep", readOnly: true] = instrumentId.IsRechargeable() && shutdownBeepSupportedByUnit ? Enable : Disable;

            commonUnit["AnswerCallControl", readOnly: true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesAnswerCall);
            commonUnit["RejectOrEndCallControl", readOnly: true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesRejectOrEndCall);
            return commonUnit.ToProdRegsUnit();
        }
    }
}
