using Bindables.Maui;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
#if ANDROID
using Syrora.OneApp.Lib.UI.VisualLayer.Page.SystemBars;
#endif
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using ReactiveUI;
using Mopups.Pages;
using Splat;
using IDeviceInfo = Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceInfo;
using Platform = Syrora.OneApp.Lib.MobileDevice.Contracts.Platform;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Page;

[ContentProperty(nameof(OneAppBasePopupPage.EmbeddedContent))]
public abstract partial class OneAppBasePopupPage: ReactivePopupPage<ReactiveObject>
{
    [BindableProperty(typeof(Thickness))]
    public static readonly BindableProperty EmbeddedContentMarginProperty;
    
    [BindableProperty(typeof(View))]
    public static readonly BindableProperty EmbeddedContentProperty;

    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultIsScrollEnabled), OnPropertyChanged = nameof(OnIsScrollEnabledPropertyChanged))]
    public static readonly BindableProperty IsScrollEnabledProperty;
    private static bool DefaultIsScrollEnabled = true;

    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultCloseVisible))]
    public static readonly BindableProperty IsCloseVisibleProperty;
    private static bool DefaultCloseVisible = true;

    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnFullScreenOnSmallDeviceEnabledPropertyChanged))]
    public static readonly BindableProperty FullScreenOnSmallDeviceEnabledProperty;

    [BindableProperty(typeof(LayoutOptions))]
    public static readonly BindableProperty VerticalOptionsProperty;

    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultIsFullScreen), OnPropertyChanged = nameof(OnIsFullScreenEnabledPropertyChanged))]
    public static readonly BindableProperty IsFullScreenProperty;
    private static bool DefaultIsFullScreen = false;

    [BindableProperty(typeof(CornerRadius), OnPropertyChanged = nameof(OnCornerRadiusChanged))]
    public static readonly BindableProperty ContentCornerRadiusProperty;
    
    private readonly IDeviceInfo _deviceInfo;

    private const double BottomSheetPopupTopMargin = 0;
    private const double FullScreenOverlayTopMargin = 40;
    private const double FullScreenOverlayIosSpacing = 0;
    private const double FullScreenOverlayAndroidSpacing = 32;
    private const double BottomSheetPopupNavigationBarSpacing = 48;
    private const double BottomSheetPopupGestureNavigationSpacing = 32;
    private const double BottomSheetPopupPermanentButtonsSpacing = 8;
    private const int MaximumScreenPointHeightForFullScreenEnabled = 600;

    /// <summary>
    /// The device info is resolved from Splat's locator and the result is never checked, so it must
    /// be registered before any popup is built.
    /// </summary>
    protected OneAppBasePopupPage(ReactiveObject bottomSheetViewModel)
        : this(bottomSheetViewModel, Locator.Current.GetService<IDeviceInfo>()!) { }

    private OneAppBasePopupPage(ReactiveObject bottomSheetViewModel, IDeviceInfo deviceInfo)
    {
        _deviceInfo = deviceInfo;
        ViewModel = bottomSheetViewModel;
        InitializeComponent();
        // Margins depend on IsFullScreen, status bar height, navigation type and platform, so they
        // are set here and set again whenever IsFullScreen changes.
        UpdateTopSafeArea();
        UpdateBottomSafeArea();
        // Assigning the radius runs OnCornerRadiusChanged, which rebuilds the border's stroke
        // shape; this needs ContentBorder, so it must come after InitializeComponent.
        ContentCornerRadius = Microsoft.Maui.Controls.Application.Current.GetResource<CornerRadius>(nameof(ResourceKeys.CornerRadius_ContentArea));
    }

    private static void OnCornerRadiusChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is OneAppBasePopupPage page && newValue is CornerRadius newCornerRadius)
        {
            page.ContentBorder.StrokeShape =  new RoundRectangle
            {
                CornerRadius = newCornerRadius
            };
        }
    }
    
    private static void OnIsScrollEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is OneAppBasePopupPage page && newValue is bool newIsEnabled)
        {
            // Turns scrolling on or off for the embedded content without changing its layout.
            page.MainScroll.IsScrollEnabled = newIsEnabled;
        }
    }

    private static void OnFullScreenOnSmallDeviceEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is OneAppBasePopupPage page && newValue is bool newIsEnabled)
        {
            // The card fills the screen only when the flag is set and the screen is at most 600
            // points tall; otherwise it docks at the bottom. If the display reports no density,
            // the height counts as 0, so the fill applies whenever the flag is on.
            page.Content.VerticalOptions = newIsEnabled && ScreenHeightPt() <= MaximumScreenPointHeightForFullScreenEnabled ? LayoutOptions.Fill : LayoutOptions.End;
        }
    }

    private static void OnIsFullScreenEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is OneAppBasePopupPage page)
        {
            page.UpdateTopSafeArea();
            page.UpdateBottomSafeArea();
        }
    }

    private static double ScreenHeightPt()
    {
        var info = DeviceDisplay.MainDisplayInfo; // Density in px per point
        // Converts pixels to points, e.g. 2400 px at density 3 gives 800 pt. A density of zero or
        // less returns 0 instead of dividing by it.
        return info.Density > 0 ? (double)info.Height / info.Density : 0;
    }

    private void UpdateTopSafeArea()
    {
        // Outside full screen the card starts below the status bar, because the page turns off iOS
        // safe area and system padding.
        ContentBorder.Margin = this.IsFullScreen
            ? new Thickness(0, 0, 0, 0)
#if ANDROID
            : new Thickness(0, SystemBars.SystemBars.GetStatusBarHeight(), 0, 0);
#else
            : new Thickness(0, 0, 0, 0); // the status bar (and its height) is Android's
#endif

        // In full screen the close button moves down 40 instead, so it does not sit under the
        // status bar.
        var topMargin = IsFullScreen ? FullScreenOverlayTopMargin : BottomSheetPopupTopMargin;

        CrossButton.Margin = new Thickness(0, topMargin, 0, 0);
    }

    private void UpdateBottomSafeArea()
    {
        double padding;
        var fullScreen = IsFullScreen;
        var navigationType = ScreenInfo.GetNavigationType();
        var platform = _deviceInfo.GetPlatform();

        if (fullScreen)
        {
            // Platforms other than iOS and Android get no bottom padding in full screen.
            padding = platform switch
            {
                Platform.Ios => FullScreenOverlayIosSpacing,
                Platform.Android => FullScreenOverlayAndroidSpacing,
                _ => BottomSheetPopupTopMargin,
            };
        }
        else
        {
            // Bottom padding depends on how the system navigates: 8 for physical buttons, 32 for
            // gestures, 48 for a navigation bar, and 0 for any other value.
            padding = navigationType switch
            {
                SystemNavigationType.PhysicalButtons => BottomSheetPopupPermanentButtonsSpacing,
                SystemNavigationType.GestureNavigation => BottomSheetPopupGestureNavigationSpacing,
                SystemNavigationType.NavigationBar => BottomSheetPopupNavigationBarSpacing,
                _ => BottomSheetPopupTopMargin,
            };
        }

        MainGrid.Padding = new Thickness(0, 0, 0, padding);
    }

};
