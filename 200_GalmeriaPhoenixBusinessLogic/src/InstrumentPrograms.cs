/*
 * Session data contract holding the slot configurations of an instrument together with a maximum
 * slot count.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
// using Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic
{
    [SessionDataContract]
    [DataContract]
    public class InstrumentPrograms
    {
        [DataMember]
        public SlotConfiguration[] Programs { get; set; }
        [DataMember]
        public int MaxSlotCount { get; set; }

        /// <summary>
        /// Each slot goes through SlotConfiguration.Copy, so the clone holds new slot objects. A
        /// null Programs array stays null.
        /// </summary>
        public InstrumentPrograms Copy()
        {
            return new InstrumentPrograms
            {
                Programs = this.Programs?.Select(p => p.Copy()).ToArray(), MaxSlotCount = this.MaxSlotCount
            };
        }
    }
}
