/*
 * Returns an HttpClient for the API URL passed in.
 */
using System.Net.Http;

namespace Syrora.OneApp.Lib.Networking.Tools.Rest;

internal interface IHttpClientFactory
{
    HttpClient GetHttpClient(string apiUrl);
}
