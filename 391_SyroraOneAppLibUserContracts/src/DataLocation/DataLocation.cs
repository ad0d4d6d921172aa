using Syrora.OneApp.Lib.InternalFramework.Location;

namespace Syrora.OneApp.Lib.User.Contracts.DataLocation;

/// <summary>A country the user's data can be kept in.</summary>
public sealed record CountryEntity(CountryCode Code, string Name)
{
    /// <summary>No country.</summary>
    public static CountryEntity Empty { get; } = new(CountryCode.Empty, string.Empty);
}

/// <summary>Where the user's data is kept, and moving it to another country.</summary>
public interface IDataLocationService
{
    Task<IEnumerable<CountryEntity>> LoadAvailableCountries();

    Task<CountryEntity> GetSelectedCountry();

    Task<bool> CanChangeUserCountry();

    IObservable<DataLocationStatus> SaveSelectedCountry(CountryEntity selectedCountry);
}

/// <summary>The country the user's data will most likely be kept in before they choose.</summary>
public interface IPredictedDataResidencyProvider
{
    Task<CountryEntity> GetPredictedResidencyAsync();
}

/// <summary>The stages of moving the user's data to another country.</summary>
public enum MigrationOperationStatus
{
    NotStarted,
    Preparing,
    Starting,
    InProgress,
    NotFinishedYet,
    Completed,
    Successful,
    Failed,
    Error
}

/// <summary>
/// The outcome of changing the data location: not started, an error, or a migration in some stage.
/// </summary>
public abstract record DataLocationStatus
{
    public static DataLocationStatus NotStarted { get; } = new DataLocationNotStarted();

    public static DataLocationStatus Error { get; } = new DataLocationError();

    public static DataLocationStatus MigrationStatus(Guid migrationId, MigrationOperationStatus operationStatus) =>
        new DataLocationMigrationStatus(migrationId, operationStatus);

    /// <summary>The stage as the service names it; a name it does not know reads as InProgress.</summary>
    public static DataLocationStatus MigrationStatus(Guid migrationId, string operationStatus) =>
        new DataLocationMigrationStatus(migrationId,
            Enum.TryParse(operationStatus, true, out MigrationOperationStatus status) ? status : MigrationOperationStatus.InProgress);
}

public sealed record DataLocationNotStarted : DataLocationStatus;

public sealed record DataLocationError : DataLocationStatus;

public sealed record DataLocationMigrationStatus(Guid MigrationId, MigrationOperationStatus OperationStatus) : DataLocationStatus;
