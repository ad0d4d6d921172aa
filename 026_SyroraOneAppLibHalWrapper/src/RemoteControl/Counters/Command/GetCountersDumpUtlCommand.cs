/*
 * Reads counter logs from hearing instruments through their "hilogs" service and turns each
 * instrument's data into a RawCountersDump. ExecuteAsync hands ReadCounterDumps to the session
 * state, which runs it in parallel per instrument. Each run first requests a counters info record,
 * then uses that record's available session counts to request the counters themselves. Both steps
 * dispatch on the concrete service version (V1V0, V2V0 or V2V1) and are built as operation
 * packages that the service manager executes for the instrument's port. The V2 variants also send
 * the current time to the instrument in the same package as the info request.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework.DateTime;

using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command
{
    /// <summary>
    /// Apart from the two injected services it holds no state, so the parallel per-instrument calls
    /// share only those two objects.
    /// </summary>
    internal sealed class GetCountersDumpUtlCommand : IGetCountersDumpCommand
    {
        /// <summary>
        /// Every operation declaration, package builder, execution and service catalog lookup in
        /// this class goes through this manager, keyed by session id and instrument port.
        /// </summary>
        private IMfDServiceManager _mfdServiceManager;
        /// <summary>
        /// Read only by the V2V0 and V2V1 info requests, which send the current time to the
        /// instrument.
        /// </summary>
        private IDateTimeProvider _dateTimeProvider;

        public GetCountersDumpUtlCommand(IMfDServiceManager serviceManager, IDateTimeProvider dateTimeProvider)
        {
            _mfdServiceManager = serviceManager;
            _dateTimeProvider = dateTimeProvider;
        }

        public CommandPriority Priority => CommandPriority.Standard;

        public bool CanBeBundled => false;

        /// <summary>
        /// The parameter and token are not passed on; the work per instrument is done entirely by
        /// ReadCounterDumps.
        /// </summary>
        public async Task<IEnumerable<RawCountersDump>> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
        {
            // The service name given here must match the one looked up in GetServiceVersion, since
            // the version recorded in each dump comes from that second lookup.
            var dumps = await currentSessionState.ExecuteParallelOnActivatedAndNotInChargerUtlAsync("hilogs", ReadCounterDumps);
            // ReadCounterDumps returns null for an unrecognised service version, so the collected
            // results are passed through WithValue before being returned.
            return dumps.WithValue();
        }

        /// <summary>
        /// The order is fixed: the info record must exist before counters are requested, because
        /// its session counts decide how many counter operations are built.
        /// </summary>
        private async Task<RawCountersDump> ReadCounterDumps(string sessionId, IHearingInstrument hi, UtlService service)
        {
            var info = await DispatchInfoData(sessionId, hi, service);

            // A null info record only comes from DispatchInfoData's fallback, which means the
            // service object matched none of the three handled versions; no counters are requested
            // then.
            if (info is null)
            {
                return null;
            }

            var counters = await DispatchCountersData(sessionId, hi, info, service);
            // DispatchCountersData also has a null fallback, so an empty list keeps the dump's
            // counters non-null.
            counters = counters ?? new List<RawCounter>();

            // The version is read from the port's service catalog rather than from the service
            // object passed in.
            var version = GetServiceVersion(sessionId, hi.Port);

            return new RawCountersDump(hi.Side,
                hi.GetProductName(),
                hi.IdentificationData.SoftwareRevisionString,
                hi.IdentificationData.SerialNumber,
                info,
                counters,
                version);
        }

        /// <summary>
        /// Picks the GetCountersInfoData overload matching the runtime type of the service; C#
        /// tests the cases top to bottom and the first match wins.
        /// </summary>
        private async Task<RawCountersInfo> DispatchInfoData(string sessionId, IHearingInstrument hi, UtlService service)
        {
            switch (service)
            {
                case HiLogsServiceV1V0 serviceV1V0:
                    return await GetCountersInfoData(sessionId, hi, serviceV1V0);
                case HiLogsServiceV2V0 serviceV2V0:
                    return await GetCountersInfoData(sessionId, hi, serviceV2V0);
                case HiLogsServiceV2V1 serviceV2V1:
                    return await GetCountersInfoData(sessionId, hi, serviceV2V1);
            }

            // Reached for any other service type, and ReadCounterDumps then stops early with a
            // null dump.
            return null;
        }

        /// <summary>
        /// Same dispatch as DispatchInfoData, but passing the info record on so the overload can
        /// size its request.
        /// </summary>
        private async Task<IEnumerable<RawCounter>> DispatchCountersData(string sessionId, IHearingInstrument hi, RawCountersInfo info, UtlService service)
        {
            switch (service)
            {
                case HiLogsServiceV1V0 serviceV1V0:
                    return await GetCountersData(sessionId, hi, info, serviceV1V0);
                case HiLogsServiceV2V0 serviceV2V0:
                    return await GetCountersData(sessionId, hi, info, serviceV2V0);
                case HiLogsServiceV2V1 serviceV2V1:
                    return await GetCountersData(sessionId, hi, info, serviceV2V1);
            }

            return null;
        }

        private System.Version GetServiceVersion(string sessionId, string hiPort)
        {
            var serviceCatalog = _mfdServiceManager.GetServiceCatalog(sessionId, hiPort);
            var service = serviceCatalog.FindService("hilogs");
            return service.Version;
        }

        /// <summary>
        /// A package with a single info operation with empty input; the V1V0 info step sends no
        /// time to the instrument.
        /// </summary>
        private async Task<RawCountersInfo> GetCountersInfoData(string sessionId, IHearingInstrument hi, HiLogsServiceV1V0 service)
        {
            var countersInfoLogDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetCountersLogInfo, sessionId, hi.Port);

            IMfDServiceOperation infoServiceOperation;
            // The out variable is the handle whose Output is read once the package has run.
            var operationPackageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port)
                                                            .AddOperation(countersInfoLogDeclaration, new() { }, out infoServiceOperation);

            var operationPackage = operationPackageBuilder.Build();
            await _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, operationPackage);

            // Output is read only after ExecuteAsync has been awaited, and is cast to a
            // string-keyed dictionary for the V1V0 info parser.
            return new RawCountersInfoV1V0((IDictionary<string, object>)infoServiceOperation.Output);
        }

        /// <summary>
        /// Builds one GetCounters operation per requested session and executes them all in a single
        /// package. For example, with fitting 1, daily 3 and monthly 4 the package gets seven
        /// operations: fitting offset 0, daily offsets 0, 1, 2 and monthly offsets 1, 2, 3.
        /// </summary>
        private async Task<IEnumerable<RawCounter>> GetCountersData(string sessionId, IHearingInstrument hi, RawCountersInfo countersInfo, HiLogsServiceV1V0 service)
        {
            var countersDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetCounters, sessionId, hi.Port);
            var operationPackageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

            IMfDServiceOperation countersOperation;

            // Only an exact count of 1 adds the fitting-session request; 0 or any other value adds
            // none.
            if (countersInfo.AvailableFittingSessions == 1)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV1V0.CountersKeys.SamplingType] = HiLogsServiceV1V0.SamplingType.LastFittingSession,
                    [HiLogsServiceV1V0.CountersKeys.SessionsFromNow] = 0
                }, out countersOperation);
            }
            // Daily offsets run from 0 to AvailableDailySessions minus 1; a count of 0 or less
            // adds nothing.
            for (int i = 0; i < countersInfo.AvailableDailySessions; i++)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV1V0.CountersKeys.SamplingType] = HiLogsServiceV1V0.SamplingType.DailySessionSampling,
                    [HiLogsServiceV1V0.CountersKeys.SessionsFromNow] = i
                }, out countersOperation);
            }
            // Monthly offsets start at 1, so offset 0 is never requested and a count of 1 or less
            // adds nothing.
            for (int i = 1; i < countersInfo.AvailableMonthlySessions; i++)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV1V0.CountersKeys.SamplingType] = HiLogsServiceV1V0.SamplingType.MonthlySessionSampling,
                    [HiLogsServiceV1V0.CountersKeys.SessionsFromNow] = i
                }, out countersOperation);

            }
            // AddKeepSession is applied only to the counters package, not to the info package, and
            // the package is executed even when no counter operation was added.
            var operationPackage = operationPackageBuilder.AddKeepSession().Build();
            await _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, operationPackage);

            // Each counter is tagged with the sampling type and offset read back from its own
            // operation's Input, so the tagging does not depend on the order in which operations
            // were added.
            return operationPackage.Operations
                            .Select(x =>
                            {
                                // The Select is deferred, so these casts and dictionary lookups
                                // run only when the returned sequence is enumerated, and again on
                                // every enumeration; a missing key or wrong type surfaces there,
                                // not inside this method.
                                return (
                                    counterInfo: (IDictionary<string, object>)((IDictionary<string, object>)x.Output)[HiLogsServiceV1V0.CountersKeys.CounterInfo],
                                    samplingType: (HiLogsServiceV1V0.SamplingType)((IDictionary<string, object>)x.Input)[HiLogsServiceV1V0.CountersKeys.SamplingType],
                                    sessionsFromNow: (int)((IDictionary<string, object>)x.Input)[HiLogsServiceV1V0.CountersKeys.SessionsFromNow]
                                    );
                            })
                            .Select(x => new RawCounterV1V0(x.counterInfo, x.samplingType, x.sessionsFromNow));
        }

        /// <summary>
        /// Same info request as the V1V0 overload, plus a SetTime operation added after it in the
        /// same package and executed together with it.
        /// </summary>
        private async Task<RawCountersInfo> GetCountersInfoData(string sessionId, IHearingInstrument hi, HiLogsServiceV2V0 service)
        {
            var countersInfoLogDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetCountersLogInfo, sessionId, hi.Port);

            var setTimeDeclaration = _mfdServiceManager.GetOperationDeclaration(service.SetTime, sessionId, hi.Port);
            // The provider's current UTC time is converted to the instrument's seconds-based time
            // by HiTimeStamp, then narrowed to int for the SetTime input.
            var nowTimeStamp = new HiTimeStamp(_dateTimeProvider.GetOffsetCurrentUtc()).ToHearingInstrumentTimeSeconds();

            IMfDServiceOperation infoServiceOperation;
            IMfDServiceOperation setTimeOperation;

            // The SetTime handle is captured but its output is not read; only the info operation's
            // Output feeds the result.
            var operationPackageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port)
                                                            .AddOperation(countersInfoLogDeclaration, new() { }, out infoServiceOperation)
                                                            .AddOperation(setTimeDeclaration, new()
                                                            {
                                                                [HiLogsServiceV2V0.SetTimeKeys.Time] = (int)nowTimeStamp,
                                                            }, out setTimeOperation);

            var operationPackage = operationPackageBuilder.Build();
            await _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, operationPackage);

            // Parsed with the V2V0 info type, whose counts drive the matching GetCountersData
            // overload.
            return new RawCountersInfoV2V0((IDictionary<string, object>)infoServiceOperation.Output);
        }

        /// <summary>
        /// Same request plan as the V1V0 overload (fitting only when exactly 1, daily offsets from
        /// 0, monthly offsets from 1), using the V2V0 keys and enum values.
        /// </summary>
        private async Task<IEnumerable<RawCounter>> GetCountersData(string sessionId, IHearingInstrument hi, RawCountersInfo countersInfo, HiLogsServiceV2V0 service)
        {
            var countersDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetCounters, sessionId, hi.Port);
            var operationPackageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

            IMfDServiceOperation countersOperation;

            if (countersInfo.AvailableFittingSessions == 1)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV2V0.CountersKeys.SamplingType] = HiLogsServiceV2V0.SamplingType.LastFittingSession,
                    [HiLogsServiceV2V0.CountersKeys.SessionsFromNow] = 0
                }, out countersOperation);
            }
            for (int i = 0; i < countersInfo.AvailableDailySessions; i++)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV2V0.CountersKeys.SamplingType] = HiLogsServiceV2V0.SamplingType.DailySessionSampling,
                    [HiLogsServiceV2V0.CountersKeys.SessionsFromNow] = i
                }, out countersOperation);
            }
            for (int i = 1; i < countersInfo.AvailableMonthlySessions; i++)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV2V0.CountersKeys.SamplingType] = HiLogsServiceV2V0.SamplingType.MonthlySessionSampling,
                    [HiLogsServiceV2V0.CountersKeys.SessionsFromNow] = i
                }, out countersOperation);
            }
            // As for V1V0, AddKeepSession is applied only here, and the package runs even if no
            // counter operation was added.
            var operationPackage = operationPackageBuilder.AddKeepSession().Build();
            await _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, operationPackage);

            // Deferred projection as in the V1V0 overload; each entry becomes a RawCounterV2V0
            // tagged from its own operation's Input.
            return operationPackage.Operations
                            .Select(x =>
                            {
                                return (
                                    counterInfo: (IDictionary<string, object>)((IDictionary<string, object>)x.Output)[HiLogsServiceV2V0.CountersKeys.CounterInfo],
                                    samplingType: (HiLogsServiceV2V0.SamplingType)((IDictionary<string, object>)x.Input)[HiLogsServiceV2V0.CountersKeys.SamplingType],
                                    sessionsFromNow: (int)((IDictionary<string, object>)x.Input)[HiLogsServiceV2V0.CountersKeys.SessionsFromNow]
                                    );
                            })
                            .Select(x => new RawCounterV2V0(x.counterInfo, x.samplingType, x.sessionsFromNow));
        }

        /// <summary>
        /// Identical in shape to the V2V0 info request, including the SetTime operation, but uses
        /// the V2V1 keys and parser.
        /// </summary>
        private async Task<RawCountersInfo> GetCountersInfoData(string sessionId, IHearingInstrument hi, HiLogsServiceV2V1 service)
        {
            var countersInfoLogDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetCountersLogInfo, sessionId, hi.Port);

            var setTimeDeclaration = _mfdServiceManager.GetOperationDeclaration(service.SetTime, sessionId, hi.Port);
            // Same time conversion as in the V2V0 overload, sent through the V2V1 SetTime key.
            var nowTimeStamp = new HiTimeStamp(_dateTimeProvider.GetOffsetCurrentUtc()).ToHearingInstrumentTimeSeconds();

            IMfDServiceOperation infoServiceOperation;
            IMfDServiceOperation setTimeOperation;

            var operationPackageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port)
                                                            .AddOperation(countersInfoLogDeclaration, new () { }, out infoServiceOperation)
                                                            .AddOperation(setTimeDeclaration, new()
                                                            {
                                                                [HiLogsServiceV2V1.SetTimeKeys.Time] = (int)nowTimeStamp,
                                                            }, out setTimeOperation);

            var operationPackage = operationPackageBuilder.Build();
            await _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, operationPackage);

            return new RawCountersInfoV2V1((IDictionary<string, object>)infoServiceOperation.Output);
        }

        /// <summary>
        /// Same request plan as the other two overloads, with the V2V1 keys and enum values;
        /// fitting 1, daily 2 and monthly 1 would yield three operations: fitting 0 and daily 0, 1.
        /// </summary>
        private async Task<IEnumerable<RawCounter>> GetCountersData(string sessionId, IHearingInstrument hi, RawCountersInfo countersInfo, HiLogsServiceV2V1 service)
        {
            var countersDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetCounters, sessionId, hi.Port);
            var operationPackageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

            IMfDServiceOperation countersOperation;

            if (countersInfo.AvailableFittingSessions == 1)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV2V1.CountersKeys.SamplingType] = HiLogsServiceV2V1.SamplingType.LastFittingSession,
                    [HiLogsServiceV2V1.CountersKeys.SessionsFromNow] = 0
                }, out countersOperation);
            }
            for (int i = 0; i < countersInfo.AvailableDailySessions; i++)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV2V1.CountersKeys.SamplingType] = HiLogsServiceV2V1.SamplingType.DailySessionSampling,
                    [HiLogsServiceV2V1.CountersKeys.SessionsFromNow] = i
                }, out countersOperation);
            }
            // As in the other versions, monthly offsets start at 1, so offset 0 is never
            // requested.
            for (int i = 1; i < countersInfo.AvailableMonthlySessions; i++)
            {
                operationPackageBuilder.AddOperation(countersDeclaration, new()
                {
                    [HiLogsServiceV2V1.CountersKeys.SamplingType] = HiLogsServiceV2V1.SamplingType.MonthlySessionSampling,
                    [HiLogsServiceV2V1.CountersKeys.SessionsFromNow] = i
                }, out countersOperation);

            }
            var operationPackage = operationPackageBuilder.AddKeepSession().Build();
            await _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, operationPackage);

            // Deferred as in the other overloads; each entry becomes a RawCounterV2V1 built from
            // its output CounterInfo and its input sampling type and offset.
            return operationPackage.Operations
                            .Select(x =>
                            {
                                return (
                                    counterInfo: (IDictionary<string, object>)((IDictionary<string, object>)x.Output)[HiLogsServiceV2V1.CountersKeys.CounterInfo],
                                    samplingType: (HiLogsServiceV2V1.SamplingType)((IDictionary<string, object>)x.Input)[HiLogsServiceV2V1.CountersKeys.SamplingType],
                                    sessionsFromNow: (int)((IDictionary<string, object>)x.Input)[HiLogsServiceV2V1.CountersKeys.SessionsFromNow]
                                    );
                            })
                            .Select(x => new RawCounterV2V1(x.counterInfo, x.samplingType, x.sessionsFromNow));
        }
    }
}
