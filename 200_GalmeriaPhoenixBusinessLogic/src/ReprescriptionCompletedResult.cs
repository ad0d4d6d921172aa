using System.Runtime.Serialization;
// using Phoenix.BusinessLogic.Sides;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// The cause that matches the cloud, paired with the programs chosen for each side.
    /// </summary>
    [DataContract]
    /// <summary>
    /// <see cref="Cause"/> contains name compatible to cloud to find the represcription options.
    /// <see cref="ReprescriptionCompletedResult"/> contains options the user selected. Names could differ.
    /// </summary>
    public class ReprescriptionCompletedResult
    {
        [DataMember]
        // Same cause as in CloudSchlumpf
        public ReprescriptionCause Cause { get; set; }

        /// <summary>
        /// Per side, only the programs the client selected, which may be fewer than all four.
        /// </summary>
        [DataMember]
        // The programs that were selected by the client for the cause
        public Sideable<ProgramSlot[]> ReprescribedPrograms { get; set; }
    }
}
