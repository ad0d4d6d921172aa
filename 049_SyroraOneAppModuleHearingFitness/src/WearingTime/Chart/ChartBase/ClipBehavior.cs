/*
 * Clips an attached view to a rectangle that follows the view's size, widened by the Offsets
 * thickness on each side. One geometry instance is assigned as the view's Clip on attach, and each
 * size change rewrites its Rect.
 */
using System;
using Bindables.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public partial class ClipBehavior : Behavior<View>
{
    private static readonly Thickness _defaultOffsets = Thickness.Zero;

    /// <summary>
    /// Mutating this geometry's Rect reshapes the clip in place without reassigning view.Clip.
    /// </summary>
    private readonly RectangleGeometry _geometry = new();

    [BindableProperty(typeof(Thickness), DefaultValueField = nameof(_defaultOffsets))]
    public static readonly BindableProperty OffsetsProperty;

    protected override void OnAttachedTo(View view)
    {
        base.OnAttachedTo(view);
        view.Clip = _geometry;
        view.SizeChanged += OnSizeChanged;
        // Clips right away in case the view is already sized; otherwise the first SizeChanged does
        // it.
        Clip(view, Offsets);
    }

    protected override void OnDetachingFrom(View view)
    {
        base.OnDetachingFrom(view);
        view.SizeChanged -= OnSizeChanged;
    }

    private void OnSizeChanged(object sender, EventArgs args)
    {
        View view = sender as View;
        // Offsets is read on each resize, so a changed value takes effect at the next size change.
        if (view != null)
            Clip(view, Offsets);
    }

    private void Clip(View view, Thickness offsets)
    {
        // An unsized view reports width and height below 1, so the clip is skipped rather than
        // built empty or negative.
        if (view.Width < 1 || view.Height < 1)
            return;

        // Widens by all four offsets, so the clip extends that far past each of the view's edges;
        // e.g. width 100 with Left 5, Right 5 spans -5 to 105.
        _geometry.Rect = new Rect(-offsets.Left, -offsets.Top, view.Width + offsets.Left + offsets.Right, view.Height + offsets.Top + offsets.Bottom);
    }
}
