/*
 * Drives the demo manager view and keeps IsAvailable true only while the current instrument
 * selection holds at least one DemoFlex instrument. Availability is computed once at Initialize.
 * It is recomputed on connect completion and on selection changes, but only for events from the
 * active fitting session. When detected instruments are applied, the first instrument's family is
 * stored as the default family, and then the connect command runs. Closing unregisters the
 * force-update condition.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
	/// <summary>
	/// IsSingleton is false, so each import asks for a new view model.
	/// </summary>
	[Export(typeof(DemoManagerViewModel), IsSingleton = false)]
	public class DemoManagerViewModel : DemoManagerViewModelBase
	{
		private readonly Lazy<IDemoFlexForceUpdateRequestedCondition> demoFlexForceUpdateRequestedCondition;
		private readonly Lazy<IPreferenceManager> preferenceManager;

		[ImportingConstructor]
		public DemoManagerViewModel(
			Lazy<IViewFactoryCatalog> viewFactoryCatalog,
			IViewModelSupport viewModelSupport,
			Lazy<IFittingSupport> fittingSupport,
			Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
			Lazy<INotificationService> notificationService,
			Lazy<INotificationTokensProvider> notificationTokensProvider,
			Lazy<ISelectionSupport> selectionSupport,
			Lazy<IDemoFlexSupport> demoFlexSupport,
			Lazy<IDemoFlexForceUpdateRequestedCondition> demoFlexForceUpdateRequestedCondition,
			Lazy<IPreferenceManager> preferenceManager,
			Lazy<ICROSSupport> crosSupport)
			: base(
				  viewFactoryCatalog,
				  viewModelSupport,
				  fittingSupport,
				  remoteAssistanceStatus,
				  notificationService,
				  selectionSupport,
				  demoFlexSupport,
				  notificationTokensProvider,
				  crosSupport)
		{
			this.demoFlexForceUpdateRequestedCondition = demoFlexForceUpdateRequestedCondition;
			this.preferenceManager = preferenceManager;
		}

		public bool IsAvailable
		{
			get => GetBackingValue<bool>();
			set => SetBackingValue(value);
		}

		protected override void SubscribeToEvents()
		{
			base.SubscribeToEvents();
			this.SubscribeToEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments, EventThread.MainThread);
			this.SubscribeToEvent<ConnectCompletedEvent>(OnCompletedConnection, EventThread.MainThread);
			this.SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged, EventThread.MainThread);
		}

		/// <summary>
		/// These mirror the three subscriptions added in SubscribeToEvents, so that nothing stays
		/// subscribed after closing.
		/// </summary>
		protected override void UnsubscribeFromEvents()
		{
			base.UnsubscribeFromEvents();
			UnsubscribeFromEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments);
			UnsubscribeFromEvent<ConnectCompletedEvent>(OnCompletedConnection);
			UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);
		}

		public override void Initialize()
		{
			base.Initialize();
			// The selection is evaluated here because the connect and selection events only arrive
			// later, and without this IsAvailable would keep its default of false.
			ObservableSideable<InstrumentKey> selection = SelectionSupport.Value.Instruments;
			UpdateToolAvailability(selection);
		}

		public override void CleanupAfterClosing()
		{
			base.CleanupAfterClosing();
			// The base cleanup runs first, and then the force-update condition is unregistered.
			demoFlexForceUpdateRequestedCondition.Value.Unregister();
		}

		private void OnApplyingDetectedInstruments(ApplyingDetectedInstrumentsEvent e)
		{
			// Only the first detected instrument is used; if none was detected, null is written as
			// the default family.
			InstrumentKey detectedInstrument = e.DetectedInstruments.AsEnumerable().FirstOrDefault();
			preferenceManager.Value.SetPreference(InstrumentSelectionPreferencePaths.DefaultFamilyPath, detectedInstrument?.Family);
			// The default family preference is written before the command is executed.
			GetCommand("ConnectToDetectedInstruments")
				.Execute(null);
		}

		private void OnCompletedConnection(ConnectCompletedEvent e)
		{
			// Events for any other fitting session are ignored.
			if (ActiveFittingSessionId != e.FittingSessionId)
			{
				return;
			}
			ObservableSideable<InstrumentKey> selection = SelectionSupport.Value.Instruments;
			UpdateToolAvailability(selection);
		}

		private void OnSelectionChanged(SelectionChangedEvent e)
		{
			if (ActiveFittingSessionId != e.FittingSessionId)
			{
				return;
			}
			ObservableSideable<InstrumentKey> selection = SelectionSupport.Value.Instruments;
			UpdateToolAvailability(selection);
		}

		private void UpdateToolAvailability(ObservableSideable<InstrumentKey> selection)
		{
			// The checks short-circuit: a null or empty selection gives false, and a selection
			// with a DemoFlex instrument on the left side only gives true.
			IsAvailable = selection != null
				&& selection.HasAny
				&& selection.Any(x => x.IsDemoFlexInstrument);
		}
	}
}
