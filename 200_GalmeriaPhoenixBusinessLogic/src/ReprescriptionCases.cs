using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Wraps the list of re-prescription cases received from the cloud.
    /// </summary>
    [DataContract]
    // All represcription cases from the cloud
    public class ReprescriptionCases
    {
        [DataMember]
        public ReprescriptionCase[] Represcriptions { get; set; }
    }
}
