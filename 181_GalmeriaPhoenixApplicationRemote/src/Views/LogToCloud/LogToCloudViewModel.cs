/*
 * Backs the screen where the user enters an email and starts a cloud connection for remote
 * assistance. The state controller passes states in through Initialize or SetState. Each state
 * sets the Connecting flag, may prefill Email, and records the connect result that ErrorMessage
 * turns into text through the error message builder. ConnectToCloudCommand sets Connecting and
 * hands the email to the state controller. Both commands are disabled while Connecting is true,
 * and only a later SetState clears it.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectErrorMessageBuilder;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.LogToCloud
{
    [Export(new[] { typeof(LogToCloudViewModel) }, IsSingleton = false)]
    public class LogToCloudViewModel : NewUiThreadViewModelBase, IRemoteAssistanceStateBasedViewModel
    {
        private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;
        private readonly Lazy<IRemoteAssistanceManager> raManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IRemoteAssistanceConnectErrorMessageBuilder> connectErrorMessageBuilder;
        // Holds the ConnectResult of the last BeforeConnectedState, or Ok for any other state;
        // ErrorMessage reads it each time the property is evaluated.
        private RemoteAssistanceCloudOperationResult lastOperationResultCode;

        /// <summary>
        /// This command will be executed once the login button is clicked.
        /// </summary>
        public IUICommand ConnectToCloudCommand { get; private set; }

        /// <summary>
        /// Executed when the "back" button is pressed.
        /// </summary>
        public IUICommand BackCommand { get; private set; }

        /// <summary>
        /// This sets the value of the control in the view used to enter the email
        /// </summary>
        public string Email
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(string.IsNullOrEmpty(value) ? value : value.Trim());
        }

        /// <summary>
        /// Is true if the connection process is going on
        /// </summary>
        public bool Connecting
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// A light-weight error message.
        /// </summary>
        [LanguageChangeAware]
        public string ErrorMessage => connectErrorMessageBuilder.Value.Build(lastOperationResultCode, true);

        /// <summary>
        /// Gets or sets the constraints to use for the fields in this view.
        /// </summary>
        /// <value>
        /// The text constraints.
        /// </value>
        public List<Constraint> RequiredFieldConstraints
        {
            get => GetBackingValue<List<Constraint>>();

            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Container for validation errors.
        /// </summary>
        public ConstraintErrorsContainer ValidationErrors
        {
            get => GetBackingValue<ConstraintErrorsContainer>();

            private set => SetBackingValue(value);
        }

        [ImportingConstructor]
        public LogToCloudViewModel(IViewModelSupport viewModelSupport,
            Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController,
            Lazy<IRemoteAssistanceConnectErrorMessageBuilder> connectErrorMessageBuilder,
            Lazy<IRemoteAssistanceManager> raManager,
            Lazy<IInputConverter>[] converters,
            Lazy<IFittingSupport> fittingSupport)
            : base(viewModelSupport)
        {

            this.remoteAssistanceStateController = remoteAssistanceStateController;
            this.raManager = raManager;
            this.connectErrorMessageBuilder = connectErrorMessageBuilder;
            this.fittingSupport = fittingSupport;

            // Uses a single post-step constraint with a minimum length of 1 and ProcessNullValues
            // set, so null input is checked as well; a failure shows the localized required-email
            // message key.
            RequiredFieldConstraints = new List<Constraint>
                                       {
                                           new MinLengthConstraint(converters)
                                           {
                                               ApplyStep = ApplyStep.Post,
                                               MinimumLength = 1,
                                               ProcessNullValues = true,
                                               ErrorMessageKey = "String.Ra.Communicator.LogToCloudView.RequiredEmailField"
                                           },
                                       };

            ValidationErrors = new ConstraintErrorsContainer();
            ValidationErrors.AddErrorGroup("EmailGroup");
        }

        public override void Initialize(object parameters)
        {
            base.Initialize(parameters);
            // The parameter must be a RemoteAssistanceStateBase or null; any other type makes the
            // cast throw InvalidCastException.
            SetState((RemoteAssistanceStateBase)parameters);
        }

        public void SetState(RemoteAssistanceStateBase state)
        {
            // Connecting is true only for ConnectingState and CheckEndUserRegionState. Every other
            // state, including a null one, clears it and so re-enables both commands.
            Connecting = state is ConnectingState || state is CheckEndUserRegionState;

            if (state is BeforeConnectedState connectState)
            {
                // A non-empty id already in the session context wins. Otherwise the id is looked
                // up from the manager using the current fitting session id.
                Email = string.IsNullOrEmpty(connectState.SessionContext.RemoteAssistanceId) ?
                        raManager.Value.GetRemoteAssistanceId(fittingSupport.Value.SessionId) :
                        connectState.SessionContext.RemoteAssistanceId;

                ((IUIDataItem)ConnectToCloudCommand).Refresh();
            }

            ((IUIDataItem)BackCommand).Refresh();
            // Runs after the command refreshes so the error text reflects the same state that set
            // Connecting.
            UpdateConnectInfo(state);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            ConnectToCloudCommand = new UICommand(ConnectToCloud, CanConnectToCloud)
            {
                Id = "RemoteAssistanceCommunicator.LogToCloud",
                LabelKey = "String.Ra.Communicator.LogToCloudView.ContinueButtonText"
            };

            BackCommand = new UICommand(GoBackToAudioSelectionView, CanGoBackToAudioSelectionView)
            {
                Id = "RemoteAssistanceCommunicator.LogToCloud.BackButton",
                LabelKey = "String.Ra.Communicator.LogToCloudView.BackButtonText"
            };
        }

        #region Private Functions

        /// <summary>
        /// Moves back to the audio selection screen to change the audio input/output devices
        /// </summary>
        private void GoBackToAudioSelectionView()
        {
            // Going back is done by calling AcknowledgeTinnitusWarning on the state controller,
            // the same call TinnitusAcknowledgementViewModel.Continue makes.
            remoteAssistanceStateController.Value.AcknowledgeTinnitusWarning();
        }

        private bool CanGoBackToAudioSelectionView()
        {
            return !Connecting;
        }

        private bool CanConnectToCloud()
        {
            return !string.IsNullOrEmpty(Email) && !Connecting;
        }

        private void ConnectToCloud()
        {
            // Set before Connect so both can-execute checks return false while the request runs.
            // It stays true until SetState gets a state other than ConnectingState or
            // CheckEndUserRegionState.
            Connecting = true;

            remoteAssistanceStateController.Value.Connect(Email);
        }

        private void UpdateConnectInfo(RemoteAssistanceStateBase state)
        {
            // For example, a BeforeConnectedState carrying a failed ConnectResult keeps that code,
            // while a move to ConnectingState resets it to Ok so no error text is built.
            this.lastOperationResultCode = state is BeforeConnectedState connectionErrorState ? connectionErrorState.ConnectResult : RemoteAssistanceCloudOperationResult.Ok;

            // ErrorMessage is computed rather than stored, so its change notification has to be
            // raised by hand after the code changes.
            RaisePropertyChanged(nameof(ErrorMessage));
        }

        #endregion
    }
}
