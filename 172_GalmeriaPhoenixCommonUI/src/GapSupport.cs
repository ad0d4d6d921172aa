/*
 * Finds the spacing between two adjacent elements. It builds a resource key from a prefix, a type
 * name for each element and the orientation, then looks up a Gap resource in the application's
 * resources. Example: a Button followed by a TextBlock laid out vertically gives the key
 * "Gap.Button.TextBlock.Vertical". The result is null when no resource exists or the resource is
 * not a Gap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI;

internal static class GapSupport
{
    public const string DefaultGapResourcePrefix = "Gap";
    public const string MinGapResourcePrefix = "MinGap";

    public static double? ResolveAutoGap(UIElement childA, UIElement childB, Orientation orientation, string resourcePrefix = DefaultGapResourcePrefix)
    {
        // Children that are not FrameworkElements become null and are named "Null" in the key.
        var key = ResourceNameForGap(childA as FrameworkElement, childB as FrameworkElement, orientation, resourcePrefix);
        // TryFindResource returns null for a missing key, and the as-cast turns a resource of
        // another type into null.
        var gap = System.Windows.Application.Current.TryFindResource(key) as Gap;
        return gap?.Value;
    }

    private static string ResourceNameForGap(FrameworkElement childA,
        FrameworkElement childB,
        Orientation orientation,
        string resourcePrefix
    )
    {
        var fromType = GetControlTypeName(childA);
        var toType = GetControlTypeName(childB);

        return $"{resourcePrefix}.{fromType}.{toType}.{orientation}";
    }

    private static string GetControlTypeName(FrameworkElement control)
    {
        if (control == null)
        {
            return "Null";
        }

        // An explicit type set through GapSetter overrides any detection below.
        var explicitType = GapSetter.GetControlType(control);
        if (!string.IsNullOrWhiteSpace(explicitType))
        {
            return explicitType;
        }

        if (control is Button)
        {
            return "Button";
        }

        // RadioButton and CheckBox derive from ToggleButton, so they must be tested before it. The
        // specific control checks also come before the ContentControl check because Button is a
        // ContentControl.
        if (control is RadioButton)
        {
            return "RadioButton";
        }

        if (control is CheckBox)
        {
            return "CheckBox";
        }

        if (control is ToggleButton)
        {
            return "ToggleButton";
        }

        if (control is TextBlock)
        {
            return "TextBlock";
        }

        // If external content, peek inside (allowed to recurse)
        if (control is ContentControl contentControl)
        {
            // An empty ContentControl gets its own name. Non-element content such as a string
            // falls through to the visual tree check. Example: a ContentControl holding a CheckBox
            // resolves to "CheckBox".
            if (contentControl.Content == null)
            {
                return "ContentControl";
            }

            if (contentControl.Content is FrameworkElement frameworkElement)
            {
                return GetControlTypeName(frameworkElement);
            }
        }

        // If external content, peek inside (allowed to recurse)
        if (control is ContentPresenter contentPresenter)
        {
            if (contentPresenter.Content is FrameworkElement frameworkElement)
            {
                return GetControlTypeName(frameworkElement);
            }
        }

        // Descends into the first visual child only. It ends with "Control" when there are no
        // children or the first child is not a FrameworkElement.
        if (VisualTreeHelper.GetChildrenCount(control) > 0)
        {
            if (VisualTreeHelper.GetChild(control, 0) is FrameworkElement child00)
            {
                return GetControlTypeName(child00);
            }
        }

        return "Control";
    }
}
