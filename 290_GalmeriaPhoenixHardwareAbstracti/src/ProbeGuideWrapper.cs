/*
 * Queues each probe guide call on the action queue, keyed by the session id, before it reaches the
 * named ProbeGuideImplementation. The availability query uses QueueFunction and returns its
 * Result. The open, close, start and stop calls use QueueAction and return nothing to the caller.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using BusinessLogic.ActionQueue;
    using Phoenix.Composition;

    [Export(typeof(IProbeGuide), IsSingleton = true)]
    internal class ProbeGuideWrapper : IProbeGuide
    {
        private readonly IActionQueue actionQueue;
        private readonly IProbeGuide probeGuideImplementation;

        [ImportingConstructor]
        public ProbeGuideWrapper(IActionQueue actionQueue, [Instance("ProbeGuideImplementation")] IProbeGuide probeGuideImplementation)
        {
            this.actionQueue = actionQueue;
            this.probeGuideImplementation = probeGuideImplementation;
        }

        public bool IsProbeGuideAvailable(string clfsSessionId)
        {
            // The implementation's boolean is read back through Result, so this is the one call
            // here that hands the implementation's answer to the caller.
            return this.actionQueue.QueueFunction(clfsSessionId, () => this.probeGuideImplementation.IsProbeGuideAvailable(clfsSessionId), nameof(this.IsProbeGuideAvailable)).Result;
        }

        public void OpenProbeGuide(string clfsSessionId, StrictSide side)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.probeGuideImplementation.OpenProbeGuide(clfsSessionId, side), nameof(this.OpenProbeGuide));
        }

        public void CloseProbeGuide(string clfsSessionId)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.probeGuideImplementation.CloseProbeGuide(clfsSessionId), nameof(this.CloseProbeGuide));
        }

        public void StartProbeGuideMeasurement(string clfsSessionId, StrictSide side)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.probeGuideImplementation.StartProbeGuideMeasurement(clfsSessionId, side), nameof(this.StartProbeGuideMeasurement));
        }

        public void StopProbeGuideMeasurement(string clfsSessionId)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.probeGuideImplementation.StopProbeGuideMeasurement(clfsSessionId), nameof(this.StopProbeGuideMeasurement));
        }
    }
}
