/*
 * Snapshots instrument settings, tagged by SnapshotType, and real-ear data for the whole session.
 * Restores target one side. It also reports instrument connection per side.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IHearingInstrumentDataAccessor
    {
        void CreateInstrumentsSnapshot(SessionData sessionData, SnapshotType snapshotType);
        void RestoreInstrumentFromSnapshot(SessionData sessionData, StrictSide side, SnapshotType snapshotType);
        void CreateRealEarDataSnapshot(SessionData sessionData);
        void RestoreRealEarData(SessionData sessionData, StrictSide side);
        Sideable<bool> AreInstrumentsConnected(string fittingSessionId);

    }
}
