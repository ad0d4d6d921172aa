using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Newtonsoft.Json;

namespace Syrora.OneApp.Lib.LogPoints;

/// <summary>
/// The analytics session id as the previous app version stored it.
/// </summary>
public sealed class SessionIdStoreable : IStoreable
{
    [JsonConstructor]
    public SessionIdStoreable(Guid id, string sessionId)
    {
        Id = id;
        SessionId = sessionId;
    }

    public Guid Id { get; }

    public string SessionId { get; }
}
