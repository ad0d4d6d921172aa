/*
 * Maps a remote assistance cloud operation result to the user-facing message text, or to an empty
 * string for results that are not errors. The isForCommunicator flag picks between two wordings
 * for most error results. Texts are looked up through the string resolver by resource key. Any
 * result without a case throws, so every new enum value needs its own case here.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ConnectErrorMessageBuilder
{
    [Export(typeof(IRemoteAssistanceConnectErrorMessageBuilder), IsSingleton = true)]
    public class RemoteAssistanceConnectErrorMessageBuilder : IRemoteAssistanceConnectErrorMessageBuilder
    {
        /// <summary>
        /// Lazy, so the resolver is only created the first time a message is actually built, which
        /// never happens for results that map to an empty string.
        /// </summary>
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;

        [ImportingConstructor]
        public RemoteAssistanceConnectErrorMessageBuilder(Lazy<IPhoenixStringResolver> phoenixStringResolver)
        {
            this.phoenixStringResolver = phoenixStringResolver;
        }

        /// <summary>
        /// Returns string.Empty for success-like results, so callers can treat an empty result as
        /// nothing to show. Unknown results throw NotImplementedException rather than returning a
        /// fallback.
        /// </summary>
        public string Build(RemoteAssistanceCloudOperationResult errorCode, bool isForCommunicator)
        {
            string errorMessage;

            switch (errorCode)
            {
                // These results need no message; they all fall through to the empty string.
                case RemoteAssistanceCloudOperationResult.Success:
                case RemoteAssistanceCloudOperationResult.UserReady:
                case RemoteAssistanceCloudOperationResult.GuestUserJoined:
                // The end user's forgotten password is a user outcome, not an error (ErrorState).
                case RemoteAssistanceCloudOperationResult.UserForgotPassword:
                    errorMessage = string.Empty;
                    break;
                // NoConnection is the only error that uses a dedicated communicator text; the
                // other path shares the generic try-later text.
                case RemoteAssistanceCloudOperationResult.NoConnection:
                    errorMessage = isForCommunicator
                        ? phoenixStringResolver.Value.GetString("String.Ra.Communicator.NoConnectionMessage")
                        : phoenixStringResolver.Value.GetString("String.Ra.TryLater");
                    break;
                // Access-related results: the communicator sees the service-unavailable text,
                // while the other path asks the user to log in with a different account.
                case RemoteAssistanceCloudOperationResult.ConnectionError:
                case RemoteAssistanceCloudOperationResult.RequiredRoleNotAssigned:
                case RemoteAssistanceCloudOperationResult.NotAllowed:
                    errorMessage = isForCommunicator
                        ? phoenixStringResolver.Value.GetString("String.Ra.ServiceNotAvailable")
                        : phoenixStringResolver.Value.GetString("String.Ra.LogInDifferentAccount");
                    break;
                // Transient or general failures share one pair of texts, for example Busy with
                // isForCommunicator false resolves "String.Ra.TryLater".
                case RemoteAssistanceCloudOperationResult.Timeout:
                case RemoteAssistanceCloudOperationResult.Error:
                case RemoteAssistanceCloudOperationResult.B2CProblem:
                case RemoteAssistanceCloudOperationResult.Fail:
                case RemoteAssistanceCloudOperationResult.Busy:
                case RemoteAssistanceCloudOperationResult.RemoteAssistanceCloudAvailability:
                case RemoteAssistanceCloudOperationResult.RemoteAssistanceCloudNotLoggedIn:
                    errorMessage = isForCommunicator
                        ? phoenixStringResolver.Value.GetString("String.Ra.ServiceNotAvailable")
                        : phoenixStringResolver.Value.GetString("String.Ra.TryLater");
                    break;
                // The two guest-specific results ignore isForCommunicator and return the same text
                // on both paths.
                case RemoteAssistanceCloudOperationResult.GuestRegionMissing:
                    errorMessage = phoenixStringResolver.Value.GetString("String.Ra.RegionMissing");
                    break;
                case RemoteAssistanceCloudOperationResult.GuestUserNotFound:
                    errorMessage = phoenixStringResolver.Value.GetString("String.Ra.UserNotFound");
                    break;
                // Reached by any enum value not listed above, including values added later, which
                // makes a missing mapping show up as an exception.
                default:
                    throw new NotImplementedException($"{errorCode} has not been implemented yet");
            }

            return errorMessage;
        }
    }
}
