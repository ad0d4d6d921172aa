/*
 * Reads the program list of each activated hearing instrument through the legacy remote control
 * manager and returns it per side. For each instrument it first reads the program info version,
 * then compares it and the port with a per-side entry in the repository. On a match the stored
 * list is returned. Otherwise the program infos are read, converted to HearingAidProgram values
 * and written back to the repository with that version. A side without an activated instrument
 * gets an empty list.
 */
using Syrora.MpHal.LegacyRemoteControlManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Gatt;

public sealed class GetProgramsGattCommand : IGetProgramsCommand
{
    private readonly ILegacyRemoteControlManager _legacyRemoteControlManager;
    private readonly IRepository<CachedHearingAidProgramList> _repository;

    public GetProgramsGattCommand(
        ILegacyRemoteControlManager legacyRemoteControlManager,
        IRepository<CachedHearingAidProgramList> repository)
    {
        _legacyRemoteControlManager = legacyRemoteControlManager;
        _repository = repository;
    }

    /// <summary>
    /// Fixed repository keys, one per side, so each side reads and writes a single cache entry.
    /// </summary>
    private Guid LeftId => new Guid("0900EBA9-5EF3-4E66-A7C4-728C90F05D3A");
    private Guid RightId => new Guid("8B29528B-BC28-4FA6-AD49-5C2BBA2B38F0");

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<IReadOnlyList<HearingAidProgram>>> ExecuteAsync(ISessionState currentSessionState,
        Unit parameter,
        CancellationToken token)
    {
        var instrumentResults = await currentSessionState.ExecuteParallelOnActivatedAsync(GetInstrumentData);
        // When no instrument has that side, SingleOrDefault returns a default tuple whose Programs
        // is null, hence the empty list; two instruments on the same side would make it throw.
        var left = instrumentResults.SingleOrDefault(tuple => tuple.Side == Side.Left).Programs
                   ?? new List<HearingAidProgram>();
        var right = instrumentResults.SingleOrDefault(tuple => tuple.Side == Side.Right).Programs
                    ?? new List<HearingAidProgram>();

        return new HiData<IReadOnlyList<HearingAidProgram>>(left, right);
    }

    private async Task<(Side Side, List<HearingAidProgram> Programs)> GetInstrumentData(string sessionId,
        IHearingInstrument hi)
    {
        var storageId = hi.Side == Side.Left ? LeftId : RightId;
        var programInfoVersion = await _legacyRemoteControlManager.GetProgramInfoVersionAsync(sessionId, hi.Port)
            .ConfigureAwait(false);

        var cached = await _repository.GetAsync(storageId);
        // The cached list is only reused if it was stored for the same port and the same program
        // info version; a port change or a new version forces a fresh read.
        if (cached != null && cached.Port == hi.Port && programInfoVersion == cached.ProgramInfoVersion)
        {
            return (hi.Side, cached.Programs);
        }

        var programInfos = await _legacyRemoteControlManager.GetProgramInfoAsync(sessionId, hi.Port);
        var programs = programInfos.Select(p => CreateProgram(p, hi)).ToList();
        var cachedItem = new CachedHearingAidProgramList(storageId, hi.Port, programs, programInfoVersion);
        await _repository.PutAsync(cachedItem);
        return (hi.Side, programs);
    }

    private HearingAidProgram CreateProgram(ProgramInfo programInfo, IHearingInstrument hi)
    {
        // Converts between the two category types by going through ToString; when parsing fails,
        // the category falls back to GattProgramCategory.Default before it is mapped.
        var category = Enum.TryParse(programInfo.Category.ToString(), out GattProgramCategory categoryParsed)
            ? categoryParsed
            : GattProgramCategory.Default;
        return new HearingAidProgram(
            programInfo.Id,
            programInfo.Label,
            category.MapToCategory(),
            programInfo.Boostable,
            programInfo.Tinnitus,
            null,
            hi.Side.ToPresence());
    }
}
