/*
 * Steps cyclically through a program list from a given program, matched by Id and wrapping at
 * either end; if the list is empty or lacks that Id, both methods return false and give back the
 * given program.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

public static class ProgramPickerListExtensions
{
    public static bool TryGetNextProgram(
        this IReadOnlyList<HearingAidProgram> programs,
        HearingAidProgram initialItem,
        out HearingAidProgram result)
    {
        var list = programs.ToList();
        // Only the first program with a matching Id counts as current.
        var currentIndex = list.FindIndex(item => item.Id == initialItem.Id);

        if (programs.Count == 0 || currentIndex == -1)
        {
            result = initialItem;
            return false;
        }

        // With three programs and current index 2, (2 + 1) % 3 gives 0, wrapping to the first.
        var nextIndex = (currentIndex + 1) % programs.Count;
        result = programs[nextIndex];
        return true;
    }

    public static bool TryGetPreviousProgram(
        this IReadOnlyList<HearingAidProgram> programs,
        HearingAidProgram initialItem,
        out HearingAidProgram result)
    {
        var list = programs.ToList();
        var currentIndex = list.FindIndex(item => item.Id == initialItem.Id);

        if (programs.Count == 0 || currentIndex == -1)
        {
            result = initialItem;
            return false;
        }

        // From index 0 this wraps to Count - 1, so 2 for three programs.
        var nextIndex = currentIndex - 1 < 0
            ? programs.Count - 1
            : currentIndex - 1;
        
        result = programs[nextIndex];
        return true;
    }
}
