/*
 * Declares stored preferences for the sound booster bottom sheet.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

public interface ISoundBoosterAccessingPreferences
{
    void SetBottomSheetEnabled(bool isEnabled);
    bool IsBottomSheetEnabled();
    /// <summary>
    /// Takes no argument, so this interface can only set the shown-before marker, not clear it.
    /// </summary>
    void SetWasBottomSheetShownBefore();
    bool GetWasBottomSheetShownBefore();
}
