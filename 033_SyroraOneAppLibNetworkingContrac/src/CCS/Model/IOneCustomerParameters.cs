/*
 * Tenant, client id and base URL strings, inherited by the reset-password and sign-up parameter
 * contracts.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public interface IOneCustomerParameters
{
    string Tenant { get; }
    string ClientId { get; }
    string OneCustomerBaseUrl { get; }
}
