using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HearingInstrumentContracts
{
    /// <summary>
    /// Model of Program.
    /// </summary>
    [DataContract]
    public class Program
    {
        /// <summary>
        /// Gets and sets the name of program slot.
        /// </summary>
        [DataMember]
        public string ProgramSlot { get; set; }

        /// <summary>
        /// Gets and sets the name of program template.
        /// </summary>
        [DataMember]
        public string ProgramTemplate { get; set; }

        /// <summary>
        /// Gets and sets the list of units.
        /// </summary>
        [DataMember]
        public IEnumerable<Unit> Units { get; set; }
    }
}
