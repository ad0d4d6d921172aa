/*
 * Interactive chip command that bundles several HIChipCommand instances, together with the minimum
 * session type they need and a behaviour for the HI session after they execute.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    [DataContract]
    public class HICommandPackageChipCommand : ChipCommand
    {
        public override string Name => "HICommandPackageChipCommand";

        public override bool IsInteractiveCommand => true;

        [DataMember]
        public SessionType MinimumRequiredSession { get; set; }

        /// <summary>
        /// Each entry has its control and interactive flags set by the HIChipCommand constructor,
        /// which rejects setting both at once.
        /// </summary>
        [DataMember]
        public IEnumerable<HIChipCommand> Commands { get; set; }

        [DataMember]
        public PostExecutionHiSessionBehaviour PostExecutionHiSessionBehaviour { get; set; }
    }
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
}
#pragma warning restore 1591
