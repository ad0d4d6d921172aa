/*
 * Reads the selectable countries from the capability client, works out the logged-in user's
 * country from the token, and saves a new country through the storage. Saving returns an
 * observable that passes on the storage's reply, unless the reply reports a migration in Preparing
 * or Starting. In that case the migration is polled every few seconds until it ends or errors. One
 * cancellation source with a 12-second timeout supplies the token for the save and every poll, and
 * any exception in the chain is turned into DataLocationStatus.Error.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.User.Authentication.Token;
using Syrora.OneApp.Lib.User.Consent.Api;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using ICCSCapabilityClient = Syrora.OneApp.Lib.Networking.Contracts.CCS.ICapabilityClient<Syrora.OneApp.Lib.Networking.Contracts.CCS.Model.DataLocationCapabilityDto>;

namespace Syrora.OneApp.Lib.User.DataLocation;

internal sealed class DataLocationService : IDataLocationService
{
    /// <summary>
    /// Pause before each migration status query; 12 / 3 means about four waits fit before the
    /// shared token is cancelled.
    /// </summary>
    private const int SecondsBetweenMigrationStatusChecks = 3;
    /// <summary>
    /// Lifetime of the cancellation source created in SaveSelectedCountry, counted from that call.
    /// </summary>
    private const int MaximumSecondsForMigrationChecking = 12;

    private readonly ITokenProvider tokenProvider;
    private readonly ICCSCapabilityClient capabilityClient;
    private readonly IDataLocationStorage dataLocationStorage;
    private readonly IScheduler? scheduler;

    public DataLocationService(
        ITokenProvider tokenProvider,
        ICCSCapabilityClient capabilityClient,
        IDataLocationStorage dataLocationStorage,
        IScheduler? scheduler = null)
    {
        this.tokenProvider = tokenProvider;
        this.capabilityClient = capabilityClient;
        this.dataLocationStorage = dataLocationStorage;
        this.scheduler = scheduler;
    }

    /// <summary>
    /// Scheduler for the polling timer and its observation; the task pool is used when none was
    /// injected.
    /// </summary>
    private IScheduler TaskScheduler => scheduler ?? TaskPoolScheduler.Default;

    /// <summary>
    /// Any capability result other than a retrieved one with a country list gives an empty
    /// sequence. Entries with a null or empty code are dropped, and a missing name falls back to
    /// the code, so {Code "DE", Name null} becomes a country named "DE". The query is deferred and
    /// runs again on each enumeration.
    /// </summary>
    public async Task<IEnumerable<CountryEntity>> LoadAvailableCountries()
    {
        var capability = await capabilityClient.GetCapabilityData();

        if (capability is CapabilityRetrieved<DataLocationCapabilityDto> c && c.CapabilityDto?.Countries is { } countries)
        {
            return countries
                .Where(c => !string.IsNullOrEmpty(c.Code))
                .Select(c => new CountryEntity(new(c.Code), c.Name ?? c.Code));
        }

        return Enumerable.Empty<CountryEntity>();
    }

    /// <summary>
    /// Returns Empty when there is no token or the token's user details have no country. Otherwise
    /// the ISO alpha-2 country is looked up in the available list. If it is absent, for example
    /// "CH" not listed, a country with code and name both "CH" is still returned.
    /// </summary>
    public async Task<CountryEntity> GetSelectedCountry()
    {
        var token = await tokenProvider.GetTokenAsync();

        if (token is null)
        {
            return CountryEntity.Empty;
        }

        var details = token.GetLoggedUserDetails();
        if (string.IsNullOrEmpty(details.Country))
        {
            return CountryEntity.Empty;
        }

        var availableCountries = await LoadAvailableCountries();
        var country = availableCountries.FirstOrDefault(c => c.Code.CodeIsoAlpha2 == details.Country) ?? CountryEntity.Empty;
        return country != CountryEntity.Empty ? country : new CountryEntity(new(details.Country!), details.Country!);
    }

    public Task<bool> CanChangeUserCountry()
    {
        return dataLocationStorage.CanSetCountryAsync();
    }

    public IObservable<DataLocationStatus> SaveSelectedCountry(CountryEntity selectedCountry)
    {
        // Created at call time, so the 12 seconds run from here rather than from subscription.
        // Finally disposes it when the sequence ends, fails or is unsubscribed.
        var cts = new CancellationTokenSource(TimeSpan.FromSeconds(MaximumSecondsForMigrationChecking));
        return
            Observable.FromAsync(() => dataLocationStorage.SetCountryAsync(selectedCountry.Code.CodeIsoAlpha2, cts.Token))
                .SelectMany((status) =>
                    {
                        // Only a started migration (Preparing or Starting) is polled; every other
                        // status, including errors, is passed straight through.
                        if (status is DataLocationMigrationStatus { OperationStatus: MigrationOperationStatus.Preparing or MigrationOperationStatus.Starting } migrationStatus)
                        {
                            return GetMigrationStatus(migrationStatus.MigrationId, cts.Token);
                        }

                        return Observable.Return(status);
                    })
                .Catch(Observable.Return(DataLocationStatus.Error))
                .Finally(() => cts.Dispose());
    }

    /// <summary>
    /// Each round waits 3 seconds on the scheduler, queries the status once, and Repeat then starts
    /// the next round. TakeUntil passes the first Completed or Error migration status, or a
    /// DataLocationError, and then stops. Any other reply, such as InProgress, simply leads to
    /// another round, and LastAsync delivers only the final status. A failed query ends the
    /// sequence with an error, which the Catch in SaveSelectedCountry turns into
    /// DataLocationStatus.Error.
    /// </summary>
    private IObservable<DataLocationStatus> GetMigrationStatus(Guid migrationId, CancellationToken token)
    {
        return Observable
            .Timer(TimeSpan.FromSeconds(SecondsBetweenMigrationStatusChecks), TaskScheduler)
            .ObserveOn(TaskScheduler)
            .SelectMany(_ => Observable.FromAsync(() => dataLocationStorage.GetMigrationStatus(migrationId, token)))
            .FirstAsync()
            .Repeat()
            .TakeUntil(status => status is DataLocationMigrationStatus
                                               {
                                                   OperationStatus: MigrationOperationStatus.Completed
                                                                 or MigrationOperationStatus.Error
                                               } or DataLocationError)
            .Where(status => status is DataLocationMigrationStatus or DataLocationError)
            .DefaultIfEmpty(DataLocationMigrationStatus.MigrationStatus(migrationId, MigrationOperationStatus.InProgress))
            .LastAsync();
    }
}
