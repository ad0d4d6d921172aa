/*
 * Draws the insertion marker, a small rounded bar of a given size, as an adorner that can be moved
 * by pixel offsets. The brush comes from the application resources when a SolidColorBrush is found
 * there, otherwise it is translucent black. Setting LeftOffset or TopOffset asks the parent
 * adorner layer to update, and GetDesiredTransform then adds a translation by those offsets on top
 * of the base placement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Galmeria.Phoenix.GenieViews.ProgramManager;

public class InsertAdorner : Adorner
{
    private readonly System.Windows.Controls.Border rectangle;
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

    public InsertAdorner(UIElement adornedElement, Size markerSize)
        : base(adornedElement)
    {
        // Alpha 96 of 255 gives translucent black; a resource under the key replaces it only when
        // it is a SolidColorBrush.
        SolidColorBrush solidColorBrush = new SolidColorBrush(Color.FromArgb(96, 0, 0, 0));
        if (System.Windows.Application.Current.Resources.Contains("Brush.BrandColor.0400"))
        {
            solidColorBrush = (System.Windows.Application.Current.Resources["Brush.BrandColor.0400"] as SolidColorBrush) ?? solidColorBrush;
        }

        // The size is fixed here from markerSize, e.g. GridLayout.MarkerSize, and does not follow
        // later layout changes.
        rectangle = new System.Windows.Controls.Border
        {
            Width = markerSize.Width,
            Height = markerSize.Height,
            Background = solidColorBrush,
            BorderThickness = new Thickness(0.0),
            CornerRadius = new CornerRadius(2.0)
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

        // Translating after the base transform shifts the marker from the layer's normal placement
        // by the offsets.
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

    protected override Visual GetVisualChild(int index)
    {
        // Exactly one child exists, so the index is not checked.
        return rectangle;
    }

    /// <summary>
    /// Offsets set before the adorner sits in an AdornerLayer are stored and take effect once it is
    /// attached.
    /// </summary>
    private void UpdatePosition()
    {
        (Parent as AdornerLayer)?.Update(AdornedElement);
    }
}
