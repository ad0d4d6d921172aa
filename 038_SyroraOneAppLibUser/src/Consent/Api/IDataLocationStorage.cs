using Syrora.OneApp.Lib.User.Contracts.DataLocation;

namespace Syrora.OneApp.Lib.User.Consent.Api;

public interface IDataLocationStorage
{
    /// <summary>
    /// Asks whether the user's data may be moved to another country before a migration is started.
    /// </summary>
    Task<bool> CanSetCountryAsync(CancellationToken? token = null);

    /// <summary>
    /// COperation returns status of starting a job to update user country, this job can fail on backend, or finish with success
    /// 403 - The country cannot be updated.
    /// 409 - A job is already ongoing for this user and country.
    /// 429 - Too many migrations has already been done in the market
    /// Use <see cref="DataLocationStatus"/> to get status of country migration state
    /// </summary>
    /// <param name="userCountry"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    Task<DataLocationStatus> SetCountryAsync(string userCountry, CancellationToken? token = null);

    /// <summary>
    /// Get status of ongoing or completed migration. When job was completed, it can end up in Succeeded or Failed state
    /// </summary>
    /// <param name="migrationId"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    Task<DataLocationStatus> GetMigrationStatus(Guid migrationId, CancellationToken? token = null);
}
