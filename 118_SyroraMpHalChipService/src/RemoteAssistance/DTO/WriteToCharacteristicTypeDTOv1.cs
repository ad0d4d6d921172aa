/*
 * Characteristic write modes: WithResponse or WithoutResponse.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum WriteToCharacteristicTypeDTOv1
    {
        WithResponse,
        WithoutResponse
    }
}
