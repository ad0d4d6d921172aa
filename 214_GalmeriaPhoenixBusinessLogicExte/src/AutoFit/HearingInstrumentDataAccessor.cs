/*
 * Keeps snapshots of the hearing instrument configuration and of the real-ear data in the
 * session's AutoFitManagerState, so that single sides can be put back later. The restore methods
 * read what the snapshot methods saved. RestoreInstrumentFromSnapshot therefore needs an earlier
 * CreateInstrumentsSnapshot for the same SnapshotType, and RestoreRealEarData needs an earlier
 * CreateRealEarDataSnapshot.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using System;
    using System.Globalization;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IHearingInstrumentDataAccessor), IsSingleton = true)]
    internal class HearingInstrumentDataAccessor : CommonDataAccessor, IHearingInstrumentDataAccessor
    {
        [ImportingConstructor]
        public HearingInstrumentDataAccessor(
            Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            Lazy<IRemConnectionStorage> remConnectionStorage,
            [Instance(IsOptional = true)] ILogging<HearingInstrumentDataAccessor> logging = null)
            : base(remConnectionStorage, mediumConnectionStorage, logging)
        {
        }

        /// <summary>
        /// An existing snapshot of the same type is removed first, so each SnapshotType holds only
        /// the latest configuration.
        /// </summary>
        public void CreateInstrumentsSnapshot(SessionData sessionData, SnapshotType snapshotType)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            if (autoFitManagerState.HIConfigurationSnapshots.ContainsKey(snapshotType))
            {
                autoFitManagerState.HIConfigurationSnapshots.Remove(snapshotType);
            }
            autoFitManagerState.HIConfigurationSnapshots.Add(snapshotType, sessionData.HISystemConfiguration);
        }
        /// <summary>
        /// Only the HIProdRegs of the given side are put back into the live configuration; the
        /// other side and the rest of the configuration stay as they are.
        /// </summary>
        public void RestoreInstrumentFromSnapshot(SessionData sessionData, StrictSide side, SnapshotType snapshotType)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            sessionData.HISystemConfiguration.HIProdRegs.Assign(side, autoFitManagerState.HIConfigurationSnapshots[snapshotType].HIProdRegs.Value(side));
        }
        /// <summary>
        /// A side that is missing from the patient's real-ear data is stored as null, and
        /// RestoreRealEarData later logs that side as an error.
        /// </summary>
        public void CreateRealEarDataSnapshot(SessionData sessionData)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            autoFitManagerState.RealEarDataSnapshot.Left = sessionData.ClientData.ClinicalPatient.RealEarData?.Left?.Copy();
            autoFitManagerState.RealEarDataSnapshot.Right = sessionData.ClientData.ClinicalPatient.RealEarData?.Right?.Copy();
        }

        /// <summary>
        /// Restores only the correction, the REAG modification date and the REUG fields, and only
        /// when the REM procedure is RemSetting or VerificationSystem; for any other procedure
        /// nothing changes.
        /// </summary>
        public void RestoreRealEarData(SessionData sessionData, StrictSide side)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);

            // Reads the same AutoFitManagerState as the line above.
            RemProcedure remProcedure = this.GetRemProcedure(sessionData);
            if (remProcedure == RemProcedure.RemSetting)
            {

                RealEarData realEarData = sessionData.ClientData.ClinicalPatient.RealEarData.Value(side);
                RealEarData snapshotRealEarData = autoFitManagerState.RealEarDataSnapshot.Value(side);
                // A side with no snapshot is logged and left unchanged rather than cleared.
                if (snapshotRealEarData != null)
                {
                    realEarData.Correction = snapshotRealEarData.Correction;
                    realEarData.REAGModificationDate = snapshotRealEarData.REAGModificationDate;
                    realEarData.MeasuredREUG = snapshotRealEarData.MeasuredREUG;
                    realEarData.DataOriginREUG = snapshotRealEarData.DataOriginREUG;
                    realEarData.ModificationDateREUG = snapshotRealEarData.ModificationDateREUG;
                }
                else
                {
                    this.Log().Error(string.Format(CultureInfo.InvariantCulture, "realEarDataSnapshot is null for side: {0}", side)); 
                }
            }

            if (remProcedure == RemProcedure.VerificationSystem)
            {
                RealEarData realEarData = sessionData.ClientData.ClinicalPatient.RealEarData.Value(side);
                RealEarData snapshotRealEarData = autoFitManagerState.RealEarDataSnapshot.Value(side);
                if (snapshotRealEarData != null)
                {
                    realEarData.Correction = snapshotRealEarData.Correction;
                    realEarData.REAGModificationDate = snapshotRealEarData.REAGModificationDate;
                    realEarData.MeasuredREUG = snapshotRealEarData.MeasuredREUG;
                    realEarData.DataOriginREUG = snapshotRealEarData.DataOriginREUG;
                    realEarData.ModificationDateREUG = snapshotRealEarData.ModificationDateREUG;
                }
                else
                {
                    this.Log().Error(string.Format(CultureInfo.InvariantCulture, "realEarDataSnapshot is null for side: {0}", side));
                }
            }
        }
    }
}
