/*
 * WCF service contract for choosing where a fitting session's feedback limit comes from and for
 * adjusting gain against it. Each operation is keyed by a fitting session id. Request-reply checks
 * such as CanSetSource, CanTrim and CanDiscardMeasurement take the same parameters as their
 * matching one-way commands, so a client can ask first and then send a command that gives no
 * reply.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    [ServiceContract]
    public interface IFeedbackLimitManager
    {
        [OperationContract]
        FeedbackLimitSource GetSource(string fittingSessionId, StrictSide side, ProgramSlot program);

        /// <summary>
        /// One-way operation: the caller gets no return value and no fault back, so a failure here
        /// is not reported to the client.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetSource(string fittingSessionId, FeedbackLimitSource feedbackLimitSource, StrictSide side);

        [OperationContract]
        bool CanSetSource(string fittingSessionId, FeedbackLimitSource feedbackLimitSource, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void ReduceGain(string fittingSessionId, ActionScope scope, MeasuredLimitType type);

        [OperationContract]
        bool CanTrim(string fittingSessionId, ActionScope scope, TrimmingStrategy strategy);

        [OperationContract(IsOneWay = true)]
        void Trim(string fittingSessionId, ActionScope scope, TrimmingStrategy strategy);

        [OperationContract(IsOneWay = true)]
        void AcceptTrimming(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void CancelTrimming(string fittingSessionId);

        [OperationContract]
        bool CanDiscardMeasurement(string fittingSessionId, StrictSide[] sides, MeasuredLimitType type);

        [OperationContract(IsOneWay = true)]
        void DiscardMeasurement(string fittingSessionId, StrictSide[] sides, MeasuredLimitType type);

        [OperationContract(IsOneWay = true)]
        void SetRestorePoint(string fittingSessionId);

        /// <summary>
        /// Name gives this overload its own operation name, because WCF needs operation names to be
        /// unique within a contract.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "SetRestorePointForPrograms")]
        void SetRestorePoint(string fittingSessionId, Sideable<ProgramSlot[]> programs);

        /// <summary>
        /// Renamed for the same reason as the other overload that takes programs.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "RemoveRestorePointForPrograms")]
        void RemoveRestorePoint(string fittingSessionId, Sideable<ProgramSlot[]> programs);

        [OperationContract(IsOneWay = true)]
        void RemoveRestorePoint(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RestoreOriginalGain(string fittingSessionId, StrictSide[] sides);
    }
}
