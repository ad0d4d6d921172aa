/*
 * Runs aided real-ear measurements for one fitting session, either for one ear or for both. The
 * derived classes supply the gain adjustment mode and the sides the manager allows. Activate,
 * RestoreToDefaults and PreventAnyMeasurements refill or empty the list of allowed sides.
 * StartAidedMeasurement records the side and hands a configuration to the AutoFit manager.
 * OnMeasurementStarted and StopAidedMeasurement react to the manager's progress. The
 * manual-measurement-valid preference is overridden while a measurement runs and restored when it
 * is stopped, so StartAidedMeasurement must come before StopAidedMeasurement for the saved value
 * to be meaningful.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using GainAdjustmentMode = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.GainAdjustmentMode;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public abstract class AidedMeasurementCore
    {
        /// <summary>
        /// Set by StopAidedMeasurement so the stop command is disabled until RestoreToDefaults or
        /// PreventAnyMeasurements clears it.
        /// </summary>
        private bool stopPending;
        /// <summary>
        /// Preference value captured at the start of a measurement, written back by
        /// StopAidedMeasurement.
        /// </summary>
        private bool isManualMeasurementValidInitialValue;
        private readonly Lazy<IConfirmationService> confirmationService;

        protected readonly Lazy<IAutoFitPreferenceManager> PreferenceManager;

        /// <summary>
        /// Decides both the configuration sent to the manager and whether the
        /// manual-measurement-valid preference is set to true while measuring.
        /// </summary>
        protected abstract GainAdjustmentMode GainAdjustmentMode { get; }

        /// <summary>
        /// Asks the manager which sides may be measured; the public overload below only reads the
        /// cached result of this call.
        /// </summary>
        protected abstract StrictSide[] CanStartAidedMeasurement(string sessionId);

        protected RemProcedure RemProcedure { get; }

        protected Lazy<IAutoFitManager> AutoFitManager { get; }

        protected MeasurementMethod MeasurementMethod { get; private set; }

        protected bool CanRunBothMeasurementOnTestBox { get; private set; }

        public Side SideWithMeasurementStarted { get; private set; } = Side.None;

        /// <summary>
        /// Sides for which starting is currently allowed; emptied while a measurement runs and
        /// refilled by Activate or RestoreToDefaults.
        /// </summary>
        private List<StrictSide> sidesWhereMeasurementCanBeStarted = new List<StrictSide>();

        protected AidedMeasurementCore(Lazy<IAutoFitManager> autoFitManager, Lazy<IAutoFitPreferenceManager> preferenceManager, Lazy<IConfirmationService> confirmationService, Lazy<IAutoFitRemProcedureProvider> remProcedureProvider)
        {
            this.AutoFitManager = autoFitManager;
            this.PreferenceManager = preferenceManager;
            this.confirmationService = confirmationService;

            // The REM procedure is fetched once here, so later changes at the provider are not
            // seen by this instance.
            this.RemProcedure = remProcedureProvider.Value.GetRemProcedure();
        }

        /// <summary>
        /// Invoked with no null check by StartAidedMeasurement, so it must be assigned first; the
        /// factory assigns it.
        /// </summary>
        public Action StartMeasurementSessionAction { get; internal set; }

        public void StartAidedMeasurement(string sessionId, Side side, IEnumerable<int> levels, bool turboMode = false)
        {
            // Recording the side first makes CanStartAidedMeasurement return false at once,
            // because it requires Side.None.
            this.SideWithMeasurementStarted = side;
            this.sidesWhereMeasurementCanBeStarted.Clear();
            // Save the user's preference before overwriting it, so StopAidedMeasurement can put it
            // back.
            this.isManualMeasurementValidInitialValue = this.PreferenceManager.Value.IsManualMeasurementValid();
            this.PreferenceManager.Value.SetIsManualMeasurementValid(this.GainAdjustmentMode == GainAdjustmentMode.AdjustManually);
            // Clears the discard flag for each strict side being measured; for Both that means
            // left and right.
            this.CancelDiscardAutoFitMeasurement(side);

            // Runs before the manager call, so the session is prepared before any measurement
            // request reaches it.
            this.StartMeasurementSessionAction();

            this.AutoFitManager.Value.StartAidedMeasurement(sessionId, new RemMeasurementConfiguration()
            {
                Side = SideHelper.ToStrictSides(side),
                MeasurementType = AutoFitMeasurementType.RealEar,
                GainAdjustmentMode = this.GainAdjustmentMode,
                InputLevels = levels,
                TurboMode = turboMode
            });
        }

        public bool CanStartAidedMeasurement(IEnumerable<int> selectedInputLevels, params StrictSide[] sides)
        {
            // Passing no sides makes All true, so only the other two conditions count. Example:
            // allowed [Left] and sides (Left, Right) gives false.
            return this.SideWithMeasurementStarted == Side.None
                   && sides.All(this.sidesWhereMeasurementCanBeStarted.Contains)
                   && selectedInputLevels.Any();
        }

        public bool IsStartAidedMeasurementAvailable(Side side)
        {
            // Only a both-ears test box measurement without support for two simultaneous
            // measurements is refused. The values come from Activate, so calling this earlier uses
            // the defaults.
            if (side == Side.Both
                && MeasurementMethod == MeasurementMethod.TestBox
                && this.CanRunBothMeasurementOnTestBox == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The stop commands of 179's aided steps (AidedManual/AidedAutomatic): a side is being measured and no stop has been
        /// requested yet (stopPending, cleared when the measurement ends).
        /// </summary>
        public bool CanStopAidedMeasurement()
        {
            return this.SideWithMeasurementStarted != Side.None && !this.stopPending;
        }

        public void StopAidedMeasurement(string sessionId)
        {
            // Marks the stop first so the UI cannot issue a second stop while the manager is
            // stopping.
            this.stopPending = true;
            this.PreferenceManager.Value.SetIsManualMeasurementValid(this.isManualMeasurementValidInitialValue);
            this.AutoFitManager.Value.StopMeasurement(sessionId);
        }

        public void OnMeasurementStarted(string sessionId)
        {
            // No side recorded means the start was cancelled by RestoreToDefaults or
            // PreventAnyMeasurements before the manager reported it, so the running measurement is
            // stopped again and nothing stays startable.
            if (this.SideWithMeasurementStarted == Side.None)
            {
                this.StopAidedMeasurement(sessionId);
                this.sidesWhereMeasurementCanBeStarted.Clear();
                return;
            }
            // Otherwise only the started side's strict sides remain in the allowed list.
            this.sidesWhereMeasurementCanBeStarted = new List<StrictSide>(SideHelper.ToStrictSides(this.SideWithMeasurementStarted));
        }

        public void RestoreToDefaults(string sessionId)
        {
            this.stopPending = false;
            this.SideWithMeasurementStarted = Side.None;
            // Unlike PreventAnyMeasurements, this asks the manager again, so starting can become
            // possible.
            this.sidesWhereMeasurementCanBeStarted = new List<StrictSide>(this.CanStartAidedMeasurement(sessionId));
        }

        public void Activate(string sessionId)
        {
            // Must run before IsStartAidedMeasurementAvailable, which reads the method and
            // capability stored here.
            this.sidesWhereMeasurementCanBeStarted = new List<StrictSide>(this.CanStartAidedMeasurement(sessionId));
            this.MeasurementMethod = this.AutoFitManager.Value.GetMeasurementMethod(sessionId);
            this.CanRunBothMeasurementOnTestBox = this.AutoFitManager.Value.GetAutoFitCapabilityValue(sessionId, AutoFitCapability.TwoSimultaneousMeasurements) == AutoFitCapabilityValue.Supported;
        }

        public void PreventAnyMeasurements()
        {
            this.stopPending = false;
            this.SideWithMeasurementStarted = Side.None;
            // Nothing can be started until Activate or RestoreToDefaults refills the list.
            this.sidesWhereMeasurementCanBeStarted.Clear();
        }

        public virtual void ShowGainAdjustmentWarning(AutoFitGainAdjustmentWarningOccurredEvent e, Severity severity = Severity.Warning)
        {
            // The dictionary keys name the dialog's choices. The title and message resource keys
            // are built from the warning's name.
            this.confirmationService.Value.RequestConfirmation(
                new Dictionary<string, Action>()
                {
                    {
                        "ContinuePinchedTube",
                        () => { this.AutoFitManager.Value.ContinueAutomaticAidedMeasurement(e.FittingSessionId); }
                    },
                    {
                        "StopRecomended",
                        () =>
                        {
                            // This choice stops through the manager directly, so unlike
                            // StopAidedMeasurement it neither sets stopPending nor restores the
                            // preference; it only empties the allowed sides.
                            this.sidesWhereMeasurementCanBeStarted.Clear();
                            AutoFitManager.Value.StopMeasurement(e.FittingSessionId);
                        }
                    }
                },
                headerKey: $"String.AutoFit.Confirmation.{e.GainAdjustmentWarning}.Title",
                contentKey: $"String.AutoFit.Confirmation.{e.GainAdjustmentWarning}.Message",
                severity: severity);
        }

        public virtual int[] GetInputLevels(string sessionId)
        {
            var softInputLevel = this.PreferenceManager.Value.GetSoftInputLevel();
            var loudInputLevel = this.PreferenceManager.Value.GetLoudInputLevel();
            // The middle level is fixed at 65 and is the one IsInputLevelMandatory marks as
            // required; soft and loud come from preferences.
            return new[] { softInputLevel, 65, loudInputLevel };
        }

        public virtual bool IsInputLevelMandatory(int inputLevel)
        {
            return inputLevel == 65;
        }

        public void RemovePreviousMeasurements(string sessionId)
        {
            AutoFitManager.Value.RemovePreviousMeasurements(sessionId);
        }

        private void CancelDiscardAutoFitMeasurement(Side side)
        {
            // ToStrictSides expands the side, so Both clears the flag on each ear.
            foreach (var sideToClear in SideHelper.ToStrictSides(side))
            {
                PreferenceManager.Value.SetDiscardAutoFitMeasurement(sideToClear, false);
            }
        }
    }
}
