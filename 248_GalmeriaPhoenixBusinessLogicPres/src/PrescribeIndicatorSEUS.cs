/*
 * Prescribes the "IndicatorSEUS" unit with the shared indicator logic, writing the lowercase tonal
 * strings "enable_tonal" and "disable_tonal". It also writes a spoken notification level and sets
 * four spoken-only notifications to "disable_spoken". The tone settings, tinnitus copies and
 * shutdown beep follow the same rules and order as the plain indicator unit.
 */
#nullable enable

using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeIndicatorSEUS : PrescribeIndicatorBase, IPrescribeUnit
    {
        /// <summary>
        /// Spoken-only value; no path in this unit sets a spoken notification to anything else.
        /// </summary>
        private const string DisableSpoken = "disable_spoken";
        public override string ProdRegsUnitName => "IndicatorSEUS";

        /// <summary>
        /// These overrides make every base helper return the tonal strings for this unit.
        /// </summary>
        protected override string Enable => "enable_tonal";
        protected override string Disable => "disable_tonal";

        [ImportingConstructor]
        public PrescribeIndicatorSEUS(IQueryVariabilityModel queryVariabilityModel, IPediatricConfiguration pediatricConfiguration) : base(queryVariabilityModel, pediatricConfiguration) { }

        /// <summary>
        /// Lowercase value written to the level, frequency and spoken notification level settings.
        /// </summary>
        protected override string Medium => "medium";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var commonUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);
            var (instrumentId, hearingDevice, indicatorTones) = SetupPrescriptionArguments(prescribeContext);

            commonUnit["IndicatorLevel", false] = Medium;
            commonUnit["IndicatorFrequency", false] = Medium;
            // Only this unit writes a spoken notification level, and it uses the same medium value
            // as the tone settings.
            commonUnit["SpokenNotificationLevel", false] = Medium;
            // The four spoken notifications are disabled outright, without any variant or hardware
            // check.
            commonUnit["ReplaceWaxFilter", false] = DisableSpoken;
            commonUnit["BatteryWarning20", false] = DisableSpoken;
            commonUnit["BatteryWarning30", false] = DisableSpoken;
            commonUnit["BatteryStartupPackage", false] = DisableSpoken;
            commonUnit["BatteryFinalWarningBeep", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesBatteryEndofLife);

            commonUnit["BatteryPreWarningBeep", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesLowBatteryWarning);
            commonUnit["ProgramChangeBeep", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesProgramChange);
            commonUnit["StartupBeep", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesStartUp);

            var incomingCallBeep = AnyIndicatorToneEnabled(instrumentId, indicatorTones, new [] {FvmIndicatorTonesSoundgateIncomingCall, FvmIndicatorTonesIncomingCall});
            commonUnit["IncomingCallBeep", false] = incomingCallBeep;
            commonUnit["IncomingCallBeepLandLine", true] = incomingCallBeep;
            commonUnit["IncomingCallBeepVoIP", true] = incomingCallBeep;
            commonUnit["VolumeControlClick", false] = AnyIndicatorToneEnabled(instrumentId, indicatorTones, new [] {FvmIndicatorTonesVolumeChange, FvmIndicatorTonesVolumeControlClicks});
            commonUnit["VolumeControlLimit", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesVolumeControlLimits);
            commonUnit["PreferredVolumeControl", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesPreferredVolume);
            commonUnit["FlightModeNotification", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesFlighMode);
            commonUnit["ErrorModeNotification", false] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesErrorMode);
            commonUnit["Mute", true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesMute);

            // Single throws unless the tinnitus variant query returns exactly one value.
            var tinnitusAvailable = QueryVariabilityModel.GetVariants(hearingDevice, FvmTinnitusTreatment).Single() == FvmTinnitusTreatmentAvailable;
            // Copies the tonal values written above, so this must stay after the
            // VolumeControlClick and VolumeControlLimit writes.
            commonUnit["TinnitusVolumeControlClick", true] = tinnitusAvailable ? commonUnit.Value<string>("VolumeControlClick") : Disable;
            commonUnit["TinnitusVolumeControlLimit", true] = tinnitusAvailable ? commonUnit.Value<string>("VolumeControlLimit") : Disable;
            commonUnit["TinnitusPreferredVolumeControl", true] = Disable;

            // Uses the device's full variant list, so the pediatric replacement does not affect
            // the shutdown beep.
            var shutdownBeepSupportedByUnit = QueryVariabilityModel.GetVariants(hearingDevice, FvmIndicatorTones).Contains(FvmIndicatorTonesShutdown);
            commonUnit["ShutdownBeep", true] = instrumentId.IsRechargeable() && shutdownBeepSupportedByUnit ? Enable : Disable;

            commonUnit["AnswerCallControl", true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesAnswerCall);
            commonUnit["RejectOrEndCallControl", true] = IndicatorToneEnabled(instrumentId, indicatorTones, FvmIndicatorTonesRejectOrEndCall);
            return commonUnit.ToProdRegsUnit();
        }
    }
}
