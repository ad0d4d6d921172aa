/*
 * Immutable pairing of a chosen program UI model with the trigger source of the change, both kept
 * as given.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program;

public class ProgramPickerItemTrigger(HearingAidProgramUiModel programPickerItem, ProgramChangeTriggerSource programChangeTriggerSource)
{
    public HearingAidProgramUiModel SelectedProgram { get; } = programPickerItem;
    public ProgramChangeTriggerSource ProgramChangeTriggerSource { get; } = programChangeTriggerSource;
}
