/*
 * Starts and closes temporary sessions identified by TemporarySessionId tokens, finds active
 * session ids by owner, copies data between session ids, and reports which session owns the medium
 * connection. A start can optionally transfer that connection and name an explicit source session.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface ITemporarySessionManager
{
    TemporarySessionId StartTemporarySession(TemporarySessionOwner owner, bool transferMediumConnection = false, string explicitSourceSessionId = null);

    void CloseTemporarySession(TemporarySessionId id);

    IEnumerable<string> GetActiveSessionIds(IEnumerable<TemporarySessionOwner> sessionOwners);

    /// <summary>
    /// The same lookup appears twice: this one takes any sequence of owners, and the params
    /// overload below lets owners be listed inline.
    /// </summary>
    string GetFirstActiveSession(IEnumerable<TemporarySessionOwner> sessionOwners);

    string GetFirstActiveSession(params TemporarySessionOwner[] sessionOwners);

    IEnumerable<TemporarySessionId> ActiveTemporarySessions { get; }

    bool IsActiveSession(TemporarySessionId token);

    void CopyData(string source, string target);
    void CopyEusData(string source, string target);

    string SessionThatOwnsMediumConnection { get; }
}
