using System;
using System.Linq;

using JetBrains.Annotations;

using Syrora.MpConfig;
using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Data wrapper class for <see cref="SessionData"/>
    /// </summary>
    public class SessionDataWrapper
    {
        private readonly SessionData sessionData;

        private ProgramSlot programSlot;

        private ProdRegsUnit[] programProdRegsUnits;

        /// <summary>
        /// Create new instance of <see cref="SessionDataWrapper"/>.
        /// </summary>
        /// <param name="sessionData"></param>
        /// <param name="side"></param>
        /// <param name="program"></param>
        public SessionDataWrapper(SessionData sessionData, StrictSide side, ProgramSlot program)
        {
            this.sessionData = sessionData;
            this.Side = side;
            // The instrument must exist for the side before the program is set, because SetProgram
            // reads its programs.
            this.Instrument = sessionData.InstrumentSelection.Value(side);

            if (Instrument == null)
            {
                throw new ArgumentException(FormattableString.Invariant($"No instrument on the {side} side"), nameof(sessionData));
            }

            // This runs before the patient check, so a missing program is reported before a
            // missing client.
            this.SetProgram(program);

            // A missing client, or a client without clinical data, ends with the exception below.
            this.Patient = sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData();

            if (Patient == null)
            {
                throw new ArgumentException("No client defined", nameof(sessionData));
            }
        }

        #region Properties

        public ClinicalPatientData Patient { get; }

        /// <summary>
        /// Null when no real-ear data is stored for this side.
        /// </summary>
        public RealEarData? RealEarData => this.Patient.RealEarData.Value(Side);

        public InstrumentSelectionData Instrument { get; }
        /// <summary>
        /// Get the program id for the program in actual use.
        /// <para/>
        /// All checks should be done on this. The <see cref="ProgramSlot"/> is for supplying the required full
        /// information about what is on the program <i>slot</i> to simulate the signal. 
        /// </summary>
        public ProgramId ProgramId { get; private set; }

        public StrictSide Side { get; }
        /// <summary>
        /// The program <i>slot</i> for the program in actual use with all needed information for simulating
        /// the full output.
        /// </summary>
        public ProgramSlot ProgramSlot
        {
            get => programSlot;
            set => SetProgram(value);
        }

        public string Rationale { get; private set; }

        public string Template { get; private set; }

        /// <summary>
        /// ProdRegs for the program.
        /// </summary>
        private ProdRegsUnit[] ProgramProdRegsUnits =>
            programProdRegsUnits ??= sessionData.HISystemConfiguration.HIProdRegs?.Value(Side)?[ProgramId]?.ProgramUnits;

        #endregion

        #region Methods

        private void SetProgram([NotNull] ProgramSlot program)
        {
            // Setting the same slot again keeps the cached prodregs and the rationale. Only the
            // slot is compared, so Active is resolved again after it has changed to a specific
            // program.
            if (program == programSlot)
            {
                return;
            }

            // Sets ProgramId, which the lookup below depends on, so validation must come first.
            this.ValidateProgramSlot(program);

            this.programProdRegsUnits = null;

            // The program must be assigned on the instrument; if not, the slot and ProgramId have
            // already been updated when this throws.
            if (!(this.Instrument.Programs[this.ProgramId] is ProgramSetup programSetup))
            {
                throw new ArgumentException(FormattableString.Invariant($"Program {program} not assigned"), "program");
            }

            Rationale = programSetup.RationaleName;
            Template = programSetup.ProgramTemplate;
        }

        /// <summary>
        /// Resolves the program slot to the program in actual use and sets <see cref="ProgramId"/> accordingly.
        /// </summary>
        /// <param name="program">The program slot to validate.</param>
        /// <exception cref="ArgumentException">Thrown if the active program cannot be determined or is not a user program.</exception>
        private void ValidateProgramSlot(ProgramSlot program)
        {
            // Active is stored as the concrete slot of the active program, so later simulations
            // use that program even when the active program changes afterwards.
            if (program == ProgramSlot.Active)
            {
                var fittingControlState = sessionData.FittingControlState;
                if (fittingControlState == null)
                {
                    throw new ArgumentException("Fitting control state not set in session data");
                }

                switch (fittingControlState.ActiveProgram)
                {
                    case ProgramId.Program1:
                        program = ProgramSlot.Program1;
                        break;
                    case ProgramId.Program2:
                        program = ProgramSlot.Program2;
                        break;
                    case ProgramId.Program3:
                        program = ProgramSlot.Program3;
                        break;
                    case ProgramId.Program4:
                        program = ProgramSlot.Program4;
                        break;
                    default:
                        // Only programs 1 to 4 can be used; any other active program is rejected.
                        throw new ArgumentException("Non-user program set as the active one!");
                }

                this.ProgramId = fittingControlState.ActiveProgram;
            }
            else
            {
                this.ProgramId = SessionDataWrapper.ProgramSlotToProgramId(sessionData, program);
            }

            programSlot = program;
        }

        /// <summary>
        /// Converts a program slot to the corresponding user program id.
        /// </summary>
        /// <param name="sessionData">Session data holding the fitting control state.</param>
        /// <param name="program">The program slot to convert.</param>
        /// <returns>The program id of the slot.</returns>
        /// <exception cref="ArgumentException">Thrown if the slot does not map to a user program.</exception>
        private static ProgramId ProgramSlotToProgramId(SessionData sessionData, ProgramSlot program)
        {
            switch (program)
            {
                case ProgramSlot.Program1:
                    return ProgramId.Program1;
                case ProgramSlot.Program2:
                    return ProgramId.Program2;
                case ProgramSlot.Program3:
                    return ProgramId.Program3;
                case ProgramSlot.Program4:
                    return ProgramId.Program4;
                case ProgramSlot.Active:
                {
                    var fittingControlState = sessionData.FittingControlState;
                    if (fittingControlState == null)
                    {
                        throw new ArgumentException("Fitting control state not set in session data", nameof(sessionData));
                    }

                    var activeProgram = fittingControlState.ActiveProgram;
                    // This range check assumes the user program ids are numbered one after another
                    // from Program1 to Program4.
                    if (activeProgram >= ProgramId.Program1 && activeProgram <= ProgramId.Program4)
                    {
                        return activeProgram;
                    }

                    throw new ArgumentException("Non-user program set as the active one", nameof(sessionData));
                }
                default:
                    throw new ArgumentException("Non-user programs are not supported", nameof(program));
            }
        }

        /// <summary>
        /// Simulate the tinnitus signal.
        /// </summary>
        /// <returns></returns>
        public HearingInstrumentOutputSignal SimulateTinnitus(TinnitusSimulator simulator)
        {
            return simulator.SimulateTinnitus(sessionData, Side, programSlot);
        }

        /// <summary>
        /// Simulate the tinnitus signal for mulitiple programs.
        /// </summary>
        /// <returns></returns>
        public HearingInstrumentOutputSignal[] SimulateTinnitus(TinnitusSimulator simulator, ProgramSlot[] programs)
        {
            return simulator.SimulateTinnitus(sessionData, Side, programs);
        }

        /// <summary>
        /// Simulate with a different shaping level value on the prodregs.
        /// </summary>
        /// <param name="shapingLevel"></param>
        /// <param name="simulator"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Thrown if the ShapingLevel prod regs is not found in Unit 'TinnitusSound' on the provided <see cref="Side"/> side.</exception>
        public HearingInstrumentOutputSignal SimulateTinnitus(double[] shapingLevel, TinnitusSimulator simulator)
        {
            var sp = this.FindVectorDoubleProdRegs("TinnitusSound", "ShapingLevel");
            if (sp == null)
            {
                throw new InvalidOperationException(FormattableString.Invariant($"No shaping level prod regs found on the {Side.ToString()} side"));
            }

            // The original value is kept so it can be restored even when the simulation throws;
            // the shaping level array itself is set by reference, not copied.
            var originalValue = sp.Value;
            try
            {
                sp.Value = shapingLevel;
                return simulator.SimulateTinnitus(sessionData, Side, programSlot);
            }
            finally
            {
                sp.Value = originalValue;
            }
        }

        /// <summary>
        /// Simulate with a different shaping level, for the provided programs (corresponding by index) on the prodregs.
        /// </summary>
        /// <param name="shapingLevel"></param>
        /// <param name="simulator"></param>
        /// <param name="programs">ProgramId's that should use the ShapingLevel structure. This parameter is corresponding with the shapingLevelStructure parameter by index.</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Thrown if the ShapingLevel prod regs is not found in Unit 'TinnitusSound' on the provided
        /// Side or program.</exception>
        public HearingInstrumentOutputSignal[] SimulateTinnitus(double[][] shapingLevel, TinnitusSimulator simulator, ProgramSlot[] programs)
        {
            // All prodregs are looked up before any are changed, so a missing one throws while the
            // data is still untouched.
            var originalValue = new double[programs.Length][];
            var sp = new VectorDoubleProdRegs[programs.Length];
            // The shaping levels must have at least as many entries as there are programs, matched
            // by index; a short array throws inside the try block, after the restore has been set
            // up.
            for (var i = 0; i < programs.Length; i++)
            {
                sp[i] = this.FindVectorDoubleProdRegs("TinnitusSound", "ShapingLevel", programs[i]);
                if (sp[i] == null)
                {
                    throw new InvalidOperationException(FormattableString.Invariant($"No shaping level prod regs found on the {Side.ToString()} side"));
                }

                originalValue[i] = sp[i].Value;
            }

            try
            {
                for (var i = 0; i < programs.Length; i++)
                {
                    sp[i].Value = shapingLevel[i];
                }

                return simulator.SimulateTinnitus(sessionData, Side, programs);
            }
            finally
            {
                // Restores in the same order; when one program is listed twice, it gets back the
                // value it had before.
                for (var j = 0; j < programs.Length; j++)
                {
                    sp[j].Value = originalValue[j];
                }
            }
        }

        /// <summary>
        /// Connection to program unit for conveniance. 
        /// </summary>
        private ProdRegsUnit[]? GetProgramProdRegsUnits(ProgramSlot program)
        {
            // Not cached, unlike ProgramProdRegsUnits; an Active slot is resolved again on every
            // call.
            var programId = SessionDataWrapper.ProgramSlotToProgramId(sessionData, program);

            return sessionData.HISystemConfiguration.HIProdRegs?.Value(Side)?[programId]?.ProgramUnits;
        }

        /// <summary>
        /// Find a <see cref="VectorDoubleProdRegs"/> on the current, given the unit itself and its property name
        /// given its program name.
        /// </summary>
        /// <param name="unitName">Name of unit</param>
        /// <param name="prodRegsName">Name of the prodreg property.</param>
        /// <param name="program">Program on which to search.</param>
        /// <returns><paramref name="prodRegsName"/> value as <see cref="VectorDoubleProdRegs"/>, or <c>null</c> if it is not found.</returns>
        private VectorDoubleProdRegs? FindVectorDoubleProdRegs(string unitName, string prodRegsName, ProgramSlot program)
        {
            var programUnits = this.GetProgramProdRegsUnits(program);

            if (programUnits != null)
            {

                var unit = programUnits
                    .FirstOrDefault(u => u.Name == unitName)
                    ?.VectorDouble;

                if (unit != null)
                {
                    return unit.FirstOrDefault(p => p.Name == prodRegsName);
                }
            }

            return null;
        }

        /// <summary>
        /// Find a <see cref="VectorDoubleProdRegs"/> on the current program, given the unit itself and its property name.
        /// </summary>
        /// <param name="unitName">Name of unit</param>
        /// <param name="prodRegsName">Name of the prodreg property.</param>
        /// <returns><paramref name="prodRegsName"/> value as <see cref="VectorDoubleProdRegs"/>, or <c>null</c> if it is not found.</returns>
        public VectorDoubleProdRegs? FindVectorDoubleProdRegs(string unitName, string prodRegsName)
        {
            var programUnits = this.ProgramProdRegsUnits;

            if (programUnits != null)
            {
                var unit = programUnits
                    .FirstOrDefault(u => u.Name == unitName)
                    ?.VectorDouble;

                if (unit != null)
                {
                    return unit.FirstOrDefault(p => p.Name == prodRegsName);
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a <see cref="DoubleProdRegs"/> on the current program, given the unit itself and its property name.
        /// </summary>
        /// <param name="unitName">Name of unit</param>
        /// <param name="prodRegsName">Name of the prodreg property.</param>
        /// <returns><paramref name="prodRegsName"/> value as <see cref="DoubleProdRegs"/>, or <c>null</c> if it is not found.</returns>
        public DoubleProdRegs? FindDoubleProdRegs(string unitName, string prodRegsName)
        {
            var programUnits = this.ProgramProdRegsUnits;

            if (programUnits != null)
            {
                var unit = programUnits
                    .FirstOrDefault(u => u.Name == unitName)
                    ?.DoubleValue;

                if (unit != null)
                {
                    return unit.FirstOrDefault(p => p.Name == prodRegsName);
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a <see cref="StringProdRegs"/> on the current program, given the unit itself and its property name.
        /// </summary>
        /// <param name="unitName">Name of unit</param>
        /// <param name="prodRegsName">Name of the prodreg property.</param>
        /// <returns><paramref name="prodRegsName"/> value as <see cref="StringProdRegs"/>, or <c>null</c> if it is not found.</returns>
        public StringProdRegs? FindStringProdRegs(string unitName, string prodRegsName)
        {
            var programUnits = this.ProgramProdRegsUnits;

            if (programUnits != null)
            {
                StringProdRegs[]? units = programUnits
                    .FirstOrDefault(u => u.Name == unitName)
                    ?.StringValue;

                if (units != null)
                {
                    return units
                        .FirstOrDefault(p => p.Name == prodRegsName);
                }
            }

            return null;
        }

        #endregion
    }
}
