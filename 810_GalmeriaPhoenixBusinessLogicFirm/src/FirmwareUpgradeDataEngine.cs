/*
 * Client for the firmware update service over HTTP. Service requests go through SendAsync, which
 * looks up the service's base URL from the capabilities service and posts the identification data
 * as JSON to the base URL plus the request name. ExchangeAsync then turns the reply, or the
 * exception, into a CloudResponseStatus and the deserialized data. The V1 methods hand that pair
 * to a callback from a thread-pool task and return at once. The task-returning methods await it
 * instead and wrap it in a RequestResult, except IsAlive, which returns a bool. RetrieveBlobData
 * skips the lookup and downloads bytes with a GET, and one static HttpClient carries every
 * request.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngine;

using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using UpdatePackageIdentificationData = Galmeria.Phoenix.BusinessLogic.UpgradeSession.UpdatePackageIdentificationData;
using Newtonsoft.Json;

/// <summary>The firmware update service's address, as the capability service (CCS) publishes it.</summary>
[DataContract(Namespace = "")]
public class SoftwareUpdateServiceCapability
{
    /// <summary>The capability the start registers (with the DfuEnvironment setting).</summary>
    public const string CapabilityName = "esoftwareupdateservice";

    /// <summary>
    /// SendAsync treats a null or empty value as no service: every request then ends as
    /// ServerNotAvailable without any HTTP call.
    /// </summary>
    [DataMember(Name = "baseUrl", IsRequired = true)]
    public string BaseUrl { get; set; }
}

/// <summary>
/// Client of the firmware update service: each request is a POST of the package identification data (JSON) to
/// {baseUrl}/{request}; the service answers with the request's data (JSON) or an HTTP error status. The outcome goes to the
/// caller's callbacks as a <see cref="CloudResponseStatus"/> with the data on success (V1), or comes back as the task's
/// <see cref="RequestResult{T}"/> (V2, the online engine of the upgrade sessions).
/// </summary>
[Export(typeof(IFirmwareUpgradeDataEngineV1), IsSingleton = true)]
[Export("Online", typeof(IFirmwareUpgradeDataEngineV2), IsSingleton = true)]
public class FirmwareUpgradeDataEngine : IFirmwareUpgradeDataEngineV1, IFirmwareUpgradeDataEngineV2
{
    /// <summary>
    /// Shared by every request of every instance. No timeout is set here, so HttpClient's own
    /// timeout applies; when it expires, it surfaces as an OperationCanceledException that
    /// ExchangeAsync maps to Timeout.
    /// </summary>
    private static readonly HttpClient HttpClient = new HttpClient();
    /// <summary>
    /// Resolved on the first SendAsync, which asks it again for the capability on every request;
    /// nothing is cached here.
    /// </summary>
    private readonly Lazy<ICapabilitiesService> capabilitiesService;

    [ImportingConstructor]
    public FirmwareUpgradeDataEngine(Lazy<ICapabilitiesService> capabilitiesService)
    {
        this.capabilitiesService = capabilitiesService;
    }

    /// <summary>
    /// Returns before anything is sent. The callback later receives the status and the package on a
    /// thread-pool thread, and the request cannot be cancelled.
    /// </summary>
    public void RequestAvailableUpdatePackage(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks, HipcConfiguration hipc = null)
        => this.Run<FirmwareUpdatePackage>("package", identificationData, CancellationToken.None, callbacks.UpdatePackageRequestStatusChanged);

    /// <summary>
    /// Cancellable variant of the same request: a cancelled token makes the callback receive
    /// Aborted.
    /// </summary>
    public void RequestAvailableUpdatePackage(UpdatePackageIdentificationData identificationData, IUpdatePackageInfoCallbacks<FirmwareUpdatePackage> callbacks, HipcConfiguration hipc = null, CancellationToken cancellationToken = default)
        => this.Run<FirmwareUpdatePackage>("package", identificationData, cancellationToken, callbacks.GetAvailableUpdatePackageInfoRequestStatusChanged);

    /// <summary>
    /// The packageinfo answer is deserialized as UpdatePackageIdentificationData, not as a package.
    /// </summary>
    public void GetAvailableUpdatePackageInfo(UpdatePackageIdentificationData identificationData, IUpdatePackageInfoCallbacks<UpdatePackageIdentificationData> callbacks, HipcConfiguration hipc = null)
        => this.Run<UpdatePackageIdentificationData>("packageinfo", identificationData, CancellationToken.None, callbacks.GetAvailableUpdatePackageInfoRequestStatusChanged);

    /// <summary>
    /// The answer body must be a JSON string or null; an object or array body fails to deserialize
    /// and reports BadResponse.
    /// </summary>
    public void RegisterUpdateStarted(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks)
        => this.Run<string>("updatestarted", identificationData, CancellationToken.None, callbacks.RegisterUpdateStartedRequestStatusChanged);

    public void RegisterUpdateEnded(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks)
        => this.Run<string>("updateended", identificationData, CancellationToken.None, callbacks.RegisterUpdateEndedRequestStatusChanged);

    public void RegisterUpdateFailed(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks)
        => this.Run<string>("updatefailed", identificationData, CancellationToken.None, callbacks.RegisterUpdateFailedRequestStatusChanged);

    public void GetUpdateInformationRequest(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks)
        => this.Run<UpdatePackageIdentificationData>("updateinformation", identificationData, CancellationToken.None, callbacks.GetUpdateInformationRequestStatusChanged);

    /// <summary>
    /// Posts a body of "null" and keeps only the status. The result is true for Success and false
    /// for an HTTP error, a failed exchange or a body that does not deserialize as IsAliveResult.
    /// </summary>
    public async Task<bool> IsAlive(CancellationToken cancellationToken)
        => (await this.SendAsync<IsAliveResult>("isalive", null, cancellationToken).ConfigureAwait(false)).Item1 == CloudResponseStatus.Success;

    /// <summary>
    /// Same endpoints as the V1 register calls, but awaited and without a cancellation token.
    /// </summary>
    public Task<RequestResult<string>> RegisterUpdateStarted(UpdatePackageIdentificationData request)
        => this.RequestAsync<string>("updatestarted", request, CancellationToken.None);

    public Task<RequestResult<string>> RegisterUpdateEnded(UpdatePackageIdentificationData request)
        => this.RequestAsync<string>("updateended", request, CancellationToken.None);

    public Task<RequestResult<string>> RegisterUpdateFailed(UpdatePackageIdentificationData request)
        => this.RequestAsync<string>("updatefailed", request, CancellationToken.None);

    /// <summary>Development packages are asked for with the query "allowDevelopmentPackages=true".</summary>
    public Task<RequestResult<FirmwareUpdatePackage>> RequestAvailableUpdatePackage(UpdatePackageIdentificationData availablePackageData, HipcConfiguration hipc, bool allowDevelopmentPackages, CancellationToken cancellationToken)
        => this.RequestAsync<FirmwareUpdatePackage>(allowDevelopmentPackages ? "package?allowDevelopmentPackages=true" : "package", availablePackageData, cancellationToken);

    /// <summary>
    /// One package request per identification: the packages found, or the first failure's status when none is found.
    /// </summary>
    public async Task<RequestResult<FirmwareUpdatePackage[]>> RequestAvailableUpdatePackages(UpdatePackageIdentificationData[] availablePackageDatum, HipcConfiguration hipc, bool allowDevelopmentPackages, CancellationToken cancellationToken)
    {
        // All requests run at once, and WhenAll keeps input order, so results[i] belongs to
        // availablePackageDatum[i].
        var results = await Task.WhenAll(availablePackageDatum.Select(data => this.RequestAvailableUpdatePackage(data, hipc, allowDevelopmentPackages, cancellationToken))).ConfigureAwait(false);
        var found = results.Where(result => result.ResponseStatus == CloudResponseStatus.Success).Select(result => result.Result).ToArray();
        // Example: statuses NotFound, Success, Timeout give Success with one package; NotFound,
        // Timeout give NotFound, the first request's status; an empty input gives Success with an
        // empty array.
        return new RequestResult<FirmwareUpdatePackage[]>
        {
            ResponseStatus = found.Length > 0 || results.Length == 0 ? CloudResponseStatus.Success : results[0].ResponseStatus,
            Result = found,
        };
    }

    /// <summary>The package's zip, downloaded from its content URL.</summary>
    public async Task<RequestResult<FirmwareUpdatePackage>> RetrieveBlobData(string contentUrl, CancellationToken cancellationToken)
    {
        // No capability lookup here: contentUrl is fetched as given and the body is read as raw
        // bytes, so the JsonException branch cannot occur.
        var (status, zipData) = await ExchangeAsync(() => HttpClient.GetAsync(contentUrl, cancellationToken), content => content.ReadAsByteArrayAsync(), cancellationToken).ConfigureAwait(false);
        // Every failure leaves zipData null, so Result is null exactly when the status is not
        // Success.
        return new RequestResult<FirmwareUpdatePackage> { ResponseStatus = status, Result = zipData == null ? null : new FirmwareUpdatePackage { ZipData = zipData } };
    }

    private async Task<RequestResult<T>> RequestAsync<T>(string request, UpdatePackageIdentificationData identificationData, CancellationToken cancellationToken)
    {
        var (status, data) = await this.SendAsync<T>(request, identificationData, cancellationToken).ConfigureAwait(false);
        return new RequestResult<T> { ResponseStatus = status, Result = data };
    }

    private void Run<T>(string request, UpdatePackageIdentificationData identificationData, CancellationToken cancellationToken, Action<CloudResponseStatus, T> report)
    {
        // The discarded task starts the exchange on the thread pool. When it ends, report is
        // called once from there, with default data (null for reference types) on every
        // non-success status.
        _ = Task.Run(async () =>
        {
            var (status, data) = await this.SendAsync<T>(request, identificationData, cancellationToken).ConfigureAwait(false);
            report(status, data);
        });
    }

    private async Task<(CloudResponseStatus, T)> SendAsync<T>(string request, UpdatePackageIdentificationData identificationData, CancellationToken cancellationToken)
    {
        var capability = await this.capabilitiesService.Value.GetCapability<SoftwareUpdateServiceCapability>(SoftwareUpdateServiceCapability.CapabilityName).ConfigureAwait(false);
        // A failed lookup and a missing base URL both end here, before any HTTP request.
        if (capability.Result != ServiceResult.Success || string.IsNullOrEmpty(capability.ResponseData?.BaseUrl))
        {
            return (CloudResponseStatus.ServerNotAvailable, default);
        }

        var content = new StringContent(JsonConvert.SerializeObject(identificationData), Encoding.UTF8, "application/json");
        // Example: a base URL ending in "/svc/" with request "package" gives ".../svc/package",
        // since TrimEnd leaves a single slash between them. The body is deserialized inside
        // ExchangeAsync, so a malformed answer becomes BadResponse.
        return await ExchangeAsync(
            () => HttpClient.PostAsync(capability.ResponseData.BaseUrl.TrimEnd('/') + "/" + request, content, cancellationToken),
            async answer => JsonConvert.DeserializeObject<T>(await answer.ReadAsStringAsync().ConfigureAwait(false)),
            cancellationToken).ConfigureAwait(false);
    }

    /// <summary>Sends one request; the answer's data is read on success, an HTTP error or a failed exchange gives its status.</summary>
    private static async Task<(CloudResponseStatus, T)> ExchangeAsync<T>(Func<Task<HttpResponseMessage>> send, Func<HttpContent, Task<T>> read, CancellationToken cancellationToken)
    {
        try
        {
            // The response is disposed when the method returns, after its content has been read.
            using var response = await send().ConfigureAwait(false);
            // ToStatus maps each non-2xx answer, and its body is never read.
            if (!response.IsSuccessStatusCode)
            {
                return (ToStatus(response.StatusCode), default);
            }

            return (CloudResponseStatus.Success, await read(response.Content).ConfigureAwait(false));
        }
        catch (OperationCanceledException)
        {
            // A token the caller cancelled means Aborted; any other cancellation, such as
            // HttpClient's own timeout, means Timeout.
            return (cancellationToken.IsCancellationRequested ? CloudResponseStatus.Aborted : CloudResponseStatus.Timeout, default);
        }
        catch (HttpRequestException)
        {
            // Connection-level failures arrive as HttpRequestException and become NoResponse;
            // other exception types are not caught here and propagate.
            return (CloudResponseStatus.NoResponse, default);
        }
        catch (JsonException)
        {
            // Newtonsoft's reader and serialization exceptions derive from JsonException, so a
            // body that cannot be parsed, or parses to the wrong type, lands here.
            return (CloudResponseStatus.BadResponse, default);
        }
    }

    /// <summary>
    /// Only called with non-success codes. Examples: 401 and 403 both give NotAuthorized, 408 and
    /// 504 give Timeout, and 503 gives UnderMaintenance; unlisted codes such as 409 or 502 give
    /// Error.
    /// </summary>
    private static CloudResponseStatus ToStatus(HttpStatusCode code) => code switch
    {
        HttpStatusCode.BadRequest => CloudResponseStatus.BadRequest,
        HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden => CloudResponseStatus.NotAuthorized,
        HttpStatusCode.NotFound => CloudResponseStatus.NotFound,
        HttpStatusCode.InternalServerError => CloudResponseStatus.InternalServerError,
        HttpStatusCode.ServiceUnavailable => CloudResponseStatus.UnderMaintenance,
        HttpStatusCode.GatewayTimeout or HttpStatusCode.RequestTimeout => CloudResponseStatus.Timeout,
        _ => CloudResponseStatus.Error,
    };
}
