using Galmeria.Phoenix.BusinessLogic.ActionQueue;

namespace Phoenix.Foundation.Tests;

public class ActionQueueTests
{
    [Fact]
    public void ActionsOfOneContextRunInOrderAndPriorityActionsGoFirst()
    {
        var queue = new ActionQueue(new AsyncCausalityTracer());
        var order = new List<string>();
        var gate = new ManualResetEventSlim();

        queue.QueueAction("session", () => { gate.Wait(); order.Add("first"); });
        queue.QueueAction("session", () => order.Add("second"));
        queue.QueuePriorityAction("session", () => order.Add("priority"));
        var result = queue.QueueFunction("session", () => order.Count);
        gate.Set();

        Assert.Equal(3, result.Result);
        Assert.Equal(new[] { "first", "priority", "second" }, order);
        Assert.True(queue.IsQueueEmpty("session"));
    }
}
