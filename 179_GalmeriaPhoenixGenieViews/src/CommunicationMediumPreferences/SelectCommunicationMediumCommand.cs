/*
 * Presents one detected programming medium as a selectable command and drives its firmware
 * upgrade. The constructor copies the device's details into Data and Details, then builds the
 * Start, Retry, Help and SaveSupportFile UI commands, whose delegates read Status each time they
 * are asked. StartFirmwareUpgrade sets Status to InProgress, subscribes to the started, progress
 * and completed events, and then asks the detection manager to upgrade the device. The handlers
 * ignore events for other sessions or devices, and update progress, severity and the message
 * resolvers. On completion the command either becomes Finished with the target version recorded,
 * or becomes CanRetry with failure advice, and then unsubscribes. The optional callback tells the
 * owner about each status change.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.CommunicationMediumPreferences
{
    public class SelectCommunicationMediumCommand : CommunicationMediumCommand
    {
        /// <summary>
        /// Resource keys resolved through PhoenixStringExtension; the Format keys are used as
        /// string.Format patterns, filled with the medium display string and, for the default
        /// message, the target firmware version.
        /// </summary>
        private const string UpgradeDetailsFormat = "String.Preferences.CommunicationMedium.UpgradeFirmware.Details.Format(Medium)";
        private const string UpgradeMessageStatusInProgress = "String.Preferences.CommunicationMedium.UpgradeFirmware.InProgress";
        private const string UpgradeMessageFormat = "String.Preferences.CommunicationMedium.UpgradeFirmware.Format(Medium.Version)";
        private const string UpgradeMessageStatusFailed = "String.Preferences.CommunicationMedium.UpgradeFirmware.Warning.Format(Medium)";
        private const string UpgradeMessageStatusSuccess = "String.Preferences.CommunicationMedium.UpgradeFirmware.Success";
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly ProgrammingMediumDevice programmingMediumDevice;
        /// <summary>
        /// Optional extra gate on starting or retrying an upgrade; null means no outside
        /// restriction.
        /// </summary>
        private readonly Func<bool> canUpgradeFirmware;
        /// <summary>
        /// Optional callback, invoked after the started and completed handlers have updated state.
        /// </summary>
        private readonly Action onFirmwareUpgradeStatusChanged;
        private readonly Lazy<ICommunicationMediumDetectionManager> communicationMediumDetectionManager;
        private readonly IPhoenixCommand openHelpCommand;

        /// <summary>
        /// Moves from NotStarted to InProgress, then to Finished on success or CanRetry on failure;
        /// a retry goes from CanRetry back to InProgress.
        /// </summary>
        internal FirmwareUpgradeStatus Status { get; private set; }

        public SelectCommunicationMediumCommand(
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<ICommunicationMediumDetectionManager> communicationMediumDetectionManager,
            IPhoenixCommand openHelpCommand,
            IPhoenixCommand saveSupportFileCommand,
            ProgrammingMediumDevice device,
            Func<bool> canUpgradeFirmware = null,
            Action onFirmwareUpgradeStatusChanged = null)
            : base(null, null)
        {
            this.provideFittingSession = provideFittingSession;
            this.communicationMediumDetectionManager = communicationMediumDetectionManager;
            this.openHelpCommand = openHelpCommand;
            programmingMediumDevice = device;
            this.canUpgradeFirmware = canUpgradeFirmware;
            this.onFirmwareUpgradeStatusChanged = onFirmwareUpgradeStatusChanged;

            Data = new CommunicationMediumData(device);
            // Only an explicit true enables the upgrade; a null FirmwareUpgradeNeeded counts the
            // same as false.
            UpgradeAvailable = device.FirmwareUpgradeNeeded.HasValue && device.FirmwareUpgradeNeeded.Value;

            // Must run after Data is assigned, because Initialize reads every value from Data.
            Initialize();

            UICommand openHelp = new UICommand(OpenHelp, CanOpenHelp)
            {
                Id = "Help",
                LabelKey = "String.Common.Command.Help.Label",
                Alignment = ButtonAlignment.Right
            };

            UpgradeHeaderKey = "String.Preferences.CommunicationMedium.UpgradeAvailable";
            UpgradeSeverity = Severity.Advice;

            // The third delegate is the negation of IsRetryAvailable, while the Retry command
            // below uses IsRetryAvailable itself, so for any Status exactly one of the two reports
            // true.
            UICommand startFirmwareUpgradeCommand = new UICommand(StartFirmwareUpgrade, CanStartFirmwareUpgrade, () => !IsRetryAvailable())
            {
                Id = "StartFirmwareUpgrade",
            };
            // The second delegate yields null while the upgrade can start, and the informational
            // HiConnected string otherwise.
            startFirmwareUpgradeCommand.SetResourceDelegates(PhoenixStringExtension.GetStringResolver("String.Common.Command.Ok.Label"), () => CanStartFirmwareUpgrade() ? null : PhoenixStringExtension.GetString("String.Preferences.CommunicationMedium.UpgradeFirmware.Info.HiConnected"));

            UICommand retryFirmwareUpgradeCommand = new UICommand(RetryFirmwareUpgrade, CanRetryFirmwareUpgrade, IsRetryAvailable)
            {
                Id = "RetryFirmwareUpgrade",
                LabelKey = "String.Common.Command.Retry.Label",
            };

            StartFirmwareUpgradeCommand = startFirmwareUpgradeCommand;
            OpenFirmwareUpgradeHelpCommand = openHelp;
            RetryFirmwareUpgradeCommand = retryFirmwareUpgradeCommand;

            // Resolvers are passed as delegates, so the texts are rebuilt from the current
            // MediumString and target version whenever they are read.
            SetUpgradeMessageResolvers(() => UpgradeDefaultMessage, () => UpgradeWarningMessage);

            // Set after the commands are built; their delegates read Status lazily, so this order
            // does no harm.
            Status = FirmwareUpgradeStatus.NotStarted;

            // Only available in CanRetry, which means after a failed upgrade.
            SaveSupportFileCommand = new UICommand(saveSupportFileCommand, IsSaveSupportAvailable)
            {
                Id = "SaveSupportFile",
                LabelKey = "String.Common.Command.SaveSupportFile.Label",
                Alignment = ButtonAlignment.Right
            };
        }

        /// <summary>
        /// Matches on Medium and SerialNumber only; a null otherData gives false.
        /// </summary>
        public bool IsBasedOn(CommunicationMediumData otherData)
        {
            return IsTheSameMedium(Data, otherData);
        }

        public CommunicationMediumData Data { get; }

        public bool IsBusy => Status == FirmwareUpgradeStatus.InProgress;

        private void Initialize()
        {
            // Id and GraphicKey share the form "CommunicationMedium.<Medium>".
            var id = "CommunicationMedium." + Data.Medium.ToString();
            Id = id;
            // The label is resolved on demand, so it follows later changes of MediumStringPrefix
            // once UpgradeAvailable turns false.
            SetResourceLabelDelegate(GetMediumDisplayString);
            GraphicKey = id;
            IsFirmwareOutdated = Data.IsFirmwareOutdated;

            Details["SerialNumber"] = Data.SerialNumber;
            Details["DllVersion"] = Data.DllVersion;
            Details["FirmwareVersion"] = Data.FirmwareVersion;
            Details["TargetFirmwareVersion"] = Data.TargetFirmwareVersion;
            Details["HardwareVersion"] = Data.HardwareVersion;
        }

        private string GetMediumDisplayString()
        {
            return MediumString;
        }

        private void OnFirmwareUpgradeStarted(UpgradeFirmwareStartedEvent e)
        {
            // Handlers receive these events for any upgrade, so events from another fitting
            // session or another device are dropped here.
            if (provideFittingSession.Value.SessionId != e.FittingSessionId
                || !IsTheSameDevice(e.ProgrammingMediumDevice))
            {
                return;
            }

            // This repeats the InProgress value already set by StartFirmwareUpgrade and swaps the
            // default message for the in-progress text.
            Status = FirmwareUpgradeStatus.InProgress;
            Func<string> upgradeMessage = UpgradeInProgressMessageResolver;
            SetUpgradeMessageResolvers(upgradeMessage, () => UpgradeWarningMessage);
            Refresh();

            onFirmwareUpgradeStatusChanged?.Invoke();
        }

        private void OnFirmwareUpgradeProgress(UpgradeFirmwareProgressEvent e)
        {
            if (provideFittingSession.Value.SessionId != e.FittingSessionId
                || !IsTheSameDevice(e.ProgrammingMediumDevice))
            {
                return;
            }

            UpgradeProgress = e.Progress;
        }

        private void OnFirmwareUpgradeCompleted(UpgradeFirmwareCompletedEvent e)
        {
            if (provideFittingSession.Value.SessionId != e.FittingSessionId
                || !IsTheSameDevice(e.ProgrammingMediumDevice))
            {
                return;
            }

            // Progress is forced to 100 whatever the result, and severity shows the outcome.
            UpgradeProgress = 100;
            UpgradeSeverity = e.Result ? Severity.Success : Severity.Warning;
            if (e.Result)
            {
                // Clearing UpgradeAvailable disables StartFirmwareUpgrade and switches
                // MediumStringPrefix to the plain medium key.
                UpgradeAvailable = false;
                Func<string> upgradeMessage = UpgradeMessageStatusSuccessResolver;

                Status = FirmwareUpgradeStatus.Finished;
                SetUpgradeMessageResolvers(upgradeMessage, () => UpgradeWarningMessage);

                // Data and the FirmwareVersion detail are both updated, so they show the target
                // version without a new detection.
                Data.FirmwareVersion = Data.TargetFirmwareVersion;
                Details["FirmwareVersion"] = Data.TargetFirmwareVersion;
                UpgradeFailedAdvices.Clear();
            }
            else
            {
                // CanRetry makes the Retry and SaveSupportFile commands available and hides Start.
                Status = FirmwareUpgradeStatus.CanRetry;
                SetUpgradeMessageResolvers(() => UpgradeFailedMessage, () => UpgradeWarningMessage);
                var messages = new[]
                {
                    new Message {LabelKey = "String.Preferences.CommunicationMedium.UpgradeFirmware.Failed.Message.1", Level = MessageLevel.Advice},
                    new Message
                    {
                        Label =
                            string.Format(CultureInfo.InvariantCulture, PhoenixStringExtension.GetString("String.Preferences.CommunicationMedium.UpgradeFirmware.Failed.Message.1.1.Format(Medium)"), PhoenixStringExtension.GetString("String.CommunicationDeviceFirmwareUpgrade.CommunicationMedium." + Data.Medium)),
                        Level = MessageLevel.Info
                    },
                    new Message {LabelKey = "String.Preferences.CommunicationMedium.UpgradeFirmware.Failed.Message.1.2", Level = MessageLevel.Info},
                    new Message {LabelKey = "String.Preferences.CommunicationMedium.UpgradeFirmware.Failed.Message.2", Level = MessageLevel.Advice}
                };

                UpgradeFailedAdvices.Reset(messages);
            }

            // Once the upgrade completes, later events no longer reach this command; a retry
            // subscribes again through StartFirmwareUpgrade.
            UnsubscribeFromEvents();
            Refresh();
            onFirmwareUpgradeStatusChanged?.Invoke();
        }

        /// <summary>
        /// Virtual resolvers and messages let a derived command supply different texts for each
        /// state.
        /// </summary>
        protected virtual Func<string> UpgradeMessageStatusSuccessResolver
        {
            get { return PhoenixStringExtension.GetStringResolver(UpgradeMessageStatusSuccess); }
        }

        protected virtual Func<string> UpgradeInProgressMessageResolver
        {
            get { return PhoenixStringExtension.GetStringResolver(UpgradeMessageStatusInProgress); }
        }

        protected virtual string UpgradeDefaultMessage
        {
            get
            {
                string format = PhoenixStringExtension.GetString(UpgradeMessageFormat);
                return string.Format(CultureInfo.InvariantCulture, format,
                    MediumString, Data.TargetFirmwareVersion);
            }
        }

        protected virtual string UpgradeWarningMessage
        {
            get
            {
                string format = PhoenixStringExtension.GetString(UpgradeDetailsFormat);
                return string.Format(CultureInfo.InvariantCulture, format, MediumString);
            }
        }

        protected virtual string UpgradeFailedMessage
        {
            get
            {
                string format = PhoenixStringExtension.GetString(UpgradeMessageStatusFailed);
                return string.Format(CultureInfo.InvariantCulture, format, MediumString);
            }
        }

        /// <summary>
        /// For example, with UpgradeAvailable true the key becomes
        /// "String.CommunicationDeviceFirmwareUpgrade.CommunicationMedium.&lt;Medium&gt;", and
        /// after a successful upgrade it becomes "String.CommunicationMedium.&lt;Medium&gt;".
        /// </summary>
        protected virtual string MediumStringPrefix => UpgradeAvailable ? "String.CommunicationDeviceFirmwareUpgrade.CommunicationMedium." : "String.CommunicationMedium.";

        protected string MediumString => PhoenixStringExtension.GetString(MediumStringPrefix + Data.Medium.ToString());

        private bool CanStartFirmwareUpgrade()
        {
            // Blocked during an upgrade, when no upgrade is needed, or when the optional gate
            // refuses.
            return Status != FirmwareUpgradeStatus.InProgress
                   && UpgradeAvailable
                   && (canUpgradeFirmware == null || canUpgradeFirmware());
        }

        private void StartFirmwareUpgrade()
        {
            // Setting InProgress first makes CanStartFirmwareUpgrade false for the duration of the
            // request, so a second start cannot be issued.
            Status = FirmwareUpgradeStatus.InProgress;
            UpgradeSeverity = Severity.Advice;
            UpgradeProgress = 0;

            // Subscribing before the request means that events raised once the upgrade begins
            // reach the handlers.
            SubscribeToEvents();

            // The current fitting session id is sent with the request, and the event handlers
            // later compare against the same id.
            communicationMediumDetectionManager.Value.UpgradeFirmware(provideFittingSession.Value.SessionId, programmingMediumDevice);
        }

        private bool CanOpenHelp()
        {
            // Help is disabled while an upgrade is running.
            return !IsBusy;
        }

        private void OpenHelp()
        {
            openHelpCommand?.Execute("Help.32A_MenuPreferences_ProgrammingDevice_UpgradeAvailable");
        }

        private bool CanRetryFirmwareUpgrade()
        {
            // Needs CanStartFirmwareUpgrade, which already applies the optional gate, together
            // with the CanRetry status that only a failed completion sets.
            return CanStartFirmwareUpgrade() && Status == FirmwareUpgradeStatus.CanRetry && (canUpgradeFirmware == null || canUpgradeFirmware());
        }

        private bool IsRetryAvailable()
        {
            return Status == FirmwareUpgradeStatus.CanRetry;
        }

        private void RetryFirmwareUpgrade()
        {
            StartFirmwareUpgrade();
        }

        private static bool IsTheSameMedium(CommunicationMediumData selectCommandData, CommunicationMediumData mediumData)
        {
            // A null mediumData gives false; selectCommandData is always this command's Data,
            // which the constructor sets.
            return mediumData != null
                   && selectCommandData.Medium == mediumData.Medium
                   && selectCommandData.SerialNumber == mediumData.SerialNumber;
        }

        private void SubscribeToEvents()
        {
            this.SubscribeToEvent<UpgradeFirmwareStartedEvent>(OnFirmwareUpgradeStarted);
            this.SubscribeToEvent<UpgradeFirmwareProgressEvent>(OnFirmwareUpgradeProgress);
            this.SubscribeToEvent<UpgradeFirmwareCompletedEvent>(OnFirmwareUpgradeCompleted);
        }

        private void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<UpgradeFirmwareStartedEvent>(OnFirmwareUpgradeStarted);
            UnsubscribeFromEvent<UpgradeFirmwareProgressEvent>(OnFirmwareUpgradeProgress);
            UnsubscribeFromEvent<UpgradeFirmwareCompletedEvent>(OnFirmwareUpgradeCompleted);
        }

        private bool IsTheSameDevice(ProgrammingMediumDevice device2)
        {
            // Equality is decided by ProgrammingMediumDevice.Equals, with the stored device as the
            // receiver.
            return programmingMediumDevice != null && programmingMediumDevice.Equals(device2);
        }

        private bool IsSaveSupportAvailable()
        {
            return Status == FirmwareUpgradeStatus.CanRetry;
        }
    }
}
