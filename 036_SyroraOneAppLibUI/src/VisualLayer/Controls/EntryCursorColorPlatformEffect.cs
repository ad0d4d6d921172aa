/*
 * Colors the native Android EditText cursor with the entry's attached CursorColor. OnAttached
 * stores the EditText and applies the color, OnElementPropertyChanged reapplies it when
 * CursorColor changes, and OnDetached clears the filter and drops the stored control. A null
 * CursorColor converts to null, and ApplyColorFilter then leaves the cursor unchanged.
 */
using System;
using System.Runtime.Versioning;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Platform;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class EntryCursorColorPlatformEffect : PlatformEffect
{
    private EditText? _editText;

    protected override void OnAttached()
    {
        if (Control is EditText editText)
        {
            _editText = editText;
            ApplyColorFilter(GetCursorColor());
        }
    }

    protected override void OnDetached()
    {
        ClearColorFilter();
    }

    protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
    {
        base.OnElementPropertyChanged(args);

        if (args.PropertyName == EntryCursorColorEffect.CursorColorProperty.PropertyName)
        {
            ApplyColorFilter(GetCursorColor());
        }
    }

    private void ApplyColorFilter(Color? color)
    {
        if (color.HasValue)
        {
            var value = color.GetValueOrDefault();
            ApplyColor(value);
        }
    }

    private void ApplyColor(Color color)
    {
        // From API level 29 the cursor drawable is exposed; SrcIn keeps its shape and replaces its
        // pixels with the color.
        if (OperatingSystem.IsAndroidVersionAtLeast(29))
        {
            _editText?.TextCursorDrawable?.SetColorFilter(
                new PorterDuffColorFilter(color, PorterDuff.Mode.SrcIn));
            return;
        }

        // https://developer.android.com/reference/android/R.attr#textCursorDrawable
        IntPtr classHandle = JNIEnv.FindClass(typeof(TextView));
        // Below API 29 there is no public cursor drawable, so through JNI the TextView int field
        // is set to the drawable resource named icon_cursor_custom, a fixed drawable rather than a
        // tint of the color.
        const string cursorDrawableResProperty = "mCursorDrawableRes";
        IntPtr cursorDrawableResId = JNIEnv.GetFieldID(classHandle, cursorDrawableResProperty, "I");
        Android.Content.Context? context = Application.Context;
        JNIEnv.SetField(Control.Handle, cursorDrawableResId, ResourceManager.GetDrawableId(context, "icon_cursor_custom"));
    }

    private void ClearColorFilter()
    {
        // Below API 29 no filter was set, so only the stored reference is dropped.
        if (OperatingSystem.IsAndroidVersionAtLeast(29))
        {
            _editText?.TextCursorDrawable?.ClearColorFilter();
        }

        _editText = null;
    }

    private Color? GetCursorColor()
    {
        Microsoft.Maui.Graphics.Color? cursorColor = EntryCursorColorEffect.GetCursorColor(Element);
        return cursorColor?.ToPlatform();
    }
}
