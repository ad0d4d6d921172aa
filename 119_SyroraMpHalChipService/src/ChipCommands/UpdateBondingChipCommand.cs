/*
 * Control chip command carrying a BondingOption, a type taken from the medium service namespace
 * rather than the chip service.
 */
using System.Runtime.Serialization;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class UpdateBondingChipCommand : ChipCommand
    {
        public override string Name => "UpdateBondingChipCommand";

        public override bool IsControlCommand => true;

        [DataMember]
        public BondingOption BondingOption { get; set; }
    }
}
#pragma warning restore 1591
