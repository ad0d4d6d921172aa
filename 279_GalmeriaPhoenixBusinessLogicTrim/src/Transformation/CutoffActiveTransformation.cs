/*
 * Switches frequency cutoff on or off. Reading passes the "FrequencyCutoffActive" register value
 * straight through as the trimmer value, with no translation. Writing stores the new value, then
 * adjusts the "Map" gains if both "Map" and "FrequencyCutoffThreshold" are available. Switching to
 * "On" applies the threshold offset to the gains and switching to "Off" reverts it. The volume
 * control local limits are then recomputed from the resulting map.
 */
using System;
using JetBrains.Annotations;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
	[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    [UsedImplicitly]
    internal class CutoffActiveTransformation : ITrimmerTransformation, ILoggable
    {
        private readonly ICutoffThresholdHelper cutoffThresholdHelper;
        private readonly IGainOffsetTransformationHelper gainOffsetTransformationHelper;
        public ILogging Logging { get; private set; }

		#region Implementation of ITrimmerTransformation

		public string Name => "CutoffActiveTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        [ImportingConstructor]
        public CutoffActiveTransformation(
            ICutoffThresholdHelper cutoffThresholdHelper,
            IGainOffsetTransformationHelper gainOffsetTransformationHelper,
            [Instance(IsOptional = true)] ILogging<CutoffActiveTransformation> logging = null)
        {
            this.cutoffThresholdHelper = cutoffThresholdHelper;
            this.gainOffsetTransformationHelper = gainOffsetTransformationHelper;
            this.Logging = logging;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            StringProdRegs currentFrequencyCutoffActiveProdRegs = arguments.GetProdReg<StringProdRegs>("FrequencyCutoffActive");
            
            return arguments.CreateDefaultStringTrimmer(currentFrequencyCutoffActiveProdRegs.Value);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            string trimmerValue = arguments.TrimmerChangeAction.Value;
            
            if (arguments.TryGetProdReg("FrequencyCutoffActive", out StringProdRegs activeProdRegs) == false)
            {
                return false;
            }

            // This early return matters: without it, a repeated "On" would apply the offset to the
            // map a second time.
            if (activeProdRegs.Value.Equals(trimmerValue))
            {
                return false; //no change
            }

            // The flag is stored before the map work, so if Map or the threshold is missing, the
            // flag still changes and true is returned.
            activeProdRegs.Value = trimmerValue;

            if (arguments.TryGetProdReg("Map", out MatrixDoubleProdRegs mapProdRegs))
            {
                if (arguments.TryGetProdReg("FrequencyCutoffThreshold", out StringProdRegs cutoffThresholdProdRegs))
                {
                    var cutoffGains = mapProdRegs.Value;
                    // CutoffThresholdTransformation writes this register as an integer string, so
                    // for example "-5" yields an offset of -5.0.
                    var offset = double.Parse(cutoffThresholdProdRegs.Value);
                    
                    // A value other than "On" or "Off" leaves the map unchanged, but the limits
                    // are still recalculated below.
                    if (activeProdRegs.Value.Equals("On"))
                    {
                        mapProdRegs.Value = cutoffThresholdHelper.ApplyThresholdOffset(cutoffGains, arguments, offset);
                    }
                    if (activeProdRegs.Value.Equals("Off"))
                    {
                        mapProdRegs.Value = cutoffThresholdHelper.RevertThresholdOffset(cutoffGains, arguments, offset);
                    }

                    // Runs after either branch so the limits follow whichever map is now stored.
                    gainOffsetTransformationHelper.RecalculateMinMaxVolumeControlLocalLimits(arguments, mapProdRegs);

                }
            }

            return true;
        }

		#endregion

    }
}
