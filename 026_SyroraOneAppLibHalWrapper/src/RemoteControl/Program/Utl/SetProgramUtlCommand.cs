/*
 * Switches the hearing instruments to a given program. ExecuteAsync runs DispatchData through the
 * session state for the "program_control" service. For a ProgramControlServiceV2V0,
 * SetProgramAsync checks the program against the instrument's side. It then executes a single
 * set-active-program operation carrying the program id on that instrument's port.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Utl;

/// <summary>
/// Command for sending program to HA
/// </summary>
public sealed class SetProgramUtlCommand : ISetProgramCommand
{
    private readonly IMfDServiceManager _serviceManager;

    /// <summary>
    /// Initializes a new instance of SetProgramUtlCommand
    /// </summary>
    /// <param name="serviceManager">MfD service manager</param>
    public SetProgramUtlCommand(IMfDServiceManager serviceManager)
    {
        this._serviceManager = serviceManager;
    }

    /// <inheritdoc />
    public CommandPriority Priority => CommandPriority.Standard;

    /// <inheritdoc />
    public async Task<Unit> ExecuteAsync(
        ISessionState currentSessionState,
        HearingAidProgram program,
        CancellationToken token)
    {
        // The lambda captures the program, so each DispatchData call receives the same one.
        await currentSessionState
            .ExecuteParallelOnExactlyActivatedUtlAsync("program_control", async (sessionId, hi, utlService) =>
                await this.DispatchData(sessionId, hi, program, utlService));
            return Unit.Default;
    }

    private Task DispatchData(string sessionId, IHearingInstrument hi, HearingAidProgram program,
        UtlService service)
    {
        if (service is ProgramControlServiceV2V0 programControlService)
        {
            return SetProgramAsync(sessionId, hi, program, programControlService);
        }

        // For other service versions nothing is sent to that instrument, and no error is raised.
        return Task.CompletedTask;
    }

    private Task SetProgramAsync(string sessionId, IHearingInstrument hi, HearingAidProgram program, ProgramControlServiceV2V0 service)
    {
        // When CheckIfSideMatches rejects the instrument's side, nothing is sent to this
        // instrument.
        if (!program.ProgramPresence.CheckIfSideMatches(hi.Side))
        {
            return Task.CompletedTask;
        }

        var setProgramOperationDeclaration = _serviceManager.GetOperationDeclaration(service.SetActiveProgram, sessionId, hi.Port);
        // The only parameter is the program id under the service's id key, for example
        // {ProgramIdKey: 2} for program 2.
        var operationParameters = new Dictionary<string, object>
        {
            { service.ProgramIdKey, program.Id }
        };

        var builder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        // The operation handle is discarded because setting the program reads no output.
        builder.AddOperation(setProgramOperationDeclaration, operationParameters, out var _);

        // The task is returned rather than awaited here, so a failure surfaces at the await inside
        // the lambda in ExecuteAsync.
        return _serviceManager.ExecuteAsync(sessionId, hi.Port, builder.Build());
    }
}
