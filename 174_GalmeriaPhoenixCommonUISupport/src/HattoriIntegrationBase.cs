/*
 * Base for a menu/toolbar module that opens firmware-upgrade and demo views and tracks, per ear
 * side, whether a firmware package is available. Initialize runs four virtual hooks in a fixed
 * order, and derived classes fill them in. Events update the per-side availability flags and the
 * one-side flag. IsUpdateAvailable reads those flags together with ConnectedSides. Before an
 * instrument upgrade, CloseTransitionBlockingViews closes the listed views that sit on the active
 * view stack. The lazy service fields are not assigned in this class, so a derived class must set
 * them before the methods that use them run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
// using Galmeria.Phoenix.Core;

// ReSharper disable PossibleMultipleEnumeration
namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract class HattoriIntegrationBase : MenuAndToolBarCommandModule
    {
        /// <summary>
        /// Not assigned here; HandleFirmwareUpgradeAvailable reads it, so a derived class must set
        /// it first.
        /// </summary>
        protected Lazy<IInstrumentSelectionManager> InstrumentSelectionManager;

        protected Lazy<IPreferenceManager> PreferenceManager { get; private set; }

        protected Lazy<IRemoteAssistanceStatus> RemoteAssistanceStatus { get; private set; }

        protected Lazy<IFirmwareUpgradeInformationProvider> FirmwareUpgradeInformationProvider;
        protected Lazy<IViewController> ViewController;
        protected Lazy<ITemporarySessionManager> TemporarySessionManager;
        protected Lazy<INavigationControl> NavigationControl;
        protected Lazy<IActiveViewProvider> ActiveViewProvider;

        public const string HiFirmwareUpgradeView = "HiFirmwareUpgradeView";
        public const string DemoFlexWizardView = "DemoFlexWizardView";
        public const string DemoManagerView = "DemoManagerView";
        public const string InstrumentUpgradeView = "FirmwareUpgradeView";
        public const string AccessoryUpgradeView = "AccessoryUpgradeView";
        protected const string ReleaseNotesView = "ReleaseNotesView";
        protected const string TvAdapterFirmwareUpgradeView = "TvAdapterFirmwareUpgradeView";
        protected const string ConnectClipFirmwareUpgradeView = "ConnectClipFirmwareUpgradeView";
        /// <summary>
        /// The two accessory upgrade view names, exposed publicly so other code can recognise them.
        /// </summary>
        public static readonly string[] AccessoryUpdateViews = [TvAdapterFirmwareUpgradeView, ConnectClipFirmwareUpgradeView];
        /// <summary>
        /// Starts empty, and while it stays empty IsUpdateAvailable returns false.
        /// </summary>
        protected StrictSide[] ConnectedSides = [];
        /// <summary>
        /// HandleFirmwareUpgradeAvailable sets this to true but never back to false.
        /// </summary>
        protected bool OneSideUpdatePossible;

        /// <summary>
        /// Per-side flag set by availability events and cleared when a package-removed event
        /// arrives.
        /// </summary>
        protected readonly Sideable<bool> FirmwareUpgradeAvailable = new();

        protected Galmeria.Phoenix.CommonUI.UICommand LaunchHattoriCommand;
        protected Galmeria.Phoenix.CommonUI.UICommand LaunchAccessoryUpdaterCommand;

        protected HattoriIntegrationBase(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> menuAndToolBarCommandManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IPreferenceManager> preferenceManager,
            ILogging logging = null)
            : base(viewController, menuAndToolBarCommandManager, fittingSupport, selectionSupport, moduleSupport, logging)
        {
            RemoteAssistanceStatus = remoteAssistanceStatus;
            PreferenceManager = preferenceManager;
        }

        /// <summary>
        /// The order is fixed: upgrader and demo wizard setup run before views are registered, and
        /// event subscription comes last.
        /// </summary>
        public override void Initialize()
        {
            InitializeFirmwareUpgrader();
            InitializeDemoFlexWizard();
            RegisterViews();
            SubscribeToEvents();
        }

        protected virtual void RegisterViews()
        {
        }

        protected virtual void InitializeFirmwareUpgrader()
        {
        }

        protected virtual void InitializeDemoFlexWizard()
        {
        }

        /// <summary>
        /// The Where below reads this property once for every active view.
        /// </summary>
        protected abstract string[] ViewsToCloseBeforeInstrumentUpgrade { get; }

        /// <summary>
        /// Walks the blocking views in active-stack order and stops at the first view that refuses
        /// to close, returning false. Views closed before that point stay closed. A view model that
        /// is neither deferred-closeable nor a PhoenixViewModelBase is logged and also counts as a
        /// failure.
        /// </summary>
        protected async Task<bool> CloseTransitionBlockingViews()
        {
            IView[] activeViews = ActiveViewProvider.Value.GetActiveViewStack();
            IView[] blockingViews = activeViews
                .Where(view => ViewsToCloseBeforeInstrumentUpgrade.Contains(view.Name))
                .ToArray();

            foreach (IView blockingView in blockingViews)
            {
                IViewModel viewModel = blockingView.ViewModel;

                // The view-level CanClose check runs before any close attempt on the view model.
                if (blockingView is PhoenixViewBase phoenixViewBase && !phoenixViewBase.CanClose(null))
                {
                    return false;
                }

                bool hasClosedSuccesfuly = false;
                if (viewModel is IDeferredCloseable deferredCloseable)
                {
                    hasClosedSuccesfuly = await deferredCloseable.TryCloseAsync();
                }
                else if (viewModel is PhoenixViewModelBase phoenixViewModelBase)
                {
                    hasClosedSuccesfuly = phoenixViewModelBase.TryClose();
                }
                else
                {
                    this.Log().Error("Not possible to determine if blocking views ViewModel can be closed");
                }
                if (!hasClosedSuccesfuly)
                {
                    return false;
                }
            }
            return true;
        }

        protected virtual void SubscribeToEvents()
        {
            SubscribeToEvent<FirmwareUpgradePackageRemovedEvent>(OnFirmwareUpgradePackageRemovedEvent, EventThread.GuiThread);
        }

        /// <summary>
        /// Example: with sides Left and Right connected, Left available and Right not, the result
        /// is false unless OneSideUpdatePossible is set.
        /// </summary>
        protected virtual bool IsUpdateAvailable()
        {
            return ConnectedSides.Any() &&
                   (ConnectedSides.All(s => FirmwareUpgradeAvailable.Value(s)) || OneSideUpdatePossible);
        }

        /// <summary>
        /// An available package is recorded only when its serial number matches the instrument on
        /// that side in the snapshot owned by the medium-connection session. If the serials differ,
        /// the existing flag is left unchanged. An unavailable package always clears the flag.
        /// </summary>
        protected void HandleFirmwareUpgradeAvailable(FirmwareUpgradeAvailabilityChangedEvent e)
        {
            var instruments = InstrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(TemporarySessionManager.Value.SessionThatOwnsMediumConnection);

            if (e.PackageAvailable)
            {
                var instrument = instruments.Value(e.Side);

                if (instrument?.SerialNumber == e.SerialNumber)
                {
                    FirmwareUpgradeAvailable.Assign(e.Side, true);
                }
            }
            else
            {
                FirmwareUpgradeAvailable.Assign(e.Side, false);
            }

            if (e.OneSideUpdatePossible)
            {
                OneSideUpdatePossible = true;
            }
        }

        protected bool IsRemoteFittingEnabled()
        {
            // True while a visit has started, or whenever remote assistance is in any state other
            // than off.
            return RemoteAssistanceStatus.Value.IsVisitStarted || !RemoteAssistanceStatus.Value.IsOff;
        }

        protected bool IsOfflinePreferredUpdateModeSelected()
        {
             return PreferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode) == UpdateMode.Offline;
        }

        private void OnFirmwareUpgradePackageRemovedEvent(FirmwareUpgradePackageRemovedEvent e)
        {
            FirmwareUpgradeAvailable.Assign(e.Side, false);
        }
    }
}
