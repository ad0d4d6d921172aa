/*
 * Sends a request of a given RequestType to a URL and returns the response stream wrapped in a
 * PcsQueryResult.
 */
namespace Syrora.MpConfig.Core
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    public interface IPcsQueryProvider
    {
        Task<PcsQueryResult<Stream>> QueryPcs(Uri url, RequestType requestType);
    }
}
