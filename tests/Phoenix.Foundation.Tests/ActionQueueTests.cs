/*
 * Checks ActionQueue's handling per context: actions queued under one context run one after
 * another, a priority action jumps ahead of waiting ones, and a failing action faults its own task
 * and is reported to a registered callback while later work still runs.
 */
using Galmeria.Phoenix.BusinessLogic.ActionQueue;

namespace Phoenix.Foundation.Tests;

public class ActionQueueTests
{
    [Fact]
    public void ActionsOfOneContextRunInOrderAndPriorityActionsGoFirst()
    {
        var queue = new ActionQueue(new AsyncCausalityTracer());
        var order = new List<string>();
        // The gate holds the first action, so the other three entries are all queued before
        // anything after it runs. This makes the order deterministic.
        var gate = new ManualResetEventSlim();

        queue.QueueAction("session", () => { gate.Wait(); order.Add("first"); });
        queue.QueueAction("session", () => order.Add("second"));
        queue.QueuePriorityAction("session", () => order.Add("priority"));
        // The function counts entries at the moment it runs. A result of 3 shows it ran after
        // first, priority and second.
        var result = queue.QueueFunction("session", () => order.Count);
        gate.Set();

        Assert.Equal(3, result.Result);
        // Priority runs ahead of "second", which was queued earlier, but not ahead of "first",
        // which was already running.
        Assert.Equal(new[] { "first", "priority", "second" }, order);
        // The function's result is set while its entry is still being taken off the queue.
        queue.WaitForPendingActions("session");
        Assert.True(queue.IsQueueEmpty("session"));
    }

    private sealed class RecordingCallback : IActionQueueCallback
    {
        public List<(string Context, Exception Exception)> Received { get; } = new();
        /// <summary>
        /// The lock guards the list, because the callback may be invoked from the queue's own
        /// thread.
        /// </summary>
        public void UnhandledException(string context, Exception exception) { lock (Received) Received.Add((context, exception)); }
    }

    [Fact]
    public void AFailingActionIsReportedAndTheContextGoesOn()
    {
        var queue = new ActionQueue(new AsyncCausalityTracer());
        var callback = new RecordingCallback();
        queue.Register(callback);

        // The thrown exception faults this task and is reported to the callback; the next function
        // still returns "ran".
        var failing = queue.QueueAction("session", () => throw new InvalidOperationException("broken"));
        var next = queue.QueueFunction("session", () => "ran");

        Assert.Equal("ran", next.Result);
        Assert.True(failing.IsFaulted);
        queue.WaitForPendingActions("session");
        Assert.Contains(callback.Received, r => r.Context == "session" && r.Exception is InvalidOperationException);
    }
}
