using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    [KnownType(typeof(IEnumerable<string>))]
    public class GetEusScopesChipCommand : ChipCommand
    {
        /// <inheritdoc />
        public override string Name => "GetEusScopesChipCommand";

        /// <summary>
        /// Gets or sets the scopes.
        /// </summary>
        /// <value>
        /// The scopes.
        /// </value>
        [DataMember]
        public IEnumerable<string> Scopes { get; set; }
    }
}
#pragma warning restore 1591
