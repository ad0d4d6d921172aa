/*
 * Hosts a WebView2 page that lists the machine's audio and video input devices and sends the
 * user's choices back to it. When a view model arrives as DataContext, the control hooks
 * navigation, creates the browser core once using the view model's user data folder, and then
 * navigates to the view model's SourceUrl. After each successful navigation it runs a video-check
 * script and waits in a TaskCompletionSource until the page posts a device list. Incoming web
 * messages are parsed, and device lists update both the view model and the control's visibility.
 * Later view model property changes become scripts that select the microphone, select the camera
 * or apply blur.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Prism.Regions;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs;
using Galmeria.Phoenix.CommonUI;

using Microsoft.Web.WebView2.Core;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.AudioVideoSelection
{
   public partial class AudioVideoSelectionView : PhoenixViewBase, IDisposable
   {
      /// <summary>
      /// Created anew on each successful navigation and completed by the first non-empty device
      /// list message; it is null outside that window.
      /// </summary>
      private TaskCompletionSource<List<string>> availableCamerasCompletionSource;
      /// <summary>
      /// Makes environment creation and EnsureCoreWebView2Async run at most once per control. It is
      /// set before the first await, so a second call made during that await takes the early-return
      /// path.
      /// </summary>
      private bool                               webViewInitializationStarted;
      private AudioVideoSelectionViewModel       viewModel;
      private readonly WebMessageJsonParser        webMessageJsonParser;
      /// <summary>
      /// Lazy defers the service locator lookup until the first script is built, which happens
      /// after navigation or a property change and not in the constructor.
      /// </summary>
      private readonly Lazy<IScriptHelper>         scriptHelper;

      public AudioVideoSelectionView()
      {
         webMessageJsonParser = new WebMessageJsonParser();
         scriptHelper           = new Lazy<IScriptHelper>(() => ServiceLocator.Current.GetInstance<IScriptHelper>());

         InitializeComponent();
         DataContextChanged += OnDataContextChanged;
      }

      private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         // A null DataContext returns early, leaving the previous view model and its
         // PropertyChanged handler attached.
         if (e.NewValue == null)
            return;

         // Detaches the previous view model before replacing it, so its property changes no longer
         // drive scripts.
         UnsubscribeFromViewModelEvents();

         // The DataContext must be an AudioVideoSelectionViewModel; any other non-null type makes
         // this cast throw.
         viewModel = (AudioVideoSelectionViewModel)e.NewValue;
         // The handler is removed before being added, so it runs once per navigation.
         webView.NavigationCompleted -= WebView_NavigationCompleted;
         webView.NavigationCompleted += WebView_NavigationCompleted;

         InitializeWebView();
      }

      private async void InitializeWebView()
      {
         if (webViewInitializationStarted)
         {
            // A pending initialization attaches the current view model itself once it completes.
            if (webView.CoreWebView2 != null)
            {
               viewModel.PropertyChanged += ViewModel_PropertyChanged;
               webView.Source = viewModel.SourceUrl;
            }
            return;
         }
         webViewInitializationStarted = true;
         // A null browser folder makes WebView2 use the installed runtime; the view model decides
         // where profile data is stored.
         var environment = await CoreWebView2Environment.CreateAsync(null, viewModel.UserDataFolder);
         await webView.EnsureCoreWebView2Async(environment);
         
         // The subscription comes after the core exists, so every script a property change
         // triggers has a CoreWebView2 to run in.
         viewModel.PropertyChanged += ViewModel_PropertyChanged;
         webView.Source = viewModel.SourceUrl;
         // Browser accelerator keys and the status bar are turned off so the page behaves like
         // embedded UI rather than a browser.
         webView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
         webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
         // These core handlers are attached only on this first-initialization path, so they are
         // added once per core.
         webView.CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;
         webView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
      }

      private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
      {
         string msgReceived = e.WebMessageAsJson;
         // An unparseable message logs an error, logs the raw text at debug level, and is dropped.
         if (!webMessageJsonParser.TryProcessMsg(msgReceived, out WebMessageObject outmsg))
         {
            viewModel?.Logging?.Error("Failed to process JSON message");
            viewModel?.Logging?.Debug($"Failed to process JSON message: '{msgReceived ?? "<NULL>"}'");
            return;
         }

         viewModel?.Logging?.Info($"Received JSON message: id='{outmsg.MsgId}'");
         viewModel?.Logging?.Debug($"Received JSON message: id='{outmsg.MsgId}' '{outmsg.ToJsonString()}'");

         // Error messages are only logged; visibility and devices are left unchanged.
         if (outmsg.MsgData is ErrorOTMessageData errorMsg)
         {
            viewModel?.Logging?.Error($"Received error JSON message: id='{outmsg.MsgId}' data='{errorMsg.ToLogString()}' ");
            return;
         }

         if (outmsg.MsgData is DeviceListMessageData deviceListMessage)
         {
            // An empty list hides the page and clears the view model's devices. It returns before
            // TrySetResult, so the navigation handler keeps awaiting.
            if (deviceListMessage == null || !deviceListMessage.Devices.Any())
            {
               webView.Visibility = Visibility.Hidden;
               viewModel.UpdateInputDevices(Enumerable.Empty<InputDevice>());
               return;
            }

            webView.Visibility = Visibility.Visible;
            viewModel.UpdateInputDevices(deviceListMessage.Devices);

            // This completes the wait started in WebView_NavigationCompleted; it is null if no
            // navigation is pending, and a second device list for the same navigation is ignored.
            availableCamerasCompletionSource?.TrySetResult(new List<string>());
         }
      }

      private async void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         switch (e.PropertyName)
         {
            // The when filters skip a selection whose DeviceId is null, so clearing a selection
            // sends no script.
            case nameof(viewModel.SelectedMicrophoneDevice) when viewModel.SelectedMicrophoneDevice?.DeviceId != null:
               await SelectAudioDevice();
               break;
            case nameof(viewModel.SelectedCameraDevice) when viewModel.SelectedCameraDevice?.DeviceId != null:
               await SelectVideoDevice();
               break;
            // A new URL navigates again, which raises NavigationCompleted and starts another video
            // check.
            case nameof(viewModel.SourceUrl):
               webView.Source = viewModel.SourceUrl;
               break;
            case nameof(viewModel.BlurBackground):
               await SetBlur();
               break;
         }
      }

      private void CoreWebView2_PermissionRequested(object sender, CoreWebView2PermissionRequestedEventArgs e)
      {
         // Every permission request, including camera and microphone access, is granted without
         // prompting.
         e.State = CoreWebView2PermissionState.Allow;
      }

      private async void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
      {
         if (e.IsSuccess)
         {
            // The source is created before the script runs, so a device list posted while the
            // script executes still completes it.
            availableCamerasCompletionSource = new TaskCompletionSource<List<string>>();
            await InitializeVideoCheck();
            // Resumes only once a non-empty device list arrives; the result is an empty list and
            // is not read.
            await availableCamerasCompletionSource.Task;
            availableCamerasCompletionSource = null;
         }
         else
         {
            // On failed navigation the page is hidden and the view model is told, and no video
            // check runs.
            webView.Visibility = Visibility.Hidden;
            viewModel.WebView2NavigationFailed();
         }
      }

      private async Task InitializeVideoCheck()
      {
         // Passes the current blur setting so the first preview already matches it.
         var script = scriptHelper.Value.CreateInitializeVideoCheck(viewModel.BlurBackground);
         await webView.CoreWebView2.ExecuteScriptAsync(script);
      }

      private async Task SelectAudioDevice()
      {
         var script = scriptHelper.Value.CreateSelectAudioDevice(viewModel.SelectedMicrophoneDevice?.DeviceId);
         await webView.CoreWebView2.ExecuteScriptAsync(script);
      }

      private async Task SelectVideoDevice()
      {
         var script = scriptHelper.Value.CreateSelectVideoDevice(viewModel.SelectedCameraDevice?.DeviceId);
         await webView.CoreWebView2.ExecuteScriptAsync(script);
      }

      private async Task SetBlur()
      {
         var script = scriptHelper.Value.CreateApplyBlur(viewModel.BlurBackground);
         await webView.CoreWebView2.ExecuteScriptAsync(script);
      }

      private void UnsubscribeFromViewModelEvents()
      {
         if (viewModel != null)
         {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
         }
      }

      public void Dispose()
      {
         // Only the view model's PropertyChanged handler is detached here.
         UnsubscribeFromViewModelEvents();
      }
   }
}
