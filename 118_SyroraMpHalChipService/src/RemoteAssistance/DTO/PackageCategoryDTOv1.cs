/*
 * Package category with a single member, SpokenNotifications, explicitly valued 2.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum PackageCategoryDTOv1
    {
        SpokenNotifications = 2,
    }
}
