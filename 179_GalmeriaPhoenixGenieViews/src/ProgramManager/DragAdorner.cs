/*
 * Draws a half-transparent picture of the adorned element that can be moved by pixel offsets,
 * serving as the ghost image during a drag. Its single visual child is a rectangle painted with a
 * VisualBrush of the element, so it shows the element's current look, sized to the element's
 * RenderSize when the adorner is created. Setting LeftOffset or TopOffset asks the parent adorner
 * layer to update, and the layer then calls GetDesiredTransform, which adds a translation by those
 * offsets on top of the base placement.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Galmeria.Phoenix.GenieViews.ProgramManager;

public class DragAdorner : Adorner
{
    private readonly Rectangle rectangle;
    private double leftOffset;
    private double topOffset;

    protected override int VisualChildrenCount => 1;

    public double LeftOffset
    {
        get
        {
            return leftOffset;
        }
        set
        {
            leftOffset = value;
            UpdatePosition();
        }
    }

    public double TopOffset
    {
        get
        {
            return topOffset;
        }
        set
        {
            topOffset = value;
            UpdatePosition();
        }
    }

    public DragAdorner(UIElement adornedElement)
        : base(adornedElement)
    {
        // 0.5 is used unless the application resources hold a double under this key; any other
        // value type is ignored.
        double opacity = 0.5;
        if (System.Windows.Application.Current.Resources.Contains("Private.Double.Opacity.DragAndDrop.Shape"))
        {
            opacity = ((System.Windows.Application.Current.Resources["Private.Double.Opacity.DragAndDrop.Shape"] is double resourceOpacity) ? resourceOpacity : opacity);
        }

        // Size is read once here, so later resizing of the adorned element is not reflected in the
        // ghost.
        rectangle = new Rectangle
        {
            Width = adornedElement.RenderSize.Width,
            Height = adornedElement.RenderSize.Height,
            Fill = new VisualBrush(adornedElement)
            {
                Opacity = opacity
            }
        };
    }

    public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
    {
        GeneralTransformGroup generalTransformGroup = new GeneralTransformGroup();
        GeneralTransform desiredTransform = base.GetDesiredTransform(transform);
        if (desiredTransform != null)
        {
            generalTransformGroup.Children.Add(desiredTransform);
        }

        // The translation comes after the base transform, so the offsets shift the adorner from
        // where the layer would otherwise place it.
        generalTransformGroup.Children.Add(new TranslateTransform(LeftOffset, TopOffset));
        return generalTransformGroup;
    }

    protected override Size MeasureOverride(Size constraint)
    {
        rectangle.Measure(constraint);
        return rectangle.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        rectangle.Arrange(new Rect(finalSize));
        return finalSize;
    }

    /// <summary>
    /// The index is not checked because VisualChildrenCount reports exactly one child.
    /// </summary>
    protected override Visual GetVisualChild(int index)
    {
        return rectangle;
    }

    /// <summary>
    /// Before the adorner is added to an AdornerLayer, Parent is not a layer, so offsets are only
    /// stored and take effect once it is attached.
    /// </summary>
    private void UpdatePosition()
    {
        (Parent as AdornerLayer)?.Update(AdornedElement);
    }

    /// <summary>
    /// Computes how far a drop shadow reaches past each edge: Direction in degrees becomes radians,
    /// and each side gets the depth projected onto it plus the blur, clamped at zero. A side that
    /// came out zero then gets just the blur radius, and any other side is averaged with the larger
    /// value on its axis. Example: Direction 315, ShadowDepth 5, BlurRadius 2 gives Left 0, Top 0,
    /// Right 5.54, Bottom 5.54, which end as Left 2, Top 2, Right 5.54, Bottom 5.54.
    /// </summary>
    private static Thickness GetShadowSize(DropShadowEffect effect)
    {
        Thickness result = default(Thickness);
        if (effect != null)
        {
            double directionRadians = effect.Direction * Math.PI / 180.0;
            result.Left = Math.Max(0.0, (0.0 - Math.Cos(directionRadians)) * effect.ShadowDepth + effect.BlurRadius);
            result.Top = Math.Max(0.0, Math.Sin(directionRadians) * effect.ShadowDepth + effect.BlurRadius);
            result.Right = Math.Max(0.0, Math.Cos(directionRadians) * effect.ShadowDepth + effect.BlurRadius);
            result.Bottom = Math.Max(0.0, (0.0 - Math.Sin(directionRadians)) * effect.ShadowDepth + effect.BlurRadius);
            double verticalMax = Math.Max(result.Bottom, result.Top);
            double horizontalMax = Math.Max(result.Left, result.Right);
            result.Left = ((result.Left == 0.0) ? effect.BlurRadius : ((horizontalMax + result.Left) / 2.0));
            result.Top = ((result.Top == 0.0) ? effect.BlurRadius : ((verticalMax + result.Top) / 2.0));
            result.Right = ((result.Right == 0.0) ? effect.BlurRadius : ((horizontalMax + result.Right) / 2.0));
            result.Bottom = ((result.Bottom == 0.0) ? effect.BlurRadius : ((verticalMax + result.Bottom) / 2.0));
        }
        return result;
    }
}
