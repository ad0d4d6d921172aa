/*
 * Session data contract binding a rationale to a program template for one slot.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
// using Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic
{
    [SessionDataContract]
    [DataContract]
    public class SlotConfiguration
    {
        [DataMember]
        public Rationale RationaleValue { get; set; }
        [DataMember]
        public ProgramTemplate ProgramValue { get; set; }

        /// <summary>
        /// Copies both parts through their own Copy methods, and null parts stay null.
        /// InstrumentPrograms.Copy calls this for each slot.
        /// </summary>
        public SlotConfiguration Copy()
        {
            return new SlotConfiguration
            {
                RationaleValue = this.RationaleValue?.Copy(), ProgramValue = this.ProgramValue?.Copy()
            };
        }
    }
}
