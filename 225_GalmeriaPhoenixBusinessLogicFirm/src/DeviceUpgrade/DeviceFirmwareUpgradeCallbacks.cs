/*
 * Forwards upgrade-session notifications to the fitting engine event broker, converting arguments
 * where the broker expects text: the device becomes its XML string and the upload status becomes
 * its enum name. It is exported as a singleton, and the cloud callbacks use it to flag latency for
 * each upgrade session.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    [Export(typeof(IDeviceFirmwareUpgradeCallbacks), IsSingleton = true)]
    internal class DeviceFirmwareUpgradeCallbacks : IDeviceFirmwareUpgradeCallbacks
    {
        private readonly IFittingEngineEventBroker eventBroker;

        [ImportingConstructor]
        public DeviceFirmwareUpgradeCallbacks(IFittingEngineEventBroker eventBroker)
        {
            this.eventBroker = eventBroker;
        }

        /// <summary>
        /// Raised with true when the cloud reports latency and with false once a final status
        /// arrives, keyed by session id.
        /// </summary>
        public void RaiseDeviceLatencyStatusChanged(
            string upgradeSessionId,
            bool latencyOccurred)
        {
            eventBroker.DeviceLatencyStatusChanged(upgradeSessionId, latencyOccurred);
        }

        public void RaiseDeviceDetected(string upgradeSessionId, StreamingDevice device)
        {
            // device must be non-null, since ToXmlString is called on it.
            eventBroker.DeviceDetected(upgradeSessionId, device.ToXmlString());
        }

        public void RaiseDeviceRemoved(string upgradeSessionId, int serialNumber)
        {
            eventBroker.DeviceRemoved(upgradeSessionId, serialNumber);
        }

        public void RaiseDeviceUpgradeProgress(
            string upgradeSessionId,
            int serialNumber,
            int percentDone,
            TimeSpan timeRemaining)
        {
            eventBroker.DeviceUpgradeProgress(upgradeSessionId, serialNumber, percentDone, timeRemaining);
        }

        public void RaiseDeviceUploadFinished(
            string upgradeSessionId,
            int serialNumber,
            DeviceUpgradeStatus status)
        {
            // The broker receives the enum's name as text rather than its numeric value.
            var statusStr = status.ToString();
            eventBroker.DeviceUploadFinished(upgradeSessionId, serialNumber, statusStr);
        }
    }
}
