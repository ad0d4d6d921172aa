/*
 * Reset options: Soft, SoftSilent, Hard, or Reestablish.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ResetOptionDTOv1
    {
        Soft,
        SoftSilent,
        Hard,
        Reestablish
    }
}
