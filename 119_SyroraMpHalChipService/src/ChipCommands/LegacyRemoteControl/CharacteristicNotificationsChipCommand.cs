/*
 * Interactive command that enables or disables notifications for a set of characteristics of one
 * service, addressed by session id and port.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl
{
    [DataContract]
    public class CharacteristicNotificationsChipCommand : ChipCommand
    {
        public override string Name => "CharacteristicNotificationsChipCommand";

        public override bool IsInteractiveCommand => true;

        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string Port { get; set; }
        [DataMember]
        public bool Enable { get; set; }
        [DataMember]
        public string ServiceUid { get; set; }
        [DataMember]
        public string[] CharacteristicsUids { get; set; }
        /// <summary>
        /// This list is separate from CharacteristicsUids, so the two lists may hold different
        /// identifiers.
        /// </summary>
        [DataMember]
        public string[] SubscribedCharacteristicsUids { get; set; }
    }
}
#pragma warning restore 1591
