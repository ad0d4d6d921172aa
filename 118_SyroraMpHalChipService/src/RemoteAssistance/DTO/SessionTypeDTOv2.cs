/*
 * Session types with None at 0; Interactive takes value 3, which Shared holds in SessionTypeDTOv1.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum SessionTypeDTOv2
    {
        None = 0,
        Exclusive = 1,
        ExclusiveWrite = 2,
        Interactive = 3,
        ReadOnly = 4,
        DeviceUpdate = 5,
        Dfi = 6,
        FirmwareImageWrite = 7,
    }
}
