/*
 * Decides when to open the firmware upgrade modal dialog, based on which communication mediums
 * report that they need a firmware upgrade. Initialize registers the dialog's view and view model
 * in "ModalDialogRegion" and subscribes three handlers. Two of them track detection start and
 * completion in isDetectionInProgress. The third filters the available mediums and, when nothing
 * blocks it, queues activation of the dialog. It passes a tuple of the device list and the
 * detection flag, which the dialog's Initialize unpacks. The dialog is not opened when the
 * suppress preference is true, when the "IsTelririaProgrammerInOffsiteSession" condition holds,
 * when the dialog is already the active view, or when the preferences view is showing the
 * communication medium panel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Threading;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.GenieViews.CommunicationMediumPreferences;

namespace Galmeria.Phoenix.GenieViews.CommunicationDeviceFirmwareUpgrade
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class CommunicationDeviceFirmwareUpgradeModule : Module, ILoggable
    {
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IActiveViewProvider> activeViewProvider;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
        /// <summary>
        /// Same category and element as the path the dialog's view model writes when its suppress
        /// command runs, so the two must stay identical for the checkbox to take effect here.
        /// </summary>
        private readonly PreferencePath suppressFirmwareUpgradePath = new PreferencePath { Category = "CommunicationMedium", Element = "SuppressFirmwareUpgradeDialog" };

        /// <summary>
        /// Set only when a detection starts while selectable devices exist, and cleared when any
        /// detection completes; its value goes to the dialog as the second tuple item.
        /// </summary>
        private bool isDetectionInProgress;
        private readonly Lazy<ILogging<CommunicationDeviceFirmwareUpgradeModule>> logging;

        public ILogging Logging =>
            logging?.Value;

        [ImportingConstructor]
        public CommunicationDeviceFirmwareUpgradeModule(
            Lazy<IViewController> viewController,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            Lazy<IActiveViewProvider> activeViewProvider,
            Lazy<IPreferenceManager> preferenceManager,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<CommunicationDeviceFirmwareUpgradeModule>> logging = null)
            : base(moduleSupport)
        {
            this.logging = logging;
            this.viewController = viewController;
            this.communicationDevicesProvider = communicationDevicesProvider;
            this.activeViewProvider = activeViewProvider;
            this.preferenceManager = preferenceManager!;
        }

        public override void Initialize()
        {
            RegisterViewFactory<CommunicationDeviceFirmwareUpgradeView, CommunicationDeviceFirmwareUpgradeViewModel>(
                "CommunicationDeviceFirmwareUpgradeView",
                "ModalDialogRegion");

            // All three handlers are requested on the main thread, so the flag is written and read
            // from the same thread as the view activation.
            SubscribeToEvent<DetectionStartedEvent>(OnDetectionStartedEvent, EventThread.MainThread);
            SubscribeToEvent<DetectionCompletedEvent>(OnDetectionCompletedEvent, EventThread.MainThread);
            SubscribeToEvent<AvailableCommunicationMediumsChangedEvent>(OnAvailableCommunicationMediumsChanged, EventThread.MainThread);
        }

        private void OnDetectionStartedEvent(DetectionStartedEvent e)
        {
            // The "== true" comparison turns a null provider value into false, and so does an
            // empty device list; in both cases the flag keeps its previous value.
            if (communicationDevicesProvider.Value?.SelectableCommunicationDevices.Any() == true)
            {
                isDetectionInProgress = true;
            }
        }

        private void OnDetectionCompletedEvent(DetectionCompletedEvent e)
        {
            // Cleared unconditionally, even when the start handler left it unset.
            isDetectionInProgress = false;
        }

        private void OnAvailableCommunicationMediumsChanged(AvailableCommunicationMediumsChangedEvent e)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", "AvailableCommunicationMediumsChangedEvent+CommunicationDeviceFirmwareUpgradeModule"))
            {
                // Exits before any other work when there is nothing to inspect or the user has
                // suppressed the dialog; a null array and an empty array are treated alike.
                if (e.AvailableCommunicationMediums == null || e.AvailableCommunicationMediums.Length == 0 || IsFirmwareUpgradeDialogSuppressed())
                {
                    return;
                }

                var programSupportActet = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
                // Deferred LINQ query over the event's array: a null FirmwareUpgradeNeeded counts
                // as not needed. The query is evaluated by Any() below and again wherever the
                // dialog enumerates it.
                var devicesToUpgrade = e.AvailableCommunicationMediums.Where(c => c.FirmwareUpgradeNeeded.HasValue && c.FirmwareUpgradeNeeded.Value);

                var presentedView = activeViewProvider?.Value?.ActiveView?.ViewModel;

                // All four must hold: no offsite session, at least one device to upgrade, the
                // dialog not already shown, and the preferences view not already on the
                // communication medium panel, which the dialog's Ok opens.
                if (!programSupportActet &&
                    devicesToUpgrade.Any() &&
                    presentedView?.GetType() != typeof(CommunicationDeviceFirmwareUpgradeViewModel) &&
                    !(presentedView?.GetType() == typeof(PreferencesViewModel) && ((PreferencesViewModel)presentedView).SelectedPanel.GetType() == typeof(CommunicationMediumPreferencesView)))
                {
                    // The tuple is built inside the lambda, so isDetectionInProgress is read when
                    // the queued call runs, not when it is queued; a completion handled in between
                    // is reflected in the state.
                    base.BeginInvoke(() => viewController.Value.ActivateView(
                        "CommunicationDeviceFirmwareUpgradeView", null, (devicesToUpgrade, isDetectionInProgress)), DispatcherPriority.Normal);
                }
            }
        }

        /// <summary>
        /// Method to check the preference flag for suppressing the Firmware Upgrade dialog
        /// </summary>
        private bool IsFirmwareUpgradeDialogSuppressed()
        {
            // A true preference makes the caller return early; the path is the shared
            // suppressFirmwareUpgradePath.
            return preferenceManager.Value.GetPreference<bool>(suppressFirmwareUpgradePath);
        }
    }
}
