/*
 * Memory actions: Read, Write, or ReadChipCache.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum MemoryActionDTOv1
    {
        Read,
        Write,
        ReadChipCache
    }
}
