/*
 * Event data that adds a program-changed flag and program name to the port.
 */
namespace Syrora.MpHal.ChipService;

internal class ChipControllerProgramChangedEventArgs : ChipControllerEventArgs
{
    public bool IsProgramChanged { get; set; }
    public string Program { get; set; }
}
