/*
 * Builds target spectra for one side by asking the response engine for curves and trimming each
 * curve to a frequency range. Two of the methods return one spectrum per input level, keyed by
 * that level: in-situ output and gain. They use three levels, which are the soft preference, a
 * fixed 65 and the loud preference. The other two methods return a single spectrum from one
 * zero-stimulus signal: the Hearing curve and the Leveling curve. Every query uses a pure-tone, 0°
 * free-field signal, the reference ear simulator with transposition, the extended ISO grid and
 * program slot P1. The frequency range is picked by response type, curve type and the rationale of
 * the active program on that side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{

    /// <summary>
    /// Exported as a singleton, so one instance is shared. It keeps no state besides its two lazy
    /// dependencies.
    /// </summary>
    [Export(typeof(ResponseHelper), IsSingleton = true)]
    internal class ResponseHelper
    {
        /// <summary>
        /// Both dependencies are Lazy, so neither is resolved until the first public call uses it.
        /// </summary>
        private readonly Lazy<IResponseEngine> responseEngine;
        private readonly Lazy<IFrequencyRangeProvider> frequencyRangeProvider;

        [ImportingConstructor]
        internal ResponseHelper(
            Lazy<IResponseEngine> responseEngine,
            Lazy<IFrequencyRangeProvider> frequencyRangeProvider)
        {
            this.responseEngine = responseEngine;
            this.frequencyRangeProvider = frequencyRangeProvider;
        }

        /// <summary>
        ///    Returns frequency parameters for InSituOutput.
        /// </summary>
        /// <returns>Dictionary where key is input level and value is array of ISO frequencies.</returns>
        public Dictionary<int, Spectrum> GetInSituTargets(SessionData sessionData, StrictSide side)
        {
            // inputLevels, signals and the returned curves are matched by index. The loop below
            // pairs spl90Curves[i] with inputLevels[i], so the curves are taken to follow signal
            // order.
            int[] inputLevels = GetSupportedInputLevels(sessionData);

            List<SignalDefinition> signals = new List<SignalDefinition>();
            foreach (int inputLevel in inputLevels)
            {
                signals.Add(GetSignalDefinition(inputLevel));
            }

            AcousticalCurve[] spl90Curves = responseEngine.Value.GetOutputResponse(
                sessionData,
                signals.ToArray(),
                CurveType.InSituOutput,
                SimulationEnvironmentType.ReferenceEarSimulatorWithTransposition,
                BroadbandGrid.ISO_Extended,
                side,
                ProgramSlot.P1,
                AcousticalUnit.DBSPL);

            // One range serves every input level, so it is fetched once, outside the loop.
            FrequencyRange frequencyRange = GetFrequencyRange(sessionData, side, ResponseType.ResponseEngineInputSpl90, CurveType.InSituOutput);
            Dictionary<int, Spectrum> dictionary = new Dictionary<int, Spectrum>();
            for (int i = 0; i < inputLevels.Length; i++)
            {
                Spectrum responseData = frequencyRangeProvider.Value.ApplyFrequencyRange(spl90Curves[i].Values, frequencyRange);
                // Dictionary.Add throws on a duplicate key. For example, a soft preference of 65
                // collides with the fixed 65 level.
                dictionary.Add(inputLevels[i], responseData);
            }

            return dictionary;
        }

        /// <summary>
        ///    Returns frequency parameters for Insertion Gain.
        /// </summary>
        /// <returns>Dictionary where key is input level and value is array of ISO frequencies.</returns>
        public Dictionary<int, Spectrum> GetIGTargets(SessionData sessionData, StrictSide side)
        {
            int[] inputLevels = GetSupportedInputLevels(sessionData);

            List<SignalDefinition> signals = new List<SignalDefinition>();
            foreach (int inputLevel in inputLevels)
            {
                signals.Add(GetSignalDefinition(inputLevel));
            }

            // Same signals and settings as the in-situ query, but it asks for gain and passes no
            // acoustical unit. The range below uses ResponseEngineInputIg.
            AcousticalCurve[] igCurves = responseEngine.Value.GetGainResponse(
                sessionData,
                signals.ToArray(),
                CurveType.InSituOutput,
                SimulationEnvironmentType.ReferenceEarSimulatorWithTransposition,
                BroadbandGrid.ISO_Extended,
                side,
                ProgramSlot.P1);

            FrequencyRange frequencyRange = GetFrequencyRange(sessionData, side, ResponseType.ResponseEngineInputIg, CurveType.InSituOutput);
            Dictionary<int, Spectrum> dictionary = new Dictionary<int, Spectrum>();
            for (int i = 0; i < inputLevels.Length; i++)
            {
                Spectrum responseData = frequencyRangeProvider.Value.ApplyFrequencyRange(igCurves[i].Values, frequencyRange);
                dictionary.Add(inputLevels[i], responseData);
            }

            return dictionary;
        }

        /// <summary>
        ///    Returns frequency parameters for HTL. Ignores RemInputLevel
        /// </summary>
        /// <returns>Spectrum of the HTL, empty if no curve is available.</returns>
        public Spectrum GetHtl(SessionData sessionData, StrictSide side)
        {
            // A single signal is sent, so only the first returned curve is used.
            SignalDefinition[] signals = {
                GetSignalDefinition(0) // uses HTL - no input level.
            };

            AcousticalCurve[] htlCurves = responseEngine.Value.GetOutputResponse(
                sessionData,
                signals,
                CurveType.Hearing,
                SimulationEnvironmentType.ReferenceEarSimulatorWithTransposition,
                BroadbandGrid.ISO_Extended,
                side,
                ProgramSlot.P1,
                AcousticalUnit.DBSPL);

            FrequencyRange frequencyRange = GetFrequencyRange(sessionData, side, ResponseType.ResponseLevel, CurveType.Hearing);
            
            // FirstOrDefault gives null when the engine returns no curves, and that case is
            // handled below.
            var response = htlCurves.FirstOrDefault();

            if (response == null)
            {
                // Zero-length arrays rather than null, so callers can iterate the result without a
                // null check.
                return new Spectrum
                {
                    Frequencies = Array.Empty<double>(),
                    Values = Array.Empty<double>()
                };
            }

            Spectrum responseData = frequencyRangeProvider.Value.ApplyFrequencyRange(response.Values, frequencyRange);

            return responseData;
        }
        
        /// <summary>
        ///    Returns frequency parameters for UCL. Ignores RemInputLevel
        /// </summary>
        /// <returns>Spectrum of the UCL, empty if no curve is available.</returns>
        public Spectrum GetUcl(SessionData sessionData, StrictSide side)
        {
            SignalDefinition[] signals = {
                GetSignalDefinition(0) // no input level.
            };

            // Same pattern as GetHtl, but for the Leveling curve, with its own frequency range.
            AcousticalCurve[] hsmCurves = responseEngine.Value.GetOutputResponse(
                sessionData,
                signals,
                CurveType.Leveling,
                SimulationEnvironmentType.ReferenceEarSimulatorWithTransposition,
                BroadbandGrid.ISO_Extended,
                side,
                ProgramSlot.P1,
                AcousticalUnit.DBSPL);

            FrequencyRange frequencyRange = GetFrequencyRange(sessionData, side, ResponseType.ResponseLevel, CurveType.Leveling);

            var response = hsmCurves.FirstOrDefault();

            if (response == null)
            {
                return new Spectrum
                {
                    Frequencies = Array.Empty<double>(),
                    Values = Array.Empty<double>()
                };
            }

            Spectrum responseData = frequencyRangeProvider.Value.ApplyFrequencyRange(response.Values, frequencyRange);
            return responseData;
        }

        /// <summary>
        /// Stimulus carries the input level. The angle and stimulus type are fixed, and PureTone
        /// matches the stimulus type used for the frequency range lookup.
        /// </summary>
        private static SignalDefinition GetSignalDefinition(int inputLevel)
        {
            return new SignalDefinition
            {
                Stimulus = inputLevel,
                FreeFieldAngle = FreeFieldAngle.F0,
                StimuliType = StimuliType.PureTone
            };
        }

        private FrequencyRange GetFrequencyRange(
            SessionData sessionData,
            StrictSide side,
            ResponseType responseType,
            CurveType curveType)
        {
            // The rationale comes from the program that is currently active on this side. The
            // curves themselves are always requested for ProgramSlot.P1.
            string rationaleName =
                sessionData.InstrumentSelection.Value(side).Programs[sessionData.FittingControlState.ActiveProgram].RationaleName;

            return frequencyRangeProvider.Value.GetFrequencyRange(
                responseType,
                curveType,
                StimuliType.PureTone,
                rationaleName);
        }

        /// <summary>
        /// The order is soft, fixed, then loud. With a soft preference of 50 and a loud preference
        /// of 80, the result is {50, 65, 80}. This order sets the signal order and the pairing with
        /// returned curves.
        /// </summary>
        private int[] GetSupportedInputLevels(SessionData sessionData)
        {
            // Supported signal levels for sequential measurements
            return new int[]
            {
                sessionData.HcpPreferences.RemSoftInputLevel,
                65,
                sessionData.HcpPreferences.RemLoudInputLevel
            };
        }
    }
}
