/*
 * Interactive command that writes a byte payload to one characteristic of a service, identified by
 * session id, port and uids; the write type is fixed at construction.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl
{
    [DataContract]
    public class WriteToCharacteristicChipCommand : ChipCommand
    {
        /// <summary>
        /// No parameterless constructor is declared, so every instance created in code must choose
        /// a write type.
        /// </summary>
        public WriteToCharacteristicChipCommand(WriteToCharacteristicType writeType)
        {
            WriteType = writeType;
        }

        public override string Name => "WriteToCharacteristicChipCommand";

        public override bool IsInteractiveCommand => true;

        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string Port { get; set; }
        [DataMember]
        public string ServiceUid { get; set; }
        [DataMember]
        public string CharacteristicsUid { get; set; }
        [DataMember]
        public byte[] Data { get; set; }
        [DataMember]
        public WriteToCharacteristicType WriteType { get; private set; }
    }
}
#pragma warning restore 1591
