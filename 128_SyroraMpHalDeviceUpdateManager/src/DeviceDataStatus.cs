/*
 * Holds an update token with the device data update status that a status query returns.
 */
using System;

namespace Syrora.MpHal.DeviceUpdateManager;

public class DeviceDataStatus
{
    public Guid UpdateToken { get; set; }
    public DeviceDataUpdateStatus DeviceDataUpdateStatus { get; set; }
}
