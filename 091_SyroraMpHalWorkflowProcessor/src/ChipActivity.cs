/*
 * Activity that carries one chip command to run. The command stays unset until it is assigned.
 */
using System.Runtime.Serialization;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.WorkflowProcessor
{
    [DataContract]
    public class ChipActivity : Activity
    {
        [DataMember]
        public ChipCommand Command { get; set; }

        public ChipActivity() : base()
        {
        }
    }
}
