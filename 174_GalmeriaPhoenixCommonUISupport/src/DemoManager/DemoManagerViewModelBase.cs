/*
 * Runs a demo manager screen for the left and right instruments of the active fitting session.
 * Initialize reads the current selection into Left and Right, shows a remote-session warning at
 * most once, and records for each side whether CROS is selected. Main-thread handlers for
 * connection, selection and instrument activation refresh the sides and rebuild the panels. The
 * selection handler first writes the recorded CROS state back to the session. LoadPanels decides
 * which of the two named panels to build, and closing the screen closes notifications under two
 * tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
// using Prism.Commands;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Events;
using BusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    [Export(typeof(DemoManagerViewModelBase), IsSingleton = false)]
    public class DemoManagerViewModelBase : ViewCollectionViewModelBase
    {
        /// <summary>
        /// Set once the remote-session warning has been requested, so later state changes do not
        /// request it again. Initialize resets it to false, so each initialization can show the
        /// warning once more.
        /// </summary>
        private bool remoteFittingReadOnlyStateBannerAlreadyShown;

        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;
        private readonly Lazy<ICROSSupport> crosSupport;
        /// <summary>
        /// Supplies the current instrument pair that Initialize, LoadPanels and the connection and
        /// selection handlers read. Derived classes can also reach it.
        /// </summary>
        protected readonly Lazy<ISelectionSupport> SelectionSupport;

        public DemoManagerTransferKeys TransferKeys { get; } = new DemoManagerTransferKeys();

        public override string HelpId => "Help.9_DemoFlex";

        public IUICommand ApplyCommand { get; private set; }

        public DemoManagerInfo Left
        {
            get => GetBackingValue<DemoManagerInfo>();
            set => SetBackingValue(value);
        }

        public DemoManagerInfo Right
        {
            get => GetBackingValue<DemoManagerInfo>();
            set => SetBackingValue(value);
        }

        public bool PricePointSelectorVisible
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Finds a loaded panel by its view name. It is null when Panels holds no view with that
        /// name, as happens when LoadPanels skips the panel or loads nothing.
        /// </summary>
        public PhoenixViewBase PricePointChangerPanel => Panels.FirstOrDefault(x => x.Name == pricePointChangerViewName);

        public PhoenixViewBase TrialPeriodEditorPanel => Panels.FirstOrDefault(x => x.Name == trialPeriodEditorViewName);

        private const string pricePointChangerViewName = "PricePointChangerView";
        private const string trialPeriodEditorViewName = "TrialPeriodEditorView";

        /// <summary>
        /// Candidate panel names in load order. LoadPanels filters the price point changer out of
        /// this array when the selector is hidden.
        /// </summary>
        private readonly string[] panels = new[]
        {
            pricePointChangerViewName,
            trialPeriodEditorViewName
        };
        /// <summary>
        /// Per-side CROS state taken in Initialize. Every selection change for the active session
        /// writes it back as CROS reception.
        /// </summary>
        private readonly Sideable<bool> isCrosSelected = new Sideable<bool>();

        [ImportingConstructor]
        public DemoManagerViewModelBase(Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<INotificationService> notificationService,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IDemoFlexSupport> demoFlexSupport,
            Lazy<INotificationTokensProvider> notificationTokensProvider,
            Lazy<ICROSSupport> crosSupport) : base(viewFactoryCatalog, viewModelSupport)
        {
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.notificationService = notificationService;
            SelectionSupport = selectionSupport;
            this.demoFlexSupport = demoFlexSupport;
            this.notificationTokensProvider = notificationTokensProvider;
            this.crosSupport = crosSupport;
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged, EventThread.MainThread);
            SubscribeToEvent<BusinessTierFacade.ConnectCompletedEvent>(OnCompletedConnection, EventThread.MainThread);
            SubscribeToEvent<BusinessTierFacade.SelectionChangedEvent>(OnSelectionChanged, EventThread.MainThread);
            SubscribeToEvent<InstrumentActivationEvent>(OnInstrumentActivation, EventThread.MainThread);
        }

        /// <summary>
        /// These calls name the same handlers that SubscribeToEvents added, so each subscription is
        /// removed.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
            UnsubscribeFromEvent<BusinessTierFacade.ConnectCompletedEvent>(OnCompletedConnection);
            UnsubscribeFromEvent<BusinessTierFacade.SelectionChangedEvent>(OnSelectionChanged);
            UnsubscribeFromEvent<InstrumentActivationEvent>(OnInstrumentActivation);
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            ShowRemoteFittingSettingsReadOnlyBannerIfNeeded();
        }

        /// <summary>
        /// Connections for other fitting sessions are ignored. For the active session, it reloads
        /// Left and Right before rebuilding, because LoadPanels chooses panels from the same
        /// selection.
        /// </summary>
        private void OnCompletedConnection(BusinessTierFacade.ConnectCompletedEvent e)
        {
            if (ActiveFittingSessionId != e.FittingSessionId)
            {
                return;
            }

            var instruments = SelectionSupport.Value.Instruments;
            UpdateInstruments(instruments);
            UpdatePanels();
        }

        private void OnSelectionChanged(BusinessTierFacade.SelectionChangedEvent e)
        {
            if (ActiveFittingSessionId != e.FittingSessionId)
            {
                return;
            }

            // The CROS state captured in Initialize is applied to both sides before refreshing.
            // This handler does not retake the snapshot, so every selection change reapplies the
            // values recorded at initialization.
            crosSupport.Value.SetCROSReception(e.FittingSessionId, StrictSide.Left, isCrosSelected.Left);
            crosSupport.Value.SetCROSReception(e.FittingSessionId, StrictSide.Right, isCrosSelected.Right);
            var instruments = SelectionSupport.Value.Instruments;
            UpdateInstruments(instruments);
            UpdatePanels();
        }

        /// <summary>
        /// Activation events are not filtered by session. They rebuild the panels but leave Left
        /// and Right as they are.
        /// </summary>
        private void OnInstrumentActivation(InstrumentActivationEvent e)
        {
            UpdatePanels();
        }

        /// <summary>
        /// With no instrument selected, it returns an empty list and PricePointSelectorVisible
        /// keeps its earlier value. Otherwise it stores the selector decision and loads both
        /// panels, or only the trial period editor when the selector is hidden.
        /// </summary>
        protected override IList<PhoenixViewBase> LoadPanels()
        {
            var instruments = SelectionSupport.Value.Instruments;
            if (!instruments.HasAny)
            {
                return new List<PhoenixViewBase>();
            }

            PricePointSelectorVisible = ShouldDisplayPricePointSelector(instruments);

            if (!PricePointSelectorVisible)
            {
                return LoadPanelsByName(panels.Where(x => x != pricePointChangerViewName));
            }

            return LoadPanelsByName(panels);
        }

        private void UpdatePanels()
        {
            // The panels are rebuilt first, so the change notifications that follow lead bindings
            // to read the new Panels.
            ReinitializePanels();
            RaisePropertyChanged(nameof(PricePointChangerPanel));
            RaisePropertyChanged(nameof(TrialPeriodEditorPanel));
        }

        public override void Initialize()
        {
            base.Initialize();

            // The flag is cleared before the banner check, and the CROS snapshot is taken last
            // from the active session.
            remoteFittingReadOnlyStateBannerAlreadyShown = false;
            var instruments = SelectionSupport.Value.Instruments;
            UpdateInstruments(instruments);
            ShowRemoteFittingSettingsReadOnlyBannerIfNeeded();
            CreateCrosSnapshot();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Notifications are closed by token. This includes the remote-session warning
            // requested under DemoManagerRemoteSetting.
            notificationService.Value.CloseNotifications(notificationTokensProvider.Value.TrialPeriodEndedToken);
            notificationService.Value.CloseNotifications(notificationTokensProvider.Value.DemoManagerRemoteSetting);
        }

        private void CreateCrosSnapshot()
        {
            // Each side is read for ActiveFittingSessionId as it stands at this call.
            isCrosSelected.Left = crosSupport.Value.IsCrosSelectedAndCrosMode(ActiveFittingSessionId, StrictSide.Left);
            isCrosSelected.Right = crosSupport.Value.IsCrosSelectedAndCrosMode(ActiveFittingSessionId, StrictSide.Right);
        }

        private void UpdateInstruments(ObservableSideable<InstrumentKey> selection)
        {
            // A side with no instrument becomes null. Otherwise a new DemoManagerInfo is built for
            // that side, replacing the earlier one even if the instrument has not changed.
            Left = selection.Left != null ? new DemoManagerInfo(StrictSide.Left, selection.Left) : null;
            Right = selection.Right != null ? new DemoManagerInfo(StrictSide.Right, selection.Right) : null;
        }

        private void ShowRemoteFittingSettingsReadOnlyBannerIfNeeded()
        {
            if (remoteFittingReadOnlyStateBannerAlreadyShown)
            {
                return;
            }
            // Warns when a visit has started or the remote assistance state is anything but off.
            // The flag is set only after a request, so while the state stays off each later change
            // checks again.
            if (remoteAssistanceStatus.Value.IsVisitStarted || !remoteAssistanceStatus.Value.IsOff)
            {
                notificationService.Value.RequestNotification(null, "String.DemoManager.Notification.RemoteSession.SettingsCannotBeChanged", Severity.Warning, notificationTokensProvider.Value.DemoManagerRemoteSetting);
                remoteFittingReadOnlyStateBannerAlreadyShown = true;
            }
        }

        /// <summary>
        /// Hides the selector when both sides hold instruments but at most one is a DemoFlex
        /// instrument, or when the active session offers one price point or none. For example, two
        /// instruments with one DemoFlex return false at the first check. A single instrument skips
        /// that check, and three available price points then give true.
        /// </summary>
        private bool ShouldDisplayPricePointSelector(ObservableSideable<InstrumentKey> selection)
        {
            if (selection.HasBoth)
            {
                if (selection.Count(x => x.IsDemoFlexInstrument) <= 1)
                {
                    return false;
                }
            }

            // Count() enumerates the available price points on every call.
            if (demoFlexSupport.Value.GetAvailablePricePoints(ActiveFittingSessionId).Count() <= 1)
            {
                return false;
            }

            return true;
        }
    }
}
