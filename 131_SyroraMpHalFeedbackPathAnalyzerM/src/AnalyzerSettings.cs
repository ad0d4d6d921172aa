using System.Runtime.Serialization;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager;

/// <summary>
/// Defines the analyzer settings.
/// </summary>
[DataContract]
public class AnalyzerSettings
{
    /// <summary>
    ///     Gets or sets the device data.
    /// </summary>
    [DataMember]
    public DeviceData? DeviceData { get; set; }

    /// <summary>
    /// Gets or sets the port.
    /// </summary>
    [DataMember]
    public string? Port { get; set; }
}
