/*
 * Control chip command addressed by a session id and a port string, with an integer Rssi field for
 * the received signal strength.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class GetRssiChipCommand : ChipCommand
    {
        public override string Name => "GetRssiChipCommand";

        public override bool IsControlCommand => true;

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public string Port { get; set; }

        [DataMember]
        public int Rssi { get; set; }
    }
}
#pragma warning restore 1591
