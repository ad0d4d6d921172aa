/*
 * Serves the connect flow with decisions and flow notifications. Binaural and detection conflict
 * requests go to their collectors, and flow start and end go to a notifier. The two conflict
 * resolutions are timed with the performance event logger, and the flow start is logged as a
 * single event. All collaborators are lazy and resolved on first use.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    [Export("StandardConnectFlowCollector", new[] { typeof(IConnectFlowDecisionMaker), typeof(IConnectionFlowWatcher) }, IsSingleton = true)]
    public class ConnectFlowDecisionsCollector : IConnectFlowDecisionMaker, IConnectionFlowWatcher
    {
        private readonly Lazy<IBinauralSettingsDecisionCollector> binauralDecisionCollector;
        private readonly Lazy<ISettingsDecisionCollector> conflictDecisionCollector;
        private readonly Lazy<ICanNotifyConnectionFlow> canNotifyConnectionFlow;
        private readonly Lazy<CommonUI.IPerformanceEventLogging> performanceEventLogging;

        [ImportingConstructor]
        public ConnectFlowDecisionsCollector(Lazy<IBinauralSettingsDecisionCollector> binauralDecisionCollector, Lazy<ISettingsDecisionCollector> conflictDecisionCollector, Lazy<ICanNotifyConnectionFlow> canNotifyConnectionFlow, Lazy<CommonUI.IPerformanceEventLogging> performanceEventLogging)
        {
            this.binauralDecisionCollector = binauralDecisionCollector;
            this.conflictDecisionCollector = conflictDecisionCollector;
            this.canNotifyConnectionFlow = canNotifyConnectionFlow;
            this.performanceEventLogging = performanceEventLogging;
        }

        // Awaiting inside the using block keeps the logger alive until the collector's task
        // finishes, so it is disposed after the result or exception arrives, not when the task is
        // handed back.
        public async Task<BinauralConflictDecision[]> GetBinauralConflictsDecisions(string fittingSessionId, Syrora.AudiologyService.BinauralSettingsType[] conflicts)
        {
            using (performanceEventLogging.Value.CreateEventLogger("BinauralConflictResolutionStart", "BinauralConflictResolutionEnd"))
            {
                return await binauralDecisionCollector.Value.Collect(fittingSessionId, conflicts);
            }
        }

        // Same pattern as the binaural method, with the detection event names.
        public async Task<ConflictDecision> GetConflictDecision(string fittingSessionId, ConnectionConflicts conflicts)
        {
            using (performanceEventLogging.Value.CreateEventLogger("DetectionConflictResolutionStart", "DetectionConflictResolutionEnd"))
            {
                return await conflictDecisionCollector.Value.Collect(fittingSessionId, conflicts);
            }
        }

        // Logs the start event before forwarding and returns the notifier's task without awaiting
        // it; the end notification logs nothing.
        public Task NotifyConnectionFlowStarted(string fittingSessionId, Sideable<ConnectInfo> info)
        {
            performanceEventLogging.Value.LogEvent("ConnectionFlowStart");
            return canNotifyConnectionFlow.Value.NotifyConnectionFlowStarted(fittingSessionId, info);
        }

        public async Task NotifyConnectionFlowEnded(string fittingSessionId)
        {
            await canNotifyConnectionFlow.Value.NotifyConnectionFlowEnded(fittingSessionId);
        }
    }
}
