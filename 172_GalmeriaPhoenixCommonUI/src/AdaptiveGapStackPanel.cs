/*
 * Lays out children in a single row or column with adjustable gaps, handing each measure and
 * arrange pass to a newly created AdaptiveGapStackPanelCalculator. That calculator is rebuilt from
 * the current children, MinGap, MaxGap, Orientation and one AutoGapCache that lives as long as the
 * panel, so auto gaps resolved in one pass are reused by later ones. The cache is cleared when the
 * panel is loaded or unloaded, when visual children change and when Orientation changes. Each pass
 * asks the factory for visibility-based gap resolution.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Panel that stacks child elements horizontally or vertically with auto or pixel gaps.
/// Similar to StackPanel, but allows dynamic gaps between elements.
/// </summary>
public class AdaptiveGapStackPanel : Panel
{
    private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((AdaptiveGapStackPanel)d).cache.Invalidate();

    public Orientation Orientation
    {
        get => (Orientation)GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    static public readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
        "Orientation",
        typeof(Orientation),
        typeof(AdaptiveGapStackPanel),
        new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, OnOrientationChanged));

    public Gap MinGap
    {
        get => (Gap)GetValue(MinGapProperty);
        set => SetValue(MinGapProperty, value);
    }

    static public readonly DependencyProperty MinGapProperty = DependencyProperty.Register(
        "MinGap", 
        typeof(Gap), 
        typeof(AdaptiveGapStackPanel), 
        new FrameworkPropertyMetadata(new Gap(0d), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange)); // 0d, 0 pixels (a literal 0 also fits Gap(GapUnitType))

    public Gap MaxGap
    {
        get => (Gap)GetValue(MaxGapProperty);
        set => SetValue(MaxGapProperty, value);
    }

    /// <summary>
    /// An infinite default leaves the gaps without an upper bound; AdaptiveGapCalculator then gives
    /// such gaps a share of the leftover space during arrange instead of interpolating them between
    /// minimum and maximum.
    /// </summary>
    static public readonly DependencyProperty MaxGapProperty = DependencyProperty.Register(
        "MaxGap", 
        typeof(Gap), 
        typeof(AdaptiveGapStackPanel),
        new FrameworkPropertyMetadata(new Gap(double.PositiveInfinity), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Shared by every calculator this panel creates; it holds resolved auto gaps keyed by pair of
    /// children, orientation and resource prefix.
    /// </summary>
    private readonly AutoGapCache cache = new();
    private readonly AdaptiveGapStackPanelCalculatorFactory calculatorFactory = new(new GapSupportWrapper());

    public AdaptiveGapStackPanel()
    {
        Loaded += (_, __) => cache.Invalidate();
        Unloaded += (_, __) => cache.Invalidate();
    }

    protected override Size MeasureOverride(Size availableSize) =>
        CreateCalculator().MeasureOverride(availableSize);

    protected override Size ArrangeOverride(Size finalSize) =>
        CreateCalculator().ArrangeOverride(finalSize);

    protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
    {
        base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        cache.Invalidate();
    }

    protected override bool HasLogicalOrientation => true;
    protected override Orientation LogicalOrientation => Orientation;

    /// <summary>
    /// A new calculator per call keeps no layout state between passes; only the cache carries over.
    /// </summary>
    private AdaptiveGapStackPanelCalculator CreateCalculator() =>
        calculatorFactory.Create(InternalChildren.Cast<UIElement>(), MinGap, MaxGap, Orientation, true, cache);
}
