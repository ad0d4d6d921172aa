using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    [KnownType(typeof(IEnumerable<string>))]
    public class ClearEusChipCommand : ChipCommand
    {
        /// <inheritdoc />
        public override string Name => "ClearEusChipCommand";

        /// <summary>
        /// Gets or sets the names of the EUS.
        /// </summary>
        /// <value>
        /// The EUS names.
        /// </value>
        [DataMember]
        public IEnumerable<string> EusNames { get; set; }
    }
}
#pragma warning restore 1591
