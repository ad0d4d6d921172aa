/*
 * Declares attached properties that carry settings for expanders: a hint object, whether to hide
 * the header when expanded, commands for the expand and collapse moments, and whether the expand
 * button is enabled. The properties only store values and have no change callbacks, so nothing in
 * this class reacts when they change. Four of them inherit, so a value set on a container element
 * reaches every descendant that has no value of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

public static class ExpanderExtensions
{
    /// <summary>
    /// Holds any object, defaults to null and does not inherit, so it must be set on each element.
    /// </summary>
    public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached("Hint",
        typeof(object), typeof(ExpanderExtensions), new FrameworkPropertyMetadata(null));

    public static void SetHint(DependencyObject element, object value)
    {
        element.SetValue(HintProperty, value);
    }

    public static object GetHint(DependencyObject element)
    {
        return element.GetValue(HintProperty);
    }

    /// <summary>
    /// Inherits, so setting it once on a panel applies it to all expanders inside.
    /// </summary>
    public static readonly DependencyProperty HideHeaderWhenExpandedProperty = DependencyProperty.RegisterAttached(
        "HideHeaderWhenExpanded", typeof(bool), typeof(ExpanderExtensions),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetHideHeaderWhenExpanded(DependencyObject element, bool value)
    {
        element.SetValue(HideHeaderWhenExpandedProperty, value);
    }

    public static bool GetHideHeaderWhenExpanded(DependencyObject element)
    {
        return (bool)element.GetValue(HideHeaderWhenExpandedProperty);
    }

    /// <summary>
    /// Inherited command, default null when none is set on the element or any ancestor.
    /// </summary>
    public static readonly DependencyProperty CallCommandWhenExpandedProperty = DependencyProperty.RegisterAttached(
        "CallCommandWhenExpanded", typeof(IUICommand), typeof(ExpanderExtensions),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetCallCommandWhenExpanded(DependencyObject element, IUICommand value)
    {
        element.SetValue(CallCommandWhenExpandedProperty, value);
    }

    public static IUICommand GetCallCommandWhenExpanded(DependencyObject element)
    {
        return (IUICommand)element.GetValue(CallCommandWhenExpandedProperty);
    }

    /// <summary>
    /// Counterpart of CallCommandWhenExpanded for collapsing; it is also inherited and defaults to
    /// null.
    /// </summary>
    public static readonly DependencyProperty CallCommandWhenCollapsedProperty = DependencyProperty.RegisterAttached(
        "CallCommandWhenCollapsed", typeof(IUICommand), typeof(ExpanderExtensions),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetCallCommandWhenCollapsed(DependencyObject element, IUICommand value)
    {
        element.SetValue(CallCommandWhenCollapsedProperty, value);
    }

    public static IUICommand GetCallCommandWhenCollapsed(DependencyObject element)
    {
        return (IUICommand)element.GetValue(CallCommandWhenCollapsedProperty);
    }
    
    /// <summary>
    /// Defaults to true, so expand buttons stay enabled unless an element or ancestor sets false.
    /// </summary>
    public static readonly DependencyProperty IsExpandButtonEnabledProperty =
        DependencyProperty.RegisterAttached("IsExpandButtonEnabled", typeof(bool), typeof(ExpanderExtensions), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

    public static bool GetIsExpandButtonEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsExpandButtonEnabledProperty);
    }

    public static void SetIsExpandButtonEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsExpandButtonEnabledProperty, value);
    }
}
