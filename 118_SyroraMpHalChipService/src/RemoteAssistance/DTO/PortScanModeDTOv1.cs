/*
 * Port scan modes: Discover, AlreadyBonded, or ConnectedInstruments.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum PortScanModeDTOv1
    {
        Discover,
        AlreadyBonded,
        ConnectedInstruments,
    }
}
