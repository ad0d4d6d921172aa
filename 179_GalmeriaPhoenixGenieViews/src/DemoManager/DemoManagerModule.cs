/*
 * Registers the demo-manager views and decides when trial-period and DemoFlex notifications are
 * shown. A feature toggle picks one of two view sets, and both sets are registered under the same
 * names. While "QuickToolsView" is active, the override flag
 * ShouldPostponeTrialPeriodNotifications stays true. When that view is deactivated, the flag is
 * cleared and the postponed notifications run. Connect and side-change events count only when they
 * belong to the current fitting session, and a change that leaves no connected sides closes the
 * notifications instead.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
	/// <summary>
	/// Exported as an IPhoenixModule with IsSingleton set, so the module is requested as one shared
	/// instance rather than one per import.
	/// </summary>
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class DemoManagerModule : DemoManagerModuleBase
	{
		/// <summary>
		/// Kept as well as being passed to the base class, because the connect handlers compare
		/// each event's FittingSessionId with fittingSupport.Value.SessionId; the Lazy is first
		/// resolved when such an event arrives.
		/// </summary>
		private readonly Lazy<IFittingSupport> fittingSupport;

		[ImportingConstructor]
		public DemoManagerModule(
			IModuleSupport moduleSupport,
			Lazy<IDemoFlexSupport> demoFlexSupport,
			Lazy<IFittingSupport> fittingSupport,
			Lazy<ISelectionSupport> selectionSupport,
			Lazy<INotificationService> notificationService,
			Lazy<IDateTimeProvider> dateTimeProvider,
			Lazy<IPhoenixStringResolver> phoenixStringResolver,
			Lazy<INotificationTokensProvider> notificationTokensProvider,
			Lazy<IActiveViewProvider> activeViewProvider)
			: base(moduleSupport,
				  demoFlexSupport,
				  fittingSupport,
				  selectionSupport,
				  notificationService,
				  dateTimeProvider,
				  phoenixStringResolver,
				  notificationTokensProvider,
				  activeViewProvider)
		{
			this.fittingSupport = fittingSupport;
		}

		protected override string DefaultTrialPeriodAppliedNotificationViewName => "NotificationViewForDefaultTrialPeriodApplied";

		protected override Severity RemainingTimeNotificationsSeverity => Severity.Info;

		/// <summary>
		/// An auto-property written only by the activation and deactivation handlers below.
		/// </summary>
		protected override bool ShouldPostponeTrialPeriodNotifications { get; set; }

		protected override string DemoManagerViewName => nameof(DemoManagerView);

		protected override void RegisterViews()
		{
			// The toggle is read each time RegisterViews runs, and only one of the two view sets
			// is registered.
			bool useNewDemoManager = IsFeatureEnabled(FeatureName.GenieNX_1574_QuickToolsGridOverhaul);

			if (useNewDemoManager)
			{
				RegisterViewFactory<DemoManagerView, DemoManagerViewModel>(nameof(DemoManagerView), "MainRegion");
				RegisterViewFactory<TrialPeriodViewerView, TrialPeriodViewerViewModel>(nameof(TrialPeriodViewerView), "MainRegion");
				RegisterViewFactory<PricePointChangerView, PricePointChangerViewModel>(nameof(PricePointChangerView), "MainRegion");
				RegisterViewFactory<TrialPeriodEditorView, TrialPeriodEditorViewModel>(nameof(TrialPeriodEditorView), "MainRegion");
				// The wizard goes to the modal dialog region, while the other views go to the main
				// region.
				RegisterViewFactory<DemoFlexWizardView, DemoFlexWizardViewModel>(nameof(DemoFlexWizardView), "ModalDialogRegion");
			}
			else
			{
				// Note: the new views are enabled with a front-end feature toggle, but the obsolete views are also built and work in parallel.
				RegisterViewFactory<DemoManagerOldView, DemoManagerViewModel>(nameof(DemoManagerView), "MainRegion");
				// Each old view is registered under the name of its new counterpart and reuses the
				// same view model type, so navigation by name reaches whichever set the toggle
				// selected.
				RegisterViewFactory<TrialPeriodViewerOldView, TrialPeriodViewerViewModel>(nameof(TrialPeriodViewerView), "MainRegion");
				RegisterViewFactory<PricePointChangerOldView, PricePointChangerViewModel>(nameof(PricePointChangerView), "MainRegion");
				RegisterViewFactory<TrialPeriodEditorOldView, TrialPeriodEditorViewModel>(nameof(TrialPeriodEditorView), "MainRegion");
				RegisterViewFactory<DemoFlexWizardOldView, DemoFlexWizardViewModel>(nameof(DemoFlexWizardView), "ModalDialogRegion");
			}
		}

		protected override void SubscribeToEvents()
		{
			// The base subscriptions are kept; this override only adds the QuickToolsView
			// activation handlers.
			base.SubscribeToEvents();
			this.SubscribeToEvent<AfterNewViewActivated>(OnViewActivation, EventThread.CallerThread);
			this.SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivation, EventThread.CallerThread);
		}

		private void OnViewActivation(AfterNewViewActivated e)
		{
			// This is an exact, case-sensitive match on the view name; activation of any other
			// view leaves the flag unchanged.
			if (e.ViewName == "QuickToolsView")
			{
				ShouldPostponeTrialPeriodNotifications = true;
			}
		}

		private void OnViewDeactivation(ViewDeactivatedEvent e)
		{
			if (e.ViewName == "QuickToolsView")
			{
				// The flag is cleared before ExecutePostponedNotifications runs, so the
				// notifications run while postponement is already off.
				ShouldPostponeTrialPeriodNotifications = false;
				ExecutePostponedNotifications();
			}
		}

		/// <summary>
		/// Subscribes to events that indirectly refer to when instruments are connected in the Genie UI.
		/// </summary>
		protected override void SubscribeToInstrumentsConnectedEvent()
		{
			// Both handlers run on the main thread, unlike the view activation handlers, which run
			// on the caller's thread.
			this.SubscribeToEvent<UiConnectFlowCompletedEvent>(OnUiConnectFlowCompleted, EventThread.MainThread);
			this.SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.MainThread);
		}

		private void OnUiConnectFlowCompleted(UiConnectFlowCompletedEvent e)
		{
			// Events from another fitting session are ignored.
			if (e.FittingSessionId != fittingSupport.Value.SessionId)
			{
				return;
			}

			ExecuteDemoFlexNotifications();
		}

		private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
		{
			if (e.FittingSessionId != fittingSupport.Value.SessionId)
			{
				return;
			}

			// A null or empty side set is treated as a disconnect; any remaining side, for example
			// left only, triggers the notifications again.
			if (e.NewSides.IsNullOrEmpty())
			{
				CloseNotificationsUponDisconnect();
				return;
			}

			ExecuteDemoFlexNotifications();
		}

		protected override void GoToDemoManager()
		{
			// Navigation goes through the command registered as "To_DemoManager", which runs with
			// a null parameter.
			GetCommand("To_DemoManager")
				.Execute(null);
		}
	}
}
