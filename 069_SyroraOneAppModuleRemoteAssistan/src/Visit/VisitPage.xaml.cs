using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Collections.Generic;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Platform = Syrora.OneApp.Lib.MobileDevice.Contracts.Platform;
using Application = Microsoft.Maui.Controls.Application;
using IDeviceInfo = Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceInfo;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
#if ANDROID
using Syrora.OneApp.Lib.UI.VisualLayer.Page.SystemBars;
#endif
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using ReactiveUI.Maui;
using RxApp = ReactiveUI.RxApp;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit;

public partial class VisitPage : ReactiveContentPage<VisitViewModel>, INavigationAware, IDisposable
{
  private readonly IDisposable _visitStartedSubscription;
  private readonly IDisposable _hcpHasVideoSubscription;
  private readonly IDisposable _hcpHasVideoDisabledSubscription;
  private readonly double _spacing_xxl;

  private double? _previousLoadingSpinnerOpacity;

  [UnsupportedOSPlatform("MacCatalyst")]
  public VisitPage(VisitViewModel visitViewModel, IDeviceInfo deviceInfo)
  {
    InitializeComponent();
    ViewModel = visitViewModel;
    _spacing_xxl = Application.Current.GetResource<double>("Spacing_xxl");

    // Only the first true value triggers the start animation; FirstAsync completes after it, so
    // later values are ignored and the animation runs at most once. It is not observed on the main
    // thread, which is why AnimateVisitStart marshals itself.
    _visitStartedSubscription = ViewModel
      .VisitStartedStream
      .FirstAsync(started => started)
      .Subscribe(_ => AnimateVisitStart());

    _hcpHasVideoDisabledSubscription = ViewModel
      .HcpHasVideoStreamDisabled
      .ObserveOn(RxApp.MainThreadScheduler)
      .Subscribe(hasVideoDisabled =>
      {
        hcpView.IsVideoOff = hasVideoDisabled;
        if (hasVideoDisabled)
        {
          if (_previousLoadingSpinnerOpacity != null)
          {
            _previousLoadingSpinnerOpacity = 0;
          }
          loadingSpinner.FadeTo(0, 250);
        }
      });

    _hcpHasVideoSubscription = ViewModel
      .HcpHasVideoStream
      .ObserveOn(RxApp.MainThreadScheduler)
      .Where(x => x)
      .Subscribe(hasVideo =>
      {
        if (_previousLoadingSpinnerOpacity != null)
        {
          _previousLoadingSpinnerOpacity = 0;
        }
        loadingSpinner.FadeTo(0, 250);
      });

    if (deviceInfo.GetPlatform() == Platform.Android)
    {
#if ANDROID
      var statusBarHeight = SystemBars.GetStatusBarHeight();
#else
      var statusBarHeight = 0; // the status bar (and its height) is Android's
#endif
      // Android adds the status bar height plus Spacing_xxl to the top, e.g. 24 + 32 = 56, and
      // Spacing_xxl to the bottom.
      mainLayout.Margin = new Thickness(mainLayout.Margin.Left,
        mainLayout.Margin.Top + statusBarHeight + _spacing_xxl,
        mainLayout.Margin.Right,
        mainLayout.Margin.Bottom + _spacing_xxl);
      backButton.Margin = new Thickness(0, statusBarHeight, 0, 0);
    }
    else
    {
      // Off Android, margins wait for the safe area insets, which arrive through a property
      // change.
      PropertyChanged += OnPropertyChanged;
    }
    var navigationType = ScreenInfo.GetNavigationType();
    // Button navigation bars take screen space, so the buttons bar and notifications get extra
    // bottom margin.
    if (navigationType is SystemNavigationType.NavigationBar)
    {
      buttonsBar.Margin = new Thickness(buttonsBar.Margin.Left,
        buttonsBar.Margin.Top,
        buttonsBar.Margin.Right,
        buttonsBar.Margin.Bottom + _spacing_xxl);
      notificationsLayout.Margin = new Thickness(notificationsLayout.Margin.Left,
        notificationsLayout.Margin.Top,
        notificationsLayout.Margin.Right,
        notificationsLayout.Margin.Bottom + _spacing_xxl);
    }

    if (deviceInfo.GetPlatform() == Platform.Android)
    {
      // On Android the scroll height follows its content's height.
      NoticeScroll.SetBinding(HeightRequestProperty, new Binding
      {
        Source = NoticeScroll.Content,
        Path = "Height"
      });
    }
  }

  private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    switch (e.PropertyName)
    {
      case "SafeAreaInsets":
        {
          var safeAreaInsets = On<iOS>().SafeAreaInsets();
          mainLayout.Margin = new Thickness(mainLayout.Margin.Left, safeAreaInsets.Top + _spacing_xxl, mainLayout.Margin.Right, mainLayout.Margin.Bottom);
          backButton.Margin = new Thickness(0, safeAreaInsets.Top, 0, 0);
          break;
        }
    }
  }

  public void OnNavigatedTo()
  {
    // Null means the page was never navigated away from, so the spinner is left as is.
    if (_previousLoadingSpinnerOpacity != null)
    {
      loadingSpinner.FadeTo(_previousLoadingSpinnerOpacity.Value, 250);
    }
  }

  /// <summary>
  /// Remembers the spinner opacity before hiding it, so returning to the page restores it; if video
  /// had already arrived, the stored 0 keeps it hidden.
  /// </summary>
  public void BeforeNavigatedFrom()
  {
    _previousLoadingSpinnerOpacity = loadingSpinner.Opacity;
    loadingSpinner.FadeTo(0, 250);
  }

  /// <summary>
  /// Background fades start together; the self view must finish moving before its layout flags and
  /// bounds are pinned to the same rectangle, so it snaps to no new place when absolute positioning
  /// takes over.
  /// </summary>
  private void AnimateVisitStart()
  {
    MainThread.InvokeOnMainThreadAsync(async () =>
    {
      var backgroundAnimations = new List<Task<bool>>()
      {
        mainLayout.FadeTo(0, 250),
        hcpView.FadeTo(1, 250),
        backButton.FadeTo(0, 250),
      };

      await selfView.LayoutTo(_selfViewPosition, 250);

      selfView.FadeMaskOut();
      AbsoluteLayout.SetLayoutFlags(selfView, AbsoluteLayoutFlags.None);
      AbsoluteLayout.SetLayoutBounds(selfView, _selfViewPosition);
      selfView.IsRoundCornerCropped = true;

      // The buttons bar only appears after the self view has settled, then slides up 34 units
      // while fading in.
      backgroundAnimations.Add(buttonsBar.FadeTo(1, 250));
      backgroundAnimations.Add(buttonsBar.TranslateTo(0, -1 * 34, 250));

      backButton.IsVisible = false;
      selfView.IsOverlayDisplayable = true;

      await Task.WhenAll(backgroundAnimations);
    });
  }

  protected override bool OnBackButtonPressed()
  {
    ViewModel?.GoBackCommand.Execute(null);
    // Returning true stops the system back action; the view model decides what back does.
    return true;
  }

  public void Dispose()
  {
    _visitStartedSubscription.Dispose();
    _hcpHasVideoSubscription.Dispose();
    _hcpHasVideoDisabledSubscription.Dispose();
    PropertyChanged -= OnPropertyChanged;
  }
}
