/*
 * Hides an Android entry's underline by tinting the native control's background transparent on
 * attach, and leaves it so on detach.
 */
using Android.Content.Res;
using Android.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using MicrosoftEntryNoUnderlineEffect = Microsoft.Maui.Controls.RoutingEffect;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed class EntryNoUnderlineEffect : MicrosoftEntryNoUnderlineEffect
{
    public EntryNoUnderlineEffect()
    {
    }
}

public sealed class EntryNoUnderlinePlatformEffect : PlatformEffect
{
    protected override void OnAttached()
    {
        if (Control is null)
        {
            return;
        }

        // A transparent tint list hides the background drawable, underline included, without
        // replacing the drawable itself.
        Control.BackgroundTintList = ColorStateList.ValueOf(Color.Transparent);
    }

    protected override void OnDetached()
    {
        // Do nothing, because we want to keep the no-underline behavior
    }
}
