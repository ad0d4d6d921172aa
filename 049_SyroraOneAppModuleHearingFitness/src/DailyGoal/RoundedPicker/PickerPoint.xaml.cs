/*
 * A point on a rounded picker that the user can drag. It places itself by translating so that its
 * centre lands on the given position, and it redoes this whenever its size changes. Pan events go
 * to the parent RoundedPicker only when the pan began while the point was selected. Scrolling in
 * any enclosing ManageableScrollView is turned off when a pan starts and restored, from the saved
 * state, when the pan completes or is cancelled.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.DailyGoal.RoundedPicker;

public partial class PickerPoint : Grid
{
    /// <summary>
    /// Gap on each side between the point and its selection stroke. For example, a size of 20 gives
    /// a stroke 36 wide.
    /// </summary>
    private const double PointMargin = 8;
    /// <summary>
    /// Set only by a pan that started while the point was selected, so the later Running and
    /// Completed events of that pan alone are forwarded.
    /// </summary>
    private bool _gestureInProgress;
    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty IsSelectedProperty;

    private Point? _position;
    private double _size;
    /// <summary>
    /// Saved by DisableScroll and read back by RevertScrollState, so the two calls must run in
    /// pairs.
    /// </summary>
    private bool _initialScrollState;

    public PickerPoint()
    {
        InitializeComponent();

        // The translation depends on Width and Height, so it is recomputed on every resize.
        SizeChanged += (_, _) => AdjustPosition();

        PanGestureRecognizer panGesture = new();
        panGesture.PanUpdated += PanGestureRecognizer_OnPanUpdated;
        GestureRecognizers.Add(panGesture);
    }

    public TapGestureRecognizer TouchDownGesture => TouchDownGestureRecognizer;

    public void SetPosition(Point position)
    {
        _position = position;
        AdjustPosition();
    }

    public void SetVisualState(string visualState)
    {
        VisualStateManager.GoToState(Ellipse, visualState);
        // The stroke is half visible for "Selected" and hidden for any other state.
        SelectedPointStroke.Opacity = visualState == "Selected" ? 0.5f : 0;
    }

    public void SetSize(double size)
    {
        // Only update the size if it has changed
        if (_size == size)
        {
            return;
        }

        _size = size;
        double selectedPointSize = size + (PointMargin * 2);

        SelectedPointStroke.WidthRequest = selectedPointSize;
        SelectedPointStroke.HeightRequest = selectedPointSize;
    }

    private void AdjustPosition()
    {
        // The null check runs inside the posted action, so until a position is set, resizes do
        // nothing.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (_position == null)
            {
                return;
            }
            // Centres the view on _position. For a position of (100, 50) on a 20x20 view, the
            // translation is (90, 40).
            TranslationX = _position.Value.X - (Width / 2);
            TranslationY = _position.Value.Y - (Height / 2);
        });
    }

    private void PanGestureRecognizer_OnPanUpdated(object? sender, PanUpdatedEventArgs e)
    {
        if (sender is not IView senderView)
        {
            return;
        }

        // Pans are handled only when the sender's direct parent is a RoundedPicker.
        if (senderView.Parent is not RoundedPicker parent)
        {
            return;
        }

        switch (e.StatusType)
        {
            case GestureStatus.Started:
                // Scrolling is turned off for every started pan, even on an unselected point, and
                // it is restored on completion or cancel either way.
                DisableScroll();
                if (IsSelected)
                {
                    parent.PanOnPoint(e.StatusType, e.TotalX, e.TotalY);
                    _gestureInProgress = true;
                }
                break;
            case GestureStatus.Running:
                if (_gestureInProgress)
                {
                    parent.PanOnPoint(e.StatusType, e.TotalX, e.TotalY);
                }
                break;
            case GestureStatus.Completed:
            case GestureStatus.Canceled:
                RevertScrollState();
                if (_gestureInProgress)
                {
                    parent.PanOnPoint(e.StatusType, e.TotalX, e.TotalY);
                    _gestureInProgress = false;
                }
                break;
        }
    }

    private void DisableScroll()
    {
        var scrollView = this.FindParentOfType<ManageableScrollView>();

        if (scrollView is not null)
        {
            _initialScrollState = scrollView.IsScrollEnabled;

            scrollView.IsScrollEnabled = false;
        }
    }

    private void RevertScrollState()
    {
        var scrollView = this.FindParentOfType<ManageableScrollView>();

        if (scrollView is not null)
        {
            scrollView.IsScrollEnabled = _initialScrollState;
        }
    }
}
