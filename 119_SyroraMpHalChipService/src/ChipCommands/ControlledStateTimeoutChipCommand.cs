/*
 * Chip command with no payload: only its type and the fixed Name literal convey the request to the
 * service.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class ControlledStateTimeoutChipCommand : ChipCommand
    {
        /// <inheritdoc />
        public override string Name => "ControlledStateTimeoutChipCommand";
    }
}
#pragma warning restore 1591
