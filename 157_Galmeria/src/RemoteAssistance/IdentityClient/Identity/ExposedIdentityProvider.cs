/*
 * Fronts the cached B2C identity provider for the rest of the application. User details are read
 * through the factory's current provider, and a one-slot semaphore serialises token requests.
 * GetTokenInternal adds the flow version parameter and checks the result for an access token and
 * the HCP role. It turns each failure type into a RemoteAssistanceConnectError, reports it to
 * every log-on callback, then rethrows. Email changes after a token request or logout are reported
 * to the callbacks as completed log-ons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using GALMERIA.RemoteAssistance.ClientInterfaces;
using GALMERIA.RemoteAssistance.Common;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.IdentityClientInterface;
using Galmeria.UserAccountLoginWrapper;
using AccessTokenMissingException = Galmeria.RemoteAssistance.IdentityClientInterface.AccessTokenMissingException;
using RoleNotAssignedException = Galmeria.RemoteAssistance.IdentityClientInterface.RoleNotAssignedException;
using ILogger = GALMERIA.RemoteAssistance.Common.ILogger;

namespace Galmeria.RemoteAssistance.IdentityClient.Identity
{
    public sealed class ExposedIdentityProvider : IIdentityProvider, IIdentityTokenProvider, IDisposable
    {
        private readonly ILogger logging;
        private readonly IB2CIdentityProviderFactory identityProviderFactory;
        private readonly IEnumerable<Lazy<IRemoteAssistanceCloudSessionLogOnCallbacks>> logOnCallbacks;
        private readonly IRemoteAssistanceCloudSessionConfiguration configuration;
        private readonly ILogoutHelper logoutHelper;
        private readonly IResetPasswordDelegate resetPasswordDelegate;
        /// <summary>
        /// Allows one token acquisition at a time across all GetToken callers.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new(1, 1);

        public ExposedIdentityProvider(ILogger logging, 
            IB2CIdentityProviderFactory identityProviderFactory, 
            IEnumerable<Lazy<IRemoteAssistanceCloudSessionLogOnCallbacks>> logOnCallbacks,
            IRemoteAssistanceCloudSessionConfiguration configuration,
            ILogoutHelper logoutHelper,
            IResetPasswordDelegate resetPasswordDelegate)
        {
            this.logging = logging;
            this.identityProviderFactory = identityProviderFactory;
            // Callbacks are created lazily on first notification; a null sequence is replaced by
            // an empty list so notifications need no null check.
            this.logOnCallbacks = logOnCallbacks ?? new List<Lazy<IRemoteAssistanceCloudSessionLogOnCallbacks>>();
            this.configuration = configuration;
            this.logoutHelper = logoutHelper;
            this.resetPasswordDelegate = resetPasswordDelegate;
        }

        public async Task<AuthenticationHeaderValue> GetToken(PolicyType policyType, IDictionary<string, string> parameters = null)
        {
            // Waits without a timeout or cancellation; after Dispose the wait throws
            // ObjectDisposedException.
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);
            logging?.Debug("Thread entered GetToken");
            try
            {
                return await GetTokenInternal(policyType, parameters).ConfigureAwait(false);
            }
            finally
            {
                semaphoreSlim.Release();
                logging?.Debug("Thread exited GetToken");
            }
        }

        /// <summary>
        /// Shorthand for a sign-in token with default parameters, still serialised through the
        /// semaphore.
        /// </summary>
        public async Task<AuthenticationHeaderValue> GetToken()
        {
            return await GetToken(PolicyType.SignIn).ConfigureAwait(false);
        }

        public string Email => IdentityProvider.Email;

        public bool IsHcp => IdentityProvider.IsHcp;

        public string UserName => IdentityProvider.UserName;

        public string UserRegion => IdentityProvider.UserRegion;

        public string UserCountry => IdentityProvider.UserCountry;

        public string Oid => IdentityProvider.Oid;

        /// <summary>
        /// Each access goes through the factory, which returns its cached provider, so every
        /// property reflects whichever provider the factory currently holds.
        /// </summary>
        private IIdentityProvider IdentityProvider => identityProviderFactory.CreateProvider();

        public async Task Logout()
        {
            try
            {
                // Read before logging out so callbacks receive the address that was signed in,
                // reported as changing to null.
                var userToLogOut = Email;
                await IdentityProvider.Logout().ConfigureAwait(false);

                logoutHelper?.ClearBrowserCache();

                OnEmailChange(userToLogOut, null);
            }
            catch (Exception e)
            {
                logging?.Error(string.Format(CultureInfo.InvariantCulture, "Unknown error when logging out from B2C: {0}", e.Message));
                OnLoginError(RemoteAssistanceConnectError.UnknownError, e.Message);

                // Rethrown after the callbacks are told, so callers still see the failure.
                throw;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);

            semaphoreSlim?.Dispose();
        }

        private async Task<AuthenticationHeaderValue> GetTokenInternal(PolicyType policyType, IDictionary<string, string> parameters = null)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }

            // The caller's dictionary itself receives flowVersion when it lacks one; an existing
            // value is kept.
            if (!parameters.ContainsKey("flowVersion"))
            {
                parameters.Add("flowVersion", configuration.PolicyFlowVersion);
            }

            // Captured before the request so that signing in as a different user can be detected
            // afterwards.
            var lastEmail = Email;

            logging?.Debug("Thread entered GetTokenInternal");
            try
            {
                AuthenticationHeaderValue result = await IdentityProvider.GetToken(policyType, parameters).ConfigureAwait(false);

                // In some cases the access token is missing after acquiring the token from the B2C service.
                if (result.Parameter == null)
                {
                    throw new AccessTokenMissingException();
                }
                
                // The role is read from the provider after the token is acquired; when the role is
                // required and missing, the token is discarded and the user is logged out below.
                if (configuration.IsHcpRoleRequired && !IsHcp)
                {
                    throw new RoleNotAssignedException();
                }

                if (lastEmail != Email)
                {
                    OnEmailChange(lastEmail, Email);
                }

                return result;
            }
            catch (AccessTokenMissingException ex)
            {
                logging?.Debug($"Access token is missing after login: {ex.Message}");
                // Logout is started without awaiting, so the error callback and the rethrow happen
                // before it completes.
                Logout();
                OnLoginError(RemoteAssistanceConnectError.AccessTokenMissing);
                throw;
            }
            catch (RoleNotAssignedException)
            {
                logging?.Debug("Error when logging to B2C: User does not have HCP role assigned");
                //We logout the user because he is connected to B2C and want to repeat login process
                Logout();

                OnLoginError(RemoteAssistanceConnectError.HcpRoleNotAssigned);

                throw;
            }
            catch (NetworkException ex)
            {
                logging?.Debug($"Error when logging to B2C {ex.Message}");
                OnLoginError(RemoteAssistanceConnectError.RemoteServerConnectionFailed);

                throw;
            }
            catch (OperationCanceledException ex)
            {
                logging?.Debug(ex.Message ?? "");
                OnLoginError(RemoteAssistanceConnectError.UserCancelled);

                throw;
            }
            catch (B2CServiceUnavailableException ex)
            {
                logging?.Debug($"B2C service unavailable {ex.Message}");
                OnLoginError(RemoteAssistanceConnectError.ServiceUnavailable);
                throw;
            }
            catch (HttpRequestException ex)
            {
                logging?.Debug($"Error when connecting to cloud {ex.Message}");
                OnLoginError(RemoteAssistanceConnectError.RemoteServerConnectionFailed);
                throw;
            }
            catch (ResetPasswordRequestedException)
            {
                logging?.Debug($"Password reset was requested resetPasswordDelegate == null: {resetPasswordDelegate == null}");

                // When a reset password delegate is set, the caller runs the reset password flow itself.
                if (resetPasswordDelegate != null)
                {
                    // The exception is rethrown after notifying the delegate, so the pending token
                    // request fails.
                    resetPasswordDelegate.OnResetPasswordRequested();
                    throw;
                }
                else
                {
                    // Otherwise the reset password flow is run directly.
                    return await GetTokenInternal(PolicyType.ResetPassword).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                logging?.Error(string.Format(CultureInfo.InvariantCulture, "Unknown error when logging in to B2C: {0}", e.Message));
                // The full exception text, including the stack trace, goes to the callbacks here,
                // whereas Logout passes only the message.
                OnLoginError(RemoteAssistanceConnectError.UnknownError, e.ToString());

                throw;
            }
            finally
            {
                logging?.Debug("Thread exited GetTokenInternal");
            }
        }

        private void OnEmailChange(string oldEmail, string newEmail)
        {
            foreach (var eventHandler in logOnCallbacks)
            {
                // Reported as a successful log-on; for a logout newEmail is null, and UserName is
                // read from the provider at notification time.
                eventHandler.Value.LogOnCompleted(new RemoteAssistanceConnectInfo(oldEmail, (newEmail), UserName, RemoteAssistanceConnectError.None, null));
            }
        }

        private void OnLoginError(RemoteAssistanceConnectError error, string errorAdditionalData = null)
        {
            foreach (var eventHandler in logOnCallbacks)
            {
                // Old and new email are the same current value, marking a failure that did not
                // change the signed-in user.
                eventHandler.Value.LogOnCompleted(new RemoteAssistanceConnectInfo(Email, Email, UserName, error, errorAdditionalData));
            }
        }
    }
}
