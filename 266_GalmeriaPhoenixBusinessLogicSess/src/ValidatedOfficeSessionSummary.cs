using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[DataContract]
public class ValidatedOfficeSessionSummary
{
    [DataMember]
    public int ModuleId { get; set; }

    [DataMember]
    public string SessionId { get; set; }

    [DataMember]
    public DateTime CreationDate { get; set; }

    /// <summary>
    /// Gets or sets the selected instruments.
    /// The value is sideable.
    /// </summary>
    [DataMember]
    public Sideable<string> SelectedInstruments { get; set; }

    /// <summary>
    /// Named like the ValidationResult enum but holds a LoadResult, whose Result property holds the
    /// enum.
    /// </summary>
    [DataMember]
    public LoadResult ValidationResult { get; set; }
}
