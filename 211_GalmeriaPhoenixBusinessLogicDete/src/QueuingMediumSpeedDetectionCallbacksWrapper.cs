/*
 * Forwards each medium detection event to the wrapped callbacks by queuing it on the action queue
 * under the event's session id. The wrapped handler therefore runs from the queue rather than
 * directly inside the calling method. The method name is passed along as the queued action's name.
 */
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

internal class QueuingMediumSpeedDetectionCallbacksWrapper : IMediumDetectionCallbacks
{
    private IActionQueue actionQueue;
    private IMediumDetectionCallbacks callbacks;

    public QueuingMediumSpeedDetectionCallbacksWrapper(IActionQueue actionQueue, IMediumDetectionCallbacks callbacks)
    {
        this.actionQueue = actionQueue;
        this.callbacks = callbacks;
    }

    public void DetectError(string sessionId, string errorId, string message)
    {
        this.actionQueue.QueueAction(
            sessionId,
            () => this.callbacks.DetectError(sessionId, errorId, message),
            nameof(this.DetectError));
    }

    public void DetectStatusChanged(string sessionId, MediumDetectStatus status)
    {
        this.actionQueue.QueueAction(
            sessionId,
            () => this.callbacks.DetectStatusChanged(sessionId, status),
            nameof(this.DetectStatusChanged));
    }

    /// <summary>
    /// The lambda captures the programmingMedium reference, so the wrapped callback sees that
    /// object as it is when the queued action runs.
    /// </summary>
    public void MediumDetected(string sessionId, ProgrammingMedium programmingMedium)
    {
        this.actionQueue.QueueAction(
            sessionId,
            () => this.callbacks.MediumDetected(sessionId, programmingMedium),
            nameof(this.MediumDetected));
    }
}
