namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

/// <summary>A view that can show, by a short flash, that it cannot be used right now.</summary>
internal interface IAnimationViewFadeIfPossible
{
    void DisableIfPossible();
}
