/*
 * Builds an MSAL IPublicClientApplication from a supplied configuration together with a brand
 * identifier.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Microsoft.Identity.Client;

namespace Syrora.OneApp.Lib.User.Authentication.Msal;

internal interface IPublicClientApplicationFactory
{
    IPublicClientApplication CreatePublicClientApplication(IPublicClientApplicationConfiguration configuration, string brandId);
}
