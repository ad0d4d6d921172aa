/*
 * Combines the customer and fallback-country parameters with a sign-up flow version and a redirect
 * URL.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public interface ISignUpParameters : IOneCustomerParameters, IDataLocationParameters
{
    string SignUpFlowVersion { get; }
    string SignUpRedirectUrl { get; }
}
