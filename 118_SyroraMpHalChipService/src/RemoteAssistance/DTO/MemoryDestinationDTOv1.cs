/*
 * Memory targets: NotSpecified, Ram, Nvram, or Both.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum MemoryDestinationDTOv1
    {
        NotSpecified,
        Ram,
        Nvram,
        Both
    }
}
