using System.Net.Http;

namespace Syrora.OneApp.Lib.Networking.Tools.Rest;

/// <summary>
/// Caches one HttpClient per base address for the process lifetime; clients are never removed or
/// disposed.
/// </summary>
internal sealed class HttpClientFactory : IHttpClientFactory
{
    private readonly List<HttpClient> _allClients = new List<HttpClient>();

    public HttpClient GetHttpClient(string apiUrl)
    {
        // The URL string is compared against the client's Uri. SingleOrDefault throws if two
        // cached clients ever match the same address.
        // One lookup-or-create at a time: services created on several threads ask for the same address.
        lock (_allClients)
            return _allClients.SingleOrDefault(client => client.BaseAddress != null && client.BaseAddress.Equals(apiUrl) ) ?? CreateHttpClient(apiUrl);
        
    }
    
    /// <summary>
    /// Every request through this client times out after 30 seconds, and each retry attempt gets
    /// its own 30 seconds.
    /// </summary>
    private HttpClient CreateHttpClient(string apiUrl)
    {
        var client = new HttpClient()
        {
            BaseAddress = new Uri(apiUrl),
            Timeout = TimeSpan.FromSeconds(30)
        };

        _allClients.Add(client);
        return client;
    }
}
