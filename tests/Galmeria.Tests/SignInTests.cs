/*
 * Tests sign-in through the identity management layer against a local SignInService started on the
 * loopback address. Each test starts the service with a user, a password and a role list. Compose
 * then builds identity management, a provider and a callback recorder around the service's
 * instance URL. The test calls LogOnNonInteractiveAsync and checks the provider's state, the
 * thrown exception and what the recorder captured. The recorder receives every LogOnCompleted
 * call, so both successful and failed log-ons are checked through it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using B2CSignInService;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.IdentityClient;
using Galmeria.RemoteAssistance.IdentityClient.Identity;
using Galmeria.RemoteAssistance.IdentityClientInterface;
using Galmeria.UserAccountLoginWrapper;

namespace Galmeria.Tests
{
    public class SignInTests
    {
        private const string User = "hcp@clinic.example";
        private const string Password = "correct horse";

        /// <summary>The host application's cloud settings, pointing sign-in at the stand-in.</summary>
        private sealed class CloudSettings : IRemoteAssistanceCloudSessionConfiguration
        {
            /// <summary>
            /// Only the instance URL and the HCP-role flag vary between tests; every other member
            /// returns a fixed value.
            /// </summary>
            public CloudSettings(string instance, bool hcpRequired)
            {
                AadInstanceUrl = instance;
                IsHcpRoleRequired = hcpRequired;
            }

            public event EventHandler<IRemoteAssistanceCloudSessionConfiguration> ConfigurationUpdated { add { } remove { } }
            public string UserName => null;
            public string UserPassword => null;
            public string SignInPolicy => "B2C_1_ROPC";
            public string SignUpPolicy => "B2C_1_SignUp";
            public string EditProfilePolicy => "B2C_1_Edit";
            public string ResetPasswordPolicy => "B2C_1_Reset";
            public string InvitationFlowPolicy => "B2C_1_Invite";
            public string RedirectUri => null;
            public string PolicyFlowVersion => "1";
            public string[] Scopes => new[] { "https://clinic.example/ra/user" };
            public object MainWindow => null;
            public bool IsHcpRoleRequired { get; }
            public string AadInstanceUrl { get; }
            public string Tenant => "clinic.onmicrosoft.com";
            public string ClientId => "8d0c1f4e-0000-4000-8000-000000000001";
            public string RaCloudUrl => null;
            public Uri GeodistributionServiceUri => null;
        }

        /// <summary>
        /// Keeps every connect info passed to LogOnCompleted, in call order, so a test can assert
        /// how many log-on results were reported and what each one carried.
        /// </summary>
        private sealed class LogOnRecorder : IRemoteAssistanceCloudSessionLogOnCallbacks
        {
            public List<RemoteAssistanceConnectInfo> Calls { get; } = new List<RemoteAssistanceConnectInfo>();

            public void LogOnCompleted(RemoteAssistanceConnectInfo connectInfo) => Calls.Add(connectInfo);
        }

        /// <summary>
        /// Builds the graph by hand in dependency order: settings from the service's instance, then
        /// the factory from the settings, then the provider with the recorder as its only log-on
        /// callback, then management around provider and factory. Null is passed for collaborators
        /// these tests don't use. Provider and recorder are returned alongside management so tests
        /// can inspect them directly.
        /// </summary>
        private static (IdentityManagement, ExposedIdentityProvider, LogOnRecorder) Compose(SignInService service, bool hcpRequired)
        {
            var settings = new CloudSettings(service.Instance, hcpRequired);
            var factory = new B2CIdentityProviderFactory(null, settings);
            var recorder = new LogOnRecorder();
            // The Lazy returns the one recorder created above, so anything the provider reports
            // lands in the list the test reads.
            var provider = new ExposedIdentityProvider(null, factory, new[] { new Lazy<IRemoteAssistanceCloudSessionLogOnCallbacks>(() => recorder) }, settings, null, null);
            return (new IdentityManagement(new Lazy<IIdentityProvider>(() => provider), new Lazy<IB2CIdentityProviderFactory>(() => factory)), provider, recorder);
        }

        [Fact]
        public async Task SignInThroughTheIdentityProviderGivesTheUserAndABearerToken()
        {
            // The service reports the user with the HCP role, so the required-role check in the
            // settings passes.
            using var service = new SignInService(IPAddress.Loopback, User, Password, "['HCP']");
            service.Start();
            var (management, provider, recorder) = Compose(service, hcpRequired: true);

            await management.LogOnNonInteractiveAsync(User, Password);

            Assert.Equal(User, provider.Email);
            Assert.True(provider.IsHcp);
            var token = await provider.GetToken();
            Assert.Equal("Bearer", token.Scheme);
            // One successful sign-in must report exactly one log-on completion, and it must carry
            // no error.
            var logOn = Assert.Single(recorder.Calls);
            Assert.Equal(RemoteAssistanceConnectError.None, logOn.Error);
            Assert.Equal(User, logOn.Email);
        }

        [Fact]
        public async Task UserWithoutTheHcpRoleIsRefusedWhenTheRoleIsRequired()
        {
            using var service = new SignInService(IPAddress.Loopback, User, Password, "['EndUser']");
            service.Start();
            var (management, _, recorder) = Compose(service, hcpRequired: true);

            // The user holds only the EndUser role while the settings require HCP. The log-on must
            // throw, and it must also report the refusal through the callback.
            await Assert.ThrowsAsync<RoleNotAssignedException>(() => management.LogOnNonInteractiveAsync(User, Password));

            // Contains rather than Single: the test only requires that one of the reported results
            // carries this error.
            Assert.Contains(recorder.Calls, c => c.Error == RemoteAssistanceConnectError.HcpRoleNotAssigned);
        }

        [Fact]
        public async Task WrongPasswordIsReportedAsALogOnError()
        {
            using var service = new SignInService(IPAddress.Loopback, User, Password, "['HCP']");
            service.Start();
            // The role check is switched off, so the wrong password is the only possible cause of
            // failure.
            var (management, _, recorder) = Compose(service, hcpRequired: false);

            var e = await Assert.ThrowsAsync<ExternalProviderException>(() => management.LogOnNonInteractiveAsync(User, "wrong"));

            // The exception message must carry the service's error code, while the callback
            // reports only the generic UnknownError.
            Assert.Contains("AADB2C90225", e.Message);
            Assert.Equal(RemoteAssistanceConnectError.UnknownError, Assert.Single(recorder.Calls).Error);
        }
    }
}
