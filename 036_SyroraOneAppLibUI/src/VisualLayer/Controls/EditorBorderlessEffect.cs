#if ANDROID
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
#endif
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using MicrosoftEditorBorderlessEffect = Microsoft.Maui.Controls.RoutingEffect;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed class EditorBorderlessEffect : MicrosoftEditorBorderlessEffect
{
    public EditorBorderlessEffect()
    {
    }
}

#if ANDROID
/// <summary>
/// Strips the background drawable, which carries the platform underline and border, from the native
/// EditText while attached.
/// </summary>
public sealed class EditorBorderlessPlatformEffect : PlatformEffect
{
    private Drawable? _originalBackground;

    protected override void OnAttached()
    {
        EditText? editText = Control as EditText;
        if (editText is not null)
        {
            // Kept so OnDetached can put the exact drawable back; cleared afterwards so the effect
            // holds no reference to it.
            _originalBackground = editText.Background;
            editText.Background = null;
        }
    }

    protected override void OnDetached()
    {
        EditText? editText = Control as EditText;
        if (editText is not null)
        {
            editText.Background = _originalBackground;
            _originalBackground = null;
        }
    }
}
#endif
