/*
 * Layout that serves as its own layout manager and hosts one child. It measures the child with the
 * given constraints and arranges it across the full bounds, with no padding applied. With no
 * child, measuring or arranging throws.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace Syrora.OneApp.Lib.UI.VisualLayer;

public sealed class WrapperLayout : Layout, ILayoutManager
{
    protected override ILayoutManager CreateLayoutManager()
    {
        return this;
    }

    public Size Measure(double widthConstraint, double heightConstraint)
    {
        if (Children.Count == 0)
        {
            throw new System.NotSupportedException("WrapperLayout must have exactly 1 child.");
        }

        var child = Children[0];
        return child.Measure(widthConstraint, heightConstraint);
    }

    public Size ArrangeChildren(Rect bounds)
    {
        if (Children.Count == 0)
        {
            throw new System.NotSupportedException("WrapperLayout must have exactly 1 child.");
        }

        var child = Children[0];

        child.Arrange(new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height));

        // The reported size is the whole bounds, whatever size the child measured.
        return new Size(bounds.Width, bounds.Height);
    }

    protected override void OnChildAdded(Element child)
    {
        // Throws once the children list holds more than one child, before the base handler runs.
        if (Children.Count > 1)
        {
            throw new System.NotSupportedException("WrapperLayout support only 1 child.");
        }

        base.OnChildAdded(child);
    }
}
