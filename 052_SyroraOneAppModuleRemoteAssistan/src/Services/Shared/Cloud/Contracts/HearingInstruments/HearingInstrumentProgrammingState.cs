/*
 * Defines hearing-instrument programming states, serialized by data contract under an empty
 * namespace; each member carries EnumMember without a value, so its name is what gets serialized.
 */
using System.Runtime.Serialization;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;

[DataContract(Namespace = "")]
public enum HearingInstrumentProgrammingState
{
    [EnumMember] NotDetected,

    [EnumMember] Disconnected,

    [EnumMember] Connecting,

    [EnumMember] Connected,

    [EnumMember] Syncing,

    [EnumMember] Error,

    [EnumMember] Uploading,

    [EnumMember] Disconnecting,

    [EnumMember] ConnectionLost,
}
