/*
 * Wraps an optional battery value as raw battery data with only the first field set; null stays
 * null.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Gatt;

internal static class BatteryGattExtensions
{
    public static BatteryRawData? Project(this int? value) 
        => value is null ? null : new(value.Value, null, null, null, null, null);
}
