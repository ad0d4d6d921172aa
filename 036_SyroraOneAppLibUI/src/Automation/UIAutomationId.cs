/*
 * Lets a view's automation id change at runtime by wrapping the view in a Grid that also holds an
 * invisible BoxView carrying the id. Changing the id swaps that marker and never touches the
 * wrapped view. OnChildAdded makes any added child of type T other than the marker the
 * WrappedView, which is how the extension method's Add sets it.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.Automation;

public static class DynamicAutomationIdExtensions
{
    public static DynamicAutomationIdWrapper<T> WrapInDynamicAutomationIdWrapper<T>(this T view) where T : View
    {
        var wrapper = new DynamicAutomationIdWrapper<T>();
        wrapper.Add(view);
        return wrapper;
    }
}

public sealed class DynamicAutomationIdWrapper<T> : Grid where T : View
{
    private DynamicAutomationIdMarker _marker;

    public T WrappedView { get; private set; }

    public void UpdateAutomationId(string automationId)
    {
        // The old marker is removed first, so the grid holds at most one marker.
        if (_marker != null)
        {
            Children.Remove(_marker);
        }

        // A null or empty id leaves no marker at all.
        if (string.IsNullOrEmpty(automationId))
        {
            _marker = null;
            return;
        }

        _marker = new DynamicAutomationIdMarker
        {
            AutomationId = automationId
        };
        Children.Add(_marker);
    }

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);

        // When we detect our control is added we are assigning it as wrapped view
        if (child is T view && (object)view != _marker)
        {
            WrappedView = view;
        }
    }

    private sealed class DynamicAutomationIdMarker : BoxView
    {
        public DynamicAutomationIdMarker()
        {
            // Input passes through the marker to the wrapped view in the same cell.
            InputTransparent = true;
            BackgroundColor = Colors.Transparent;
        }
    }
}
