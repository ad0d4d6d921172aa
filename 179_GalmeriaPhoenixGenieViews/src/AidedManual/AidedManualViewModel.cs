/*
 * Drives the manual aided measurement step. Start and stop commands for left, right and both sides
 * hand their execution and enablement checks to an AidedMeasurementCore created in manual gain
 * mode. Activation binds the core to the current fitting session, marks the manual tab as
 * selected, shows the selected-frequency-range curve and fills the tooltip with REM features.
 * Deactivation hides that curve again. Measurement lifecycle overrides restore the core and
 * refresh every command so the buttons follow the measurement state. Gain or MPO trimmer changes
 * in the user program mark the affected sides as manually changed, and losing the aided MPO
 * capability removes input level 90 from the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.AutoFit;
using Galmeria.Phoenix.GenieViews.Dialogs.AutoFit;
using Galmeria.Phoenix.GenieViews.RemSettings;

namespace Galmeria.Phoenix.GenieViews.AidedManual
{
    using FrequencyLowering = Galmeria.Phoenix.GenieViews.RemSettings.FrequencyLowering; // the REM feature (not the namespace GenieViews.FrequencyLowering)
	[Export(typeof(AidedManualViewModel), IsSingleton = false)]
	public class AidedManualViewModel : AutoFitAidedStepViewModelBase, IAutoFitCapabilityStatusChangedAware
	{
		/// <summary>
		/// Chooses the alternate label keys when the styling toggle is on, for example
		/// "String.ZENTATRA.AutoFit.Start.AidedManual.Left.Label" instead of
		/// "String.AutoFit.Start.AidedManual.Left.Label".
		/// </summary>
		private string ZentatraStringPrefix => IsFeatureEnabled(FeatureName.AutoFit_GenieNxStylingFeatures) ? "ZENTATRA." : string.Empty;

		private readonly Lazy<IConfirmationService> confirmationService;
		private readonly Lazy<Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.IAutoFitManager> autoFitManager;
		private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;
		private readonly Lazy<ISelectedFrequencyCurveSupport> selectedFrequencyCurveSupport;
		private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;
		/// <summary>
		/// Shared by every command predicate below. It is created once per view model in the
		/// constructor and exposed to the base class through Core.
		/// </summary>
		private readonly AidedMeasurementCore core;

		[ImportingConstructor]
		public AidedManualViewModel(Lazy<IConfirmationService> confirmationService,
			Lazy<Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.IAutoFitManager> autoFitManager,
			Lazy<IAutoFitDataManager> autoFitDataManager,
			Lazy<IAutoFitPreferenceManager> preferenceManager,
			Lazy<ISortingService> sortingService,
			Lazy<ITemporarySessionManager> temporarySessionManager,
			Lazy<IFittingSupport> fittingSupport,
			Lazy<ISelectionSupport> selectionSupport,
			Lazy<IMuteSupport> muteSupport,
			IViewModelSupport viewModelSupport,
			Lazy<IAidedMesurementCoreFactory> coreFactory,
			Lazy<ISelectedFrequencyCurveSupport> selectedFrequencyCurveSupport,
			NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory,
			AntiFeedbackSystem.Factory antiFeedbackSystemFactory,
			FrequencyLowering.Factory frequencyLoweringFactory,
			AdaptationManager.Factory adaptationManagerFactory,
			Lazy<IAutoFitStepNumberResolver> stepNumberResolver,
			Lazy<IAutoFitRemProcedureProvider> remProcedureProvider)
			: base(autoFitDataManager, preferenceManager, sortingService, temporarySessionManager,
				fittingSupport, selectionSupport, muteSupport, viewModelSupport, noiseSuppressionTrimmerFactory, antiFeedbackSystemFactory
				  , frequencyLoweringFactory, adaptationManagerFactory, stepNumberResolver,
			      AutoFitStep.AidedMaximumOutputG80)
		{
			this.confirmationService = confirmationService;
			this.autoFitManager = autoFitManager;
			this.preferenceManager = preferenceManager;
			this.selectedFrequencyCurveSupport = selectedFrequencyCurveSupport;
			this.remProcedureProvider = remProcedureProvider;
			// The core is created in manual gain mode and receives this view model's
			// StartMeasurementSession method.
			core = coreFactory.Value.Create(GainAdjustmentMode.Manual, StartMeasurementSession);
		}

		/// <summary>
		/// Set in AddCommands. Its handler forwards wheel deltas only while the step is active and
		/// not measuring.
		/// </summary>
		public ICommand MouseWheelCommand { get; set; }

		public IUICommand StartAidedManualRight { get; private set; }

		public IUICommand StartAidedManualBoth { get; private set; }

		public IUICommand StartAidedManualLeft { get; private set; }

		public IUICommand StopAidedManualRight { get; private set; }

		public IUICommand StopAidedManualBoth { get; private set; }

		public IUICommand StopAidedManualLeft { get; private set; }

		public HierarchicalUIData ToolTip { get; private set; }

		/// <summary>
		/// Reacts only to the AidedMpoMeasurement capability. If the capability becomes unsupported
		/// while input level 90 is selected, a warning is shown whose single Ok action does
		/// nothing, and 90 is dropped from the selection, so {65, 90} becomes {65}. The input level
		/// commands are rebuilt on every change of this capability, whether or not 90 was selected.
		/// </summary>
		public void CapabilityStatusChanged(AutoFitCapabilityChangedEvent e)
        {
            if (e.Capability != AutoFitCapability.AidedMpoMeasurement) return;

            if (e.NewValue == AutoFitCapabilityValue.Unsupported && SelectedInputLevels.Contains(90))
            {
                confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action> { { "Ok", () => { } } },
                    "String.AutoFit.Confirmation.MpoMeasurement.NotSupported.Title",
                    "String.AutoFit.Confirmation.MpoMeasurement.NotSupported.Message",
                    Severity.Warning);
                // Except also removes duplicate levels, and it yields a deferred sequence that is
                // evaluated only when it is enumerated.
                var oldInputLevel = SelectedInputLevels.Except(new[] { 90 });
                AutoFitDataManager.Value.SetSelectedInputLevels(oldInputLevel);
            }
            CreateInputLevelCommands();
        }

		protected override AidedMeasurementCore Core => core;
		protected override string InputLevelCommandIdPrefix => "AidedManual";

		public override void Initialize()
		{
			base.Initialize();
			// OnActivate clears and refills this object, so Initialize has to run before the first
			// activation.
			ToolTip = new HierarchicalUIData();
		}

		protected override void AddCommands()
		{
			base.AddCommands();
			AddManualMeasurementCommands();
			CreateInputLevelCommands();
			MouseWheelCommand = new RelayCommand<MouseWheelEventArgs>(OnMouseWheel);
		}

		/// <summary>
		/// Start commands pass the side to measure, and the Both command checks left and right
		/// together. The three stop commands share one execute delegate and one can-execute
		/// delegate; they differ only in which side's availability they test. Label keys are
		/// concatenated once here, so a later change of the styling toggle does not relabel
		/// existing commands.
		/// </summary>
		private void AddManualMeasurementCommands()
		{
			StartAidedManualLeft = new UICommand(() => StartManualAidedMeasurement(Side.Left),
			                                     () => CanStartAidedMeasurement(SelectedInputLevels, StrictSide.Left),
			                                     () => IsStartManualAidedMeasurementAvailable(Side.Left))
			{Id = "Start.AidedManual.Left", LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Start.AidedManual.Left.Label"};
			StartAidedManualRight = new UICommand(() => StartManualAidedMeasurement(Side.Right),
			                                      () => CanStartAidedMeasurement(SelectedInputLevels, StrictSide.Right),
			                                      () => IsStartManualAidedMeasurementAvailable(Side.Right))
			{Id = "Start.AidedManual.Right", LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Start.AidedManual.Right.Label"};
			StartAidedManualBoth = new UICommand(() => StartManualAidedMeasurement(Side.Both),
			                                     () => CanStartAidedMeasurement(SelectedInputLevels, StrictSide.Left, StrictSide.Right),
			                                     () => IsStartManualAidedMeasurementAvailable(Side.Both))
			{Id = "Start.Stop.AidedManual.Both", LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Start.AidedManual.Both.Label"};

			StopAidedManualLeft = new UICommand(StopManualAidedMeasurement, CanStopAidedMeasurement,
			                                    () => IsStopManualAidedMeasurementAvailable(Side.Left))
			{Id = "Stop.AidedManual.Left", LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Stop.AidedManual.Left.Label"};
			StopAidedManualRight = new UICommand(StopManualAidedMeasurement, CanStopAidedMeasurement,
			                                     () => IsStopManualAidedMeasurementAvailable(Side.Right))
			{Id = "Stop.AidedManual.Right", LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Stop.AidedManual.Right.Label"};
			StopAidedManualBoth = new UICommand(StopManualAidedMeasurement, CanStopAidedMeasurement,
			                                    () => IsStopManualAidedMeasurementAvailable(Side.Both))
			{Id = "Stop.AidedManual.Both", LabelKey = "String." + ZentatraStringPrefix + "AutoFit.Stop.AidedManual.Both.Label"};
		}

		protected override void OnActivate ()
		{
			base.OnActivate ();
			// Activates the core for the fitting session that is current at activation time,
			// before the view is refreshed.
			core.Activate (FittingSupport.Value.SessionId);
			Refresh();
			preferenceManager.Value.SetIsManualTabSelected(true);
			
			// Announces a graph selection change. The same event is also published when a
			// measurement initializes or stops.
			var graphSelectionChanged = new GraphSelectionChangedEvent();
			PublishEvent(graphSelectionChanged);

			selectedFrequencyCurveSupport.Value.ShowSelectedFrequencyRangeCurve(true);
			
			// Cleared first so that repeated activations do not append the REM feature entries
			// again.
			ToolTip.Items.Clear();
			ToolTip.Items.AddRange(RemFeatures);
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			// Hides the curve that OnActivate showed.
			selectedFrequencyCurveSupport.Value.ShowSelectedFrequencyRangeCurve(false);
		}
		
		protected override bool? MuteInstrumentsOnStepActivation => null;

		/// <summary>
		/// Evaluated on every read, so the help topic follows the current REM procedure. Speech
		/// mapping gets its own topic; every other procedure gets the general one.
		/// </summary>
		public override string HelpId
		{
			get
			{
				return remProcedureProvider.Value.GetRemProcedure() == RemProcedure.SpeechMapping ? "Help.65C_Fitting_REMAutoFit_Speechmapping_3Aided_Manual" :
				       "Help.46C_Fitting_REMAutoFit_3Aided_Manual";
			}
		}

		protected override void SubscribeToEvents()
		{
			// Subscription is skipped while the step is inactive, whereas UnsubscribeFromEvents
			// always runs its steps.
			if (!IsActive) return;

			base.SubscribeToEvents();
			SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.MainThread);
		}

		protected override void UnsubscribeFromEvents()
		{
			base.UnsubscribeFromEvents();
			UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
		}

		private void StartManualAidedMeasurement(Side side)
		{
			core.StartAidedMeasurement(FittingSupport.Value.SessionId, side, SelectedInputLevels);
		}

		private bool CanStartAidedMeasurement(IEnumerable<int> inputLevels, params StrictSide[] sides)
		{
			return core.CanStartAidedMeasurement(inputLevels, sides);
		}

		private bool IsStartManualAidedMeasurementAvailable(Side side)
		{
			// Hides a start command while a measurement runs on exactly that side. For example,
			// with Left started, Start Left is unavailable, while Start Right and Start Both still
			// depend on the instrument and on the core's own check.
			return HasInstrument(side) && core.SideWithMeasurementStarted != side && core.IsStartAidedMeasurementAvailable(side);
		}

		private void StopManualAidedMeasurement()
		{
			core.StopAidedMeasurement(FittingSupport.Value.SessionId);
		}

		private bool CanStopAidedMeasurement()
		{
			return core.CanStopAidedMeasurement();
		}

		private bool IsStopManualAidedMeasurementAvailable(Side side)
		{
			// A stop command passes only when its side equals SideWithMeasurementStarted. If that
			// value is Left, only Stop Left is offered.
			return HasInstrument(side) && core.SideWithMeasurementStarted == side;
		}

		protected override void OnMeasurementInitializing()
		{
			base.OnMeasurementInitializing();

			var graphSelectionChanged = new GraphSelectionChangedEvent();
			PublishEvent(graphSelectionChanged);

			// Refreshes the commands so the start and stop buttons reflect the measurement that is
			// initializing.
			RefreshAllCommands();
		}

		protected override void OnMeasurementStarted()
		{
			base.OnMeasurementStarted();
			// Notifies the core with the current session id before the commands are refreshed.
			core.OnMeasurementStarted(FittingSupport.Value.SessionId);
			RefreshAllCommands();
		}

		protected override void OnMeasurementStopped()
		{
			// HandleButtons resets the core and refreshes every command before the graph selection
			// event is published.
			HandleButtons();
			
			var graphSelectionChanged = new GraphSelectionChangedEvent();
			PublishEvent(graphSelectionChanged);
		}

		protected override void OnMeasurementFinished()
		{
			base.OnMeasurementFinished();
			HandleButtons();
		}

		protected override void OnConnectionLost()
		{
			base.OnConnectionLost();
			// After the connection drops, the core is set to block measurements, and the refresh
			// lets the buttons pick that up.
			core.PreventAnyMeasurements();
			RefreshAllCommands();
		}

		private void OnMouseWheel(MouseWheelEventArgs e)
		{
			// Wheel input becomes a MouseWheelEvent only while the step is active and no
			// measurement runs; otherwise it is dropped.
			if (!IsMeasuring && IsActive)
			{
				PublishEvent(new MouseWheelEvent { Delta = e.Delta });
			}
		}

		protected override void HandleButtons()
		{
			// Used by both the stopped and the finished handlers: it resets the core for the
			// current session and then updates all buttons.
			core.RestoreToDefaults(FittingSupport.Value.SessionId);
			RefreshAllCommands();
		}

		protected override void RefreshAllCommands()
		{
			// The six manual commands stay null until AddCommands has created them, so this must
			// not run before that.
			base.RefreshAllCommands();
			StartAidedManualLeft.Refresh();
			StartAidedManualRight.Refresh();
			StartAidedManualBoth.Refresh();
			StopAidedManualLeft.Refresh();
			StopAidedManualRight.Refresh();
			StopAidedManualBoth.Refresh();
		}

		private void OnTrimmerChanged(TrimmerChangedEvent e)
		{
			// Each affected side is collected at most once, so a side with both a gain change and
			// an MPO change is marked only once.
			var trimmerGainChanged = new List<StrictSide>();

			foreach (var trimmerPath in e.TrimmerPath)
			{
				var trimmerName = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.Name);
				var trimmerNameInPath = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.TrimmerNameInPath);
				var programSlot = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.ProgramSlot);
				// A path counts only if its trimmer name is "Gain", its in-path name is one of the
				// four gain or MPO variants, its program slot is the user program, and its side
				// parses as a StrictSide. Any other path is ignored. For example, user-program
				// paths for Left Gain and Left CollapsedMPO yield the list [Left].
				if (trimmerName == "Gain")
				{
					if (trimmerNameInPath == "Gain" || trimmerNameInPath == "CollapsedGain" ||
						trimmerNameInPath == "MPO" || trimmerNameInPath == "CollapsedMPO")
					{
						if (programSlot == ProgramSlot.UserProgram.ToString() &&
							Enum.TryParse(TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.Side), out StrictSide side))
						{
							if (!trimmerGainChanged.Contains(side))
							{
								trimmerGainChanged.Add(side);
							}
						}
					}
				}
			}

			// When no path matches, nothing is marked and the layout to restore is kept.
			if (trimmerGainChanged.Count > 0)
			{
				foreach (var side in trimmerGainChanged)
				{
					autoFitManager.Value.SetGainIsManuallyChanged(ActiveFittingSessionId, side);
				}

				AutoFitDataManager.Value.SetLayoutToRestore(null); // reset it because there was manual interaction with a gain trimmer
			}
		}
	}
}
