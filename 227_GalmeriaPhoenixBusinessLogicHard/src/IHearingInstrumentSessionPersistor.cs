/*
 * Compares two session data instances per side for exportable changes. It writes session data to
 * the given sides either synchronously or asynchronously with commit settings.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Provides functionality to persist a HearingInstrumentSession on a medium
/// </summary>
public interface IHearingInstrumentSessionPersistor
{
    /// <summary>
    /// The result is sideable, so each side reports its own modification state.
    /// </summary>
    Sideable<ExportableDataModification> IsExportableDataModified(SessionData sessionData1, SessionData sessionData2);

    void PersistSessionData(SessionData sessionData, StrictSide[] sides);
    Task PersistSessionDataAsync(SessionData sessionData, StrictSide[] sides, CommitSessionDataTransactionSettings commitSettings);
}
