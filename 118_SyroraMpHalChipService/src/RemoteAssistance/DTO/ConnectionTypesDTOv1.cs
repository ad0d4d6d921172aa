/*
 * Connection types are numbered from 1, so the default value 0 matches no member.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ConnectionTypesDTOv1
    {
        Normal = 1,
        DeviceUpdate = 2,
        DeviceInitialize = 3,
    }
}
