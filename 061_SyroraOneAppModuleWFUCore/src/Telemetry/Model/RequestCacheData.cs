using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.WFU.Core.Telemetry.Model;

/// <summary>
/// A telemetry report that could not be sent, kept in the database until the next connection
/// (TelemetryRequestSender) under a new id.
/// </summary>
public sealed class RequestCacheData : IStoreable
{
    public RequestCacheData()
    {
    }

    public RequestCacheData(RequestType requestType, UpdateTelemetryRequest request)
    {
        Id = Guid.NewGuid();
        RequestType = requestType;
        Request = request;
    }

    public Guid Id { get; set; }

    public RequestType RequestType { get; set; }

    public UpdateTelemetryRequest? Request { get; set; }
}

/// <summary>
/// A cached report as the previous app version kept it in its key-value storage (read once by
/// RequestCacheMigrationWorker).
/// </summary>
public sealed class LegacyRequestCacheData
{
    public string? RequestId { get; set; }

    public RequestType RequestType { get; set; }

    public UpdateTelemetryRequest? Request { get; set; }
}
