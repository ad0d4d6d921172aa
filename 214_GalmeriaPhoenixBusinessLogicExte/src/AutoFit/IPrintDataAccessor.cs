/*
 * Writes print data into SessionData. It marks sides for Reug printing and removes automatic
 * measurements for the given sides. It saves Reug from per-side RemData, Reag with insertion and
 * in-situ target dictionaries, and speech mapping with Htl and Ucl spectra. It also takes
 * whole-session and per-side snapshots and restores them per side. It inherits the common
 * connection and input-level queries.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
    internal interface IPrintDataAccessor : ICommonDataAccessor
    {
        /// <summary>
        /// params accepts any number of sides, including none.
        /// </summary>
        void SetReugForPrint(SessionData sessionData, params StrictSide[] sides);

        void RemoveAutomaticMeasurementsFromPrintData(SessionData sessionData, IEnumerable<StrictSide> sides);

        void SaveReugToPrintData(SessionData sessionData, Sideable<RemData> remData);

        void SaveReagToPrintData(SessionData sessionData,
                                                      StrictSide side,
                                                      Dictionary<int, Spectrum> insertionTargetSpectrums,
                                                      Dictionary<int, Spectrum> inSituTargetSpectrums,
                                                      bool applyMeasurement, bool applyManualMeasurement, bool isManualMeasurementSelected);

        /// <summary>
        /// Speech mapping is saved for one side with two spectra passed separately.
        /// </summary>
        void SaveSpeechmappingToPrintData(SessionData sessionData,
                                                      StrictSide side,
                                                      Spectrum htlSpectrum,
                                                      Spectrum uclSpectrum);
        void CreateInitialPrintDataSnapshot(SessionData sessionData);
        void CreatePrintDataSnapshot(SessionData sessionData, StrictSide side);
        void RestorePrintData(SessionData sessionData, StrictSide side);
    }
}
