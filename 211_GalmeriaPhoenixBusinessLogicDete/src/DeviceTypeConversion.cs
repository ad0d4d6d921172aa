namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System;

    /// <summary>
    /// The business-logic and the detect/connect DeviceType enums are numbered differently from
    /// the CROS members on, so a device type passes from one to the other by name. A name the
    /// target does not have becomes Unknown.
    /// </summary>
    internal static class DeviceTypeConversion
    {
        public static DeviceType ToDetectConnectDeviceType(this Galmeria.Phoenix.BusinessLogic.DeviceType deviceType)
        {
            return Enum.TryParse(deviceType.ToString(), out DeviceType converted) ? converted : DeviceType.Unknown;
        }

        public static Galmeria.Phoenix.BusinessLogic.DeviceType ToBusinessLogicDeviceType(this DeviceType deviceType)
        {
            return Enum.TryParse(deviceType.ToString(), out Galmeria.Phoenix.BusinessLogic.DeviceType converted) ? converted : Galmeria.Phoenix.BusinessLogic.DeviceType.Unknown;
        }
    }
}
