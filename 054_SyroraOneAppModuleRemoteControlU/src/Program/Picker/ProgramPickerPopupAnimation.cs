/*
 * Mopups popup animation that delegates appearing and disappearing to the ProgramPickerPopup
 * itself. Preparing caches the page when it is a ProgramPickerPopup, and Disposing clears it.
 * Appearing or Disappearing on any other page, or before Preparing, completes immediately.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Mopups.Animations.Base;
using Mopups.Pages;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

internal class ProgramPickerPopupAnimation : IPopupAnimation
{
    private ProgramPickerPopup? _programPickerPopup;

    public void Preparing(
        View content,
        PopupPage page
    )
    {
        _programPickerPopup = page as ProgramPickerPopup;
    }

    public void Disposing(View content, PopupPage page)
    {
        _programPickerPopup = null;
    }

    public Task Appearing(View content, PopupPage page)
    {
        return _programPickerPopup == null
            ? Task.CompletedTask
            : _programPickerPopup.RunAppearingAnimationAsync();
    }

    public Task Disappearing(View content, PopupPage page)
    {
        return _programPickerPopup == null
            ? Task.CompletedTask
            : _programPickerPopup.RunDisappearingAnimationAsync();
    }
}
