/*
 * Session data contract listing a program's candidate slots and sides, its rationales and
 * template, and flags for shadowing and for basing on P1.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
// using Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic
{
    [SessionDataContract]
    [DataContract]
    public class ProgramConfig
    {
        [DataMember]
        public ProgramSlot[] PossibleSlots { get; set; }
        [DataMember]
        public StrictSide[] PossibleSides { get; set; }
        [DataMember]
        public Rationale[] Rationales { get; set; }
        [DataMember]
        public ProgramTemplate ProgramValue { get; set; }
        [DataMember]
        public bool IsShadowAble { get; set; }
        /// <summary>
        /// Starts as true only for instances built in code. DataContractSerializer skips
        /// constructors and initializers, so a payload without this member yields false.
        /// </summary>
        [DataMember]
        public bool CanBeBasedOnP1 { get; set; } = true;

        /// <summary>
        /// Slot and side arrays become new arrays through Clone but keep the same elements.
        /// Rationales and the template are copied through their own Copy methods, and null members
        /// stay null.
        /// </summary>
        public ProgramConfig Copy()
        {
            var programConfig = new ProgramConfig
            {
                PossibleSlots = (ProgramSlot[])this.PossibleSlots?.Clone(), PossibleSides = (StrictSide[])this.PossibleSides?.Clone(), Rationales = this.Rationales?.Select(p => p.Copy()).ToArray(), ProgramValue = this.ProgramValue?.Copy(), IsShadowAble = this.IsShadowAble, CanBeBasedOnP1 = this.CanBeBasedOnP1
            };
            return programConfig;
        }
    }
}
