/*
 * Key names used to look up manufacturer data and service UUIDs in advertisement data.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;

public static class Advertisement
{
    public const string DataManufacturerDataKey = "ManufacturerDataKey";
    public const string DataServiceUUIDsKey = "ServiceUUIDsKey";
}
