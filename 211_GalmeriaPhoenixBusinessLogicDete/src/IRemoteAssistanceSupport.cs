using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

internal interface IRemoteAssistanceSupport
{
    /// <summary>
    /// Checks whether the instrument's brand is allowed for this fitting session.
    /// </summary>
    bool IsHiBrandAllowed(string fittingSessionId, PhoenixCompleteInstrument phoenixInstrumentHal);
}
