/*
 * Reads core dumps, for the ids requested per serial number, from the activated hearing
 * instruments that offer the "core_dump" service. ExecuteAsync stores the id map in a field and
 * then runs ReadCoreDumps for each instrument in parallel. ReadCoreDumps skips instruments that
 * are not listed, have no dumps or lack version data. GetCoreDumpData fetches every requested dump
 * in fixed-size chunks: each round bundles one read per id into a service package and moves the
 * offset forward, until every dump is complete.
 */
using Syrora.MpHal.CoreDumpManager;
using Polly;
using System.Linq;
using Syrora.MpHal.MfDServiceManager;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using System;
using System.Collections;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.CoreDumps;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps.Command.Models;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps.Command
{
    internal sealed class GetCoreDumpsCommand : IGetCoreDumpsCommand
    {
        /// <summary>
        /// Chunk size in bytes requested per read. A returned chunk of any other length marks the
        /// end of that dump.
        /// </summary>
        private const int CounterDataLength = 2058;
        private const string HiidInterfaceVersionKey = "HIID.PlatformVersionInfo.HIIDInterfaceVersion";
        private const string ReleasePackageVersionKey = "HIID.PlatformVersionInfo.ReleasePackageVersion";
        private readonly IMfDServiceManager _serviceManager;
        private readonly ICoreDumpManager _coreDumpManager;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IAppLogger<GetCoreDumpsCommand> _logger;

        public GetCoreDumpsCommand(IMfDServiceManager serviceManager,
            ICoreDumpManager coreDumpManager,
            IDateTimeProvider dateTimeProvider,
            IAppLogger<GetCoreDumpsCommand> logger)
        {
            _serviceManager = serviceManager;
            _coreDumpManager = coreDumpManager;
            _dateTimeProvider = dateTimeProvider;
            _logger = logger;
            // Stays empty until ExecuteAsync assigns the caller's map, and ReadCoreDumps returns
            // null while it is empty.
            _parameter = new Dictionary<string, IEnumerable<int>>();
        }

        public CommandPriority Priority => CommandPriority.Standard;
        public bool CanBeBundled => false;

        private IDictionary<string, IEnumerable<int>> _parameter;

        public async Task<IEnumerable<RawCoreDumpsData>> ExecuteAsync(
           ISessionState currentSessionState,
           IDictionary<string, IEnumerable<int>> parameter,
           CancellationToken token // Currently not supported
           )
        {
            // Kept in a field because the per-instrument delegate only receives session,
            // instrument and service. Each call replaces the map that ReadCoreDumps reads for
            // every instrument.
            _parameter = parameter;

            return (await currentSessionState.ExecuteParallelOnActivatedUtlAsync<RawCoreDumpsData>("core_dump", ReadCoreDumps))
                           .WithValue();
        }

        private async Task<RawCoreDumpsData> ReadCoreDumps(string sessionId, IHearingInstrument hi, UtlService service)
        {
            if (!_parameter.Any())
            {
                return null;
            }

            // Keys are instrument serial numbers, so an instrument missing from the map gives no
            // result.
            if (!_parameter.TryGetValue(hi.GetSerialNumber(), out var ids))
            {
                return null;
            }

            // Materialised once so that the count check and the later constructor call do not
            // enumerate the reads again.
            var coreDumps = (await DispatchCoreDumpData(sessionId, hi, service, ids)).ToList();

            if (coreDumps.Count == 0)
            {
                return null;
            }
            // Both version entries must hold Version objects, because a value of another type
            // becomes null through "as" and aborts this instrument.
            if ((hi.RawHiData[HiidInterfaceVersionKey] as Version) == null)
            {
                _logger.Error("Cannot get {HiidInterfaceVersion} from His raw data", HiidInterfaceVersionKey);
                return null;
            }

            if ((hi.RawHiData[ReleasePackageVersionKey] as Version) == null)
            {
                _logger.Error("Cannot get {ReleasePackageVersionKey} from His raw data", ReleasePackageVersionKey);
                return null;
            }

            // Fetched only after the dump data and both versions are confirmed present.
            var esPlatformTargetUid = _coreDumpManager.GetEsPlatformTargetUid(sessionId, hi.Port);
            var hiidDataAsJson = _coreDumpManager.GetHiidDataAsJson(sessionId, hi.Port);

            return new RawCoreDumpsData(hi.RawHiData[HiidInterfaceVersionKey] as Version,
                    hi.IdentificationData.SerialNumber,
                    hi.RawHiData[ReleasePackageVersionKey] as Version,
                    esPlatformTargetUid,
                    hiidDataAsJson,
                    coreDumps,
                    _dateTimeProvider.GetOffsetCurrent()
                );
        }

        private async Task<IEnumerable<RawCoreDump>> DispatchCoreDumpData(
            string sessionId,
            IHearingInstrument hi,
            UtlService service,
            IEnumerable<int> ids
        )
        {
            // Only CoreDumpsServiceV1V0 is handled. Any other service type yields an empty list,
            // which makes ReadCoreDumps return null.
            if (service is CoreDumpsServiceV1V0 coreDumpsServiceV1V0)
            {
                return await GetCoreDumpData(sessionId, hi, coreDumpsServiceV1V0, ids);
            }

            return new List<RawCoreDump>();
        }

        private async Task<IEnumerable<RawCoreDump>> GetCoreDumpData(
            string sessionId,
            IHearingInstrument hi,
            CoreDumpsServiceV1V0 service,
            IEnumerable<int> ids)
        {   
            // Uses an array so that index i lines up with coreDumpsDataBuilders[i] in both loops.
            var enumerableIds = ids as int[] ?? ids.ToArray();

            var coreDumpsDataBuilders = enumerableIds
                .Select(x => new CoreDumpDataBuilder(x))
                .ToArray();

            var operationPackageBuilder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

            var offset = 0;

            // Example for one id with a 5000-byte dump: offsets 0 and 2058 each return 2058 bytes,
            // then offset 4116 returns 884, which marks it complete with 5000 bytes. A dump whose
            // size is an exact multiple of 2058 needs one more round that returns a shorter,
            // possibly empty, chunk.
            while (Array.Exists(coreDumpsDataBuilders, x => !x.Completed))
            {
                for (var i = 0; i < enumerableIds.Length; i++)
                {
                    var parameters = new Dictionary<string, object>
                    {
                        { "core_dump_id", enumerableIds[i] },
                        { "length", CounterDataLength },
                        { "offset", offset }
                    };

                    var operationDeclaration = _serviceManager.GetOperationDeclaration(service.GetCoreDumpData, sessionId, hi.Port);

                    // The out argument stores the operation in the builder so that its output can
                    // be read after the package executes.
                    operationPackageBuilder.AddOperation(operationDeclaration, parameters, out coreDumpsDataBuilders[i].InfoServiceOperation);
                }

                var servicePackage = operationPackageBuilder.Build();

                // Executing the package is what fills the Output of each added operation, which
                // the next loop reads.
                await _serviceManager.ExecuteAsync(sessionId, hi.Port, servicePackage);

                for (var i = 0; i < enumerableIds.Length; i++)
                {
                    // A missing operation or a non-byte[] output ends that dump, and the bytes
                    // gathered so far are kept.
                    if (!(coreDumpsDataBuilders[i].InfoServiceOperation?
                          .Output["core_dump_data"]
                        is byte[] data))
                    {
                        _logger.Error("Problem with CoreDumps service ({service_Version}). Cannot get core dump data for id: ", service.Version);
                        coreDumpsDataBuilders[i].Completed = true;

                        continue;
                    }

                    coreDumpsDataBuilders[i].Data.AddRange(data);

                    // A full-length chunk means more data may follow at the next offset.
                    if (data.Length != CounterDataLength)
                    {
                        coreDumpsDataBuilders[i].Completed = true;
                    }
                }

                // Every id in a round is read at the same offset, so all dumps advance together.
                offset += CounterDataLength;
            }

            // Build returns null for dumps that gathered no bytes.
            return coreDumpsDataBuilders.Select(x => x.Build()).WithValue().ToList();
        }

        //This class uses mutable variables
        private sealed class CoreDumpDataBuilder
        {
            private readonly int _id;
            public bool Completed { get; set; }
            /// <summary>
            /// A public field rather than a property, because it is passed as an out argument to
            /// AddOperation.
            /// </summary>
            public IMfDServiceOperation InfoServiceOperation;

            public CoreDumpDataBuilder(int id)
            {
                _id = id;
                Data = new List<byte>();
            }

            /// <summary>
            /// Chunks are appended in offset order, so the list holds the dump bytes in sequence.
            /// </summary>
            public List<byte> Data { get; }

            public RawCoreDump Build()
            {
                // A dump with no bytes yields null rather than an empty RawCoreDump.
                return Data.Count != 0
                    ? new RawCoreDump(_id, Data.ToArray())
                    : null;
            }
        }
    }
}
