/*
 * Backs the firmware upgrade dialog, which lists the devices needing an upgrade and lets the user
 * go on to the communication medium preferences. Initialize unpacks the (devices, detection flag)
 * tuple sent by the module, sets the localized texts and builds UpgradableDevices with one
 * subcommand per device. While the dialog is open, medium change events remove and add
 * subcommands, and detection completion clears the flag. Each of these changes refreshes the
 * commands. Ok is enabled only when devices are listed and no detection is running. The suppress
 * command writes the same preference the module reads before opening the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.Configuration.FeatureToggles.FeatureName;

namespace Galmeria.Phoenix.GenieViews.CommunicationDeviceFirmwareUpgrade
{
    [Export(typeof(CommunicationDeviceFirmwareUpgradeViewModel), IsSingleton = false)]
    public class CommunicationDeviceFirmwareUpgradeViewModel : PhoenixViewModelBase, ILoggable
    {
        private const string DialogTitleKey = "String.CommunicationDeviceFirmwareUpgrade.Title";
        private const string MediumKeyPrefix = "String.CommunicationDeviceFirmwareUpgrade.CommunicationMedium.";
        private const string UpgradeMessageKey = "String.CommunicationDeviceFirmwareUpgrade.UpgradeInformationAvailable";

        /// <summary>
        /// Starts from the tuple's second item and is cleared only by OnDetectionCompleted;
        /// CanExecuteOk reads it.
        /// </summary>
        private bool isDetectionInProgress;
        private readonly Lazy<IPreferenceManager> preferenceManager;

        /// <summary>
        /// Must match the module's path, since the module reads this preference before showing the
        /// dialog.
        /// </summary>
        private readonly PreferencePath suppressFirmwareUpgradePath = new PreferencePath { Category = "CommunicationMedium", Element = "SuppressFirmwareUpgradeDialog" };
        private readonly Lazy<ILogging<CommunicationDeviceFirmwareUpgradeViewModel>> logging;

        public ILogging Logging =>
            logging?.Value;

        [ImportingConstructor]
        public CommunicationDeviceFirmwareUpgradeViewModel(
            Lazy<IPreferenceManager> preferenceManager,
            IViewModelSupport viewModelSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<CommunicationDeviceFirmwareUpgradeViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.preferenceManager = preferenceManager;
        }

        /// <summary>
        /// Expects the list of devices flagged for firmware upgrade
        /// </summary>
        public override void Initialize(object state)
        {
            base.Initialize(state);
            // The state must be a boxed (IEnumerable<ProgrammingMediumDevice>, bool); a null state
            // or any other type makes the unboxing cast throw.
            var states = ((IEnumerable<ProgrammingMediumDevice>, bool))state;
            isDetectionInProgress = states.Item2;
            SetDialogTitle();
            SetDialogMessage();
            // Called after the texts are set; a null list gives an empty menu.
            SetDialogDeviceUiCommands(states.Item1);
            // Re-evaluates command states now that the detection flag and device list are known,
            // so Ok starts disabled during a detection.
            RefreshOnStatusChanged();
        }

        private void SetDialogDeviceUiCommands(IEnumerable<ProgrammingMediumDevice> devicesToUpgrade)
        {
            // A fresh menu each time replaces whatever UpgradableDevices held before.
            var devicesMenu = new HierarchicalUICommand();
            if (devicesToUpgrade is not null)
            {
                foreach (var device in devicesToUpgrade)
                {
                   var command = CreateCommandFromDevice(device);
                   devicesMenu.Subcommands.Add(command);
                }
            }

            UpgradableDevices = devicesMenu;
        }

        /// <summary>
        /// The Id format "DevicesToUpgrade." plus Medium is also rebuilt in the removal and
        /// duplicate checks, so all three must agree. For example, medium M gives Id
        /// "DevicesToUpgrade.M" and the label key MediumKeyPrefix followed by M.
        /// </summary>
        private UICommand CreateCommandFromDevice(ProgrammingMediumDevice device)
        {
            var irleName = GetDeviceNameStringResources(device);

            return new UICommand
            {
                Id = "DevicesToUpgrade." + device.CommunicationMediumDescription.Medium,
                Label = irleName,
            };
        }

        private string GetDeviceNameStringResources(ProgrammingMediumDevice device)
        {
            var irleName = GetLocalizedString(MediumKeyPrefix + device.CommunicationMediumDescription.Medium);
            return irleName;
        }

        private void SetDialogTitle()
        {
            DialogTitle = GetLocalizedString(DialogTitleKey);
        }

        private void SetDialogMessage()
        {
            UpgradeMessage = GetLocalizedString(UpgradeMessageKey);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Paired with UnsubscribeFromEvents below; both events feed the list and the command
            // states.
            SubscribeToEvent<DetectionCompletedEvent>(OnDetectionCompleted);
            SubscribeToEvent<AvailableCommunicationMediumsChangedEvent>(OnAvailableCommunicationMediumsChanged);
        }

        private void OnDetectionCompleted(DetectionCompletedEvent e)
        {
            // Clears the flag and refreshes the commands; nothing here sets it again, so Ok stays
            // enabled after the first completion.
            isDetectionInProgress = false;
            RefreshOnStatusChanged();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<DetectionCompletedEvent>(OnDetectionCompleted);
            UnsubscribeFromEvent<AvailableCommunicationMediumsChangedEvent>(OnAvailableCommunicationMediumsChanged);
        }

        private void OnAvailableCommunicationMediumsChanged(AvailableCommunicationMediumsChangedEvent e)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", "AvailableCommunicationMediumsChangedEvent+CommunicationDeviceFirmwareUpgradeViewModel"))
            {

                // Removals are handled before additions, so a medium that appears in both lists of
                // one event ends up listed again if it still needs an upgrade.
                if (e.RemovedCommunicationMediums is not null && e.RemovedCommunicationMediums.Any())
                {
                    foreach (var removedDevice in e.RemovedCommunicationMediums)
                    {
                        var idToRemove = "DevicesToUpgrade." + removedDevice.CommunicationMediumDescription.Medium;
                        // The subcommand is looked up by rebuilding the same Id from the removed
                        // medium.
                        UpgradableDevices.Subcommands.Remove(UpgradableDevices.Subcommands.SingleOrDefault(d => d.Id == idToRemove));
                    }
                }

                if (e.AvailableCommunicationMediums is not null && e.AvailableCommunicationMediums.Any())
                {
                    // Devices that are already listed are skipped.
                    foreach (var upgradableDevice in e.AvailableCommunicationMediums.Where(c => c.FirmwareUpgradeNeeded.HasValue && c.FirmwareUpgradeNeeded.Value))
                    {
                        var command = CreateCommandFromDevice(upgradableDevice);
                        if (UpgradableDevices.Subcommands.Any(d => d.Id == command.Id))
                        {
                            continue;
                        }
                        UpgradableDevices.Subcommands.Add(command);
                    }
                }

                // Refreshes after the list changes, so Ok disables when the last device is removed
                // and enables when one is added.
                this.RefreshOnStatusChanged();
            }
        }

        #region Bindable properties

        /// <summary>
        /// Always created in AddCommands, but added to Commands only when the feature check passes.
        /// </summary>
        public UICommand SuppressDialogCommand
        {
            get => GetBackingValue<UICommand>(nameof(SuppressDialogCommand));
            set => SetBackingValue(value, nameof(SuppressDialogCommand));
        }

        public string DialogTitle
        {
            get => GetBackingValue<string>(nameof(DialogTitle));
            set => SetBackingValue(value, nameof(DialogTitle));
        }

        public string UpgradeMessage
        {
            get => GetBackingValue<string>(nameof(UpgradeMessage));
            set => SetBackingValue(value, nameof(UpgradeMessage));
        }

        public HierarchicalUICommand UpgradableDevices
        {
            get => GetBackingValue<HierarchicalUICommand>(nameof(UpgradableDevices));
            set => SetBackingValue(value, nameof(UpgradableDevices));
        }

        #endregion

        protected override void AddCommands()
        {
            base.AddCommands();
            // Cancel closes the dialog with false, and only while not busy.
            Commands.Add(new UICommand(() => { DialogResult = false; }, () => !IsBusy())
            {
                Id = "Cancel",
                LabelKey = "String.Common.Command.Cancel.Label"
            });

            Commands.Add(new UICommand(ExecuteOk, CanExecuteOk)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label"
            });

            Commands.Add(new UICommand(OpenHelp, CanOpenHelp)
            {
                Id = "Help",
                LabelKey = "String.Common.Command.Help.Label",
                Alignment = ButtonAlignment.Left
            });

            // Starts unchecked; each execution stores the current IsChecked value in the suppress
            // preference.
            SuppressDialogCommand = new UICommand(SuppressDialog)
            {
                Id = "SuppressDialog",
                LabelKey = "String.Common.Command.SuppressDialog.Label",
                IsChecked = false
            };

            if (IsFeatureEnabled(FeatureNFE))
            {
                Commands.Add(SuppressDialogCommand);
            }
        }

        private void SuppressDialog()
        {
            preferenceManager.Value.SetPreference(suppressFirmwareUpgradePath, SuppressDialogCommand.IsChecked, null);
        }

        /// <summary>
        /// Method to validate if all the conditions to proceed with the acceptance of the dialog pass
        /// </summary>
        private bool CanExecuteOk()
        {
            // For example, two listed devices during a detection give false; after
            // DetectionCompletedEvent they give true; with all devices removed the result is false
            // again.
            return UpgradableDevices.Subcommands.Any() && !isDetectionInProgress;
        }

        /// <summary>
        /// Method to customize what's supposed to happen once the dialog is accepted
        /// </summary>
        private void ExecuteOk()
        {
            // Publishes the detection event first, then runs the two named commands if they exist,
            // then closes. The panel it opens is the one the module checks before reopening this
            // dialog.
            PublishEvent(new StartCommunicationDeviceDetectionOnInitEvent());
            GetCommand("CancelHiDetectionOnMediumDetection")?.Execute(null);
            GetCommand("OpenPreferencePanel")?.Execute("CommunicationMediumPreferencesView");
            DialogResult = true;
        }

        private bool CanOpenHelp()
        {
            return !IsBusy();
        }

        private void OpenHelp()
        {
            // The argument is the help topic key passed to the shared "OpenHelp" command; nothing
            // runs if that command is absent.
            GetCommand("OpenHelp")?.Execute("Help.32A_MenuPreferences_ProgrammingDevice_UpgradeAvailable");
        }

        /// <summary>
        /// Method to call on Status Changed to refresh the state of the commands
        /// </summary>
        private void RefreshOnStatusChanged()
        {
            // Commands must already be populated when this is called.
            Commands
                .ForEach(c => 
                    c.Refresh());
        }
    }
}
