/*
 * Drives the manual Verifit measurement tab, where six commands start or stop a measurement for
 * the left side, the right side or both, and the base class callbacks move the tab between idle
 * and measuring. Starting records the chosen side, empties the startable sides and asks
 * ClfsManager to measure the selected levels for the session. OnMeasurementStarted narrows the
 * startable sides to the running ones, and stop, completion and HandleButtons clear the side and
 * recompute the startable sides. Every CanExecute and availability check reads the two side fields
 * and StopPending, and RefreshAllCommands re-evaluates them after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
// using Galmeria.Phoenix.CommonUI.Support.Verifit.Messages;
using Galmeria.Phoenix.Composition;
using AdaptationManager = Galmeria.Phoenix.GenieViews.RemSettings.AdaptationManager; // the class (its Factory), not a namespace
using AntiFeedbackSystem = Galmeria.Phoenix.GenieViews.RemSettings.AntiFeedbackSystem; // the class (its Factory), not a namespace
// using Galmeria.Phoenix.GenieViews.RemSettings.FrequencyLowering; // a class; aliased inside the namespace
using NoiseSuppressionTrimmer = Galmeria.Phoenix.GenieViews.RemSettings.NoiseSuppressionTrimmer; // the class (its Factory), not a namespace
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.VerifitManual
{
    using FrequencyLowering = Galmeria.Phoenix.GenieViews.RemSettings.FrequencyLowering; // the REM feature (not the namespace GenieViews.FrequencyLowering)
    /// <summary>
    /// The VerifitManualViewModel is responsible for passing commands from the manual verifit view to the backend.
    /// </summary>
    [Export(typeof(VerifitManualViewModel), IsSingleton = false)]
    public class VerifitManualViewModel : VerifitMeasurementStepViewModelBase
    {
        /// <summary>
        /// Kept here as well as passed to the base, because IsStartManualMeasurementAvailable reads
        /// the device info and measurement method from its state.
        /// </summary>
        private readonly Lazy<IVerifitStateManager> stateManager;
        /// <summary>
        /// Set in Initialize from the "Verifit.IsMuteHiStopPending" condition and always called
        /// with null, so a stop check made before Initialize would hit a null delegate.
        /// </summary>
        private Func<object, bool> isStopPendingDueToHiMuteCondition;
        /// <summary>
        /// The side of the running or requested measurement; Side.None means idle, which lets the
        /// start checks pass and makes the stop checks fail.
        /// </summary>
        private Side sideMeasurementStarted = Side.None;
        /// <summary>
        /// The sides the start commands may use; it stays empty until OnActivate or HandleButtons
        /// fills it, so every start command is disabled before then.
        /// </summary>
        private List<StrictSide> sidesMeasurementCanBeStarted = new List<StrictSide>();

        protected override MeasurementType MeasurementType { get; } = MeasurementType.Manual;

        [ImportingConstructor]
        public VerifitManualViewModel(
            Lazy<IVerifitStateManager> stateManager, 
            Lazy<ISortingService> sortingService, 
            Lazy<IVerifitConfigurationFlow> verifitConfigurationFlow, 
            Lazy<IConnectManager> connectionManager, 
            Lazy<IClfsManager> clfsManager, 
            Lazy<IConfirmationService> confirmationService, 
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport, 
            Lazy<ISelectionSupport> selectionSupport, 
            Lazy<IFittingSupport> fittingSupport, 
            Lazy<IVerifitSupport> verifitSupport,
            NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory,
            AntiFeedbackSystem.Factory antiFeedbackSystemFactory,
            FrequencyLowering.Factory frequencyLoweringFactory,
            AdaptationManager.Factory adaptationManagerFactory,
            Lazy<IMuteSupport> muteSupport,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager) : base(stateManager, sortingService, verifitConfigurationFlow, connectionManager, clfsManager,
            confirmationService, temporarySessionManager, viewModelSupport, selectionSupport, fittingSupport, verifitSupport,
            noiseSuppressionTrimmerFactory, antiFeedbackSystemFactory, frequencyLoweringFactory, adaptationManagerFactory, muteSupport, autoFitPreferenceManager)
        {
            this.stateManager = stateManager;
        }
        public ICommand MouseWheelCommand { get; set; }
        public IUICommand StartManualRight { get; private set; }
        public IUICommand StartManualBoth { get; private set; }
        public IUICommand StartManualLeft { get; private set; }
        public IUICommand StopManualRight { get; private set; }
        public IUICommand StopManualBoth { get; private set; }
        public IUICommand StopManualLeft { get; private set; }

        public HierarchicalUIData ToolTip { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            ToolTip = new HierarchicalUIData();

            isStopPendingDueToHiMuteCondition = GetCondition("Verifit.IsMuteHiStopPending");
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            AddManualMeasurementCommands();
            MouseWheelCommand = new RelayCommand<MouseWheelEventArgs>(OnMouseWheel);
        }

        /// <summary>
        /// Adds commands related to manual measurement.
        /// </summary>
        private void AddManualMeasurementCommands()
        {
            StartManualLeft = new UICommand(
                () => StartManualMeasurement(Side.Left),
                () => CanStartManualMeasurement(StrictSide.Left),
                () => IsStartManualMeasurementAvailable(Side.Left),
                null,
                null)
            {
                Id = "Start.VerifitManual.Left",
                LabelKey = "String.Verifit.Start.Manual.Left.Label"
            };

            StartManualRight = new UICommand(
                () => StartManualMeasurement(Side.Right),
                () => CanStartManualMeasurement(StrictSide.Right),
                () => IsStartManualMeasurementAvailable(Side.Right),
                null,
                null)
            {
                Id = "Start.VerifitManual.Right",
                LabelKey = "String.Verifit.Start.Manual.Right.Label"
            };

            // The both-sides start needs Right and Left both in the startable list; with only
            // [Left] listed, All fails on Right and the command stays disabled.
            StartManualBoth = new UICommand(
                () => StartManualMeasurement(Side.Both),
                () => CanStartManualMeasurement(StrictSide.Right, StrictSide.Left),
                () => IsStartManualMeasurementAvailable(Side.Both),
                null,
                null)
            {
                Id = "Start.Stop.VerifitManual.Both",
                LabelKey = "String.Verifit.Start.Manual.Both.Label"
            };

            // The three stop commands share one action and one CanExecute and differ only in
            // availability, so just the one matching the started side is shown; for example, a
            // Both start shows StopManualBoth only.
            StopManualLeft = new UICommand(
                StopManualMeasurement,
                CanStopManualMeasurement,
                () => IsStopManualMeasurementAvailable(Side.Left),
                null,
                null)
            {
                Id = "Stop.VerifitManual.Left",
                LabelKey = "String.Verifit.Stop.Manual.Left.Label"
            };

            StopManualRight = new UICommand(
                StopManualMeasurement,
                CanStopManualMeasurement,
                () => IsStopManualMeasurementAvailable(Side.Right),
                null,
                null)
            {
                Id = "Stop.VerifitManual.Right",
                LabelKey = "String.Verifit.Stop.Manual.Right.Label"
            };

            StopManualBoth = new UICommand(
                StopManualMeasurement,
                CanStopManualMeasurement,
                () => IsStopManualMeasurementAvailable(Side.Both),
                null,
                null)
            {
                Id = "Stop.VerifitManual.Both",
                LabelKey = "String.Verifit.Stop.Manual.Both.Label"
            };
        }

        protected override void SubscribeToEvents()
        {
            // Base subscriptions are skipped while the tab is inactive.
            if (IsActive)
            {
                base.SubscribeToEvents();
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // The startable sides are recomputed before Refresh so the refreshed commands see
            // them; ToolTip must already exist from Initialize.
            sidesMeasurementCanBeStarted = GetAvailableMeasurementSides().ToList();
            UpdateMeasurementLevels();
            Refresh();
            autoFitPreferenceManager.Value.SetIsManualTabSelected(true);
            // Clearing first stops repeated activations from piling up duplicate REM feature
            // entries.
            ToolTip.Items.Clear();
            ToolTip.Items.AddRange(RemFeatures);
        }

        #region Manual Measurement

        private void StartManualMeasurement(Side side)
        {
            // The state changes come before the request, so OnMeasurementStarted finds a side set
            // and every start command already reads as disabled.
            sideMeasurementStarted = side;
            sidesMeasurementCanBeStarted.Clear();
            StartMeasurementSession();
            // The configuration holds the strict sides of the chosen side and the selected input
            // levels as a new array.
            ClfsManager.Value.StartMeasurement(FittingSupport.Value.SessionId,
                new MeasurementConfiguration() { Sides = side.ToStrictSides(), InputLevels = SelectedLevels.ToArray(), MeasurementType = MeasurementType.Manual });
            RefreshAllCommands();
        }

        private bool CanStartManualMeasurement(params StrictSide[] sides)
        {
            if (sideMeasurementStarted != Side.None)
                return false;

            // Every requested side must be startable and at least one input level must be chosen;
            // with no levels selected, no start is allowed.
            return sides.All(sidesMeasurementCanBeStarted.Contains) && SelectedLevels.Any();
        }

        private bool IsStartManualMeasurementAvailable(Side side)
        {
            var showAvailable = true;

            // Only the Both button asks VerifitSupport whether the device and the measurement
            // method allow a two-sided run; single sides skip that check.
            if (side == Side.Both)
                showAvailable = VerifitSupport.Value.CanRunBothMeasurement(stateManager.Value.State.DeviceInfo, stateManager.Value.State.MeasurementMethod);

            // A start button is hidden for the side already measuring; for example, starting Left
            // hides StartManualLeft, while StartManualRight stays available if
            // IsStartStopAvailable allows it.
            return showAvailable && IsStartStopAvailable(side) && sideMeasurementStarted != side;
        }

        private void StopManualMeasurement()
        {
            // StopPending is raised before the stop request so CanStopManualMeasurement blocks a
            // second click until HandleButtons or OnConnectionLost clears it.
            StopPending = true;
            // Stops the session's measurement as a whole, whichever stop button was used.
            ClfsManager.Value.StopMeasurement(FittingSupport.Value.SessionId);
            RefreshAllCommands();
        }

        private bool CanStopManualMeasurement()
        {
            if (sideMeasurementStarted == Side.None)
                return false;

            // Stopping needs an active side, no stop already pending, the base allowing a stop,
            // and the mute stop condition returning false.
            return !StopPending && MeasurementCanBeStopped && !isStopPendingDueToHiMuteCondition(null);
        }

        private bool IsStopManualMeasurementAvailable(Side side)
        {
            // Stop is shown only for the exact side that was started, the mirror of the start
            // check.
            return IsStartStopAvailable(side) && sideMeasurementStarted == side;
        }

        protected override void OnMeasurementStarted()
        {
            base.OnMeasurementStarted();

            // When this tab recorded no start, the side is still None and the startable list is
            // left as it is.
            if (sideMeasurementStarted != Side.None)
            {
                // Narrows the startable sides to the strict sides of the running measurement.
                sidesMeasurementCanBeStarted = sideMeasurementStarted.ToStrictSides().ToList();
                RefreshAllCommands();
            }
        }

        protected override void OnMeasurementStopped()
        {
            // Clearing the side lets the starts pass again once HandleButtons recomputes the
            // startable list.
            sideMeasurementStarted = Side.None;
            HandleButtons();
        }

        protected override void OnMeasurementCompleted()
        {
            base.OnMeasurementCompleted();
            sideMeasurementStarted = Side.None;
            HandleButtons();
        }

        protected override void OnConnectionLost()
        {
            // On a lost connection, StopPending is reset here and the startable list is emptied
            // rather than recomputed, so every start stays disabled until OnActivate or
            // HandleButtons runs again.
            base.OnConnectionLost();
            StopPending = false;
            sideMeasurementStarted = Side.None;
            sidesMeasurementCanBeStarted.Clear();

            RefreshAllCommands();
        }
        #endregion

        void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Wheel deltas are published as a MouseWheelEvent only while this tab is active and
            // nothing is measuring or connecting; otherwise they are dropped.
            if (IsActive && !IsMeasuringOrConnecting)
            {
                PublishEvent(new MouseWheelEvent()
                {
                    Delta = e.Delta
                });
            }
        }

        protected override void HandleButtons()
        {
            // Runs after a stop or a completion: it clears the pending stop, recomputes the
            // startable sides and then refreshes the commands.
            StopPending = false;
            sidesMeasurementCanBeStarted = GetAvailableMeasurementSides().ToList();
            RefreshAllCommands();
        }

        protected override void RefreshAllCommands()
        {
            // The base commands refresh first and then the six manual commands, so each one
            // re-reads the current side fields.
            base.RefreshAllCommands();
            StartManualLeft.Refresh();
            StartManualRight.Refresh();
            StartManualBoth.Refresh();

            StopManualLeft.Refresh();
            StopManualRight.Refresh();
            StopManualBoth.Refresh();
        }
    }
}
