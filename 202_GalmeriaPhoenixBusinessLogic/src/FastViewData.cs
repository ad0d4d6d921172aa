namespace Galmeria.Phoenix.BusinessLogic;

using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

/// <summary>
/// This class contains a byte-array. The content of it is a format of either Sii or VoiceControl audiograms.
/// The format indicates how to interpret the byte data in the byte blob.
/// </summary>
[DataContract]
[SessionDataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotClassified, Service = "Godzilla")]
public class FastViewData
{
    /// <summary>
    /// Datablop for the format selected.
    /// </summary>
    [DataMember(Order = 10, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2")]
    public byte[] Data { get; set; }

    /// <summary>
    /// The data format of the 'data'.
    /// </summary>
    [DataMember(Order = 20, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2")]
    public FastViewFormat Format { get; set; }

    public FastViewData Copy()
    {
        // ToArray gives the copy its own byte buffer, and a null Data stays null.
        return new FastViewData()
        {
            Data = this.Data?.ToArray(),
            Format = this.Format
        };
    }
}
