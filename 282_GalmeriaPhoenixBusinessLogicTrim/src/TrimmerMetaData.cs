/*
 * Pairs a trimmer Path with its value-to-metadata mappings. Copy also copies each mapping, and a
 * null mapping array stays null.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager;

[DataContract]
[SessionDataContractAttribute]
public class TrimmerMetaData
{
    [DataMember]
    public string? Path { get; set; }

    /// <summary>
    /// IgnoreDataMember keeps the mappings out of serialization, so only Path crosses the contract.
    /// </summary>
    [IgnoreDataMember]
    public TrimmerMetaDataMapping[] TrimmerMetaDataMapping { get; set; } = null!;

    public TrimmerMetaData Copy()
    {
        return new TrimmerMetaData
        {
            Path = Path,
            TrimmerMetaDataMapping = TrimmerMetaDataMapping?.Select(x => x.Copy()).ToArray()!
        };
    }
}
