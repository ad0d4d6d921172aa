/*
 * Pairs an optional left and right SelectedHearingInstrument in an empty-namespace XML data
 * contract, where either side may be null.
 */
using System.Runtime.Serialization;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;

[DataContract(Namespace = "")]
public class SelectedPair
{
    [DataMember(Order = 0)] public SelectedHearingInstrument? LeftInstrument { get; set; }

    [DataMember(Order = 1)] public SelectedHearingInstrument? RightInstrument { get; set; }
}
