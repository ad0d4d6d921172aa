/*
 * Asks for smart speaker module detection, via a medium-session transaction, to update and return
 * the aborted sides, and separately clears them.
 */
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Helpers.SmartSpeakerModuleReanalyzer;

internal interface ISmartSpeakerModuleDetection
{
    Task<StrictSide[]> UpdateAndGetAbortedSides(IMediumConnectionSessionTransaction mcTx);
    void ClearAbortedSides();
}
