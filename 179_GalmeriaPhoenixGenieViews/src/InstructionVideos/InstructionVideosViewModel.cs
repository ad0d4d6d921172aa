/*
 * Backs the instruction videos view. It builds a tree of video groups from the configuration
 * document, tracks play and pause state, and raises events that the view handles to drive
 * playback. Initialize creates the commands, loads and sorts the groups, and then preselects the
 * default video that Configure stored, so Configure has to run first for that video to appear.
 * Selecting a list item checks it, builds its URI, validates the media player and plays it. The
 * isPlaying and isPaused flags decide which commands are enabled, and each handler refreshes the
 * commands after changing them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos
{
    [Export(typeof(InstructionVideosViewModel), IsSingleton = false)]
    public class InstructionVideosViewModel : PhoenixViewModelBase, ILoggable
    {
        #region Constructors

        [ImportingConstructor]
        public InstructionVideosViewModel(Lazy<IConfirmationService> confirmationService, Lazy<ISortingService> sortingService,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport, Lazy<IInstructionVideosSupport> instructionVideosSupport,
            Lazy<IApplicationUsageLogging> applicationUsageLogging, IViewModelSupport viewModelSupport, [Instance(IsOptional = true)] Lazy<ILogging<InstructionVideosViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.confirmationService = confirmationService;
            this.sortingService = sortingService;
            this.configurationManagerSupport = configurationManagerSupport;
            this.instructionVideosSupport = instructionVideosSupport;
            this.applicationUsageLogging = applicationUsageLogging;
        }

        #endregion Constructors

        #region Public Properties

        public UICollection<HierarchicalUIData> VideoGroups
        {
            get { return GetBackingValue<UICollection<HierarchicalUIData>>(nameof(VideoGroups)); }
            private set { SetBackingValue(value, nameof(VideoGroups)); }
        }

        public Uri SelectedVideoUri
        {
            get { return GetBackingValue<Uri>(nameof(SelectedVideoUri)); }
            private set { SetBackingValue(value, nameof(SelectedVideoUri)); }
        }

        /// <summary>
        /// Set only through Configure.
        /// </summary>
        public bool IsSingleVideoMode { get; private set; }

        #endregion Public Properties

        #region Commands

        /// <summary>
        /// The events carry EventArgs.Empty, so a handler has to take the video from
        /// SelectedVideoUri.
        /// </summary>
        public event EventHandler PlayVideoRequested;
        public event EventHandler PauseVideoRequested;
        public event EventHandler StopVideoRequested;

        public IUICommand PlayCommand
        {
            get { return GetBackingValue<IUICommand>(nameof(PlayCommand)); }
            private set { SetBackingValue(value, nameof(PlayCommand)); }
        }

        public IUICommand PauseCommand
        {
            get { return GetBackingValue<IUICommand>(nameof(PauseCommand)); }
            private set { SetBackingValue(value, nameof(PauseCommand)); }
        }

        public IUICommand StopCommand
        {
            get { return GetBackingValue<IUICommand>(nameof(StopCommand)); }
            private set { SetBackingValue(value, nameof(StopCommand)); }
        }

        public IUICommand CancelCommand
        {
            get { return GetBackingValue<IUICommand>(nameof(CancelCommand)); }
            private set { SetBackingValue(value, nameof(CancelCommand)); }
        }

        #endregion Commands

        #region Overridden Methods

        /// <summary>
        /// InitializeDefaultVideo sets the flags without refreshing the commands, so the commands
        /// pick up the new state the next time they are queried.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeCommands();
            InitializeVideoGroups();
            InitializeDefaultVideo();
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // Close goes into the shared Commands list, while Play, Pause and Stop are exposed
            // only as properties.
            CancelCommand = new UICommand(ExecuteClose)
            {
                Id = "Close",
                LabelKey = "String.Common.Command.Close.Label",
            };
            Commands.Add(CancelCommand);
        }

        #endregion Overridden Methods

        #region Command Handlers

        /// <summary>
        /// Resuming the same URI while paused keeps the selection and isPlaying as they are. Any
        /// other call stores the URI and sets isPlaying when the URI is not null. Example: A is
        /// paused and B is selected, so SelectedVideoUri becomes B, isPlaying is true and the event
        /// fires. A null URI clears the selection, sets isPlaying false and raises no event.
        /// </summary>
        private void ExecutePlay(Uri uri)
        {
            if (SelectedVideoUri != uri || !isPaused)
            {
                SelectedVideoUri = uri;
                isPlaying = uri != null;
            }

            if (uri != null)
            {
                PlayVideoRequested?.Invoke(this, EventArgs.Empty);
            }

            isPaused = false;

            RefreshCommands();
        }

        /// <summary>
        /// Play is enabled when nothing plays or playback is paused. With isPlaying true and
        /// isPaused false, it is disabled.
        /// </summary>
        private bool CanExecutePlay()
        {
            return isPlaying == false || isPaused == true;
        }

        private bool IsPlayAvailable()
        {
            return CanExecutePlay();
        }

        private void ExecutePause()
        {
            PauseVideoRequested?.Invoke(this, EventArgs.Empty);
            isPaused = true;

            RefreshCommands();
        }

        /// <summary>
        /// Pause is the exact complement of Play, so exactly one of the two is enabled at any time;
        /// the availability check mirrors this.
        /// </summary>
        private bool CanExecutePause()
        {
            return !CanExecutePlay();
        }

        private bool IsPauseAvailable()
        {
            return !IsPlayAvailable();
        }

        /// <summary>
        /// Clearing both flags enables Play again. SelectedVideoUri is kept, so Play restarts the
        /// same video through ExecutePlay's first branch.
        /// </summary>
        private void ExecuteStop()
        {
            StopVideoRequested?.Invoke(this, EventArgs.Empty);

            isPlaying = false;
            isPaused = false;

            RefreshCommands();
        }

        /// <summary>
        /// Enabled from any play until Stop, whether or not playback is paused.
        /// </summary>
        private bool CanExecuteStop()
        {
            return isPlaying;
        }

        /// <summary>
        /// Only the item whose Id matches is checked and made its group's selected item. Every
        /// other item in every group is unchecked, so a single selection holds across the whole
        /// tree.
        /// </summary>
        private void ExecuteSelect(string fileId)
        {
            foreach (HierarchicalUIData group in VideoGroups)
            {
                foreach (UIDataItem item in group.Items)
                {
                    UICommand command = item as UICommand;
                    if (command.Id == fileId)
                    {
                        command.IsChecked = true;
                        group.SelectedItem = command;
                    }
                    else
                    {
                        command.IsChecked = false;
                    }
                }
            }

            // When the URI is null, the player check is skipped and ExecutePlay clears the
            // selection without playing.
            Uri uri = instructionVideosSupport.Value.CreateVideoUri(fileId);
            if (uri != null && !MediaPlayerValidator.IsMediaPlayerValid)
            {
                // This is logged through usage logging first; the shared warning then writes its
                // own log entry as well.
                string[] dynamicFeedbackValues = {"Media Player Version is not valid !!!"};
                applicationUsageLogging.Value.TrackSuspiciousApplicationBehaviour(SuspiciousApplicationBehaviourCategory.DetailedExternalHandling, SuspiciousApplicationBehaviourUseCase.DetailedExternalHandlingMessage, dynamicFeedbackValues);
                ShowUnsupporteMediaPlayerWarning();
                return;
            }

            ExecutePlay(uri);
        }

        private void ExecuteClose()
        {
            DialogResult = false;
        }

        #endregion Command Handlers

        #region Private Methods

        /// <summary>
        /// Preselects the default video and marks it as playing, but raises no PlayVideoRequested,
        /// checks no list item and does not validate the player. A null or empty id leaves both
        /// flags false.
        /// </summary>
        public void InitializeDefaultVideo()
        {
            if (!String.IsNullOrEmpty(defaultFileId))
            {
                SelectedVideoUri = instructionVideosSupport.Value.CreateVideoUri(defaultFileId);
                isPlaying = true;
                isPaused = false;
            }
        }

        private void InitializeCommands()
        {
            // The lambda reads SelectedVideoUri when it runs, so Play resumes or restarts
            // whichever video is currently selected.
            PlayCommand = new UICommand(() => ExecutePlay(SelectedVideoUri), CanExecutePlay, IsPlayAvailable)
            {
                Id = "InstructionVideos.PlayVideo",
            };

            PauseCommand = new UICommand(ExecutePause, CanExecutePause, IsPauseAvailable)
            {
                Id = "InstructionVideos.PauseVideo",
            };

            StopCommand = new UICommand(ExecuteStop, CanExecuteStop)
            {
                Id = "InstructionVideos.StopVideo",
            };
        }

        /// <summary>
        /// The category or file Id fills {0}. For example, category Basics gives
        /// String.InstructionVideos.VideoGroup.Basics.
        /// </summary>
        private const string VideoGroupLabelKeyFormat = "String.InstructionVideos.VideoGroup.{0}";
        private const string VideoFileHeaderKeyFormat = "String.InstructionVideos.Video.{0}.Header";
        private const string VideoFileLabelKeyFormat = "String.InstructionVideos.Video.{0}.Label";

        /// <summary>
        /// A configuration that cannot be loaded leaves VideoGroups as an empty collection and logs
        /// an error.
        /// </summary>
        private void InitializeVideoGroups()
        {
            VideoGroups = new UICollection<HierarchicalUIData>();
            InstructionVideosConfiguration instructionVideos = configurationManagerSupport.Value.LoadConfigurationDocument<InstructionVideosConfiguration>("InstructionVideosConfiguration", "CommonUI");
            if (instructionVideos == null)
            {
                this.Log().Error("Configuration file for the Instruction Videos could not be loaded.");
                return;
            }

            foreach (VideoCategory category in instructionVideos.VideoCategories)
            {
                // A category is skipped when the support service counts no files for it.
                // Individual files are then filtered by VideoExists.
                if (instructionVideosSupport.Value.VideoFilesCount(category) > 0)
                {
                    HierarchicalUIData group = new HierarchicalUIData
                                                   {
                                                       Id = category.Id,
                                                       LabelKey = string.Format(CultureInfo.InvariantCulture, VideoGroupLabelKeyFormat, category.Id),
                                                       IsExpandable = true,
                                                       IsExpanded = true,
                                                   };
                    foreach (VideoFile singleFile in category.VideoFiles)
                    {
                        // Copied to a local so that each command's handler selects its own file
                        // id.
                        string singleFileId = singleFile.Id;
                        if (instructionVideosSupport.Value.VideoExists(singleFileId))
                        {
                            HeaderedUICommand singleFileCommand = new HeaderedUICommand(() => ExecuteSelect(singleFileId))
                                                                      {
                                                                          Id = singleFile.Id,
                                                                          HeaderKey = string.Format(CultureInfo.InvariantCulture, VideoFileHeaderKeyFormat, singleFile.Id),
                                                                          LabelKey = string.Format(CultureInfo.InvariantCulture, VideoFileLabelKeyFormat, singleFile.Id),
                                                                          GraphicKey = "None",
                                                                      };

                            group.Items.Add(singleFileCommand);
                        }
                    }
                    VideoGroups.Add(group);
                }
            }

            // The sorted groups replace the collection's contents in the new order. Each sort uses
            // the Id as key and the Label as its display value.
            IEnumerable<HierarchicalUIData> sortedVideoGroupsById = sortingService.Value.Sort("InstructionVideoGroups", VideoGroups, item => item.Id, item => item.Label, false);
            VideoGroups.Reset(sortedVideoGroupsById);

            foreach (HierarchicalUIData hierarchicalUiData in VideoGroups)
            {
                // OfType keeps only HeaderedUICommand children, and Reset replaces the items with
                // the sorted result. Every child added above is headered, so none is dropped.
                IEnumerable<HeaderedUICommand> headeredUIChildrenItems = hierarchicalUiData.Items.OfType<HeaderedUICommand>();
                IEnumerable<HeaderedUICommand> sortedVideoFilesByHeader = sortingService.Value.Sort("InstructionVideos", headeredUIChildrenItems, item => item.HeaderKey, item => item.Header, false);
                hierarchicalUiData.Items.Reset(sortedVideoFilesByHeader);
            }
        }

        private void ShowUnsupporteMediaPlayerWarning()
        {
            this.Log().Warn("Unsupported Windows Media Player version did not allow the user to play instruction video.");
            Dictionary<string, Action> messageActionMapping = new Dictionary<string, Action> {{"Ok", null}};
            confirmationService.Value.RequestConfirmation(messageActionMapping, null, "String.InstructionVideos.InvalidMediaPlayer.Message", true);
        }

        /// <summary>
        /// Called after every state change so that the three commands reflect the new isPlaying and
        /// isPaused values.
        /// </summary>
        private void RefreshCommands()
        {
            ((IUIDataItem)PlayCommand).Refresh();
            ((IUIDataItem)PauseCommand).Refresh();
            ((IUIDataItem)StopCommand).Refresh();
        }

        #endregion Private Methods

        /// <summary>
        /// isPlaying stays true from a play until Stop or a null selection; isPaused is true only
        /// between Pause and the next Play or Stop.
        /// </summary>
        private bool isPlaying;
        private bool isPaused;
        private string defaultFileId;

        private readonly Lazy<IConfirmationService> confirmationService;

        private readonly Lazy<ISortingService> sortingService;

        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;

        private readonly Lazy<IInstructionVideosSupport> instructionVideosSupport;
        private readonly Lazy<IApplicationUsageLogging> applicationUsageLogging;

        #region Logging

        private readonly Lazy<ILogging<InstructionVideosViewModel>> logging;

        /// <summary>
        /// Null when the optional logging import was not supplied.
        /// </summary>
        public ILogging Logging
        {
            get
            {
                return logging?.Value;
            }
        }

        #endregion Logging

        /// <summary>
        /// Only stores the values; they take effect when Initialize runs.
        /// </summary>
        public void Configure(string fileId, bool isSingleVideoMode = false)
        {
            defaultFileId = fileId;
            IsSingleVideoMode = isSingleVideoMode;
        }
    }
}
