/*
 * Singleton holding the remote assistance cloud session settings. It is exported under four
 * interfaces, so one instance serves the session configuration, the supported BL versions and
 * channels, change notifications and the data location toggle. The backing fields stay null until
 * ConfigurationChanged receives a RemoteAssistanceClientConfiguration. That method replaces each
 * field from the identity, remote assistance and versioning sections, applies an app setting
 * override for data location, and then raises ConfigurationUpdated with itself. Several members
 * return fixed values no matter what configuration arrives.
 */
using System.Configuration;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    [Export(new[] {typeof(IRemoteAssistanceCloudSessionConfiguration), typeof(IRemoteAssistanceSupportedBLChannelsProvider), typeof(IConfigurationChangedListener), typeof(IDataLocationFeatureToggle)}, IsSingleton = true)]
    public class RemoteAssistanceCloudSessionConfiguration : IRemoteAssistanceCloudSessionConfiguration, IRemoteAssistanceSupportedBLChannelsProvider, IConfigurationChangedListener, IDataLocationFeatureToggle
    {
        // Optional import and may be null. MainWindowProvider and MainWindow then return null.
        private readonly Lazy<IMainWindowHandleProvider> mainWindowProvider;
        
        private IMainWindowHandleProvider MainWindowProvider
        {
            get
            {
                return this.mainWindowProvider?.Value;
            }
        }

        // Raised once every setting of a received configuration has been replaced.
        public event EventHandler<IRemoteAssistanceCloudSessionConfiguration> ConfigurationUpdated;

        public string SignInPolicy => this.signInPolicy;

        public string SignUpPolicy => this.signUpPolicy;

        public string EditProfilePolicy => this.editProfilePolicy;

        public string ResetPasswordPolicy => this.resetPasswordPolicy;

        public string InvitationFlowPolicy => this.invitationFlowPolicy;

        public string AadInstanceUrl => this.aadInstanceUrl;

        public string Tenant => this.tenant;

        public string ClientId => this.clientId;

        public string RedirectUri => string.Empty;

        public string PolicyFlowVersion => string.Empty;

        public string[] Scopes => this.scopes;

        // The handle is read from the provider on every access and is not cached.
        public object? MainWindow => this.MainWindowProvider?.MainWindowHandle;

        public bool UseTokenCache => false;

        public string RaCloudUrl => this.raCloudUrl;

        // Null if the versioning section had no version string. BLVersionInfoProvider calls
        // Single() on this, so it needs exactly one entry.
        public IEnumerable<Version> SupportedBlVersions => this.supportedBlVersions;

        public bool IsHcpRoleRequired => true;

        public Uri GeodistributionServiceUri => this.geodistributionServiceUri;

        public IEnumerable<SupportedChannel> RemoteAssistanceSupportedChannels => this.remoteAssistanceSupportedChannels;

        private string signInPolicy;
        private string signUpPolicy;
        private string editProfilePolicy;
        private string resetPasswordPolicy;
        private string invitationFlowPolicy;
        private string aadInstanceUrl;
        private string tenant;
        private string clientId;
        private string raCloudUrl;
        private Uri geodistributionServiceUri;
        private string[] scopes;
        private List<Version> supportedBlVersions;
        private List<SupportedChannel> remoteAssistanceSupportedChannels;
        // Set from configuration and then possibly replaced by the app setting override.
        private bool dataLocationEnabled;

        [ImportingConstructor]
        public RemoteAssistanceCloudSessionConfiguration([Instance(IsOptional = true)] Lazy<IMainWindowHandleProvider>? mainWindowProvider)
        {
            this.mainWindowProvider = mainWindowProvider;
        }

        public void ConfigurationChanged(RemoteAssistanceClientConfiguration configuration)
        {
            this.aadInstanceUrl = configuration.Capabilities.Identity.AadInstance;
            this.tenant = configuration.Capabilities.Identity.TenantName;
            this.clientId = configuration.Capabilities.Identity.ClientId;
            this.signInPolicy = configuration.Capabilities.Identity.Policies.SignIn;
            // The sign-up policy is always empty and the invitation flow policy always null,
            // whatever the configuration contains.
            this.signUpPolicy = string.Empty;
            this.editProfilePolicy = configuration.Capabilities.Identity.Policies.EditProfile;
            this.resetPasswordPolicy = configuration.Capabilities.Identity.Policies.PasswordReset;
            this.invitationFlowPolicy = null;
            // Always a single-element array built from the join-visit template.
            this.scopes = ParseScopes(configuration.Capabilities.Identity);
            this.raCloudUrl = configuration.Capabilities.RemoteAssistance.CloudUrl;
            // A malformed version entry makes Version.Parse throw. That exception leaves this
            // method before the event is raised, with the fields above already replaced.
            this.supportedBlVersions = ParseVersions(configuration.RemoteAssistanceCloudVersioningConfiguration.SupportedBlVersions);
            this.dataLocationEnabled = configuration.Capabilities.RemoteAssistance.DataLocationEnabled;

            // An application setting may override the configured data location value.
            var configurationOverride = ConfigurationManager.AppSettings["DataLocationEnabledOverride"];

            if (configurationOverride != null)
            {
                // Applies only when the key exists, and then wins over the configured value. The
                // comparison ignores case: "True" gives true, while "yes" or "1" give false.
                this.dataLocationEnabled = configurationOverride.ToLower() == "true";
            }

            // The return value is ignored. A null, relative or malformed string leaves
            // geodistributionServiceUri set to null.
            Uri.TryCreate(configuration.Capabilities.RemoteAssistance.GeodistributionServiceUri, UriKind.Absolute, out this.geodistributionServiceUri);
            this.remoteAssistanceSupportedChannels = configuration.RemoteAssistanceCloudVersioningConfiguration.SupportedChannels;
            // Raised last, after every field is replaced, so handlers read a complete set of
            // values. The instance is both sender and argument.
            this.ConfigurationUpdated?.Invoke(this, this);
        }

        private static List<Version> ParseVersions(string? versionsString)
        {
            if (versionsString == null)
            {
                return null;
            }

            return versionsString
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(FixVersionString).ToList();
        }

        // Example: a template "x/{tenant_name}/{application_name}" with tenant "t" and application
        // name "a" gives "x/t/a".
        private static string[] ParseScopes(IdentityCapabilityData identityCapability)
        {
            return new[]
            {
                identityCapability.ApplicationScopeTemplates.JoinVisit
                    .Replace(@"{tenant_name}", identityCapability.TenantName)
                    .Replace(@"{application_name}", identityCapability.DefaultProxyApplicationName)
            };
        }

        private static Version FixVersionString(string version)
        {
            // Version.Parse sets omitted Build and Revision to -1. The new Version clamps them to
            // 0, so "2.1" becomes 2.1.0.0. This matters because Version equality compares all four
            // parts, and the Contains check in BLVersionInfoProvider needs the parts to match.
            var parsedVersion = Version.Parse(version);

            return new Version(
                parsedVersion.Major > 0 ? parsedVersion.Major : 0,
                parsedVersion.Minor > 0 ? parsedVersion.Minor : 0,
                parsedVersion.Build > 0 ? parsedVersion.Build : 0,
                parsedVersion.Revision > 0 ? parsedVersion.Revision : 0);
        }

        // Explicit interface implementation, reachable only through IDataLocationFeatureToggle.
        bool IDataLocationFeatureToggle.IsEnabled()
        {
            return this.dataLocationEnabled;
        }

        // UserName and UserPassword always return null.
        public string UserName => null;

        public string UserPassword => null;
    }
}
