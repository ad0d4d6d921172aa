/*
 * Data contract for a chip parameter command: it bundles a memory destination, a memory action, a
 * persistence option and a program slot with the parameters they apply to.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class ChipParameterChipCommand : ChipCommand
    {
        public override string Name => "ChipParameterChipCommand";

        [DataMember]
        public MemoryDestination Destination { get; set; }

        [DataMember]
        public MemoryAction Action { get; set; }

        [DataMember]
        public PersistenceOptions Persistence { get; set; }

        [DataMember]
        public ProgramSlot Slot { get; set; }

        /// <summary>
        /// Declared as an interface type, so any sequence of ChipParameter can be assigned.
        /// </summary>
        [DataMember]
        public IEnumerable<ChipParameter> ChipParameters { get; set; }
    }
}
#pragma warning restore 1591
