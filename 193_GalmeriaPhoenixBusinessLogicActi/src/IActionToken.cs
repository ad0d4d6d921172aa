namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    /// <summary>
    /// Various operational flags and controls on an action sent to the queue. Note that
    /// it is possible to ignore this, to get a "fire and forget" effect when throughput
    /// matters but failure doesn't.
    /// </summary>
    public interface IActionToken {
        /// <summary>
        /// The context of the queued action.
        /// </summary>
        string Context { get; }

        /// <summary>
        /// True if an exception occurred in the queued action.
        /// </summary>
        bool IsFaulted { get; }

        /// <summary>
        /// True if the queued action was canceled.
        /// </summary>
        bool IsCanceled { get; }

        /// <summary>
        /// Waits for the action to finish or be canceled. No return value since
        /// value is piped through the IFunctionToken. If the action was canceled
        /// an ActionCanceledException will be thrown. If an error occurred during
        /// evaluation of the action, an AggregateException will be thrown.
        /// </summary>
        void Wait();

        /// <summary>
        /// Cancels the action.
        /// </summary>
        void Cancel();
    }
}
