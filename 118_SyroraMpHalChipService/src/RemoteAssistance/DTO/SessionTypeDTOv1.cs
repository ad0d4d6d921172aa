/*
 * Session types numbered 1 to 8, with None last at 8 and Shared at 3.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum SessionTypeDTOv1
    {
        Exclusive = 1,
        ExclusiveWrite = 2,
        Shared = 3,
        ReadOnly = 4,
        DeviceUpdate = 5,
        Dfi = 6,
        FirmwareImageWrite = 7,
        None = 8,
    }
}
