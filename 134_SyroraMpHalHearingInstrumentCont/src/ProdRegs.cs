using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HearingInstrumentContracts
{
    /// <summary>
    /// Model of prod reg programs.
    /// </summary>
    [DataContract]
    public class ProdRegs
    {
        /// <summary>
        /// Gets and sets the version of prod reg.
        /// </summary>
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// Gets and sets the list of units.
        /// </summary>
        [DataMember]
        public IEnumerable<Unit> Units { get; set; }

        /// <summary>
        /// Gets and sets the list of programs.
        /// </summary>
        [DataMember]
        public IEnumerable<Program> Programs { get; set; }
    }
}
