/*
 * Answers core-dump queries for the instrument at a given port in a session. Dump info and dump
 * bytes come from running named workflow actions through the workflow processor. HIID data comes
 * from the chip service's session data and is turned into JSON by the transformation engine. The
 * workflow processor, chip service and logger may be null at construction: a missing processor or
 * chip service throws InvalidOperationException only when a method needs it, and logging is
 * skipped without a logger.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.CoreDumpManager
{
    /// <summary>
    /// Reads the core dumps an instrument holds through the workflow actions of its model and
    /// translates HIID data with the HIID transformation engine.
    /// </summary>
    public sealed class CoreDumpManagerImplementation : ICoreDumpManager
    {
        /// <summary>
        /// Workflow action returning "LatestCoreDumpId" and the "AvailableCoreDumps" bit mask.
        /// </summary>
        internal const string GetCoreDumpInfoAction = "GetCoreDumpInfo";

        /// <summary>
        /// Workflow action taking "CoreDumpId" and returning the dump's bytes as "CoreDump".
        /// </summary>
        internal const string ReadCoreDumpAction = "ReadCoreDump";

        private readonly ICoreDumpModelProvider coreDumpModelProvider;
        private readonly IHiidTransformationEngine hiidTransformationEngine;
        private readonly IWorkflowProcessor workflowProcessor;
        private readonly IChipService chipService;
        private readonly CoreDumpMetaDataParser coreDumpMetaDataParser;
        private readonly ILogger<CoreDumpManagerImplementation> logger;

        /// <summary>
        /// Only the model provider, transformation engine and metadata parser are checked here; the
        /// other dependencies are checked at use.
        /// </summary>
        public CoreDumpManagerImplementation(
            ICoreDumpModelProvider coreDumpModelProvider,
            IHiidTransformationEngine hiidTransformationEngine,
            IWorkflowProcessor workflowProcessor,
            IChipService chipService,
            CoreDumpMetaDataParser coreDumpMetaDataParser,
            ILogger<CoreDumpManagerImplementation> logger)
        {
            this.coreDumpModelProvider = coreDumpModelProvider ?? throw new ArgumentNullException(nameof(coreDumpModelProvider));
            this.hiidTransformationEngine = hiidTransformationEngine ?? throw new ArgumentNullException(nameof(hiidTransformationEngine));
            this.workflowProcessor = workflowProcessor;
            this.chipService = chipService;
            this.coreDumpMetaDataParser = coreDumpMetaDataParser ?? throw new ArgumentNullException(nameof(coreDumpMetaDataParser));
            this.logger = logger;
        }

        public async Task<CoreDumpInfo> GetCoreDumpInfoAsync(string sessionId, string port)
        {
            // RequireWorkflowProcessor throws before any device call if no processor was supplied.
            var result = await RequireWorkflowProcessor().ExecuteActionActivityAsync(sessionId, port, new ActionActivity { Name = GetCoreDumpInfoAction }).ConfigureAwait(false);
            var latestCoreDumpId = Convert.ToInt32(result.Output["LatestCoreDumpId"]);
            var availableCoreDumps = Convert.ToInt32(result.Output["AvailableCoreDumps"]);

            // Bit 0 is the earliest dump still held and the highest set bit is the latest one, so a
            // set bit i stands for the id latest - (highest bit - i).
            var highestBit = 31 - System.Numerics.BitOperations.LeadingZeroCount((uint)availableCoreDumps);
            // Example: latest 10 and mask 0xB (bits 0, 1 and 3) give highestBit 3 and ids 7, 8 and
            // 10. A mask of 0 gives highestBit -1 and an empty array. A mask with bit 31 set still
            // works, because the mask is cast to uint before its leading zeros are counted.
            var coreDumpIds = Enumerable.Range(0, 32)
                .Where(bit => (availableCoreDumps & (1 << bit)) != 0)
                .Select(bit => latestCoreDumpId - (highestBit - bit))
                .ToArray();
            // Nothing is logged when no logger was supplied.
            logger?.Debug(() => $"Core dumps: latest {latestCoreDumpId}, available 0x{availableCoreDumps:X}");

            return new CoreDumpInfo { LatestCoreDumpId = latestCoreDumpId, AvailableCoreDumps = availableCoreDumps, CoreDumpIds = coreDumpIds };
        }

        public async Task<CoreDump[]> GetCoreDumpDataAsync(string sessionId, string port, params int[] coreDumpIds)
        {
            var coreDumps = new List<CoreDump>();
            // A null id list gives an empty result. Ids are read one at a time in the given order,
            // and a duplicate id is read twice. A failing read propagates its exception, so the
            // dumps read before it are not returned.
            foreach (var coreDumpId in coreDumpIds ?? Array.Empty<int>())
            {
                var readCoreDump = new ActionActivity { Name = ReadCoreDumpAction };
                readCoreDump.Input.Add("CoreDumpId", coreDumpId);
                var result = await RequireWorkflowProcessor().ExecuteActionActivityAsync(sessionId, port, readCoreDump).ConfigureAwait(false);
                // The direct cast throws InvalidCastException if the action returns anything other
                // than a byte array.
                coreDumps.Add(new CoreDump { Id = coreDumpId, Data = (byte[])result.Output["CoreDump"] });
            }

            return coreDumps.ToArray();
        }

        public string ConvertToJson(HiidData hiidData, bool indented = false)
        {
            // Null input gives null rather than an exception.
            return hiidData == null ? null : hiidTransformationEngine.ConvertToJson(hiidData, indented);
        }

        public string GetHiidDataAsJson(string sessionId, string port)
        {
            // Always unindented; throws through GetInstrumentDetails when the port has no detected
            // instrument.
            return ConvertToJson(GetInstrumentDetails(sessionId, port).HiidData);
        }

        public string TranslateHiidData(Version hiidVersion, int esPlatformTargetUid, byte[] hiidData, bool indented = false)
        {
            // Works on raw bytes with a caller-supplied version and platform target, so it needs
            // no session or device.
            return hiidTransformationEngine.ConvertToJson(hiidVersion, esPlatformTargetUid, hiidData, indented);
        }

        public (string hiidData, string coreDump) TranslateCoreDump(string hiidJson, int esPlatformTargetUid, byte[] coreDumpData, ValueFormat valueFormat = ValueFormat.Simple, bool indented = false)
        {
            var hiidData = hiidTransformationEngine.ConvertToHiidData(hiidJson, esPlatformTargetUid);

            // A dump with an on-device header names the application that wrote it; its memory map is
            // chosen by that application type, else by the platform target.
            var memoryMap = coreDumpMetaDataParser.CoreDumpHasMetaData(coreDumpData)
                ? coreDumpModelProvider.GetCoreDumpMemoryMapByApplicationType(hiidData.Properties, coreDumpMetaDataParser.ExtractMetaDataFromCoreDump(coreDumpData).ApplicationType)
                : coreDumpModelProvider.GetCoreDumpMemoryMap(hiidData.Properties, esPlatformTargetUid);
            if (memoryMap == null)
            {
                throw new InvalidOperationException($"No core dump memory map for platform target {esPlatformTargetUid}.");
            }

            // Decoding the dump's variables from the memory map is not written (see the notes).
            throw new NotSupportedException("Translating core dump content by its memory map is not available.");
        }

        public int GetEsPlatformTargetUid(string sessionId, string port)
        {
            // Shares GetInstrumentDetails' failure cases, so an unknown port throws instead of
            // returning a default.
            return GetInstrumentDetails(sessionId, port).EsPlatformTargetUid;
        }

        private InstrumentDetails GetInstrumentDetails(string sessionId, string port)
        {
            // The chip service is required only here, so methods that don't read session data work
            // without it.
            var sessionData = (chipService ?? throw new InvalidOperationException("No chip service.")).GetSessionData(sessionId);
            // Missing session data, no detected-instrument map, and an unknown port all lead to
            // the same exception.
            if (sessionData?.DetectedInstruments == null || !sessionData.DetectedInstruments.TryGetValue(port, out var instrumentDetails))
            {
                throw new InvalidOperationException($"No instrument detected at port {port} in session {sessionId}.");
            }

            return instrumentDetails;
        }

        /// <summary>
        /// Centralizes the null check so every workflow call fails with the same message.
        /// </summary>
        private IWorkflowProcessor RequireWorkflowProcessor() => workflowProcessor ?? throw new InvalidOperationException("No workflow processor.");
    }
}
