/*
 * Keeps a snapshot of Rem trimmers in temporary session data. The snapshot can be saved from a
 * trimmer array, loaded back, read as binaural data, or deleted.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    internal interface ISnapshotHelper
    {
        void SaveSnaphotOfRemTrimmersInTemporarySessionData(SessionData sessionData, RemTrimmer[] allRemTrimmers);

        void LoadSnapshotOfRemTrimmersFromTemporarySessionData(SessionData sessionData);

        RealEarMeasurementBinauralData GetSnapshotOfRemTrimmersFromTemporarySessionData(SessionData sessionData);

        void DeleteSnapshotOfRemTrimmersStoredInTemporarySessionData(SessionData sessionData);
    }
}
