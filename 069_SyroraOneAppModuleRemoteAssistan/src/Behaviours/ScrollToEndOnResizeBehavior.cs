/*
 * Keeps a CollectionView scrolled to its last item whenever the view's size changes, for example
 * when the list area shrinks. Scrolling happens only when ItemsSource is an IEnumerable<object>,
 * and it is queued on the main thread without animation.
 */
using System;
using System.Linq;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Behaviours;

public class ScrollToEndOnResizeBehavior : Microsoft.Maui.Controls.Behavior<Microsoft.Maui.Controls.CollectionView>
{
    protected override void OnAttachedTo(Microsoft.Maui.Controls.CollectionView bindable)
    {
        bindable.SizeChanged += OnCollectionViewSizeChanged;
        base.OnAttachedTo(bindable);
    }

    protected override void OnDetachingFrom(Microsoft.Maui.Controls.CollectionView bindable)
    {
        bindable.SizeChanged -= OnCollectionViewSizeChanged;
        base.OnDetachingFrom(bindable);
    }

    private void OnCollectionViewSizeChanged(object? sender, EventArgs e)
    {
        // Sequences of value types, such as a List<int>, do not match IEnumerable<object>, so they
        // are never scrolled.
        if (sender is Microsoft.Maui.Controls.CollectionView collectionView && collectionView.ItemsSource is System.Collections.Generic.IEnumerable<object> items)
        {
            MainThread.BeginInvokeOnMainThread(() => collectionView.ScrollTo(items.LastOrDefault(), animate: false));
        }
    }
}
