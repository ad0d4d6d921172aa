/*
 * Tinnitus trimmer transformations, each exported as ITrimmerTransformation, read prod regs or
 * tinnitus engine values into a TrimmerState through GetTrimmer and write user changes back
 * through Execute. The shaping level transformation picks a FittingBandsSetup by trimmer locator
 * name. On get it collapses the engine's per-band output into fitting bands, and on change it
 * spreads per-fitting-band deltas over the full shaping level vector before the engine legalizes
 * the affected band range. Its Technical subclass reuses Execute but replaces the band calculation
 * and reads the raw vector. The other transformations filter a wrapped string transformation,
 * delegate on/off state to a per-call helper, and keep volume control range and limit prod regs
 * consistent across sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
// using Galmeria.Phoenix.BusinessLogic.ProdRegsAccessService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    ///     Shaping level vector trimmer.
    /// </summary>
    [Export(new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class TinnitusShapingLevelTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation
    {
        // Static band setups, one per supported trimmer locator name; being static they are shared
        // by every instance of this class and of the Technical subclass, so GetTrimmer and
        // DetermineShapingLevel resolve the same name to the same setup.
        protected readonly static FittingBandsSetup expanded2Data  = new FittingBandsSetup();
        protected readonly static FittingBandsSetup collapsed2Data = new FittingBandsSetup();
        protected readonly static FittingBandsSetup collapsed2Data3 = new FittingBandsSetup();
        protected readonly static FittingBandsSetup collapsed2Data6 = new FittingBandsSetup();
        protected readonly static FittingBandsSetup collapsed2Data16 = new FittingBandsSetup();

        [ImportingConstructor]
        public TinnitusShapingLevelTransformation(IQueryVariabilityModel fvmModel, Lazy<ILegalizerEngine> legalizer)
            : base(fvmModel, legalizer)
        {
        }

        /// <summary>
        /// The transformation name.
        /// </summary>
        public virtual string Name
        {
            get { return "TinnitusShapingLevelTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        // Builds the trimmer state for the locator name: OverallVolume yields a 1x1 matrix from
        // the engine's overall level, and every shaping name yields one row with a collapsed level
        // per fitting band of the matching setup. Side and program slot must both be set on the
        // definition, otherwise ArgumentException is thrown before any engine call.
        public virtual TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            TrimmerDefinition definition = arguments.TrimmerDefinition;
            if (!definition.Side.HasValue)
            {
                throw new ArgumentException("Side not defined!", "arguments");
            }
            var side = definition.Side.Value;

            if (!definition.ProgramSlot.HasValue)
            {
                throw new ArgumentException("ProgramSlot not defined!", "arguments");
            }
            var programSlot = definition.ProgramSlot.Value;

            // The prototype from CreatePrototype supplies the matrix shape and limits; the switch
            // below only overwrites Value, and MinLimit for OverallVolume.
            var trimmerState = new TrimmerState
                            {
                                MatrixTrimmerValue = CreatePrototype(definition),
                            };
            switch (arguments.TrimmerLocator.Name)
            {
                case "OverallVolume":
                    trimmerState.MatrixTrimmerValue.Value = new[] { new[] { arguments.TinnitusEngine.GetAWeightedOverallLevelInFreeField(side, programSlot) } };
                    // The lower limit sits just under the engine's lowest overall level, e.g. a
                    // lowest level of 40 gives a MinLimit of 39.00001.
                    trimmerState.MatrixTrimmerValue.MinLimit = new[] { new[] { arguments.TinnitusEngine.GetLowestOverallLevel(side, programSlot) - 0.99999 } };
                    break;
                case "FilterSettingsStore":
                    // Each shaping case differs only in which static band setup drives the
                    // collapse in GetShapingLevel.
                    double[] shapingLevel = GetShapingLevel(arguments, expanded2Data, side, programSlot);
                    trimmerState.MatrixTrimmerValue.Value = new[] { shapingLevel };
                    break;
                case "CollapsedFilterSettingsStore":
                    double[] shapingLevelForCollapsedBands = GetShapingLevel(arguments, collapsed2Data, side, programSlot);
                    trimmerState.MatrixTrimmerValue.Value = new[] { shapingLevelForCollapsedBands };
                    break;
                case "Collapsed3ShapingLevel":
                    double[] shapingLevelForCollapsed3Bands = GetShapingLevel(arguments, collapsed2Data3, side, programSlot);
                    trimmerState.MatrixTrimmerValue.Value = new[] { shapingLevelForCollapsed3Bands };
                    break;
                case "Collapsed6ShapingLevel":
                    double[] shapingLevelForCollapsed6Bands = GetShapingLevel(arguments, collapsed2Data6, side, programSlot);
                    trimmerState.MatrixTrimmerValue.Value = new[] { shapingLevelForCollapsed6Bands };
                    break;
                case "Collapsed16ShapingLevel":
                    double[] shapingLevelForCollapsed16Bands = GetShapingLevel(arguments, collapsed2Data16, side, programSlot);
                    trimmerState.MatrixTrimmerValue.Value = new[] { shapingLevelForCollapsed16Bands };
                    break;
                // Any locator name outside the six handled above is rejected rather than returning
                // the bare prototype.
                default:
                    throw new ArgumentException("Unsupported trimmer: " + arguments.TrimmerLocator.Name, "arguments");
            }

            return trimmerState;
        }

        // Applies a matrix change to the ShapingLevel prod regs. Order matters: argument checks
        // first, then the signal generator check, which returns false before the shaping level
        // prod regs are looked up, so a missing ShapingLevel entry does not throw while the
        // generator is off. Returns true only when at least one band value differs from the old
        // vector.
        public virtual bool Execute(TrimmerChangeArguments arguments)
        {
            if (arguments.MatrixTrimmerChangeAction == null)
            {
                throw new ArgumentException("Change action not defined!", "arguments");
            }

            var side = arguments.TrimmerLocator.Side;
            if (!side.HasValue)
            {
                throw new ArgumentException("Side not specified!", "arguments");
            }
            var program = arguments.TrimmerLocator.ProgramSlot;
            if (!program.HasValue)
            {
                throw new ArgumentException("Program not specified!", "arguments");
            }

            if (IsTSGDisabled(arguments))
            {
                return false;
            }

            // Throws if prod regs, a matrix definition or the ShapingLevel vector prod regs are
            // missing.
            VectorDoubleProdRegs shapingLevelProdRegs = ValidateAndGetShapingLevelProdRegs(arguments);

            double[] oldShapingLevel = shapingLevelProdRegs.Value;

            // Determine new shaping level and bands
            ShapingLevelUpdate update = DetermineShapingLevel(oldShapingLevel, arguments);

            // The engine receives the proposed and old vectors plus the low and high band of the
            // change; when it returns true, Execute reports no change and skips the write below.
            if (arguments.TinnitusEngine.LegalizeShapingLevel(update.ShapingLevel, oldShapingLevel, side.Value, program.Value, update.LowBand, update.HighBand))
            {
                return false;
            }

            // Check if any valie has change
            bool changed = false;
            // The comparison stops at the first differing band; the new vector is written back
            // afterwards whether or not anything differed, and it must be at least as long as the
            // old one for the loop to index safely.
            double[] newShapingLevel = update.ShapingLevel;
            for (int index = 0; index < newShapingLevel.Length; ++index)
            {
                if (!DoubleComparer.Equals(newShapingLevel[index], oldShapingLevel[index]))
                {
                    changed = true;
                    break;
                }
            }

            // Set new shaping level
            shapingLevelProdRegs.Value = newShapingLevel;

            // False here means no band differed beyond DoubleComparer's tolerance.
            return changed;
        }

        // Maps the locator name to a new shaping vector plus the band range it touches. Only the
        // first row of the change action's Delta matrix is used.
        protected ShapingLevelUpdate DetermineShapingLevel(double[] shapingLevel, TrimmerChangeArguments arguments)
        {
            double[] deltas = arguments.MatrixTrimmerChangeAction.Delta[0];

            switch (arguments.TrimmerLocator.Name)
            {
                case "FilterSettingsStore":
                    return AdjustShapingLevel(shapingLevel, deltas, expanded2Data, arguments.TrimmerDefinition);
                case "CollapsedFilterSettingsStore":
                    return AdjustShapingLevel(shapingLevel, deltas, collapsed2Data, arguments.TrimmerDefinition);
                case "Collapsed3ShapingLevel":
                    return AdjustShapingLevel(shapingLevel, deltas, collapsed2Data3, arguments.TrimmerDefinition);
                case "Collapsed6ShapingLevel":
                    return AdjustShapingLevel(shapingLevel, deltas, collapsed2Data6, arguments.TrimmerDefinition);
                case "Collapsed16ShapingLevel":
                    return AdjustShapingLevel(shapingLevel, deltas, collapsed2Data16, arguments.TrimmerDefinition);

                // OverallVolume shifts every band by the single delta Delta[0][0], so the reported
                // range always spans the whole vector, e.g. a length of 8 gives LowBand 0 and
                // HighBand 7.
                case "OverallVolume":
                    double[] newShapingLevel = shapingLevel.Copy();
                    AdjustOverallShapingLevel(newShapingLevel, arguments.MatrixTrimmerChangeAction.Delta[0][0]);
                    return new ShapingLevelUpdate
                            {
                                ShapingLevel = newShapingLevel,
                                LowBand = 0,
                                HighBand = newShapingLevel.Length - 1
                            };

                default:
                    throw new ArgumentException("Unsupported trimmer", "arguments");
            }
        }

        // Result of DetermineShapingLevel: the proposed vector and the inclusive band range handed
        // to LegalizeShapingLevel.
        protected class ShapingLevelUpdate
        {
            public double[] ShapingLevel { get; set; }
            public int LowBand { get; set; }
            public int HighBand { get; set; }
        }

        // Resolves how many shaping bands each fitting band covers, lets CalculateShapingLevel
        // modify the vector returned by Copy, and clamps the band range into the vector.
        private ShapingLevelUpdate AdjustShapingLevel(double[] shapingLevel, double[] deltas, FittingBandsSetup bandsSetup, TrimmerDefinition definition)
        {
            // Get bands count from fvm order file
            int[] counts = bandsSetup.GetCounts(GetFvmFittingBands(definition),
                () => definition.MatrixConfig.ModelFrequencies,
                () => definition.MatrixConfig.FilteredModelCrossoverFrequencies);

            // Produce new shaping level
            var newShapingLevel = shapingLevel.Copy();

            // Sentinels: a lowBand of -1 means no non-zero delta was seen yet, and a highBand of
            // 1000 means the upper end is still open; the clamps below turn untouched sentinels
            // into 0 and Length - 1, so all-zero deltas report the full vector.
            int lowBand = -1;
            int highBand = 1000;
            CalculateShapingLevel(ref lowBand, ref highBand, deltas, counts, newShapingLevel);

            return new ShapingLevelUpdate
            {
                ShapingLevel = newShapingLevel,
                LowBand = Math.Max(lowBand, 0),
                HighBand = Math.Min(highBand, newShapingLevel.Length - 1)
            };
        }

        // Adds deltas[i] to every band in fitting group i, walking groups in order with a running
        // band index, and records the first changed band and the band before the first zero group
        // that follows a change. Example: counts [2,1,3], deltas [0,2,0], length 6: group 0 is
        // skipped (band 2), group 1 adds 2 to band 2 and sets lowBand 2 (band 3), group 2 sets
        // highBand 2. Deltas need one entry per group, and the counts must not sum past the vector
        // length.
        protected virtual void CalculateShapingLevel(ref int lowBand, ref int highBand, double[] deltas, int[] counts, double[] newShapingLevel)
        {
            int vectorLength = newShapingLevel.Length;
            int band = 0;
            for (int i = 0; i < counts.Length; ++i)
            {
                double delta = deltas[i];
                int count = counts[i];
                // Zero deltas are compared through DoubleComparer, so near-zero values count as no
                // change.
                if (DoubleComparer.Equals(delta, 0))
                {
                    // If delta = 0 no change should happen for all bands handled by the FVM band, which has been set.
                    // From now on lowband and higband should be regarded as changed.
                    if (lowBand >= 0 && highBand > vectorLength)
                    {
                        // Only the first zero group after a change closes the range, because
                        // afterwards highBand is no longer above the vector length.
                        highBand = band - 1;
                    }
                    band += count;
                }
                else
                {
                    // With deltas [1,0,1] over counts [2,1,3] the range starts at 0 and, because
                    // the last group reopens it, ends clamped at 5, covering the unchanged middle
                    // band as well.
                    if (lowBand < 0)
                    {
                        lowBand = band;
                    }
                    // Reopen the upper bound so a later zero group records the end of this change.
                    highBand = 1000;
                    for (int j = 0; j < count; ++j)
                    {
                        // Apply delta to each band
                        newShapingLevel[band++] += delta;
                    }
                }
            }
        }

        // Shifts every band by the same delta in place, e.g. [3,5] with delta -2 becomes [1,3].
        private static void AdjustOverallShapingLevel(double[] newShapingLevel, double delta)
        {
            // Update all values with applied delta
            for (int index = 0; index < newShapingLevel.Length; ++index)
            {
                newShapingLevel[index] += delta;
            }
        }

        // Shared by Execute and other callers: the checks run in order, prod regs presence, matrix
        // trimmer type, then MatrixConfig. The first prod regs entry named ShapingLevel is
        // returned; one that is not VectorDoubleProdRegs counts as missing.
        internal static VectorDoubleProdRegs ValidateAndGetShapingLevelProdRegs(TrimmerTransformationArguments arguments)
        {
            if (arguments.AccessibleProdRegs == null)
            {
                throw new ArgumentException("Missing prodRegs", "arguments");
            }

            var definition = arguments.TrimmerDefinition;
            if (definition.Trimmer.TrimmerType != TrimmerTypes.Matrix)
            {
                throw new InvalidOperationException("Unsupported transformation");
            }
            if (definition.MatrixConfig == null)
            {
                throw new ArgumentException("Incomplete definition", "arguments");
            }

            var signalShapingLevel = arguments.AccessibleProdRegs.Find(p => p.Name == ProdRegConstants.ShapingLevel) as VectorDoubleProdRegs;
            if (signalShapingLevel == null)
            {
                throw new ArgumentException("ShapingLevel prod regs missing!", "arguments");
            }

            return signalShapingLevel;
        }

        // Reads the read-only SignalGeneratorOn string prod regs and throws when the list or the
        // entry is missing or of another type.
        internal static bool IsTSGDisabled(TrimmerTransformationArguments arguments)
        {
            if (arguments.ReadOnlyProdRegs == null)
            {
                throw new ArgumentException("Missing prodRegs", "arguments");
            }

            var tsgOn = arguments.ReadOnlyProdRegs.Find(p => p.Name == "SignalGeneratorOn") as StringProdRegs;
            if (tsgOn == null)
            {
                throw new ArgumentException("SignalGeneratorOn prod regs missing!", "arguments");
            }

            // String Equals is ordinal and case-sensitive, so only exactly "Off" counts as
            // disabled; any other value keeps the generator treated as on.
            return tsgOn.Value.Equals("Off");
        }

        // Collapses the engine's in-situ shaping level output into one value per fitting band,
        // consuming consecutive output bands according to the counts of the given setup and
        // rounding each result to whole numbers away from zero.
        private double[] GetShapingLevel(TrimmerTransformationArguments arguments, FittingBandsSetup bandsSetup, StrictSide side, ProgramSlot programSlot)
        {
            var definition = arguments.TrimmerDefinition;
            string fvmFittingBands = GetFvmFittingBands(definition);

            // The lambdas give GetCounts access to the model and filtered crossover frequencies of
            // the definition.
            int[] counts = bandsSetup.GetCounts(fvmFittingBands,
                () => definition.MatrixConfig.ModelFrequencies,
                () => definition.MatrixConfig.FilteredModelCrossoverFrequencies);
            int numberOfBands = counts.Length;
            double[] shapingLevelInSituOutput = arguments.TinnitusEngine.GetShapingLevelInSituOutput(side, programSlot);

            // Collapse shapingLevelInSituOutput into the specific number of bands as required by the fvm file.
            int shapingLevelInSituOutputBandCounter = 0;
            var result = new double[numberOfBands];
            for (int i = 0; i < numberOfBands; ++i)
            {
                int count = counts[i];
                // A single-band group copies the rounded output, e.g. 57.5 becomes 58.
                if (count == 1)
                {
                    result[i] = Math.Round(shapingLevelInSituOutput[shapingLevelInSituOutputBandCounter++], MidpointRounding.AwayFromZero);
                }
                else
                {
                    // The main band is the power sum of the levels:
                    double mainBandDouble = 0;
                    // Multi-band groups are power-summed in dB: each level becomes 10^(L/10), the
                    // sum goes back through 10*log10. Example: two bands of 60 give 2,000,000,
                    // 10*log10 gives 63.01, rounded to 63.
                    for (int j = 0; j < count; j++)
                    {
                        mainBandDouble += Math.Pow(10, (0.1 * shapingLevelInSituOutput[shapingLevelInSituOutputBandCounter]));
                        shapingLevelInSituOutputBandCounter++;
                    }

                    // A group count of zero leaves the sum at 0, and Log10(0) yields negative
                    // infinity for that band.
                    result[i] = Math.Round(10 * Math.Log10(mainBandDouble), MidpointRounding.AwayFromZero);
                }
            }

            return result;
        }
    }

    /// <summary>
    ///     Technical shaping level trimmer transformation.
    /// </summary>
    [Export(new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class TinnitusShapingLevelTransformationTechnical : TinnitusShapingLevelTransformation
    {
        // Technical variant: Execute is inherited, so shaping names still go through
        // AdjustShapingLevel but reach the CalculateShapingLevel override below, while
        // OverallVolume keeps the base behaviour of adding one delta to every band.
        [ImportingConstructor]
        public TinnitusShapingLevelTransformationTechnical(IQueryVariabilityModel fvmModel, Lazy<ILegalizerEngine> legalizer)
            : base(fvmModel, legalizer)
        {
        }

        /// <summary>
        /// The transformation name.
        /// </summary>
        public override string Name
        {
            get { return "TinnitusShapingLevelTransformationTechnical"; }
        }

        // Treats deltas as per-band target values rather than increments: each fitting group is
        // overwritten with the average of its entries, and the range always covers the whole
        // vector. Example: counts [1,2], deltas [4,2,6] gives [4,4,4]. The same running index
        // addresses both deltas and the vector, so deltas must be at least as long as the summed
        // counts.
        protected override void CalculateShapingLevel(ref int lowBand, ref int highBand, double[] deltas, int[] counts, double[] newShapingLevel)
        {
            lowBand = 0;
            highBand = newShapingLevel.Length - 1;

            List<double> deltaList = deltas.ToList();
            int index = 0;

            foreach (int count in counts)
            {
                // GetRange starts at the group's first band, since index only advances inside the
                // inner loop.
                double newMainBandValue = count == 1 ? deltaList[index] : deltaList.GetRange(index, count).Average();
                for (int j = 0; j < count; j++)
                {
                    newShapingLevel[index++] = newMainBandValue;
                }
            }
        }

        /// <summary>
        /// Gets TrimmerState for given trimmer definition and handling.
        /// </summary>
        /// <param name="arguments">Transformation get arguments.</param>
        /// <returns>Trimmer state.</returns>
        public override TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // Only Side is required here; unlike the base, program slot is not checked and the
            // locator name is not used.
            var definition = arguments.TrimmerDefinition;
            if (!definition.Side.HasValue)
            {
                throw new ArgumentException("Side not defined! Variable: getArguments");
            }

            var trimmerState = new TrimmerState
            {
                MatrixTrimmerValue = CreatePrototype(definition),
            };

            // Returns the stored ShapingLevel vector uncollapsed as a single row; when that prod
            // regs entry is missing or of another type, the prototype's value is left as is.
            var signalShapingLevel = arguments.AccessibleProdRegs.Find(p => p.Name == ProdRegConstants.ShapingLevel) as VectorDoubleProdRegs;
            if (signalShapingLevel != null)
            {
                trimmerState.MatrixTrimmerValue.Value = new[] { signalShapingLevel.Value };
            }

            return trimmerState;
        }
    }

    /// <summary>
    ///     Tinnitus modulation trimmer transformation (Tinnitus Specific).
    ///     It proxies all requests to a generic transformation but removes a possible value which can not be used for tinnitus.
    /// </summary>
    [Export(new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class TinnitusSignalModulationTransformation : ITrimmerTransformation
    {
        // Named import of the generic binaural/monaural string transformation; Name is this
        // class's own, but TransformationType, GetTrimmer and Execute all go through it.
        private readonly ITrimmerTransformation binauralMonauralStringProdRegsTransformation;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TinnitusSignalModulationTransformation" /> class.
        /// </summary>
        /// <param name="binauralMonauralStringProdRegsTransformation">The binaural monaural string transformation.</param>
        [ImportingConstructor]
        public TinnitusSignalModulationTransformation([Instance("BinauralMonauralStringProdRegsTransformation")] ITrimmerTransformation binauralMonauralStringProdRegsTransformation)
        {
            this.binauralMonauralStringProdRegsTransformation = binauralMonauralStringProdRegsTransformation;
        }

        /// <summary>
        ///     The transformation name.
        /// </summary>
        public string Name
        {
            get { return "TinnitusSignalModulationTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return binauralMonauralStringProdRegsTransformation.TransformationType; }
        }

        /// <summary>
        ///     Determines the state of the oceanModulation trimmer with the given arguments.
        /// </summary>
        /// <param name="arguments">The get arguments.</param>
        /// <returns>The possible selection.</returns>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // Filters the wrapped transformation's possible values. When the current value is
            // "Ocean" it becomes the only option; otherwise "Ocean" is removed, e.g. possible [A,
            // Ocean, B] with value A becomes [A, B].
            var trimmerState = binauralMonauralStringProdRegsTransformation.GetTrimmer(arguments);

            // OCEAN is the value which should not be used for tinnitus.
            var onlyOceanPossible = new[] { "Ocean" };
            trimmerState.TrimmerValue.PossibleValues = trimmerState.TrimmerValue.Value.Equals("Ocean") ? onlyOceanPossible : trimmerState.TrimmerValue.PossibleValues.Except(onlyOceanPossible).ToArray();
            return trimmerState;
        }

        /// <summary>
        ///     Applies the specified change to the oceanModulation.
        /// </summary>
        /// <param name="arguments">The change arguments.</param>
        /// <returns><c>True</c>, if a change of the string has occurred, <c>false</c> otherwise.</returns>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            // Forwarded as is; no filtering of the requested value takes place here.
            return binauralMonauralStringProdRegsTransformation.Execute(arguments);
        }
    }

    /// <summary>
    ///     Enables/Disables the tinnitus local volume control.
    /// </summary>
    [Export(new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class TinnitusVolumeControlOnOffTransformation : ITrimmerTransformation, ILoggable
    {
        // A helper is created from this factory on every call, from the arguments at hand, and is
        // not kept between calls.
        private readonly ITinnitusLocalVolumeControlHelperFactory tinnitusLocalVolumeControlHelperFactory;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public TinnitusVolumeControlOnOffTransformation(ITinnitusLocalVolumeControlHelperFactory factory, [Instance(IsOptional = true)] ILogging<TinnitusVolumeControlOnOffTransformation> logging = null)
        {
            tinnitusLocalVolumeControlHelperFactory = factory;
            Logging = logging;
        }

        /// <summary>
        ///     The transformation name.
        /// </summary>
        public string Name
        {
            get { return "TinnitusVolumeControlOnOffTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        /// <summary>
        ///     Applies the specified change to the tinnitus local volume control state.
        /// </summary>
        /// <param name="arguments">The change arguments.</param>
        /// <returns><c>True</c>, if a change has occurred, <c>false</c> otherwise.</returns>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            // Side is read through .Value, so the change action's locator must carry a side; the
            // result is whatever the helper reports as changed.
            string value = arguments.TrimmerChangeAction.Value;
            var side = arguments.TrimmerChangeAction.Locator.Side.Value;
            return tinnitusLocalVolumeControlHelperFactory.Create(arguments).SetTinnitusLocalVolumeControlState(arguments, side, value);
        }

        /// <summary>
        ///     Determines the state of the tinnitus local volume control trimmer with the given arguments.
        /// </summary>
        /// <param name="arguments">The get arguments.</param>
        /// <returns>The possible selection.</returns>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // The boolean state is shown as a string trimmer whose value is "Enable" or "Disable".
            bool isEnabled = tinnitusLocalVolumeControlHelperFactory.Create(arguments).IsTinnitusLocalVolumeControlEnabled(arguments);
            return arguments.CreateDefaultStringTrimmer(isEnabled ? "Enable" : "Disable");

        }
    }

    /// <summary>
    ///     Tinnitus local volume control range transformation, controlling both the binaural and monaural tinnitus volume control range.
    /// </summary>
    [Export(new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class TinnitusVolumeControlRangeTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation
    {
        [ImportingConstructor]
        public TinnitusVolumeControlRangeTransformation(IQueryVariabilityModel fvmModel, Lazy<ILegalizerEngine> legalizer)
            : base(fvmModel, legalizer)
        {
        }

        /// <summary>
        ///     The transformation name.
        /// </summary>
        public virtual string Name
        {
            get { return "TinnitusVolumeControlRangeTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        /// <summary>
        ///     Get the tinnitus volumecontrol range as a list of minimum to maximum values.
        /// </summary>
        /// <param name="sides">The sides.</param>
        /// <param name="prodRegs">Prod regs list.</param>
        /// <returns>The volume control range.</returns>
        private static double[] GetVolumeControlRange(IEnumerable<StrictSide> sides, IList<ProdRegsValue> prodRegs)
        {
            // Returns [min, max] taken from the first VolumeControlMin and VolumeControlMax
            // entries after checking that each name has one entry per selected side with matching
            // values.
            var sideCount = sides.Count();
            var maxProdRegs = ProdRegsUtil.GetProdRegs<DoubleProdRegs>(prodRegs, "VolumeControlMax").ToArray();
            var minProdRegs = ProdRegsUtil.GetProdRegs<DoubleProdRegs>(prodRegs, "VolumeControlMin").ToArray();

            Check(minProdRegs, sideCount);
            Check(maxProdRegs, sideCount);

            return new[] { minProdRegs[0].Value, maxProdRegs[0].Value };
        }

        // Throws when the entry count differs from the side count or any entry differs from the
        // first by more than 1e-06, e.g. 10 and 10.0000005 pass while 10 and 10.1 throw.
        private static void Check(DoubleProdRegs[] vc, int sideCount)
        {
            int count = vc.Length;
            if (count != sideCount)
            {
                throw new ArgumentException("Inconsistent count of VC limit prod regs with the number of sides", "vc");
            }

            double commonValue = vc[0].Value;
            for (int i = 1; i < count; ++i)
            {
                if (Math.Abs(vc[i].Value - commonValue) > 1e-06)
                {
                    throw new ArgumentException("VC limits should be the same on both sides");
                }
            }
        }

        /// <summary>
        ///     Set the tinnitus volumecontrol range using the specified list as a list of minimum to maximum values.
        /// </summary>
        /// <param name="transformationArguments">The arguments.</param>
        /// <param name="selectionData">The instrument selection data.</param>
        /// <param name="prodRegs">Prod regs.</param>
        /// <param name="range">The range.</param>
        protected static void SetVolumeControlRange(TrimmerTransformationArguments transformationArguments, Sideable<InstrumentSelectionData> selectionData, IList<ProdRegsValue> prodRegs, double[] range)
        {
            // Every VolumeControlMin and VolumeControlMax entry is set, whatever side or program
            // it belongs to.
            foreach (var p in prodRegs.Where(item => item.Name == "VolumeControlMin"))
            {
                ((DoubleProdRegs)p).Value = range[0];
            }

            foreach (var p in prodRegs.Where(item => item.Name == "VolumeControlMax"))
            {
                ((DoubleProdRegs)p).Value = range[1];
            }

            // The first strict side drives the loop, and with both sides selected the flipped side
            // is updated per program as well.
            var hasBoth = selectionData.HasBoth();
            var side = selectionData.StrictSides().First();
            var otherSide = side.Flip();
            // One pass per local max limit entry on the driving side; its program id selects the
            // matching local min and global min and max entries, all of which must exist,
            // otherwise ArgumentException is thrown.
            foreach (var activeRegs in ProdRegsUtil.GetProdRegs<DoubleProdRegs>(prodRegs, ProdRegConstants.VolumeControlMaxLimitLocal, null, side))
            {
                var program = activeRegs.Locator.ProgramId.Value;
                var minLocalRegs = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, ProdRegConstants.VolumeControlMinLimitLocal, null, side, program);
                var minGlobalRegs = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, ProdRegConstants.VolumeControlMinLimitGlobal, null, side, program);
                var maxGlobalRegs = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, ProdRegConstants.VolumeControlMaxLimitGlobal, null, side, program);
                if (minLocalRegs == null || minGlobalRegs == null || maxGlobalRegs == null)
                {
                    throw new ArgumentException("Missing prod regs!", "prodRegs");
                }

                DoubleProdRegs minLocalRegsOther = null;
                DoubleProdRegs maxLocalRegsOther = null;
                DoubleProdRegs minGlobalRegsOther = null;
                DoubleProdRegs maxGlobalRegsOther = null;

                // With both sides, the other side's four limit entries for the same program must
                // also exist before anything for this program is written.
                if (hasBoth)
                {
                    minLocalRegsOther = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, ProdRegConstants.VolumeControlMinLimitLocal, null, otherSide, program);
                    maxLocalRegsOther = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, ProdRegConstants.VolumeControlMaxLimitLocal, null, otherSide, program);

                    minGlobalRegsOther = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, ProdRegConstants.VolumeControlMinLimitGlobal, null, otherSide, program);
                    maxGlobalRegsOther = ProdRegsUtil.GetProdRegIfPossible<DoubleProdRegs>(prodRegs, ProdRegConstants.VolumeControlMaxLimitGlobal, null, otherSide, program);
                    if (minLocalRegsOther == null || maxLocalRegsOther == null || minGlobalRegsOther == null || maxGlobalRegsOther == null)
                    {
                        throw new ArgumentException("Missing prod regs!", "prodRegs");
                    }
                }

                var standard = program.ToStandardProgramSlot();
                var maximumAllowedGlobalVCLimit = transformationArguments.TinnitusEngine.GetValidatedUpperVCLimit(side, standard);
                minLocalRegs.Value = range[0];
                // The local max is capped per side by the engine's validated upper limit for the
                // standard program slot. Example: range [-10, 8] with caps 6 and 10 gives local
                // maxima 6 and 8.
                activeRegs.Value = Math.Min(range[1], maximumAllowedGlobalVCLimit);

                if (hasBoth)
                {
                    maximumAllowedGlobalVCLimit = transformationArguments.TinnitusEngine.GetValidatedUpperVCLimit(otherSide, standard);
                    minLocalRegsOther.Value = range[0];
                    maxLocalRegsOther.Value = Math.Min(range[1], maximumAllowedGlobalVCLimit);
                }

                // Global limits span both sides: the smallest local min and the largest local max,
                // written to each side. Continuing the example, global min -10 and global max 8 go
                // to both sides.
                double globalMin = hasBoth ? Math.Min(minLocalRegs.Value, minLocalRegsOther.Value) : minLocalRegs.Value;
                double globalMax = hasBoth ? Math.Max(activeRegs.Value, maxLocalRegsOther.Value) : activeRegs.Value;

                minGlobalRegs.Value = globalMin;
                maxGlobalRegs.Value = globalMax;
                if (hasBoth)
                {
                    minGlobalRegsOther.Value = globalMin;
                    maxGlobalRegsOther.Value = globalMax;
                }
            }
        }

        // Shifts the current range by the first two entries of the delta row and writes it back;
        // always returns true, even for zero deltas.
        public virtual bool Execute(TrimmerChangeArguments arguments)
        {
            double[] range = GetVolumeControlRange(arguments.InstrumentSelectionData.StrictSides(), arguments.AccessibleProdRegs);
            double deltaMin = arguments.MatrixTrimmerChangeAction.Delta[0][0];
            double deltaMax = arguments.MatrixTrimmerChangeAction.Delta[0][1];
            // Rounding is away from zero, e.g. -4 with delta -1.5 gives -6, and 4 with delta 0.5
            // gives 5.
            range[0] = Math.Round(range[0] + deltaMin, MidpointRounding.AwayFromZero);
            range[1] = Math.Round(range[1] + deltaMax, MidpointRounding.AwayFromZero);
            SetVolumeControlRange(arguments, arguments.InstrumentSelectionData, arguments.AccessibleProdRegs, range);

            return true;
        }

        /// <summary>
        ///     Determines the state of the trimmer with the given arguments.
        /// </summary>
        /// <param name="arguments">The get arguments.</param>
        /// <returns>The trimmer state.</returns>
        public virtual TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // The displayed value multiplies the stored min and max by MinDelta, e.g. -4 and 4
            // with MinDelta 2 give [-8, 8]; limits come from GetLimits, each set wrapped as a
            // single row.
            var maximum = ProdRegsUtil.GetUniqueValue(arguments.GetProdRegs<DoubleProdRegs>("VolumeControlMax"));
            var minimum = ProdRegsUtil.GetUniqueValue(arguments.GetProdRegs<DoubleProdRegs>("VolumeControlMin"));

            var selection = new TrimmerState();
            var config = arguments.TrimmerDefinition.MatrixConfig;
            double[][] limits = GetLimits(arguments);

            var trimmerValue = new MatrixTrimmer
            {
                Value = new[] { new[] { minimum * config.MinDelta, maximum * config.MinDelta } },
                MinLimit = new[] { limits[0] },
                MaxLimit = new[] { limits[1] },
                IsReadOnly = arguments.TrimmerDefinition.Trimmer.IsReadOnly,
                MinDelta = config.MinDelta,
            };

            selection.MatrixTrimmerValue = trimmerValue;

            return selection;
        }

        /// <summary>
        ///     Gets the minimum and maximum limits of the volume control range.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The minimum limits followed by the maximum limits.</returns>
        protected static double[][] GetLimits(TrimmerTransformationArguments arguments)
        {
            // Uses the first BinauralTinnitusVolumeControl string prod regs with the instrument
            // selection to choose between the reduced and full constant limit sets.
            bool isReducedRange = TrimmerEngineTinnitusUtils.IsRangeReduced(arguments.GetProdRegs<StringProdRegs>("BinauralTinnitusVolumeControl").First(), arguments.InstrumentSelectionData);
            if (!isReducedRange)
            {
                return new[] { TinnitusVolumeControlConstants.MinimumRange, TinnitusVolumeControlConstants.MaximumRange };
            }

            return new[] { TinnitusVolumeControlConstants.MinimumReducedRange, TinnitusVolumeControlConstants.MaximumReducedRange };
        }
    }
}
