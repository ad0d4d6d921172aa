namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Common base of the chip command transfer objects; the JSON converter writes the concrete type
    /// name next to the fields, so a receiver rebuilds the right command.
    /// </summary>
    public abstract class ChipCommandDTOv1
    {
    }
}
