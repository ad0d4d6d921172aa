/*
 * Holds GATT service and characteristic UUID strings; battery entries appear both as full 128-bit
 * UUIDs and as short 16-bit forms.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class BatteryServiceCharacteristic
{
    /// <summary>
    /// The short form is the 16-bit value inside the Bluetooth base UUID.
    /// </summary>
    public const string BatteryLevelFull = "00002A19-0000-1000-8000-00805F9B34FB";
    public const string BatteryLevelShort = "2A19";
}

internal static class GattServices
{
    public const string GalmeriaBonding = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
    public const string GalmeriaHiService = "56772EAF-2153-4F74-ACF3-4368D99FBF5A";
    public const string BatteryServiceShort = "180F";
    public const string BatteryServiceFull = "0000180F-0000-1000-8000-00805F9B34FB";
}
