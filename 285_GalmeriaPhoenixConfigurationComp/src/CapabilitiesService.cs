/*
 * Fetches capability data with HTTP POST and caches each pending or successful request as a shared
 * Task, keyed by capability, version and serialized parameters. RegisterCapability records a
 * capability's version and parameters and starts its download; GetCapability reuses that
 * registration, so a call with no parameters of its own builds the same cache key and awaits the
 * registered download. Download is the only way into the cache: callers whose key is already
 * cached get the same task, and a continuation evicts results that did not succeed. Changing the
 * default country or region clears the whole cache, because both values go into every request
 * body. Request turns the expected transport, parsing and configuration failures into an Error
 * response instead of throwing.
 */
namespace Galmeria.Phoenix.Configuration.Composition;

using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

/// <summary>
/// Client of the capability web service (CCS). A capability is fetched with
/// POST {Url}/{capability}/{version}, the body carrying the default country and region and the
/// capability's parameters; the reply's "data" holds the capability. Registered capabilities are
/// downloaded at once and their replies kept, so later GetCapability calls find them completed.
/// </summary>
public class CapabilitiesService : ICapabilitiesService
{
    /// <summary>
    /// Used when a capability has no registration or is registered with a null version.
    /// </summary>
    private static readonly Version DefaultVersion = new Version(1, 0);
    private readonly ILoggerFactory loggerFactory;
    private readonly ICcsConfigurationProvider ccsConfigurationProvider;
    private readonly HttpClient httpClient;
    /// <summary>
    /// A later registration of the same capability replaces the earlier one.
    /// </summary>
    private readonly ConcurrentDictionary<string, (Version Version, JObject Parameters)> registrations = new();
    private readonly ConcurrentDictionary<string, Task<ServiceResponse<JToken>>> downloads = new();
    /// <summary>
    /// Sent in every request body; null until set, which is serialized as JSON null.
    /// </summary>
    private string country;
    private string region;
    private ILogger logger;

    /// <summary>
    /// Created on first use; stays null when no factory was given, hence the null-conditional
    /// calls.
    /// </summary>
    private ILogger Logger => this.logger ??= this.loggerFactory?.CreateLogger<CapabilitiesService>();

    public CapabilitiesService(ILoggerFactory loggerFactory, ICcsConfigurationProvider ccsConfigurationProvider, HttpMessageHandler httpMessageHandler)
    {
        this.loggerFactory = loggerFactory;
        this.ccsConfigurationProvider = ccsConfigurationProvider;
        // Passing false leaves a supplied handler owned by the caller; it is not disposed with
        // this client.
        this.httpClient = httpMessageHandler == null ? new HttpClient() : new HttpClient(httpMessageHandler, false);
    }

    public async Task<ServiceResponse<T>> GetCapability<T>(string capability, object additionalParams = null) where T : class
    {
        var version = DefaultVersion;
        var parameters = ToParameters(additionalParams);
        // A registration always supplies the version, but its parameters are used only when the
        // call gives none; e.g. after registering a capability with { Environment = "Test" }, a
        // call without parameters reuses exactly that cache key.
        if (this.registrations.TryGetValue(capability, out var registration))
        {
            version = registration.Version;
            parameters ??= registration.Parameters;
        }

        var response = await this.Download(capability, version, parameters);
        var result = new ServiceResponse<T>
        {
            Result = response.Result,
            ErrorMessage = response.ErrorMessage,
            AssociatedException = response.AssociatedException,
            ResponseStatusCode = response.ResponseStatusCode
        };
        // Only a successful response is converted; a JsonException from ToObject turns the result
        // into an Error that keeps the HTTP status, and a missing "data" gives Success with null
        // ResponseData.
        if (response.Result == ServiceResult.Success)
        {
            try
            {
                result.ResponseData = response.ResponseData?.ToObject<T>();
            }
            catch (JsonException ex)
            {
                result.Result = ServiceResult.Error;
                result.ErrorMessage = ex.Message;
                result.AssociatedException = ex;
            }
        }

        return result;
    }

    public Task RegisterCapability(string capability, Version version, object additionalParams = null)
    {
        var parameters = ToParameters(additionalParams);
        // The returned task completes when the download ends; a service failure does not throw
        // here but comes back as an Error response.
        this.registrations[capability] = (version ?? DefaultVersion, parameters);
        return this.Download(capability, version ?? DefaultVersion, parameters);
    }

