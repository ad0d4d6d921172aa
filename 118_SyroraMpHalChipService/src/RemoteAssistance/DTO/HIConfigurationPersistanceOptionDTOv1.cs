/*
 * Persistence choices: Audible (0) or AudibleAndPersisted (1).
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum HIConfigurationPersistanceOptionDTOv1
    {
        Audible,
        AudibleAndPersisted,
    }
}
