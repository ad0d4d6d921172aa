using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// SessionId is nullable; EvtenoStatus defaults to Unknown when unset.
/// </summary>
[DataContract]
public class EvtenoInfo
{
    [DataMember]
    public string? SessionId { get; set; } 
    
    [DataMember]
    public EvtenoStatus EvtenoStatus { get; set; }
}
