namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Interface for going through all pending events /actions which must be handled before continuing to next state.
    /// </summary>
    public interface IPendingActionExecutor
    {
        /// <summary>
        /// Waits for all pending actions i.e. player play events before continuing.
        /// This method should not do actual prompting or any fake it by itself, but be independent
        /// of that.
        /// </summary>
        /// <param name="context">Context which this kind of event must be handled accordingly</param>
        void WaitForPendingActions(string context);
    }
}
