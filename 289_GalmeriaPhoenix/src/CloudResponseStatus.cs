namespace Galmeria.Phoenix;

/// <summary>
/// The status a cloud (upgrade server) request ends with.
/// </summary>
public enum CloudResponseStatus
{
    Unknown,
    Success,
    NoResponse,
    NotSent,
    Error,
    Failure,
    Aborted,
    Rejected,
    Timeout,
    Latency,
    BadRequest,
    BadResponse,
    InvalidRequest,
    NotFound,
    FileNotFound,
    FwNotAvailable,
    NotAuthorized,
    TokenExpired,
    NotSupportedCountry,
    InternalServerError,
    ServerError,
    ServerNotAvailable,
    UnderMaintenance,
    ServiceCertificate,
    ClientIntegrationGuidelinesError,
    ServerIntegrationGuidelinesError,

    // Other names the callers use for the same values.
    Ok = Success,
    OK = Success,
    Successful = Success,
    Maintenance = UnderMaintenance,
    Cloud = 26
}

/// <summary>
/// The answer to a cloud request: its status and, when it succeeded, its payload.
/// </summary>
public class RequestResult<T>
{
    public CloudResponseStatus ResponseStatus { get; set; }

    public T Result { get; set; }
}
