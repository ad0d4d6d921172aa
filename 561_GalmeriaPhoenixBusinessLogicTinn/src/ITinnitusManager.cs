using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusManager
{
    /// <summary>
    /// The tinnitus manager of a fitting session (written from its callers in the business-tier facade).
    /// </summary>
    [ServiceContract]
    public interface ITinnitusManager
    {
        [OperationContract]
        bool IsTinnitusSupported(string fittingSessionId);

        /// <summary>
        /// Whether tinnitus settings may be configured at all (not tied to a session).
        /// </summary>
        [OperationContract]
        bool IsTinnitusConfigurable();

        [OperationContract]
        bool IsTinnitusReadOnly(string fittingSessionId);

        [OperationContract]
        bool IsTinnitusOn(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void SetTinnitusMutedState(string fittingSessionId, bool muted);
    }
}
