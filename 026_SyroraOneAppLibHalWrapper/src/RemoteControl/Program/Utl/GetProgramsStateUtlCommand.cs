/*
 * Reads the active program from each hearing instrument and returns it as left and right data.
 * ExecuteAsync hands DispatchData to the session state for the "program_control" service.
 * DispatchData passes only a ProgramControlServiceV2V0 on to GetInstrumentData. GetInstrumentData
 * builds a one-operation package for the active-program operation, executes it on the instrument's
 * port and reads the program id from the operation's output. The side-tagged results are then
 * split into left and right.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Utl;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.MpHal.MfDServiceManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Utl;

public sealed class GetProgramsStateUtlCommand : IGetProgramsStateCommand
{
    private readonly IMfDServiceManager _serviceManager;

    public GetProgramsStateUtlCommand(IMfDServiceManager serviceManager)
    {
        this._serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public bool CanBeBundled => true;

    public async Task<HiData<HalSelectedProgram>> ExecuteAsync(
        ISessionState currentSessionState,
        global::System.Reactive.Unit parameter,
        CancellationToken token)
    {
        // Each result is tagged with its Side so the list can be split into left and right below.
        var results = await currentSessionState
            .ExecuteParallelOnActivatedUtlAsync<(Side, HalSelectedProgram)>("program_control", DispatchData);

        // If no result has this side, SingleOrDefault yields a default tuple whose Item2 is null,
        // so that side's program is null. Two results for the same side throw
        // InvalidOperationException.
        var left = results.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2;
        var right = results.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2;

        return new HiData<HalSelectedProgram>(left, right);
    }

    private async Task<(Side, HalSelectedProgram)> DispatchData(string sessionId, IHearingInstrument hi, UtlService service)
    {
        if (service is ProgramControlServiceV2V0 programControlService)
        {
            return (await GetInstrumentData(sessionId, hi, programControlService));
        }

        // Any other service version still reports its side, but with a null program.
        return (hi.Side, null);
    }

    private async Task<(Side, HalSelectedProgram)> GetInstrumentData(string sessionId, IHearingInstrument hi,
        ProgramControlServiceV2V0 service)
    {
        // The declaration, the builder and the execution are all bound to the same session id and
        // port.
        var programInfoOperationDeclaration = _serviceManager.GetOperationDeclaration(service.GetActiveProgram, sessionId, hi.Port);
        var builder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        // Reading the active program takes no parameters. The out handle is kept because its
        // Output holds the result.
        builder.AddOperation(programInfoOperationDeclaration, new Dictionary<string, object>(), out var activeProgramOperation);
        await _serviceManager.ExecuteAsync(sessionId, hi.Port, builder.Build());

        // Output is only populated after ExecuteAsync completes, so this read must stay after the
        // await. A missing key throws KeyNotFoundException and a value that is not a boxed number
        // throws on the conversion.
        var program = ((IDictionary<string, object>)activeProgramOperation.Output)[service.ProgramIdKey];
        // A null value converts to 0. For example, a boxed uint 3 gives program id 3.
        var programId = Convert.ToInt32(program);

        return (hi.Side, new HalSelectedProgram(hi.Port, programId));
    }
}
