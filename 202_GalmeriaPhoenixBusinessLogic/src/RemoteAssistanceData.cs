/*
 * Carries the remote assistance id as a data contract member, and Copy returns a new instance with
 * the same id.
 */
#nullable enable
using System;

using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract, SessionDataContract]
[DataDictionary(Type = "Data", Service = "Godzilla")]
public class RemoteAssistanceData
{
    [DataMember(Order = 10), DataDictionary(
        DataSensitivity = Sensitivity.Low,
        ValidFrom = "20.2",
        Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data. Since this data is anonymized before sending")]
    public string RemoteAssistanceId { get; set; } = null!;
    
    public RemoteAssistanceData Copy()
    {
        var result = new RemoteAssistanceData();

        // Strings are immutable, so sharing the reference is enough. When the id is null, the new
        // instance keeps its initial null, so the check does not change the outcome.
        if (RemoteAssistanceId is not null)
            result.RemoteAssistanceId = RemoteAssistanceId;

        return result;
    }
}
