/*
 * Opens a new session. It builds session info from the app configuration, creates the session
 * under a fresh GUID id and assigns the medium. It then returns a state for that id, carrying the
 * previous instrument selection over when there was a pairing.
 */
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

internal sealed class OpenSessionCommand(
    IHIConnectionManager hiConnectionManager,
    IAppConfiguration appConfiguration,
    ISessionStateFactory sessionStateFactory) : IOpenSessionCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, string configuration,
        CancellationToken token)
    {
        SessionInfo sessionInfo = new()
        {
            ApplicationId = appConfiguration.ApplicationTypeId,
            ApplicationVersion = appConfiguration.ApplicationVersion.ToVersion(),
            ApplicationReleaseType = appConfiguration.ApplicationHiidReleaseType.ToString()
        };

        // Each call makes a new id, so each open starts a separate session. The previous session
        // is not closed here.
        string sessionId = Guid.NewGuid().ToString();
        hiConnectionManager.CreateSession(sessionId, sessionInfo);

        await hiConnectionManager.AssignMediumAsync(sessionId, configuration, token);

        // Both must hold: a non-empty pairing session id and at least one selected instrument.
        // Otherwise the selection and statuses are dropped.
        if (!string.IsNullOrEmpty(previousSessionState.PairingSessionId) &&
            previousSessionState.SelectedHearingInstruments.HasAnyHi)
        {
            return sessionStateFactory.InitializeWithSelection(previousSessionState, sessionId);
        }

        return sessionStateFactory.Initialize(sessionId);
    }
}
