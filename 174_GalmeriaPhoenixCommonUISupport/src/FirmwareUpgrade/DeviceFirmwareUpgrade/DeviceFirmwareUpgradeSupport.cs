/*
 * Connects the device firmware upgrade manager to the UI layer under one fixed session identifier.
 * Start, stop and upgrade requests are forwarded to the manager with that identifier. The
 * constructor subscribes to five device events on the event aggregator. Each handler drops and
 * logs events whose session identifier differs, and re-raises matching ones as .NET events on this
 * class. Because the export is a singleton, one set of subscriptions and one session identifier
 * serve every consumer.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    using System;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Support class for ConnectClip firmware upgrade.
    /// </summary>
    [Export(typeof(IDeviceFirmwareUpgradeDetectionSupport), typeof(IDeviceFirmwareUpgradeSupport), IsSingleton = true)]
    internal class DeviceFirmwareUpgradeSupport :
        IDeviceFirmwareUpgradeDetectionSupport,
        IDeviceFirmwareUpgradeSupport,
        ILoggable
    {
        private readonly Lazy<IDeviceFirmwareUpgradeManager> deviceFirmwareUpgradeManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<ILogging<DeviceFirmwareUpgradeSupport>> logging;

        /// <summary>
        /// Occurs when device upgrade latency is about to start or in progress.
        /// </summary>
        public event EventHandler<DeviceUpgradeLatencyEvent> DeviceUpgradeLatencyDetectedOrEnded;

        /// <summary>
        /// Occurs when device is detected.
        /// </summary>
        public event EventHandler<DeviceDetectedEvent> DeviceDetected;

        /// <summary>
        /// Occurs when device is removed.
        /// </summary>
        public event EventHandler<DeviceRemovedEvent> DeviceRemoved;

        /// <summary>
        /// Occurs when firmware upgrade progress changes.
        /// </summary>
        public event EventHandler<DeviceUpgradeProgressEvent> DeviceUpgradeProgress;

        /// <summary>
        /// Occurs when device firmware upgrade is finished (either successuful or failed).
        /// </summary>
        public event EventHandler<DeviceUpgradeFinishedEvent> DeviceUpgradeFinished;

        /// <summary>
        /// Gets the logging interface for logging events.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        /// <summary>
        /// The same identifier is passed to every manager call and compared with every incoming
        /// event, so only events tagged with it reach this class's subscribers.
        /// </summary>
        internal readonly string upgradeSessionGuid = "/U/CD/81F5AE64-EF67-4A8C-9F19-F0250F03AC66/";

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFirmwareUpgradeSupport"/> class.
        /// </summary>
        /// <param name="deviceFirmwareUpgradeManager">Instance of <see cref="IDeviceFirmwareUpgradeManager"/>. Used to delegates bussiness layer logic.</param>
        /// <param name="eventAggregator">Instance of <see cref="IEventAggregator"/>. Used to publish and subscribe to presentation events.</param>
        /// <param name="logging">Instance of <see cref="ILogging{DeviceFirmwareUpgradeSupport}"/> to log messages to. This instance is optional.</param>
        [ImportingConstructor]
        public DeviceFirmwareUpgradeSupport(
            Lazy<IDeviceFirmwareUpgradeManager> deviceFirmwareUpgradeManager,
            Lazy<IEventAggregator> eventAggregator,
            [Instance(IsOptional = true)] Lazy<ILogging<DeviceFirmwareUpgradeSupport>> logging = null)
        {
            this.deviceFirmwareUpgradeManager = deviceFirmwareUpgradeManager;
            this.eventAggregator = eventAggregator;
            this.logging = logging;

            // Subscribing in the constructor means events are relayed from the moment the instance
            // exists, even before StartDetecting is called.
            this.Subscribe();
        }

        #region  IDeviceFirmwareUpgradeDetectionSupport
        public void StartDetecting()
        {
            this.Log().Debug($"{nameof(DeviceFirmwareUpgradeSupport)}.{nameof(this.StartDetecting)} called with session ID {this.upgradeSessionGuid}");
            // Detection results come back asynchronously through the DeviceDetected and
            // DeviceRemoved events rather than as a return value.
            this.deviceFirmwareUpgradeManager.Value.StartDetecting(this.upgradeSessionGuid);
        }

        public void StopDetecting()
        {
            this.Log().Debug($"{nameof(DeviceFirmwareUpgradeSupport)}.{nameof(this.StopDetecting)} called with session ID {this.upgradeSessionGuid}");
            this.deviceFirmwareUpgradeManager.Value.StopDetecting(this.upgradeSessionGuid);
        }
        #endregion

        #region IDeviceFirmwareUpgradeSupport
        public void Upgrade(int serialNumber)
        {
            this.Log().Debug($"{nameof(DeviceFirmwareUpgradeSupport)}.{nameof(this.Upgrade)} called with session ID {this.upgradeSessionGuid}");
            // Progress and completion for this serial number are reported later through
            // DeviceUpgradeProgress and DeviceUpgradeFinished.
            this.deviceFirmwareUpgradeManager.Value.UploadCosmosDeviceFirmware(this.upgradeSessionGuid, serialNumber);
        }
        #endregion
        #region Private methods

        private void Subscribe()
        {
            // Each aggregator event type is wired to its own handler, which applies the session
            // filter before re-raising.
            this.eventAggregator.Value.Subscribe<DeviceUpgradeLatencyEvent>(this.OnDeviceUpgradeLatency, EventThread.Caller);
            this.eventAggregator.Value.Subscribe<DeviceDetectedEvent>(this.OnDeviceDetected, EventThread.Caller);
            this.eventAggregator.Value.Subscribe<DeviceRemovedEvent>(this.OnDeviceRemoved, EventThread.Caller);
            this.eventAggregator.Value.Subscribe<DeviceUpgradeFinishedEvent>(this.OnUpgradeFinished, EventThread.Caller);
            this.eventAggregator.Value.Subscribe<DeviceUpgradeProgressEvent>(this.OnDeviceUpgradeProgress, EventThread.Caller);
        }

        private void OnDeviceUpgradeProgress(DeviceUpgradeProgressEvent obj)
        {
            // This is an ordinal string comparison, so a session identifier that differs only in
            // letter case is also rejected.
            if (obj.UpgradeSessionId != this.upgradeSessionGuid)
            {
                this.Log().Debug($"Got {nameof(DeviceUpgradeProgressEvent)} with invalid {nameof(DeviceUpgradeProgressEvent.UpgradeSessionId)} of '{obj.UpgradeSessionId}'.");
                return;
            }

            // A matching event with no subscribers is dropped without any log entry.
            this.DeviceUpgradeProgress?.Invoke(this, obj);
        }

        private void OnDeviceDetected(DeviceDetectedEvent obj)
        {
            if (obj.UpgradeSessionId != this.upgradeSessionGuid)
            {
                this.Log().Debug($"Got {nameof(DeviceDetectedEvent)} with invalid {nameof(DeviceDetectedEvent.UpgradeSessionId)} of '{obj.UpgradeSessionId}'.");
                return;
            }

            this.DeviceDetected?.Invoke(this, obj);
        }

        private void OnDeviceRemoved(DeviceRemovedEvent obj)
        {
            if (obj.UpgradeSessionId != this.upgradeSessionGuid)
            {
                this.Log().Debug($"Got {nameof(DeviceRemovedEvent)} with invalid {nameof(DeviceRemovedEvent.UpgradeSessionId)} of '{obj.UpgradeSessionId}'.");
                return;
            }

            this.DeviceRemoved?.Invoke(this, obj);
        }

        private void OnDeviceUpgradeLatency(DeviceUpgradeLatencyEvent obj)
        {
            if (obj.UpgradeSessionId != this.upgradeSessionGuid)
            {
                this.Log().Debug($"Got {nameof(DeviceUpgradeLatencyEvent)} with invalid {nameof(DeviceUpgradeLatencyEvent.UpgradeSessionId)} of '{obj.UpgradeSessionId}'.");
                return;
            }

            this.DeviceUpgradeLatencyDetectedOrEnded?.Invoke(this, obj);
        }

        private void OnUpgradeFinished(DeviceUpgradeFinishedEvent obj)
        {
            if (obj.UpgradeSessionId != this.upgradeSessionGuid)
            {
                this.Log().Debug($"Got {nameof(DeviceUpgradeFinishedEvent)} with invalid {nameof(DeviceUpgradeFinishedEvent.UpgradeSessionId)} of '{obj.UpgradeSessionId}'.");
                return;
            }

            this.DeviceUpgradeFinished?.Invoke(this, obj);
        }
        #endregion
    }
}
