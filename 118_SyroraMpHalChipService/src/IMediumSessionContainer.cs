/*
 * Creates, finds and closes medium sessions by id and assigns media to them; GetSession may return
 * null.
 */
namespace Syrora.MpHal.ChipService;

internal interface IMediumSessionContainer
{
    void CreateSession(string sessionId, SessionData sessionData);
    Task AssignMediumAsync(string sessionId, string mediumConnectionString, CancellationToken cancellationToken);
    Task CloseSessionAsync(string sessionId);
    IMediumSession? GetSession(string sessionId);
}
