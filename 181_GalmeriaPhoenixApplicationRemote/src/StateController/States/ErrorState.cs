using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// State that represents wrong state.
    /// </summary>
    public class ErrorState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorState"/> class.
        /// </summary>
        /// <param name="remoteAssistanceConnectError">
        /// The remote assistance connect error code.
        /// </param>
        /// <exception cref="System.ArgumentException">For UserCanceledLogOn and UserForgotPassword we don't want to treat as an Error</exception>
        public ErrorState(BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult remoteAssistanceConnectError)
        {
            // UserCanceledLogOn and UserForgotPassword are normal user outcomes, so building an
            // ErrorState from either one throws. Callers must route them to other states before
            // this point.
            if (remoteAssistanceConnectError == BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.UserCanceledLogOn)
            {
                throw new ArgumentException("UserCanceledLogOn cannot be treated as error.");
            }
            else if (remoteAssistanceConnectError == BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.UserForgotPassword)
            {
                throw new ArgumentException("UserForgotPassword cannot be treated as error.");
            }

            // Any other result code is accepted as the error, including UnknownError.
            this.RemoteAssistanceConnectErrorCode = remoteAssistanceConnectError;
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult RemoteAssistanceConnectErrorCode { get; }
    }
}
