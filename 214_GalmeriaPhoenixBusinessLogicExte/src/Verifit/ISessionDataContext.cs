/*
 * Declares a session-data context that adds, reads and removes temporary session data: audiograms,
 * measurement parameters, live and final results, targets, print data, client RECD data and
 * per-side delta gain. It inherits transactions and disposal from ISessionDataContextBase, and
 * ISessionDataContextFactory.CreateDataContext creates it. Many members come in add/remove or
 * set/get pairs over the same stored data.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal interface ISessionDataContext : ISessionDataContextBase
    {
        void AddTemporaryVerifitSessionData();
        void AddAudiograms(Sideable<VerifitSpectrum[]> sideableAudiograms);
        void AddTempPrintContainer();
        /// <summary>
        /// SetMeasurementValidationParameter changes only the flag, and RemoveMeasurementParameters
        /// is the matching removal.
        /// </summary>
        void AddMeasurementParameters(bool performValidation, MeasurementConfiguration measurementConfiguration);
        void SetMeasurementValidationParameter(bool performValidation);
        void AddMeasurementResults(VerifitMeasurementResult[] measurementResults);
        void AddLiveMeasurement(VerifitMeasurementResult[] liveSnapshot);
        void RemoveLiveMeasurements();
        void RemoveTempPrintData();
        void ClearMeasurementTemporaryData(IEnumerable<StrictSide> sides);
        Sideable<VerifitSpectrum[]> GetAudiograms();
        MeasurementSessionResults GetMeasurementResults();
        string GetMediumSessionId();
        SessionData GetSessionData();
        VerifitTemporaryData GetTemporaryData(StrictSide side);
        bool PerformValidationMeasurement();
        void RemoveMeasurementParameters();
        void RemoveVerifitTemporaryData();
        /// <summary>
        /// The return type is nullable, so callers must handle the case where no value is present.
        /// </summary>
        MeasurementType? RequestedMeasurement();
        MeasurementConfiguration RequestedMeasurementConfiguration();
        /// <summary>
        /// ApplyGain and DiscardGain below act only on the sides they are given and report a bool.
        /// </summary>
        void StoreGainSnapshot();
        bool ApplyGain(StrictSide[] affectedSides);
        bool DiscardGain(StrictSide[] affectedSides);
        /// <summary>
        /// This pair is separate from the gain snapshot stored by StoreGainSnapshot.
        /// </summary>
        void StoreSnapshot();
        void RestoreSnapshot();
        void SetVerifitTempPrintData(StrictSide side, VerifitMeasurementResult[] measurementResults, VerifitMeasurementSetup measurementSetups, VerifitRECD recds, PrintRemFeature[] remFeatures, VerifitSpectrum[] audiograms);
        void SetVerifitPrintData(VerifitPrintData printData);
        /// <summary>
        /// Sets one boolean value for each listed side; RemoveDiscardedSidesParameter removes it.
        /// </summary>
        void SetDiscardedSidesParameter(StrictSide[] strictSides, bool value);
        SiiMeasurement[] GetSiiData();
        void RemovePercentiles(Sideable<LevelId[]> inputLevels);
        VerifitPrintData GetPrintData();
        VerifitTemporaryPrintData GetTempPrintData();
        /// <summary>
        /// Takes print data and returns print data built from it.
        /// </summary>
        VerifitPrintData GetUndiscardedPrintData(VerifitPrintData printData);
        void RemoveDiscardedSidesParameter();
        void AddTargets(VerifitMeasurementResult[] targets);
        bool HasMeasurement(StrictSide side);
        Sideable<bool> ConnectedInstruments();
        void AddTempClientRECDData(Sideable<ClientRECDData> clientRECDData);
        void RemoveTempClientRECDData();
        StrictSide[] GetAppliedSides();
        void SetVerifitDeltaGain(Sideable<Spectrum> delta);
        Spectrum GetVerifitDeltaGain(StrictSide side);
    }
}
