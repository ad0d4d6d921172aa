/*
 * Hosts three tab views in a MAUI page, times each tab switch and passes navigation lifecycle
 * calls to the tab being left and the tab being entered. The constructor stores its services,
 * binds the view model and registers the tab factories, then sets the top safe-area margin and the
 * tab bar height. On each switch, OnTabChanging discards any earlier sensor and starts a new one
 * for the target tab. The Loaded handler that GetTab attaches to each tab view finishes that
 * sensor.
 */
using System.Reactive.Disposables;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
// using Syrora.OneApp.Lib.UI.Page; (no such namespace; nothing used from it)
// using Syrora.OneApp.Lib.UI.ReactiveUIHelper; (GetTab is Navigation.Extensions.RegistratorViewExtensions.GetTab)
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Module.Contracts.Startup.Tabs;
using Syrora.OneApp.Module.Startup.Core.ViewModels;
using Syrora.OneApp.Module.Startup.Core.Performance;
using Microsoft.Maui.Controls;
using ReactiveUI;

namespace Syrora.OneApp.Module.Startup.UI.Home;

public partial class HomePage : INavigationAware
{
    /// <summary>
    /// The larger heights apply only on iOS when the system navigation type is not NavigationBar,
    /// as chosen in AdjustTabViewHeight.
    /// </summary>
    private const double TabViewStandardHeight = 72d;
    private const double TabViewIosNoHomeButtonHeight = 104d;
    
    private const double TabItemStandardHeight = 48d;
    private const double TabItemIosNoHomeButtonHeight = 72d;

    private readonly INavigationAwareNotifier _navigationAwareNotifier;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;
    private readonly IDeviceInfo _deviceInfo;

    /// <summary>
    /// Holds the timing for the tab switch in progress. It is null before any switch and when the
    /// target tab has no sensor name.
    /// </summary>
    private IPerformanceSensor? _tabChangeSensor;

    public HomePage(HomeViewModel viewModel, INavigationAwareNotifier navigationAwareNotifier, IPerformanceMeasurementService performanceMeasurementService, IDeviceInfo deviceInfo)
    {
        _navigationAwareNotifier = navigationAwareNotifier;
        _performanceMeasurementService = performanceMeasurementService;
        _deviceInfo = deviceInfo;

        // This must run before SetupTabs and the layout methods, which use TabViewContainer,
        // MainGrid and TabView.
        InitializeComponent();
        ViewModel = viewModel;
        SetupTabs();
        ApplyTopSafeArea();
        AdjustTabViewHeight();
    }

    public bool ShouldNotifyChildComponents => false;

    protected override bool OnBackButtonPressed()
    {
        if (ViewModel is IContainBackButton viewModelWithSystemBackButton)
        {
            viewModelWithSystemBackButton.GoBackCommand.Execute(null);
        }

        // Returning true consumes the back press even when the view model offers no GoBackCommand,
        // so the page itself never handles back.
        return true;
    }

    private void SetupTabs()
    {
        var tabs = new System.Collections.Concurrent.ConcurrentDictionary<int, Func<View>>();

        // Keys 0 to 2 index ViewModel.TabMapping through GetTab, so the mapping needs at least
        // three entries.
        tabs.TryAdd(0, () => GetTab(0));
        tabs.TryAdd(1, () => GetTab(1));
        tabs.TryAdd(2, () => GetTab(2));

        TabViewContainer.LazyTabViews = tabs;
    }

    private View GetTab(int index)
    {
        // The tab module's string form is resolved to a view by the GetTab extension.
        var tab = ViewModel.TabMapping[index].ToString().GetTab();
        tab.Loaded += (_, _) =>
        {
            _tabChangeSensor?.Finish();
        };
        return tab;
    }

    private void OnTabChanged(object? sender, View newTab)
    {
        _navigationAwareNotifier.CallOnNavigatedTo(newTab);
    }

    private void OnTabChanging(object? sender, View oldTab)
    {
        // Drops a sensor left over from an earlier switch before a new one may replace it.
        _tabChangeSensor?.Dispose();

        if (sender is TabViewContainer tabViewContainer)
        {
            // Start performance timing on switching tabs
            var tabModule = ViewModel.TabMapping[tabViewContainer.SelectedIndex];
            var sensorName = TabChangeSensors.ForTabModule(tabModule);
            // Tabs without a sensor name get no measurement, so _tabChangeSensor becomes null.
            _tabChangeSensor = sensorName is null ? null : _performanceMeasurementService.StartMeasurement(sensorName);
        }

        _navigationAwareNotifier.CallBeforeNavigatedFrom(oldTab);
    }

    private void ApplyTopSafeArea()
    {
        MainGrid.Margin = new Thickness(0, ScreenInfo.GetSafeArea().Top, 0, 0);
    }

    private void AdjustTabViewHeight()
    {
        // On iOS with gesture navigation the bar is 104 and each item 72. On Android, or on any
        // device with NavigationBar, they are 72 and 48.
        var isIos = ScreenInfo.GetNavigationType() != SystemNavigationType.NavigationBar && _deviceInfo.GetPlatform() == Syrora.OneApp.Lib.MobileDevice.Contracts.Platform.Ios;
        var tabViewHeight = isIos ? TabViewIosNoHomeButtonHeight : TabViewStandardHeight;
        var tabViewItemHeight = isIos ? TabItemIosNoHomeButtonHeight : TabItemStandardHeight;

        TabView.HeightRequest = tabViewHeight;
        // Only the TabItem descendants that exist when the constructor runs get the new height.
        TabView.GetVisualTreeDescendants().OfType<TabItem>().ForEach(item =>
        {
            item.HeightRequest = tabViewItemHeight;
        });
    }
}
