/*
 * Collects, for each hearing instrument, the core dump ids stored on it, keyed by the instrument's
 * serial number. ExecuteAsync hands ReadCoreDumpIds to the session state to run for the
 * "core_dump" service, then merges the results that are not null. Each read makes two device round
 * trips through the service manager: one package fetches the count info, then one package holds an
 * id query per position. Only CoreDumpsServiceV1V0 is handled; any other service gives no entry
 * for that instrument.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps.Command.Models;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps.Command;

internal sealed class GetCoreDumpIdsCommand(IMfDServiceManager serviceManager, IAppLogger<GetCoreDumpIdsCommand> logger) : IGetCoreDumpIdsCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<IDictionary<string, IEnumerable<int>>> ExecuteAsync(ISessionState currentSessionState, Unit param, CancellationToken token)
    {
        IDictionary<string, IEnumerable<int>> coreDumpsFromDevices = new Dictionary<string, IEnumerable<int>>();

        // Each element is one instrument's result; null means its service was unsupported or
        // returned incomplete info.
        KeyValuePair<string, IEnumerable<int>>?[] coreDumpIdsForHis = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("core_dump", ReadCoreDumpIds);
        foreach (KeyValuePair<string, IEnumerable<int>>? coreDump in coreDumpIdsForHis)
        {
            if (coreDump is not null)
            {
                // Dictionary.Add throws ArgumentException if two instruments report the same
                // serial number.
                coreDumpsFromDevices.Add(coreDump.Value);
            }
        }

        return coreDumpsFromDevices;
    }

    /// <summary>
    /// Returns null, which leaves the instrument out, when the service type is unknown or the info
    /// lacks either field; otherwise AvailableCoreDumps sets how many positions are queried.
    /// </summary>
    private async Task<KeyValuePair<string, IEnumerable<int>>?> ReadCoreDumpIds(string sessionId, IHearingInstrument hi, UtlService service)
    {
        RawCoreDumpsInfo? coreDumpsInfo = await DispatchCoreDumpsInfo(sessionId, hi, service);
        if (coreDumpsInfo == null)
        {
            return null;
        }

        // Both the count and the last read id must be present, yet only AvailableCoreDumps drives
        // the id query; LastCount is just logged.
        if (coreDumpsInfo is not { AvailableCoreDumps: not null, LastCount: not null })
        {
            logger.Error("Problem with core dumps service ({serviceVersion}). Cannot get core dump info", new object[] { service.Version });
            return null;
        }

        logger.Debug("There are {AvailableCoreDumps} core dumps on {Side} Hi. The last read id is {LastCount}", new object[] { coreDumpsInfo.AvailableCoreDumps, hi.Side, coreDumpsInfo.LastCount });

        IEnumerable<int> coreDumpIds = await DispatchCoreDumpIds(sessionId, hi, service, coreDumpsInfo.AvailableCoreDumps.Value);
        return new KeyValuePair<string, IEnumerable<int>>(hi.GetSerialNumber(), coreDumpIds);

    }

    private async Task<RawCoreDumpsInfo?> DispatchCoreDumpsInfo(string sessionId, IHearingInstrument hi, UtlService service)
    {
        return service switch
        {
            CoreDumpsServiceV1V0 coreDumpsServiceV1V0 => await GetCoreDumpsInfo(sessionId, hi, coreDumpsServiceV1V0),
            _ => null
        };
    }

    private async Task<IEnumerable<int>> DispatchCoreDumpIds(string sessionId, IHearingInstrument hi, UtlService service, int availableCoreDumps)
    {
        return service switch
        {
            CoreDumpsServiceV1V0 coreDumpsServiceV1V0 => await GetCoreDumpIds(sessionId, hi, coreDumpsServiceV1V0, availableCoreDumps),
            _ => new List<int>()
        };
    }

    /// <summary>
    /// Sends one operation with no arguments and wraps its output. The output is read from the out
    /// operation only after ExecuteAsync has run the package, and an output that is not a
    /// dictionary fails the cast.
    /// </summary>
    private async Task<RawCoreDumpsInfo> GetCoreDumpsInfo(string sessionId, IHearingInstrument hi, CoreDumpsServiceV1V0 service)
    {
        IMfDOperationDeclaration infoFunction = serviceManager.GetOperationDeclaration(service.GetCoreDumpInfo, sessionId, hi.Port);
        IMfDServiceOperationPackageBuilder infoPackageBuilder = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port)
            .AddOperation(infoFunction, new Dictionary<string, object>(), out IMfDServiceOperation infoServiceOperation);

        IMfDServiceOperationPackage infoPackage = infoPackageBuilder.Build();
        await serviceManager.ExecuteAsync(sessionId, hi.Port, infoPackage);
        RawCoreDumpsInfo rawCoreDumpsInfo = new((IDictionary<string, object>)infoServiceOperation.Output);
        return rawCoreDumpsInfo;
    }

    private async Task<IEnumerable<int>> GetCoreDumpIds(string sessionId, IHearingInstrument hi, CoreDumpsServiceV1V0 service, int availableCoreDumps)
    {
        IMfDServiceOperationPackageBuilder idPackageBuilder = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        List<IMfDServiceOperation> infoServiceOperations = new();

        // Positions are zero-based: with availableCoreDumps of 3 the package holds queries for
        // positions 0, 1 and 2, all sent in one ExecuteAsync. A count of zero or less adds no
        // operations.
        for (int i = 0; i < availableCoreDumps; i++)
        {
            Dictionary<string, object> id = new() { { "position", i } };
            IMfDOperationDeclaration operation = serviceManager.GetOperationDeclaration(service.GetCoreDumpId, sessionId, hi.Port);
            idPackageBuilder.AddOperation(operation, id, out IMfDServiceOperation infoServiceOperation);
            infoServiceOperations.Add(infoServiceOperation);
        }

        IMfDServiceOperationPackage idPackage = idPackageBuilder.Build();
        await serviceManager.ExecuteAsync(sessionId, hi.Port, idPackage);
        // A core_dump_id that is not an int becomes null through the as-cast, and Select keeps the
        // order of positions.
        IEnumerable<int> ids = infoServiceOperations.Select(x => ((IDictionary<string, object>)x.Output)["core_dump_id"] as int?).WithValue();
        return ids;
    }
}
