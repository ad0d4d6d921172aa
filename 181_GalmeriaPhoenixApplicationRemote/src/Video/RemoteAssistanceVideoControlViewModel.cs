/*
 * Drives the embedded video-call view by pointing it at a page under the cloud address and then
 * talking to it only through events the view handles: start, reload, and toggle audio, video or
 * blur. Init asks the remote assistance manager for call credentials. The reply arrives later on
 * the event bus, is cached, and raises StartSessionRequested with the persisted device, blur, mute
 * and camera choices. The isSessionInitialized flag gates the refresh command, and each change to
 * it publishes an event so views re-query which commands can run.
 */
using System;
using System.Diagnostics;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Video;
using ConnectionStatus = Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConnectionStatus;

[Export(typeof(RemoteAssistanceVideoControlViewModel), IsSingleton = false)]
public sealed class RemoteAssistanceVideoControlViewModel : NewUiThreadViewModelBase, ILoggable
{
    /// <summary>
    /// Starts at NotStarted so that the first Connected report does not reload the view. Only a
    /// later reconnection does, for example a status other than Connected or NotStarted followed by
    /// Connected.
    /// </summary>
    private ConnectionStatus previousStatus = ConnectionStatus.NotStarted;
    private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
    private readonly Lazy<INotificationService> notificationService;
    private readonly Lazy<IRemoteAssistanceManager> raManager;
    private readonly Lazy<IAvMediaSelection> avMediaSelection;
    private readonly Lazy<IRemoteAssistanceFittingSessionIdProvider> fittingSessionProvider;
    private readonly Lazy<IPhoenixApplicationSettings> phoenixApplicationSettings;
    private readonly Lazy<ILogging<RemoteAssistanceVideoControlViewModel>> logging;

    /// <summary>
    /// Logging utility
    /// </summary>
    public ILogging Logging => logging?.Value;

    /// <summary>
    /// Common Application Data path
    /// </summary>
    public string UserDataFolder => phoenixApplicationSettings.Value.LookupValue("CommonApplicationData");

    /// <summary>
    /// Filled by the first successful video-call data reply. Nothing in this class resets it, so
    /// later Init calls start the session directly instead of requesting new data.
    /// </summary>
    private OpenTokVideoCallCredentials credentials;
    /// <summary>
    /// Read by CanRefreshSession; change it only through SetSessionInitialized so the can-execute
    /// event is published.
    /// </summary>
    private bool isSessionInitialized = false;

    [ImportingConstructor]
    public RemoteAssistanceVideoControlViewModel(IViewModelSupport viewModelSupport, 
        Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
        Lazy<INotificationService> notificationService,
        Lazy<IRemoteAssistanceManager> raManager,
        Lazy<IAvMediaSelection> avMediaSelection,
        Lazy<IRemoteAssistanceFittingSessionIdProvider> fittingSessionProvider,
        Lazy<IPhoenixApplicationSettings> phoenixApplicationSettings,
        [Instance(IsOptional = true)] Lazy<ILogging<RemoteAssistanceVideoControlViewModel>> logging = null)
        : base(viewModelSupport)
    {
        this.remoteAssistanceStatus = remoteAssistanceStatus;
        this.notificationService = notificationService;
        this.raManager = raManager;
        this.fittingSessionProvider = fittingSessionProvider;
        this.phoenixApplicationSettings = phoenixApplicationSettings;
        this.avMediaSelection = avMediaSelection;
        this.logging = logging;
    }

    #region Events
    public event EventHandler ReloadRequested;
    public event EventHandler<StartSessionRequestedEventArgs> StartSessionRequested;
    public event EventHandler ToggleAudioRequested;
    public event EventHandler ToggleVideoRequested;
    public event EventHandler<ToggleBlurRequestedEventArgs> ToggleBlurRequested;
    #endregion

    #region ViewModel Data
    public UIDataItem ErrorMessage { get; } = new UIDataItem();

    public Uri SourceUrl
    {
        get => GetBackingValue<Uri>();
        private set => SetBackingValue(value);
    }
    #endregion

    #region Commands
    public IUICommand OpenUrlCommand { get; private set; }
    #endregion

    #region Initialization

    /// <inheritdoc cref="IInitializable.Initialize" />
    public override void Initialize()
    {
        base.Initialize();

        // The page URL is built by plain string concatenation. A cloud address that ends with "/"
        // therefore yields a doubled slash before "videocontrol".
        var UIBaseUri = raManager.Value.GetCloudAddress();
        SourceUrl = new Uri(UIBaseUri + "/videocontrol/OpenTokJS/AudioVideoConnection.html");

        // The audio, video and blur toggles always report that they can run. Refresh uses
        // CanRefreshSession, so it is enabled only while the session is initialized.
        RegisterCommand(new PhoenixCommand(ToggleAudio, CanToggleAudioVideo) { Id = "RemoteAssistance.ToggleAudio" });
        RegisterCommand(new PhoenixCommand(ToggleVideo, CanToggleAudioVideo) { Id = "RemoteAssistance.ToggleVideo" });
        RegisterCommand(new PhoenixCommand(ToggleBlur, CanToggleAudioVideo) { Id = "RemoteAssistance.ToggleBlur" });
        RegisterCommand(new PhoenixCommand(RefreshSession, CanRefreshSession, CanRefreshSession) { Id = "RemoteAssistance.RefreshSession" });
        OpenUrlCommand = new UICommand(OpenUrl) { Id = "VideoControl.OpenUrl" };
        // Published once the commands are registered, so listening views re-evaluate their
        // can-execute state.
        PublishEvent(new OpenTokCanToggleAudioVideoChangedEvent());
    }

