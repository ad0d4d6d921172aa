/*
 * Builds the popup's item list from hearing-aid programs and marks the currently selected one. The
 * private constructor means instances come only from Create.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

internal sealed class ProgramPickerPopupUiItems : List<ProgramPickerPopupItemUiModel>
{
    private ProgramPickerPopupUiItems(
        IEnumerable<ProgramPickerPopupItemUiModel> newItems
    )
        : base(newItems)
    {
    }

    public static ProgramPickerPopupUiItems Create(
        IReadOnlyList<HearingAidProgram> newPrograms,
        HearingAidProgram selectedProgram
    )
    {
        var result = newPrograms
            .Select(
                x =>
                {
                    return new ProgramPickerPopupItemUiModel(x);
                })
            .ToList();

        // Every item whose Id equals the selected program's Id is marked, so duplicates are all
        // selected. A null selectedProgram does not throw; the ?. operator compares each Id
        // against null.
        foreach (var item in result.Where(
                     item => item.PickerItem.Id == selectedProgram?.Id
                 ))
        {
            item.IsSelected = true;
        }

        return new ProgramPickerPopupUiItems(result);
    }
}
