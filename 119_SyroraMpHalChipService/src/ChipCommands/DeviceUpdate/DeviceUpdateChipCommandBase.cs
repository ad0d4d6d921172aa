/*
 * Abstract base for device update commands: every subclass serializes this Guid update token and
 * serial number alongside its own members.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate
{
    [DataContract]
    public abstract class DeviceUpdateChipCommandBase : ChipCommand
    {
        [DataMember]
        public Guid UpdateToken { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }
    }
}
