/*
 * Runs an identity log-on for a request id and publishes the outcome as an XML-serialized event on
 * the event broker, so callers learn the result from the event, not from the returned task. After
 * a successful log-on, an empty user region with the data-location toggle on forces a log-off and
 * a RegionMissing result. Each known exception type maps to a specific
 * RemoteAssistanceCloudOperationResult. A reset-password request restarts the same flow with the
 * reset operation when the configured variant is Default; otherwise it is reported as
 * ResetPasswordRequired.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
// using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Options;
using Galmeria.Phoenix.Composition;
using Galmeria.UserAccountLoginWrapper;
using Galmeria.RemoteAssistance.IdentityClient;
using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login
{
    [Export(typeof(ILoginDelegate), IsSingleton = true)]
    public class CloudTransportLoginDelegate : ILoginDelegate
    {
        private readonly Lazy<IResetPasswordFlowVariantProvider> flowVariantProvider;
        private readonly Lazy<IFittingEngineEventBroker> eventBroker;
        private readonly Lazy<IIdentityManagement> identityManagement;
        private readonly Lazy<IIdentityProvider> identityProvider;
        private readonly Lazy<IDataLocationFeatureToggle> dataLocationFeatureToggle;

        [ImportingConstructor]
        public CloudTransportLoginDelegate(Lazy<IResetPasswordFlowVariantProvider> flowVariantProvider, Lazy<IFittingEngineEventBroker> eventBroker, Lazy<IIdentityManagement> identityManagement, Lazy<IIdentityProvider> identityProvider, Lazy<IDataLocationFeatureToggle> dataLocationFeatureToggle)
        {
            this.flowVariantProvider = flowVariantProvider;
            this.eventBroker = eventBroker;
            this.identityManagement = identityManagement;
            this.identityProvider = identityProvider;
            this.dataLocationFeatureToggle = dataLocationFeatureToggle;
        }

        /// <summary>
        /// The requestId is carried into the published result, so listeners can match the event to
        /// this call.
        /// </summary>
        public Task LogOnWithRequestId(Guid requestId)
        {
            return ExecuteOperation(requestId, () => identityManagement.Value.LogOnAsync());
        }

        /// <summary>
        /// Takes the operation as a delegate, so log-on and reset-password share the same region
        /// check, success report and exception mapping.
        /// </summary>
        private async Task ExecuteOperation(Guid requestId, Func<Task> operation)
        {
            try
            {
                await operation();

                var uiRegion = identityProvider.Value.UserRegion;

                // The region is checked only when the toggle is on. With the toggle off, an empty
                // or null region still counts as success and is published as is.
                if (string.IsNullOrEmpty(uiRegion) && dataLocationFeatureToggle.Value.IsEnabled())
                {
                    // Throws after logging off, so the RegionMissingException catch below reports
                    // RegionMissing. If LogOffAsync throws first, the catch-all reports B2CProblem
                    // instead.
                    await LogOutAndThrowRegionMissingException();
                }

                // Reached only when the operation and the region check both finished without an
                // exception.
                OnLoginSuccess(requestId, uiRegion);
            }
            catch (AccessTokenMissingException)
            {
                OnLoginError(requestId, RemoteAssistanceCloudOperationResult.B2CProblem);
            }
            catch (RoleNotAssignedException)
            {
                OnLoginError(requestId, RemoteAssistanceCloudOperationResult.NoRole);
            }
            catch (NetworkException)
            {
                OnLoginError(requestId, RemoteAssistanceCloudOperationResult.NoInternet);
            }
            catch (ResetPasswordRequestedException)
            {
                // With the Default variant, the method calls itself with ResetPasswordAsync and
                // the same requestId, so that operation gets the same region check and the same
                // error mapping. If that call also raises ResetPasswordRequestedException, it
                // recurses again.
                if (flowVariantProvider.Value.ResetPasswordFlowVariant ==
                    ResetPasswordFlowVariant.Default)
                {
                    await ExecuteOperation(requestId, () => identityManagement.Value.ResetPasswordAsync());
                }
                else
                {
                    OnLoginError(requestId, RemoteAssistanceCloudOperationResult.ResetPasswordRequired);
                }
            }
            catch (OperationCanceledException)
            {
                OnLoginError(requestId, RemoteAssistanceCloudOperationResult.UserCancelled);
            }
            catch (B2CServiceUnavailableException)
            {
                OnLoginError(requestId, RemoteAssistanceCloudOperationResult.B2CProblem);
            }
            catch (HttpRequestException)
            {
                OnLoginError(requestId, RemoteAssistanceCloudOperationResult.NoInternet);
            }
            catch (RegionMissingException)
            {
                OnLoginError(requestId, RemoteAssistanceCloudOperationResult.RegionMissing);
            }
            catch (Exception)
            {
                OnLoginError(requestId, RemoteAssistanceCloudOperationResult.B2CProblem);
            }
        }

        /// <summary>
        /// Logs the user off before throwing, so a session without a region does not stay signed
        /// in.
        /// </summary>
        private async Task LogOutAndThrowRegionMissingException() {
            await identityManagement.Value.LogOffAsync();
            throw new RegionMissingException();
        }

        private void OnLoginSuccess(Guid requestId, string? region)
        {
            // The success result carries the region read after log-on, which may be empty when the
            // toggle is off.
            eventBroker.Value.RemoteAssistanceLogOnRequestCompleted(Serialization.ToXmlString(RemoteAssistanceLogOnRequestResult.Success(requestId, region)));
        }

        private void OnLoginError(Guid requestId, RemoteAssistanceCloudOperationResult logOnErrorReason)
        {
            // Error results always carry a null region.
            eventBroker.Value.RemoteAssistanceLogOnRequestCompleted(
                Serialization.ToXmlString(new RemoteAssistanceLogOnRequestResult(requestId, region: null, logOnErrorReason))
            );
        }
    }
}
