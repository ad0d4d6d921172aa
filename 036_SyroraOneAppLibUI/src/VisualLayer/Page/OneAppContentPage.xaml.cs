#region Imports  
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Bindables.Maui;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Behaviors;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.VisualLayer.Converters;
using DynamicData.Binding;
using ReactiveUI;
using Splat;
using Grid = Microsoft.Maui.Controls.Grid;
using Rx = ReactiveUI.Maui;
using Platform = Syrora.OneApp.Lib.MobileDevice.Contracts.Platform;
#endregion
namespace Syrora.OneApp.Lib.UI.VisualLayer.Page;
/// <summary>
/// This is a custom implementation of Microsoft.Maui.Controls.ContentPage that when set, will
/// make sure that every implemented app page follow some predefined styling rules and
/// provide the same graphical user experience across the app.
/// Because of this it is mandatory that developers NEVER use Microsoft.Maui.Controls.ContentPage.
/// Supported structures:<br/>
/// - Content with scrolling<br/>
/// - Content without scrolling<br/>
/// Supported components:<br/>
/// - Top bar content<br/>
/// - Back button, shown while the view model allows going back<br/>
/// - Content area<br/>
/// <see cref="ContentPage"/>
/// </summary>
[ContentProperty(nameof(EmbeddedContent)), Open]
public partial class OneAppContentPage : Rx.ReactiveContentPage<ReactiveObject>
{
    private const double AndroidFullTouchScreenBottomSpacing = 8d;
    private const double AndroidPhysicalButtonBottomSpacing = 0;
    private const double IosFullTouchScreenBottomSpacing = 32d;
    private const double IosPhysicalButtonBottomSpacing = 8d;

    private readonly IDeviceInfo _deviceInfo;

    /// <summary>
    /// This property defines the margin all around the embedded content.
    /// </summary>
    [BindableProperty(typeof(Thickness),
        DefaultValueField = nameof(DefaultEmbeddedContentMargin)
    )] public static readonly BindableProperty EmbeddedContentMarginProperty;

    /// <summary>
    /// The default margin reuses the iOS gesture-navigation spacing, giving 32 on all four sides.
    /// </summary>
    private static Thickness DefaultEmbeddedContentMargin = new(IosFullTouchScreenBottomSpacing);

    /// <summary>
    /// This property defines the corner radius (dictates the amount of rounding) used by the embedded content.
    /// </summary>
    [BindableProperty(typeof(CornerRadius), DefaultValueField = nameof(DefaultFrameRadius))] 
    public static readonly BindableProperty FrameRadiusProperty;
    /// <summary>
    /// Read once through Application.Current when the type is initialised, so the resource must
    /// exist by the time the first page is built.
    /// </summary>
    private static CornerRadius DefaultFrameRadius = Application.Current.GetResource<CornerRadius>("CornerRadius_ContentArea");

