/*
 * Starts a device firmware upgrade by an integer serial number and reports device detection,
 * removal, upgrade latency, progress and completion through separate events. Upgrade returns
 * nothing, so a caller follows its progress and completion by subscribing to these events.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;


namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    public interface IDeviceFirmwareUpgradeSupport
    {
        event EventHandler<DeviceUpgradeLatencyEvent> DeviceUpgradeLatencyDetectedOrEnded;
        event EventHandler<DeviceDetectedEvent> DeviceDetected;
        event EventHandler<DeviceRemovedEvent> DeviceRemoved;
        event EventHandler<DeviceUpgradeProgressEvent> DeviceUpgradeProgress;
        event EventHandler<DeviceUpgradeFinishedEvent> DeviceUpgradeFinished;
        void Upgrade(int serialNumber);
    }
}
