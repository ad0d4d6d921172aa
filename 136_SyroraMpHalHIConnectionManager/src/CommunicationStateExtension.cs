using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.HIConnectionManager;

/// <summary>
/// Both layers use the same type, so the value passes through unchanged.
/// </summary>
public static class CommunicationStateExtension
{
    public static CommunicationStates Convert(this ChipService.CommunicationStates communicationStates)
    {
        return communicationStates;
    }
}
