/*
 * Runs sign-in, sign-up, sign-out, password reset and account deletion against the identity
 * service, and broadcasts each user change to subscribers. Sign-in first tries a silent token for
 * each cached account and falls back to an interactive flow whose query parameters come from
 * CreatePolicyParametersAsync. Failures from the interactive flow go through MapMsalException,
 * which either suppresses them (the method returns null) or turns them into domain exceptions.
 * State-changing calls publish false on the shared subject before their work and true once it has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.User.Authentication.Identity;
using Syrora.OneApp.Lib.User.Authentication.Identity.CapabilityApi;
using Syrora.OneApp.Lib.User.Authentication.Msal;
using Syrora.OneApp.Lib.User.Authentication.OneCustomer;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Exception;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Microsoft.Identity.Client;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using Syrora.OneApp.Lib.InternalFramework.FunctionComposition;

namespace Syrora.OneApp.Lib.User.Authentication
{
    internal sealed class B2CAuthenticationManager : IAuthenticationManager, IDisposable
    {
        /// <summary>
        /// Source of cached accounts, silent and interactive token acquisition, and per-account
        /// cache removal; shared by every sign-in and sign-out path.
        /// </summary>
        private IPublicClientApplicationProvider publicClientApplicationProvider;
        private ITokenProvider tokenProvider;
        private IOneCustomerServiceProvider oneCustomerServiceProvider;
        private IIdentityConfigurationProvider identityConfigurationProvider;
        private IPredictedDataResidencyProvider predictedDataResidencyProvider;
        /// <summary>
        /// Each change emits false first and then true, so subscribers can tell when a change
        /// starts and when it finishes.
        /// </summary>
        private readonly ISubject<bool> _userChange;
        /// <summary>
        /// Query parameter names that CreatePolicyParametersAsync adds to the interactive policy
        /// request.
        /// </summary>
        internal const string SocialMediaDomainParameter = "domain_hint";
        internal const string UserCountryParameter = "country_code";
        internal const string FlowVersionParameter = "flow_version";

        /// <summary>
        /// AsObservable hides the subject, so consumers can subscribe but cannot push values of
        /// their own.
        /// </summary>
        public IObservable<bool> UserChangeObservable => _userChange.AsObservable();

        public B2CAuthenticationManager(IPublicClientApplicationProvider publicClientApplicationProvider, ITokenProvider tokenProvider, IOneCustomerServiceProvider oneCustomerServiceProvider, IIdentityConfigurationProvider identityConfigurationProvider, IPredictedDataResidencyProvider predictedDataResidencyProvider)
        {
            this.publicClientApplicationProvider = publicClientApplicationProvider;
            this.tokenProvider = tokenProvider;
            this.oneCustomerServiceProvider = oneCustomerServiceProvider;
            this.identityConfigurationProvider = identityConfigurationProvider;
            this.predictedDataResidencyProvider = predictedDataResidencyProvider;
            _userChange = new Subject<bool>();
        }

        public async Task<AuthToken> SignInAsync(Dictionary<string, string> parameters = null)
        {
            // Publishing false before the silent attempt lets observers react while the account
            // state may still change.
            PublishUserChange(isUpdated: false);
            var tokenForLoggedInUser = await AcquireTokenSilentAsync(PolicyType.SignIn);
            if (tokenForLoggedInUser != null)
            {
                // A cached account yielded a token, so no interactive prompt is needed and the
                // change is reported as done.
                PublishUserChange(isUpdated: true);
                return tokenForLoggedInUser;
            }

            try
            {
                // Callers may supply their own parameters; otherwise the default set is built with
                // no social authorizer.
                parameters ??= await CreatePolicyParametersAsync(string.Empty);
                return await AcquireTokenUsingPolicyAsync(policy: PolicyType.SignIn, parameters: parameters);
            }
            catch (OperationFailedException exception)
            {
                var mappedException = MapMsalException(exception);
                if (mappedException != null)
                    throw mappedException;

                return null;
            }
            finally
            {
                // The finally block reports true whether the interactive flow returned a token,
                // was suppressed to null, or threw.
                PublishUserChange(isUpdated: true);
            }
        }

        public async Task<AccountFlowResult> SignUpAsync(string mailAddress)
        {
            // Without a predicted country there is no code to send, so the flow fails before any
            // invitation request.
            var residencyCountry = await predictedDataResidencyProvider.GetPredictedResidencyAsync();
            if (residencyCountry == CountryEntity.Empty)
                return AccountFlowResult.Failed;

            return await oneCustomerServiceProvider.SendUserInvitationAsync(mailAddress, residencyCountry.Code.CodeIsoAlpha2);
        }

        public async Task<AuthToken> SignUpAsync(SocialMediaType socialMediaType)
        {
            var identityConfigurationResult = await identityConfigurationProvider.GetThirdPartyAuthorizationConfigurationAsync();
            // GetValueOrThrow lets a failed configuration fetch escape as an exception, while a
            // missing configuration or unknown social type yields a null authorizer.
            var authorizer = identityConfigurationResult.GetValueOrThrow()?.GetAuthorizerFromType(socialMediaType);

            // A null authorizer means no social sign-up is possible, so the method returns null
            // instead of starting a flow.
            return authorizer != null ? await SignUpWithSocialMediumAsync(authorizer) : null;
        }

        public async Task SignOutAsync()
        {
            PublishUserChange(isUpdated: false);
            // Every cached account has its tokens removed, so a later silent sign-in finds nothing
            // to reuse.
            var accounts = (await publicClientApplicationProvider.GetAccountsAsync().ConfigureAwait(false)).Value;
            if (accounts != null)
            {
                foreach (var user in accounts)
                {
                    await publicClientApplicationProvider.RemoveTokensFromCacheAsync(user);
                }
            }

            PublishUserChange(isUpdated: true);
        }

        public Task<LoggedUser> GetLoggedUserAsync() => tokenProvider.GetLoggedUserAsync();

        public Task<AccountFlowResult> ResetPasswordAsync(string mailAddress) => oneCustomerServiceProvider.SendUserPasswordResetAsync(mailAddress);

        /// <summary>
        /// Only a successful deletion also signs out, which clears the cached tokens and emits
        /// false then true to observers.
        /// </summary>
        public Task<AccountFlowResult> DeleteAccountAsync() => oneCustomerServiceProvider.DeleteAccountAsync().TapAsync(async result =>
            {
                if (result == AccountFlowResult.Success)
                    await SignOutAsync();
            });

        public void Dispose()
        {
            // Completing before disposing tells subscribers the stream has ended; any later
            // publish on a disposed Rx subject throws ObjectDisposedException, so the manager must
            // not be used after this call.
            _userChange.OnCompleted();
            (_userChange as IDisposable)?.Dispose();
        }

        private void PublishUserChange(bool isUpdated) => _userChange.OnNext(isUpdated); 

        private async Task<AuthToken> SignUpWithSocialMediumAsync(string authorizer)
        {
            try
            {
                // The authorizer becomes the domain_hint value, which steers the interactive flow
                // toward that social provider.
                var parameters = await CreatePolicyParametersAsync(authorizer);
                return await AcquireTokenUsingPolicyAsync(policy: PolicyType.SignIn, parameters: parameters);
            }
            catch (OperationFailedException exception)
            {
                var mappedException = MapMsalException(exception);
                if (mappedException != null)
                    throw mappedException;

                return null;
            }
        }

        /// <summary>
        /// Example: with an authorizer of "x", a residency code of "DE" and a flow version of "2",
        /// the result is {domain_hint: "x", country_code: "DE", flow_version: "2"}. An empty
        /// residency drops country_code, and a null or failed configuration result, or a null
        /// version, drops flow_version.
        /// </summary>
        private async Task<Dictionary<string, string>> CreatePolicyParametersAsync(string? authorizer)
        {
            var parameters = new Dictionary<string, string>
            {
                { SocialMediaDomainParameter, authorizer }
            };

            var residencyCountry = await predictedDataResidencyProvider.GetPredictedResidencyAsync();

            if (residencyCountry != CountryEntity.Empty)
            {
                parameters.Add(UserCountryParameter, residencyCountry.Code.CodeIsoAlpha2);
            }

            var identityConfigurationResult = await identityConfigurationProvider.GetSignUpParametersAsync();
            if (identityConfigurationResult!=null)
            {
                if (identityConfigurationResult.IsSuccess)
                {
                    var fetchedSignUpParameters = identityConfigurationResult.Value;
                    var flowVersion = fetchedSignUpParameters?.SignUpFlowVersion;
                    if (flowVersion != null){
                        parameters.Add(FlowVersionParameter, flowVersion);
                    }
                }
                
            }
            return parameters;
        }

        private async Task<AuthToken> AcquireTokenSilentAsync(PolicyType policy)
        {
            // Returns the token of the first account that can be renewed silently; when an account
            // fails, its cached tokens are removed and the next account is tried, and the method
            // returns null if none succeeds.
            var accounts = (await publicClientApplicationProvider.GetAccountsAsync().ConfigureAwait(false)).Value;
            if (accounts == null) return null;

            foreach (var user in accounts)
            {
                try
                {
                    var token = await publicClientApplicationProvider.AcquireTokenSilently(user, policy).ConfigureAwait(false);
                    return token.Value;
                }
                catch (OperationFailedException)
                {
                    await publicClientApplicationProvider.RemoveTokensFromCacheAsync(user).ConfigureAwait(false);
                }
            }

            return null;
        }

        private async Task<AuthToken> AcquireTokenUsingPolicyAsync(PolicyType policy, Dictionary<string, string> parameters)
        {
            var result = await publicClientApplicationProvider
                .AcquireTokenInteractive(policy, parameters)
                .ConfigureAwait(false);
            // A failed result becomes an OperationFailedException here, which is what the callers'
            // catch blocks and MapMsalException expect.
            return result.GetValueOrThrow();
        }

        /// <summary>
        /// Checks run in order and match on message prefixes. A null return tells callers to
        /// swallow the failure and return null, a match on a later prefix yields a specific domain
        /// exception, and any other failure is returned unchanged so the caller rethrows it.
        /// </summary>
        private static Exception MapMsalException(OperationFailedException exception)
        {
            if (exception.Message.StartsWith("AADB2C90091") || exception.ErrorCode == "authentication_canceled")
            {
                return null;
            }
            else if (exception.Message.StartsWith("AADB2C90035"))
            {
                return new B2CServiceUnavailableException("B2C server unavailable", exception);
            }
            else if (exception.Message.StartsWith("AADB2C90273"))
            {
                return new ExternalProviderException("Social media operation has been cancelled", exception);
            }
            else if (exception.Message.StartsWith("AADB2C90118"))
            {
                return new ResetPasswordRequestedException();
            }
            return exception;
        }
    }
}
