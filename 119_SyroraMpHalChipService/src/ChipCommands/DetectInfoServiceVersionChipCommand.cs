/*
 * Control chip command that carries a Version alongside the fixed Name literal used to identify
 * it.
 */
using System;
using System.Xml.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    public class DetectInfoServiceVersionChipCommand : ChipCommand
    {
        public override string Name => "DetectInfoServiceVersionChipCommand";

        public override bool IsControlCommand => true;

        public Version Version { get; set; }
    }
}
#pragma warning restore 1591
