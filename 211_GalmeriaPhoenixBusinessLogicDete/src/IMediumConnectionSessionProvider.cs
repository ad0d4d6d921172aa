// using Galmeria.Phoenix.BusinessLogic.HalDevice;
// using Galmeria.Phoenix.BusinessLogic.Logging;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// Finds or creates the medium connection session for a fitting session, or updates the medium of
/// an existing session.
/// </summary>
internal interface IMediumConnectionSessionProvider
{
    Task<MediumConnectionSessionCreationResult> FindOrCreateMediumConnectionSessionAsync(string fittingSessionId,
        CommunicationMedium medium, bool enableCoreDumpQuerying);

    /// <summary>
    /// Synchronous, unlike the lookup; it takes the same medium and core-dump flag and applies them
    /// to an existing session.
    /// </summary>
    void UpdateMediumInExistingSession(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying);
}
