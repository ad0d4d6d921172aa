/*
 * Wraps the stock vertical stack manager. Measuring is passed to it unchanged, and the result is
 * kept. Arranging also goes to it, unless the measured content is shorter than the bounds and some
 * child has End vertical alignment. In that case the other children stack down from the top
 * padding, and End children stack up from the bottom padding, which leaves the free space between
 * the two groups. Because the size is cached, Measure must run before ArrangeChildren.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Primitives;
using LayoutAlignment = Microsoft.Maui.Primitives.LayoutAlignment;

namespace Syrora.OneApp.Lib.UI.VisualLayer;

public sealed class OneAppVerticalLayoutManager : ILayoutManager
{
    private readonly VerticalStackLayoutManager _baseLayoutManager;
    
    private IStackLayout Stack => _baseLayoutManager.Stack;

    /// <summary>
    /// Written only by Measure and read by ArrangeChildren. Before the first Measure its height is
    /// zero.
    /// </summary>
    private Size _baseSize;

    public OneAppVerticalLayoutManager(IStackLayout stackLayout)
    {
        _baseLayoutManager = new VerticalStackLayoutManager(stackLayout);
    }

    public OneAppVerticalLayoutManager(VerticalStackLayoutManager basedOn)
    {
        _baseLayoutManager = basedOn;
    }

    public Size Measure(double widthConstraint, double heightConstraint)
    {
        _baseSize = _baseLayoutManager.Measure(widthConstraint, heightConstraint);

        return _baseSize;
    }

    public Size ArrangeChildren(Rect bounds)
    {
        // Content at least as tall as the bounds leaves no gap to open, so the plain stacking is
        // kept.
        var isScaleToFit = _baseSize.Height >= bounds.Height;
        var hasAbsoluteChild = Stack.Any(x => x.VerticalLayoutAlignment == LayoutAlignment.End);

        if (isScaleToFit || !hasAbsoluteChild)
        {
            return _baseLayoutManager.ArrangeChildren(bounds);
        }

        return ArrangeChildrenSpread(bounds);
    }

    private Size ArrangeChildrenSpread(Rect bounds)
    {
        var padding = Stack.Padding;

        var xParent = padding.Left + bounds.X;
        var widthParent = bounds.Width - padding.HorizontalThickness;

        var absoluteChildren = new List<IView>();
        var yParentTop = padding.Top + bounds.Y;

        foreach (var child in Stack)
        {
            // Collapsed children take no space in either group.
            if (child.Visibility == Visibility.Collapsed)
			{
                continue;
			}

            if (child.VerticalLayoutAlignment == LayoutAlignment.End)
            {
                absoluteChildren.Add(child);
            }
            else
            {
                var regularRectangle = new Rect(
                        x: xParent,
                        y: yParentTop,
                        width: widthParent,
                        height: child.DesiredSize.Height);

                child.Arrange(regularRectangle);

                yParentTop = yParentTop + regularRectangle.Height + Stack.Spacing;
            }
        }

        var yParentBottom = bounds.Height - padding.Bottom;
        // Walking backwards places the last End child lowest, so End children keep their declared
        // order. For example, with the bottom at 790, heights 50 then 40 and spacing 8, the 40
        // goes at y 750 and the 50 at y 692.
        for (var i = absoluteChildren.Count - 1; i >= 0; i--)
        {
            var child = absoluteChildren[i];
            var absoluteRectangle = new Rect(
                x: xParent,
                y: yParentBottom - child.DesiredSize.Height,
                width: widthParent,
                height: child.DesiredSize.Height);

            child.Arrange(absoluteRectangle);

            yParentBottom = yParentBottom - absoluteRectangle.Height - Stack.Spacing;
        }

        var size = new Size(widthParent, bounds.Height);
        return size.AdjustForFill(bounds, Stack);
    }
}
