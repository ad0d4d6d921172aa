/*
 * Supplies the device's configured first day of the week as a DayOfWeek.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;

public interface IDeviceCalendarSettings
{
    DayOfWeek GetFirstDayOfWeek();
}
