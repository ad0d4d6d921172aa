/*
 * Reports whether spoken notifications are active for the current fitting session. Three things
 * must hold: the feature toggle is on, at least one selected instrument is generation 7.2 or
 * later, and at least one of eight end-user-setting trimmers found on either side holds
 * "enable_spoken". IsTrue checks the toggle first, then AreAnyEusSpokenNotificationEnabled queries
 * the instrument selection and the trimmer manager with the session id from the fitting context.
 * ConditionBase caches the result and drops it when requery, instrument-data or end-user-settings
 * trimmer change events arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Evaluate if any of the individual SPO notification trammer value is configured to be spoken.
    ///
    /// The sets of notification are:
    /// - Power
    /// - Programs
    /// - Battery
    /// - Extended battery
    /// - Hearing instrument error
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class AreAnyEusSpokenNotificationEnabledCondition : ConditionBase
    {
        /// <summary>
        /// Each path uses Side=* so one pattern covers both sides. The patterns go unchanged to
        /// QueryTrimmerPaths, and its results are then passed to GetTrimmers as paths.
        /// </summary>
        private const string ShutdownBeepOnOffPath = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=ShutdownBeepOnOff";
        private const string ProgramChangeBeepOnOffPath = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=ProgramChangeBeepOnOff";

        private const string BatteryPreWarningBeepOnOffPath = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=BatteryPreWarningBeepOnOff";
        private const string BatteryFinalWarningBeepOnOffPath = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=BatteryFinalWarningBeepOnOff";
        private const string BatteryWarning20PercentOnOffPath = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=BatteryWarning20PercentOnOff";
        private const string BatteryWarning30PercentOnOffPath = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=BatteryWarning30PercentOnOff";

        private const string BatteryStartupPackageOnOffPath = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=BatteryStartupPackageOnOff";
        private const string ErrorModeBeepAvailablePath = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=ErrorModeBeepAvailable";

        private readonly IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration;
        private readonly IInstrumentSelectionManager instrumentSelectionManager;
        private readonly ITrimmerManager trimmerManager;

        [ImportingConstructor]
        public AreAnyEusSpokenNotificationEnabledCondition(ConditionSupport conditionSupport, IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration, IInstrumentSelectionManager instrumentSelectionManager, ITrimmerManager trimmerManager)
            : base(conditionSupport)
        {
            this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.trimmerManager = trimmerManager;
        }

        public override string Id
        {
            get { return "IsSpokenNotificationEnabled"; }
        }

        /// <summary>
        /// Yields the eight patterns lazily. Their order has no effect on the result, because the
        /// caller only tests whether any matching trimmer is enabled.
        /// </summary>
        private static IEnumerable<string> SpoNoTrimmerPaths
        {
            get
            {
                yield return ShutdownBeepOnOffPath;
                yield return ProgramChangeBeepOnOffPath;
                yield return BatteryPreWarningBeepOnOffPath;
                yield return BatteryFinalWarningBeepOnOffPath;
                yield return BatteryWarning20PercentOnOffPath;
                yield return BatteryWarning30PercentOnOffPath;
                yield return BatteryStartupPackageOnOffPath;
                yield return ErrorModeBeepAvailablePath;
            }
        }

        protected override bool IsTrue(object payload)
        {
            // The toggle is checked first, so no instrument or trimmer queries run while the
            // feature is off.
            if (!queryFeatureTogglesConfiguration.IsEnabled(FeatureName.SpokenNotifications))
            {
                return false;
            }
            else
            {
                return AreAnyEusSpokenNotificationEnabled();
            }
        }

        private bool AreAnyEusSpokenNotificationEnabled()
        {
            // The session id is read once and reused for the selection snapshot and both trimmer
            // calls, so all three refer to the same session.
            var fittingSessionId = Context().FittingSessionId;

            var instrumentSelection = this.instrumentSelectionManager.GetInstrumentSelectionSnapshot(fittingSessionId);

            // One instrument is enough: left at 7.1 and right at 7.2 gives true, since 7.2 >= 7.2.
            // IsGenerationOrLater uses Version.Parse, so an unparsable generation string throws
            // instead of yielding false.
            var isSelectionEquelOrLarger72 = instrumentSelection.AsEnumerable().Any(instr => instr.IsGenerationOrLater(new global::System.Version(7, 2)));

            if (isSelectionEquelOrLarger72)
            {
                // ToArray runs the eight queries once, so the Any check and GetTrimmers see the
                // same list.
                var existingSpoNoPaths = SpoNoTrimmerPaths.SelectMany(path => this.trimmerManager.QueryTrimmerPaths(fittingSessionId, path)).ToArray();

                // When no path exists, GetTrimmers is not called and the method falls through to
                // false.
                if (existingSpoNoPaths.Any())
                {
                    var trimmers = this.trimmerManager.GetTrimmers(fittingSessionId, existingSpoNoPaths);
                    // This is an exact, case-sensitive string match; any single trimmer on any
                    // side with this value makes the condition true.
                    return trimmers.Any(trimmer => trimmer.Value == "enable_spoken");
                }
            }

            return false;
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            this.IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            this.IsInvalidatedWhenInstrumentDataChanges(fittingContext);
            // This filter does not compare session ids: any trimmer change whose path has
            // Unit=EndUserSettings clears the cache.
            this.IsInvalidatedBy<TrimmerChangedEvent>(ev => ev.TrimmerPath.Any(path => TrimmerPathHelper.GetPart(path, "Unit") == "EndUserSettings"));
        }
    }
}
