/*
 * Activity holding a list of selected effects and a target program slot.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Syrora.MpHal.EffectsTransformationEngine;

namespace Syrora.MpHal.WorkflowProcessor
{
    [DataContract]
    public class EffectsActivity : Activity
    {
        [DataMember]
        public Collection<EffectSelection> EffectSelection { get; private set; }
        
        /// <summary>
        /// This property is not a data member, so the slot is left out of serialization and comes
        /// back as ActualSlot, the enum's zero value.
        /// </summary>
        public ProgramSlot Slot { get; set; }

        public EffectsActivity() : base()
        {
            EffectSelection = new Collection<EffectSelection>();
        }
    }
}
