/*
 * Three authorizer strings, named for Apple, Facebook and Google sign-in.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public interface IThirdPartyAuthorizationConfiguration
{
    string AppleAuthorizer { get; }
    string FacebookAuthorizer { get; }
    string GoogleAuthorizer { get; }
}
