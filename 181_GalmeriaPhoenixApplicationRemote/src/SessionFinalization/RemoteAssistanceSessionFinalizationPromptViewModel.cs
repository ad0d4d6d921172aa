/*
 * Drives the confirmation dialog shown before a remote assistance session is finalized. Ok
 * publishes a finalization-requested event and closes with true. Cancel publishes a canceled
 * event, may reply false to office integration depending on the configured mode, and closes with
 * false. While the dialog lives, DetectConnectButton is blocked in the navigation manager under
 * this view model's context and released again in cleanup. Configure must run before Cancel for a
 * reply to be sent; otherwise the mode keeps the enum's default value.
 */
using System;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization
{
    [Export(typeof(RemoteAssistanceSessionFinalizationPromptViewModel), IsSingleton = false)]
    public class RemoteAssistanceSessionFinalizationPromptViewModel : ConfirmationDialogViewModelBase
    {
        /// <summary>
        /// Block and release use this same context, so cleanup releases exactly what Initialize
        /// blocked.
        /// </summary>
        private const string NavigationManagerContext = "RemoteAssistanceSessionFinalizationPromptViewModel";

        private readonly Lazy<IOfficeIntegrationModule> officeIntegrationModule;
        private readonly Lazy<INavigationManager> navigationManager;

        private readonly string[] blockedElements = new string[]
        {
            "DetectConnectButton"
        };

        private SaveSettingsMode mode;

        public const string OkCommandIdentifier = "Ok";
        public const string CancelCommandIdentifier = "Cancel";

        [ImportingConstructor]
        public RemoteAssistanceSessionFinalizationPromptViewModel(Lazy<IOfficeIntegrationModule> officeIntegrationModule, Lazy<INavigationManager> navigationManager, IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.officeIntegrationModule = officeIntegrationModule;
            this.navigationManager = navigationManager;
        }

        public override void Initialize()
        {
            base.Initialize();
            this.navigationManager.Value.BlockElements(this.blockedElements, NavigationManagerContext);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            this.navigationManager.Value.ReleaseElements(this.blockedElements, NavigationManagerContext);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            this.Commands.Add(new UICommand(this.ExecuteOk)
            {
                Id = OkCommandIdentifier,
                IsPreferred = true,
                LabelKey = "String.Common.Command.Ok.Label"
            });

            this.Commands.Add(new UICommand(this.ExecuteCancel)
            {
                Id = CancelCommandIdentifier,
                LabelKey = "String.Common.Command.Cancel.Label"
            });
        }

        private void ExecuteOk()
        {
            this.PublishEvent(new RemoteAssistanceSessionFinalizationRequestedEvent());
            // The event is published before the result is set, so handlers run before the dialog
            // closes.
            this.DialogResult = true;
        }

        private void ExecuteCancel()
        {
            this.PublishEvent(new RemoteAssistanceSessionFinalizationCanceledEvent());

            // Only Disconnect and PatientChange send a reply; any other mode sends none.
            if (this.mode == SaveSettingsMode.Disconnect)
            {
                this.officeIntegrationModule.Value.ReplyShouldDisconnect(false);
            }

            if (this.mode == SaveSettingsMode.PatientChange)
            {
                this.officeIntegrationModule.Value.ReplyShouldSwitchPatient(false);
            }

            this.DialogResult = false;
        }

        public void Configure(SaveSettingsMode modeParameter)
        {
            this.mode = modeParameter;
        }
    }
}
