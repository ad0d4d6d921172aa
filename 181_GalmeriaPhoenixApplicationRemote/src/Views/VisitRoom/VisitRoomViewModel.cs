/*
 * Backs the remote-assistance visit room screen. It wraps shared application commands for audio,
 * video, blur, refresh, upload, connect and detect in view-level UI commands, keeps their enabled
 * state and tooltips current, and runs a text chat with the remote party. The commands are built
 * in AddCommands and must exist before SetState or any tooltip updater runs, because those read
 * the commands' IsChecked values. Most changes come from subscribed events: chat and delivery
 * events are filtered by the current fitting session id, programming-status events pull fresh
 * values from the status provider, and audio/video events re-evaluate command states. Outgoing
 * chat messages wait in a FIFO queue until a delivery event marks the oldest one delivered.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Prism.Regions;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.InstrumentStatuses;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.UploadState;
using Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging;
using Galmeria.Phoenix.Application.RemoteAssistance.Video;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.VisitRoom
{
    using System.Windows.Threading;

    /// <summary>
    /// On the audio, video and blur commands, IsChecked means the feature is currently off. That is
    /// why a checked command shows a "turn on" tooltip.
    /// </summary>
    [Export(typeof(VisitRoomViewModel), IsSingleton = false)]
    public class VisitRoomViewModel : NewUiThreadViewModelBase, IRemoteAssistanceStateBasedViewModel, IRemoteAssistanceRegionMemberLifetime, IRegionMemberLifetime
    {
        /// <summary>
        /// Each service is wrapped in Lazy, so it is resolved on the first .Value access rather
        /// than when the view model is constructed.
        /// </summary>
        private readonly Lazy<IRemoteAssistanceManager> raManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IKnowRemoteAssistanceHiStatuses> remoteAssistanceHiStatusesProvider;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly Lazy<IRemoteAssistanceUsageLogger> usageLogging;
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IAvMediaProvider> avMediaProvider;
        private readonly Lazy<IAvMediaSelection> avMediaSelection;
        /// <summary>
        /// Holds sent chat messages that are not yet confirmed, oldest first. Each delivery event
        /// for this session dequeues and marks exactly one of them, so confirmations are matched to
        /// messages by send order.
        /// </summary>
        private readonly ConcurrentQueue<ChatTextMessage> notDeliveredChatMessages;
        private ToggleChatCommand toggleChatCommand;
        /// <summary>
        /// Set while the refresh button is blocked after a refresh. CanRefreshVideo reads it, and
        /// the timer tick in BlockRefreshButtonForSomeTime clears it.
        /// </summary>
        private bool wasRefreshVideoButtonRecentlyClicked = false;
        private bool isSessionClosing;
        /// <summary>
        /// The refresh block lasts 0 h, 0 min, 10 s, i.e. ten seconds after each refresh.
        /// </summary>
        private static readonly TimeSpan RefreshVideoButtonClickInterval = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Bindings hold these tooltip objects, and the instances never change. The
        /// Update...Tooltip methods only swap their LabelKey.
        /// </summary>
        public UIDataItem VideoToggleTooltip { get; } = new UIDataItem();
        public UIDataItem BlurToggleTooltip { get; } = new UIDataItem();
        public UIDataItem AudioToggleTooltip { get; } = new UIDataItem();
        public UIDataItem ChatToggleTooltip { get; } = new UIDataItem();

        [ImportingConstructor]
        public VisitRoomViewModel(
            Lazy<IRemoteAssistanceManager> raManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IKnowRemoteAssistanceHiStatuses> remoteAssistanceHiStatusesProvider,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            Lazy<IRemoteAssistanceUsageLogger> usageLogging,
            Lazy<IViewController> viewController,
            Lazy<IAvMediaProvider> avMediaProvider,
            Lazy<IAvMediaSelection> avMediaSelection,
            IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            this.raManager = raManager;
            this.fittingSupport = fittingSupport;
            this.remoteAssistanceHiStatusesProvider = remoteAssistanceHiStatusesProvider;
            this.phoenixStringResolver = phoenixStringResolver;
            this.usageLogging = usageLogging;
            this.viewController = viewController;
            this.avMediaProvider = avMediaProvider;
            this.avMediaSelection = avMediaSelection;

            // The queue is concurrent, so enqueue and dequeue can happen from different threads
            // without extra locking.
            notDeliveredChatMessages = new ConcurrentQueue<ChatTextMessage>();
            AllChatMessages = new ObservableCollection<ChatTextMessage>();
            // Both sides start at NoChange until Initialize, or the first programming-state event,
            // copies the real values from the status provider.
            HearingInstrumentProgrammingState = new ObservableSideable<HearingInstrumentProgrammingState>(
                Phoenix.BusinessLogic.RemoteAssistanceManager.HearingInstrumentProgrammingState.NoChange,
                Phoenix.BusinessLogic.RemoteAssistanceManager.HearingInstrumentProgrammingState.NoChange);
            InstrumentsProgrammingNotification = InstrumentsProgrammingNotification.None;
            // This runs before AddCommands has created toggleChatCommand, which is why the
            // HasUnreadChatMessage setter null-checks it.
            HasUnreadChatMessage = false;
            ChatEnabled = false;
            // Under Prism's IRegionMemberLifetime, true keeps the view in its region after
            // deactivation. SetAlive can turn that off later.
            KeepAlive = true;
        }

        public IUICommand ToggleChatCommand => toggleChatCommand;

        public IUICommand ToggleVideoCommand { get; private set; }

        public IUICommand ToggleAudioCommand { get; private set; }

        public IUICommand ToggleBlurCommand { get; private set; }

        public IUICommand SendChatMessageCommand { get; private set; }

        public IUICommand RefreshVideoCommand { get; private set; }

        public IUICommand UploadCommand { get; private set; }

        public IUICommand ConnectCommand { get; private set; }
        
        public IUICommand DetectCommand { get; private set; }

        public bool ChatEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsCameraAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public ObservableSideable<HearingInstrumentProgrammingState> HearingInstrumentProgrammingState { get; private set; }

        public InstrumentsProgrammingNotification InstrumentsProgrammingNotification
        {
            get => GetBackingValue<InstrumentsProgrammingNotification>();
            // Setting the notification also re-evaluates Connect/Detect, because their
            // availability depends on this value being None.
            private set
            {
                SetBackingValue(value);
                RefreshDetectConnectCommands();
                // The banner shows for any value except None and Ready. For example, SessionEnding
                // shows it, while Ready hides it even though Connect/Detect still stay
                // unavailable.
                InstrumentsProgrammingNotificationVisibility = value != InstrumentsProgrammingNotification.None && value != InstrumentsProgrammingNotification.Ready;
            }
        }

        public bool InstrumentsProgrammingNotificationVisibility
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public ObservableCollection<ChatTextMessage> AllChatMessages
        {
            get => GetBackingValue<ObservableCollection<ChatTextMessage>>();
            private set => SetBackingValue(value);
        }

        public string ChatMessageText
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public bool IsVideoRefreshing
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool HasUnreadChatMessage
        {
            get => GetBackingValue<bool>();
            set
            {
                SetBackingValue(value);

                // The chat command may not exist yet when this runs from the constructor.
                // Otherwise the command's unread badge mirrors this flag.
                if (toggleChatCommand != null)
                {
                    toggleChatCommand.HasUnreadMessages = value;
                }
            }
        }

        public bool KeepAlive { get; private set; }

        /// <summary>
        /// Lets the owner decide whether the view may leave its region once deactivated.
        /// </summary>
        public void SetAlive(bool value)
        {
            KeepAlive = value;
        }

        public override void Initialize(object state)
        {
            base.Initialize(state);

            // Performs the same camera check and tooltip refresh that a later state change would.
            SetState((RemoteAssistanceStateBase)state);

            // Seeds the banner and the left/right programming state from the provider, so the view
            // is correct before the first status event arrives.
            InstrumentsProgrammingNotification = remoteAssistanceHiStatusesProvider.Value.InstrumentsProgrammingNotification;
            HearingInstrumentProgrammingState.Left = remoteAssistanceHiStatusesProvider.Value.HearingInstrumentProgrammingState.Left;
            HearingInstrumentProgrammingState.Right = remoteAssistanceHiStatusesProvider.Value.HearingInstrumentProgrammingState.Right;
        }

        public void SetState(RemoteAssistanceStateBase state)
        {
            // The camera is counted as available only when a camera name is selected. The
            // PropertyChanged handler reacts to this value and re-evaluates the video and blur
            // commands.
            IsCameraAvailable = CheckCameraAvailability();

            // All four tooltips are recomputed because camera availability and command states may
            // have changed.
            UpdateAudioToggleButtonTooltip();
            UpdateVideoToggleButtonTooltip();
            UpdateBlurToggleButtonTooltip();
            UpdateChatToggleButtonTooltip();
        }

        /// <summary>
        /// Creates the message, logs it, appends it to the history and fixes the grouping flags.
        /// Incoming messages pass isDelivered true, while outgoing ones start undelivered.
        /// </summary>
        private ChatTextMessage AddChatMessage(string messageText, bool isOutgoing, bool isDelivered = false)
        {
            ChatTextMessage chatMessage = new ChatTextMessage(messageText, isOutgoing) { IsDelivered = isDelivered };
            usageLogging.Value.LogTextChatEvent(chatMessage);
            AllChatMessages.Add(chatMessage);

            // The newest message always closes its group. The neighbour check below may take that
            // role away from the previous message.
            chatMessage.IsLastMessageInGroup = true;
            // The message was just added and is a new instance, so its index is Count - 1. Index 0
            // means there is no earlier message to regroup.
            int index = AllChatMessages.IndexOf(chatMessage);
            if (index > 0)
            {
                var previousMessage = AllChatMessages[index - 1];
                // Consecutive messages in the same direction form one group. For example, out,
                // out, in leaves the flags false, true, true, so only the last outgoing and the
                // incoming one end a group.
                if (previousMessage.IsOutgoingMessage.Equals(chatMessage.IsOutgoingMessage))
                {
                    previousMessage.IsLastMessageInGroup = false;
                }
            }

            return chatMessage;
        }

        private void ToggleAudio()
        {
            GetCommand("RemoteAssistance.ToggleAudio").Execute(null);

            UpdateAudioToggleButtonTooltip();
        }

        private void UpdateAudioToggleButtonTooltip()
        {
            // Checked means the microphone is muted, so the tooltip offers to turn audio on.
            string labelKey = ToggleAudioCommand.IsChecked ? "String.Ra.Communicator.ToolTip.TurnOnAudio.Description"
                : "String.Ra.Communicator.ToolTip.TurnOffAudio.Description";
            AudioToggleTooltip.LabelKey = labelKey;
        }

        private void ToggleVideo()
        {
            GetCommand("RemoteAssistance.ToggleVideo").Execute(null);

            UpdateVideoToggleButtonTooltip();
        }

        private void UpdateVideoToggleButtonTooltip()
        {
            string labelKey;
            // Without a camera, the "not available" text takes precedence over the on/off text.
            if (!IsCameraAvailable)
            {
                labelKey = "String.Ra.Communicator.ToolTip.CameraNotAvailable.Description";
            }
            else
            {
                labelKey = ToggleVideoCommand.IsChecked ? "String.Ra.Communicator.ToolTip.TurnOnVideo.Description"
                    : "String.Ra.Communicator.ToolTip.TurnOffVideo.Description";
            }
            VideoToggleTooltip.LabelKey = labelKey;
        }

        private void ToggleBlur()
        {
            GetCommand("RemoteAssistance.ToggleBlur").Execute(null);

            UpdateBlurToggleButtonTooltip();
        }

        private void UpdateBlurToggleButtonTooltip()
        {
            // Blur uses the same rule as video: no camera gives "not available"; otherwise checked
            // (blur off) offers to turn blur on.
            string labelKey = IsCameraAvailable
                ? (ToggleBlurCommand.IsChecked ? "String.Ra.Communicator.ToolTip.TurnOnBlur.Description"
                    : "String.Ra.Communicator.ToolTip.TurnOffBlur.Description")
                : "String.Ra.Communicator.ToolTip.BlurNotAvailable.Description";

            BlurToggleTooltip.LabelKey = labelKey;
        }

        /// <summary>
        /// Chat visibility is a purely local flag; no shared command is involved.
        /// </summary>
        private void ToggleChat()
        {
            ChatEnabled = !ChatEnabled;
            UpdateChatToggleButtonTooltip();

            // Opening the chat counts as reading it, so the unread badge is cleared. Closing the
            // chat leaves the badge unchanged.
            if (ChatEnabled)
            {
                HasUnreadChatMessage = false;
            }
        }

        private void UpdateChatToggleButtonTooltip()
        {
            string labelKey = ChatEnabled
                ? "String.Ra.Communicator.ToolTip.HideChat.Description"
                : "String.Ra.Communicator.ToolTip.ShowChat.Description";

            ChatToggleTooltip.LabelKey = labelKey;
        }

        private void UpdateUploadButtonTooltip()
        {
            // The tooltip follows the upload command's current CanExecute. When nothing can be
            // uploaded, it explains why instead of describing the action.
            UploadCommand.SetResourceDelegates(
                phoenixStringResolver.Value.GetStringResolver("String.Ra.Communicator.UploadButton.Text"),
                UploadCommand.CanExecute(null)
                    ? phoenixStringResolver.Value.GetStringResolver("String.Ra.Communicator.ToolTip.UploadSettings.Description")
                    : phoenixStringResolver.Value.GetStringResolver("String.Ra.Communicator.ToolTip.NoSettingsToBeUploaded.Description"));
        }

        private bool CheckCameraAvailability()
        {
            // Availability depends only on whether the media selection has a non-empty camera
            // name; the device itself is not probed.
            return !string.IsNullOrEmpty(avMediaSelection.Value.SelectedCameraName);
        }

        private bool IsVideoBackgroundBlurEnabled => avMediaProvider.Value.IsVideoBackgroundBlurEnabled;

        protected override void AddCommands()
        {
            base.AddCommands();

            // The chat toggle can always execute and starts with the current unread flag copied
            // into its badge.
            toggleChatCommand = new ToggleChatCommand(
                ToggleChat,
                () => true)
            {
                Id = "RemoteAssistanceCommunicator.ToggleChat",
                LabelKey = "String.Ra.Communicator.Button.Chat",
                GraphicKey = "Ra.Communicator.Icon.Chat",
                HasUnreadMessages = HasUnreadChatMessage,
            };

            ToggleVideoCommand = new UICommand(
                ToggleVideo,
                CanToggleVideo)
            {
                Id = "RemoteAssistanceCommunicator.ToggleVideo",
                LabelKey = "String.Ra.Communicator.Button.Video",
                GraphicKey = "Ra.Communicator.Icon.Video",
            };

            ToggleAudioCommand = new UICommand(
                ToggleAudio,
                CanToggleAudio)
            {
                Id = "RemoteAssistanceCommunicator.ToggleAudio",
                LabelKey = "String.Ra.Communicator.Button.Audio",
                GraphicKey = "Ra.Communicator.Icon.Microphone",
            };

            // Initial checked state is the inverse of the provider's blur setting, following the
            // checked-means-off rule.
            ToggleBlurCommand = new UICommand(
                ToggleBlur,
                CanToggleBlur)
            {
                Id = "RemoteAssistanceCommunicator.ToggleBlur",
                LabelKey = "String.Ra.Communicator.Button.Blur",
                GraphicKey = "Ra.Communicator.Icon.Blur",
                IsChecked = !IsVideoBackgroundBlurEnabled
            };
            
            SendChatMessageCommand = new UICommand(
                SendChatMessage,
                () => true)
            {
                Id = "RemoteAssistanceCommunicator.SendChatMessage"
            };

            // The command parameter is ignored; a click always refreshes video in the application
            // as well. The third delegate decides whether the button is offered at all.
            RefreshVideoCommand = new UICommand<object>(
                _ =>
                {
                    RefreshVideo(true);
                },
                CanRefreshVideo,
                IsRefreshVideoAvailable)
            {
                Id = "RemoteAssistanceCommunicator.RefreshVideo",
                DescriptionKey = "String.Ra.Communicator.RefreshVideo.Button.ToolTip"
            };

            // Upload delegates to the shared upload-settings command.
            UploadCommand = new UICommand(
                GetCommand("RemoteAssistance.UploadSettings"))
            {
                Id = "RemoteAssistanceCommunicator.Upload",
                GraphicKey = "Ra.Communicator.Icon.Upload"
            };
            // The tooltip is recomputed whenever the command's executability changes, so it never
            // shows stale text.
            UploadCommand.CanExecuteChanged += OnCanExecuteUploadChanged;

            // Either command can be null if the shared command is not registered. Every later use
            // goes through null-conditional calls.
            ConnectCommand = CreateConnectDetectCommand("RemoteAssistance.Connect");
            DetectCommand = CreateConnectDetectCommand("RemoteAssistance.Detect");
            
            // Sets the initial upload tooltip, because no CanExecuteChanged event has fired yet.
            UpdateUploadButtonTooltip();
        }

        private UICommand CreateConnectDetectCommand(string commandId)
        {
            // Stays null when no shared command exists under commandId.
            UICommand command = null;
            IPhoenixCommand existingCommand = GetCommand(commandId);
            
            if (existingCommand != null)
            {
                // The view-level command is executable only when no programming notification is
                // pending, the shared command is available, and no popup is open. These conditions
                // are read each time the predicate runs, which is why view activation events
                // trigger a refresh.
                command = new UICommand(
                    existingCommand,
                    () => IsConnectDetectButtonAvailable() && existingCommand.IsAvailable() && !viewController.Value.IsAnyPopupActive(),
                    null,
                    UiSynchronizationContext)
                {
                    IsPreferred = true
                };
                // Both Connect and Detect use the same "Connect" label string.
                command.SetResourceLabelDelegate(() => phoenixStringResolver.Value.GetString("String.Common.Command.Connect.Label"));
            }

            return command;
        }

        /// <summary>
        /// Only None counts; every other notification, Ready included, blocks Connect/Detect.
        /// </summary>
        private bool IsConnectDetectButtonAvailable()
        {
            return InstrumentsProgrammingNotification == InstrumentsProgrammingNotification.None;
        }

        /// <summary>
        /// A missing shared command makes the toggle non-executable instead of throwing.
        /// </summary>
        private bool CanToggleAudio()
        {
            IPhoenixCommand command = GetCommand("RemoteAssistance.ToggleAudio");
            return command is not null && command.CanExecute(null);
        }

        /// <summary>
        /// Video and blur additionally require a camera, so without one they stay disabled even if
        /// the shared command could run.
        /// </summary>
        private bool CanToggleVideo()
        {
            IPhoenixCommand command = GetCommand("RemoteAssistance.ToggleVideo");
            return IsCameraAvailable && command is not null && command.CanExecute(null);
        }

        private bool CanToggleBlur()
        {
            IPhoenixCommand command = GetCommand("RemoteAssistance.ToggleBlur");
            return IsCameraAvailable && command is not null && command.CanExecute(null);
        }

        /// <summary>
        /// Null or empty text is ignored.
        /// </summary>
        private void SendChatMessage()
        {
            if (string.IsNullOrEmpty(ChatMessageText))
            {
                return;
            }
            
            // The message is shown immediately as outgoing and undelivered.
            ChatTextMessage chatMessage = AddChatMessage(ChatMessageText, true);
            
            // It is enqueued before sending, so a delivery event arriving quickly can already find
            // it.
            notDeliveredChatMessages.Enqueue(chatMessage);
            
            // The text is cleared only after sending, because the send reads ChatMessageText.
            raManager.Value.SendTextMessage(fittingSupport.Value.SessionId, ChatMessageText);
            ChatMessageText = string.Empty;   
        }
        
        private void RefreshVideo(bool shouldRefreshVideoInApplication)
        {
            // Blocking first makes the button disabled before the shared refresh runs. The command
            // is looked up each time and skipped if it does not exist.
            BlockRefreshButtonForSomeTime();
            GetCommand("RemoteAssistance.RefreshSession")?.Execute(shouldRefreshVideoInApplication);
        }

        private void BlockRefreshButtonForSomeTime()
        {
            wasRefreshVideoButtonRecentlyClicked = true;
            RefreshVideoCommand.Refresh();
            // Each call starts its own timer. Its tick stops the timer and clears the block, so it
            // fires once, ten seconds later.
            var timer = new DispatcherTimer { Interval = RefreshVideoButtonClickInterval };
            // Stopping first makes the timer fire only once. The command refresh afterwards
            // re-enables the button through CanRefreshVideo.
            timer.Tick += (_, _) =>
            {
                timer.Stop();
                wasRefreshVideoButtonRecentlyClicked = false;
                RefreshVideoCommand.Refresh();
            };
            timer.Start();
        }

        /// <summary>
        /// The argument is ignored; only the recent-click block decides.
        /// </summary>
        private bool CanRefreshVideo(object videoControl)
        {
            return !wasRefreshVideoButtonRecentlyClicked;
        }

        /// <summary>
        /// Hidden when the shared refresh command is missing or not available.
        /// </summary>
        private bool IsRefreshVideoAvailable() => GetCommand("RemoteAssistance.RefreshSession")?.IsAvailable() == true;

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Watches this object's own property changes to react to IsCameraAvailable.
            PropertyChanged += OnPropertyChanged;

            SubscribeToEvent<RemoteAssistanceTextMessageReceivedEvent>(OnRemoteAssistanceTextMessageReceived);
            SubscribeToEvent<RemoteAssistanceTextMessageDeliveredEvent>(OnRemoteAssistanceTextMessageDelivered);
            SubscribeToEvent<InstrumentsProgrammingStateChangedEvent>(OnInstrumentsProgrammingStateChanged);
            SubscribeToEvent<InstrumentsProgrammingNotificationChangedEvent>(OnInstrumentsProgrammingNotificationChangedChanged);
            SubscribeToEvent<RemoteAssistanceUploadStateChangedEvent>(OnRemoteAssistanceUploadStateChangedEvent);
            SubscribeToEvent<OpenTokCanToggleAudioVideoChangedEvent>(OnOpenTokSessionStateChanged);
            SubscribeToEvent<OpenTokAudioVideoResetEvent>(OnOpenTokAudioVideoResetEvent);
            SubscribeToEvent<ClosingSessionStartedEvent>(OnRemoteAssistanceClosingSessionStarted);
            SubscribeToEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinishedEvent);
            SubscribeToEvent<BeforeNewViewActivatedEvent>(OnBeforeNewViewActivatedEvent);
            SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivatedEvent);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            // Detaches the handler added in SubscribeToEvents.
            PropertyChanged -= OnPropertyChanged;

            UnsubscribeFromEvent<OpenTokAudioVideoResetEvent>(OnOpenTokAudioVideoResetEvent);
            UnsubscribeFromEvent<BeforeNewViewActivatedEvent>(OnBeforeNewViewActivatedEvent);
            UnsubscribeFromEvent<ViewDeactivatedEvent>(OnViewDeactivatedEvent);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsCameraAvailable))
            {
                ToggleVideoCommand?.Refresh();

                // Blur counts as checked (off) when there is no camera or the provider has blur
                // disabled. The command refresh then re-evaluates CanToggleBlur.
                ToggleBlurCommand.IsChecked = IsCameraAvailable && !IsVideoBackgroundBlurEnabled;
                ToggleBlurCommand?.Refresh();
            }
        }

        private void OnClosingSessionFinishedEvent(ClosingSessionFinishedEvent e)
        {
            isSessionClosing = false;
            // Only a completed close reloads the notification from the provider. For other
            // results, the SessionEnding value stays until the next notification event.
            if (e.Result == ClosingSessionFinishedResult.Closed)
            {
                InstrumentsProgrammingNotification = remoteAssistanceHiStatusesProvider.Value.InstrumentsProgrammingNotification;
            }
        }

        /// <summary>
        /// Marks closing, so notification events keep the SessionEnding banner instead of clearing
        /// it.
        /// </summary>
        private void OnRemoteAssistanceClosingSessionStarted(ClosingSessionStartedEvent e)
        {
            isSessionClosing = true;
            InstrumentsProgrammingNotification = Phoenix.Application.RemoteAssistance.InstrumentStatuses.InstrumentsProgrammingNotification.SessionEnding;
        }

        /// <summary>
        /// The session's ability to toggle audio or video changed, so every media command's
        /// executability is re-evaluated.
        /// </summary>
        private void OnOpenTokSessionStateChanged(OpenTokCanToggleAudioVideoChangedEvent obj)
        {
            ToggleAudioCommand.Refresh();
            ToggleVideoCommand.Refresh();
            ToggleBlurCommand.Refresh();
            RefreshVideoCommand.Refresh();
        }

        private void OnOpenTokAudioVideoResetEvent(OpenTokAudioVideoResetEvent e)
        {
            if (e.ResetAudio)
            {
                ToggleAudioCommand.Refresh();
                // Re-syncs checked state from the real device state, so muted means checked.
                ToggleAudioCommand.IsChecked = avMediaSelection.Value.IsMicrophoneMuted;
                UpdateAudioToggleButtonTooltip();
            }

            if (e.ResetVideo)
            {
                ToggleBlurCommand.Refresh();
                ToggleVideoCommand.Refresh();
                // A disabled camera means checked; the refresh button is also re-evaluated after a
                // video reset.
                ToggleVideoCommand.IsChecked = avMediaSelection.Value.IsCameraDisabled;
                UpdateVideoToggleButtonTooltip();
                RefreshVideoCommand.Refresh();
            }
        }

        /// <summary>
        /// Only executability is re-evaluated; the tooltip follows through
        /// OnCanExecuteUploadChanged if CanExecute changes.
        /// </summary>
        private void OnRemoteAssistanceUploadStateChangedEvent(RemoteAssistanceUploadStateChangedEvent obj)
        {
            UploadCommand.Refresh();
        }

        private void OnRemoteAssistanceTextMessageDelivered(RemoteAssistanceTextMessageDeliveredEvent e)
        {
            // Ignores confirmations that belong to other fitting sessions.
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }

            // Marks the oldest pending message as delivered. With an empty queue, TryDequeue
            // yields null and nothing happens.
            notDeliveredChatMessages.TryDequeue(out var messageSent);
            if (messageSent != null)
            {
                messageSent.IsDelivered = true;
            }
        }

        /// <summary>
        /// Messages from other sessions are dropped. Accepted ones are added as incoming and
        /// already delivered.
        /// </summary>
        private void OnRemoteAssistanceTextMessageReceived(RemoteAssistanceTextMessageReceivedEvent e)
        {
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }

            // The unread badge is raised only when the chat panel is hidden.
            if (!ChatEnabled)
            {
                HasUnreadChatMessage = true;
            }

            AddChatMessage(e.Info.Message, false, true);
        }

        private void OnInstrumentsProgrammingNotificationChangedChanged(InstrumentsProgrammingNotificationChangedEvent e)
        {
            // While the session is closing, a provider value of None is replaced by SessionEnding
            // so the banner stays visible. Any other value, such as an error, still shows.
            if (isSessionClosing)
            {
                var codingNotification = remoteAssistanceHiStatusesProvider.Value.InstrumentsProgrammingNotification;
                InstrumentsProgrammingNotification = codingNotification == InstrumentsProgrammingNotification.None ?
                    Phoenix.Application.RemoteAssistance.InstrumentStatuses.InstrumentsProgrammingNotification.SessionEnding : codingNotification;
                return;
            }

            InstrumentsProgrammingNotification = remoteAssistanceHiStatusesProvider.Value.InstrumentsProgrammingNotification;
        }

        /// <summary>
        /// Copies both sides from the provider and re-evaluates Connect/Detect.
        /// </summary>
        private void OnInstrumentsProgrammingStateChanged(InstrumentsProgrammingStateChangedEvent e)
        {
            HearingInstrumentProgrammingState.Left = remoteAssistanceHiStatusesProvider.Value.HearingInstrumentProgrammingState.Left;
            HearingInstrumentProgrammingState.Right = remoteAssistanceHiStatusesProvider.Value.HearingInstrumentProgrammingState.Right;
            RefreshDetectConnectCommands();
        }

        /// <summary>
        /// View activation and deactivation can open or close popups, which the Connect/Detect
        /// predicate checks.
        /// </summary>
        private void OnBeforeNewViewActivatedEvent(BeforeNewViewActivatedEvent e)
        {
            RefreshDetectConnectCommands();
        }
        
        private void OnViewDeactivatedEvent(ViewDeactivatedEvent e)
        {
            RefreshDetectConnectCommands();
        }
        
        /// <summary>
        /// Null-conditional calls because either command may not exist.
        /// </summary>
        private void RefreshDetectConnectCommands()
        {
            ConnectCommand?.Refresh();
            DetectCommand?.Refresh();
        }
        
        public void UpdateAfterReturn()
        {
            // Called directly rather than through RefreshVideoCommand, so CanRefreshVideo is not
            // consulted. The ten-second block still starts, and the application video itself is
            // not refreshed.
            RefreshVideo(false);
        }
        
        /// <summary>
        /// Keeps the upload tooltip in step with the command's executability.
        /// </summary>
        private void OnCanExecuteUploadChanged(object sender, EventArgs e)
        {
            UpdateUploadButtonTooltip();
        }
    }
}
