/*
 * Result of a chip activity, returning the command object under the activity name. The command is
 * fixed at construction.
 */
using System.Runtime.Serialization;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.WorkflowProcessor
{
    [DataContract]
    public class ChipActivityResult : ActivityResult
    {
        [DataMember]
        public ChipCommand Command { get; private set; }

        public ChipActivityResult(string name, ChipCommand chipCommand) : base(name)
        {
            Command = chipCommand;
        }
    }
}
