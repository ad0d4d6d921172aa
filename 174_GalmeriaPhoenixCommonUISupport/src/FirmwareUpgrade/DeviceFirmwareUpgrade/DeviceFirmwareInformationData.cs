/*
 * Holds the bindable state of one device row in the firmware upgrade view. The constructor copies
 * identity and version data from a detected device and maps the device's error code to an initial
 * status, selection and status message. During an upgrade, UpdateStarted, UpdateProgress and
 * UpdateFinished move the row through the in-progress, success or failed states. UpgradeAvailable
 * and CanUpgrade are computed on every read from the two versions and the current status. All
 * shown text is resolved through the string resolver or resource keys, some of which come from the
 * supplied resources config.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    using System;

    using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
    using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade;
    using Galmeria.Phoenix.CommonUI.Core;

    /// <summary>
    /// Data for one Device in the <see cref="DeviceFirmwareUpgradeView"/>.
    /// </summary>
    public class DeviceFirmwareInformationData : NotifyPropertyChanged
    {
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        /// <summary>
        /// Resolved once here and reused by every UpdateProgress call, which passes whole minutes
        /// and seconds as its two format items.
        /// </summary>
        private readonly string estimatedTimeFormat;
        private readonly TimeSpan timeToUpdate;
        /// <summary>
        /// Supplies the per-device label and graphic keys read by Detected and UpdateFinished.
        /// </summary>
        private readonly DeviceFirmwareUpgradeResourcesConfig resourcesConfig;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFirmwareInformationData"/> class.
        /// </summary>
        public DeviceFirmwareInformationData(
            StreamingDevice streamingDevice,
            Lazy<IPhoenixStringResolver> stringResolver,
            TimeSpan timeToUpdate,
            string deviceResourceKeyPrefix,
            DeviceFirmwareUpgradeResourcesConfig resourcesConfig)
        {
            // Only streamingDevice is checked; the other arguments are used as given.
            if (streamingDevice == null)
            {
                throw new ArgumentNullException(nameof(streamingDevice), "Argument streamingDevice can't be null.");
            }

            this.stringResolver = stringResolver;
            this.estimatedTimeFormat = this.stringResolver.Value.GetString("String.FirmwareUpgrade.EstimatedTime.Format(Minutes.Seconds)");
            this.resourcesConfig = resourcesConfig;
            this.timeToUpdate = timeToUpdate;

            this.ReleaseNote = streamingDevice.ReleaseNotes;
            this.Serial = streamingDevice.SerialNumber;
            this.DeviceId = streamingDevice.Id;

            // Both versions must be set before Detected runs, because UpgradeAvailable reads them
            // to decide the selection and message.
            this.AvailableVersion = streamingDevice.AvailableFirmwareVersion;
            this.CurrentVersion = streamingDevice.FirmwareVersion;
            // With the prefix "String.FirmwareUpgrade.Ac.", this resolves the key
            // "String.FirmwareUpgrade.Ac.ProductName".
            this.Name = this.stringResolver.Value.GetString(deviceResourceKeyPrefix + "ProductName");

            // Sets the initial status, selection and message from the error the device was
            // detected with.
            this.Detected(streamingDevice.Error);
        }

        private void Detected(ErrorCode result)
        {
            switch (result)
            {
                case ErrorCode.NoError:
                    this.UpdateStatus = DeviceUpgradeStatus.Detected;

                    // Rows are preselected only when a newer firmware version exists.
                    this.IsSelected = this.UpgradeAvailable;

                    // The TimeSpan fills the format item with its default hh:mm:ss text, so 4
                    // minutes 58 seconds appears as "00:04:58".
                    this.UpdateStatusContent = this.UpgradeAvailable
                        ? new UIDataItem() { Label = string.Format(this.stringResolver.Value.GetString(resourcesConfig!.UpgradeAvailableEstimatedTimeStringKey), this.timeToUpdate) }
                        : new UIDataItem() { LabelKey = "String.FirmwareUpgrade.UpToDate" };
                    return;
                case ErrorCode.ProductNotSupportingUpgrade:
                    this.UpdateStatus = DeviceUpgradeStatus.NoUpdateAvailable;
                    this.UpdateStatusContent = new UIDataItem { LabelKey = "String.FirmwareUpgrade.StatusMessage.NoUpdateAvailable" };
                    return;
                case ErrorCode.DeviceConfigurationFetchFailed:
                case ErrorCode.DeviceFirmwareLocalMetadataNotFound:
                case ErrorCode.DeviceFirmwareFileReferenceInMetadataMissing:
                case ErrorCode.DeviceFirmwareFileInMetadataNotFound:
                case ErrorCode.DeviceFirmwareFileInvalid:
                case ErrorCode.DeviceFirmwareInvalidVersion:
                case ErrorCode.TaskTimeout:
                // Every other error, listed or not, is shown as a connectivity problem. Clearing
                // AvailableVersion makes UpgradeAvailable and CanUpgrade false, and
                // AvailableVersionText falls back to the not-available text.
                default:
                    this.UpdateStatus = DeviceUpgradeStatus.InternetConnectivity;
                    this.AvailableVersion = null;
                    this.UpdateStatusContent = new UIDataItem { LabelKey = resourcesConfig!.InternetConnectivityErrorStringKey };
                    return;
            }
        }

        #region Public Properties

        public string ReleaseNote
        {
            get
            {
                return this.GetBackingValue<string>();
            }

            set
            {
                this.SetBackingValue(value);
            }
        }

        public int Serial
        {
            get
            {
                return this.GetBackingValue<int>();
            }

            set
            {
                this.SetBackingValue(value);
            }
        }

        public string DeviceId
        {
            get
            {
                return this.GetBackingValue<string>();
            }

            set
            {
                this.SetBackingValue(value);
            }
        }

        public bool UpgradeAvailable
        {
            // A null available version means no upgrade. For example, available 1.3.0 against
            // current 1.2.0 gives true, while equal versions give false.
            get { return this.AvailableVersion != null && this.AvailableVersion > this.CurrentVersion; }
        }

        public bool CanUpgrade
        {
            // A failed row can be upgraded again as long as a newer version is still available.
            // Rows in progress, succeeded or in an error status cannot.
            get { return this.UpgradeAvailable && (this.UpdateStatus == DeviceUpgradeStatus.Detected || this.UpdateStatus == DeviceUpgradeStatus.Failed); }
        }

        public DeviceUpgradeStatus UpdateStatus
        {
            get
            {
                return this.GetBackingValue<DeviceUpgradeStatus>();
            }

            set
            {
                this.SetBackingValue(value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.GetBackingValue<bool>();
            }

            set
            {
                this.SetBackingValue(value);
            }
        }

        public string Name
        {
            get
            {
                return this.GetBackingValue<string>();
            }

            set
            {
                this.SetBackingValue(value);
            }
        }

        public int Progress
        {
            get
            {
                return this.GetBackingValue<int>();
            }

            set
            {
                this.SetBackingValue(value);
            }
        }

        public string EstimatedTimeLeftFormated
        {
            get
            {
                return this.GetBackingValue<string>();
            }

            private set
            {
                this.SetBackingValue(value);
            }
        }

        public IUIDataItem UpdateStatusContent
        {
            get
            {
                return this.GetBackingValue<IUIDataItem>();
            }

            private set
            {
                this.SetBackingValue(value);
            }
        }

        private Version CurrentVersion { get; set; }

        /// <summary>
        /// A null version is shown as the localized not-available text rather than an empty string.
        /// </summary>
        public string CurrentVersionText => this.CurrentVersion?.ToString() ?? this.stringResolver.Value.GetString("String.FirmwareUpgrade.HiUpgrade.NotAvailable");

        private Version AvailableVersion { get; set; }

        public string AvailableVersionText => this.AvailableVersion?.ToString() ?? this.stringResolver.Value.GetString("String.FirmwareUpgrade.HiUpgrade.NotAvailable");
        #endregion Public Properties

        #region Public Update Methods

        /// <summary>
        /// Updates the device firmware status to in progress.
        /// </summary>
        public void UpdateStarted()
        {
            this.UpdateStatus = DeviceUpgradeStatus.InProgress;
            this.Progress = 0;
            // Clearing the status content hides the earlier message while the progress bar is
            // shown.
            this.UpdateStatusContent = null;
        }

        public void UpdateProgress(TimeSpan remainingTime, int percentDone)
        {
            this.UpdateStatus = DeviceUpgradeStatus.InProgress;
            this.Progress = percentDone;
            this.UpdateStatusContent = null;
            // Minutes are the whole total minutes, not the minute component. For example, 1 h 5
            // min 3 s gives 65 and 3, and 125 seconds gives 2 and 5.
            this.EstimatedTimeLeftFormated = string.Format(estimatedTimeFormat, (int)remainingTime.TotalMinutes, remainingTime.Seconds);
        }

        /// <summary>
        /// Updates the device firmware status to finished.
        /// </summary>
        /// <param name="status">The result status of the device firmware upgrade.</param>
        public void UpdateFinished(BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.DeviceUpgradeStatus status)
        {
            // The business-layer result is collapsed to two UI states: only Success counts as
            // success, and every other value becomes Failed.
            var success = status == BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.DeviceUpgradeStatus.Success;
            this.UpdateStatus = success ? DeviceUpgradeStatus.Success : DeviceUpgradeStatus.Failed;

            this.IsSelected = false;

            // There are three messages. Success uses the success keys. An exact Failed result adds
            // a description key to the failure label and graphic. Any other non-success result
            // shows only the failure label and graphic.
            this.UpdateStatusContent = !success
                ? status != BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.DeviceUpgradeStatus.Failed
                    ? new UIDataItem()
                    {
                        LabelKey = this.resourcesConfig.UpgradeFailedStringKey,
                        GraphicKey = this.resourcesConfig.UpgradeFailedGraphicKey,
                    }
                    : new UIDataItem()
                    {
                        LabelKey = resourcesConfig!.UpgradeFailedStringKey,
                        GraphicKey = this.resourcesConfig.UpgradeFailedGraphicKey,
                        DescriptionKey = "String.FirmwareUpgrade.Error16.Txt",
                    }
                : new UIDataItem()
                {
                    LabelKey = resourcesConfig!.UpgradeSucceededStringKey,
                    GraphicKey = resourcesConfig.UpgradeSucceededGraphicKey,
                };

            if (success)
            {
                // After success both versions are equal, so UpgradeAvailable and CanUpgrade turn
                // false and the row cannot be upgraded again.
                this.CurrentVersion = this.AvailableVersion;
            }
        }
        #endregion Public Update Methods
    }
}
