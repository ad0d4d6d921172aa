/*
 * Supplies the tenant, client id, instance, scope and redirect settings the identity client reads,
 * maps each Policy to its policy string, and signals through ConfigurationChanged when these
 * values change.
 */
using System;

namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    /// <summary>
    /// B2C Configuration
    /// https://github.com/Azure-Samples/active-directory-b2c-msal-dotnetcore-daemon
    /// https://github.com/AzureAdQuickstarts/B2C-WebApp-MultipleAuthLevels-DotNet
    /// </summary>
    public interface IB2CConfiguration
    {
        string Tenant { get; }

        string ClientId { get; }

        string AadInstance { get; }

        string GetPolicyFromType(Policy policy);

        string[] Scopes { get; }

        string RedirectUriOverride { get; }

        event EventHandler ConfigurationChanged;
    }
}
