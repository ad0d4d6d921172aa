/*
 * Sets each side's ControlDirection register to "Down", "Up" or "NotAvailable" when both sides are
 * present and every instrument has only a single push button. ValidateTrimmers reads the
 * BinauralCoordination and LocalControl string registers of each side through SideInfo and reduces
 * the binaural pairs with GetBinauralElementsValue. It turns those strings into flags through
 * stateToBool. GetControlDirection maps the flags to one value per side, and
 * ChangeControlDirectionProdRegs writes them into the accessible ControlDirection registers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Implements validation of ControlDirection prod regs
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    class ControlDirectionValidation : ITrimmersValidation, ILoggable
    {
        public string Name => nameof(ControlDirectionValidation);

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public ControlDirectionValidation([Instance(IsOptional = true)] ILogging<ControlDirectionValidation> logging = null) => Logging = logging;

        /// <summary>
        /// Maps GetControlDirection's per-side flag to the register text: true gives "Down", false
        /// gives "Up".
        /// </summary>
        private readonly IReadOnlyDictionary<bool, string> controlDirectionStates = new Dictionary<bool, string>
        {
            { true, "Down" },
            { false, "Up" }
        };

        /// <summary>
        /// Every string passed to stateToBool must be "Enable", "Disable" or empty, otherwise the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        private readonly IReadOnlyDictionary<string, bool> stateToBool = new Dictionary<string, bool>
        {
            { "Enable", true },
            { "Disable", false },
            { string.Empty, false }
        };

        /// <summary>
        /// Both sides must report "Enable"; a null register on either side gives false.
        /// </summary>
        static bool IsVolumeControlEnabledBothSides(SideInfo left, SideInfo right)
        {
            return left.LocalVolumeControlEnable?.Value is "Enable" && right.LocalVolumeControlEnable?.Value is "Enable";
        }

        /// <summary>
        /// When both sides are present, returns TrimmersToValidate whether or not the single push
        /// button condition held; it returns no trimmers only when a side is absent.
        /// </summary>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            //Only do something if the right and left sides are present.
            if (!arguments.InstrumentSelectionData.HasBoth())
            {
                return [];
            }

            //These settings should only be legalized if all instruments have a single push button only
            if (arguments.InstrumentSelectionData.AsEnumerable().All(inst => inst.InstrumentKey.HasSinglePushButtonOnly()))
            {
                var prodRegs = arguments.ProdRegs.HIProdRegs;
                // SideInfo throws ArgumentException if that side's register set is null.
                var left = new SideInfo(prodRegs.Left);
                var right = new SideInfo(prodRegs.Right);
                // Binaural volume counts only if both sides agree on "Enable" and both sides also
                // enable local volume control; otherwise it becomes "Disable".
                var binauralVolumeControl = GetBinauralElementsValue(left.BinauralVolumeControl, right.BinauralVolumeControl) == "Enable" && IsVolumeControlEnabledBothSides(left, right) ? "Enable" : "Disable";
                // A side mismatch or missing register yields the empty string, which stateToBool
                // reads as false.
                var binauralTinnitusVolumeControl = GetBinauralElementsValue(left.BinauralTinnitusVolumeControl, right.BinauralTinnitusVolumeControl);
                var binauralProgramSwitch = GetBinauralElementsValue(left.BinauralProgramSelection, right.BinauralProgramSelection);
                var binauralMasterControl = GetBinauralElementsValue(left.BinauralMasterControl, right.BinauralMasterControl);
                // A missing local register defaults to "Disable", so that function does not count
                // as using the control.
                var leftProgramChangeUsesControl = left.LocalProgramChangeEnable?.Value ?? "Disable";
                var rightProgramChangeUsesControl = right.LocalProgramChangeEnable?.Value ?? "Disable";
                var leftVolumeControlUsesControl = left.LocalVolumeControlEnable?.Value ?? "Disable";
                var rightVolumeControlUsesControl = right.LocalVolumeControlEnable?.Value ?? "Disable";
                // Each side's tinnitus use comes from that side's BinauralTinnitusVolumeControl
                // register, not from a LocalControl register.
                var leftTinnitusControlUsesControl = left.BinauralTinnitusVolumeControl?.Value ?? "Disable";
                var rightTinnitusControlUsesControl = right.BinauralTinnitusVolumeControl?.Value ?? "Disable";

                // Every binaural "pressed" flag is forced false when the master control is not
                // enabled.
                var isBinaural = stateToBool[binauralMasterControl];
                var binauralVolumeControlPressed = isBinaural && stateToBool[binauralVolumeControl];
                var binauralTinnitusVolumeControlPressed = isBinaural && stateToBool[binauralTinnitusVolumeControl];
                var binauralProgramSwitchPressed = isBinaural && stateToBool[binauralProgramSwitch];
                // A side uses the control if any one of program change, volume or tinnitus is
                // enabled on it.
                var leftFunctionUsesControl = stateToBool[leftProgramChangeUsesControl] || stateToBool[leftVolumeControlUsesControl] || stateToBool[leftTinnitusControlUsesControl];
                var rightFunctionUsesControl = stateToBool[rightProgramChangeUsesControl] || stateToBool[rightVolumeControlUsesControl] || stateToBool[rightTinnitusControlUsesControl];

                var returnValue = GetControlDirection(
                    binauralVolumeControlPressed,
                    binauralProgramSwitchPressed,
                    binauralTinnitusVolumeControlPressed,
                    leftFunctionUsesControl,
                    rightFunctionUsesControl);

                // Writes the result into the registers before the trimmers are returned.
                ChangeControlDirectionProdRegs(arguments, returnValue);
            }

            return arguments.TrimmersToValidate;
        }

        /// <summary>
        /// Each accessible register named "ControlDirection" with a side and a string type gets
        /// that side's value; any other match is only logged.
        /// </summary>
        void ChangeControlDirectionProdRegs(TrimmerValidateArguments arguments, Sideable<string> returnValue)
        {
            foreach (var prodRegs in arguments.AccessibleProdRegs.Where(item => item.Name.Equals("ControlDirection")))
            {
                if (prodRegs.Locator.Side.HasValue && prodRegs is StringProdRegs stringProdRegs)
                {
                    var side = prodRegs.Locator.Side.Value;
                    stringProdRegs.Value = returnValue.Value(side);
                }
                else
                {
                    this.Log().Error($"ProdRegs for ControlDirection could not be found be when changing control direction.");
                }
            }
        }

        /// <summary>
        /// Returns the shared value when both sides hold the same text, else the empty wrongValue
        /// with an error logged.
        /// </summary>
        string GetBinauralElementsValue(StringProdRegs left, StringProdRegs right)
        {
            const string wrongValue = "";

            if (left == null || right == null)
            {
                this.Log().Error("Bad number of prod regs.");

                return wrongValue;
            }

            if (left.Value.Equals(right.Value))
            {
                return left.Value;
            }

            this.Log().Error("Bad binaural prod regs. Prod regs name: {0}", left.Name);

            return wrongValue;
        }

        /// <summary>
        /// Only the left side can become "Down". Example: program switch not pressed, volume
        /// pressed, both sides use the control gives Left "Down", Right "Up". With no binaural flag
        /// pressed, a left side that uses the control gives "Up". A side that uses no control gives
        /// "NotAvailable".
        /// </summary>
        Sideable<string> GetControlDirection(bool binauralVolumeControl, bool binauralProgramSwitch, bool binauralTinnitusVolumeControl, bool leftUsesControl, bool rightUsesControl)
        {
            bool? leftResult = null;
            bool? rightResult = null;

            if (!binauralProgramSwitch)
            {
                if (leftUsesControl)
                {
                    leftResult = binauralVolumeControl || binauralTinnitusVolumeControl;
                }
            }
            else
            {
                // With the binaural program switch pressed, the left side is "Down" whenever it
                // uses the control, whatever the volume flags are.
                if (leftUsesControl)
                {
                    leftResult = true;
                }
            }

            // The right side's direction never depends on the binaural flags.
            if (rightUsesControl)
            {
                rightResult = false;
            }

            return new Sideable<string>
            {
                Left = leftResult == null ? "NotAvailable" : controlDirectionStates[(bool)leftResult],
                Right = rightResult == null ? "NotAvailable" : controlDirectionStates[(bool)rightResult]
            };
        }
        /// <summary>
        /// Holds one side's six registers, looked up by unit and name once at construction.
        /// </summary>
        class SideInfo
        {
            public StringProdRegs BinauralVolumeControl { get; }
            public StringProdRegs BinauralTinnitusVolumeControl { get; }
            public StringProdRegs BinauralProgramSelection { get; }
            public StringProdRegs BinauralMasterControl { get; }
            public StringProdRegs LocalProgramChangeEnable { get; }
            public StringProdRegs LocalVolumeControlEnable { get; }

            public SideInfo(HIProdRegs prodRegs)
            {
                if (prodRegs == null) throw new ArgumentException("ProdRegs not present on a side!", nameof(prodRegs));

                var binauralProdRegsUnit = prodRegs.GetGeneralProdRegsUnit("BinauralCoordination");
                BinauralVolumeControl = binauralProdRegsUnit.GetStringProdRegs("BinauralVolumeControl");
                BinauralTinnitusVolumeControl = binauralProdRegsUnit.GetStringProdRegs("BinauralTinnitusVolumeControl");
                BinauralProgramSelection = binauralProdRegsUnit.GetStringProdRegs("BinauralProgramSelection");
                BinauralMasterControl = binauralProdRegsUnit.GetStringProdRegs("BinauralMasterControl");

                var localControlUnit = prodRegs.GetGeneralProdRegsUnit("LocalControl");
                LocalProgramChangeEnable = localControlUnit.GetStringProdRegs("LocalProgramChangeEnable");
                LocalVolumeControlEnable = localControlUnit.GetStringProdRegs("LocalVolumeControlEnable");
            }
        }
    }
}
