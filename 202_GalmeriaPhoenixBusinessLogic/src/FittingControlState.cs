namespace Galmeria.Phoenix.BusinessLogic;

using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

/// <summary>
/// Per-session UI and sync state. All members are required on deserialization.
/// </summary>
[DataContract]
[SessionDataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotClassified, Service = "Godzilla")]
public class FittingControlState
{
    /// <summary>
    /// The chosen program to show in the UI
    /// </summary>
    [DataMember(Order = 10, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2")]
    public ProgramId ActiveProgram { get; set; }

    /// <summary>
    /// Indicates that there is a need to synchronize the two internal programs.
    /// </summary>
    [DataMember(Order = 20, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2")]
    public bool AreProgramsLinked { get; set; }

    /// <summary>
    /// The fitting modes
    /// </summary>
    [DataMember(Order = 30, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2")]
    public FittingMode FittingMode { get; set; }

    /// <summary>
    /// GUID representation used to see if settings have changed in instrument compared to fsw.
    /// </summary>
    [DataMember(Order = 40, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2", Comment = "Guid representation used to see if settings have changed in instrument compared to fsw")]
    public Sideable<System.Guid> FittingId { get; set; }

    public FittingControlState()
    {
        // Programs start linked by default; a new state needs an explicit false to unlink them.
        this.AreProgramsLinked = true;
        this.FittingId = new Sideable<System.Guid>();
    }

    public FittingControlState Copy()
    {
        // MemberwiseClone copies ActiveProgram and FittingMode by reference or value as their
        // types dictate; only FittingId is replaced with a fresh Sideable below.
        var fittingControlStateCopy = (FittingControlState)this.MemberwiseClone();

        // If FittingId is null, the clone keeps null rather than getting an empty Sideable.
        if (this.FittingId != null)
        {
            fittingControlStateCopy.FittingId = new Sideable<System.Guid>
            {
                Left = this.FittingId.Left,
                Right = this.FittingId.Right
            };
        }

        return fittingControlStateCopy;
    }
}