    /// <summary>
    /// Resets audio and video and starts the video session
    /// </summary>
    public void Init()
    {
        // Both audio and video are reset before any start request so the view does not carry
        // toggle state over from an earlier session.
        PublishEvent(new OpenTokAudioVideoResetEvent { ResetAudio = true, ResetVideo = true });
        ClearError();

        var fittingSessionId = fittingSessionProvider.Value.FittingSessionId;
        if (credentials is null)
        {
            // The answer comes back asynchronously through
            // RemoteAssistanceVideoCallDataAvailableEvent, which raises the start request once
            // credentials arrive.
            raManager.Value.RequestVideoCallData(fittingSessionId);
        }
        else
        {
            RaiseStartSessionRequested(credentials, avMediaSelection.Value.SelectedMicrophoneName, avMediaSelection.Value.SelectedCameraName, ShouldBlur());
        }

        // Set on both branches immediately, so refresh is enabled even while credentials are still
        // pending. RefreshSession still does nothing until credentials exist.
        SetSessionInitialized(true);
    }

    /// <summary>
    /// Subscribe to events over the event bus
    /// </summary>
    protected override void SubscribeToEvents()
    {
        SubscribeToEvent<RemoteAssistanceVideoCallDataAvailableEvent>(OnRemoteAssistanceVideoCallDataAvailable);
        SubscribeToEvent<RemoteAssistancePartnerConnectionStatusChangedEvent>(OnRemoteAssistancePartnerConnectionStatusChanged);
        SubscribeToEvent<RemoteAssistanceConnectionChangedEvent>(OnRemoteAssistanceConnectionChanged);
    }

    /// <summary>
    /// Method for unsubscribing from the event bus
    /// </summary>
    protected override void UnsubscribeFromEvents()
    {
        UnsubscribeFromEvent<RemoteAssistanceVideoCallDataAvailableEvent>(OnRemoteAssistanceVideoCallDataAvailable);
        UnsubscribeFromEvent<RemoteAssistancePartnerConnectionStatusChangedEvent>(OnRemoteAssistancePartnerConnectionStatusChanged);
        UnsubscribeFromEvent<RemoteAssistanceConnectionChangedEvent>(OnRemoteAssistanceConnectionChanged);
    }
    #endregion

    #region Event Handling
    private void OnRemoteAssistanceConnectionChanged(RemoteAssistanceConnectionChangedEvent e)
    {
        // Losing the remote assistance connection asks the view to reload; other connection states
        // are ignored.
        if (e.Status.Status == RemoteAssistanceConnectionStatus.NotConnected)
        {
            RaiseReloadRequested();
        }
    }

    private void OnRemoteAssistancePartnerConnectionStatusChanged(RemoteAssistancePartnerConnectionStatusChangedEvent e)
    {
        ConnectionStatus partnerStatus = e.Info.PartnerStatus;
        // With previousStatus NotStarted and an incoming Connected, nothing happens. With a
        // previousStatus of any other non-Connected value and an incoming Connected, refresh is
        // disabled and the view reloads.
        if (partnerStatus == ConnectionStatus.Connected && previousStatus != ConnectionStatus.Connected && previousStatus != ConnectionStatus.NotStarted)
        {
            SetSessionInitialized(false);
            RaiseReloadRequested();
        }
        // Updated on every event so the next transition is judged against the latest status.
        previousStatus = partnerStatus;
    }

    private void OnRemoteAssistanceVideoCallDataAvailable(RemoteAssistanceVideoCallDataAvailableEvent e)
    {
        if (e.Result.Error)
        {
            // The warning is shown only while remote assistance is not off. In either case the
            // cached credentials stay as they were and no session is started.
            if (!remoteAssistanceStatus.Value.IsOff)
            {
                notificationService.Value.RequestNotification(null, "String.Ra.Communicator.ConnectionIssue.Video", Severity.Warning);
            }

            return;
        }

        credentials = e.Result;
        // Device names, blur, mute and camera-off are read from the persisted selection at this
        // moment, not from when Init ran.
        RaiseStartSessionRequested(credentials, avMediaSelection.Value.SelectedMicrophoneName, avMediaSelection.Value.SelectedCameraName, ShouldBlur());
    }
    #endregion

    #region Commands Implementation

    private void ToggleAudio(object o)
    {
        // The event carries no value, so the view flips its own audio state. The persisted flag is
        // flipped too, so the next start request passes the matching mute state.
        RaiseToggleAudioRequested();
        avMediaSelection.Value.IsMicrophoneMuted = !avMediaSelection.Value.IsMicrophoneMuted;
    }

