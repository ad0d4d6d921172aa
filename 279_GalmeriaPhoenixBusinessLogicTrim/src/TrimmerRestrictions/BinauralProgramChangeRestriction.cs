/*
 * Decides whether a setting tied to local program change is read-only, and whether it applies, in
 * bilateral fittings, using the binaural hardware constraint and string prodregs. IsReadOnly locks
 * the setting for every constraint except NoWLWithBroadcasting. Under that constraint it locks the
 * setting only when all of these hold: tinnitus treatment is available, some program has its
 * signal generator on, program change is enabled on some side, and one binaural volume control is
 * enabled on every side. Applicable delegates per side to a shared ProgramChangeRestriction. The
 * four path constants carry a Side wildcard that is replaced with a concrete side before each
 * lookup.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using StrictSide = Galmeria.Phoenix.StrictSide;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Gets a value indicating if a setting is restricted from changing by the Binaural Program change prodreg.
    /// It is only restricted in bilateral configurations including Broadcasting pairs.
    /// </summary>
    [Serializable]
    public class BinauralProgramChangeRestriction : TrimmerRestriction
    {
        private static readonly ProgramChangeRestriction programLocalChangeRestriction = new ProgramChangeRestriction();

        /// <summary>
        /// Parsed once from the wildcard paths; IsReadOnly makes per-side copies with CloneWithSide
        /// instead of modifying these shared instances.
        /// </summary>
        private static readonly HiProdRegsLocator programChangeOnOffLocator = HiProdRegsLocator.Parse(LocalProgramChangeEnablePath);
        private static readonly HiProdRegsLocator signalGeneratorOnLocator = HiProdRegsLocator.Parse(TinnitusSignalGeneratorOnPath);
        private static readonly HiProdRegsLocator binauralTinnitusVolumeControlLocator = HiProdRegsLocator.Parse(BinauralTinnitusVolumeControlPath);
        private static readonly HiProdRegsLocator binauralVolumeControlLocator = HiProdRegsLocator.Parse(BinauralVolumeControlPath);

        /// <summary>
        /// { get; }
        /// </summary>
        public override string[] InvalidateWhenProdRegsChanges
        {
            get
            {
                // Lists the prodregs whose change invalidates this restriction's result; a new
                // array is built on each get.
                return new string[]
                {
                    // 1. (LocalProgramChangeEnable) A switch indicating that changing the program with local control is allowed.
                    LocalProgramChangeEnablePath,

                    // 2. (SignalGeneratorOn)
                    TinnitusSignalGeneratorOnPath,

                    // 3. (BinauralTinnitusVolumeControl)
                    BinauralTinnitusVolumeControlPath,

                    // 4. (BinauralVolumeControl)
                    BinauralVolumeControlPath
                };
            }
        }

        /// <summary>
        /// Checks whether the given value is read-only
        /// </summary>
        /// <param name="arguments">Arguments instance</param>
        /// <returns>True if read-only, false otherwise.</returns>
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            var hardwareConst = LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs);

            // Every constraint other than NoWLWithBroadcasting, NoWL and WLWithMasterDisabled
            // included, makes the setting read-only outright.
            if (hardwareConst != BinauralHardwareConstraint.NoWLWithBroadcasting)
            {
                return true;
            }

            // Tinnitus availability is read from one instrument only: the left one, or the right
            // one when there is no left.
            var instrumentKey = arguments.InstrumentSelection.Left?.InstrumentKey ?? arguments.InstrumentSelection.Right?.InstrumentKey;

            // Single throws unless the variability model returns exactly one TinnitusTreatment
            // variant.
            bool tinnitusTreatmentAvailable = arguments.QueryVariabilityModel
                .GetVariants(instrumentKey.ToHearingDeviceConfiguration(), "FVM.TinnitusTreatment")
                .Single() == "FVM.TinnitusTreatment.Available";

            // Only relevant when a signal generator is on in any program on either side.
            if (!tinnitusTreatmentAvailable || !GetSignalGeneratorStatus(arguments))
            {
                return false;
            }

            // Program change is OR-ed across sides, so it starts false. The two binaural volume
            // flags are AND-ed, so they start true and stay true only if every side reads Enable.
            bool progChangeEnabled = false;
            bool binauralVolumeEnabled = true;
            bool binauralTinnitusVolumeEnabled = true;

            var programChangeOnOff = programChangeOnOffLocator;
            var binauralVolumeControl = binauralVolumeControlLocator;
            var binauralTinnitusVolumeControl = binauralTinnitusVolumeControlLocator;

            foreach (var side in arguments.InstrumentSelection.StrictSides())
            {
                // Each clone puts the concrete side into the locator; reassigning from the
                // previous clone works because the side is overwritten on each pass.
                programChangeOnOff    = programChangeOnOff   .CloneWithSide(side);
                binauralVolumeControl = binauralVolumeControl.CloneWithSide(side);
                binauralTinnitusVolumeControl = binauralTinnitusVolumeControl.CloneWithSide(side);

                // If the entry found is not a StringProdRegs, as yields null and reading Value
                // throws NullReferenceException.
                var pcProdRegValue  = ((ProdRegsUtil.Find(arguments.ProdRegs, programChangeOnOff)         as StringProdRegs)!).Value;
                var bvcProdRegValue = ((ProdRegsUtil.Find(arguments.ProdRegs, binauralVolumeControl)      as StringProdRegs)!).Value;
                var btvcProdRegValue= ((ProdRegsUtil.Find(arguments.ProdRegs, binauralTinnitusVolumeControl)as StringProdRegs)!).Value;

                progChangeEnabled             |= "Enable" == pcProdRegValue;
                binauralVolumeEnabled         &= "Enable" == bvcProdRegValue;
                binauralTinnitusVolumeEnabled &= "Enable" == btvcProdRegValue;
            }

            // Example: LocalProgramChangeEnable is Enable on the left and Disable on the right,
            // BinauralVolumeControl is Enable on both sides, and BinauralTinnitusVolumeControl is
            // Disable on one side. Then progChangeEnabled is true and binauralVolumeEnabled is
            // true, so the result is read-only.
            if (progChangeEnabled && (binauralTinnitusVolumeEnabled || binauralVolumeEnabled))
                return true;

            return false;
        }

        /// <summary>
        /// Checks if the restriction applies to the given setting.
        /// </summary>
        /// <param name="arguments">The arguments to the restriction.</param>
        /// <returns>True if the restriction is applicable; otherwise, false.</returns>
        public override bool Applicable(RestrictionArguments arguments)
        {
            var binauralHardwareConstraintType = LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs);
            // NoWL is always applicable. NoWLWithBroadcasting and WLWithMasterDisabled require
            // ProgramChangeRestriction to apply on every side. Any other constraint is not
            // applicable.
            switch (binauralHardwareConstraintType)
            {
                case BinauralHardwareConstraint.NoWL:
                    return true;
                case BinauralHardwareConstraint.NoWLWithBroadcasting:
                case BinauralHardwareConstraint.WLWithMasterDisabled:
                    var appli = true;
                    foreach (var side in arguments.InstrumentSelection.StrictSides())
                    {
                        // Only HIKey is set, so the delegated check sees one side's instrument key
                        // and nothing else from the original arguments.
                        var newArgs = new RestrictionArguments()
                        {
                            HIKey = arguments.InstrumentSelection.Value(side).InstrumentKey,
                        };
                        appli &= programLocalChangeRestriction.Applicable(newArgs);
                    }
                    return appli;
                default:
                    return false;
            }
        }

        private static bool GetSignalGeneratorStatus(RestrictionArguments arguments)
        {
            bool signalGeneratorOn = false;
            
            foreach (var side in arguments.InstrumentSelection.StrictSides())
            {
                var selection = arguments.InstrumentSelection.Value(side);

                // Programs are checked as ProgramId 0 to 3; the first null program ends that
                // side's scan, so programs after a gap are never read.
                for (int i = 0; i < 4; i++)
                {
                    var pid = (ProgramId)i;

                    if (selection.Programs[pid] == null)
                        break;

                    // Builds a locator for this side and program from the parsed template, keeping
                    // its scope, unit and name.
                    var sideSignalGeneratorOnLocator = new HiProdRegsLocator(
                        signalGeneratorOnLocator.Scope, side, pid, signalGeneratorOnLocator.Unit, signalGeneratorOnLocator.Name);

                    // The hard cast throws InvalidCastException for a non-string entry; a null
                    // entry makes reading Value throw NullReferenceException.
                    bool singOn = ((StringProdRegs)(ProdRegsUtil.Find(arguments.ProdRegs, sideSignalGeneratorOnLocator)!)).Value == "On";

                    if (singOn)
                    {
                        signalGeneratorOn = true;
                        // Break leaves only this side's program loop; the other side is still
                        // scanned, which cannot turn a true result back to false.
                        break;
                    }
                }
            }

            return signalGeneratorOn;
        }

        private const string LocalProgramChangeEnablePath = "SystemPart=HearingInstrument\\Side=*\\Unit=LocalControl\\Name=LocalProgramChangeEnable";
        private const string TinnitusSignalGeneratorOnPath = "SystemPart=HearingInstrument\\Side=*\\ProgramId=*\\Unit=TinnitusSound\\Name=SignalGeneratorOn";
        private const string BinauralTinnitusVolumeControlPath = "SystemPart=HearingInstrument\\Unit=BinauralCoordination\\Side=*\\Name=BinauralTinnitusVolumeControl";
        private const string BinauralVolumeControlPath = "SystemPart=HearingInstrument\\Unit=BinauralCoordination\\Side=*\\Name=BinauralVolumeControl";
    }
}
