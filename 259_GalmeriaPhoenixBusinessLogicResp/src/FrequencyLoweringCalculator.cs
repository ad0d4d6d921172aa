/*
 * Builds frequency-lowering amplification curves that mark the source band (FLAmplificationBefore)
 * or the destination band (FLAmplificationAfter) with a weight on an otherwise zero curve. For
 * each signal definition, CalculateCurve reads two trimmer values for the side and program through
 * GetTrimmerValue: one selects the band edges, the other the weight. Each value is mapped through
 * the frequency-lowering configuration, falling back to configured defaults with a warning.
 * FindAddFreqIdx places each edge on the frequency grid, inserting it when absent, and
 * FillInWeight writes the weight over the chosen index range. The grid list is created once and
 * shared by all iterations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Calculates Frequency Lowering amplification lowered and lift desitnation frequencies.
    /// </summary>
    [Galmeria.Phoenix.Composition.Export(typeof(ICurveCalculator), IsSingleton = true)]
    internal class FrequencyLoweringCalculator : ICurveCalculator, ILoggable
    {
        private readonly IResponseEngineConfiguration configuration;
        private readonly ITrimmerEngine trimmerEngine;


        public string? Name => nameof(FrequencyLoweringCalculator);
        public CurveType[]? CurveTypes { get; } = new CurveType[] { CurveType.FLAmplificationBefore, CurveType.FLAmplificationAfter };
        public ResponseMetaType[]? ResponseMetaTypes { get; } = new ResponseMetaType[] { ResponseMetaType.Gain, ResponseMetaType.Output };
        public SimulationEnvironmentType[]? SimulationEnvironmentTypes { get; } = new SimulationEnvironmentType[]
        {
            SimulationEnvironmentType.Testbox711,
            SimulationEnvironmentType.Testbox2cc,
            SimulationEnvironmentType.Kemar711,
            SimulationEnvironmentType.Insitu,
            SimulationEnvironmentType.Kemar711Occluded,
            SimulationEnvironmentType.SkullSimulator,
            SimulationEnvironmentType.InsituAidedBC,
            SimulationEnvironmentType.InsituInternal,
            SimulationEnvironmentType.Field,
        };

        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public FrequencyLoweringCalculator(
            ResponseEngineConfigurationFactory configurationFactory,
            ITrimmerEngine trimmerEngine,
            [Galmeria.Phoenix.Composition.Instance(IsOptional = true)] ILogging<FrequencyLoweringCalculator>? logging = null)
        {
            this.configuration = configurationFactory.Configuration;
            this.trimmerEngine = trimmerEngine;
            Logging = logging;
        }


        public List<AcousticalCurve> CalculateCurve(
            SessionData session,
            CurveSpecificData simData,
            CurveCalculatorInjectedFunctions fcns)
        {
            // Copied into a list so edges can be inserted without touching the configuration.
            // Because it is built outside the loop, edges inserted in the first pass are found as
            // exact matches in later passes.
            var freqGrid = this.configuration.DefaultFrequencies.ToList();

            var result = new List<AcousticalCurve>();

            for (int sigIdx = 0; sigIdx < simData.SignalDefinitions.Count; sigIdx++)
            {
                var unit = simData.AcousticalUnit;

                var fLConfig = this.configuration.FrequencyLowering;

                var progSlot = fcns.ProgramSlotToProgramId(simData.Program, session.FittingControlState);

                // This trimmer value is the key into each edge's state map. A null value, or one
                // that is not a key, leads to that edge's default frequency.
                var upperPharseFreq = GetTrimmerValue(session, fLConfig.sourceDestination.Locator, simData.Side, progSlot);

                var mixRatio = GetTrimmerValue(session, fLConfig.weight.Locator, simData.Side, progSlot);

                double weight;

                // A mixRatio that is a key of States gives its mapped weight; a null or unknown
                // value gives Default.
                if (mixRatio != null && fLConfig.weight.States.ContainsKey(mixRatio))
                {
                    weight = fLConfig.weight.States[mixRatio];
                }
                else
                {
                    this.Log().Warn(FormattableString.Invariant($"Frequency Lowering Weight: default {fLConfig.weight.Default} is used because state {mixRatio} not defined in config"));
                    weight = fLConfig.weight.Default;
                }

                // The edges are inserted in the order destination lower, destination upper, source
                // lower, source upper. An insert shifts every later grid position, so the indices
                // are looked up again once all edges are in the grid.
                var liftFreqLower = freqGrid[FindAddFreqIdx(freqGrid, fLConfig.sourceDestination.destinationLowerFreq, upperPharseFreq, fLConfig.sourceDestination.destinationLowerFreqDefault)];
                var liftFreqUpper = freqGrid[FindAddFreqIdx(freqGrid, fLConfig.sourceDestination.destinationUpperFreq, upperPharseFreq, fLConfig.sourceDestination.destinationUpperFreqDefault)];
                var liftedFreqLower = freqGrid[FindAddFreqIdx(freqGrid, fLConfig.sourceDestination.sourceLowerFreq, upperPharseFreq, fLConfig.sourceDestination.sourceLowerFreqDefault)];
                var liftedFreqUpper = freqGrid[FindAddFreqIdx(freqGrid, fLConfig.sourceDestination.sourceUpperFreq, upperPharseFreq, fLConfig.sourceDestination.sourceUpperFreqDefault)];
                var idxLiftFreqLower = freqGrid.IndexOf(liftFreqLower);
                var idxLiftFreqUpper = freqGrid.IndexOf(liftFreqUpper);
                var idxLiftedFreqLower = freqGrid.IndexOf(liftedFreqLower);
                var idxLiftedFreqUpper = freqGrid.IndexOf(liftedFreqUpper);

                AcousticalCurve calcResult = null;
                // Zero-valued curve over the grid with all four edges already inserted, in the
                // simulation's unit. Points outside the chosen band stay 0.
                var underlyingAcousticalCurve = new AcousticalCurve
                {
                    Values = new PhaseSpectrum { Frequencies = freqGrid.ToArray(), Values = Enumerable.Repeat(0.0, freqGrid.Count()).ToArray() },
                    EnvironmentType = SimulationEnvironmentType.Aided,
                    Unit = unit,
                };

                switch (simData.CurveType)
                {
                    case (CurveType.FLAmplificationBefore):
                        calcResult = FillInWeight(underlyingAcousticalCurve, idxLiftedFreqLower, idxLiftedFreqUpper, weight);
                        break;

                    case (CurveType.FLAmplificationAfter):
                        calcResult = FillInWeight(underlyingAcousticalCurve, idxLiftFreqLower, idxLiftFreqUpper, weight);
                        break;
                }
                result.Add(calcResult);
            }


            return result;
        }

        /// <summary>
        /// Fills the locator template with the side as {0} and the program slot's locator name as
        /// {1}, parses it, and asks the trimmer engine for that one trimmer. SingleOrDefault throws
        /// if the engine returns more than one trimmer. Finding none logs a warning and returns
        /// null.
        /// </summary>
        private string? GetTrimmerValue(SessionData session, string configLocator, StrictSide side, ProgramId prog)
        {
            ProgramSlot progSlot = prog.ToStandardProgramSlot();

            string locatorStr = string.Format(CultureInfo.InvariantCulture, configLocator, side, progSlot.ToLocatorName());

            var locators = new TrimmerLocator[] { TrimmerLocator.Parse(locatorStr) };

            var trimmerParameter = new TrimmerParameter(session);

            var trimmer = this.trimmerEngine.GetTrimmers(trimmerParameter, locators).SingleOrDefault();
            if (trimmer == null)
            {
                this.Log().Warn($"Unknown trimmer at {locatorStr}");
            }

            return trimmer?.Value;
        }

        public ApplicationService.LoggingService.ILogging? Logging { get; private set; }


        /// <summary>
        /// Resolves the edge frequency from the trimmer state, or else the default. It returns the
        /// index of the first grid frequency that the comparer ranks at or above it. If no grid
        /// frequency compares equal, the limit is inserted at that index, so freqGrid[idx] is the
        /// limit itself. For example, grid 1000, 2000, 4000 with limit 3000 gives index 2 and the
        /// grid 1000, 2000, 3000, 4000, assuming the comparer orders by value.
        /// </summary>
        private int FindAddFreqIdx(List<double> freqGrid, Dictionary<string, double> configStates, string? sollState, double defaultFreq)
        {
            double limit;

            if (sollState != null && configStates.ContainsKey(sollState))
            {
                limit = configStates[sollState];
            }
            else
            {
                this.Log().Warn(FormattableString.Invariant($"Frequency Lowering Freq: default {defaultFreq} is used because state {sollState} not defined in config"));
                limit = defaultFreq;
            }

            var comparer = new DoubleComparer(1);

            // Set inside the predicate. FindIndex stops at the first hit, so the flag describes
            // the returned position.
            var exactMatch = false;
            int idx = freqGrid.FindIndex(freq =>
            {
                var compRes = comparer.Compare(freq, limit);
                if (compRes == 0)
                {
                    exactMatch = true;
                }

                return compRes >= 0;
            });

            // A limit above every grid frequency is logged and raises ArgumentException.
            if (idx == -1)
            {
                this.Log().Error(FormattableString.Invariant($"Default Frequency not in standard grid {limit}"));
                throw new ArgumentException(FormattableString.Invariant($"Default Frequency not in standard grid {limit}"));
            }

            if (exactMatch == false)
            {
                freqGrid.Insert(idx, limit);
            }

            return idx;
        }

        /// <summary>
        /// Overwrites the values from lowerIdx through upperIdx inclusive in the given curve
        /// itself, and returns that same object. For example, 3 and 5 set three points. When
        /// lowerIdx exceeds upperIdx, nothing changes.
        /// </summary>
        private static AcousticalCurve FillInWeight(AcousticalCurve baseCurve, int lowerIdx, int upperIdx, double weight)
        {
            var result = baseCurve;
            for (int i = lowerIdx; i < upperIdx + 1; i++)
            {
                result.Values.Values[i] = weight;
            }
            return result;
        }
    }


}
