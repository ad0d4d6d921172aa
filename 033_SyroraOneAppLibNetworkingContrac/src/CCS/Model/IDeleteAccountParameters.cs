namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

/// <summary>
/// Account deletion needs only the OneCustomer values: tenant, client id and base URL.
/// </summary>
public interface IDeleteAccountParameters : IOneCustomerParameters
{
}
