using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews.ProgramManager;

/// <summary>
/// Settings passed to the add/edit program view; AddingNewProgram tells a new slot apart from an
/// edit of an existing one.
/// </summary>
public class AddEditProgramData
{
    /// <summary>
    /// Program Slot
    /// </summary>
    public ProgramSlot Slot { get; set; }

    /// <summary>
    /// Adding New Program
    /// </summary>
    public bool AddingNewProgram { get; set; }

    public bool IsTinnitusTurnedOn { get; set; }

    public bool IsSpeechRescueTurnedOn { get; set; }
}
