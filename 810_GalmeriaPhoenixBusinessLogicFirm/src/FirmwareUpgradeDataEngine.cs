namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngine;

using System;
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

    [DataMember(Name = "baseUrl", IsRequired = true)]
    public string BaseUrl { get; set; }
}

/// <summary>
/// Client of the firmware update service: each request is a POST of the package identification data (JSON) to
/// {baseUrl}/{request}; the service answers with the request's data (JSON) or an HTTP error status. The outcome goes to the
/// caller's callbacks as a <see cref="CloudResponseStatus"/> with the data on success.
/// </summary>
[Export(typeof(IFirmwareUpgradeDataEngineV1), IsSingleton = true)]
public class FirmwareUpgradeDataEngine : IFirmwareUpgradeDataEngineV1
{
    private static readonly HttpClient HttpClient = new HttpClient();
    private readonly Lazy<ICapabilitiesService> capabilitiesService;

    [ImportingConstructor]
    public FirmwareUpgradeDataEngine(Lazy<ICapabilitiesService> capabilitiesService)
    {
        this.capabilitiesService = capabilitiesService;
    }

    public void RequestAvailableUpdatePackage(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks, HipcConfiguration hipc = null)
        => this.Run<FirmwareUpdatePackage>("package", identificationData, CancellationToken.None, callbacks.UpdatePackageRequestStatusChanged);

    public void RequestAvailableUpdatePackage(UpdatePackageIdentificationData identificationData, IUpdatePackageInfoCallbacks<FirmwareUpdatePackage> callbacks, HipcConfiguration hipc = null, CancellationToken cancellationToken = default)
        => this.Run<FirmwareUpdatePackage>("package", identificationData, cancellationToken, callbacks.GetAvailableUpdatePackageInfoRequestStatusChanged);

    public void GetAvailableUpdatePackageInfo(UpdatePackageIdentificationData identificationData, IUpdatePackageInfoCallbacks<UpdatePackageIdentificationData> callbacks, HipcConfiguration hipc = null)
        => this.Run<UpdatePackageIdentificationData>("packageinfo", identificationData, CancellationToken.None, callbacks.GetAvailableUpdatePackageInfoRequestStatusChanged);

    public void RegisterUpdateStarted(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks)
        => this.Run<string>("updatestarted", identificationData, CancellationToken.None, callbacks.RegisterUpdateStartedRequestStatusChanged);

    public void RegisterUpdateEnded(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks)
        => this.Run<string>("updateended", identificationData, CancellationToken.None, callbacks.RegisterUpdateEndedRequestStatusChanged);

    public void RegisterUpdateFailed(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks)
        => this.Run<string>("updatefailed", identificationData, CancellationToken.None, callbacks.RegisterUpdateFailedRequestStatusChanged);

    public void GetUpdateInformationRequest(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks)
        => this.Run<UpdatePackageIdentificationData>("updateinformation", identificationData, CancellationToken.None, callbacks.GetUpdateInformationRequestStatusChanged);

    private void Run<T>(string request, UpdatePackageIdentificationData identificationData, CancellationToken cancellationToken, Action<CloudResponseStatus, T> report)
    {
        _ = Task.Run(async () =>
        {
            var (status, data) = await this.SendAsync<T>(request, identificationData, cancellationToken).ConfigureAwait(false);
            report(status, data);
        });
    }

    private async Task<(CloudResponseStatus, T)> SendAsync<T>(string request, UpdatePackageIdentificationData identificationData, CancellationToken cancellationToken)
    {
        var capability = await this.capabilitiesService.Value.GetCapability<SoftwareUpdateServiceCapability>(SoftwareUpdateServiceCapability.CapabilityName).ConfigureAwait(false);
        if (capability.Result != ServiceResult.Success || string.IsNullOrEmpty(capability.ResponseData?.BaseUrl))
        {
            return (CloudResponseStatus.ServerNotAvailable, default);
        }

        try
        {
            var content = new StringContent(JsonConvert.SerializeObject(identificationData), Encoding.UTF8, "application/json");
            using var response = await HttpClient.PostAsync(capability.ResponseData.BaseUrl.TrimEnd('/') + "/" + request, content, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return (ToStatus(response.StatusCode), default);
            }

            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return (CloudResponseStatus.Success, JsonConvert.DeserializeObject<T>(text));
        }
        catch (OperationCanceledException)
        {
            return (cancellationToken.IsCancellationRequested ? CloudResponseStatus.Aborted : CloudResponseStatus.Timeout, default);
        }
        catch (HttpRequestException)
        {
            return (CloudResponseStatus.NoResponse, default);
        }
        catch (JsonException)
        {
            return (CloudResponseStatus.BadResponse, default);
        }
    }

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
