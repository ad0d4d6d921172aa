/*
 * Holds a serializable link between a REM connection and a fitting session, plus a string payload,
 * and can copy it; RemTrimmer holds three strings and has no data-contract attributes.
 */
namespace Galmeria.Phoenix.BusinessLogic;

using System.Runtime.Serialization;

[DataContract]
[SessionDataContract]
public class RemConnectionSession
{
    [DataMember(Order = 10)]
    public string RemConnectionId { get; set; }

    [DataMember(Order = 20)]
    public string FittingSessionId { get; set; }

    [DataMember(Order = 30)]
    public string Data { get; set; }

    /// <summary>
    /// Strings are immutable, so copying the three references is enough for an independent copy.
    /// </summary>
    public RemConnectionSession Copy()
    {
        return new RemConnectionSession
        {
            RemConnectionId = this.RemConnectionId,
            FittingSessionId = this.FittingSessionId,
            Data = this.Data
        };
    }
}

public class RemTrimmer
{
    public string TrimmerName { get; set; }

    public string TrimmerUnit { get; set; }

    public string SystemPartScope { get; set; }
}
