/*
 * Keeps each program's tinnitus local volume control enable register in line with a per-side
 * master state held in temporary data. The two public Set overloads, one for validation and one
 * for transformation arguments, gather per-program pairs of the local volume control register and
 * the sound generator register. Both hand these pairs to
 * SetTinnitusLocalVolumeControlStateInternal, which writes each program's value and then stores
 * the master state. UpdateVolumeControlAfterTinnitusStateChange instead applies a tinnitus on/off
 * change for one program on every side, reading the master state from temporary data; that entry
 * is created on demand, with a default taken from the user programs' current registers. The query
 * methods report whether any matching register holds "Enable".
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Composition;
    using TinnitusEngine;
    using TrimmerValidation;

    /// <summary>
    /// Main class for handling tinnitus local volume control per program approach.
    /// </summary>
    [Export(typeof(TinnitusLocalVolumeControlHelperProgramScope), IsSingleton = true)]
    internal class TinnitusLocalVolumeControlHelperProgramScope : ITinnitusLocalVolumeControlHelper
    {
        /// <summary>
        /// Name of the temporary-data entry holding the master state. It is used to look the entry
        /// up and is stamped on every newly created entry.
        /// </summary>
        private const string TemporaryDataId = "MasterTinnitusVolumeControlEnable";

        /// <summary>
        /// Only these programs can end up with the local volume control enabled; every other
        /// program is forced to "Disable".
        /// </summary>
        private static readonly ProgramId[] UserPrograms =
        {
            ProgramId.Program1,
            ProgramId.Program2,
            ProgramId.Program3,
            ProgramId.Program4
        };

        /// <summary>
        /// Used only to check whether a program's template supports tinnitus before enabling its
        /// local volume control.
        /// </summary>
        private readonly ITinnitusEngine tinnitusEngine;

        [ImportingConstructor]
        public TinnitusLocalVolumeControlHelperProgramScope(ITinnitusEngine tinnitusEngine)
        {
            this.tinnitusEngine = tinnitusEngine;
        }

        /// <summary>
        /// Validation path: sets every program on one side from the master state and records that
        /// state for the side. Returns true if any program's value changed.
        /// </summary>
        public bool SetTinnitusLocalVolumeControlState(
            TrimmerValidation.TrimmerValidateArguments arguments,
            StrictSide side,
            string state)
        {
            var programData = GetProgramData(arguments, side);
            var instrument = arguments.InstrumentSelectionData.Value(side);

            return SetTinnitusLocalVolumeControlStateInternal(instrument, arguments.TemporaryData, programData, side, state);
        }

        /// <summary>
        /// Transformation path: works like the validation overload, but takes temporary data from
        /// the trimmer definition and gets the program pairs from accessible and read-only
        /// prodRegs.
        /// </summary>
        public bool SetTinnitusLocalVolumeControlState(
            Transformation.TrimmerTransformationArguments arguments,
            StrictSide side,
            string state)
        {
            var programData = GetProgramData(arguments, side);
            var instrument = arguments.InstrumentSelectionData.Value(side);

            return SetTinnitusLocalVolumeControlStateInternal(instrument, arguments.TrimmerDefinition.TemporaryData, programData, side, state);
        }

        public bool UpdateVolumeControlAfterTinnitusStateChange(
            TrimmerValidation.TrimmerValidateArguments arguments,
            ProgramId id,
            string tinnitusState)
        {
            return SetTinnitusLocalVolumeControlState(arguments, id, tinnitusState);
        }

        /// <summary>
        /// Sets one program on every side. A side whose temporary data has no master entry gets one
        /// created from that side's own registers, so the two sides can resolve different states.
        /// </summary>
        private static bool SetTinnitusLocalVolumeControlState(
            TrimmerValidation.TrimmerValidateArguments arguments,
            ProgramId programId,
            string tinnitusState)
        {
            // Ordinal comparison with "On"; any other value, including null, counts as tinnitus
            // off.
            var isTinnitusEnabled = tinnitusState == "On";
            var hiProdRegs = arguments.ProdRegs.HIProdRegs;

            var anySideHasChanged = false;

            foreach (var side in hiProdRegs.StrictSides())
            {
                var sideProdRegs = hiProdRegs.Value(side);
                var stateProdRegs =
                    sideProdRegs.GetProgramProdRegsUnit(programId, "TinnitusLocalVolumeControl").GetStringProdRegs(
                        "TinnitusLocalVolumeControlEnable");

                if (stateProdRegs == null)
                {
                    throw new ArgumentException("Tinnitus Local VC prodRegs not found for the given program", nameof(programId));
                }

                // If tinnitus is disabled or the program is not a user program - disable the local volume control.
                // If tinnitus is enabled - use the master local volume control state from temporary data.
                var state = isTinnitusEnabled && UserPrograms.Contains(programId)
                                ? GetMasterLocalVolumeControlEnable(arguments.TemporaryData, side, sideProdRegs).State
                                : "Disable";

                // Non-short-circuit OR: once one side has changed, the result stays true. For
                // example, left unchanged and right changed gives true.
                anySideHasChanged = anySideHasChanged |
                                    !string.Equals(stateProdRegs.Value, state, StringComparison.Ordinal);

                // Written even when unchanged, so each side ends up holding exactly the computed
                // state.
                stateProdRegs.Value = state;
            }

            return anySideHasChanged;
        }

        /// <summary>
        /// Considers only registers queued for legalization on the given side that belong to user
        /// programs, then resolves each one to its live register in the prodRegs before testing for
        /// "Enable".
        /// </summary>
        public bool IsTinnitusLocalVolumeControlEnabled(
            TrimmerValidation.TrimmerValidateArguments arguments,
            StrictSide side)
        {
            return arguments.ProdRegsToLegalize.Where(
                               p => p.ProgramId != null && p.Side == side && UserPrograms.Contains(p.ProgramId.Value) &&
                                    p.Name == "TinnitusLocalVolumeControlEnable")
                           .Select(item => ProdRegsUtil.Find(arguments.ProdRegs, item))
                           .Cast<StringProdRegs>()
                           .Any(item => item.Value == "Enable");
        }

        /// <summary>
        /// True if any accessible local volume control register, for any side and any program,
        /// holds "Enable".
        /// </summary>
        public bool IsTinnitusLocalVolumeControlEnabled(
            Transformation.TrimmerTransformationArguments arguments)
        {
            var tinnitusVcStateProdRegs = GetTinnitusVcStateProdRegs(arguments);

            return tinnitusVcStateProdRegs.Any(e => e.Value == "Enable");
        }

        /// <summary>
        /// Same as the overload above, restricted to registers whose locator is on the given side.
        /// </summary>
        public bool IsTinnitusLocalVolumeControlEnabled(
            Transformation.TrimmerTransformationArguments arguments,
            StrictSide side)
        {
            var tinnitusVcStateProdRegs = GetTinnitusVcStateProdRegs(arguments);

            return tinnitusVcStateProdRegs.Any(e => e.Locator.Side == side && e.Value == "Enable");
        }

        public StringProdRegs TinnitusLocalVolumeControlProdRegs(
            Transformation.TrimmerTransformationArguments arguments,
            StrictSide side)
        {
            return arguments.GetProdReg<StringProdRegs>("TinnitusLocalVolumeControlEnable", side: side);
        }

        public StringProdRegs TinnitusLocalVolumeControlProdRegs(
            HIProdRegs prodRegs,
            ProgramId programId)
        {
            return prodRegs.GetProgramProdRegsUnit(programId, "TinnitusLocalVolumeControl").GetStringProdRegs(
                "TinnitusLocalVolumeControlEnable");
        }

        /// <summary>
        /// Matches the register name exactly and casts every match to a string register.
        /// </summary>
        private IEnumerable<StringProdRegs> GetTinnitusVcStateProdRegs(Transformation.TrimmerTransformationArguments arguments)
        {
            return
                arguments.AccessibleProdRegs.Where(
                    e => e.Name.Equals(
                        "TinnitusLocalVolumeControlEnable")).Cast<StringProdRegs>();
        }

        /// <summary>
        /// A program is enabled only if it is a user program, the master state is "Enable" and its
        /// template supports tinnitus. It then mirrors the sound generator: "On" gives "Enable",
        /// anything else "Disable". For example, with master "Enable", Program2 with its generator
        /// "On" gets "Enable", while Program5 always gets "Disable".
        /// </summary>
        private bool SetTinnitusLocalVolumeControlStateInternal(
            InstrumentSelectionData instrument,
            GenericSystemData temporaryData,
            IEnumerable<SingleProgramInfo> programData,
            StrictSide side,
            string state)
        {
            // A null instrument or null program setups ends in the ArgumentException below.
            var programSetups = instrument?.Programs.ProgramSetups;

            if (programSetups == null)
            {
                throw new ArgumentException("No instrument on the given side", nameof(instrument));
            }

            var anyProgramHasChanged = false;
            var isMasterTinnitusLocalVcEnabled = state == "Enable";

            foreach (var program in programData)
            {
                var programId = program.ProgramId;

                var isProgramIdAUserProgram = UserPrograms.Contains(programId);
                // The setup's template is read only when the first two conditions hold, because &&
                // stops evaluating early.
                var programSetup = Array.Find(programSetups, s => s.ProgramId == programId);

                string stateValue;
                if (isProgramIdAUserProgram && isMasterTinnitusLocalVcEnabled && this.tinnitusEngine.IsTinnitusSupportedByProgramTemplate(
                        instrument.InstrumentKey,
                        instrument.InstrumentGeneration,
                        programSetup.ProgramTemplate))
                {
                    // A missing generator register matters only on the enable path. The
                    // transformation path pairs a program with null when no generator register
                    // matches it.
                    if (program.SoundGeneratorState == null)
                    {
                        throw new ArgumentException("Tinnitus signal generator state prodRegs not found!", nameof(programData));
                    }

                    stateValue = program.SoundGeneratorState.Value == "On" ? "Enable" : "Disable";
                }
                else
                {
                    stateValue = "Disable";
                }

                anyProgramHasChanged = anyProgramHasChanged |
                                       !string.Equals(program.TinnitusLocalVolumeControlState.Value, stateValue, StringComparison.Ordinal);
                program.TinnitusLocalVolumeControlState.Value = stateValue;
            }

            // Passing null means a newly created entry defaults to "Disable" and is then
            // overwritten at once, so the stored state always equals the given state.
            GetMasterLocalVolumeControlEnable(temporaryData, side, null).State = state;

            return anyProgramHasChanged;
        }

        /// <summary>
        /// Iterator, so the missing-side exception is raised only when enumeration starts, inside
        /// the internal method's loop and after its instrument check.
        /// </summary>
        private static IEnumerable<SingleProgramInfo> GetProgramData(
            TrimmerValidation.TrimmerValidateArguments arguments,
            StrictSide side)
        {
            var hiProdRegs = arguments.ProdRegs.HIProdRegs.Value(side)?.ProgramUnits;
            if (hiProdRegs == null) throw new ArgumentException("No prodRegs on the given side", nameof(side));

            foreach (var prodRegs in hiProdRegs)
            {
                // Programs without a local volume control register are skipped. The generator
                // register may be null.
                var tlvLocalVcToolSpecificProgramProdRegs =
                    prodRegs.GetProgramProdRegsUnit("TinnitusLocalVolumeControl").GetStringProdRegs(
                        "TinnitusLocalVolumeControlEnable");

                if (tlvLocalVcToolSpecificProgramProdRegs != null)
                {
                    var programId = prodRegs.ProgramId;

                    var toolSpecificProgramProdRegs =
                        prodRegs.GetProgramProdRegsUnit("TinnitusSound").GetStringProdRegs(
                            "SignalGeneratorOn");

                    yield return new SingleProgramInfo(
                        programId,
                        tlvLocalVcToolSpecificProgramProdRegs,
                        toolSpecificProgramProdRegs);
                }
            }
        }

        /// <summary>
        /// Left outer join on program id: each local volume control register is paired with every
        /// generator register of the same program, or with null if there is none. Evaluation is
        /// deferred.
        /// </summary>
        private static IEnumerable<SingleProgramInfo> GetProgramData(
            Transformation.TrimmerTransformationArguments arguments,
            StrictSide side)
        {
            var tinnitusLocalVolumeControlEnable = arguments.AccessibleProdRegs.GetProdRegs<StringProdRegs>(
                "TinnitusLocalVolumeControlEnable",
                side: side);

            var tinnitusState = arguments.ReadOnlyProdRegs.GetProdRegs<StringProdRegs>(
                "SignalGeneratorOn",
                side: side);

            return 
                tinnitusLocalVolumeControlEnable.GroupJoin(
                                tinnitusState,
                                value => value.Locator.ProgramId,
                                ts => ts.Locator.ProgramId,
                                (value, matchingTinnitusState) => new { value, matchingTinnitusState })
                            .SelectMany(
                                a => a.matchingTinnitusState.DefaultIfEmpty(),
                                (a, mts) =>
                                    new SingleProgramInfo(a.value.Locator.ProgramId.Value, a.value, mts));
        }

        /// <summary>
        /// Returns the stored state object itself, so setting its State updates temporary data. The
        /// HiData container, the side entry and the named entry are each created only when missing.
        /// </summary>
        private static MasterVolumeControlState GetMasterLocalVolumeControlEnable(
            GenericSystemData temporaryData,
            StrictSide side,
            HIProdRegs sideProdRegs)
        {
            if (temporaryData == null) throw new ArgumentException("Temporary data structure not initialized!", nameof(temporaryData));

            var temporaryHiData = temporaryData.HiData ?? (temporaryData.HiData = new Sideable<GenericHiData>());
            var sideTemporaryData = temporaryHiData.Value(side);
            if (sideTemporaryData == null)
            {
                sideTemporaryData = new GenericHiData();
                temporaryHiData.Assign(side, sideTemporaryData);
            }

            var temporaryDataArray = sideTemporaryData.GeneralValues;
            GenericDataValue defaultState;

            if (temporaryDataArray != null)
            {
                // An existing entry is returned as it is, and sideProdRegs is ignored.
                defaultState = Array.Find(temporaryDataArray, v => v.Name == TemporaryDataId);
                if (defaultState == null)
                {
                    // The array grows by one element. For example, three entries produce a
                    // four-slot array: indexes 0 to 2 are copied and the default goes into index
                    // 3.
                    var lengthOfExistingArray = temporaryDataArray.Length;
                    var newTemporaryDataArray = new GenericDataValue[lengthOfExistingArray + 1];
                    if (lengthOfExistingArray > 0) Array.Copy(temporaryDataArray, newTemporaryDataArray, lengthOfExistingArray);

                    defaultState = GetDefaultMasterState(sideProdRegs);
                    newTemporaryDataArray[lengthOfExistingArray] = defaultState;
                    sideTemporaryData.GeneralValues = newTemporaryDataArray;
                }
            }
            else
            {
                defaultState = GetDefaultMasterState(sideProdRegs);
                sideTemporaryData.GeneralValues = new[] { defaultState };
            }

            return (MasterVolumeControlState) defaultState.Data;
        }

        /// <summary>
        /// Gives "Enable" if any user program on the side has its register set to "Enable",
        /// stopping at the first one. A null sideProdRegs gives "Disable". A user program without
        /// the register throws.
        /// </summary>
        private static GenericDataValue GetDefaultMasterState(HIProdRegs sideProdRegs)
        {
            var hasOneOfTheUserProgramsEnabled = false;

            if (sideProdRegs != null)
            {
                foreach (var program in sideProdRegs.ProgramUnits)
                {
                    var programId = program.ProgramId;
                    if (programId is ProgramId.Program1 or ProgramId.Program2 or ProgramId.Program3 or ProgramId.Program4)
                    {
                        // Find if any user program has Tinnitus LVC enabled
                        var userProgramTinnitusState = program.GetProgramProdRegsUnit("TinnitusLocalVolumeControl")
                            .GetStringProdRegs("TinnitusLocalVolumeControlEnable");

                        if (userProgramTinnitusState == null)
                        {
                            throw new ArgumentException("User programs must have the Tinnitus Local VC state prodRegs", nameof(sideProdRegs));
                        }

                        if (userProgramTinnitusState.Value == "Enable")
                        {
                            hasOneOfTheUserProgramsEnabled = true;
                            break;
                        }
                    }
                }
            }

            var masterLocalVolumeControlState = hasOneOfTheUserProgramsEnabled ? "Enable" : "Disable";

            var result = new GenericDataValue
                         {
                             Name = TemporaryDataId,
                             Data = new MasterVolumeControlState(masterLocalVolumeControlState)
                         };

            return result;
        }

        /// <summary>
        /// Pairs a program id with its local volume control register, which gets written, and its
        /// sound generator register, which is only read and may be null.
        /// </summary>
        private class SingleProgramInfo
        {
            public SingleProgramInfo(ProgramId id, StringProdRegs localVc, StringProdRegs tinnitusState)
            {
                this.ProgramId = id;
                this.TinnitusLocalVolumeControlState = localVc;
                this.SoundGeneratorState = tinnitusState;
            }

            public ProgramId ProgramId { get; }
            public StringProdRegs TinnitusLocalVolumeControlState { get; }
            public StringProdRegs SoundGeneratorState { get; }
        }
    }
}
