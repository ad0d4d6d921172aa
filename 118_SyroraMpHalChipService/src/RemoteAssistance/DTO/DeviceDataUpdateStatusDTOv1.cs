/*
 * Device data update progress, from None and Initial through updating to failed or updated.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum DeviceDataUpdateStatusDTOv1
    {
        None,
        Initial,
        UpdatingDeviceDataUpdatePackage,
        UpdatingDeviceDataUpdatePackageFailed,
        UpdatedDeviceDataUpdatePackage
    }
}
