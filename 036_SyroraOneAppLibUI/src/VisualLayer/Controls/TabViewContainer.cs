/*
 * Replaces its Content with a cached tab view whenever SelectedIndex or the factory dictionary
 * changes. Both routes go through ShowTab, which finds the factory, raises ChangingTab for the
 * current content, builds the view only once per index and raises ChangedTab.
 */
using System.Collections.Concurrent;
using Bindables.Maui;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// Shows the tab of SelectedIndex. Each tab view is created on first selection from LazyTabViews
/// and kept for later switches. ChangingTab gets the tab being left, ChangedTab the tab shown.
/// </summary>
public sealed partial class TabViewContainer : ContentView
{
    /// <summary>
    /// Views already built, by index; never cleared, so views built under earlier factories stay in
    /// use after LazyTabViews is replaced.
    /// </summary>
    private readonly Dictionary<int, View> _createdTabs = new();

    [BindableProperty(typeof(int), OnPropertyChanged = nameof(OnSelectedIndexChanged))]
    public static readonly BindableProperty SelectedIndexProperty;

    public event EventHandler<View>? ChangingTab;

    public event EventHandler<View>? ChangedTab;

    public ConcurrentDictionary<int, Func<View>>? LazyTabViews
    {
        get => _lazyTabViews;
        set
        {
            _lazyTabViews = value;
            // Lets the factories arrive after SelectedIndex and still show the tab. Setting them
            // again raises both events even when the shown view stays the same.
            ShowTab(SelectedIndex);
        }
    }

    private ConcurrentDictionary<int, Func<View>>? _lazyTabViews;

    private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TabViewContainer container && newValue is int index)
        {
            container.ShowTab(index);
        }
    }

    private void ShowTab(int index)
    {
        // An index without a factory keeps the current tab and raises no events.
        if (_lazyTabViews == null || !_lazyTabViews.TryGetValue(index, out var createTab))
        {
            return;
        }

        if (Content is { } oldTab)
        {
            ChangingTab?.Invoke(this, oldTab);
        }

        if (!_createdTabs.TryGetValue(index, out var tab))
        {
            tab = createTab();
            _createdTabs[index] = tab;
        }

        Content = tab;
        ChangedTab?.Invoke(this, tab);
    }
}
