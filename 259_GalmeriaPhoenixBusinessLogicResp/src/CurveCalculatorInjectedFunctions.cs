/*
 * Bundles five delegates that a curve calculator receives as one value: input signal generation
 * from curve data, device and technical-mode simulation, slot-to-program mapping, and result
 * collection.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    // this is injected in all Calc functions
    internal struct CurveCalculatorInjectedFunctions
    {
        public Func<CurveSpecificData, List<InputSignal>> GenerateInputSignals;

        public Func<SessionData, HearingInstrumentInputSignal[], StrictSide, ProgramSlot, HearingInstrumentOutputSignal[]> SimulateDevice;

        public Func<ProgramSlot, FittingControlState, ProgramId> ProgramSlotToProgramId;

        /// <summary>
        /// Takes the curve data, the generated input signals and the calculated curves, and returns
        /// a curve list.
        /// </summary>
        public Func<CurveSpecificData, List<InputSignal>, List<AcousticalCurve>, List<AcousticalCurve>> CollectCalculatedResults;

        public Func<SessionData, HearingInstrumentInputSignal[], StrictSide, TechnicalMode, HearingInstrumentOutputSignal[]> SimulateTechnicalProgram;
    }
}
