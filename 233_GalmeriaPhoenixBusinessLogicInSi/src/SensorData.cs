using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;

/// <summary>
/// Data object holding sensordata from Syrora.AudiologyService.
/// </summary>
[DataContract]
internal class SensorData
{
    /// <summary>
    /// A string containing the SessionId.
    /// </summary>
    [DataMember]
    public string SessionId { get; set; }
}
