using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.HIConnectionManager;

/// <summary>
/// Both layers use the same flag values, so the value passes through by a cast.
/// </summary>
public static class CommunicationStateExtension
{
    public static CommunicationStates Convert(this ChipService.CommunicationStates communicationStates)
    {
        return (CommunicationStates)communicationStates;
    }
}
