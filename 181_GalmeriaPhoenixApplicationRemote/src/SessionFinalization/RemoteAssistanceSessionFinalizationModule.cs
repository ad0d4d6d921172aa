/*
 * Registers the finalization dialogs in "ModalDialogRegion". Three prompt views share one view and
 * view model type and differ only in their name and the SaveSettingsMode passed to Configure. The
 * indicator view is registered under its type name. A flag is set by
 * RemoteAssistanceSessionFinalizationCanceledEvent, read by the
 * "IsRemoteAssistanceSessionFinalizationCanceled" condition, and reset only by the
 * "ClearRemoteAssistanceFinalizationState" command, so it stays true from the cancel until that
 * command runs.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class RemoteAssistanceSessionFinalizationModule : Module
    {
        /// <summary>
        /// Shared by the condition, the command and the event handler registered in Initialize.
        /// </summary>
        private bool isRemoteAssistanceClosingCanceled = false;

        [ImportingConstructor]
        public RemoteAssistanceSessionFinalizationModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        { }

        public override void Initialize()
        {
            // Each factory calls ConfigureViewModel with its own mode, so the same view model type
            // prompts before quit, before a client step or before switching client.
            RegisterViewFactory<RemoteAssistanceSessionFinalizationPromptView, RemoteAssistanceSessionFinalizationPromptViewModel>(
                "RemoteAssistanceSessionFinalizationPromptBeforeQuitView",
                "ModalDialogRegion",
                vm => ConfigureViewModel(vm, SaveSettingsMode.BeforeQuit));

            RegisterViewFactory<RemoteAssistanceSessionFinalizationPromptView, RemoteAssistanceSessionFinalizationPromptViewModel>(
                "RemoteAssistanceSessionFinalizationPromptBeforeClientStepView",
                "ModalDialogRegion",
                vm => ConfigureViewModel(vm, SaveSettingsMode.BeforeClientStep));

            RegisterViewFactory<RemoteAssistanceSessionFinalizationPromptView, RemoteAssistanceSessionFinalizationPromptViewModel>(
                "RemoteAssistanceSessionFinalizationPromptBeforeSwitchClientView",
                "ModalDialogRegion",
                vm => ConfigureViewModel(vm, SaveSettingsMode.BeforeSwitchClient));

            RegisterViewFactory<RemoteAssistanceSessionFinalizationIndicatorView, RemoteAssistanceSessionFinalizationIndicatorViewModel>(
                nameof(RemoteAssistanceSessionFinalizationIndicatorView),
                "ModalDialogRegion");

            // The lambda reads the field when the condition is evaluated, not when it is
            // registered.
            RegisterCondition("IsRemoteAssistanceSessionFinalizationCanceled", o => isRemoteAssistanceClosingCanceled);
            // The can-execute delegate always returns true, so the reset is always available.
            RegisterCommand(new PhoenixCommand(o => isRemoteAssistanceClosingCanceled = false, o => true)
            {
                Id = "ClearRemoteAssistanceFinalizationState"
            });

            // The flag is set on the UI thread.
            SubscribeToEvent<RemoteAssistanceSessionFinalizationCanceledEvent>(e => isRemoteAssistanceClosingCanceled = true, EventThread.UIThread);
        }

        private void ConfigureViewModel(RemoteAssistanceSessionFinalizationPromptViewModel viewModel, SaveSettingsMode mode)
        {
            viewModel.Configure(mode);
        }
    }
}
