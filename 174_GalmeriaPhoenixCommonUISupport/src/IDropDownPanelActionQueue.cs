using System;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Holds actions back until ProcessQueuedActions is called, so enqueueing does not run them.
/// </summary>
public interface IDropDownPanelActionQueue
{
    /// <summary>Adds the action to the queue, actions will be processed later.</summary>
    void EnqueueAction(Action action);

    /// <summary>Starts processing the queued actions.</summary>
    void ProcessQueuedActions();
}
