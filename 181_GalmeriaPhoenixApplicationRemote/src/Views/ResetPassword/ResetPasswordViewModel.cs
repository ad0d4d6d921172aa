/*
 * Drives the reset password dialog through the ForgotPassword, Submitting and SubmitOk modes,
 * reacting to RemoteAssistanceStateChangedEvent on the UI thread. Each assignment of
 * CurrentViewMode refreshes the header, the info text and all four commands. The commands' enabled
 * and visible checks come from the mode and from one shared flag that blocks execution. Each
 * command that calls the state controller sets that flag first, and only a ResetPasswordState or
 * ResetPasswordRequestCompletedState clears it. Submit validates the email locally before sending
 * it, and server response codes carried by ResetPasswordState set the error label and the
 * invalid-email marker.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.Application.RemoteAssistance.Sanitizer;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using EventThread = Galmeria.Phoenix.Application.ApplicationCore.EventThread;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.ResetPassword
{
    /// <summary>
    /// This viewmodel controls the RA reset password dialog.
    /// </summary>
    [Export(new[] { typeof(ResetPasswordViewModel) }, IsSingleton = false)]
    public class ResetPasswordViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly Lazy<IEmailAddressSanitizer> emailAddressSanitizer;
        // Read by every Can* check, so setting it disables all four commands at once; the
        // availability checks ignore it.
        private bool areCommandsDisabledForExecution;

        /// <summary>
        /// The current mode of the view.
        /// </summary>
        public ResetPasswordViewMode CurrentViewMode
        {
            get => GetBackingValue<ResetPasswordViewMode>();
            private set
            {
                SetBackingValue(value);

                // Runs on every assignment, even when the mode is unchanged, so header, info text
                // and commands are always re-evaluated.
                UpdateView();
            }
        }

        /// <summary>
        /// The UI can use this property to mark the email address box as invalid.
        /// </summary>
        public bool IsEmailInvalid
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// This provides the value of the email that the user has entered in the email address box.
        /// </summary>
        public string Email
        {
            get => GetBackingValue<string>();
            // Stored as typed; Submit overwrites it with the sanitized address before sending.
            set => SetBackingValue(value);
        }

        /// <summary>
        /// This provides the header text of the dialog.
        /// </summary>
        public UIDataItem HeaderText { get; } = new UIDataItem();

        /// <summary>
        /// This provides the value of the email error that has occurred
        /// </summary>
        public UIDataItem ErrorMessage { get; } = new UIDataItem();

        /// <summary>
        /// This provides the value of the String to show to the user.
        /// </summary>
        public UIDataItem InfoText { get; } = new UIDataItem();

        /// <summary>
        /// This is the constructor of the viewmodel.
        /// </summary>
        [ImportingConstructor]
        public ResetPasswordViewModel(IViewModelSupport viewModelSupport,
            Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            Lazy<IEmailAddressSanitizer> emailAddressSanitizer)
            : base(viewModelSupport)
        {
            this.remoteAssistanceStateController = remoteAssistanceStateController;
            this.phoenixStringResolver = phoenixStringResolver;
            this.emailAddressSanitizer = emailAddressSanitizer;
        }

        /// <summary>
        /// This command submits the reset password email request.
        /// </summary>
        public IUICommand SubmitCommand { get; private set; }

        /// <summary>
        /// Returns the login screen when the password on the server has been changed
        /// </summary>
        public IUICommand ReturnToLoginPageCommand { get; private set; }

        /// <summary>
        /// This command will reenter the email address
        /// </summary>
        public IUICommand ReenterAddressCommand { get; private set; }

        /// <summary>
        /// CLoses the window
        /// </summary>
        public IUICommand CloseCommand { get; private set; }

        /// <summary>
        /// This does the general initialization of the viewmodel.
        /// </summary>
        public override void Initialize(object state)
        {
            base.Initialize(state);

            // Starts in ForgotPassword, where only Submit and Close can run; Return and Reenter
            // are not available.
            CurrentViewMode = ResetPasswordViewMode.ForgotPassword;

            // The delegate is re-evaluated on each Refresh, so the header follows the mode:
            // SubmitOk shows the check-your-email text, and every other mode shows the
            // forgot-password text.
            HeaderText.SetResourceLabelDelegate(() =>
                                                phoenixStringResolver.Value.GetString(CurrentViewMode == ResetPasswordViewMode.SubmitOk
                                                                                          ? "String.Ra.Communicator.ResetPassword.CheckYourEmail"
                                                                                          : "String.Ra.Communicator.ResetPassword.ForgotPassword"));

            // In SubmitOk, Email fills the confirmation format using invariant culture. By then
            // Email holds the sanitized address that Submit wrote back.
            InfoText.SetResourceLabelDelegate(() => CurrentViewMode == ResetPasswordViewMode.SubmitOk
                                                        ? string.Format(CultureInfo.InvariantCulture,
                                                                        phoenixStringResolver.Value.GetString("String.Ra.Communicator.ResetPassword.LinkSentConfirmation.Format(Email)"),
                                                                        Email)
                                                        : phoenixStringResolver.Value.GetString("String.Ra.Communicator.ResetPassword.EnterEmailAddress"));
        }

        #region Overrides

        /// <summary>
        /// Defines the commands.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            // Submit can run only in ForgotPassword with the flag clear. Its availability check is
            // false only in SubmitOk, so it is still shown, but disabled, while Submitting.
            SubmitCommand = new UICommand(Submit, () => CanSubmit, () => IsSubmitAvailable)
            {
                Id = "ResetPassword.SubmitButton",
                LabelKey = "String.Ra.Communicator.ResetPassword.SubmitButton",
            };

            // Both Return and Reenter can run and are available only in SubmitOk.
            ReturnToLoginPageCommand = new UICommand(ReturnToLoginPage, () => CanReturnToLoginPage, () => IsReturnToLoginPageAvailable)
            {
                Id = "ResetPassword.ReturnToLoginPageButton",
                LabelKey = "String.Ra.Communicator.ResetPassword.ReturnButton",
            };

            ReenterAddressCommand = new UICommand(ReenterEmailAddress, () => CanReenterAddressEmail, () => IsReenterAddressEmailAvailable)
            {
                Id = "ResetPassword.ReenterAddress",
                LabelKey = "String.Ra.Communicator.ResetPassword.ReenterEmailAddress",
            };

            // Close has no availability delegate. It is blocked during Submitting and whenever the
            // flag is set.
            CloseCommand = new UICommand(Close, () => CanCloseWindow)
            {
                Id = "ResetPassword.CloseButton",
                LabelKey = "String.Ra.Communicator.ResetPassword.Close",
            };
        }

        /// <summary>
        /// Subscribes to the events that the viewmodel is interested in.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Delivered on the UI thread, so mode and command refreshes run on the UI thread.
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged, EventThread.UiThread);
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            UpdateCurrentViewMode(e.NewState);
        }
        #endregion

        #region Support Methods

        private void UpdateCurrentViewMode(RemoteAssistanceStateBase state)
        {
            // Error output is cleared on every state change, including Submitting, so an error
            // from an earlier attempt never carries into the next state.
            ErrorMessage.LabelKey = null;
            IsEmailInvalid = false;

            // States other than these three only clear the error and leave the mode and the flag
            // unchanged.
            switch (state)
            {
                case ResetPasswordState resetPasswordState:
                    // A null response code, for example after ReenterEmailAddress, leaves the
                    // error fields cleared.
                    ProcessResponseCode(resetPasswordState.PasswordResetResponseCode);

                    // Clears the flag set by Submit or ReenterEmailAddress so Submit and Close
                    // become enabled again.
                    UpdateCommandsExecution(false);
                    CurrentViewMode = ResetPasswordViewMode.ForgotPassword;
                    break;

                case ResetPasswordSubmittingState _:
                    // The flag set by Submit is not cleared here, so Close stays disabled as well
                    // as Submit.
                    CurrentViewMode = ResetPasswordViewMode.Submitting;
                    break;

                case ResetPasswordRequestCompletedState _:
                    UpdateCommandsExecution(false);
                    CurrentViewMode = ResetPasswordViewMode.SubmitOk;
                    break;
            }
        }

        /// <summary>
        /// Processes the response code returned by the server.
        /// </summary>
        /// <param name="responseCode">The response code returned by the server.</param>
        /// <exception cref="System.InvalidOperationException">Response code: {responseCode} is invalid in this path.</exception>
        private void ProcessResponseCode(RemoteAssistancePasswordResetResponseCode? responseCode)
        {
            if (responseCode.HasValue)
            {
                switch (responseCode)
                {
                    case RemoteAssistancePasswordResetResponseCode.InvalidEmail:
                        IsEmailInvalid = true;
                        ErrorMessage.LabelKey = "String.Ra.Communicator.ResetPassword.InvalidEmail";
                        break;

                    // InvalidBaseUri and ServiceNotAvailable share one message. Only InvalidEmail
                    // marks the email box as invalid.
                    case RemoteAssistancePasswordResetResponseCode.InvalidBaseUri:
                        ErrorMessage.LabelKey = "String.Ra.Communicator.ResetPassword.ServiceNotAvailable";
                        break;

                    case RemoteAssistancePasswordResetResponseCode.ServiceNotAvailable:
                        ErrorMessage.LabelKey = "String.Ra.Communicator.ResetPassword.ServiceNotAvailable";
                        break;

                    default:
                        // Any other non-null code throws from inside the state-change handler.
                        throw new InvalidOperationException($"Response code: {responseCode} is invalid in this path");
                }
            }
        }

        /// <summary>
        /// Refreshes the view elements according to the current view mode.
        /// </summary>
        private void UpdateView()
        {
            HeaderText.Refresh();
            InfoText.Refresh();

            RefreshCommands();
        }

        private void RefreshCommands()
        {
            ((IUIDataItem)CloseCommand).Refresh();
            ((IUIDataItem)SubmitCommand).Refresh();
            ((IUIDataItem)ReturnToLoginPageCommand).Refresh();
            ((IUIDataItem)ReenterAddressCommand).Refresh();
        }

        private void UpdateCommandsExecution(bool commandsDisabled)
        {
            areCommandsDisabledForExecution = commandsDisabled;
            // All commands are refreshed so their can-execute checks re-read the new flag value.
            RefreshCommands();
        }
        #endregion

        #region Commands

        private void Submit()
        {
            if (emailAddressSanitizer.Value.TrySanitize(Email, out var emailAddress))
            {
                Email = emailAddress;

                UpdateCommandsExecution(true);
                remoteAssistanceStateController.Value.SubmitEmail(emailAddress);
                return;
            }

            // A local parse failure changes no state and leaves the flag clear, so the user can
            // correct the email and submit again.
            ErrorMessage.LabelKey = "String.Ra.Communicator.ResetPassword.InvalidEmail";
            IsEmailInvalid = true;
        }

        private bool CanSubmit => CurrentViewMode == ResetPasswordViewMode.ForgotPassword && !areCommandsDisabledForExecution;

        private bool IsSubmitAvailable => CurrentViewMode != ResetPasswordViewMode.SubmitOk;

        private void ReturnToLoginPage()
        {
            // Blocks all commands before the controller call so a second click cannot start
            // another login.
            UpdateCommandsExecution(true);

            remoteAssistanceStateController.Value.ExecuteLogin();
        }

        private bool CanReturnToLoginPage => CurrentViewMode == ResetPasswordViewMode.SubmitOk && !areCommandsDisabledForExecution;

        private bool IsReturnToLoginPageAvailable => CurrentViewMode == ResetPasswordViewMode.SubmitOk;

        private void ReenterEmailAddress()
        {
            // Blocks commands until the ResetPasswordState that follows clears the flag and
            // returns to ForgotPassword.
            UpdateCommandsExecution(true);

            // We want to stay within the reset password state.
            remoteAssistanceStateController.Value.ResetPassword();
        }

        private bool CanReenterAddressEmail => CurrentViewMode == ResetPasswordViewMode.SubmitOk && !areCommandsDisabledForExecution;

        private bool IsReenterAddressEmailAvailable => CurrentViewMode == ResetPasswordViewMode.SubmitOk;

        private void Close()
        {
            // Blocks commands so no other command can run after the turn-off request has been
            // made.
            UpdateCommandsExecution(true);

            remoteAssistanceStateController.Value.TurnOff();
        }

        private bool CanCloseWindow => CurrentViewMode != ResetPasswordViewMode.Submitting && !areCommandsDisabledForExecution;

        #endregion Commands

        #region Dialog Window Logic

        // Always accepts the close request and sets DialogResult to true, whatever the current
        // mode.
        public override bool TryClose()
        {
            DialogResult = true;

            return true;
        }
        #endregion Dialog Window Logic
    }
}
