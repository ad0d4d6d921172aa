/*
 * Code-behind for a Lottie animation view that maps a repeat configuration onto the view's
 * RepeatCount and RepeatMode. Changing the bindable property runs a static callback, which
 * forwards the new value to UpdateSettings. Unsupported values are logged through a logger
 * resolved from the running application, and they are not raised.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics.Platform;
using SkiaSharp;
using SkiaSharp.Extended.UI.Controls;
using SkiaSharp.Views.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Animations;

public sealed partial class OneAppAnimationView
{
    /// <summary>
    /// The generated property invokes AnimationSettingsPropertyChanged on every change.
    /// </summary>
    [BindableProperty(typeof(AnimationRepeatConfiguration), OnPropertyChanged = nameof(AnimationSettingsPropertyChanged))]
    public static readonly BindableProperty RepeatConfigurationProperty;

    public OneAppAnimationView()
    {
        InitializeComponent();
    }

    public static void AnimationSettingsPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        // A null value or a bindable of another type is ignored, so the repeat settings stay as
        // they were.
        if (bindable is not OneAppAnimationView self || newValue is not AnimationRepeatConfiguration repeatConfiguration)
        {
            return;
        }
        self.UpdateSettings(repeatConfiguration);
    }

    private void UpdateSettings(AnimationRepeatConfiguration newRepeatConfiguration)
    {
        switch (newRepeatConfiguration)
        {
            case AnimationRepeatConfiguration.Unspecified:
                ThrowOnDebug(new NotSupportedException(
                    $"AnimationSettings.{AnimationRepeatConfiguration.Unspecified} is not supported. Ue other AnimationSettings instead."));
                break;
            case AnimationRepeatConfiguration.Once:
                // A count of 0 plays the animation once with no repeats, and RepeatMode is left
                // untouched.
                RepeatCount = 0;
                break;
            case AnimationRepeatConfiguration.InfiniteWithRestart:
                // A count of -1 repeats without end, and RepeatMode decides whether each cycle
                // restarts or plays backwards.
                RepeatCount = -1;
                RepeatMode = SKLottieRepeatMode.Restart;
                break;
            case AnimationRepeatConfiguration.InfiniteWithReverse:
                RepeatCount = -1;
                RepeatMode = SKLottieRepeatMode.Reverse;
                break;
            // Custom leaves RepeatCount and RepeatMode exactly as they are, so callers can set
            // them directly.
            case AnimationRepeatConfiguration.Custom:
                break;
            default:
                ThrowOnDebug(new ArgumentOutOfRangeException(nameof(newRepeatConfiguration), newRepeatConfiguration, null));
                break;
        }
    }

    private void ThrowOnDebug(Exception e)
    {
        // Application.Current must be running with the logger registered for this call to resolve
        // it.
        Application.Current.ResolveService<IAppLogger<OneAppAnimationView>>().Error(e, "OneAppAnimationView configuration error!");
    }
}
