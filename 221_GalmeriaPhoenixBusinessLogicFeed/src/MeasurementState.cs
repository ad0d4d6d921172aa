namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    using System.Runtime.Serialization;
    // using Galmeria.Phoenix.Core.Contracts;
    // using Galmeria.Phoenix.Core.Data;
    // using Galmeria.Phoenix.CoreContracts.Data;

    [DataContract]
    [SessionDataContract]
    public class MeasurementState
    {
        /// <summary>
        /// Sent to clients as a data contract, so renaming this property changes the wire format.
        /// </summary>
        [DataMember]
        public MeasurementStatus Status { get; set; }
    }

    public enum MeasurementStatus
    {
        NotReady,

        Ready,

        Starting,

        Measuring,

        Stopping,
        Idle,
        InProgress,
        Completed,
        NotMeasurable,
        Done,
        Error,
        // 179 ProgramSelectorViewModel counts it (with Measuring) as a feedback measurement going on (own value)
        AwaitingIgnoreResult,
        // 179's feedback manager: the measurement warming up before it measures (own value)
        WarmingUp,
    }
}
