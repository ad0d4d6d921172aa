/*
 * Exposes one fallback country code string, which the sign-up parameters inherit.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public interface IDataLocationParameters
{
    string FallbackCountryCode { get; }
}
