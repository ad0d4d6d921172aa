/*
 * Serves print reports. It repeats every write and snapshot member of IPrintDataAccessor and adds
 * the reads: print curves per procedure, side and response type, the print Reug per side, a check
 * for report results, and print data per side. RemData is aliased to the RemSystemManager type so
 * the name resolves to that type.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
    internal interface IPrintCore
    {
        AutoFitPrintCurve[] GetPrintCurves(SessionData sessionData, RemProcedure remProcedure, StrictSide side, ResponseType responseType);

        Sideable<Spectrum> GetPrintReug(SessionData sessionData);

        /// <summary>
        /// params lets callers list any number of sides, or none.
        /// </summary>
        void SetReugForPrint(SessionData sessionData, params StrictSide[] sides);

        /// <summary>
        /// remProcedure defaults to null, so callers can omit it.
        /// </summary>
        bool HasAutoFitPrintReportResults(SessionData sessionData, RemProcedure? remProcedure = null);

        Sideable<AutoFitPrintData> GetAutoFitPrintData(SessionData sessionData, RemProcedure remProcedure);

        void RemoveAutomaticMeasurementsFromPrintData(SessionData sessionData, System.Collections.Generic.IEnumerable<StrictSide> sides);

        void SaveReugToPrintData(SessionData sessionData, Sideable<RemData> remData);

        /// <summary>
        /// Target spectra arrive as two dictionaries keyed by int, one for insertion targets and
        /// one for in-situ targets, alongside the same three apply and selection flags used for
        /// real-ear data.
        /// </summary>
        void SaveReagToPrintData(SessionData sessionData,
            StrictSide side,
            System.Collections.Generic.Dictionary<int, Spectrum> insertionTargetSpectrums,
            System.Collections.Generic.Dictionary<int, Spectrum> inSituTargetSpectrums,
            bool applyMeasurement, bool applyManualMeasurement, bool isManualMeasurementSelected);

        void SaveSpeechmappingToPrintData(SessionData sessionData,
                                                      StrictSide side,
                                                      Spectrum htlSpectrum,
                                                      Spectrum uclSpectrum);
        /// <summary>
        /// The initial snapshot takes only the session, while later snapshots and restores take one
        /// side.
        /// </summary>
        void CreateInitialPrintDataSnapshot(SessionData sessionData);
        void CreatePrintDataSnapshot(SessionData sessionData, StrictSide side);
        void RestorePrintData(SessionData sessionData, StrictSide side);
    }
}
