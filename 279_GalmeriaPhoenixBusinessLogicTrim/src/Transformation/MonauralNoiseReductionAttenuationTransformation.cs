/*
 * Maps one noise reduction level trimmer onto three string registers: an on/off control, a
 * simple-environment level and a complex-environment level. For "Off", Execute writes only the
 * control. For any other level it switches the control On, stores the level with VeryHigh capped
 * to High as the simple level, and stores a complex level picked from the options this program and
 * device allow. GetTrimmer shows the simple or the complex register depending on instrument
 * generation. When the control is Off it shows Off if that is an offered value, and otherwise
 * shows the stored level as read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class MonauralNoiseReductionAttenuationTransformation : ITrimmerTransformation, ILoggable
    {
        private const string OffState = "Off";
        private const string SimpleName = "NoiseReductionAttenuationInSimple";
        private const string ComplexName = "NoiseReductionAttenuationInComplex";
        private const string ControlName = "NoiseReductionControl";

        [ImportingConstructor]
        public MonauralNoiseReductionAttenuationTransformation(
            IQueryVariabilityModel queryVariabilityModel,
            [Instance(IsOptional = true)]
            ILogging<MonauralNoiseReductionAttenuationTransformation> logging = null)
        {
            Logging = logging;
            this.queryVariabilityModel = queryVariabilityModel;
        }

        public string Name => nameof(MonauralNoiseReductionAttenuationTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public ILogging Logging { get; private set; }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var value = arguments.TrimmerChangeAction.Value;
            // Keeps the uncapped value, so VeryHigh can still reach the complex level while the
            // simple level is limited to High.
            var complexValue = value;
            if (value == "VeryHigh")
            {
                value = "High";
            }

            var controlProdRegs = arguments.GetProdRegsForApplicableSides<StringProdRegs>(ControlName);

            if (OffState.Equals(value))
            {
                // The level registers are left as they were, and HandleComplexEnvironment is not
                // reached, so no side or program slot is needed here.
                return SetIfDifferent(controlProdRegs, value);
            }

            // Runs before any register is written, so an unexpected value or a missing side throws
            // with nothing changed.
            HandleComplexEnvironment(arguments, ref complexValue);

            var simpleNoiseReductionProdRegs = arguments.GetProdRegs<StringProdRegs>(SimpleName, null, null, (ProgramId?)null);
            var complexNoiseReductionProdRegs = arguments.GetProdRegs<StringProdRegs>(ComplexName, null, null, (ProgramId?)null);
            // The non-short-circuit | makes all three writes happen; with || the later registers
            // would be skipped once an earlier one changed.
            return SetIfDifferent(controlProdRegs, "On")
                         | SetIfDifferent(simpleNoiseReductionProdRegs, value)
                         | SetIfDifferent(complexNoiseReductionProdRegs, complexValue);
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var value = arguments.GetProdRegsForApplicableSides<StringProdRegs>(ControlName).GetUniqueValue();
            var sideableValue = arguments.TrimmerDefinition.InstrumentSelectionData;
            // Side.Value throws InvalidOperationException when the locator has no side.
            var side = new List<StrictSide> { arguments.TrimmerLocator.Side.Value };
            var instrumentSelectionValue = sideableValue.ValuesForSides(side).First();
            StringProdRegs noiseReductionProdRegs;
            // Instruments older than generation 7.0 show the simple-environment register, and
            // newer ones show the complex-environment register.
            if (!instrumentSelectionValue.IsGenerationOrLater(new Version(7, 0)))
            {
                noiseReductionProdRegs = arguments.GetProdReg<StringProdRegs>(SimpleName);
            }
            else
            {
                noiseReductionProdRegs = arguments.GetProdReg<StringProdRegs>(ComplexName);
            }

            var possibleValues = arguments.TrimmerDefinition.StringConfig.PossibleValues;

            var trimmer = arguments.CreateDefaultStringTrimmer(noiseReductionProdRegs.Value);
            trimmer.TrimmerValue.IsReadOnly = OffState.Equals(value);

            var containsOffState = possibleValues.Contains(OffState);
            // With the control Off and Off offered, the trimmer shows Off and stays editable.
            // Without an Off option it shows the stored level, read-only.
            if (trimmer.TrimmerValue.IsReadOnly && containsOffState)
            {
                trimmer.TrimmerValue.Value = OffState;
                trimmer.TrimmerValue.IsReadOnly = false;
            }

            return trimmer;
        }

        /// <summary>
        /// Writes only the registers whose value differs and returns true if any was written; an
        /// empty sequence returns false.
        /// </summary>
        private static bool SetIfDifferent(IEnumerable<StringProdRegs> prodRegs, string newValue)
        {
            var changed = false;
            foreach (var pr in prodRegs.Where(pr => !pr.Value.Equals(newValue)))
            {
                changed = true;
                pr.Value = newValue;
            }

            return changed;
        }

        /// <summary>
        /// The allowed options are taken from the first source found, in this order: the program
        /// template's "PTM.NoiseReductionAttenuationInComplex" variants, then fvmMapping for the
        /// device's FVM variant, then all five sortedOptions. The requested level is then resolved
        /// against them. With Max7dB, Low gives Low, Medium gives Medium, and both High and
        /// VeryHigh give Medium. With Max3dB, every level gives VeryLow.
        /// </summary>
        private void HandleComplexEnvironment(TrimmerTransformationArguments arguments, ref string complexValue)
        {
            if (!arguments.TrimmerLocator.Side.HasValue)
            {
                throw new ArgumentException("This trimmer is sideable, so it should have the side specified");
            }

            var hiKey = arguments.InstrumentSelectionData.Value(arguments.TrimmerLocator.Side.Value).InstrumentKey.ToHearingDeviceConfiguration();
            ICollection<string> allowedOptions = sortedOptions;
            // Requires a program slot; ProgramSlot.Value throws InvalidOperationException when it
            // is absent.
            var programName = arguments.InstrumentSelectionData.Value(arguments.TrimmerLocator.Side.Value).Programs[arguments.TrimmerLocator.ProgramSlot.Value.ProgramSlotToProgramId()].ProgramTemplate;
            var variants = queryVariabilityModel.GetVariants(hiKey, programName, "PTM.NoiseReductionAttenuationInComplex");
            if (variants != null)
            {
                var ptmOptions = variants.Select(s => s.Split('.').Last());
                // Filtering sortedOptions keeps the lowest-to-highest order that the First and
                // Last calls below depend on.
                allowedOptions = sortedOptions.Where(opt => ptmOptions.Contains(opt)).ToArray();
            }
            else
            {
                var variant = queryVariabilityModel.GetVariant(hiKey, "FVM.NoiseReductionComplexEnvironments");
                if (variant != null)
                {
                    // A variant that is not one of the four keys makes the indexer throw
                    // KeyNotFoundException.
                    allowedOptions = fvmMapping[variant];
                }
            }

            switch (complexValue)
            {
                case "Low":
                    complexValue = allowedOptions.First();
                    break;
                case "Medium":
                    // Throws InvalidOperationException if none of Medium, Low or VeryLow is
                    // allowed.
                    complexValue = sortedMediumMapping.First(v => allowedOptions.Contains(v));
                    break;
                case "High":
                    complexValue = sortedHighMapping.First(v => allowedOptions.Contains(v));
                    break;
                case "VeryHigh":
                    complexValue = allowedOptions.Last();
                    break;
                default:
                    throw new ArgumentException("Unexpected trimmer value: " + complexValue);
            }
        }

        /// <summary>
        /// Ordered from lowest to highest attenuation; the Low and VeryHigh cases take the first
        /// and last allowed entry.
        /// </summary>
        private readonly ReadOnlyCollection<string> sortedOptions = Array.AsReadOnly(new[] { "VeryLow", "Low", "Medium", "High", "VeryHigh" });
        /// <summary>
        /// Fallback order when Medium is requested: the requested level first, then the next lower
        /// ones.
        /// </summary>
        private readonly ReadOnlyCollection<string> sortedMediumMapping = Array.AsReadOnly(new[] { "Medium", "Low", "VeryLow" });
        private readonly ReadOnlyCollection<string> sortedHighMapping = Array.AsReadOnly(new[] { "High", "Medium", "Low", "VeryLow" });
        /// <summary>
        /// Each option list is in ascending order, so Low resolves to its first entry and VeryHigh
        /// to its last.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string[]> fvmMapping = new Dictionary<string, string[]>
                                                  {
                                                      { "FVM.NoiseReductionComplexEnvironments.Max9dB", new[] { "Low", "Medium", "High" } },
                                                      { "FVM.NoiseReductionComplexEnvironments.Max7dB", new[] { "Low", "Medium" } },
                                                      { "FVM.NoiseReductionComplexEnvironments.Max5dB", new[] { "VeryLow", "Low" } },
                                                      { "FVM.NoiseReductionComplexEnvironments.Max3dB", new[] { "VeryLow" } }
                                                  };

        private readonly IQueryVariabilityModel queryVariabilityModel;
    }
}
