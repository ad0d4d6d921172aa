/*
 * Drives the auto-fit calibration step: start and stop commands for left, right or both sides, the
 * instruction list, a header, a recommendation banner and a calibration date label for each side.
 * Starting records the side, asks the auto-fit manager to calibrate, then executes the shared
 * "StartMeasurementAutoFit" command. The base-class measurement callbacks then reset or rebuild
 * that state. Whether each command is enabled and available depends on three fields:
 * sideWithCalibrationStarted, sidesWhereCalibrationCanBeStarted and stopPending. AddCommands must
 * have created the commands before RefreshAllCommands runs. Initialize must have built
 * Instructions before a banner refresh or an event handler touches it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.AutoFit;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepCalibration
{
	[Export(typeof(AutoFitStepCalibrationViewModel), IsSingleton = false)]
	public class AutoFitStepCalibrationViewModel : AutoFitMeasurementStepViewModelBase
	{
		private readonly Lazy<IAutoFitManager> autoFitManager;
		private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;
		private readonly Lazy<IAutoFitInstructionProvider> autoFitInstructionProvider;
		private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
		private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
		/// <summary>
		/// Taken from viewModelSupport rather than injected, and used only to close the floating
		/// graphs in CleanupAfterClosing.
		/// </summary>
		private readonly Lazy<ICommandCatalog> commandCatalog;

		/// <summary>
		/// Selects the ZENTATRA label resources when that feature is on; it is read when commands are
		/// built and when the header resolves, so both follow the same toggle.
		/// </summary>
		private string ZentatraStringPrefix
		{
			get
			{
				return IsFeatureEnabled(FeatureName.Zentatra)
					? "ZENTATRA."
					: string.Empty;
			}
		}

		/// <summary>
		/// (Side)(-1) marks "no calibration started". While the field holds anything else,
		/// CanStartTubeCalibration refuses every start, and a stop command is available only when
		/// its side equals this value.
		/// </summary>
		private Side sideWithCalibrationStarted = (Side)(-1);
		/// <summary>
		/// Holds the sides the manager reports as startable. StartTubeCalibration and
		/// OnConnectionLost empty it, which disables every start command; OnActivate and
		/// HandleButtons refill it from the manager.
		/// </summary>
		private List<StrictSide> sidesWhereCalibrationCanBeStarted = [];
		private bool stopPending;

		[ImportingConstructor]
		public AutoFitStepCalibrationViewModel(
			Lazy<IAutoFitManager> autoFitManager,
			Lazy<ITemporarySessionManager> temporarySessionManager,
			Lazy<IFittingSupport> fittingSupport,
			Lazy<ISelectionSupport> selectionSupport,
			Lazy<IMuteSupport> muteSupport,
			Lazy<IAutoFitRemProcedureProvider> remProcedureProvider,
			IViewModelSupport viewModelSupport,
			Lazy<IAutoFitStepNumberResolver> stepNumberResolver,
			Lazy<IAutoFitInstructionProvider> autoFitInstructionProvider,
			Lazy<IPhoenixStringResolver> phoenixStringResolver,
			Lazy<IDisplayDateTimeProvider> displayDateTimeProvider)
			: base(temporarySessionManager, fittingSupport, selectionSupport, muteSupport, viewModelSupport, stepNumberResolver, AutoFitStep.Calibration)
		{
			this.autoFitManager = autoFitManager;
			this.remProcedureProvider = remProcedureProvider;
			this.autoFitInstructionProvider = autoFitInstructionProvider;
			this.phoenixStringResolver = phoenixStringResolver;
			this.displayDateTimeProvider = displayDateTimeProvider;
			commandCatalog = viewModelSupport.CommandCatalog;
		}

		public IUICommand StartCalibrateLeft { get; private set; }

		public IUICommand StartCalibrateRight { get; private set; }

		public IUICommand StartCalibrateBoth { get; private set; }

		public IUICommand StopCalibrateLeft { get; private set; }

		public IUICommand StopCalibrateRight { get; private set; }

		public IUICommand StopCalibrateBoth { get; private set; }

		public HierarchicalUIData Instructions { get; private set; }

		public UIDataItem Header { get; private set; }

		public UIDataItem RecommendationBanner
		{
			get => GetBackingValue<UIDataItem>();
			private set { SetBackingValue(value); }
		}

		public ObservableSideable<UIDataItem> CalibrationDate { get; private set; }

		/// <summary>
		/// CleanupAfterClosing closes floating graphs by these names, so reassigning them changes
		/// which graphs get closed.
		/// </summary>
		public override GraphName LeftGraphName { get; set; } = new AutoFitGraphName(AutoFitStep.Calibration, StrictSide.Left, null);
		public override GraphName RightGraphName { get; set; } = new AutoFitGraphName(AutoFitStep.Calibration, StrictSide.Right, null);

		/// <summary>
		/// Instructions must be filled before RefreshRecommendationBanner, because the banner is
		/// looked for inside that list. The date labels start empty and are filled only by
		/// calibration data events.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			Header = GetCalibrationHeader();
			Instructions = new HierarchicalUIData { GraphicKey = "Autofit.Instructions.Calibration" };
			Instructions.Items.AddRange(autoFitInstructionProvider.Value.GetInstructions(AutoFitStep.Calibration));
			RefreshRecommendationBanner();
			CalibrationDate = new ObservableSideable<UIDataItem>
			{
				Left = new UIDataItem { Id = "CalibrationDate.Left", Label = string.Empty },
				Right = new UIDataItem { Id = "CalibrationDate.Right", Label = string.Empty },
			};
		}

		/// <summary>
		/// The label keys embed ZentatraStringPrefix when each command is created. With the toggle
		/// on, the left start key is "String.ZENTATRA.AutoFit.Start.Calibrate.Left.Label". Changing
		/// the toggle afterwards does not change keys that were already built.
		/// </summary>
		protected override void AddCommands()
		{
			base.AddCommands();

			StartCalibrateLeft = new UICommand(
				() => StartTubeCalibration(Side.Left),
				() => CanStartTubeCalibration(StrictSide.Left),
				() => IsStartAvailable(Side.Left))
			{ Id = "Start.Calibrate.Left", LabelKey = $"String.{ZentatraStringPrefix}AutoFit.Start.Calibrate.Left.Label" };

			StartCalibrateRight = new UICommand(
				() => StartTubeCalibration(Side.Right),
				() => CanStartTubeCalibration(StrictSide.Right),
				() => IsStartAvailable(Side.Right))
			{ Id = "Start.Calibrate.Right", LabelKey = $"String.{ZentatraStringPrefix}AutoFit.Start.Calibrate.Right.Label" };

			// Both requires both strict sides to be startable: if the manager reports only Left,
			// Start Left is enabled but Start Both is not.
			StartCalibrateBoth = new UICommand(
				() => StartTubeCalibration(Side.Both),
				() => CanStartTubeCalibration(StrictSide.Left, StrictSide.Right),
				() => IsStartAvailable(Side.Both))
			{ Id = "Start.Calibrate.Both", LabelKey = $"String.{ZentatraStringPrefix}AutoFit.Start.Calibrate.Both.Label" };

			// All three stop commands share one action and one enabled check. StopMeasurement
			// receives only the session id, so any of the three stops the session's measurement.
			StopCalibrateLeft = new UICommand(
				StopTubeCalibration,
				CanStopTubeCalibration,
				() => IsStopAvailable(Side.Left))
			{ Id = "Stop.Calibrate.Left", LabelKey = $"String.{ZentatraStringPrefix}AutoFit.Stop.Calibrate.Left.Label" };

			StopCalibrateRight = new UICommand(
				StopTubeCalibration,
				CanStopTubeCalibration,
				() => IsStopAvailable(Side.Right))
			{ Id = "Stop.Calibrate.Right", LabelKey = $"String.{ZentatraStringPrefix}AutoFit.Stop.Calibrate.Right.Label" };

			StopCalibrateBoth = new UICommand(
				StopTubeCalibration,
				CanStopTubeCalibration,
				() => IsStopAvailable(Side.Both))
			{ Id = "Stop.Calibrate.Both", LabelKey = $"String.{ZentatraStringPrefix}AutoFit.Stop.Calibrate.Both.Label" };
		}

		protected override void SubscribeToEvents()
		{
			base.SubscribeToEvents();
			// The handler ignores events whose session id differs from the active fitting session.
			SubscribeToEvent<AutoFitCalibrationDataAcquiredEvent>(OnAutoFitCalibrationDataReceived);
		}

		protected override void UnsubscribeFromEvents()
		{
			base.UnsubscribeFromEvents();
			UnsubscribeFromEvent<AutoFitCalibrationDataAcquiredEvent>(OnAutoFitCalibrationDataReceived);
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Queried again on each activation, which replaces any list left from an earlier visit
			// before the commands re-evaluate.
			sidesWhereCalibrationCanBeStarted = new List<StrictSide>(autoFitManager.Value.CanStartTubeCalibration(FittingSupport.Value.SessionId));
			RefreshAllCommands();
		}

		public override void CleanupAfterClosing()
		{
			base.CleanupAfterClosing();

			AutoFitHelper.CloseFloatingGraph(LeftGraphName, commandCatalog.Value);
			AutoFitHelper.CloseFloatingGraph(RightGraphName, commandCatalog.Value);
		}

		protected override bool? MuteInstrumentsOnStepActivation => true;

		protected override void OnMeasurementStarted()
		{
			// This refills the list with the started side's strict sides (Both gives Left and
			// Right). CanStartTubeCalibration still returns false while sideWithCalibrationStarted
			// holds a side.
			sidesWhereCalibrationCanBeStarted = [.. sideWithCalibrationStarted.ToStrictSides()];
			StartMeasurementSession();
		}

		protected override void OnMeasurementStopped()
		{
			Instructions.Items.Clear();
			Instructions.Items.AddRange(autoFitInstructionProvider.Value.GetInstructions(AutoFitStep.Calibration));
			RefreshRecommendationBanner();
			HandleButtons();
			// Runs last, after the instructions, banner and command state have been reset for the
			// stopped measurement.
			autoFitManager.Value.RequestTubeCalibration(FittingSupport.Value.SessionId);
		}

		protected override void OnMeasurementFinished()
		{
			base.OnMeasurementFinished();

			// Replaces the instruction list with a single item pointing at the following step.
			UpdateInstructionsWhenCalibrationMeasured();
			HandleButtons();
		}

		protected override void OnConnectionLost()
		{
			base.OnConnectionLost();

			// Clears the run state without asking the manager. With the marker restored and the
			// list empty, no start is enabled and no stop is available until OnActivate or
			// HandleButtons refills the list.
			stopPending = false;
			sideWithCalibrationStarted = (Side)(-1);
			sidesWhereCalibrationCanBeStarted.Clear();
			RefreshAllCommands();
		}

		protected override void HandleButtons()
		{
			// Returns to the idle state like OnConnectionLost does, but also refills the startable
			// sides from the manager.
			stopPending = false;
			sideWithCalibrationStarted = (Side)(-1);
			sidesWhereCalibrationCanBeStarted = [.. autoFitManager.Value.CanStartTubeCalibration(FittingSupport.Value.SessionId)];
			RefreshAllCommands();
		}

		protected override void RefreshAllCommands()
		{
			StartCalibrateLeft.Refresh();
			StartCalibrateRight.Refresh();
			StartCalibrateBoth.Refresh();
			StopCalibrateLeft.Refresh();
			StopCalibrateRight.Refresh();
			StopCalibrateBoth.Refresh();
		}

		public override void ResolveProperties()
		{
			HeaderCommand.Refresh();
		}

		/// <summary>
		/// Any REM procedure other than SpeechMapping gets the standard calibration help topic.
		/// </summary>
		public override string HelpId =>
			remProcedureProvider.Value.GetRemProcedure() != RemProcedure.SpeechMapping
				? "Help.46A_Fitting_REMAutoFit_1Calibration"
				: "Help.65A_Fitting_REMAutoFit_Speechmapping_1Calibration";

		private void StartTubeCalibration(Side side)
		{
			// The side is recorded and the startable list emptied first, so on the next refresh
			// every start disables and the stop command for this side becomes available.
			sideWithCalibrationStarted = side;
			sidesWhereCalibrationCanBeStarted.Clear();
			foreach (var strictSide in side.ToStrictSides())
			{
				// Old dates are cleared only for the sides being recalibrated; the other side
				// keeps its label.
				CalibrationDate[strictSide].Label = string.Empty;
			}

			autoFitManager.Value.StartTubeCalibration(FittingSupport.Value.SessionId, side.ToStrictSides());

			GetCommand("StartMeasurementAutoFit").Execute(null);
		}

		private bool CanStartTubeCalibration(params StrictSide[] sides)
		{
			if (sideWithCalibrationStarted != (Side)(-1))
				return false;

			// Every requested side must be in the startable list. For example, the list [Left]
			// with the sides (Left, Right) gives false.
			return sides.All(sidesWhereCalibrationCanBeStarted.Contains);
		}

		private bool IsStartAvailable(Side side)
		{
			// A start command stays available unless its own side is running. After starting Left,
			// Start Left is unavailable, while Start Right and Start Both remain available but
			// disabled.
			return HasInstrument(side) && sideWithCalibrationStarted != side;
		}

		private void StopTubeCalibration()
		{
			// Set before the refresh below, so all stop commands disable at once and stay disabled
			// until the step resets.
			stopPending = true;
			autoFitManager.Value.StopMeasurement(FittingSupport.Value.SessionId);
			RefreshAllCommands();
		}

		// The stop commands are enabled until a stop has been requested (stopPending, cleared by HandleButtons or a lost connection)
		private bool CanStopTubeCalibration() => !stopPending;

		private bool IsStopAvailable(Side side)
		{
			// Only the stop command for the exact started side is available: starting Both shows
			// Stop Both, not Stop Left or Stop Right.
			return HasInstrument(side) && sideWithCalibrationStarted == side;
		}

		private void UpdateInstructionsWhenCalibrationMeasured()
		{
			Instructions.Items.Clear();

			var data = new UIDataItem { Id = "Calibration.InstructionsAfter" };
			// The label comes through a delegate, so it is produced from resources by
			// InstructionAfterLabelResolver rather than fixed here.
			data.SetResourceLabelDelegate(InstructionAfterLabelResolver);

			Instructions.Items.Add(data);
			RefreshRecommendationBanner();
		}

		private string InstructionAfterLabelResolver()
		{
			var instructionAfterMsg = GetLocalizedString("String.AutoFit.Calibration.InstructionsAfter.Format(Step)");
			var step = ResolveStepNumber(AutoFitStep.Calibration);

			// Shows the number after this step's resolved number; for example, a resolved 1 is
			// formatted as 2.
			return string.Format(instructionAfterMsg, step + 1);
		}

		private void OnAutoFitCalibrationDataReceived(AutoFitCalibrationDataAcquiredEvent e)
		{
			if (e.FittingSessionId != ActiveFittingSessionId)
				return;

			var formatTemplate = phoenixStringResolver.Value.GetString("String.AutoFit.Calibration.CalibrationDate.Format(CalibrationDate)");
			foreach (var strictSide in e.CalibrationDate.StrictSides())
			{
				var dateTimeOrNull = e.CalibrationDate.Value(strictSide);
				// A side gets a formatted short date only when the event carries a date for it and
				// an instrument is present on that side. Otherwise its label is emptied, which
				// removes a stale date.
				CalibrationDate[strictSide].Label = dateTimeOrNull != null && HasInstrument(strictSide)
					? string.Format(formatTemplate, displayDateTimeProvider.Value.ToShortDateString(dateTimeOrNull.Value))
					: string.Empty;
			}

			// Rebuilding the default instructions also re-runs the banner check against the fresh
			// list.
			Instructions.Items.Clear();
			Instructions.Items.AddRange(autoFitInstructionProvider.Value.GetInstructions(AutoFitStep.Calibration));
			RefreshRecommendationBanner();
		}

		private UIDataItem GetCalibrationHeader()
		{
			var data = new UIDataItem { Id = "Calibration.Header" };
			// The header text is produced through HeaderLabelResolver, so the ZENTATRA prefix is
			// read when the label resolves rather than here.
			data.SetResourceLabelDelegate(HeaderLabelResolver);

			return data;
		}

		private string HeaderLabelResolver()
		{
			var header = GetLocalizedString($"String.{ZentatraStringPrefix}AutoFit.StepCalibration.Header");
			var optionalTitle = GetLocalizedString("String.AutoFit.OptionalStep");
			var format = GetLocalizedString("String.AutoFit.Format(StepHeader.OptionalStep)");

			// Invariant culture affects only the formatting; the header, title and format strings
			// have already been localized.
			return string.Format(CultureInfo.InvariantCulture, format, header, optionalTitle);
		}

		private void RefreshRecommendationBanner()
		{
			// If the recommendation item is missing, for instance after
			// UpdateInstructionsWhenCalibrationMeasured, the banner is cleared whether or not
			// ZENTATRA is on.
			var uiData = Instructions.Items.Where(x => x.Id == "Instructions.Calibration.Recommendation").FirstOrDefault();
			if (uiData == null)
			{
				RecommendationBanner = null;
				return;
			}

			// Without ZENTATRA the recommendation stays in the instruction list and the banner
			// property is left unchanged.
			if (IsFeatureEnabled(FeatureName.Zentatra))
			{
				// Every caller rebuilds Instructions just before this runs, so the item is found
				// again after each rebuild and moved out of the list once more.
				var index = Instructions.Items.IndexOf(uiData);

				// Use it to generate particular view and then remove it from instructions list.
				RecommendationBanner = uiData;
				Instructions.Items.RemoveAt(index);
			}
		}
	}
}
