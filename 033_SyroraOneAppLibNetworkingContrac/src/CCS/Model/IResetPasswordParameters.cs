/*
 * Extends the customer parameters with a password-reset redirect URL string.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public interface IResetPasswordParameters : IOneCustomerParameters
{
   string PasswordResetRedirectUrl { get; }
}
