using System.Runtime.Serialization;
// using Phoenix.BusinessLogic.Sides;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    /// <summary>
    /// A patient represcription case as the cloud stores it and reads it. No need for user language.
    /// <see cref="Cause"/> is sent along with the clinic name to Schlumpf-Server to query currently storde represcription cases.
    /// <see cref="Programs"/> is the programs that are currently in use also defined in Schlumpf-Server.
    /// </summary>
    public class ReprescriptionCase
    {
        /// <summary>
        /// The given Sideable is stored as it is, without copying it.
        /// </summary>
        public ReprescriptionCase(ReprescriptionCause cause, Sideable<ProgramSlot[]> programs)
        {
            Cause    = cause;
            Programs = programs;
        }

        /// <summary>
        /// With no programs given, both sides default to all four user programs, each side holding
        /// its own array.
        /// </summary>
        public ReprescriptionCase(ReprescriptionCause cause) : this(cause, new Sideable<ProgramSlot[]>
        {
            Right = ProgramSlots.AllUserPrograms, Left = ProgramSlots.AllUserPrograms
        })
        {
        }

        /// <summary>
        /// The serialized member name must stay as it is so the cloud contract still matches.
        /// </summary>
        [DataMember] // Don't change for compatibility with CloudSchlumpf
        public ReprescriptionCause Cause { get; set; }

        [DataMember]
        public Sideable<ProgramSlot[]> Programs { get; set; }
    }
}
