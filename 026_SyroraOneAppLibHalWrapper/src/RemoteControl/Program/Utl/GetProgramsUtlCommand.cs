/*
 * Reads the list of programs from each hearing instrument and returns one read-only list per side.
 * DispatchData passes only a ProgramControlServiceV2V0 to GetInstrumentData, which executes a
 * single program-info operation on the instrument's port. The info value is a dictionary whose
 * first entry holds the program entries. CanCreateProgram filters those entries, and CreateProgram
 * turns each accepted one into a HearingAidProgram. A side with no result or no usable data gets
 * an empty list rather than null.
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
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Utl;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.MpHal.MfDServiceManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Utl;

public sealed class GetProgramsUtlCommand : IGetProgramsCommand
{
    private readonly IMfDServiceManager _serviceManager;

    public GetProgramsUtlCommand(IMfDServiceManager serviceManager)
    {
        this._serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public bool CanBeBundled => true;

    public async Task<HiData<IReadOnlyList<HearingAidProgram>>> ExecuteAsync(
        ISessionState currentSessionState,
        global::System.Reactive.Unit parameter,
        CancellationToken token)
    {
        var results = await currentSessionState
            .ExecuteParallelOnActivatedUtlAsync<(Side, List<HearingAidProgram>)>("program_control", DispatchData);

        // When a side has no result, SingleOrDefault gives a default tuple with a null list, and
        // ?? turns that into an empty list. A duplicate side throws InvalidOperationException.
        var left = results.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2 ?? new List<HearingAidProgram>();
        var right = results.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2 ?? new List<HearingAidProgram>();

        return new HiData<IReadOnlyList<HearingAidProgram>>(left, right);
    }

    private async Task<(Side, List<HearingAidProgram>)> DispatchData(string sessionId, IHearingInstrument hi, UtlService service)
    {
        var hearingAidProgram = new List<HearingAidProgram>();

        if (service is ProgramControlServiceV2V0 programControlService)
        {
            return (await this.GetInstrumentData(sessionId, hi, programControlService));
        }
        // Services of another version give an empty list for the side, not null.
        return (hi.Side, hearingAidProgram);
    }

    private async Task<(Side, List<HearingAidProgram>)> GetInstrumentData(string sessionId, IHearingInstrument hi,
        ProgramControlServiceV2V0 service)
    {
        var programInfoOperationDeclaration = _serviceManager.GetOperationDeclaration(service.GetProgramInfo, sessionId, hi.Port);
        var builder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        builder.AddOperation(programInfoOperationDeclaration, new Dictionary<string, object>(), out var programInfoOperation);
        await _serviceManager.ExecuteAsync(sessionId, hi.Port, builder.Build());

        var infoObject = ((IDictionary<string, object>)programInfoOperation.Output)[service.InfoKey];

        var infoDict = infoObject as Dictionary<string, object>;
        // Only the value of the first entry is used; for example {k: [p0, p1]} yields [p0, p1]. If
        // Output holds no Dictionary<string, object> or an empty one, programsObject is null and
        // the list ends up empty.
        var programsObject = infoDict?.FirstOrDefault().Value;

        // Every element must be a Dictionary<string, object>, or Cast throws InvalidCastException
        // when ToList enumerates it.
        var program = (programsObject as IEnumerable)?.Cast<Dictionary<string, object>>()
                            .Where(p => CanCreateProgram(p, service))
                            .Select(p => CreateProgram(p, hi, service))
                            .ToList() as
                            List<HearingAidProgram>;

        program ??= new List<HearingAidProgram>();

        return (hi.Side, program);
    }

    /// <summary>
    /// The id and category only need to be present, while the name must be a string and both flags
    /// must be bools. A missing name, boostable or tinnitus key throws KeyNotFoundException from
    /// the indexer.
    /// </summary>
    private bool CanCreateProgram(Dictionary<string, object> data, ProgramControlServiceV2V0 service)
        => data.ContainsKey(service.ProgramIdKey)
           && data[service.NameKey] is string
           && data.ContainsKey(service.CategoryKey)
           && data[service.BoostableKey] is bool
           && data[service.TinnitusKey] is bool;

    private HearingAidProgram CreateProgram(
        Dictionary<string, object> data,
        IHearingInstrument hi,
        ProgramControlServiceV2V0 service)
    {
        // The category must be boxed as uint to unbox. A boxed int throws InvalidCastException,
        // since CanCreateProgram only checked that the key exists.
        var category = (UtlProgramCategory)(uint)data[service.CategoryKey];

        data.TryGetValue(service.MicKey, out var micObj);
        // The mic flag is optional. A missing key leaves micObj and mic null, while a value that
        // is not a bool throws on the unboxing cast.
        bool? mic = (bool?)micObj;

        // The id also goes through a uint unboxing before becoming an int, and the instrument's
        // side becomes the program's presence through ToPresence.
        return new HearingAidProgram(
            (int)(uint)data[service.ProgramIdKey],
            (string)data[service.NameKey],
            category.MapToCategory(),
            (bool)data[service.BoostableKey],
            (bool)data[service.TinnitusKey],
            mic,
            hi.Side.ToPresence()
        );
    }
}
