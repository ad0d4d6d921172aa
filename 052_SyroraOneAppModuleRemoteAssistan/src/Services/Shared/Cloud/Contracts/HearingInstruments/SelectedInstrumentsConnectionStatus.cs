/*
 * Carries the programming state of the left and the right instrument as an empty-namespace XML
 * data contract, with the left one written first.
 */
using System.Runtime.Serialization;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;

[DataContract(Namespace = "")]
internal class SelectedInstrumentsConnectionStatus
{
    [DataMember(Order = 0)] public HearingInstrumentProgrammingState LeftConnectionStatus { get; set; }

    [DataMember(Order = 1)] public HearingInstrumentProgrammingState RightConnectionStatus { get; set; }
}
