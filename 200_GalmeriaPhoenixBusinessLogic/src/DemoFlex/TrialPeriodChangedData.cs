using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    /// <summary>
    /// The outcome of a trial period change, sent to the client as the TrialPeriodChanged event.
    /// </summary>
    [DataContract]
    public class TrialPeriodChangedData
    {
        [DataMember]
        public TrialPeriodOperationResult Result { get; set; }

        [DataMember]
        public TrialPeriodChangeReason Reason { get; set; }
    }
}
