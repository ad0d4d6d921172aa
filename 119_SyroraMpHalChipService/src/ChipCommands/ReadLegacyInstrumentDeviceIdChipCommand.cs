/*
 * Control chip command holding a legacy instrument device id as string key-value pairs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class ReadLegacyInstrumentDeviceIdChipCommand : ChipCommand
    {
        /// <inheritdoc />
        public override string Name => "ReadLegacyInstrumentDeviceIdChipCommand";

        /// <inheritdoc />
        public override bool IsControlCommand => true;

        /// <summary>
        /// The values are strings only, so this dictionary needs no extra known types to serialize.
        /// </summary>
        [DataMember]
        public IDictionary<string, string> LegacyInstrumentDeviceId
        {
            get; set;
        }
    }
}
#pragma warning restore 1591
