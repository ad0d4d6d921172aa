/*
 * Application identifiers: Primary (0) or Maintenance (1).
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum HiApplicationIdDTOv1
    {
        Primary,
        Maintenance
    }
}
