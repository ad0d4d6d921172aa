/*
 * Event carrying a new DeviceInfo, published through the Phoenix event system.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

public class VerifitDeviceInfoChangedEvent : PhoenixEvent<VerifitDeviceInfoChangedEvent>
{
    public DeviceInfo NewDeviceInfo { get; set; }
}
