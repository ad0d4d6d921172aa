/*
 * Performs one HTTP GET against PCS and wraps the outcome in a PcsQueryResult instead of throwing.
 * Plain queries and downloads use different named clients from the HTTP client factory, and each
 * request carries an X-UnEncoded header. When the server marks a successful response body as
 * shared-secret encrypted, the body is passed through the decrypter; otherwise the raw stream is
 * returned. The result separates transport or read exceptions, non-success HTTP status codes and
 * success.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig.Core;

public static class HttpClientExtensions
{
    public static void AddHeaderIfMissing(this HttpClient httpClient, string name, string value)
    {
      // Checking first means repeated calls on the same client leave the header set once instead
      // of adding it again.
      if (httpClient.DefaultRequestHeaders.TryGetValues(name, out var _) == false)
      {
        httpClient.DefaultRequestHeaders.Add(name, value);
      }
    }
}

public class PcsQueryProvider : IPcsQueryProvider
{
    private readonly IHttpClientFactory httpClientFactory;
    private readonly ILoggerFactory? loggerFactory;
    private ILogger? logger;
    private readonly IDecrypter decrypter;

    /// <summary>
    /// Null when no logger factory was injected, which is why every log call below uses the
    /// null-conditional operator.
    /// </summary>
    private ILogger? Logger => logger ??= loggerFactory?.CreateLogger<PcsQueryProvider>();

    public PcsQueryProvider(IDecrypter decrypter, IHttpClientFactory httpClientFactory, ILoggerFactory? loggerFactory)
    {
        this.decrypter = decrypter;
        this.loggerFactory = loggerFactory;
        this.httpClientFactory = httpClientFactory;
    }

    public async Task<PcsQueryResult<Stream>> QueryPcs(Uri url, RequestType requestType = RequestType.Query)
    {
        // Only RequestType.Query selects the query client; Download and any other value get the
        // download client.
        var httpClient = requestType switch
        {
            RequestType.Query => httpClientFactory.CreateClient("PcsQueryClient"),
          _ => httpClientFactory.CreateClient("PcsDownloadClient")
        };
        httpClient.AddHeaderIfMissing("X-UnEncoded", "1");
        HttpResponseMessage response;

        try
        {
            Logger?.LogInformation($"PCS> Querying PCS for the following Uri: '{url}'");
            response = await httpClient.GetAsync(url).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            var msg = $"PCS> Error occured while making a request to the following Uri: '{url}'";
            Logger?.LogError(ex, msg);
            return new PcsQueryResult<Stream>()
            {
                Data = null,
                Result = PcsResult.Exception,
                Exception = ex,
                ErrorMessage = msg
            };
        }

        // No body is read for a failed status; the caller gets the status code, plus the status
        // and reason text in ErrorMessage.
        if (!response.IsSuccessStatusCode)
        {
            var msg = $"Could not query PCS - failing Uri: '{url}'. PackageStatus:'{response.StatusCode}' Reason:'{response.ReasonPhrase}'";
            Logger?.LogError("PCS> " + msg);
            return new PcsQueryResult<Stream>()
            {
                Data = null,
                Result = PcsResult.HttpError,
                ErrorMessage = msg,
                HttpStatusCode = response.StatusCode
            };
        }

        try
        {
            // Both the header name and the exact value SHARED-SECRET-ENCRYPTION must be present;
            // any other value leaves the stream as received.
            var hasEncryptedContent = response.Headers.Contains("X-GALMERIA-ENCRYPTION") && response.Headers.GetValues("X-GALMERIA-ENCRYPTION").Contains("SHARED-SECRET-ENCRYPTION");
            var contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);

            var content = hasEncryptedContent ? decrypter.Decrypt(contentStream) : contentStream;

            return new PcsQueryResult<Stream>()
            {
                Data = content,
                Result = PcsResult.Success,
                HttpStatusCode = response.StatusCode,
            };
        }
        catch(Exception ex)
        {
            var msg = $"PCS> Error while parsing content returned from: {url}.";
            Logger?.LogError(ex, msg);
            // Failures while reading or decrypting the body come back as PcsResult.Exception with
            // HttpStatusCode unset, even though the server answered with success.
            return new PcsQueryResult<Stream>()
            {
                Result = PcsResult.Exception,
                Exception = ex,
                ErrorMessage = msg
            };
        }
    }
}
