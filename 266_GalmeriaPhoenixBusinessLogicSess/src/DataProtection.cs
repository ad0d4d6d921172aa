/*
 * Holds a session's data-protection settings as a data contract, so all five DataMember properties
 * are carried when it is serialized.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[DataContract]
public class DataProtection
{
    [DataMember]
    public bool IsEnabled { get; set; }

    [DataMember]
    public Sideable<bool> IsSideEnabled { get; set; }

    [DataMember]
    public DateTime PreferencesDueDate { get; set; }

    [DataMember]
    public Sideable<DateTime> InstrumentsDueDate { get; set; }

    [DataMember]
    public string Password { get; set; }
}
