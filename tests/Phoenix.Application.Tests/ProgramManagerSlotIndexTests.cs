using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;

namespace Phoenix.Application.Tests;

/// <summary>
/// The program manager screen (179, WPF: no test composes it) builds one slot per program, AU1 to AU4, and numbers each
/// slot by 174's program index.
/// </summary>
public class ProgramManagerSlotIndexTests
{
    [Fact]
    public void TheProgramManagersSlotsAreTheFirstToFourthProgram()
    {
        Assert.Equal(new[] { 0, 1, 2, 3 },
            new[] { ProgramSlot.AU1, ProgramSlot.AU2, ProgramSlot.AU3, ProgramSlot.AU4 }.Select(slot => slot.ToProgramIndex()));
    }
}
