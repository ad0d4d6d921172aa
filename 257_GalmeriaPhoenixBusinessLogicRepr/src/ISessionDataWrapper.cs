/*
 * Groups the session state that represcription reads behind one interface: per-side checks and
 * frequencies, old and new trimmer parameters, instrument capabilities, product registers and
 * patient details.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    public interface ISessionDataWrapper
    {
        bool HasSide(StrictSide side);

        TrimmerParameter OldTrimmerParameter { get; }

        TrimmerParameter NewTrimmerParameter { get; }

        bool InstrumentSupportsTinnitus { get; }

        bool InstrumentSupportsFrequencyLowering { get; }
        
        SystemProdRegs SystemProdRegs { get; }

        Sideable<InstrumentSelectionData> InstrumentSelectionData { get; }

        /// <summary>
        /// Get the frequency points in cochlear(!) representation
        /// </summary>
        /// <param name="side">Instrument side.</param>
        /// <returns>Frequency points as cochlear.</returns>
        double[] Frequencies(StrictSide side);

        GenericSystemData TemporaryData { get; }

        ClinicalPatient Patient { get; }
        
        /// <summary>
        /// Returns a tinnitus prescription vector for one side, program and noise type, where the
        /// noise type is passed as a plain string.
        /// </summary>
        double[] GetTinnitusPrescriptionVector(StrictSide side, ProgramId program, string noiseType);
    }
}
