/*
 * Scanning types: Deterministic (0) or Timed (1).
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ScanningTypeDTOv1
    {
        Deterministic,
        Timed
    }
}
