/*
 * Item model for one hearing-aid program row in the picker popup. Items start at the popup's
 * unchosen opacity. Opacity and IsSelected raise change notifications, the latter through the Fody
 * Reactive attribute. HeightRequest does not, so bindings will not see later changes to it.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

public sealed class ProgramPickerPopupItemUiModel : ReactiveObject
{
    private double _opacity = ProgramPickerPopup.UnchosenProgramOpacity;

    public ProgramPickerPopupItemUiModel(HearingAidProgram pickerItem)
    {
        PickerItem = pickerItem;
    }

    public HearingAidProgram PickerItem { get; }

    [Reactive]
    public bool IsSelected { get; set; }

    public double HeightRequest { get; set; }

    public double Opacity
    {
        get => _opacity;
        // RaiseAndSetIfChanged notifies only when the value actually differs.
        set => this.RaiseAndSetIfChanged(ref _opacity, value);
    }
}
