using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Frequency Lowering Transformation
    /// </summary>
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class FrequencyLoweringTransformation : ITrimmerTransformation
    {
        // cutoff threshold helper class
        private readonly ICutoffThresholdHelper cutoffThresholdHelper;
        // GainOffsetTransformationHelper used for Volume control and minMax limits
        private readonly IGainOffsetTransformationHelper gainOffsetTransformationHelper;
        /// <summary>
        /// Initializes a new instance of the <see cref="FrequencyLoweringTransformation"/> class.
        /// </summary>
        [ImportingConstructor]
        public FrequencyLoweringTransformation(ICutoffThresholdHelper cutoffThresholdHelper, IGainOffsetTransformationHelper gainOffsetTransformationHelper, [Instance(IsOptional = true)] ILogging<FrequencyLoweringTransformation> logging = null)
        {
            this.cutoffThresholdHelper = cutoffThresholdHelper;
            this.gainOffsetTransformationHelper = gainOffsetTransformationHelper;
            Logging = logging;
        }

        /// <summary>
        /// Gets logging interface.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name => nameof(FrequencyLoweringTransformation);

        /// <summary>
        /// Gets the transformation type.
        /// </summary>
        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        /// <summary>
        /// Returns the default trimmer state.
        /// </summary>
        /// <param name="arguments">Trimmer get arguments.</param>
        /// <returns>Trimmer state.</returns>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var activeProdReg = arguments.GetProdReg<StringProdRegs>("Active");
            var isActiveReadOnly = false;
            var program = ProdRegsUtil.ProgramSlotToProgramId(arguments.TrimmerLocator.ProgramSlot);
            
            // Unless a ProgramTemplate is a "Coil" only one, make the trimmer read-only when the microphone is off.
            // This in combination with the define disabledValues in StringProdRegsSupplier prevents setting other volume control transformation
            // if microphone is off.
            if (!arguments.InstrumentSelectionData.AsEnumerable().Select(side => side.Programs.ProgramSetups.SingleOrDefault(setup => setup.ProgramId.Equals(program))).Any(t => t != null && t.ProgramTemplate.Contains("Coil") && !t.ProgramTemplate.Contains("MicCoil")))
            {
                isActiveReadOnly = arguments.GetProdReg<StringProdRegs>("MicrophoneInput").Value == "Off";
            }

            var trimmerState = arguments.CreateDefaultStringTrimmer(activeProdReg.Value);
            trimmerState.TrimmerValue.IsReadOnly = isActiveReadOnly;

            return trimmerState;
        }

        /// <summary>
        /// Executes the transformation.
        /// </summary>
        /// <param name="arguments">Trimmer arguments.</param>
        /// <returns>True if trimming were changed.</returns>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            var activeProdReg = arguments.GetProdReg<StringProdRegs>("Active");

            // A value equal to the current one returns false before any register or map is
            // touched.
            if (activeProdReg.Value.Equals(arguments.TrimmerChangeAction.Value))
            {
                return false;
            }

            // "Active" is written before the cutoff checks, so the change is stored and true is
            // returned even when the cutoff registers are missing or the cutoff is off.
            activeProdReg.Value = arguments.TrimmerChangeAction.Value;

            if (arguments.TryGetProdReg<StringProdRegs>(out var activeProdRegThreshol, "FrequencyCutoffActive"))
            {
                if (activeProdRegThreshol.Value.Equals("On"))
                {
                    if (arguments.TryGetProdReg<MatrixDoubleProdRegs>(out var mapMatrixDoubleProgRegs, "Map"))
                    {
                        if (arguments.TryGetProdReg<StringProdRegs>(out var cutoffThresProdReg, "FrequencyCutoffThreshold"))
                        {
                            var map = mapMatrixDoubleProgRegs.Value;
                            // double.Parse throws on text that is not a number in the current
                            // culture, after "Active" has already been changed.
                            var threshold = double.Parse(cutoffThresProdReg.Value);

                            if (activeProdReg.Value.Equals("On"))
                            {
                                //Revert the offfset in map to unify all Frequency Cutoff Transformation with map trimmed state.
                                mapMatrixDoubleProgRegs.Value = this.cutoffThresholdHelper.RevertThresholdOffset(map, arguments, threshold);
                            }
                            // Only exactly "On" or "Off" changes the map; any other value skips
                            // both branches but still triggers the limit recalculation.
                            if (activeProdReg.Value.Equals("Off"))
                            {
                                //in case the prod reg is off Apply Trimmed effect with offset.
                                mapMatrixDoubleProgRegs.Value = this.cutoffThresholdHelper.ApplyThresholdOffset(map, arguments, threshold);
                            }
                            //Recalculating Volume control and MinMax Limits.
                            this.gainOffsetTransformationHelper.RecalculateMinMaxVolumeControlLocalLimits(arguments, mapMatrixDoubleProgRegs);
                        }
                    }
                }
            }

            return true;
        }
    }
}
