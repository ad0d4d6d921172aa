namespace Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Shared functionality for adding/triggering callbacks to queues
    /// </summary>
    public interface IExternalCallbackWrapper
    {
        /// <summary>
        /// Adds the callback method to a callback queue and invokes the first item in the queue.
        /// </summary>
        /// <param name="callbackQueueId">The internal instance id of the instance queue to add external callback to.</param>
        /// <param name="actionToQueue">The method that raises the callback.</param>
        /// <param name="methodName">Optional name of the raised method</param>
        void RaiseCallbacks(string callbackQueueId, Action actionToQueue, string methodName = null);

        /// <summary>
        /// Process outgoing callbacks
        /// </summary>
        /// <param name="sessionId">Identifer for the session whose callbacks should be processed</param>
        Task ProcessOutgoingCallbacks(string sessionId);
    }
}
