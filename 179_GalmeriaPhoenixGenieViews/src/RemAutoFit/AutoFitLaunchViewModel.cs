/*
 * Drives the REM AutoFit launch screen, which sends the user to the acoustics and feedback manager
 * views through commands looked up by name and shows each side's feedback limit source. Initialize
 * builds the per-side status, the static graphic items and the step headers. It then posts a
 * connect prompt if no side is connected and sets ToolEnabled from the charging state.
 * Connected-side events, charging events and instrument-settings requery events for the active
 * session keep the prompt and ToolEnabled current. The prompt is tied to a token shared by all
 * instances, which is used again to close it when a side connects or the view closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic; // ProgramSlot
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
// using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurement;
// using Galmeria.Phoenix.BusinessLogic.FittingSession;
// using Galmeria.Phoenix.BusinessLogic.FittingSettingsManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.RemAutoFit
{
	[Export(typeof(AutoFitLaunchViewModel), IsSingleton = false)]
	public class AutoFitLaunchViewModel : PhoenixViewModelBase
	{
		private readonly Lazy<IBatteryManager> batteryManager;
		private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager;
		private readonly Lazy<ISelectionSupport> selectionSupport;
		private readonly IViewModelSupport viewModelSupport;
		private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;
		private readonly Lazy<IVerifitSupport> verifitSupport;
		private readonly Lazy<IPreferenceManager> preferenceManager;
		private readonly Lazy<IAutoFitUsageLogging> autoFitUsageLogging;
		private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
		private readonly Lazy<INotificationService> notificationService;
		/// <summary>
		/// Static, so every instance requests and closes the connect prompt under the same token,
		/// created once when the type is first used.
		/// </summary>
		private static readonly Guid ConnectInstrumentsToken = Guid.NewGuid();
		/// <summary>
		/// These names feed both usage logging and the "To_" command lookup in
		/// GetTransitionToViewCommand.
		/// </summary>
		private const string FittingAcousticsViewName = "FittingAcoustics";
		private const string FeedbackManagerViewName = "FeedbackManager";

		/// <summary>
		/// All services except viewModelSupport are Lazy and are resolved on first Value access;
		/// for example, batteryManager is touched only when in-charger fitting is supported.
		/// </summary>
		[ImportingConstructor]
		public AutoFitLaunchViewModel(IViewModelSupport viewModelSupport,
			Lazy<IBatteryManager> batteryManager,
			Lazy<IFeedbackLimitManager> feedbackLimitManager,
			Lazy<ISelectionSupport> selectionSupport,
			Lazy<IVerifitSupport> verifitSupport,
			Lazy<IPreferenceManager> preferenceManager,
			Lazy<IAutoFitRemProcedureProvider> remProcedureProvider,
			Lazy<IAutoFitUsageLogging> usageLogging,
			Lazy<IKnowConnectedSides> connectedSidesInfo,
			Lazy<INotificationService> notificationService)
			: base(viewModelSupport)
		{
			this.batteryManager = batteryManager;
			this.feedbackLimitManager = feedbackLimitManager;
			this.selectionSupport = selectionSupport;
			this.viewModelSupport = viewModelSupport;
			this.remProcedureProvider = remProcedureProvider;
			this.verifitSupport = verifitSupport;
			this.preferenceManager = preferenceManager;
			autoFitUsageLogging = usageLogging;
			this.connectedSidesInfo = connectedSidesInfo;
			this.notificationService = notificationService;
		}

		/// <summary>
		/// Computed on each read, so it follows the current REM procedure and Verifit preference.
		/// </summary>
		public override string HelpId => GetHelpId();

		/// <summary>
		/// True unless in-charger fitting is supported and some instrument reports charging; set
		/// only by UpdateToolEnabledBasedOnBatteryChargingState.
		/// </summary>
		public bool ToolEnabled
		{
			get => GetBackingValue<bool>();
			private set => SetBackingValue(value);
		}

		public UICommand ToAcoustics { get; private set; }

		public UICommand ToFeedbackAnalyser { get; private set; }

		public ObservableSideable<HeaderedUIDataItem> FeedbackMeasuredStatus
		{
			get => GetBackingValue<ObservableSideable<HeaderedUIDataItem>>();
			set => SetBackingValue(value);
		}

		public UIDataItem Infographics1 { get; private set; }
		public UIDataItem Infographics2 { get; private set; }
		public UIDataItem Infographics3 { get; private set; }
		public UIDataItem AcousticsHeader { get; private set; }
		public UIDataItem FeedbackAnalyserHeader { get; private set; }

		public override void Initialize()
		{
			base.Initialize();
			// Must exist before UpdateFeedbackMeasuredStatus, which indexes it per side.
			FeedbackMeasuredStatus = new ObservableSideable<HeaderedUIDataItem>();

			UpdateFeedbackMeasuredStatus();
			InitializeInfographics();
			InitializeStepHeaders();

			// The prompt and ToolEnabled are set last, after the display items exist, and are then
			// kept in sync by the event handlers below.
			ShowConnectNotificationIfNeeded();
			UpdateToolEnabledBasedOnBatteryChargingState();
		}

		protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
		{
			base.OnInstrumentSettingsRequerySuggested(e);
			// Only requery events for this view's active fitting session re-evaluate ToolEnabled.
			if (e.FittingSessionId == ActiveFittingSessionId)
			{
				UpdateToolEnabledBasedOnBatteryChargingState();
			}
		}

		protected override void AddCommands()
		{
			base.AddCommands();

			// Both commands delegate to an existing command named "To_" plus the view name;
			// CanExecute is false when that command is not found.
			ToAcoustics = new UICommand(() => TransitionToView(FittingAcousticsViewName), () => CanTransitionToView(FittingAcousticsViewName), () => true) { Id = "AutoFitLaunch.Acoustics", LabelKey = "String.AutoFitLaunch.BeforeMeasurement.Acoustics.Command.Label" };
			ToFeedbackAnalyser = new UICommand(() => TransitionToView(FeedbackManagerViewName), () => CanTransitionToView(FeedbackManagerViewName), () => true) { Id = "AutoFitLaunch.Feedback", LabelKey = "String.AutoFitLaunch.BeforeMeasurement.Feedback.Command.Label" };
		}

		protected override void SubscribeToEvents()
		{
			base.SubscribeToEvents();
			SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
			SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
		}

		public override void CleanupAfterClosing()
		{
			// Closes the connect prompt by its shared token before base cleanup runs.
			notificationService.Value.CloseNotifications(ConnectInstrumentsToken);
			base.CleanupAfterClosing();
		}

		protected override void UnsubscribeFromEvents()
		{
			base.UnsubscribeFromEvents();
			UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
			UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
		}

		private string GetHelpId()
		{
			// The Performance procedure maps to one help topic; for any other procedure, the topic
			// depends on whether Verifit is selected in preferences.
			if (remProcedureProvider.Value.GetRemProcedure() == RemProcedure.Performance)
			{
				return "Help.46_Fitting_REMAutoFit";
			}
			else
			{
				return verifitSupport.Value.IsVerifitSelectedInPreferences(preferenceManager.Value)
					? "Help.59_REMAutoFit_with_VerifitLINK"
					: "Help.65_Fitting_REMAutoFit_Speechmapping";
			}
		}

		private void InitializeStepHeaders()
		{
			AcousticsHeader = new UIDataItem { MarkerKey = "Step.1", GraphicKey = "Acoustics.Icon" };
			FeedbackAnalyserHeader = new UIDataItem { MarkerKey = "Step.2", GraphicKey = "FeedbackAnalyser.Icon" };
		}

		private void InitializeInfographics()
		{
			Infographics1 = new UIDataItem { Id = "Infographics.1", LabelKey = "String.AutoFitLaunch.Infographics.1.Label", GraphicKey = "Infographics.1" };
			Infographics2 = new UIDataItem { Id = "Infographics.2", LabelKey = "String.AutoFitLaunch.Infographics.2.Label", GraphicKey = "Infographics.2" };
			Infographics3 = new UIDataItem { Id = "Infographics.3", LabelKey = "String.AutoFitLaunch.Infographics.3.Label", GraphicKey = "Infographics.3" };
		}

		private void UpdateFeedbackMeasuredStatus()
		{
			// Only available sides get an item; an existing item is reused and only has its
			// delegates replaced, so calling this again creates no duplicates.
			foreach (StrictSide side in selectionSupport.Value.AvailableSides)
			{
				if (FeedbackMeasuredStatus[side] == null)
				{
					FeedbackMeasuredStatus[side] = new HeaderedUIDataItem();
				}

				// The delegates are evaluated when read, so the label reflects the feedback limit
				// source at that moment; the middle delegate always yields null.
				FeedbackMeasuredStatus[side].SetResourceDelegates(GetFeedbackStatusLabel(side), () => null, GetFeedbackStatusHeader(side));
			}
		}

		private Func<string> GetFeedbackStatusHeader(StrictSide side)
		{
			// The side's string form is embedded in the resource key before lookup.
			return () => $"String.Common.SideHeader.{side}.Upper".GetString();
		}

		private Func<string> GetFeedbackStatusLabel(StrictSide side)
		{
			return () =>
			{
				// Always reads Program1 of the current fitting session; the source value's text
				// becomes the resource key suffix.
				var feedbackLimitSource = feedbackLimitManager.Value.GetSource(viewModelSupport.ProvideFittingSession.Value.SessionId, side,
					ProgramSlot.Program1);
				return $"String.AutoFitLaunch.FeedbackAnalysisResults.{feedbackLimitSource}".GetString();
			};
		}

		private IPhoenixCommand GetTransitionToViewCommand(string viewName)
		{
			// For example, "FittingAcoustics" looks up the command "To_FittingAcoustics"; the
			// result may be null.
			return GetCommand($"To_{viewName}");
		}

		private void TransitionToView(string viewName)
		{
			autoFitUsageLogging.Value.LogAutoFitToolRedirect(viewName);
			// The redirect is logged even when no matching command exists, because only Execute is
			// skipped by the null check.
			GetTransitionToViewCommand(viewName)?.Execute(null);
		}

		private bool CanTransitionToView(string viewName)
		{
			// A missing command counts as unavailable, which disables the matching UI command.
			return GetTransitionToViewCommand(viewName)?.CanExecute(null) ?? false;
		}

		/// <summary>
		/// Shows a notification in case both instruments are not connected and prompts to connect.
		/// </summary>
		private void ShowConnectNotificationIfNeeded()
		{
			// The prompt appears only when no side is connected; its Connect action tries to run
			// the "MenuAndToolBar.Connect" command.
			if (!connectedSidesInfo.IsAnySideConnected())
			{
				notificationService.Value.RequestNotification(new Dictionary<string, Action> { { "Connect", () => TryExecuteCommand("MenuAndToolBar.Connect") } },
					"String.Common.Notification.ConnectInstruments.Message", Severity.Info, ConnectInstrumentsToken);
			}
		}

		private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
		{
			// The prompt is closed once any side connects; a disconnect does not reopen it here.
			if (e.IsAnySideConnected())
			{
				notificationService.Value.CloseNotifications(ConnectInstrumentsToken);
			}
		}

		private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
		{
			// Charging changes in other fitting sessions are ignored.
			if (ActiveFittingSessionId.Equals(e.FittingSessionId))
			{
				UpdateToolEnabledBasedOnBatteryChargingState();
			}
		}
		
		private void UpdateToolEnabledBasedOnBatteryChargingState()
		{
			// Without in-charger fitting support, the tool is always enabled.
			if (!EvaluateCondition("IsFittingInTheChargerSupported"))
			{
				ToolEnabled = true;
				return;
			}
			// Disabled if any side reports charging, so {false, true} gives false; an empty result
			// enables the tool.
			ToolEnabled = !batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId).Any(charging => charging);
		}
	}
}
