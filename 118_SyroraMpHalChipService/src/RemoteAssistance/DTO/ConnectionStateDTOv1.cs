/*
 * Six connection states, numbered 0 (Connected) to 5 (Closing).
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ConnectionStateDTOv1
    {
        Connected,
        Interactive,
        Uninitialized,
        Error,
        Disconnecting,
        Closing,
    }
}
