namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;
    using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Provide access to tinnitus LocalVolumeControl state.
    /// </summary>
    [Export(typeof(TinnitusLocalVolumeControlHelperGeneralScope), IsSingleton = true)]
    internal class TinnitusLocalVolumeControlHelperGeneralScope : ITinnitusLocalVolumeControlHelper
    {
        /// <summary>
        /// ID used for temporary data used in general scope.
        /// </summary>
        private const string TemporaryDataId = "MasterTinnitusVolumeControlEnable";

        /// <summary>
        /// Only these four programs count as user programs when checking whether any of them uses
        /// the tinnitus sound generator.
        /// </summary>
        private static readonly ProgramId[] UserPrograms = { ProgramId.Program1, ProgramId.Program2, ProgramId.Program3, ProgramId.Program4 };

        /// <inheritdoc/>
        public bool SetTinnitusLocalVolumeControlState(TrimmerValidateArguments arguments, StrictSide side, string state)
        {
            // TinnitusLocalVolumeControlHelperGeneralScope holds the state ("Enable" or "Disable")
            // of the master tinnitus LocalVolumeControl state in TemporaryData.
            // Set this state here to gain the current state in TemporaryData
            // which is used by UpdateVolumeControlAfterTinnitusStateChange()
            // when called from a transformation transformation when a program tinnitus status changes.
            GetMasterLocalVolumeControlEnable(arguments.TrimmerDefinition.TemporaryData, side, null).State = state;
            // The master state is written before the internal call and again inside it. Both
            // writes store the same state, so the order does not change the result.
            return SetTinnitusLocalVolumeControlStateInternal(arguments, arguments.TrimmerDefinition.TemporaryData, side, state);
        }

        /// <inheritdoc/>
        public bool SetTinnitusLocalVolumeControlState(TrimmerTransformationArguments arguments, StrictSide side, string state)
        {
            return SetTinnitusLocalVolumeControlStateInternal(arguments, arguments.TrimmerDefinition.TemporaryData, side, state);
        }

        /// <inheritdoc/>
        public bool UpdateVolumeControlAfterTinnitusStateChange(TrimmerValidateArguments arguments, ProgramId id, string tinnitusState)
        {
            bool isChanged = false;

            // Gets called reliable when a tinnitus program state changes.
            // If first tinnitus program becomes enabled, set LocalVolumeControl enabled.
            bool tinnitusEnabled = tinnitusState == "On";

            // If all programs are disabled, set LocalVolumeControl disabled.
            bool noTinnitusPrograms = NoTinnitusPrograms(arguments);

            Sideable<HIProdRegs> instrumentProdRegs = arguments.ProdRegs.HIProdRegs;
            foreach (var side in arguments.InstrumentSelectionData.StrictSides())
            {
                // When the tinnitus state is not "On" but a user program still uses the sound
                // generator, neither branch runs and the current setting is left as it is.
                if (tinnitusEnabled)
                {
                    // If first tinnitus program becomes enabled, enable LocalVolumeControl.
                    HIProdRegs sideProdRegs = instrumentProdRegs.Value(side);
                    // The stored master state is restored instead of forcing "Enable". A side
                    // whose master state was set to "Disable" stays disabled when a tinnitus
                    // program is turned on.
                    MasterVolumeControlState remoteVolumeCtrl = GetMasterLocalVolumeControlEnable(arguments.TemporaryData, side, sideProdRegs);
                    // The |= operator keeps isChanged true once any side reports a change. The
                    // loop also never stops early, so every side gets updated.
                    isChanged |= SetTinnitusLocalVolumeControlStateInternal(arguments, arguments.TemporaryData, side, remoteVolumeCtrl.State);
                }
                else if (noTinnitusPrograms)
                {
                    isChanged |= SetTinnitusLocalVolumeControlStateInternal(arguments, arguments.TemporaryData, side, "Disable");
                }
            }

            return isChanged;
        }

        /// <inheritdoc/>
        public bool IsTinnitusLocalVolumeControlEnabled(TrimmerValidateArguments arguments, StrictSide side)
        {
            // Only prod regs queued for legalization on this side are considered. A side with no
            // such entry reports false even if the device value is "Enable".
            return arguments.ProdRegsToLegalize
                            .Where(p => p.Side == side &&
                                        p.Name == "LocalTinnitusVolumeControlEnable")
                            .Select(item => ProdRegsUtil.Find(arguments.ProdRegs, item))
                            .Cast<StringProdRegs>()
                            .Any(item => item.Value == "Enable");
        }

        /// <inheritdoc/>
        public bool IsTinnitusLocalVolumeControlEnabled(TrimmerTransformationArguments arguments)
        {
            // This is true if any side, or any scope holding this name, is "Enable". For example,
            // left "Disable" and right "Enable" gives true.
            return GetTinnitusVcStateProdRegs(arguments).Any(e => e.Value == "Enable");
        }

        /// <inheritdoc/>
        public bool IsTinnitusLocalVolumeControlEnabled(TrimmerTransformationArguments arguments, StrictSide side)
        {
            return GetTinnitusVcStateProdRegs(arguments).Any(e => e.Locator.Side == side &&
                                                                  e.Value == "Enable");
        }

        /// <inheritdoc/>
        public StringProdRegs TinnitusLocalVolumeControlProdRegs(TrimmerTransformationArguments arguments, StrictSide side)
        {
            // Use the general scope to access TinnitusVC.
            // Use the Side argument directly - there is only one TinnitusVC ProdReg pr. Side
            return arguments.AccessibleProdRegs.GetProdReg<StringProdRegs>("LocalTinnitusVolumeControlEnable", null, side);
        }

        /// <inheritdoc/>
        public StringProdRegs TinnitusLocalVolumeControlProdRegs(HIProdRegs prodRegs, ProgramId programId)
        {
            // programId is ignored, because the setting lives in the general "LocalControl" unit
            // and applies to every program.
            return GetVolumeControlStateProdRegs(prodRegs);
        }

        private IEnumerable<StringProdRegs> GetTinnitusVcStateProdRegs(TrimmerTransformationArguments arguments)
        {
            // Use the general scope to access TinnitusVC in products where this value exists in general scope.
            // Use "where" instead of TinnitusLocalVolumeControlProdRegs(arguments, side) to be able to query e.g. E22FB30-I2400
            return arguments.AccessibleProdRegs.Where(e => e.Name.Equals("LocalTinnitusVolumeControlEnable")).Cast<StringProdRegs>();
        }

        private static bool SetTinnitusLocalVolumeControlStateInternal(TrimmerTransformationArguments arguments, GenericSystemData temporaryData, StrictSide side, string state)
        {
            var tinnitusVc = arguments.AccessibleProdRegs.GetProdReg<StringProdRegs>("LocalTinnitusVolumeControlEnable", null, side);
            // The comparison is ordinal and is made before the write, so isChanged reports whether
            // the value really differed. Writing the same value again returns false.
            bool isChanged = !string.Equals(tinnitusVc.Value, state, StringComparison.Ordinal);
            tinnitusVc.Value = state;

            // Keep the LocalVolumeControl state in TemporaryData in sync for the sake of UpdateVolumeControlAfterTinnitusStateChange().
            GetMasterLocalVolumeControlEnable(temporaryData, side, null).State = state;

            return isChanged;
        }

        private static bool SetTinnitusLocalVolumeControlStateInternal(TrimmerValidateArguments arguments, GenericSystemData temporaryData, StrictSide side, string state)
        {
            var tinnitusVc = GetVolumeControlStateProdRegs(arguments.ProdRegs.HIProdRegs.Value(side));
            bool isChanged = !string.Equals(tinnitusVc.Value, state, StringComparison.Ordinal);
            tinnitusVc.Value = state;

            // Keep the LocalVolumeControl state in TemporaryData in sync for the sake of UpdateVolumeControlAfterTinnitusStateChange().
            GetMasterLocalVolumeControlEnable(temporaryData, side, null).State = state;

            return isChanged;
        }

        private static bool NoTinnitusPrograms(TrimmerValidateArguments arguments)
        {
            // Only the first selected side is inspected, so both sides are assumed to have the
            // same program setup. First() throws if no side is selected.
            var side = arguments.InstrumentSelectionData.StrictSides().First();
            // If no user program is present, All returns true and the control is treated as having
            // no tinnitus programs, which leads to "Disable".
            return arguments.ProdRegs.HIProdRegs.Value(side).ProgramUnits
                .Where(p => UserPrograms.Contains(p.ProgramId))
                .Select(p => p.GetProgramProdRegsUnit("TinnitusSound"))
                .Select(u => u.GetStringProdRegs("SignalGeneratorOn"))
                .All(tsgState => tsgState.Value == "Off");
        }

        private static StringProdRegs GetVolumeControlStateProdRegs(HIProdRegs prodRegs)
        {
            return prodRegs.GetGeneralProdRegsUnit("LocalControl")
                           .GetStringProdRegs("LocalTinnitusVolumeControlEnable");
        }

        private static bool IsTinnitusLocalVolumeControlEnabled(HIProdRegs prodRegs)
        {
            return GetVolumeControlStateProdRegs(prodRegs).Value == "Enable";
        }

        /// <summary>
        /// Gets or creates the current master remote volume control state data from temporary data.
        /// </summary>
        /// <param name="temporaryData">The temporary data.</param>
        /// <param name="side">The side.</param>
        /// <param name="sideProdRegs">The prodregs from the given side.</param>
        /// <exception cref="ArgumentException">
        /// Temporary data structure not initialized!.
        /// </exception>
        private static MasterVolumeControlState GetMasterLocalVolumeControlEnable(GenericSystemData temporaryData, StrictSide side, HIProdRegs sideProdRegs)
        {
            if (temporaryData == null)
            {
                throw new ArgumentException("Temporary data structure not initialized!", nameof(temporaryData));
            }

            // Missing levels of the temporary data are created lazily. Only a null temporaryData
            // itself is rejected, because there is nowhere to store the state.
            if (temporaryData.HiData == null)
            {
                temporaryData.HiData = new Sideable<GenericHiData>();
            }

            var hiData = temporaryData.HiData.Value(side);
            if (hiData == null)
            {
                hiData = new GenericHiData();
                temporaryData.HiData.Assign(side, hiData);
            }

            var currentData = hiData.GeneralValues;
            GenericDataValue state;
            if (currentData == null)
            {
                // With a null sideProdRegs the default is "Disable". Callers that pass null assign
                // State right after, so the default only matters when it is reached from
                // UpdateVolumeControlAfterTinnitusStateChange.
                state = GetDefaultMasterState(sideProdRegs);
                hiData.GeneralValues = new[] { state };
            }
            else
            {
                // Looks up the entry by its name, so the master state exists at most once per side
                // as long as it is only ever added through this method.
                state = Array.Find(currentData, v => v.Name == TemporaryDataId);
                if (state == null)
                {
                    // The array is grown by one, and the existing entries are copied in order so
                    // values stored by other users of the same temporary data are kept. For
                    // example, 3 existing values become 4 with the master state at index 3.
                    int count = currentData.Length;
                    var newList = new GenericDataValue[count + 1];
                    if (count > 0)
                    {
                        Array.Copy(currentData, newList, count);
                    }

                    state = GetDefaultMasterState(sideProdRegs);
                    newList[count] = state;
                    hiData.GeneralValues = newList;
                }
            }

            // The cast assumes any entry named TemporaryDataId was created by
            // GetDefaultMasterState. An entry with that name holding other data would throw an
            // InvalidCastException here.
            return (MasterVolumeControlState)state.Data;
        }

        private static GenericDataValue GetDefaultMasterState(HIProdRegs sideProdRegs)
        {
            // If capable GeneralProdRegsUnit "LocalControl", first SharedProdRegsUnit "LocalTinnitusVolumeControlEnable"
            // has Value state "Disable", this will be equal to accessible status by SetTinnitusLocalVolumeControlState.
            // This will become the default state when loading ifd file.
            var genericState = sideProdRegs != null && IsTinnitusLocalVolumeControlEnabled(sideProdRegs)
                ? "Enable"
                : "Disable";

            return new GenericDataValue()
            {
                Name = TemporaryDataId,
                Data = new MasterVolumeControlState(genericState)
            };
        }
    }
}
