/*
 * Tracks devices of one device type, as reported by the firmware upgrade support service, and
 * upgrades the ones the user selects one at a time. Detection, removal, progress, latency and
 * finished events keep DetectedDevices keyed by serial number. Upgrade takes a snapshot of the
 * selected devices into devicesToUpdate, queues their serial numbers and starts the first one.
 * Each finished event, or the removal of the device being upgraded, starts the next queued serial
 * number, and the succeeded and failed summaries appear once every snapshot entry has an end
 * status. HeaderGraphicKey and ResourcesConfig must be set before Initialize, which reads both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.FirmwareUpgrade;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    /// <summary>
    ///     ViewModelBase for specific device firmware upgrade.
    /// </summary>
    /// <remarks>
    ///     This type is abstract.
    /// </remarks>
    public abstract class DeviceFirmwareUpgradeViewModelBase : PhoenixViewModelBase, IFirmwareUpgradeViewModel
    {
        /// <summary>
        /// Services are kept for later use; the Lazy ones are resolved through .Value only when a
        /// handler, command or property first needs them.
        /// </summary>
        private readonly IViewModelSupport viewModelSupport;
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IDeviceFirmwareUpgradeSupport> deviceFirmwareUpgradeSupport;
        /// <summary>
        /// Time format string read from resources in Initialize; it stays null until then.
        /// </summary>
        private string totalEstimatedTimeFormat;

        /// <summary>
        /// Serial numbers still waiting for their turn in the current upgrade run; one is removed
        /// each time an upgrade is started.
        /// </summary>
        private readonly Queue<int> serialNumbersUpdateQueue = new Queue<int>();
        /// <summary>
        /// Snapshot of the devices selected when Upgrade ran, used for the finished summaries; it
        /// is empty before the first run and after being cleared when a device is detected while
        /// idle.
        /// </summary>
        private Dictionary<int, DeviceFirmwareInformationData> devicesToUpdate = new Dictionary<int, DeviceFirmwareInformationData>();

        /// <summary>
        /// Initializes a new instance of the type <see cref="DeviceFirmwareUpgradeViewModelBase"/>.
        /// </summary>
        /// <param name="viewModelSupport">The view model support properties.</param>
        /// <param name="deviceFirmwareUpgradeSupport">The device firmware upgrade service.</param>
        /// <param name="viewController">The view controller.</param>
        /// <param name="stringResolver">The string resolver service.</param>
        /// <exception cref="ArgumentNullException">Argument stringResolver can't be null.</exception>
        protected DeviceFirmwareUpgradeViewModelBase(IViewModelSupport viewModelSupport, Lazy<IDeviceFirmwareUpgradeSupport> deviceFirmwareUpgradeSupport, Lazy<IViewController> viewController, Lazy<IPhoenixStringResolver> stringResolver)
            : base(viewModelSupport)
        {
            this.deviceFirmwareUpgradeSupport = deviceFirmwareUpgradeSupport;
            this.viewModelSupport = viewModelSupport;
            this.viewController = viewController;
            // Only stringResolver is rejected when null; the other arguments are stored as given.
            this.stringResolver = stringResolver ?? throw new ArgumentNullException(nameof(stringResolver), $"Argument {nameof(stringResolver)} can't be null.");

            // The setter calls NotifyUi here, before Initialize has created ShowAvailableUpdates,
            // which is why NotifyUi refreshes that command through a null check.
            DetectedDevices = new ObservableDictionary<int, DeviceFirmwareInformationData>();
        }

        #region Properties

        public UICommand UpdateCommand { get; set; }

        public UICommand ShowAvailableUpdates { get; private set; }

        public TabHeaderDeviceDataItem Header
        {
            get => GetBackingValue<TabHeaderDeviceDataItem>();
            private set => SetBackingValue(value);
        }

        public string HeaderGraphicKey { get; set; }

        /// <summary>
        /// True while at least one detected device reports CanUpgrade; ConfirmClosing uses it.
        /// </summary>
        public bool HasUpdateableItem => DetectedDevices.Values.Any(d => d.CanUpgrade);

        public ObservableDictionary<int, DeviceFirmwareInformationData> DetectedDevices
        {
            get => GetBackingValue<ObservableDictionary<int, DeviceFirmwareInformationData>>();
            private set
            {
                if (SetBackingValue(value))
                {
                    NotifyUi();
                }
            }
        }

        public bool LatencyDetected
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        ///     Gets a value indicating whether any instrument is in the state "Start of upgrade" or "During upgrade"
        /// </summary>
        public bool IsUpgrading => DetectedDevices.Any(device => device.Value.UpdateStatus == DeviceUpgradeStatus.InProgress);

        /// <summary>
        /// Requires a non-empty snapshot, so an empty devicesToUpdate gives false even though All
        /// would be true on an empty set.
        /// </summary>
        public bool AllFinished => devicesToUpdate.Any() && devicesToUpdate.All(d => d.Value.UpdateStatus is DeviceUpgradeStatus.Failed or DeviceUpgradeStatus.Succeeded);

        /// <summary>
        ///     Gets the value indication whether the succeeded devices summary data.
        /// </summary>
        public UIDataItem FinishedSucceededDevicesInfo => GetFinishedDeviceUIData(DeviceUpgradeStatus.Succeeded);

        /// <summary>
        ///     Gets the value indicating whether the failed devices summary data.
        /// </summary>
        public UIDataItem FinishedFailedDevicesInfo => GetFinishedDeviceUIData(DeviceUpgradeStatus.Failed);

        public bool AnyInstrumentDetected => DetectedDevices.Any();

        public string NoDeviceDetectedLabel => stringResolver.Value.GetString(NoDeviceDetectedInfoKey);

        /// <summary>
        /// Gets the formatted estimated time.
        /// </summary>
        public string TotalEstimatedTimeFormatted
        {
            get
            {
                // Counts the selected detected devices, not the snapshot, so the estimate follows
                // the current selection.
                int noOfSelectedInstruments = DetectedDevices.Values.Count(d => d.IsSelected);
                // Scales the per-device time by the count; with the TvAdapter's 3 min 17 s and two
                // selected devices this gives 6 min 34 s.
                var totalEstimatedTime = new TimeSpan(TimeToUpdateDevice.Ticks * noOfSelectedInstruments);

                // Shows nothing when no device is selected or an upgrade is running.
                if (noOfSelectedInstruments != 0 && !IsUpgrading)
                {
                    return totalEstimatedTime.ToString(totalEstimatedTimeFormat);
                }

                return string.Empty;
            }
        }

        /// <summary>
        ///     Gets the list of devices to be displayed on device details.
        /// </summary>
        public IList<DeviceFirmwareInformationData> DevicesSource => DetectedDevices.Values.ToList();

        /// <summary>
        /// Gets the specific type of device.
        /// </summary>
        /// <remarks>
        ///     This property is abstract.
        /// </remarks>
        internal abstract CosmosDeviceType DeviceType { get; }

        /// <summary>
        /// Gets the time to update the device software.
        /// </summary>
        /// <remarks>
        ///     This property is abstract.
        /// </remarks>
        internal abstract TimeSpan TimeToUpdateDevice { get; }

        /// <summary>
        /// Gets the key that is used as resource key for the tab label.
        /// </summary>
        /// <remarks>
        ///     This property is abstract.
        /// </remarks>
        internal abstract string TabLabelKey { get; }

        /// <summary>
        /// Gets the key that is used as resource key for the device not detected message.
        /// </summary>
        /// <remarks>
        ///     This property is abstract.
        /// </remarks>
        internal abstract string NoDeviceDetectedInfoKey { get; }

        /// <summary>
        /// Gets the prefix that is used when looking up the recources for the device data item.
        /// </summary>
        /// <remarks>
        ///     This property is abstract.
        /// </remarks>
        internal abstract string DeviceResourceKeyPrefix { get; }

        public DeviceFirmwareUpgradeResourcesConfig ResourcesConfig { get; set; }

        #endregion Properties

        #region Methods
        
        /// <summary>
        /// Called after the ViewModel is created.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Header = new TabHeaderDeviceDataItem(viewModelSupport.EventAggregator)
            {
                GraphicKey = HeaderGraphicKey,
                LabelKey = TabLabelKey
            };

            // Opens the release notes view with the combined notes as its state, and is enabled
            // only while some detected device has a non-empty release note.
            ShowAvailableUpdates = new UICommand(() => viewController.Value.ActivateView("ReleaseNotesView", applicationState: null, state: ComposeReleaseNotes()),
                                                 () => DetectedDevices.Any(x => !string.IsNullOrEmpty(x.Value.ReleaseNote)))
            {
                LabelKey = "String.FirmwareUpgrade.ReleaseInformation"
            };

            // ResourcesConfig must already be assigned here, otherwise this line throws.
            totalEstimatedTimeFormat = stringResolver.Value.GetString(ResourcesConfig.TotalEstimatedTimeFormattedStringKey);

            Header.Id = ResourcesConfig.DeviceTabAutomationId;
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Update runs Upgrade, and CanUpgrade decides whether it is enabled.
            UpdateCommand = new UICommand(Upgrade, CanUpgrade)
            {
                LabelKey = "String.FirmwareUpgrade.Update",
                IsPreferred = true
            };
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Each handler added here is removed again in UnsubscribeFromEvents, so the two lists
            // must stay in step.
            deviceFirmwareUpgradeSupport.Value.DeviceDetected += OnDeviceDetected;
            deviceFirmwareUpgradeSupport.Value.DeviceRemoved += OnDeviceRemoved;
            deviceFirmwareUpgradeSupport.Value.DeviceUpgradeFinished += OnDeviceUpgradeFinished;
            deviceFirmwareUpgradeSupport.Value.DeviceUpgradeLatencyDetectedOrEnded += OnDeviceUpgradeLatencyEvent;
            deviceFirmwareUpgradeSupport.Value.DeviceUpgradeProgress += OnDeviceUpgradeProgressEvent;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            deviceFirmwareUpgradeSupport.Value.DeviceDetected -= OnDeviceDetected;
            deviceFirmwareUpgradeSupport.Value.DeviceRemoved -= OnDeviceRemoved;
            deviceFirmwareUpgradeSupport.Value.DeviceUpgradeFinished -= OnDeviceUpgradeFinished;
            deviceFirmwareUpgradeSupport.Value.DeviceUpgradeLatencyDetectedOrEnded -= OnDeviceUpgradeLatencyEvent;
            deviceFirmwareUpgradeSupport.Value.DeviceUpgradeProgress -= OnDeviceUpgradeProgressEvent;
        }

        public override bool ConfirmClosing()
        {
            // Closing is confirmed only when no detected device can still be upgraded.
            return !HasUpdateableItem;
        }

        public override bool IsBusy()
        {
            return base.IsBusy() || IsUpgrading;
        }

        public void OnDialogHostClosed()
        {
        }

        private void OnDeviceDetected(object sender, DeviceDetectedEvent e)
        {
             // Events for other device types are ignored, so each derived view model only lists
             // its own kind.
             if (e.Device.DeviceType != DeviceType)
             {
                 return;
             }

            // A re-detected serial number replaces its entry with a fresh data object rather than
            // adding a duplicate.
            DetectedDevices[e.Device.SerialNumber] = new DeviceFirmwareInformationData(e.Device, stringResolver, TimeToUpdateDevice, DeviceResourceKeyPrefix, ResourcesConfig);

            // While idle, a new detection clears the last run's snapshot, which makes AllFinished
            // false and hides the previous summaries.
            if (!IsUpgrading)
            {
                devicesToUpdate.Clear();
            }

            Header.DeviceAttached = DetectedDevices.Any();
            NotifyUi();
        }

        private void OnDeviceRemoved(object sender, DeviceRemovedEvent e)
        {
            if (!DetectedDevices.ContainsKey(e.SerialNumber))
            {
                return;
            }

            // The status is read before Remove, because the entry is gone afterwards.
            DeviceUpgradeStatus currentlyUpdateableDevice = DetectedDevices[e.SerialNumber].UpdateStatus;
            DetectedDevices.Remove(e.SerialNumber);
            Header.DeviceAttached = DetectedDevices.Any();

            // Unplugging the device being upgraded marks it as failed in the snapshot and moves
            // the queue on to the next serial number.
            if (currentlyUpdateableDevice == DeviceUpgradeStatus.InProgress)
            {
                devicesToUpdate[e.SerialNumber].UpdateStatus = DeviceUpgradeStatus.Failed;

                UpgradeFirstDeviceFromQueue();
            }

            NotifyUi();
        }

        private void OnDeviceUpgradeLatencyEvent(object sender, DeviceUpgradeLatencyEvent e)
        {
            // Mirrors the event's flag, so latency is shown when it starts and hidden when it
            // ends.
            LatencyDetected = e.LatencyOccurred;
        }

        private void OnDeviceUpgradeProgressEvent(object sender, DeviceUpgradeProgressEvent e)
        {
            if (!DetectedDevices.ContainsKey(e.SerialNumber))
            {
                return;
            }

            // Progress for unknown serial numbers is dropped; the device data object updates its
            // own remaining time and percentage.
            DetectedDevices[e.SerialNumber].UpdateProgress(e.TimeRemaining, e.PercentDone);
        }

        private void OnDeviceUpgradeFinished(object sender, DeviceUpgradeFinishedEvent e)
        {
            if (!DetectedDevices.ContainsKey(e.SerialNumber))
            {
                return;
            }

            // The end status is stored first, so that the next upgrade and the summaries both see
            // this device as done.
            DetectedDevices[e.SerialNumber].UpdateFinished(e.Status);
            UpgradeFirstDeviceFromQueue();

            NotifyUi();
        }

        private string ComposeReleaseNotes()
        {
            var translatedSerialNumber = stringResolver.Value.GetString("String.FirmwareUpgrade.ReleaseInformation.SerialNumber");

            // Example: two devices with notes give "<serial label> 11:", newline, note A, newline,
            // "<serial label> 22:", newline, note B.
            return string.Join(Environment.NewLine, DetectedDevices.Where(x => !string.IsNullOrEmpty(x.Value.ReleaseNote))
                                                                   .Select(x => $"{translatedSerialNumber} {x.Key}:{Environment.NewLine}" + x.Value.ReleaseNote));
        }

        private UIDataItem GetFinishedDeviceUIData(DeviceUpgradeStatus upgradeStatus)
        {
            // Summaries stay null until every snapshot entry has succeeded or failed.
            if (!AllFinished)
            {
                return null;
            }

            // Counts in the snapshot, so devices removed from DetectedDevices after the run
            // started still count.
            int noOfDevices = devicesToUpdate.Count(x => x.Value.UpdateStatus == upgradeStatus);

            if (noOfDevices == 0)
            {
                return null;
            }

            var upgradeStatusKey = upgradeStatus == DeviceUpgradeStatus.Succeeded ? "Done" : "Failed";
            // Example key: three succeeded devices give FinishedStatusPrefix +
            // "DonePlural.Format(DeviceCount)", and one failed device gives FinishedStatusPrefix +
            // "Failed.Format(DeviceCount)"; the count then fills the format's placeholder.
            var deviceCountKey = noOfDevices == 1 ? string.Empty : "Plural";

            string translatedString = stringResolver.Value.GetString(ResourcesConfig.FinishedStatusPrefix + upgradeStatusKey + deviceCountKey + ".Format(DeviceCount)");

            return new UIDataItem
            {
                Label = string.Format(translatedString, noOfDevices),
                Description = stringResolver.Value.GetString($"String.FirmwareUpgrade.Device.{upgradeStatusKey}Desc"),
                GraphicKey = upgradeStatus == DeviceUpgradeStatus.Succeeded ? "Private.Path.FirmwareUpgrade.Ok" : "Private.Path.FirmwareUpgrade.Failed"
            };
        }

        /// <summary>
        /// These properties are computed on demand and have no setters, so the UI only learns of
        /// changes through the notifications raised here.
        /// </summary>
        private void NotifyUi()
        {
            RaisePropertyChanged(nameof(IsUpgrading), nameof(NotifyUi));
            RaisePropertyChanged(nameof(AllFinished), nameof(NotifyUi));
            RaisePropertyChanged(nameof(FinishedSucceededDevicesInfo), nameof(NotifyUi));
            RaisePropertyChanged(nameof(FinishedFailedDevicesInfo), nameof(NotifyUi));
            RaisePropertyChanged(nameof(DevicesSource), nameof(NotifyUi));
            RaisePropertyChanged(nameof(AnyInstrumentDetected), nameof(NotifyUi));
            RaisePropertyChanged(nameof(IsBusy), nameof(NotifyUi));
            ShowAvailableUpdates?.Refresh();
        }

        /// <summary>
        /// Builds a new snapshot dictionary from the selected devices, queues their serial numbers
        /// and starts the first upgrade; the rest start from the finished and removed handlers.
        /// </summary>
        private void Upgrade()
        {
            // Clone detected instruments
            devicesToUpdate = DetectedDevices.Where(device => device.Value.IsSelected)
                                            .ToDictionary(x => x.Key, x => x.Value);

            // Drops any serial numbers left over from an earlier run before the new ones are
            // queued.
            serialNumbersUpdateQueue.Clear();

            devicesToUpdate.ForEach(device => serialNumbersUpdateQueue.Enqueue(device.Key));

            // Only one device is started here, so at most one upgrade request is in flight at a
            // time.
            UpgradeFirstDeviceFromQueue();

            NotifyUi();
        }

        private void UpgradeFirstDeviceFromQueue()
        {
            // An empty queue means the run is over, and nothing more is started.
            if (!serialNumbersUpdateQueue.Any())
            {
                return;
            }

            var serialNumber = serialNumbersUpdateQueue.Dequeue();
            // The device is marked InProgress before the service call, so IsUpgrading and
            // CanUpgrade already see the run as busy when the request goes out.
            if(DetectedDevices.TryGetValue(serialNumber, out DeviceFirmwareInformationData currentDevice))
            {
                currentDevice.UpdateStatus = DeviceUpgradeStatus.InProgress;
                deviceFirmwareUpgradeSupport.Value.Upgrade(serialNumber);
            }
            else
            {
                // A queued device that is no longer detected is marked failed without any upgrade
                // request being sent.
                devicesToUpdate[serialNumber].UpdateStatus = DeviceUpgradeStatus.Failed;
            }
            
            NotifyUi();
        }

        private bool CanUpgrade()
        {
            // Because this is evaluated whenever the command's state is queried, the estimated
            // time label refreshes along with the Update button.
            RaisePropertyChanged(nameof(TotalEstimatedTimeFormatted), nameof(CanUpgrade));
            // Enabled only when something is selected and no device is currently InProgress.
            return DetectedDevices.Any(dd => dd.Value.IsSelected) && !IsUpgrading;
        }

        #endregion Methods
    }
}
