/*
 * Extends the action chip command with a minimum required session type; Name is inherited, so this
 * type still reports ActionChipCommand.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.Dfi
{
    [DataContract]
    public class DfiActionChipCommand : ActionChipCommand
    {
        [DataMember]
        public SessionType MinimumRequiredSession { get; set; }
    }
}
#pragma warning restore 1591
