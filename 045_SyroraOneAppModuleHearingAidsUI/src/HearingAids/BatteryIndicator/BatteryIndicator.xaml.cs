/*
 * Drives a circular battery gauge: the Rim's angle sweeps to Value times 360, and when Value is
 * between 0.001 and 0.2 the pointer's opacity pulses. Animations run only while _isActive is set,
 * from OnNavigatedTo until BeforeNavigatedFrom, which aborts both animations and resets angle to 0
 * and opacity to 1. Each Value change re-arms the pulse if needed, then runs the sweep followed by
 * the pulse.
 */
using System;
using System.Threading.Tasks;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.BatteryIndicator;
public partial class BatteryIndicator : Grid, INavigationAware
{
    private const string LengthAnimationHandle = "LengthAnimationHandle";
    private const string PulseAnimationHandle = "PulseAnimationHandle";
    private const double PulseBelowValue = 0.2;
    private const uint PulsationAnimationNumberOfRepeats = 3;
    private const uint PulsationAnimationPulseLength = 500;
    private const uint LengthAnimationTotalLength = 500;
    private bool _isActive;
    /// <summary>
    /// Set once a low-battery pulse has finished, so later low values do not pulse again until
    /// ResetPulse clears it.
    /// </summary>
    private bool _pulseAnimationShowed;

    [BindableProperty(typeof(double), OnPropertyChanged = nameof(OnValuePropertyChanged))]
    public static readonly BindableProperty ValueProperty;

    public BatteryIndicator() => this.InitializeComponent();

    public void OnNavigatedTo()
    {
        _isActive = true;
        AnimatePointer();
    }

    public void BeforeNavigatedFrom()
    {
        _isActive = false;
        RewindPointer();
    }

    private static void OnValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not BatteryIndicator batteryIndicator)
            return;
        // Re-arming runs before AnimatePointer so the pulse check sees the updated flag.
        batteryIndicator.ResetPulse();
        batteryIndicator.AnimatePointer();
    }

    private async Task AnimatePointer()
    {
        if (!_isActive)
            return;
        await AnimateLength();
        AnimatePulse();
    }

    private Task AnimateLength()
    {
        TaskCompletionSource tcs = new();
        // Aborting first lets a new Value restart the sweep from the current Rim.Angle.
        Rim.AbortAnimation(LengthAnimationHandle);
        var angle = Value * 360;
        // Duration scales with the part of a full turn covered, e.g. from 90 to 270 degrees gives
        // 180/360*500 = 250 ms.
        uint milliseconds = (uint)(Math.Abs(angle - Rim.Angle) / 360 * LengthAnimationTotalLength);
        new Animation(
                v => Rim.Angle = (float)v,
                Rim.Angle,
                angle)
            .Commit(
                this.Rim,
                LengthAnimationHandle,
                DeviceDisplay.MainDisplayInfo.GetAnimationRate(),
                milliseconds,
                Easing.SinOut,
                (_, _) => tcs.SetResult()
            );
        return tcs.Task;
    }

    private void AnimatePulse()
    {
        // Skips an empty battery (below 0.001), any level above 0.2, and a pulse already shown.
        if (Value < 0.001 || Value > PulseBelowValue || _pulseAnimationShowed)
            return;
        Rim.AbortAnimation(PulseAnimationHandle);
        Animation animation = new();
        animation.Add(0, 0.5, new Animation(d => Rim.PointerOpacity = (float)d, Rim.PointerOpacity, 0, Easing.CubicInOut));
        animation.Add(0.5, 1, new Animation(d => Rim.PointerOpacity = (float)d, 0, 1, Easing.CubicInOut));
        var pulseCount = 0u;
        animation.Commit(
            Rim,
            PulseAnimationHandle,
            DeviceDisplay.MainDisplayInfo.GetAnimationRate(),
            PulsationAnimationPulseLength,
            repeat: () => ++pulseCount < PulsationAnimationNumberOfRepeats,
            finished: (progress, cancelled) =>
            {
                // The pulse counts as shown if it ended normally or was cancelled at full
                // progress; opacity is restored to 1 either way.
                if (!cancelled || Math.Abs(progress - 1) < 0.001)
                    _pulseAnimationShowed = true;
                Rim.PointerOpacity = 1;
            }
        );
    }

    private void RewindPointer()
    {
        RewindLength();
        RewindPulse();
    }

    private void RewindPulse()
    {
        Rim.AbortAnimation(PulseAnimationHandle);
        Rim.PointerOpacity = 1;
    }
    
    private void RewindLength()
    {
        Rim.AbortAnimation(LengthAnimationHandle);
        Rim.Angle = 0;
    }

    private void ResetPulse()
    {
        if (Value > PulseBelowValue)
            _pulseAnimationShowed = false;
    }
}
