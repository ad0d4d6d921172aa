/*
 * Tracks, per instrument side, whether the side is connected and whether a firmware update is
 * available, and turns that state into a label and an enabled flag for the Quick Tools updater
 * button. Initialize seeds the per-side entries from the current selection and the firmware
 * upgrade information provider. After that, connection events and upgrade availability events,
 * handled on the main thread, keep the entries current. GetInstrumentUpdatePossible is the single
 * decision point: the label, the InstrumentUpdatePossible property and the button's can-execute
 * check all read it, and each handler raises change notifications so that bound views re-read
 * them.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
// using Galmeria.Phoenix.CoreUtilities.Collections.Extensions;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands;
using System;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews.QuickTools.Updater
{
    /// <summary>
    /// View model for the updater on the "Quick tools" screen in Genie.
    /// </summary>
    [Export(typeof(QuickToolsUpdaterViewModel), IsSingleton = false)]
    public class QuickToolsUpdaterViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Shared prefix for the three instrument update state keys below; the warning key instead
        /// comes from the firmware updater's resources.
        /// </summary>
        private const string LabelKeyPrefix = "String.QuickTools.Updater.";

        private const string UpdateAvailableLabelKey = LabelKeyPrefix + "InstrumentUpdate.UpdateAvailable";
        private const string UpToDateLabelKey = LabelKeyPrefix + "InstrumentUpdate.UpToDate";
        private const string InstrumentsNotConnectedLabelKey = LabelKeyPrefix + "InstrumentUpdate.NotConnected";

        private const string OneInstrumentWithUpdateConnectedWarningLabelKey =
            "String.FirmwareUpdater.Warning.AnotherFirmwareUpdateMayBeRequired";

        #region Commands

        /// <summary>
        /// Gets the command that navigates to the "Instrument update" screen where user can update the instrument firmware.
        /// </summary>
        public IUICommand InstrumentUpdaterCommand { get; private set; }

        /// <summary>
        /// Gets the command that launches the accessory updater.
        /// </summary>
        public IUICommand AccessoryUpdaterCommand { get; private set; }

        #endregion

        #region Labels

        /// <summary>
        /// Gets or sets the label for the "Instrument update" screen.
        /// </summary>
        [LanguageChangeAware]
        public UIDataItem InstrumentUpdateLabel
        {
            get { return GetBackingValue<UIDataItem>(); }
            set { SetBackingValue(value); }
        }

        #endregion

        #region Bound properties

        /// <summary>
        /// Gets information on instrument and accessory updates.
        /// </summary>
        public ObservableSideable<QuickToolsUpdateInformation> UpdatesInformation
        {
            get { return GetBackingValue<ObservableSideable<QuickToolsUpdateInformation>>(); }
            set { SetBackingValue(value); }
        }
        #endregion

        /// <summary>
        /// Gets whether the instrument updater can be executed, at least one instrument is connected, and either all
        /// connected instruments have an update or a single side can be updated.
        /// Returns null when there's at least one connected instrument whose update availability is not yet known.
        /// </summary>
        public bool? InstrumentUpdatePossible
        {
            // Recomputed on every read, so it reflects UpdatesInformation as soon as a handler
            // changes it; the handlers raise this property name so that bindings pick up the new
            // value.
            get { return GetInstrumentUpdatePossible(); }
        }

        /// <summary>
        /// Dependencies are held lazily and are resolved through Value only when a method first
        /// needs them.
        /// </summary>
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFirmwareUpgradeInformationProvider> firmwareUpgradeInformationProvider;
        private readonly Lazy<IHattoriIntegration> hattoriIntegration;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        /// <summary>
        /// Named commands obtained from the base class. The instrument one is used only as a
        /// can-execute gate in GetInstrumentUpdatePossible, while the accessory one is wrapped
        /// directly.
        /// </summary>
        private IPhoenixCommand toInstrumentUpdaterCommand;
        private IPhoenixCommand toAccessoryUpdaterCommand;

        #region constructors

        [ImportingConstructor]
        public QuickToolsUpdaterViewModel(IViewModelSupport viewModelSupport, Lazy<IViewController> viewController, Lazy<ISelectionSupport> selectionSupport, Lazy<IFirmwareUpgradeInformationProvider> firmwareUpgradeInformationProvider, Lazy<IHattoriIntegration> hattoriIntegration, Lazy<IKnowConnectedSides> connectedSidesInfo)
            : base(viewModelSupport)
        {
            this.selectionSupport = selectionSupport;
            this.viewController = viewController;
            this.firmwareUpgradeInformationProvider = firmwareUpgradeInformationProvider;
            this.hattoriIntegration = hattoriIntegration;
            this.connectedSidesInfo = connectedSidesInfo;
        }

        #endregion

        /// <summary>
        /// Initializes the labels, information, controls, and other necessities for the view mode.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeInstrumentUpdateLabel();
            InitializeUpdatesInformation();
        }

        private void InitializeInstrumentUpdateLabel()
        {
            InstrumentUpdateLabel = new UIDataItem();
            // The label text comes from GetInstrumentUpdateLabel through a delegate rather than
            // from a fixed key, so it can change with connection and update state.
            InstrumentUpdateLabel.SetResourceLabelDelegate(GetInstrumentUpdateLabel);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            toInstrumentUpdaterCommand = GetCommand("To_InstrumentUpdater");
            toAccessoryUpdaterCommand = GetCommand("Launch_AccessoryUpdater");

            // Executing activates the firmware upgrade view directly; enabling follows
            // InstrumentUpdatePossible, and an unknown (null) result counts as disabled.
            InstrumentUpdaterCommand = new UICommand(
                () =>
                    {
                        viewController.Value.ActivateView("FirmwareUpgradeView");
                    },
                () => InstrumentUpdatePossible ?? false)
                                           {
                                               LabelKey = "String.QuickTools.Updater.InstrumentUpdate.Button",
                                           };

            AccessoryUpdaterCommand = new UICommand(toAccessoryUpdaterCommand)
                {
                    LabelKey = "String.QuickTools.Updater.AccessoryUpdate.Button",
                };
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Both handlers run on the main thread because they write bound state and raise
            // property changes.
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.MainThread);
            SubscribeToEvent<FirmwareUpgradeAvailabilityChangedEvent>(OnFirmwareUpgradeAvailabilityChanged, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            // Removes exactly the two handlers that SubscribeToEvents added.
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<FirmwareUpgradeAvailabilityChangedEvent>(OnFirmwareUpgradeAvailabilityChanged);
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // A newly connected side has its update availability reset to unknown. This makes
            // InstrumentUpdatePossible null and the label empty until an availability event for
            // that side arrives.
            foreach (var side in e.NewlyConnectedSides())
            {
                UpdatesInformation[side].IsConnected = true;
                UpdatesInformation[side].UpdateAvailable = null;
            }

            // A disconnected side is set to no update (false, not unknown), so stale availability
            // is not carried over; availability events for it are ignored while it stays
            // disconnected.
            foreach (var side in e.NewlyDisconnectedSides())
            {
                UpdatesInformation[side].IsConnected = false;
                UpdatesInformation[side].UpdateAvailable = false;
            }

            // Both names are raised together because the label is derived from
            // InstrumentUpdatePossible.
            RaisePropertyChanged("InstrumentUpdateLabel");
            RaisePropertyChanged("InstrumentUpdatePossible");
        }

        private void OnFirmwareUpgradeAvailabilityChanged(FirmwareUpgradeAvailabilityChangedEvent e)
        {
            // Availability events for any fitting session other than the active one are ignored.
            if (ActiveFittingSessionId != e.FittingSessionId)
            {
                return;
            }

            // Only connected sides take the new availability, so a disconnected side stays at
            // false.
            if (UpdatesInformation[e.Side].IsConnected)
            {
                UpdatesInformation[e.Side].UpdateAvailable = e.PackageAvailable;

                RaisePropertyChanged("InstrumentUpdateLabel");
                RaisePropertyChanged("InstrumentUpdatePossible");

                // Refresh lets the button re-evaluate its can-execute delegate against the new
                // availability.
                InstrumentUpdaterCommand.Refresh();
            }
        }

        private void InitializeUpdatesInformation()
        {
            // Entries are created for each side of the selected instruments, whether connected or
            // not. IsConnected comes from the connected-sides set, and UpdateAvailable comes from
            // the provider's release package details for the active fitting session.
            var instruments = selectionSupport.Value.Instruments;
            UpdatesInformation = new ObservableSideable<QuickToolsUpdateInformation>();

            // Only sides present at initialization get entries here; those already connected are
            // marked so, since no connection event will arrive for them.
            foreach (var connectedSide in instruments.Sides)
            {
                var firmwareReleasePackageInformation = firmwareUpgradeInformationProvider.Value.GetReleasePackageDetails(ActiveFittingSessionId, connectedSide);
                UpdatesInformation[connectedSide] = new QuickToolsUpdateInformation
                    {
                        IsConnected = connectedSidesInfo.Value.ConnectedSides.Contains(connectedSide),
                        UpdateAvailable = firmwareReleasePackageInformation.PackageAvailable,
                    };
            }
        }

        private string GetInstrumentUpdateLabel()
        {
            // The not-connected text is checked before the unknown case. For example, when both
            // sides are disconnected the not-connected label is shown.
            if (!UpdatesInformation.Any(x => x.IsConnected))
            {
                return GetLocalizedString(InstrumentsNotConnectedLabelKey);
            }

            var updatePossible = InstrumentUpdatePossible;
            if (!updatePossible.HasValue)
            {
                // A connected side still has unknown availability, so no text is shown yet.
                return null;
            }

            // An update is possible while some tracked side is disconnected. For example, left
            // connected with an update and right present but disconnected gives the warning that
            // another update may be needed.
            if (updatePossible.Value && !UpdatesInformation.All(x => x.IsConnected))
            {
                return GetLocalizedString(OneInstrumentWithUpdateConnectedWarningLabelKey);
            }

            // Any false result shows the up-to-date text, including one caused by the command gate
            // or the one-side rule rather than by no update being available.
            if (!updatePossible.Value)
            {
                return GetLocalizedString(UpToDateLabelKey);
            }

            return GetLocalizedString(UpdateAvailableLabelKey);
        }

        private bool? GetInstrumentUpdatePossible()
        {
            // One connected side with unknown availability makes the whole answer unknown,
            // whatever the other side reports.
            if (UpdatesInformation.Any(x => x.IsConnected && x.UpdateAvailable == null))
            {
                return null;
            }

            // Requires the named command to be executable and at least one side to be connected.
            // It also requires either every connected side to have an update, or at least one
            // connected side to have one when only one side may be updated. Example: left has an
            // update and right is connected without one, so the first alternative fails and the
            // result rests on CanUpdateOnlyOneSide().
            var canUpdate = toInstrumentUpdaterCommand.CanExecute(null) &&
                            UpdatesInformation.Any(x => x.IsConnected) &&
                            (UpdatesInformation.Where(x => x.IsConnected).All(x => x.UpdateAvailable ?? false) ||
                             (UpdatesInformation.Any(x => x.IsConnected && (x.UpdateAvailable ?? false)) &&
                              hattoriIntegration.Value.CanUpdateOnlyOneSide()));

            return canUpdate;
        }
    }
}
