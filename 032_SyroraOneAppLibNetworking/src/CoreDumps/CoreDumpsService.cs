using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.CoreDumps;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Lib.Networking.CoreDumps.Api;

namespace Syrora.OneApp.Lib.Networking.CoreDumps;

internal sealed class CoreDumpsService : ICoreDumpsService
{
    private readonly IApiCallExecutor _apiCallExecutor;
    private readonly IRestServiceFactory _restServiceFactory;
    private readonly ICapabilityClient<CoreDumpLoggingCapabilityDto> _ccsClient;
    private readonly IAppLogger<CoreDumpsService> _logger;

    public CoreDumpsService(
        IApiCallExecutor apiCallExecutor,
        IRestServiceFactory restServiceFactory,
        ICapabilityClient<CoreDumpLoggingCapabilityDto> ccsClient,
        IAppLogger<CoreDumpsService> logger)
    {
        _apiCallExecutor = apiCallExecutor;
        _restServiceFactory = restServiceFactory;
        _ccsClient = ccsClient;
        _logger = logger;
    }

    /// <summary>
    /// Uploads each device's batch sequentially; one result per input batch, in input order, and a
    /// failed batch does not stop the rest.
    /// </summary>
    public async Task<IEnumerable<UploadCoreDumpsResult>> UploadCoreDumpsAsync(
        IEnumerable<CoreDumpsDto> coreDumpsDtos)
    {
        List<UploadCoreDumpsResult> results = [];

        foreach (CoreDumpsDto dto in coreDumpsDtos)
        {
            results.Add(await UploadCoreDumpAsync(dto));
        }

        return results;
    }

    private async Task<UploadCoreDumpsResult> UploadCoreDumpAsync(CoreDumpsDto coreDumps)
    {
        try
        {
            // Capability is fetched again per batch, so each batch sees the current endpoint and
            // key.
            CoreDumpLoggingCapabilityDto? capability = await GetCapabilityAsync();
            if (capability == null)
            {
                return new UploadCoreDumpsResult(false, null);
            }

            long? lastStoredId = await GetLastStoredCoreDumpIdAsync(
                coreDumps.HiidVersion.ToString(),
            coreDumps.SerialNumber,
                coreDumps.ReleasePackageVersion,
                capability);

            // Remove items older or equal to lastStoredId from coreDumpsDto.Items
            RemoveAlreadySentItemsFromDto(coreDumps, lastStoredId);

            if (!coreDumps.Items.Any())
            {
                _logger.Debug("There is no any new counter to sent");
                // The id is narrowed to int; a stored id above int range would overflow in this
                // cast.
                return new UploadCoreDumpsResult(true, coreDumps.SerialNumber, (int?)lastStoredId);
            }

            bool result = await LogCoreDumpInCloud(coreDumps, capability);
            if (result)
            {
                // After a successful upload the reported id advances to the highest uploaded id;
                // on failure the previous server id is kept so the same dumps are retried later.
                lastStoredId = coreDumps.Items.Max(x => x.CoreDumpId);
            }

            return new UploadCoreDumpsResult(result, coreDumps.SerialNumber, (int?)lastStoredId);
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error during sent core dumps");
            return new UploadCoreDumpsResult(false, null);
        }
    }

    private async Task<long?> GetLastStoredCoreDumpIdAsync(string hiidVersion,
        string serialNumber,
        Version releasePackageVersion,
        CoreDumpLoggingCapabilityDto capability)
    {
        ICoreDumpsApi api = _restServiceFactory.CreateServiceFor<ICoreDumpsApi>(capability.Api.Endpoint);

        GetLastStoredCoreDumpRequestDto request = new GetLastStoredCoreDumpRequestDto(hiidVersion, serialNumber, releasePackageVersion);

        ApiStructResult<long> response = await _apiCallExecutor.ExecuteWithDefaultPolicyAsync(
            () => api.GetLastStoredCoreDump(request, capability.Api.OcpApimSubscriptionKey));

        // Value of the struct result is returned as-is; when the call failed it is expected to be
        // null, which leaves the batch unfiltered.
        return response.Value;
    }

    private async Task<bool> LogCoreDumpInCloud(
        CoreDumpsDto coreDumpsDto, CoreDumpLoggingCapabilityDto capability)
    {
        ICoreDumpsApi api = _restServiceFactory.CreateServiceFor<ICoreDumpsApi>(capability.Api.Endpoint);

        SendCoreDumpRequestDto request = new SendCoreDumpRequestDto(coreDumpsDto);

        ApiResult result = await _apiCallExecutor.ExecuteWithDefaultPolicyAsync(
            () => api.SendCoreDump(request, capability.Api.OcpApimSubscriptionKey));

        if (result.IsSuccessful)
        {
            _logger.Information("Successfully sent {CoreDumpsCount} CoreDumps", coreDumpsDto.Items.Count());
        }
        else
        {
            _logger.Error("Error during sending {coreDumpsDto_Items_Count} CoreDumps. {apiResult_Exception}", coreDumpsDto.Items.Count(), result.Exception);
        }

        return result.IsSuccessful;
    }

    // Private method to filter out items in coreDumpsDto.Items that are <= lastStoredId
    private static void RemoveAlreadySentItemsFromDto(CoreDumpsDto coreDumpsDto, long? lastStoredId)
    {
        // Items without an id sort first and are therefore dropped together with the older ones
        // when the stored id is found.
        List<CoreDumpItem> sortedItems = coreDumpsDto.Items.OrderBy(x => x.CoreDumpId).ToList();

        if (!lastStoredId.HasValue || !sortedItems.Exists(x => x.CoreDumpId.HasValue && x.CoreDumpId.Value == lastStoredId.Value))
        {
            return;
        }

        // Find the item with the CoreDumpId value of lastStoredId and delete it and all items before
        CoreDumpItem itemBefore = sortedItems.First(x => x.CoreDumpId.HasValue && x.CoreDumpId.Value == lastStoredId.Value);
        int index = sortedItems.IndexOf(itemBefore);
        sortedItems.RemoveRange(0, index + 1);

        // Reassign the modified collection back to coreDumpsDto.Items
        coreDumpsDto.Items = sortedItems;
    }

    /// <summary>
    /// A capability counts only when both endpoint and subscription key are present; anything else
    /// disables uploading for this batch.
    /// </summary>
    private async Task<CoreDumpLoggingCapabilityDto?> GetCapabilityAsync()
    {
        CapabilityResult capabilityResult = await _ccsClient.GetCapabilityData();

        if (capabilityResult is CapabilityRetrieved<CoreDumpLoggingCapabilityDto> capabilityDto
            && capabilityDto.CapabilityDto?.Api?.Endpoint != null
            && capabilityDto.CapabilityDto.Api.OcpApimSubscriptionKey != null)
        {
            return capabilityDto.CapabilityDto;
        }

        _logger.Error("There are no values for endpoint or key in CoreDumps ccs");
        return null;
    }
}