    private void ToggleVideo(object o)
    {
        RaiseToggleVideoRequested();
        avMediaSelection.Value.IsCameraDisabled = !avMediaSelection.Value.IsCameraDisabled;
    }

    private void ToggleBlur(object o)
    {
        // Blur sends the new value explicitly: stored false becomes true, and the event is raised
        // with true.
        var value = avMediaSelection.Value.VideoBackgroundBlurEnabled;
        avMediaSelection.Value.VideoBackgroundBlurEnabled = !value;

        RaiseToggleBlurRequested(!value);
    }

    private bool CanToggleAudioVideo(object parameter)
    {
        return true;
    }

    private bool CanRefreshSession(object parameter)
    {
        return isSessionInitialized;
    }

    /// <summary>
    /// The refresh command can run only while the session is initialized; the views offering the
    /// audio, video and refresh buttons are told each time that changes.
    /// </summary>
    private void SetSessionInitialized(bool value)
    {
        isSessionInitialized = value;
        PublishEvent(new OpenTokCanToggleAudioVideoChangedEvent());
    }

    /// <summary>
    /// Acts only when the command parameter is a boxed bool true and credentials are cached. A
    /// null, false or string "true" parameter does nothing. On action it disables refresh until the
    /// next Init and asks the view to reload.
    /// </summary>
    private void RefreshSession(object shouldSendRestartSession)
    {
        if (shouldSendRestartSession is bool toSendRestartSession && toSendRestartSession && credentials is not null)
        {
            SetSessionInitialized(false);
            RaiseReloadRequested();
        }
    }

    private void OpenUrl()
    {
        // Opens the Windows microphone privacy settings page. UseShellExecute is needed so the
        // ms-settings URI is handed to the shell rather than run as an executable.
        Process.Start(new ProcessStartInfo
        {
            FileName = "ms-settings:privacy-microphone",
            UseShellExecute = true
        });
    }

    private void SetError(string labelKey, string descriptionKey)
    {
        ErrorMessage.LabelKey = labelKey;
        ErrorMessage.DescriptionKey = descriptionKey;
    }

    private void ClearError()
    {
        // Null label and description keys mark the error item as empty.
        SetError(null, null);
    }
    #endregion

    #region Notification Methods

    private void RaiseReloadRequested()
    {
        ReloadRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Callers in this class pass the selected microphone and camera names as the two device
    /// arguments. The camera-disabled flag is passed before the microphone-muted flag, matching the
    /// order of the event args constructor.
    /// </summary>
    private void RaiseStartSessionRequested(OpenTokVideoCallCredentials videoCallCredentials, string audioDeviceId, string cameraDeviceId, bool blurBackground) 
    {
        StartSessionRequested?.Invoke(this, new StartSessionRequestedEventArgs(
            videoCallCredentials, 
            audioDeviceId, 
            cameraDeviceId, 
            blurBackground, 
            avMediaSelection.Value.IsCameraDisabled, 
            avMediaSelection.Value.IsMicrophoneMuted));
    }

    private void RaiseToggleVideoRequested() 
    {
        ToggleVideoRequested?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseToggleBlurRequested(bool blurBackground) 
    {
        ToggleBlurRequested?.Invoke(this, new ToggleBlurRequestedEventArgs(blurBackground));
    }

    private void RaiseToggleAudioRequested() 
    {
        ToggleAudioRequested?.Invoke(this, EventArgs.Empty);
    }

    private bool ShouldBlur()
    {
        // Reads the persisted preference each time, so a blur toggle made before a session starts
        // is honored.
        return avMediaSelection.Value.VideoBackgroundBlurEnabled;
    }
    #endregion
}

/// <summary>
/// Immutable snapshot of everything the view needs to start a video session.
/// </summary>
public class StartSessionRequestedEventArgs : EventArgs
{
    public OpenTokVideoCallCredentials VideoCallCredentials { get; }
    public string AudioDeviceId { get; }
    public string CameraDeviceId { get; }
    public bool BlurBackground { get; }
    public bool MuteMicrophone { get; }
    public bool DisableCamera { get; }

    /// <summary>
    /// The parameter order puts disableCamera before muteMicrophone, the reverse of the property
    /// order, so callers must follow the parameter list.
    /// </summary>
    public StartSessionRequestedEventArgs(OpenTokVideoCallCredentials videoCallCredentials, 
        string audioDeviceId, 
        string cameraDeviceId, 
        bool blurBackground, 
        bool disableCamera,
        bool muteMicrophone)
    {
        VideoCallCredentials = videoCallCredentials;
        AudioDeviceId = audioDeviceId;
        CameraDeviceId = cameraDeviceId;
        BlurBackground = blurBackground;
        MuteMicrophone = muteMicrophone;
        DisableCamera = disableCamera;
    }
}

/// <summary>
/// Carries the blur state the view should switch to, already inverted from the stored value.
/// </summary>
public class ToggleBlurRequestedEventArgs : EventArgs
{
    public bool BlurBackground { get; }

    public ToggleBlurRequestedEventArgs(bool blurBackground)
    {
        BlurBackground = blurBackground;
    }
}
