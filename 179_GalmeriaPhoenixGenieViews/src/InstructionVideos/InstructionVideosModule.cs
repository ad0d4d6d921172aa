/*
 * Registers the instruction videos views and the two commands that open them. When the
 * NewUserGuide feature is on, it uses larger modal views; otherwise it uses the older dialog
 * views. Both commands store their parameter in defaultFileId and then activate a view by name.
 * The factory callbacks pass that field to the view model's Configure, so it has to be set before
 * activation. The single-video command checks the media player first and shows a warning instead
 * when the player is invalid. Both commands share one enablement check.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using static System.Boolean;


namespace Galmeria.Phoenix.GenieViews.InstructionVideos
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class InstructionVideosModule : Module
    {
        #region Constructors

        [ImportingConstructor]
        public InstructionVideosModule(Lazy<IViewController> viewController, Lazy<IInstructionVideosSupport> instructionVideosSupport,
            Lazy<IConfirmationService> confirmationService, Lazy<IApplicationUsageLogging> applicationUsageLogging, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
            this.instructionVideosSupport = instructionVideosSupport;
            this.confirmationService = confirmationService;
            this.applicationUsageLogging = applicationUsageLogging;
        }

        #endregion Constructors

        #region Overridden Methods

   
        public override void Initialize()
        {
            // The same two view names are registered in either branch, so the commands below work
            // unchanged whichever views are used.
            var isFeatureEnabled = IsFeatureEnabled(FeatureName.NewUserGuide);

            if (isFeatureEnabled)
            {
                RegisterViewFactory<InstructionVideosView, InstructionVideosViewModel>("InstructionVideosView", "BigModalWindowRegion", (vm) =>
                {
                    // The callback reads defaultFileId when it runs, not when it is registered, so
                    // it picks up the value the last command stored.
                    vm.Configure(defaultFileId);
                });

                RegisterViewFactory<InstructionVideosView, InstructionVideosViewModel>("SingleInstructionVideoView", "BigModalWindowRegion", (vm) =>
                {
                    // Passing true puts the view model into single-video mode.
                    vm.Configure(defaultFileId, true);
                });
            }
            else
            {
                RegisterViewFactory<InstructionVideosOldView, InstructionVideosViewModel>("InstructionVideosView", "ModalDialogRegion", (vm) =>
                {
                    vm.Configure(defaultFileId);
                });

                RegisterViewFactory<InstructionVideosOldView, InstructionVideosViewModel>("SingleInstructionVideoView", "ModalDialogRegion", (vm) =>
                {
                    vm.Configure(defaultFileId, true);
                });
            }

            RegisterCommand(new PhoenixCommand(ExecuteOpenInstructionVideosView, CanExecuteOpenInstructionVideosView)
            {
                Id = "Launch_InstructionVideos"
            });

            RegisterCommand(new PhoenixCommand(ExecuteOpenSingleInstructionVideoView, CanExecuteOpenInstructionVideosView)
            {
                Id = "Launch_SingleInstructionVideos"
            });
        }


        /// <summary>
        /// Returns false when no configuration file exists or the counted video files are fewer
        /// than one, e.g. a count of 0. Both commands use this check, so both are disabled
        /// together.
        /// </summary>
        private bool CanExecuteOpenInstructionVideosView(object arg)
        {
            if (!instructionVideosSupport.Value.ConfigurationFileExist || instructionVideosSupport.Value.VideoFilesCount() < 1)
            {
                return false;
            }

            return true;
        }

        private void ExecuteOpenInstructionVideosView(object parameter)
        {
            // A parameter that is not a string gives null here; the view model then skips its
            // default video because it tests for null or empty.
            defaultFileId = parameter as string;
            viewController.Value.ActivateView("InstructionVideosView");
        }

        private void ExecuteOpenSingleInstructionVideoView(object parameter)
        {
            // Only this command validates the player before opening. The list view validates each
            // selection itself.
            if (!MediaPlayerValidator.IsMediaPlayerValid)
            {
                ShowUnsupporteMediaPlayerWarning();
                return;
            }
            
            defaultFileId = parameter as string;
            viewController.Value.ActivateView("SingleInstructionVideoView");
        }

        #endregion Overridden Methods

        /// <summary>
        /// Shared by both commands and all factory callbacks; whichever command ran last decides
        /// the value.
        /// </summary>
        private string defaultFileId;

        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IInstructionVideosSupport> instructionVideosSupport;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IApplicationUsageLogging> applicationUsageLogging;

        #region Show methods

        /// <summary>
        /// Records the event through usage logging, then asks for confirmation with a single Ok
        /// choice mapped to no action. The message is given as a translation key.
        /// </summary>
        private void ShowUnsupporteMediaPlayerWarning()
        {
            string[] dynamicFeedbackValues = {"Media Player Version is not valid !!!"};
            applicationUsageLogging.Value.TrackSuspiciousApplicationBehaviour(SuspiciousApplicationBehaviourCategory.DetailedExternalHandling, SuspiciousApplicationBehaviourUseCase.DetailedExternalHandlingMessage, dynamicFeedbackValues);
            
            Dictionary<string, Action> messageActionMapping = new Dictionary<string, Action> { {"Ok", null} };
            confirmationService.Value.RequestConfirmation(messageActionMapping, null, "String.InstructionVideos.InvalidMediaPlayer.Message", true);
        }
        
        #endregion Show methods
    }
}
