/*
 * Gives the volume control's disable hint: it tints the slider's bar background with the app's
 * animated light and dark theme colors for 500 ms, then restores the regular theme colors.
 */
using CommunityToolkit.Maui.Core;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

public sealed partial class VolumeControl : Grid, IDisposable, IAnimationViewFadeIfPossible
{
    /// <inheritdoc />
    void IAnimationViewFadeIfPossible.DisableIfPossible()
    {
        // The regular pair is captured before animating so the finished callback can put it back.
        var regularLightColor = (Color)Application.Current?.Resources["LightColor"];
        var regularDarkColor = (Color)Application.Current?.Resources["DarkColor"];

        var animatedLightColor = (Color)Application.Current?.Resources["LightColorAnimated"];
        var animatedDarkColor = (Color)Application.Current?.Resources["DarkColorAnimated"];

        // The callback ignores the progress value, so every tick sets the same animated pair
        // instead of blending between colors.
        var animation = new Animation(b => ValueSlider.SetAppThemeColor(VolumeSlider.BarBackgroundColorProperty, animatedLightColor, animatedDarkColor));

        // When the 500 ms animation ends, the regular pair read above is restored.
        animation.Commit(this, nameof(animation), length: 500, finished: (_, _) => ValueSlider.SetAppThemeColor(VolumeSlider.BarBackgroundColorProperty, regularLightColor, regularDarkColor));
    }
}
