/*
 * Moves the cached left and right hearing instruments from two legacy storage keys into the SQL
 * repository as one record. Each JSON string is deserialized to DetectedHearingInstrument with the
 * converters set up in the constructor. Both sides are wrapped in a
 * DetectedHearingInstrumentStoreable under a fixed id and written inside a transaction. Execute
 * returns true when there is nothing to migrate or the write committed, and false when any step in
 * between throws.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

public sealed class DetectedHearingInstrumentMigrationWorker : IMigrationWorker
{
    private readonly ILegacyDataManager dataManager;
    private readonly IRepository<DetectedHearingInstrumentStoreable> sqlRepository;
    private readonly ITransactionFactory transactionFactory;
    /// <summary>
    /// Fixed id, so the migrated pair always lands under the same record key.
    /// </summary>
    private readonly Guid _dbKey = new Guid("9294cd8c-af7e-474e-a406-a55b98db9261");
    private readonly JsonSerializerOptions _jsonSerializerOptions;

    private const string LeftHiKey = "Hal_Cache_LeftHi";
    private const string RightHiKey = "Hal_Cache_RightHi";

    public DetectedHearingInstrumentMigrationWorker(ILegacyDataManager dataManager,
        IRepository<DetectedHearingInstrumentStoreable> sqlRepository, ITransactionFactory transactionFactory)
    {
        this.dataManager = dataManager;
        this.sqlRepository = sqlRepository;
        this.transactionFactory = transactionFactory;
        // These converters turn the interface-typed and object-typed members of the legacy JSON
        // into concrete types. HearingInstrumentConverter is absent because the target here is
        // already the concrete DetectedHearingInstrument.
        _jsonSerializerOptions = new JsonSerializerOptions
        {
            Converters =
            {
                new InternalFramework.Json.VersionSerializationConverter(),
                new IdentificationDataSerializationConverter(),
                new FirmwareDataSerializationConverter(),
                new RawHiidDataConverter(),
                new HiidObjectToTypeConverter()
            }
        };
    }

    public async Task<bool> Execute()
    {
        var legacyDataLeft = await dataManager.ReadFromLegacyStorage(LeftHiKey);
        var legacyDataRight = await dataManager.ReadFromLegacyStorage(RightHiKey);

        // When both keys are blank, the migration counts as done; when only one is blank, that
        // side is stored as null.
        if (string.IsNullOrWhiteSpace(legacyDataLeft) && string.IsNullOrWhiteSpace(legacyDataRight))
        {
            return true;
        }

        ITransaction transaction = null;
        try
        {
            var deserializedLeft = string.IsNullOrWhiteSpace(legacyDataLeft)
                ? null
                : JsonSerializer.Deserialize<DetectedHearingInstrument>(legacyDataLeft, _jsonSerializerOptions);
            var deserializedRight = string.IsNullOrWhiteSpace(legacyDataRight)
                ? null
                : JsonSerializer.Deserialize<DetectedHearingInstrument>(legacyDataRight, _jsonSerializerOptions);

            var hiStoreable = new DetectedHearingInstrumentStoreable(_dbKey, deserializedLeft, deserializedRight);
            // The transaction starts only after both sides deserialize, so a JSON error reaches
            // the catch with transaction still null and nothing to roll back.
            transaction = await transactionFactory.BeginTransactionAsync();
            await sqlRepository.PutAsync(hiStoreable);
            await transaction.CommitAsync();
            return true;
        }
        catch (Exception)
        {
            // Any deserialization or storage failure reports false instead of throwing, leaving
            // the legacy data untouched; a begun transaction is rolled back.
            if (transaction is not null)
            {
                await transaction.RollbackAsync();
            }

            return false;
        }
    }
}
