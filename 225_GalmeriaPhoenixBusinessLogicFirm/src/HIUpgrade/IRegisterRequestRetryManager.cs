using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for manager to handle retries of requests.
    /// </summary>
    [ServiceContract]
    internal interface IRegisterRequestRetryManager
    {
        /// <summary>
        /// Retries all queued register requests.
        /// </summary>
        /// <param name="queueId">Id of request queue.</param>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        [OperationContract(IsOneWay = true)]
        void RetryAllRequests(string queueId, string upgradeSessionId);
    }
}
