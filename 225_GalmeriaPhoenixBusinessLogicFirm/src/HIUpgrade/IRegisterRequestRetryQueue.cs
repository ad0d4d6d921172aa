namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for register request retry queue that handles retry of failed register requests.
    /// </summary>
    internal interface IRegisterRequestRetryQueue
    {
        /// <summary>
        /// Adds a request to retry at a later time.
        /// </summary>
        /// <param name="registerRequest">Information for re-try of request.</param>
        void Add(RegisterRequest registerRequest);

        /// <summary>
        /// Removes the specified request.
        /// </summary>
        /// <param name="updateId">The update id.</param>
        void Remove(string updateId);

        /// <summary>
        /// Gets all the requests that needs to be retried.
        /// </summary>
        /// <returns>Collection of requests to retry.</returns>
        RegisterRequest[] GetAllRequests();
    }
}
