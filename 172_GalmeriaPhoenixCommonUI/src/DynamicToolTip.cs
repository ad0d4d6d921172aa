/*
 * Shows content inside a Popup or ToolTip, with an optional caret pointing at PlacementTarget, and
 * places it by hand when the host has EnableCustomPositioning set. When the template is applied it
 * wraps the enclosing Popup or ToolTip in an IControlHost and finds the content part. It then
 * subscribes to the host's Opened event and the content's SizeChanged event, and either event
 * recomputes the position. Positioning picks the caret facing the target, offsets the host from
 * the target's center, and then pulls the tooltip back inside ToolTipEnclosingElement, switching
 * to the opposite side when there is too little room. For ToolTip hosts the control opens and
 * closes the tooltip itself on mouse enter and leave over the target, after the target's initial
 * show delay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// The content part is required the first time the template is applied. The caret for the current
/// side is required when ShowCaret is true, and all four carets are required when custom
/// positioning is off, because each one is collapsed.
/// </summary>
[TemplatePart(Name = PartContent, Type = typeof(FrameworkElement))]
[TemplatePart(Name = PartLeftCaret, Type = typeof(FrameworkElement))]
[TemplatePart(Name = PartTopCaret, Type = typeof(FrameworkElement))]
[TemplatePart(Name = PartRightCaret, Type = typeof(FrameworkElement))]
[TemplatePart(Name = PartBottomCaret, Type = typeof(FrameworkElement))]
public class DynamicToolTip : ContentControl, IDisposable
{
    /// <summary>
    /// Read from the host Popup or ToolTip, not from this control. False leaves placement to WPF
    /// and collapses every caret.
    /// </summary>
    public static readonly DependencyProperty EnableCustomPositioningProperty =
        DependencyProperty.RegisterAttached("EnableCustomPositioning", typeof(bool), typeof(DynamicToolTip), new FrameworkPropertyMetadata(false));
    /// <summary>
    /// Registered as attached, but this class reads it through the instance property on itself. It
    /// is the gap kept between the content and each edge of ToolTipEnclosingElement.
    /// </summary>
    public static readonly DependencyProperty ToolTipEnclosingDistanceProperty =
        DependencyProperty.RegisterAttached("ToolTipEnclosingDistance", typeof(double), typeof(DynamicToolTip), new FrameworkPropertyMetadata(0.0));
    /// <summary>
    /// Read from the host. It is subtracted from the offset away from the target, so the tooltip is
    /// pulled that many units back toward the target.
    /// </summary>
    public static readonly DependencyProperty ToolTipHoverableAreaOffsetProperty =
        DependencyProperty.RegisterAttached("ToolTipHoverableAreaOffset", typeof(double), typeof(DynamicToolTip), new FrameworkPropertyMetadata(0.0));
    /// <summary>
    /// When false no caret part is chosen, so caret sizes count as zero and no caret margins are
    /// adjusted.
    /// </summary>
    public static readonly DependencyProperty ShowCaretProperty =
        DependencyProperty.Register("ShowCaret", typeof(bool), typeof(DynamicToolTip), new FrameworkPropertyMetadata(true));
    /// <summary>
    /// The change callback wires mouse handlers only once a ToolTipHost exists.
    /// </summary>
    public static readonly DependencyProperty PlacementTargetProperty =
        DependencyProperty.Register("PlacementTarget", typeof(UIElement), typeof(DynamicToolTip), new FrameworkPropertyMetadata(null, OnPlacementTargetChanged));
    /// <summary>
    /// Extra gap added between the target's edge and the caret in PlaceToolTipOnTarget.
    /// </summary>
    public static readonly DependencyProperty PlacementTargetDistanceProperty =
        DependencyProperty.Register("PlacementTargetDistance", typeof(double), typeof(DynamicToolTip), new FrameworkPropertyMetadata(0.0));
    /// <summary>
    /// When null, MoveToolTipAwayFromBorder returns at once, so there is no edge correction and no
    /// side switching.
    /// </summary>
    public static readonly DependencyProperty ToolTipEnclosingElementProperty
        = DependencyProperty.Register("ToolTipEnclosingElement", typeof(FrameworkElement), typeof(DynamicToolTip), new FrameworkPropertyMetadata(null));
    /// <summary>
    /// Widens the caret's reserved size by 2 × (value − 2) when the collision code caps how far the
    /// caret margin may move.
    /// </summary>
    public static readonly DependencyProperty CaretMinDistanceFromEdgeProperty
        = DependencyProperty.Register("CaretMinDistanceFromEdge", typeof(double), typeof(DynamicToolTip), new FrameworkPropertyMetadata(0.0));
    /// <summary>
    /// Can be changed by the side-switching logic at run time; Loaded restores the first recorded
    /// value.
    /// </summary>
    public static readonly DependencyProperty ToolTipPlacementProperty
        = DependencyProperty.Register("ToolTipPlacement", typeof(Direction), typeof(DynamicToolTip), new FrameworkPropertyMetadata(Direction.Down));
    private const string PartContent = "PART_Content";
    private const string PartLeftCaret = "PART_LeftCaret";
    private const string PartTopCaret = "PART_TopCaret";
    private const string PartRightCaret = "PART_RightCaret";
    private const string PartBottomCaret = "PART_BottomCaret";

    /// <summary>
    /// The PART_Content element; its actual size drives every offset.
    /// </summary>
    private FrameworkElement? contentElement;
    /// <summary>
    /// The caret on the side facing the target for the current placement, or null when ShowCaret is
    /// false.
    /// </summary>
    private FrameworkElement? caret;
    /// <summary>
    /// The current caret's margin as it was before any adjustment. It is restored at the start of
    /// each positioning so shifts do not pile up.
    /// </summary>
    private Thickness initialCaretMargin;
    /// <summary>
    /// Placement recorded on the first positioning. Side switching is tried only while the current
    /// placement still equals it.
    /// </summary>
    private Direction? initialToolTipPlacement;
    /// <summary>
    /// Created once, on the first template application. Null before that, which disables the mouse
    /// and Opened logic.
    /// </summary>
    private IControlHost? contentHost;
    /// <summary>
    /// Copied from the target's ToolTipService.InitialShowDelay when the target is wired. Later
    /// changes on the target are not picked up.
    /// </summary>
    private int initialShowDelay;
    /// <summary>
    /// Cancels a pending delayed open when the mouse leaves before the delay ends.
    /// </summary>
    private CancellationTokenSource? tooltipDelayedShowCts;
    /// <summary>
    /// Set as the target's ToolTipService show duration, so WPF's timer does not close the tooltip
    /// while it is positioned.
    /// </summary>
    private const int ToolTipShowTimeInMs = 2147483646;

    public static void SetEnableCustomPositioning(DependencyObject element, bool value)
    {
        element.SetValue(EnableCustomPositioningProperty, value);
    }
    public static bool GetEnableCustomPositioning(DependencyObject element)
    {
        return (bool)element.GetValue(EnableCustomPositioningProperty);
    }

    public static void SetToolTipEnclosingDistance(DependencyObject element, double value)
    {
        element.SetValue(ToolTipEnclosingDistanceProperty, value);
    }
    public static double GetToolTipEnclosingDistance(DependencyObject element)
    {
        return (double)element.GetValue(ToolTipEnclosingDistanceProperty);
    }

    public double ToolTipEnclosingDistance
    {
        get { return (double)GetValue(ToolTipEnclosingDistanceProperty); }
        set { SetValue(ToolTipEnclosingDistanceProperty, value); }
    }

    public static void SetToolTipHoverableAreaOffset(DependencyObject element, double value)
    {
        element.SetValue(ToolTipHoverableAreaOffsetProperty, value);
    }
    public static double GetToolTipHoverableAreaOffset(DependencyObject element)
    {
        return (double)element.GetValue(ToolTipHoverableAreaOffsetProperty);
    }

    public bool ShowCaret
    {
        get { return (bool)GetValue(ShowCaretProperty); }
        set { SetValue(ShowCaretProperty, value); }
    }

    #region PlacementTarget Property

    /// <summary>
    /// Before the template is applied contentHost is null, so nothing is wired here;
    /// InitializeUIElements replays this call once the host exists.
    /// </summary>
    private static void OnPlacementTargetChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
    {
        if (o is not DynamicToolTip dynamicToolTip) return;
        if (args.OldValue is FrameworkElement oldPlacementTarget)
        {
            if (dynamicToolTip.contentHost is ToolTipHost)
            {
                oldPlacementTarget.MouseEnter -= dynamicToolTip.PlacementTarget_MouseEnter;
                oldPlacementTarget.MouseLeave -= dynamicToolTip.PlacementTarget_MouseLeave;
            }
        }
        if (args.NewValue is FrameworkElement newPlacementTarget)
        {
            if (dynamicToolTip.contentHost is ToolTipHost)
            {
                newPlacementTarget.MouseEnter += dynamicToolTip.PlacementTarget_MouseEnter;
                newPlacementTarget.MouseLeave += dynamicToolTip.PlacementTarget_MouseLeave;
                dynamicToolTip.initialShowDelay = ToolTipService.GetInitialShowDelay(newPlacementTarget);
            }
        }
    }

    public UIElement PlacementTarget
    {
        get { return (UIElement)GetValue(PlacementTargetProperty); }
        set { SetValue(PlacementTargetProperty, value); }
    }

    #endregion

    public double PlacementTargetDistance
    {
        get => (double)GetValue(PlacementTargetDistanceProperty);
        set => SetValue(PlacementTargetDistanceProperty, value);
    }

    public FrameworkElement ToolTipEnclosingElement
    {
        get { return (FrameworkElement)GetValue(ToolTipEnclosingElementProperty); }
        set { SetValue(ToolTipEnclosingElementProperty, value); }
    }

    public double CaretMinDistanceFromEdge
    {
        get => (double)GetValue(CaretMinDistanceFromEdgeProperty);
        set => SetValue(CaretMinDistanceFromEdgeProperty, value);
    }
    public Direction ToolTipPlacement
    {
        get => (Direction)GetValue(ToolTipPlacementProperty);
        set => SetValue(ToolTipPlacementProperty, value);
    }

    public DynamicToolTip()
    {
        this.Loaded += DynamicToolTip_Loaded;
        this.Unloaded += DynamicToolTip_Unloaded;
    }

    /// <summary>
    /// Offsets are queued on the dispatcher and not set at once, so they land after the caret
    /// margins set synchronously in the same pass.
    /// </summary>
    private void DispatcherInvokeAsync(Action action)
    {
        this.Dispatcher?.InvokeAsync(action);
    }

    #region Events Subscription

    /// <summary>
    /// Subscribes again after an Unloaded, and puts back the side chosen first, so a side switched
    /// for lack of room does not carry over to the next showing.
    /// </summary>
    private void DynamicToolTip_Loaded(object sender, RoutedEventArgs e)
    {
        SubscribeToEvents();
        if (initialToolTipPlacement != null)
        {
            ToolTipPlacement = (Direction)initialToolTipPlacement;
        }
    }

    private void SubscribeToEvents()
    {
        SubscribeContentHostToOpenedEvent();
        SubscribeContentElementToSizeChangedEvent();
    }

    /// <summary>
    /// The handler is added only when custom positioning is on. Removing before adding keeps a
    /// single handler, since both Loaded and OnApplyTemplate call this.
    /// </summary>
    private void SubscribeContentHostToOpenedEvent()
    {
        if (contentHost is not null && GetEnableCustomPositioning(contentHost.UnderlyingHost))
        {
            contentHost.Opened -= ContentHost_Opened;
            contentHost.Opened += ContentHost_Opened;
        }
    }

    /// <summary>
    /// Remove-then-add keeps one handler even though this runs on both Loaded and OnApplyTemplate.
    /// </summary>
    private void SubscribeContentElementToSizeChangedEvent()
    {
        if (contentElement is not null)
        {
            contentElement.SizeChanged -= ContentElement_SizeChanged;
            contentElement.SizeChanged += ContentElement_SizeChanged;
        }
    }

    #endregion

    #region Events Unsubscription

    private void DynamicToolTip_Unloaded(object sender, RoutedEventArgs e)
    {
        UnsubscribeToEvents();
    }

    private void UnsubscribeToEvents()
    {
        UnsubscribeContentHostToOpenedEvent();
        UnsubscribeContentElementToSizeChangedEvent();
    }

    /// <summary>
    /// Removes without checking the custom-positioning flag; removing a handler that was never
    /// added has no effect on a .NET event.
    /// </summary>
    private void UnsubscribeContentHostToOpenedEvent()
    {
        if (contentHost is not null)
        {
            contentHost.Opened -= ContentHost_Opened;
        }
    }

    private void UnsubscribeContentElementToSizeChangedEvent()
    {
        if (contentElement is not null)
        {
            contentElement.SizeChanged -= ContentElement_SizeChanged;
        }
    }

    #endregion

    /// <summary>
    /// Initialization must come first, because subscribing needs contentHost and contentElement.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        InitializeUIElements();
        SubscribeToEvents();
    }

    #region Initializing

    private void InitializeUIElements()
    {
        // Runs only once, so a second template application keeps the first host.
        if (contentHost == null)
        {
            InitializeContentHost();
            // Replays the target change with a null old value, because the property callback may
            // have run before the host existed and could not wire the mouse handlers then.
            OnPlacementTargetChanged(this, new DependencyPropertyChangedEventArgs(PlacementTargetProperty, null, PlacementTarget));

            // Center placement makes the host offsets count from the target's center, matching the
            // values computed here instead of WPF's own placement logic.
            if (GetEnableCustomPositioning(contentHost!.UnderlyingHost))
            {
                contentHost.Placement = PlacementMode.Center;
            }
            else
            {
                CollapseCarets();
            }
        }

        if (contentElement == null)
        {
            InitializeContentElement();
        }
    }

    /// <summary>
    /// Recomputes the position each time the host opens.
    /// </summary>
    private void ContentHost_Opened(object? sender, EventArgs e)
    {
        if (PlacementTarget is FrameworkElement placementTarget)
        {
            SetToolTipPosition(placementTarget);
        }
    }

    /// <summary>
    /// Offsets depend on the content's actual size, so any resize repositions the tooltip.
    /// </summary>
    private void ContentElement_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (PlacementTarget is FrameworkElement placementTarget)
        {
            SetToolTipPosition(placementTarget);
        }
    }

    /// <summary>
    /// Each enter creates a new token source and opens the host only if the delay ends without
    /// cancellation. For example, with a 400 ms delay and a leave after 200 ms, the wait throws and
    /// the method returns with the host closed.
    /// </summary>
    private async void PlacementTarget_MouseEnter(object sender, MouseEventArgs e)
    {
        if (contentHost is null)
        {
            return;
        }
        tooltipDelayedShowCts = new CancellationTokenSource();

        try
        {
            await Task.Delay(initialShowDelay, tooltipDelayedShowCts.Token);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        contentHost.IsOpen = true;
    }

    /// <summary>
    /// Cancels any pending open and releases its token source, then closes the host if it is
    /// already showing.
    /// </summary>
    private void PlacementTarget_MouseLeave(object sender, MouseEventArgs e)
    {
        if (tooltipDelayedShowCts != null)
        {
            tooltipDelayedShowCts.Cancel();
            tooltipDelayedShowCts.Dispose();
            tooltipDelayedShowCts = null;
        }

        if (contentHost is not null && contentHost.IsOpen)
        {
            contentHost.IsOpen = false;
        }
    }

    /// <summary>
    /// Throws if any of the four caret parts is missing from the template.
    /// </summary>
    private void CollapseCarets()
    {
        var carets = new string[] { PartTopCaret, PartBottomCaret, PartLeftCaret, PartRightCaret };
        foreach (var c in carets)
        {
            if (Template.FindName(c, this) is not FrameworkElement actualCaret)
            {
                throw new ArgumentNullException(nameof(actualCaret), "Could not find caret to collapse.");
            }
            actualCaret.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Lookup order: a Popup parent, then a ToolTip object assigned to PlacementTarget through
    /// ToolTipService, then a ToolTip ancestor in the visual tree. If none is found it throws.
    /// </summary>
    private void InitializeContentHost()
    {
        if (Parent is Popup parentPopup)
        {
            contentHost = new PopupHost(parentPopup);
        }
        else if (PlacementTarget != null && ToolTipService.GetToolTip(PlacementTarget) is System.Windows.Controls.ToolTip parentTooltipPlTarget)
        {
            contentHost = new ToolTipHost(parentTooltipPlTarget);
        }
        else
        {
            if (VisualTreeUtilities.FindVisualParent<System.Windows.Controls.ToolTip>(this) is System.Windows.Controls.ToolTip parentTooltip)
            {
                contentHost = new ToolTipHost(parentTooltip);
            }
            else
            {
                throw new ArgumentNullException(nameof(contentHost));
            }
        }
    }

    /// <summary>
    /// Throws when the template has no PART_Content element.
    /// </summary>
    private void InitializeContentElement()
    {
        if (Template.FindName(PartContent, this) is FrameworkElement actualContentElement)
        {
            contentElement = actualContentElement;
        }
        else
        {
            throw new ArgumentNullException(nameof(contentElement));
        }
    }

    /// <summary>
    /// Order matters: the caret is chosen first because its size feeds the target offset, and edge
    /// correction runs last because it adjusts the caret margin and offsets and may call this
    /// method again with the opposite side.
    /// </summary>
    private void SetToolTipPosition(FrameworkElement placementTarget)
    {
        if (placementTarget is not null && GetEnableCustomPositioning(contentHost!.UnderlyingHost))
        {
            // Preventing the tooltip from hiding while it is being shown
            ToolTipService.SetShowDuration(placementTarget, ToolTipShowTimeInMs);

            InitializeCaret();

            PlaceToolTipOnTarget(placementTarget);

            MoveToolTipAwayFromBorder(placementTarget);
        }
    }

    /// <summary>
    /// Restores the previous caret's template margin and hides it. On the very first call, when no
    /// caret exists yet, it records the initial placement instead.
    /// </summary>
    private void InitializeCaret()
    {
        if (caret is not null)
        {
            caret.Margin = initialCaretMargin;
            caret.Visibility = Visibility.Hidden;

        }
        else if (initialToolTipPlacement == null)
        {
            initialToolTipPlacement = ToolTipPlacement;
        }

        if (!ShowCaret)
        {
            caret = null;
            return;
        }

        // The caret sits on the side of the tooltip facing the target. For example, Left placement
        // puts the tooltip left of the target, so the right caret is shown.
        switch (ToolTipPlacement)
        {
            case Direction.Left:
                caret = Template.FindName(PartRightCaret, this) as FrameworkElement;
                break;
            case Direction.Up:
                caret = Template.FindName(PartBottomCaret, this) as FrameworkElement;
                break;
            case Direction.Right:
                caret = Template.FindName(PartLeftCaret, this) as FrameworkElement;
                break;
            case Direction.Down:
                caret = Template.FindName(PartTopCaret, this) as FrameworkElement;
                break;
        }

        if (caret is null)
        {
            throw new ArgumentNullException(nameof(caret));
        }

        initialCaretMargin = new Thickness(caret.Margin.Left, caret.Margin.Top, caret.Margin.Right, caret.Margin.Bottom);
        caret.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Offsets count from the target's center under Center placement, so the distance is half the
    /// target plus half the content plus the caret's visible part plus the gap. For example, a
    /// target 100 wide, content 200 wide, a 10-wide caret with zero margins and a gap of 4 give dx
    /// = 50 + 100 + 10 + 4 = 164, so Left sets HorizontalOffset to −164 plus the hoverable offset.
    /// </summary>
    private void PlaceToolTipOnTarget(FrameworkElement placementTarget)
    {
        // The caret's visible size is its actual size minus the larger absolute margin on that
        // axis, and zero without a caret.
        double caretUsefulWidth = caret is not null ? caret.ActualWidth - Math.Max(Math.Abs(caret.Margin.Left), Math.Abs(caret.Margin.Right)) : 0;
        double caretUsefulHeight = caret is not null ? caret.ActualHeight - Math.Max(Math.Abs(caret.Margin.Top), Math.Abs(caret.Margin.Bottom)) : 0;

        double dx = placementTarget.ActualWidth / 2 + contentElement!.ActualWidth / 2 + caretUsefulWidth + PlacementTargetDistance;
        double dy = placementTarget.ActualHeight / 2 + contentElement.ActualHeight / 2 + caretUsefulHeight + PlacementTargetDistance;

        // Only the axis toward the target is set here; the other axis is set by the edge
        // correction.
        switch (ToolTipPlacement)
        {
            case Direction.Left:
                DispatcherInvokeAsync(() =>
                {
                    contentHost!.HorizontalOffset =
                        -dx + GetToolTipHoverableAreaOffset(contentHost.UnderlyingHost);
                });
                break;
            case Direction.Up:
                DispatcherInvokeAsync(() =>
                {
                    contentHost!.VerticalOffset =
                        -dy + GetToolTipHoverableAreaOffset(contentHost.UnderlyingHost);
                });
                break;
            case Direction.Right:
                DispatcherInvokeAsync(() =>
                {
                    contentHost!.HorizontalOffset =
                        dx - GetToolTipHoverableAreaOffset(contentHost.UnderlyingHost);
                });
                break;
            case Direction.Down:
                DispatcherInvokeAsync(() =>
                {
                    contentHost!.VerticalOffset =
                        dy - GetToolTipHoverableAreaOffset(contentHost.UnderlyingHost);
                });
                break;
        }
    }

    /// <summary>
    /// The target's center is translated into ToolTipEnclosingElement coordinates. Left and Right
    /// placements correct vertical overflow, and Up and Down correct horizontal overflow. The side
    /// can switch only while the placement still equals the first recorded one, so the recursive
    /// call made after a switch does not switch again.
    /// </summary>
    private void MoveToolTipAwayFromBorder(FrameworkElement placementTarget)
    {
        if (ToolTipEnclosingElement == null) return;

        Point targetCenter = new Point(placementTarget.ActualWidth / 2, placementTarget.ActualHeight / 2);
        Point targetCenterOnParent = placementTarget.TranslatePoint(targetCenter, ToolTipEnclosingElement);

        if (ToolTipPlacement.HasFlag(Direction.Left) || ToolTipPlacement.HasFlag(Direction.Right))
        {
            VerticalToolTipCollisionResolution();

            if (ToolTipPlacement == initialToolTipPlacement)
            {
                HorizontalToolTipEnclosingElementResolution();
            }
        }

        if (ToolTipPlacement.HasFlag(Direction.Up) || ToolTipPlacement.HasFlag(Direction.Down))
        {
            HorizontalToolTipCollisionResolution();

            if (ToolTipPlacement == initialToolTipPlacement)
            {
                VerticalToolTipEnclosingElementResolution();
            }
        }

        // Local function
        void VerticalToolTipCollisionResolution()
        {
            // Implies collision on 2nd effective side
            double caretUsefulHeight = (caret?.ActualHeight ?? 0) + 2 * (CaretMinDistanceFromEdge - 2);

            // Room above and below after half the content and the enclosing gap; a negative value
            // is overflow. For example, a center at y = 30 with content 100 high and a gap of 5
            // gives dyTop = 30 − 50 − 5 = −25.
            double dyTop = targetCenterOnParent.Y - contentElement!.ActualHeight / 2 - ToolTipEnclosingDistance;
            double dyBottom = ToolTipEnclosingElement.ActualHeight - targetCenterOnParent.Y - contentElement.ActualHeight / 2 - ToolTipEnclosingDistance;

            // Keeps only the overflow amount, so −25 becomes 25 and any positive room becomes 0.
            dyTop = Math.Abs(Math.Min(0, dyTop));
            dyBottom = Math.Abs(Math.Min(0, dyBottom));

            // The tooltip shifts away from the side that overflows more. With dyTop 25 and
            // dyBottom 0 it moves down by 25.
            if (dyTop > dyBottom)
            {
                DispatcherInvokeAsync(() => contentHost!.VerticalOffset = dyTop);
                // The caret's bottom margin is twice the shift, capped at the content height minus
                // the reserved caret size. For example, a caret 10 high with
                // CaretMinDistanceFromEdge 6 reserves 10 + 2 × 4 = 18, so 100-high content caps
                // the margin at 82.
                double margin = Math.Min(2 * dyTop, contentElement.ActualHeight - caretUsefulHeight);
                if (caret is not null) caret.Margin = new Thickness(initialCaretMargin.Left, 0, initialCaretMargin.Right, margin);
            }
            else if (dyTop == dyBottom)
            {
                // Equal values include the no-overflow case where both are 0, which leaves the
                // offset at 0 and the template margin in place.
                DispatcherInvokeAsync(() => contentHost!.VerticalOffset = dyTop);
                if (caret is not null) caret.Margin = new Thickness(initialCaretMargin.Left, initialCaretMargin.Top, initialCaretMargin.Right, initialCaretMargin.Bottom);
            }
            else
            {
                // Bottom overflow is larger, so the offset is negative and the tooltip moves up.
                DispatcherInvokeAsync(() => contentHost!.VerticalOffset = -dyBottom);
                double margin = Math.Min(2 * dyBottom, contentElement.ActualHeight - caretUsefulHeight);
                if (caret is not null) caret.Margin = new Thickness(initialCaretMargin.Left, margin, initialCaretMargin.Right, 0);
            }
            // Applied after every branch, including the equal case, so the final bottom margin is
            // always one more than chosen above.
            if (caret is not null) caret.Margin = new Thickness(caret.Margin.Left, caret.Margin.Top, caret.Margin.Right, caret.Margin.Bottom + 1);
        }

        // Local function
        void HorizontalToolTipCollisionResolution()
        {
            // Implies collision on 2nd effective side
            double caretUsefulWidth = (caret?.ActualWidth ?? 0) + 2 * (CaretMinDistanceFromEdge - 2);

            // Horizontal counterpart of the vertical correction, measured from the left and right
            // edges of the enclosing element.
            double dxLeft = targetCenterOnParent.X - contentElement!.ActualWidth / 2 - ToolTipEnclosingDistance;
            double dxRight = ToolTipEnclosingElement.ActualWidth - targetCenterOnParent.X - contentElement.ActualWidth / 2 - ToolTipEnclosingDistance;

            dxLeft = Math.Abs(Math.Min(0, dxLeft));
            dxRight = Math.Abs(Math.Min(0, dxRight));

            if (dxLeft > dxRight)
            {
                DispatcherInvokeAsync(() => contentHost!.HorizontalOffset = dxLeft);
                double margin = Math.Min(2 * dxLeft, contentElement.ActualWidth - caretUsefulWidth);
                // Shifting right puts twice the shift into the caret's right margin, capped the
                // same way as the vertical case.
                if (caret is not null) caret.Margin = new Thickness(0, initialCaretMargin.Top, margin, initialCaretMargin.Bottom);
            }
            else if (dxLeft == dxRight)
            {
                DispatcherInvokeAsync(() => contentHost!.HorizontalOffset = dxLeft);
                if (caret is not null) caret.Margin = new Thickness(initialCaretMargin.Left, initialCaretMargin.Top, initialCaretMargin.Right, initialCaretMargin.Bottom);
            }
            else
            {
                DispatcherInvokeAsync(() => contentHost!.HorizontalOffset = -dxRight);
                double margin = Math.Min(2 * dxRight, contentElement.ActualWidth - caretUsefulWidth);
                if (caret is not null) caret.Margin = new Thickness(margin, initialCaretMargin.Top, 0, initialCaretMargin.Bottom);
            }

            // Applied after every branch, so the final right margin is always one more than chosen
            // above.
            if (caret is not null) caret.Margin = new Thickness(caret.Margin.Left, caret.Margin.Top, caret.Margin.Right + 1, caret.Margin.Bottom);
        }

        // Local function
        void HorizontalToolTipEnclosingElementResolution()
        {
            // The threshold is the full room the tooltip needs on one side, measured from the
            // target's center. For example, half-width 50 + gap 4 + caret 10 + content 200 +
            // enclosing gap 5 = 269, so a target centered at x = 150 with Left placement switches
            // to Right.
            double caretUsefulWidth = (caret?.ActualWidth ?? 0) - Math.Max(Math.Abs(initialCaretMargin.Left), Math.Abs(initialCaretMargin.Right));

            double allowedPositionChangeThreshold = targetCenter.X + PlacementTargetDistance + caretUsefulWidth + contentElement!.ActualWidth + ToolTipEnclosingDistance;
            if (ToolTipPlacement == Direction.Left)
            {
                if (targetCenterOnParent.X - allowedPositionChangeThreshold < 0)
                {
                    ToolTipPlacement = Direction.Right;
                    SetToolTipPosition(placementTarget);
                }
            }

            else if (ToolTipPlacement == Direction.Right)
            {
                if (ToolTipEnclosingElement.ActualWidth - targetCenterOnParent.X - allowedPositionChangeThreshold < 0)
                {
                    ToolTipPlacement = Direction.Left;
                    SetToolTipPosition(placementTarget);
                }
            }
        }

        // Local function
        void VerticalToolTipEnclosingElementResolution()
        {
            // Same threshold as the horizontal case on the vertical axis. Up switches to Down only
            // when there is more room below than the threshold; Down switches to Up whenever the
            // room below falls short.
            double caretUsefulHeight = (caret?.ActualHeight ?? 0) - Math.Max(Math.Abs(initialCaretMargin.Top), Math.Abs(initialCaretMargin.Bottom));

            double allowedPositionChangeThreshold = targetCenter.Y + PlacementTargetDistance + caretUsefulHeight + contentElement!.ActualHeight + ToolTipEnclosingDistance;
            if (ToolTipPlacement == Direction.Up)
            {
                if (targetCenterOnParent.Y - allowedPositionChangeThreshold < 0 && ToolTipEnclosingElement.ActualHeight - targetCenterOnParent.Y - allowedPositionChangeThreshold > 0)
                {
                    ToolTipPlacement = Direction.Down;
                    SetToolTipPosition(placementTarget);
                }
            }

            // Also reached right after the Up branch switches to Down, but that switch needs room
            // below above the threshold, so this test then fails and there is no switch back.
            if (ToolTipPlacement == Direction.Down)
            {
                if (ToolTipEnclosingElement.ActualHeight - targetCenterOnParent.Y - allowedPositionChangeThreshold < 0)
                {
                    ToolTipPlacement = Direction.Up;
                    SetToolTipPosition(placementTarget);
                }
            }
        }
    }

    /// <summary>
    /// Releases only a pending delay token source; event subscriptions are left as they are.
    /// </summary>
    public void Dispose()
    {
        tooltipDelayedShowCts?.Dispose();
    }
    #endregion
}
