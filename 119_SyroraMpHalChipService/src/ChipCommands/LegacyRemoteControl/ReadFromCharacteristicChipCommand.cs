/*
 * Interactive command that names one characteristic of a service by session id, port, service id
 * and characteristic id, and carries a Data byte array.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl
{
    [DataContract]
    public class ReadFromCharacteristicChipCommand : ChipCommand
    {
        public override string Name => "ReadFromCharacteristicChipCommand";

        public override bool IsInteractiveCommand => true;

        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string Port { get; set; }
        [DataMember]
        public string ServiceUid { get; set; }
        [DataMember]
        public string CharacteristicsUid { get; set; }
        /// <summary>
        /// Raw byte payload; it is null until assigned.
        /// </summary>
        [DataMember]
        public byte[] Data { get; set; }
    }
}
#pragma warning restore 1591
