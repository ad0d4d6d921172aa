/*
 * Two connection options: Exclusive (0) and Interactive (1).
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ConnectionOptionDTOv1
    {
        Exclusive,
        Interactive,
    }
}
