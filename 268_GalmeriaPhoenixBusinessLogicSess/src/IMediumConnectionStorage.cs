/*
 * Storage contract for medium connection sessions, reached either by their own id or through the
 * fitting session they belong to. The Find lookups each come as a plain method paired with a Try
 * form that reports success as a bool and returns the value through an out parameter.
 */
#nullable enable
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IMediumConnectionStorage
{
    bool TryGetOrCreateMediumConnectionForWrite(string mediumConnectionId, out IMediumConnectionSessionTransaction transaction);

    MediumConnectionSession GetMediumConnectionForRead(string mediumConnectionId);

    bool TryGetMediumConnectionForWrite(string mediumConnectionId, out IMediumConnectionSessionTransaction transaction);

    bool TryDeleteMediumConnection(string mediumConnectionId);

    /// <summary>
    /// Maps a fitting session id to its medium connection id; FindSessionIdForMediumConnectionId
    /// maps the other way.
    /// </summary>
    string FindMediumConnectionId(string fittingSessionId);

    bool TryFindMediumConnectionId(string fittingSessionId, out string mediumConnectionId);

    MediumConnectionSession FindMediumConnectionForRead(string fittingSessionId);

    bool TryFindMediumConnectionForRead(string fittingSessionId, out MediumConnectionSession mediumConnection);

    IMediumConnectionSessionTransaction FindMediumConnectionForWrite(string fittingSessionId);

    bool TryFindMediumConnectionForWrite(string fittingSessionId, out IMediumConnectionSessionTransaction mediumConnectionTransaction);

    string FindSessionIdForMediumConnectionId(string mediumConnectionId);

    bool TryFindSessionIdForMediumConnectionId(string mediumConnectionId, out string fittingSessionId);
}
