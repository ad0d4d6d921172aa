/*
 * Describes one selected hearing instrument as an XML data contract with an empty namespace and a
 * fixed element order.
 */
using System.Runtime.Serialization;
using GALMERIA.RemoteAssistance.DTO;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;

[DataContract(Namespace = "")]
public sealed class SelectedHearingInstrument
{
    /// <summary>
    /// String members start out empty, so a new instance writes empty elements rather than nil
    /// ones.
    /// </summary>
    [DataMember(Order = 0)] public string Port { get; set; } = string.Empty;
    [DataMember(Order = 1)] public string Name { get; set; } = string.Empty;
    [DataMember(Order = 2)] public string SerialNumber { get; set; } = string.Empty;
    [DataMember(Order = 3)] public HearingInstrumentSide Side { get; set; }
    [DataMember(Order = 4)] public FittingState Fitting { get; set; }

    [DataMember(Order = 5)] public string CompanionSerialNumber { get; set; } = string.Empty;

    [DataMember(Order = 6)] public bool RecoverableSettingsFound { get; set; }
}
