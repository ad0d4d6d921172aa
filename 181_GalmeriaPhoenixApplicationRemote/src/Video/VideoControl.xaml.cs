/*
 * Hosts a WebView2 page for the video call and turns view-model requests into scripts that run in
 * that page. Each non-null DataContext replaces the view-model subscriptions, re-hooks
 * NavigationCompleted and runs InitializeWebView, which creates the WebView2 environment once and
 * then sets Source from the view model. Start-session, audio, video and blur requests become
 * scripts from IScriptHelper, run through ExecuteScriptAsync, while messages posted by the page
 * are parsed and logged. Each completed navigation shows or hides the view and calls the view
 * model's Init, and Dispose detaches the view-model events.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Microsoft.Web.WebView2.Core;
using Galmeria.Phoenix.Application.ApplicationCore;
using System.ComponentModel;
using System.Windows.Media.Animation;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Video;

public sealed partial class VideoControl : PhoenixViewBase, IDisposable
{
    /// <summary>
    /// Replaced on each non-null DataContext change.
    /// </summary>
    private RemoteAssistanceVideoControlViewModel viewModel;
    private readonly WebMessageJsonParser webMessageJsonParser;
    private readonly Lazy<IScriptHelper> scriptHelper;
    private readonly IPerformanceEventLogging performanceEventLogging;
    /// <summary>
    /// Shared creation task, so later DataContext changes await the same environment instead of
    /// creating another.
    /// </summary>
    private Task webViewInitTask;

    public VideoControl()
    {
        performanceEventLogging = this.PerformanceLogger();

        webMessageJsonParser = new WebMessageJsonParser();
        // Resolved through the service locator on the first script that is built.
        scriptHelper = new Lazy<IScriptHelper>(() => ServiceLocator.Current.GetInstance<IScriptHelper>());

        InitializeComponent();

        this.DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A null DataContext is ignored, so the previous view model and its handlers stay
        // attached.
        if (e.NewValue is null)
        {
            return;
        }

        // Old subscriptions are removed first so a replaced view model no longer drives this
        // control.
        UnsubscribeFromViewModelEvents();

        viewModel = (RemoteAssistanceVideoControlViewModel)e.NewValue;

        viewModel.ReloadRequested += ViewModel_ReloadRequested;
        viewModel.StartSessionRequested += ViewModel_StartSessionRequested;
        viewModel.ToggleAudioRequested += ViewModel_ToggleAudioRequested;
        viewModel.ToggleVideoRequested += ViewModel_ToggleVideoRequested;
        viewModel.ToggleBlurRequested += ViewModel_ToggleBlurRequested;

        // This handler is removed before being added, so only one call to Init runs per navigation.
        PublisherWebView.NavigationCompleted -= WebView_NavigationCompleted;
        PublisherWebView.NavigationCompleted += WebView_NavigationCompleted;

        InitializeWebView();
    }

    /// <summary>
    /// Async void lets the event handler await the script call.
    /// </summary>
    private async void ViewModel_ToggleVideoRequested(object sender, EventArgs e)
    {
        await ToggleVideo();
    }

    private async void ViewModel_ToggleBlurRequested(object sender, ToggleBlurRequestedEventArgs e)
    {
        await ToggleBlur(e.BlurBackground);
    }

    private async void ViewModel_ToggleAudioRequested(object sender, EventArgs e)
    {
        await ToggleAudio();
    }

    private void ViewModel_ReloadRequested(object sender, EventArgs args)
    {
        try
        {
            PublisherWebView.Reload();
        }
        catch (Exception ex)
        {
            // Reload failures are logged and not rethrown.
            viewModel?.Logging.Error("Failed to reload web page.", ex);
        }
    }

    private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
        var message = e.WebMessageAsJson;
        // On a parse failure, the Error entry has no content; the raw message, or "<NULL>", is
        // logged only at Debug level.
        if (!webMessageJsonParser.TryProcessMsg(message, out var webMsgObject))
        {
            viewModel?.Logging?.Error("Failed to process JSON message");
            viewModel?.Logging?.Debug("Failed to process JSON message: '" + (message ?? "<NULL>") + "'");
            return;
        }

        viewModel?.Logging?.Info("Received JSON message: id='" + webMsgObject.MsgId + "'");
        viewModel?.Logging?.Debug($"Received JSON message: id='{webMsgObject.MsgId}' data='{webMsgObject.ToJsonString()}'");

        // Error payloads are logged again at Error level; no other message handling happens here.
        if (webMsgObject.MsgData is ErrorOTMessageData msgData)
        {
            viewModel?.Logging?.Error($"Received error JSON message: id='{webMsgObject.MsgId}' data='{msgData.ToLogString()}' ");
        }
    }
    private async void ViewModel_StartSessionRequested(object sender, StartSessionRequestedEventArgs e)
    {
        await StartSession(e.VideoCallCredentials, e.AudioDeviceId, e.CameraDeviceId, e.BlurBackground, e.DisableCamera, e.MuteMicrophone);
    }

    /// <summary>
    /// The WebView2 environment uses the view model's user data folder, so browser profile data is
    /// kept per that folder; the environment is created only on the first DataContext change.
    /// </summary>
    private async void InitializeWebView()
    {
        // Only the first call creates the environment; later calls reuse the stored task.
        bool firstInit = webViewInitTask == null;
        if (firstInit)
        {
            webViewInitTask = CreateCoreWebView2Async();
        }
        // Awaited on every call, so a later call also waits until the first creation has finished.
        await webViewInitTask;

        // Remove-then-add keeps exactly one PropertyChanged subscription on the current view
        // model.
        viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;

        this.PublisherWebView.Source = this.viewModel.SourceUrl;
        // Settings and CoreWebView2 handlers are set once because the CoreWebView2 object lives on
        // across DataContext changes.
        if (firstInit)
        {
            this.PublisherWebView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
            this.PublisherWebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
            this.PublisherWebView.CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;
            this.PublisherWebView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
        }
    }

    private async Task CreateCoreWebView2Async()
    {
        // The user data folder is read from the view model attached at first init; later view
        // models do not change it.
        var environment = await CoreWebView2Environment.CreateAsync(null, viewModel.UserDataFolder, null);
        await PublisherWebView.EnsureCoreWebView2Async(environment);
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(RemoteAssistanceVideoControlViewModel.SourceUrl))
        {
            this.PublisherWebView.Source = this.viewModel.SourceUrl;
        }
    }

    private void CoreWebView2_PermissionRequested(object sender, CoreWebView2PermissionRequestedEventArgs e)
    {
        // Every permission request from the page is granted without a prompt.
        e.State = CoreWebView2PermissionState.Allow;
    }

    private async Task StartSession(OpenTokVideoCallCredentials callData, string audioDeviceId, string cameraDeviceId, bool blurBackground, bool disableCamera, bool muteMicrophone)
    {
        // Camera and microphone flags are passed negated, so disableCamera = true passes false and
        // muteMicrophone = false passes true.
        var script = scriptHelper.Value.CreateStartSession(callData.ApiKey, callData.SessionId, callData.Token, audioDeviceId, cameraDeviceId, blurBackground, !disableCamera, !muteMicrophone);

        try
        {
            await PublisherWebView.CoreWebView2.ExecuteScriptAsync(script);
        }
        catch (Exception ex)
        {
            // A failed start script is logged and the method continues.
            viewModel?.Logging?.Error("Failed to start remote video session.", ex);
        }

        // Runs after the try/catch, so the performance event is logged whether or not the script
        // succeeded.
        performanceEventLogging.LogEvent("WaitingRoomToStartSessionEnd");
    }

    private void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // A failed navigation hides the view, but Init still runs below.
        if (e.IsSuccess)
        {
            this.PublisherWebView.Visibility = Visibility.Visible;
        }
        else
        {
            this.PublisherWebView.Visibility = Visibility.Hidden;
        }

        // Runs after every completed navigation, including reloads.
        this.viewModel.Init();
    }

    private async Task ToggleAudio()
    {
        await PublisherWebView.CoreWebView2.ExecuteScriptAsync(this.scriptHelper.Value.CreateToggleAudio());
    }

    private async Task ToggleVideo()
    {
        await PublisherWebView.CoreWebView2.ExecuteScriptAsync(this.scriptHelper.Value.CreateToggleVideo());
    }

    private async Task ToggleBlur(bool blurBackground)
    {
        await PublisherWebView.CoreWebView2.ExecuteScriptAsync(this.scriptHelper.Value.CreateApplyBlur(blurBackground));
    }

    private void UnsubscribeFromViewModelEvents()
    {
        if (viewModel != null)
        {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;

            viewModel.ReloadRequested -= ViewModel_ReloadRequested;
            viewModel.StartSessionRequested -= ViewModel_StartSessionRequested;
            viewModel.ToggleAudioRequested -= ViewModel_ToggleAudioRequested;
            viewModel.ToggleVideoRequested -= ViewModel_ToggleVideoRequested;
            viewModel.ToggleBlurRequested -= ViewModel_ToggleBlurRequested;
        }
    }

    /// <summary>
    /// Only the view-model events are detached; the WebView2 handlers stay attached.
    /// </summary>
    public void Dispose()
    {
        UnsubscribeFromViewModelEvents();
    }
}
