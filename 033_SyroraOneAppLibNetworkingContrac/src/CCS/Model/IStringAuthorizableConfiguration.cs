/*
 * Tenant, Policies and AAD instance settings, inherited by the client-application and
 * token-acquisition configurations.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public interface IStringAuthorizableConfiguration
{
    string Tenant { get; }
    Policies Policies { get; }
    string AadInstance { get; }
}
