using Bindables.Maui;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Touch;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// The tab bar: a grid of TabItems, one per column. A released touch on a tab selects its column
/// (SelectedIndex binds two-way); the touches are passed to the item for its pressed look.
/// </summary>
public sealed partial class TabViewController : Grid
{
    private readonly Dictionary<TabItem, TouchHandler> _touchHandlers = new();

    [BindableProperty(typeof(int), BindingMode = BindingMode.TwoWay)]
    public static readonly BindableProperty SelectedIndexProperty;

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);

        if (child is TabItem tabItem && !_touchHandlers.ContainsKey(tabItem))
        {
            var touchHandler = new TouchHandler(tabItem);
            touchHandler.ElementTouched += OnTabItemTouched;
            _touchHandlers[tabItem] = touchHandler;
        }
    }

    protected override void OnChildRemoved(Element child, int oldLogicalIndex)
    {
        base.OnChildRemoved(child, oldLogicalIndex);

        if (child is TabItem tabItem && _touchHandlers.Remove(tabItem, out var touchHandler))
        {
            touchHandler.ElementTouched -= OnTabItemTouched;
            touchHandler.Dispose();
        }
    }

    private void OnTabItemTouched(object? sender, TouchedEventArgs e)
    {
        if (e.TouchedElement is not TabItem tabItem)
        {
            return;
        }

        tabItem.OnTabItemTouched(e);

        if (e.TouchType is TouchType.Released)
        {
            SelectedIndex = GetColumn((BindableObject)tabItem);
        }
    }
}
