using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HalDataTypes
{
    /// <summary>
    /// Product Regulation program
    /// </summary>
    [DataContract]
    public class Program
    {
        /// <summary>
        /// The Program Slot Id.
        /// </summary>
        /// <remarks>
        /// Corresponds to ProgramSlotGuid in the ProductRegulationService interface and files.
        /// </remarks>
        [DataMember]
        public string ProgramSlot { get; set; }
        /// <summary>
        /// The Template Id.
        /// </summary>
        /// <remarks>
        /// Corresponds to ProgramTemplate in the ProductRegulationService interface and files.
        /// </remarks>
        [DataMember]
        public string ProgramTemplate { get; set; }
        /// <summary>
        /// The Unit Ids that the Program should act upon.
        /// </summary>
        /// <remarks>
        /// Corresponds to UnitGuid in the ProductRegulationService interface and files.
        /// </remarks>
        [DataMember]
        public IEnumerable<Unit> Units { get; set; }
        /// <summary>
        /// Strings are shared. Units are copied into a new list, so the copy holds its own copies of
        /// the units.
        /// </summary>
        public Program Copy()
        {
            return new Program
            {
                ProgramSlot = ProgramSlot,
                ProgramTemplate = ProgramTemplate,
                Units = Units?.Select(x => x.Copy()).ToList(),
            };
        }
    }
}
