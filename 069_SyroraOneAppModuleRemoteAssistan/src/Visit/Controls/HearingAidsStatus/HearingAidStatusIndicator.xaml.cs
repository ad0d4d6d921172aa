/*
 * Shows a hearing aid status as a half-pill pinned to one side, mirroring its icon and label by
 * Side and partly sliding out of view by Mode. A Side change reruns the layout, a Mode change
 * reruns the blinking and hiding, a size change only recomputes the corners, and a tap reapplies
 * the hiding. The constructor must call InitializeComponent before the reloads because they use
 * the XAML-named elements and behaviors.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsStatus;
using Syrora.OneApp.Module.RemoteAssistance.UI.Visit.Controls.HearingAidsStatus.Behaviors;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit.Controls.HearingAidsStatus;

public partial class HearingAidStatusIndicator : Border
{
    private const HIStatusIndicatorMode _defaultStatus = HIStatusIndicatorMode.Disabled;
    /// <summary>
    /// Delay passed to ExposeAfterDelay before a Success indicator shrinks back to its partial
    /// exposure.
    /// </summary>
    private const uint _successVisibilityTime = 4000;
    private const float _fullExposedPart = 1f;
    private const float _successHiddenExposedPart = 0.14f;
    private const float _disabledExposedPart = 0f;

    public HearingAidStatusIndicator()
    {
        InitializeComponent();

        ReloadLayout();
        ReloadStyles();
    }

    private void OnSizeChanged(object sender, EventArgs e)
    {
        // Width and Height are -1 before the first layout, so corners are only computed once a
        // real size exists.
        if ( Width <= 0 || Height <= 0 )
        {
            return;
        }

        SetupCorners();
    }

    private void ReloadLayout()
    {
        // The hiding behavior is given the same Side so that it agrees with the mirroring below.
        HidingBehavior.Side = Side;

        SetupCorners();

        if ( Side == Lib.InternalFramework.Side.Left )
        {
            TintedImageSvg.RotationY = 0;
            RightText.IsVisible = false;
            LeftText.IsVisible = true;
            ContentLayout.HorizontalOptions = LayoutOptions.End;
        }
        else
        {
            TintedImageSvg.RotationY = 180;
            LeftText.IsVisible = false;
            RightText.IsVisible = true;
            ContentLayout.HorizontalOptions = LayoutOptions.Start;
        }
    }

    private void SetupCorners()
    {
        // Half the height fully rounds the open end; for example, a Height of 40 gives radius 20.
        // The left side rounds its right corners, and the right side rounds its left corners.
        double cornerRadius = Height / 2;
        Shape.CornerRadius = Side == Lib.InternalFramework.Side.Left ? new CornerRadius( 0, cornerRadius, 0, cornerRadius ) : new CornerRadius( cornerRadius, 0, cornerRadius, 0 );
    }

    private void ReloadStyles()
    {
        // Only the two blinking modes blink; every other mode turns blinking off.
        BlinkingBehavior.IsBlinking = Mode == HIStatusIndicatorMode.SuccessBlinking || Mode == HIStatusIndicatorMode.WarningBlinking;

        SetHidingBehavior();
    }

    [BindableProperty( typeof( HIStatusIndicatorMode ), OnPropertyChanged = nameof( OnConnectionStatePropertyChanged ), DefaultValueField = nameof( _defaultStatus ) )]
    public static readonly BindableProperty ModeProperty;

    [BindableProperty( typeof( Lib.InternalFramework.Side ), OnPropertyChanged = nameof( OnSidePropertyChanged ) )]
    public static readonly BindableProperty SideProperty;/// Hearing aids indicator side

    private static void OnSidePropertyChanged( BindableObject bindable, object oldValue, object newValue )
    {
        (bindable as HearingAidStatusIndicator)?.ReloadLayout();
    }

    private static void OnConnectionStatePropertyChanged( BindableObject bindable, object oldValue, object newValue )
    {
        (bindable as HearingAidStatusIndicator)?.ReloadStyles();
    }

    private void OnTapped( object sender, EventArgs e )
    {
        SetHidingBehavior();
    }

    private void SetHidingBehavior()
    {
        if ( Mode == HIStatusIndicatorMode.Disabled )
        {
            HidingBehavior.Expose( _disabledExposedPart );
        }
        else
        {
            // Success is shown in full first, then shrinks to 0.14 after the delay. A tap calls
            // this again, which shows the indicator in full and restarts that delay. Warning modes
            // stay fully shown.
            HidingBehavior.Expose( _fullExposedPart );
            if ( Mode == HIStatusIndicatorMode.Success )
            {
                HidingBehavior.ExposeAfterDelay( _successHiddenExposedPart, _successVisibilityTime );
            }
        }
    }
}
