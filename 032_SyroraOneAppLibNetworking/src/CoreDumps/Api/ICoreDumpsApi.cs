/*
 * Refit interface for two POST endpoints, each sending an Ocp-Apim-Subscription-Key header. One
 * asks for the last stored core dump as a nullable long, and the other sends core dump data.
 */
using Refit;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.CoreDumps.Api;

internal interface ICoreDumpsApi
{
    [Post("/GetLastStoredCoreDump")]
    Task<long?> GetLastStoredCoreDump(
        [Body] GetLastStoredCoreDumpRequestDto requestDto,
        [Header("Ocp-Apim-Subscription-Key")] string subscriptionKey);

    [Post("/LogCoreDumpData")]
    Task SendCoreDump(
        [Body] SendCoreDumpRequestDto request,
        [Header("Ocp-Apim-Subscription-Key")] string subscriptionKey);
}
