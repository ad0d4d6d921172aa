/*
 * Data-contract record of an index, a unit, a side and a program, returned in sequences by
 * ISpeechmappingReprescribe.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    [DataContract]
    public class GainUnit
    {
        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public ProdRegsUnit Unit { get; set; }

        [DataMember]
        public StrictSide Side { get; set; }

        [DataMember]
        public ProgramId ProgramId { get; set; }
    }
}
