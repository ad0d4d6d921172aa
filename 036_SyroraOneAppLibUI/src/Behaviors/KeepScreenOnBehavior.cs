/*
 * Keeps the device screen awake while the attached page is shown. Appearing sets the keep-on flag
 * and Disappearing clears it. Detaching also clears it, so a removed behavior leaves no lingering
 * flag.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace Syrora.OneApp.Lib.UI.Behaviors;

public sealed class KeepScreenOnBehavior : Microsoft.Maui.Controls.Behavior<Page>
{
    protected override void OnAttachedTo(Page bindable)
    {
        bindable.Appearing += PageOnAppearing;
        bindable.Disappearing += PageOnDisappearing;
    }

    protected override void OnDetachingFrom(Page bindable)
    {
        bindable.Appearing -= PageOnAppearing;
        bindable.Disappearing -= PageOnDisappearing;
        // Clears the flag here too, in case the page is detached while still visible and
        // Disappearing never fires.
        DeviceDisplay.KeepScreenOn = false;
    }

    void PageOnDisappearing(object? sender, EventArgs e)
    {
        DeviceDisplay.KeepScreenOn = false;
    }

    void PageOnAppearing(object? sender, EventArgs e)
    {
        DeviceDisplay.KeepScreenOn = true;
    }
}