    /// <summary>
    /// Defines whether the content is scrollable. Especially useful for cases where
    /// no physical buttons are available on the device running the app.
    /// </summary>
    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultHasScroll))] public static readonly BindableProperty HasScrollProperty;
    private static bool DefaultHasScroll = true;

    /// <summary>
    /// Defines whether the content area can be scrolled by the user, ensuring that developers don't have
    /// to disable and enable scrolling themselves by using native platform functionality.
    /// </summary>
    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultIsScrollEnabled))] public static readonly BindableProperty IsScrollEnabledProperty;
    private static bool DefaultIsScrollEnabled = true;

    /// <summary>
    /// The content that will be embedded inside the content area on this page.
    /// </summary>
    [BindableProperty(typeof(View), OnPropertyChanged = nameof(OnEmbeddedContentPropertyChanged))]
    public static readonly BindableProperty EmbeddedContentProperty;

    /// <summary>
    /// The content that will be embedded inside the top bar area on this page.
    /// </summary>
    [BindableProperty(typeof(View), OnPropertyChanged = nameof(TopBarContentPropertyChanged))]
    public static readonly BindableProperty TopBarContentProperty;

    /// <summary>
    /// Returns if the page should add bottom safe area or not. Default value is true.
    /// </summary>
    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultHasBottomSafeArea), OnPropertyChanged = nameof(OnHasBottomSafeAreaPropertyChanged))]
    public static readonly BindableProperty HasBottomSafeAreaProperty;
    private static bool DefaultHasBottomSafeArea = true;

    private BackButton GoBackButton { get; set; }

    /// <summary>
    /// Creates a new OneAppContentPage instance
    /// </summary>
    /// <param name="viewModel">The page view model</param>
    public OneAppContentPage(ReactiveObject viewModel) : this(viewModel, Locator.Current.GetService<IDeviceInfo>()!)
    {
    }

    internal OneAppContentPage(ReactiveObject viewModel, IDeviceInfo deviceInfo)
    {
        _deviceInfo = deviceInfo;
        // ViewModel is set before InitializeComponent so the bindings created there see it, and
        // SetupBackButton, which reads BindingContext, runs only after both.
        ViewModel = viewModel;
        InitializeComponent();
        
        SetupBackButton();
    }

    /// <inheritdoc/>
    protected override bool OnBackButtonPressed()
    {
        // Both the IsGoBackEnabled flag and the command's CanExecute must allow it; if either
        // refuses, the press is swallowed without navigating.
        if (BindingContext is IContainBackButton { IsGoBackEnabled: true } containsBackButton &&
            containsBackButton.GoBackCommand.CanExecute(null))
        {
            containsBackButton.GoBackCommand.Execute(null);
        }
        // Always returns true, so the hardware back press is consumed even when the view model
        // cannot go back, and the platform never pops the page by itself.
        return true;
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // The page's own Title is not shown by a navigation bar, since HasNavigationBar is false,
        // so it is passed on to the content container.
        if (propertyName == nameof(Title))
        {
            UpdateTitle();
        }
    }

    /// <summary>
    /// Safe areas and the navigation type are re-read on every layout pass, so rotation or a change
    /// of navigation style is picked up.
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        UpdateTopSafeArea();
        UpdateBottomSafeArea();
    }
    void SetupBackButton()
    {
        // BindingContext is read right after InitializeComponent; if it does not implement
        // IContainBackButton at that point, no back button is created and later context changes
        // never add one.
        if (BindingContext is IContainBackButton hasBackButton)
        {
            GoBackButton = CreateBackButton(hasBackButton);

            Grid.SetRow(GoBackButton, 0);
            Grid.SetColumn(GoBackButton, 0);

            // Seeding with the current value makes the button's visibility correct from the start,
            // not only after the first change; DistinctUntilChanged then keeps the same button
            // from being added twice or removed when absent.
            Observable.Return(hasBackButton.IsGoBackEnabled)
                .Concat(hasBackButton.WhenValueChanged(vm => vm.IsGoBackEnabled))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(shouldBeShown =>
                {
                    if (shouldBeShown)
                    {
                        ContentGrid.Children.Add(GoBackButton);
                    }
                    else
                    {
                        ContentGrid.Children.Remove(GoBackButton);
                    }
                });
        }
    }

    static BackButton CreateBackButton(IContainBackButton hasBackButton) => new()
    {
        HeightRequest = Application.Current.GetResource<double>("NavigationBar_Height"),
        HorizontalOptions = LayoutOptions.Start,
        VerticalOptions = LayoutOptions.Center,
        Command = hasBackButton.GoBackCommand,
    };

    private static void OnEmbeddedContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or non-View value is ignored, so clearing EmbeddedContent leaves the previous
        // content in place; TopBarContentPropertyChanged below behaves the same way.
        if (bindable is OneAppContentPage page && newValue is View embeddedContent)
        {
            page.ContentContainer.EmbeddedContent = embeddedContent;
        }
    }
    
    private static void TopBarContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is OneAppContentPage page && newValue is View topBarContent)
        {
            page.TopBarContainer.Content = topBarContent;
        }
    }
    
    /// <summary>
    /// Changing HasBottomSafeArea recomputes the bottom spacing at once, without waiting for the
    /// next size allocation.
    /// </summary>
    private static void OnHasBottomSafeAreaPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is OneAppContentPage page)
        {
            page.UpdateBottomSafeArea();
        }
    }

    private void UpdateTitle()
    {
        ContentContainer.Title = Title;
    }

    private void UpdateTopSafeArea()
    {
        // ios:Page.UseSafeArea is off and the grid ignores safe areas, so the top inset is applied
        // here as page padding instead.
        var safeArea = ScreenInfo.GetSafeArea();
        Padding = new Thickness(0, safeArea.Top, 0, 0);
    }

    private void UpdateBottomSafeArea()
    {        
        // Bottom spacing in device-independent units: Android 0 with physical buttons and 8 with
        // gesture navigation, iOS 8 and 32; other platforms, or HasBottomSafeArea false, get 0.
        var bottomSeareaArea = HasBottomSafeArea ? 
            _deviceInfo.GetPlatform() switch {
                Platform.Android => ScreenInfo.GetNavigationType() == SystemNavigationType.PhysicalButtons ? 
                    AndroidPhysicalButtonBottomSpacing : AndroidFullTouchScreenBottomSpacing,
                Platform.Ios => ScreenInfo.GetNavigationType() == SystemNavigationType.PhysicalButtons ? 
                    IosPhysicalButtonBottomSpacing : IosFullTouchScreenBottomSpacing,
                _ => 0,
            }
            : 0;
        
        // Only the bottom margin is set, so the content container's left, right and top margins
        // are overwritten with 0 each time.
        ContentContainer.ScrolledContentMargin = new Thickness(0, 0, 0, bottomSeareaArea);
    }
}
