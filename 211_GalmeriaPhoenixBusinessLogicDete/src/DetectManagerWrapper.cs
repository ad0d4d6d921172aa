using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// The application's face of the detect manager (212's IDetectManager, called by 179's one-window detection view
    /// model and replacement step): the one-way start of a detection is queued on the fitting session's queue and runs there
    /// on the manager with the session's exclusivity context (as ConnectManagerWrapper does for connects); the calls that take
    /// the plain id pass through.
    /// </summary>
    [Export(typeof(IDetectManager), IsSingleton = true)]
    internal class DetectManagerWrapper : IDetectManager
    {
        private readonly Lazy<IDetectManagerBase<IQueueExclusivityContext, Task>> service;
        private readonly Lazy<IActionQueue> actionQueue;

        [ImportingConstructor]
        public DetectManagerWrapper([Instance("Implementation")] Lazy<IDetectManagerBase<IQueueExclusivityContext, Task>> service, Lazy<IActionQueue> actionQueue)
        {
            this.service = service;
            this.actionQueue = actionQueue;
        }

        public void StartDetection(string fittingSessionId, CommunicationMedium medium, bool enableCoreDumpQuerying, bool unlockNoahEvents = false)
            => actionQueue.Value.QueueYieldableAsyncAction(fittingSessionId, context => service.Value.StartDetection(context, medium, enableCoreDumpQuerying, unlockNoahEvents), nameof(StartDetection));

        public bool StopDetection(string fittingSessionId) => service.Value.StopDetection(fittingSessionId);

        public void PlaySpottingBeeps(string fittingSessionId, string communicationChannel, int volume)
            => service.Value.PlaySpottingBeeps(fittingSessionId, communicationChannel, volume);

        public void SetCommunicationChannel(string fittingSessionId, Sideable<string> communicationChannel)
            => service.Value.SetCommunicationChannel(fittingSessionId, communicationChannel);

        public void ClearDetection(string fittingSessionId) => service.Value.ClearDetection(fittingSessionId);
    }
}
