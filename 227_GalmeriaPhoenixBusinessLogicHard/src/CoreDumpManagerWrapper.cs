/*
 * Forwards core-dump operations to an `ICoreDumpManager` imported under the `HalAccessFacade` tag.
 * The two async reads log the call, then hand a deferred service call to `RunFunctionAsync` from
 * `NewConnectServiceWrapperBase`, together with a context built by `PortContext(sessionId, port)`.
 * The translation and conversion methods skip that path: they run synchronously on the caller's
 * thread. The two sync lookups log first, then call the service directly without queueing.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
// using Syrora.MpHal.CoreDumpManagerInterface;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using ValueFormat = global::Galmeria.Phoenix.BusinessLogic.CoreDump.ValueFormat;

    /// <summary>
    /// Two exports are declared, each marked singleton: one under `ISupportsNewConnectFlow` and one
    /// under the "ServiceWrapper" contract as `ICoreDumpManager`.
    /// </summary>
    [Export(new[] { typeof(ISupportsNewConnectFlow) }, IsSingleton = true)]
    [Export("ServiceWrapper", new[] { typeof(ICoreDumpManager) }, IsSingleton = true)]
    internal class CoreDumpManagerWrapper
        : NewConnectServiceWrapperBase<ICoreDumpManager>,
        ICoreDumpManager
    {
        [ImportingConstructor]
        public CoreDumpManagerWrapper(IActionQueue actionQueue,
            [Instance(Constants.HalAccessFacadeTag)] ICoreDumpManager service,
            [Instance(IsOptional = true)] ILogging<CoreDumpManagerWrapper> logging = null)
            : base(actionQueue, service, logging)
        {
        }

        public Task<CoreDumpMetadata> GetCoreDumpInfoAsync(string sessionId, string port)
        {
            // This overload logs the method name and session id only, not the port. It returns the
            // name so it can label the run below.
            var methodName = this.LogCall(nameof(GetCoreDumpInfoAsync), sessionId);

            // The service call sits in a lambda, so it happens only when `RunFunctionAsync`
            // invokes it within the port's context, not at this line.
            return RunFunctionAsync(
                () => Service.GetCoreDumpInfoAsync(sessionId, port),
                PortContext(sessionId, port), methodName, true);
        }

        // `coreDumpIds` is passed through unchanged, so an empty `params` array reaches the
        // service as an empty array.
        public Task<RawCoreDump[]> GetCoreDumpDataAsync(string sessionId, string port, params int[] coreDumpIds)
        {
            var methodName = this.LogCall(nameof(GetCoreDumpDataAsync), sessionId);

            return RunFunctionAsync(
                () => Service.GetCoreDumpDataAsync(sessionId, port, coreDumpIds),
                PortContext(sessionId, port), methodName, true);
        }

        // This is pure pass-through with no logging and no port context, since no session or port
        // is involved.
        public string ConvertToJson(HiidData hiidData, bool indented = false)
        {
            return Service.ConvertToJson(hiidData, indented);
        }

        public string TranslateHiidData(Version hiidVersion, int esPlatformTargetUid, byte[] hiidData, bool indented = false)
        {
            return Service.TranslateHiidData(hiidVersion, esPlatformTargetUid, hiidData, indented);
        }

        public (string translatedCoreDumpJson, string translatedCoreDumpWarnings) TranslateCoreDump(string hiidJson, int esPlatformTargetUid, byte[] coreDumpData, ValueFormat valueFormat = ValueFormat.UnitAndValue, bool indented = false)
        {
            return Service.TranslateCoreDump(hiidJson, esPlatformTargetUid, coreDumpData, valueFormat, indented);
        }

        // This is logged but not queued, so the service is called directly on the caller's thread.
        public string GetHiidDataAsJson(string sessionId, string port)
        {
            this.LogCall(nameof(GetHiidDataAsJson), sessionId);
            return Service.GetHiidDataAsJson(sessionId, port);
        }

        public int GetEsPlatformTargetUid(string sessionId, string port)
        {
            this.LogCall(nameof(GetEsPlatformTargetUid), sessionId);
            return Service.GetEsPlatformTargetUid(sessionId, port);
        }
    }
}
