/*
 * Carries a session id and the medium's string key-value properties.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.Medium.Events;

public sealed class MediumEvent(string sessionId, IDictionary<string, string> mediumProperties)
{
    public string SessionId { get; } = sessionId;
    
    public IDictionary<string, string> MediumProperties { get; } = mediumProperties;
}
