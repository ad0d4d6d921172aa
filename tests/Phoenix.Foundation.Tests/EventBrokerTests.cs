/*
 * Checks that suspending events for one session holds that session's queued callbacks while
 * another session's callbacks still run, and that resuming releases them. The queue keys each
 * action by a session-prefixed name, and each wait covers one key.
 */
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.EventBroker;

namespace Phoenix.Foundation.Tests;

public class EventBrokerTests
{
    [Fact]
    public void SuspendedSessionCallbacksWaitInTheActionQueueUntilResumed()
    {
        var queue = new ActionQueue(new AsyncCausalityTracer());
        var suspension = new FittingEngineEventBrokerSuspensionSupport(queue);
        var delivered = new List<string>();

        suspension.SuspendEvents("session1");
        queue.QueueAction("session1/CALLBACK", () => delivered.Add("changed"));
        queue.QueueAction("session2/CALLBACK", () => delivered.Add("other session"));
        queue.WaitForPendingActions("session2/CALLBACK");
        Assert.Equal(new[] { "other session" }, delivered);

        suspension.ResumeEvents("session1");
        queue.WaitForPendingActions("session1/CALLBACK");
        Assert.Equal(new[] { "other session", "changed" }, delivered);
    }
}
