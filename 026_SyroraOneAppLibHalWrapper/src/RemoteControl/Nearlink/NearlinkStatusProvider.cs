/*
 * Exposes nearlink support and companion pairing status to callers. Support is judged from the
 * "hi_state" service of the current session state. Statuses are fetched by running
 * IGetCompanionStatusCommand through the command executor.
 */
using System.Reactive;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Nearlink;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Nearlink;

internal sealed class NearlinkStatusProvider : INearlinkStatusProvider
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IHiCommandExecutor _commandExecutor;

    public NearlinkStatusProvider(ISessionStateTracker sessionStateTracker, IHiCommandExecutor commandExecutor)
    {
        _sessionStateTracker = sessionStateTracker;
        _commandExecutor = commandExecutor;
    }

    public bool IsNearlinkSupported
    {
        get
        {
            var service = _sessionStateTracker.CurrentState.GetAnyStatus<ActivatedStatus>().GetService("hi_state");
            // These are the same two service versions that GetCompanionStatusUtlCommand can read;
            // any other version counts as unsupported.
            return service is HiStateServiceV1V1 or HiStateServiceV2V0;
        }
    }

    public async Task<(Side side, bool isConnected)[]> GetCompanionStatuses()
    {
        var result = await _commandExecutor
            .ExecuteAsync<IGetCompanionStatusCommand, Unit, (Side Side, bool isPaired)[]>(Unit.Default);

        // An empty array is passed as the fallback for when the command yields no result.
        return result.GetResultOrDefault([]);
    }
}
