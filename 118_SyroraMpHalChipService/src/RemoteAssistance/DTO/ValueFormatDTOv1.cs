/*
 * Value formats: Primitive, Converted, or Enumeration.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ValueFormatDTOv1
    {
        Primitive,
        Converted,
        Enumeration,
    }
}
