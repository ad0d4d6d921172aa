/*
 * Backs a dialog that requires the user to tick an acceptance before remote assistance continues.
 * AcceptanceCommand toggles its own checked state and refreshes ContinueCommand, which can run
 * only while the box is checked and Continue has not yet run. Continue logs a performance event,
 * blocks itself and asks the state controller to acknowledge the tinnitus warning. Back turns
 * remote assistance off at any time, and SetState ignores the incoming state.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.TinnitusAcknowledgement
{
    /// <summary>
    /// This viewmodel controls the tinnitus acknowledgment dialog
    /// </summary>
    [Export(new[] { typeof(TinnitusAcknowledgementViewModel) }, IsSingleton = false)]
    public class TinnitusAcknowledgementViewModel: NewUiThreadViewModelBase, IRemoteAssistanceStateBasedViewModel
    {
        private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;
        private readonly IPerformanceEventLogging performanceEventLogging;
        // Starts true and is set false by the first Continue. Nothing in this class resets it, so
        // Continue runs at most once per instance.
        private bool canContinue = true;

        /// <summary>
        /// This is the constructor of the viewmodel.
        /// </summary>
        [ImportingConstructor]
        public TinnitusAcknowledgementViewModel(
            Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController,
            IPerformanceEventLogging performanceEventLogging,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.remoteAssistanceStateController = remoteAssistanceStateController;
            this.performanceEventLogging = performanceEventLogging;
        }

        #region Commands

        /// <summary>
        /// This command continues to the next step in the RA process.
        /// </summary>
        public IUICommand ContinueCommand { get; set; }

        /// <summary>
        /// This command turns off remote assistance.
        /// </summary>
        public IUICommand BackCommand { get; set; }

        /// <summary>
        /// This command will enable the continues when tinnitus acceptance is given.
        /// </summary>
        public IUICommand AcceptanceCommand { get; set; }
        #endregion

        #region overrides

        /// <summary>
        /// Defines the commands.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            ContinueCommand = new UICommand(Continue, CanContinue)
            {
                Id = "RemoteAssistanceCommunicator.TinnitusAcknowledgementContinue",
                LabelKey = "String.Ra.Communicator.TinnitusAcknowledgement.ContinueButtonText"
            };

            // Always enabled, even after Continue, so remote assistance can be turned off at any
            // point.
            BackCommand = new UICommand(Close, () => true)
            {
                Id = "RemoteAssistanceCommunicator.TinnitusAcknowledgementBack",
                LabelKey = "String.Ra.Communicator.TinnitusAcknowledgement.BackButtonText"
            };

            // Always enabled and has no label key; its checked state is the acceptance that
            // Continue depends on.
            AcceptanceCommand = new UICommand(Accept, () => true)
            {
                Id = "RemoteAssistanceCommunicator.TinnitusAcknowledgementAcceptance",
            };
        }
        #endregion

        #region Commands

        private void Accept()
        {
            // Flips the checked state on each execution, then refreshes ContinueCommand because
            // CanContinue reads IsChecked.
            AcceptanceCommand.IsChecked = !AcceptanceCommand.IsChecked;
            ((IUIDataItem) ContinueCommand).Refresh();
        }

        private void Close()
        {
            remoteAssistanceStateController.Value.TurnOff();
        }

        private bool CanContinue()
        {
            return AcceptanceCommand.IsChecked && canContinue;
        }

        private void Continue()
        {
            // The start marker is logged before the state change so the measured span includes the
            // acknowledgement.
            performanceEventLogging.LogEvent("TinnitusToDeviceLoadedStart");
            // Cleared before the controller call so a repeated Continue is refused by CanContinue.
            canContinue = false;
            remoteAssistanceStateController.Value.AcknowledgeTinnitusWarning();

        }

        #endregion

        // Empty, so states passed in by the controller have no effect on this view model.
        public void SetState(RemoteAssistanceStateBase state)
        {
        }
    }
}
