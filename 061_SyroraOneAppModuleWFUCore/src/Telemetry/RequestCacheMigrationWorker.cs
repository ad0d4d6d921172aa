/*
 * Moves cached telemetry requests from legacy key-value storage into the SQL repository. A legacy
 * index key holds a JSON string of request ids joined by '|'; each id is itself a legacy key whose
 * JSON value is deserialized and inserted as a RequestCacheData. All inserts share one
 * transaction, so any exception rolls back the batch and Execute returns false.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;

namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

public sealed class RequestCacheMigrationWorker : IMigrationWorker
{
    private const string CachedElementsKey = "wfu_telemetry_cached_elements";
    private const char IdElementSeparator = '|';

    private readonly ILegacyDataManager _dataManager;
    private readonly IRepository<RequestCacheData> _sqlRepository;
    private readonly ITransactionFactory _transactionFactory;
    private readonly IAppLogger<RequestCacheMigrationWorker> _logger;

    public RequestCacheMigrationWorker(ILegacyDataManager dataManager,
        IRepository<RequestCacheData> sqlRepository,
        ITransactionFactory transactionFactory,
        IAppLogger<RequestCacheMigrationWorker> logger)
    {
        _dataManager = dataManager;
        _sqlRepository = sqlRepository;
        _transactionFactory = transactionFactory;
        _logger = logger;
    }

    public async Task<bool> Execute()
    {
        var requestIdsJson = await _dataManager.ReadFromLegacyStorage(CachedElementsKey);
        if (!string.IsNullOrWhiteSpace(requestIdsJson))
        {
            // The stored value is a JSON-encoded string, so it is deserialized to a string before
            // splitting; "\"a|b\"" yields a|b and then the ids a and b.
            var requestIds = JsonSerializer.Deserialize<string>(requestIdsJson)!;
            var requestIdEnumerable = SplitRequestIds(requestIds);
            // Declared outside the try so the catch can roll back; it stays null if
            // BeginTransactionAsync itself throws.
            ITransaction transaction = null;
            try
            {
                transaction = await _transactionFactory.BeginTransactionAsync();
                foreach (var requestId in requestIdEnumerable)
                {
                    var jsonString = await _dataManager.ReadFromLegacyStorage(requestId);
                    // Missing or blank legacy entries are skipped rather than failing the
                    // migration.
                    if (!string.IsNullOrWhiteSpace(jsonString))
                    {
                        var guid = JsonSerializer.Deserialize<LegacyRequestCacheData>(jsonString);

                        // Entries without a RequestId are skipped, but a RequestId that is not a
                        // Guid makes Guid.Parse throw and rolls back the whole batch.
                        if (guid?.RequestId != null)
                        {
                            var rqData = new RequestCacheData
                            {
                                Id = Guid.Parse(guid.RequestId),
                                RequestType = guid.RequestType,
                                Request = guid.Request
                            };

                            await _sqlRepository.InsertAsync(rqData);
                        }
                    }
                }

                // Committed only after every entry has been inserted.
                await transaction.CommitAsync();
            }
            catch (Exception e)
            {
                _logger.LogOperationFailed(e);
                if (transaction is not null)
                {
                    await transaction.RollbackAsync();
                }

                return false;
            }
        }

        // Also reached when the legacy index is missing or blank.
        return true;
    }

    private static IEnumerable<string> SplitRequestIds(string requestIds)
    {
        // Splitting an empty string would give one empty id, so an empty sequence is returned
        // instead.
        IEnumerable<string> result = !string.IsNullOrEmpty(requestIds)
            ? requestIds.Split(IdElementSeparator)
            : Enumerable.Empty<string>();
        return result;
    }
}