    public Task SetDefaultCountry(string country)
    {
        // Setting the same value keeps the cache; a different one drops every cached download,
        // since the country is part of each request body.
        if (this.country != country)
        {
            this.country = country;
            this.downloads.Clear();
        }

        return Task.CompletedTask;
    }

    public Task SetDefaultRegion(string region)
    {
        if (this.region != region)
        {
            this.region = region;
            this.downloads.Clear();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// A plain string stands for the environment the capability is asked for, as the registration
    /// names it ({ Environment = ... }); any other object gives its properties.
    /// </summary>
    private static JObject ToParameters(object additionalParams)
    {
        // E.g. "Test" becomes {"Environment":"Test"}, and new { a = 1 } becomes {"a":1}.
        return additionalParams switch
        {
            null => null,
            string environment => new JObject { ["Environment"] = environment },
            _ => JObject.FromObject(additionalParams)
        };
    }

    private Task<ServiceResponse<JToken>> Download(string capability, Version version, JObject parameters)
    {
        // With version 1.0 and no parameters the key ends "/1.0/"; the parameters are serialized
        // compactly, so the same values in a different property order give a separate cache entry.
        var key = $"{capability}/{version}/{parameters?.ToString(Formatting.None)}";
        var download = this.downloads.GetOrAdd(key, _ => this.Request(capability, version, parameters));
        // A failed download is not kept, so the next request asks the service again.
        download.ContinueWith(t =>
        {
            if (t.Result.Result != ServiceResult.Success)
            {
                // The key/value overload removes the entry only while it still holds this task, so
                // a newer download stored after a cache clear is not dropped.
                this.downloads.TryRemove(new KeyValuePair<string, Task<ServiceResponse<JToken>>>(key, download));
            }
        }, TaskScheduler.Default);
        return download;
    }

    private async Task<ServiceResponse<JToken>> Request(string capability, Version version, JObject parameters)
    {
        try
        {
            // The address is read from the configuration on every request; when it is missing or
            // empty, an Error is returned without any network call.
            var url = this.ccsConfigurationProvider.GetCcsEnvironmentConfiguration()?.Element("Url")?.Value;
            if (string.IsNullOrEmpty(url))
            {
                return new ServiceResponse<JToken> { Result = ServiceResult.Error, ErrorMessage = "No CCS address configured" };
            }

            // Parameters are merged after the defaults, so a parameter named country or region
            // replaces the default value.
            var body = new JObject { ["country"] = this.country, ["region"] = this.region };
            if (parameters != null)
            {
                body.Merge(parameters);
            }

            // The trailing slash makes the relative path append to the base path; without it a
            // base ending in "/ccs" would lose that segment, and the capability name is escaped so
            // it stays one segment.
            var address = new Uri(new Uri(url.EndsWith("/") ? url : url + "/"), $"{Uri.EscapeDataString(capability)}/{version}");
            using var content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            using var httpResponse = await this.httpClient.PostAsync(address, content).ConfigureAwait(false);
            var text = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The response body becomes the error message, or the reason phrase when the body is
            // empty, and the status code is kept.
            if (!httpResponse.IsSuccessStatusCode)
            {
                this.Logger?.LogWarning($"CCS> Capability '{capability}' {version}: {(int)httpResponse.StatusCode} {httpResponse.ReasonPhrase}");
                return new ServiceResponse<JToken>
                {
                    Result = ServiceResult.Error,
                    ErrorMessage = string.IsNullOrEmpty(text) ? httpResponse.ReasonPhrase : text,
                    ResponseStatusCode = httpResponse.StatusCode
                };
            }

            // JObject.Parse throws a JsonException subclass when the text is not a JSON object,
            // which the catch below turns into an Error.
            return new ServiceResponse<JToken>
            {
                Result = ServiceResult.Success,
                ResponseData = JObject.Parse(text)["data"],
                ResponseStatusCode = httpResponse.StatusCode
            };
        }
        catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException || ex is UriFormatException)
        {
            // TaskCanceledException covers HttpClient timeouts; exception types outside this
            // filter propagate through the returned task.
            this.Logger?.LogWarning($"CCS> Capability '{capability}' {version} failed: {ex.Message}");
            return new ServiceResponse<JToken> { Result = ServiceResult.Error, ErrorMessage = ex.Message, AssociatedException = ex };
        }
    }
}
