/*
 * Bonding options: Create (0) or Remove (1).
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum BondingOptionDTOv1
    {
        Create,
        Remove

    }
}
