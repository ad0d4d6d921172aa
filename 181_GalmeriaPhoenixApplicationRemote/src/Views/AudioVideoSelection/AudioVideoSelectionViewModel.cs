namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.AudioVideoSelection
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs;
    using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
    using Galmeria.Phoenix.Application.RemoteAssistance.Video;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Provides a view model for the audio video selection view.
    /// </summary>
    [Export(typeof(AudioVideoSelectionViewModel))]
    public class AudioVideoSelectionViewModel : NewUiThreadViewModelBase, IRemoteAssistanceStateBasedViewModel, ILoggable
    {
        /// <summary>
        /// Stays false until the first device list arrives from the page, even an empty one, so
        /// Continue remains disabled until then.
        /// </summary>
        private bool inputDevicesMessageReceived = false;

        private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;

        private readonly Lazy<IAvMediaSelection> avMediaSelection;

        private readonly Lazy<IPhoenixApplicationSettings> phoenixApplicationSettings;

        private readonly Lazy<IRemoteAssistanceManager> remoteAssistanceManager;

        private readonly IPerformanceEventLogging performanceEventLogging;

        private readonly Lazy<ILogging<AudioVideoSelectionViewModel>> logging;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AudioVideoSelectionViewModel class.
        /// </summary>
        /// <param name="avMediaSelection"> A lazy of AV media selection. </param>
        /// <param name="remoteAssistanceStateController"> The remote assistance state controller. </param>
        /// <param name="phoenixApplicationSettings"> The phoenix application settings. </param>
        /// <param name="remoteAssistanceManager">The remote assistance manager.</param>
        /// <param name="performanceEventLogging">For logging performance events.</param>
        /// <param name="viewModelSupport">A set of common view model services.</param>
        /// <param name="logging">The logging (Optional).</param>
        [ImportingConstructor]
        public AudioVideoSelectionViewModel(
            Lazy<IAvMediaSelection> avMediaSelection,
            Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController,
            Lazy<IPhoenixApplicationSettings> phoenixApplicationSettings,
            Lazy<IRemoteAssistanceManager> remoteAssistanceManager,
            IPerformanceEventLogging performanceEventLogging,
            IViewModelSupport viewModelSupport,
            [Instance(IsOptional = true)]
            Lazy<ILogging<AudioVideoSelectionViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.avMediaSelection = avMediaSelection;
            this.remoteAssistanceStateController = remoteAssistanceStateController;
            this.phoenixApplicationSettings = phoenixApplicationSettings;
            this.remoteAssistanceManager = remoteAssistanceManager;
            this.performanceEventLogging = performanceEventLogging;
            this.logging = logging;
        }
        #endregion

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.BlurBackground = this.avMediaSelection.Value.VideoBackgroundBlurEnabled;
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.PropertyChanged += this.OnPropertyChanged;
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.PropertyChanged -= this.OnPropertyChanged;
        }

        private string MissingCameraText => this.GetLocalizedString("String.Ra.Communicator.AudioVideoSelection.SelectCamera");

        private string MissingMicrophoneText => this.GetLocalizedString("String.Ra.Communicator.AudioVideoSelection.SelectMicrophone");

        #region ILoggable Implementation

        /// <summary>
        /// Gets the logging.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        #endregion

        #region Command Properties

        /// <summary>
        /// Command to execute when the continue button is clicked
        /// </summary>
        public IUICommand ContinueCommand { get; set; }

        /// <summary>
        /// Command to execute when the back button is clicked
        /// </summary>
        public IUICommand BackCommand { get; set; }

        /// <summary>
        /// Refresh the camera view
        /// </summary>
        public IUICommand RefreshCameraViewCommand { get; set; }

        /// <summary>
        /// Set the blur background in the video
        /// </summary>
        public IUICommand BlurSettingCommand { get; set; }

        /// <summary>
        /// Gets or sets the list of available microphone devices.
        /// </summary>
        public ReadOnlyCollection<InputDevice> MicrophoneDevices
        {
            // Setting this property also recomputes IsMicrophoneNotAvailable and the selected
            // microphone through GetMicrophoneDevices, so assigning a list always refreshes the
            // selection and the availability text.
            get => this.GetBackingValue<ReadOnlyCollection<InputDevice>>();
            set
            {
                this.SetBackingValue(value);
                // The returned list is discarded here; only the side effects on the flags and on
                // SelectedMicrophoneDevice take effect.
                this.GetMicrophoneDevices();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the device has a camera.
        /// </summary>
        public bool IsCameraNotAvailable
        {
            get => this.GetBackingValue<bool>();
            set
            {
                this.SetBackingValue(value);
                // Both availability setters recompute the combined flag, so it follows whichever
                // of the two was set last, and the combined setter then rebuilds the message text.
                this.IsMicrophoneOrCameraNotAvailable = this.IsCameraNotAvailable ||
                                                      this.IsMicrophoneNotAvailable;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the loading spinner should be displayed.
        /// </summary>
        public bool IsLoadingIndicatorVisible
        {
            get => this.GetBackingValue<bool>();
            set => this.SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the device has a microphone.
        /// </summary>
        public bool IsMicrophoneNotAvailable
        {
            get => this.GetBackingValue<bool>();
            set
            {
                this.SetBackingValue(value);
                this.IsMicrophoneOrCameraNotAvailable = this.IsCameraNotAvailable ||
                                                        this.IsMicrophoneNotAvailable;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not a microphone or camera is available.
        /// </summary>
        public bool IsMicrophoneOrCameraNotAvailable
        {
            get => this.GetBackingValue<bool>();
            set
            {
                this.SetBackingValue(value);
                // The text is rebuilt even when the flag value is unchanged, because each of the
                // two single flags may have changed on its own.
                this.MicrophoneCameraAvailabilityText = this.GetMicrophoneCameraAvailabilityText();
            }
        }

        /// <summary>
        /// Gets or sets the text to display when a microphone or camera is unavailable.
        /// </summary>
        public string MicrophoneCameraAvailabilityText
        {
            get => this.GetBackingValue<string>();
            set => this.SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the list of available camera devices.
        /// </summary>
        public ReadOnlyCollection<InputDevice> CameraDevices
        {
            get => this.GetBackingValue<ReadOnlyCollection<InputDevice>>();
            set
            {
                this.SetBackingValue(value);
                // The list returned by GetCameraDevices is discarded; only the flags and
                // SelectedCameraDevice it updates take effect.
                this.GetCameraDevices();
            }
        }

        /// <summary>
        /// Gets or sets the selected camera device.
        /// </summary>
        public InputDevice SelectedCameraDevice
        {
            get => this.GetBackingValue<InputDevice>();
            set => this.SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the selected microphone device.
        /// </summary>
        public InputDevice SelectedMicrophoneDevice
        {
            get => this.GetBackingValue<InputDevice>();
            set => this.SetBackingValue(value);
        }

        /// <summary>
        /// Gets the file path to the user application data shared between different users.
        /// </summary>
        public string UserDataFolder => this.phoenixApplicationSettings.Value.LookupValue("CommonApplicationData");

        /// <summary>
        /// Gets the source URL used by the WebView2 control.
        /// </summary>
        public Uri SourceUrl
        {
            get => this.GetBackingValue<Uri>();
            private set => this.SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to activate the camera's blur background.
        /// </summary>
        public bool BlurBackground
        {
            get => this.GetBackingValue<bool>();
            set => this.SetBackingValue(value);
        }
        #endregion

        #region Command Methods

        /// <summary>
        /// Adds the commands.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            // Continue is enabled only after UpdateInputDevices has run at least once; the
            // placeholders then give the selections a non-null value.
            this.ContinueCommand = new UICommand(
                this.Continue,
                () => this.inputDevicesMessageReceived)
            {
                Id = "RemoteAssistanceCommunicator.AudioVideoSelectionContinue",
                LabelKey = "String.Ra.Communicator.TinnitusAcknowledgement.ContinueButtonText"
            };

            this.BackCommand = new UICommand(
                this.Close,
                () => true)
            {
                Id = "RemoteAssistanceCommunicator.AudioVideoSelectionBack",
                LabelKey = "String.Ra.Communicator.TinnitusAcknowledgement.BackButtonText"
            };

            this.BlurSettingCommand =
                new UICommand(
                    this.SetBlur,
                    this.CanSetBlur)
                {
                    Id = "RemoteAssistanceCommunicator.AudioVideoSelectionBlur",
                    LabelKey = "String.Ra.Communicator.WaitingRoomView.BlurBackground"
                };
        }

        /// <summary>
        /// Called when [message back command].
        /// </summary>
        private void Close()
        {
            this.remoteAssistanceStateController.Value.TurnOff();
        }

        private void Continue()
        {
            // A placeholder device has a null DeviceId, so when no camera or microphone exists a
            // null name is saved.
            this.avMediaSelection.Value.SelectedCameraName = this.SelectedCameraDevice.DeviceId;
            this.avMediaSelection.Value.SelectedMicrophoneName = this.SelectedMicrophoneDevice.DeviceId;

            this.remoteAssistanceStateController.Value.SaveAudioVideoSelection();
        }

        private void SetBlur()
        {
            this.avMediaSelection.Value.VideoBackgroundBlurEnabled = this.BlurBackground;
        }

        private bool CanSetBlur()
        {
            // Blur needs a real camera, and the command is refreshed when camera availability
            // changes, from OnPropertyChanged.
            return !this.IsBusy() && !this.IsCameraNotAvailable;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.IsCameraNotAvailable))
            {
                // The null check is needed because availability can change before AddCommands has
                // created the command.
                this.BlurSettingCommand?.Refresh();
            }
        }

        private string GetMicrophoneCameraAvailabilityText()
        {
            if (this.IsMicrophoneNotAvailable && this.IsCameraNotAvailable)
            {
                return this.GetLocalizedString("String.Ra.Communicator.AudioVideoSelection.MissingCameraAndMicrophone");
            }

            if (this.IsCameraNotAvailable)
            {
                return this.GetLocalizedString("String.Ra.Communicator.AudioVideoSelection.MissingCamera");
            }

            if (this.IsMicrophoneNotAvailable)
            {
                return this.GetLocalizedString("String.Ra.Communicator.AudioVideoSelection.MissingMicrophone");
            }

            return string.Empty;
        }

        #endregion

        #region IRemoteAssistanceStateBasedViewModel Implementation

        /// <summary>
        /// Initializes the specified state.
        /// </summary>
        /// <param name="state">The state.</param>
        public override void Initialize(object state)
        {
            base.Initialize(state);

            // The page is loaded from the cloud address, so the device list reaches this view
            // model only after WebView2 finishes navigating.
            string cloudAddress = this.remoteAssistanceManager.Value.GetCloudAddress();

            this.SourceUrl = new Uri($"{cloudAddress}/videocontrol/OpenTokJS/AudioVideoSelection.html");

            this.SetState((RemoteAssistanceStateBase)state);
        }

        private ReadOnlyCollection<InputDevice> GetCameraDevices()
        {
            // A list whose entries all have a null DeviceId, such as a list holding only
            // placeholders, counts as no camera.
            this.IsCameraNotAvailable = this.CameraDevices == null ||
                                        !this.CameraDevices.Where(d => d.DeviceId != null).Any();

            this.InitializeSelectedCameraIfItsAvailable();

            return this.IsCameraNotAvailable
                ? new List<InputDevice> { this.SelectedCameraDevice }.AsReadOnly()
                : this.CameraDevices;
        }

        private void InitializeSelectedCameraIfItsAvailable()
        {
            // A placeholder is set only when no camera exists; a real camera that is already
            // selected is kept.
            if ((this.SelectedCameraDevice == null || this.SelectedCameraDevice.DeviceId == null)
                && !this.IsCameraNotAvailable)
            {
                // Get the avMediaSelection previously saved in the model instance.
                if (this.avMediaSelection != null && this.CameraDevices.Select(x => x.DeviceId)
                        .Contains(this.avMediaSelection.Value.SelectedCameraName))
                {
                    this.SelectedCameraDevice = this.CameraDevices.First(s =>
                        s.DeviceId == this.avMediaSelection.Value.SelectedCameraName);
                }
                else
                {
                    this.SelectedCameraDevice = this.CameraDevices.First();
                }
            }
            else if (this.IsCameraNotAvailable)
            {
                this.SelectedCameraDevice = new InputDevice
                {
                    Label = this.MissingCameraText,
                    Kind = InputDeviceTypeEnum.VideoInput
                };
            }
        }

        private ReadOnlyCollection<InputDevice> GetMicrophoneDevices()
        {
            // Microphone detection is as simple as checking whether our list of input device is empty

            this.IsMicrophoneNotAvailable =
                this.MicrophoneDevices == null ||
                !this.MicrophoneDevices.Where(d => d.DeviceId != null).Any();

            this.InitializeSelectedMicrophoneIfItsAvailable();

            return this.IsMicrophoneNotAvailable
                ? new List<InputDevice> { this.SelectedMicrophoneDevice }.AsReadOnly()
                : this.MicrophoneDevices;
        }

        private void InitializeSelectedMicrophoneIfItsAvailable()
        {
            // Follows the same rule as the camera: when a real microphone is already selected, it
            // is kept.
            if ((this.SelectedMicrophoneDevice == null || this.SelectedMicrophoneDevice.DeviceId == null)
                && !this.IsMicrophoneNotAvailable)
            {
                // Get the avMediaSelection previously saved in the model instance.
                if (this.avMediaSelection != null && this.MicrophoneDevices.Select(x => x.DeviceId)
                        .Contains(this.avMediaSelection.Value.SelectedMicrophoneName))
                {
                    this.SelectedMicrophoneDevice = this.MicrophoneDevices.First(s =>
                        s.DeviceId == this.avMediaSelection.Value.SelectedMicrophoneName);
                }
                else
                {
                    this.SelectedMicrophoneDevice = this.MicrophoneDevices.First();
                }
            }
            else if (this.IsMicrophoneNotAvailable)
            {
                this.SelectedMicrophoneDevice = new InputDevice
                {
                    Label = this.MissingMicrophoneText,
                    Kind = InputDeviceTypeEnum.AudioInput
                };
            }
        }

        /// <summary>
        /// Sets the state.
        /// </summary>
        /// <param name="state">The state.</param>
        public void SetState(RemoteAssistanceStateBase state)
        {
            // Each assignment runs the property setter, and that setter calls Get...Devices again.
            // Device detection therefore runs twice, once here and once in the setter.
            this.CameraDevices = this.GetCameraDevices();
            this.MicrophoneDevices = this.GetMicrophoneDevices();
        }

        /// <summary>
        /// Cleanups the after closing.
        /// </summary>
        public override void CleanupAfterClosing() => base.CleanupAfterClosing();

        #endregion

        /// <summary>
        /// Takes the input device list from the view and loads it into the appropriate ObservableCollection.
        /// </summary>
        /// <param name="inputDevices">The input device collection. Is not expected to be empty, but will handle
        /// gracefully, if for some reason, that is the case.</param>
        public void UpdateInputDevices(IEnumerable<InputDevice> inputDevices)
        {
            // Null or empty input still enables Continue, but it leaves the earlier lists and
            // selections unchanged.
            if (inputDevices == null || !inputDevices.Any())
            {
                this.InputDevicesMessageReceived();
                return;
            }

            // Devices are split only by Kind, so entries of any other kind are dropped. Assigning
            // the lists runs the setters, which may already change the selection before the Handle
            // methods run.
            this.MicrophoneDevices = new List<InputDevice>(
                    inputDevices.Where(d => d.Kind == InputDeviceTypeEnum.AudioInput)).
                AsReadOnly();

            this.CameraDevices = new List<InputDevice>(
                    inputDevices.Where(d => d.Kind == InputDeviceTypeEnum.VideoInput)).
                AsReadOnly();

            // Handle scenario where selected microphone device is not available anymore
            this.HandleSelectedMicrophoneDevice();

            // Handle scenario where selected camera device is not available anymore
            this.HandleSelectedCameraDevice();

            this.InputDevicesMessageReceived();
        }

        private void HandleSelectedMicrophoneDevice()
        {
            // An empty list is replaced by a one-item list that holds a placeholder. The setter
            // then sees a null DeviceId and marks the microphone unavailable.
            if (!this.MicrophoneDevices.Any())
            {
                this.SelectedMicrophoneDevice = new InputDevice()
                {
                    Label = this.GetLocalizedString("String.Ra.Communicator.AudioVideoSelection.MissingMicrophone"),
                    Kind = InputDeviceTypeEnum.AudioInput
                };

                this.MicrophoneDevices = new List<InputDevice>()
                {
                    this.SelectedMicrophoneDevice
                }.AsReadOnly();
            }
            else if (this.SelectedMicrophoneDevice == null
                     || this.MicrophoneDevices.FirstOrDefault(device =>
                         device.DeviceId == this.SelectedMicrophoneDevice.DeviceId) == null)
            {
                // The selection is matched by DeviceId, so a device that is still present keeps
                // its selection across updates.
                this.SelectedMicrophoneDevice = this.MicrophoneDevices.FirstOrDefault();
            }
        }

        private void HandleSelectedCameraDevice()
        {
            // Mirrors the microphone handling: the single placeholder entry also becomes the list
            // shown in the camera picker.
            if (!this.CameraDevices.Any())
            {
                this.SelectedCameraDevice = new InputDevice
                {
                    Label = this.GetLocalizedString("String.Ra.Communicator.AudioVideoSelection.MissingCamera"),
                    Kind = InputDeviceTypeEnum.VideoInput
                };

                this.CameraDevices = new List<InputDevice>() { this.SelectedCameraDevice }.AsReadOnly();
            }
            else if (this.SelectedCameraDevice == null || this.CameraDevices.FirstOrDefault(device =>
                    device.DeviceId == this.SelectedCameraDevice.DeviceId) == null)
            {
                this.SelectedCameraDevice = this.CameraDevices.FirstOrDefault();
            }

            this.performanceEventLogging.LogEvent("TinnitusToDeviceLoadedEnd");
        }

        private void InputDevicesMessageReceived()
        {
            // This is never reset, so after the first message Continue stays enabled for the life
            // of this view model.
            this.inputDevicesMessageReceived = true;
            this.ContinueCommand.Refresh();
        }

        /// <summary>
        /// Called after the WebView2 control navigation had completed but was marked as a error.
        /// </summary>
        public void WebView2NavigationFailed() => this.remoteAssistanceStateController.Value.WebView2NavigationFailed();
    }
}
