/*
 * Read-only contract from which a cloud session takes its B2C sign-in settings (credentials,
 * policy names, redirect URI, scopes, tenant, client id) and its cloud endpoints. Changes to these
 * values are signalled through ConfigurationUpdated.
 */
namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    using System;

    /// <summary>
    /// Sign-in (B2C) and cloud settings of a remote-assistance session, supplied by the host
    /// application.
    /// </summary>
    public interface IRemoteAssistanceCloudSessionConfiguration
    {
        /// <summary>
        /// The event data is itself an IRemoteAssistanceCloudSessionConfiguration, so handlers can
        /// read the new values straight from the argument.
        /// </summary>
        event EventHandler<IRemoteAssistanceCloudSessionConfiguration> ConfigurationUpdated;

        string UserName { get; }

        string UserPassword { get; }

        string SignInPolicy { get; }

        string SignUpPolicy { get; }

        string EditProfilePolicy { get; }

        string ResetPasswordPolicy { get; }

        string InvitationFlowPolicy { get; }

        string RedirectUri { get; }

        string PolicyFlowVersion { get; }

        string[] Scopes { get; }

        object MainWindow { get; }

        bool IsHcpRoleRequired { get; }

        string AadInstanceUrl { get; }

        string Tenant { get; }

        string ClientId { get; }

        string RaCloudUrl { get; }

        Uri GeodistributionServiceUri { get; }
    }
}
