/*
 * Computes prescribed target curves for a fitting session and turns them into acoustical curves.
 * CalculateCurve builds input signals through the injected functions and asks the rationale
 * calculator once for the per-side, per-program targets. It then handles each signal definition in
 * order: it picks the program's target, checks its vector sizes, takes either the MPO or a gain
 * interpolated at the band input levels, and resamples the result onto the configured default
 * frequencies. Where needed it then converts the insertion-gain curve to the requested gain or
 * output type and environment. Derived classes can override the environment used for target
 * computation, which is Ig by default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using Syrora.AudiologyService;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Encapsulates target response calculation from the rationale engine
    /// </summary>
    abstract class TargetResponseCalculatorBase : ICurveCalculator, ILoggable
    {
        #region Readonlys
       /// <summary>
       /// Supplies the prescribed targets, indexed by side and then by program position.
       /// </summary>
       private readonly IRationaleCalculator rationaleCalculator;
       /// <summary>
       /// Supplies the default frequency grid, whether a stimulus needs target shaping, and how
       /// kneepoints are adjusted.
       /// </summary>
       private readonly IResponseEngineConfiguration configuration;
       /// <summary>
       /// Source of the crossover frequency tables that SpreadOnInputBandLevel uses to set band
       /// edges.
       /// </summary>
       private readonly IQueryConstantsModel constantsModel;
       /// <summary>
       /// Converts Ig target curves into other gain or output types and between environments.
       /// </summary>
       private readonly IAcousticalTransformation acousticalTransformation;
       #endregion

        #region Properties
        /// <inheritdoc/>
        public virtual string Name { get { return "TargetResponseCalculator"; } }

        ///<inheritdoc/>
        public virtual CurveType[] CurveTypes { get; }

        ///<inheritdoc/>
        public virtual ResponseMetaType[] ResponseMetaTypes { get; }

        ///<inheritdoc/>
        public virtual SimulationEnvironmentType[] SimulationEnvironmentTypes { get; }

        ///<inheritdoc/>
        public ILogging Logging { get; private set; }
        ///<summary>
        ///Gets the Simulation environment type for target calculation.
        /// </summary>
        protected virtual SimulationEnvironmentType SimulationEnvironmentTypeForTargetCalculation { get { return SimulationEnvironmentType.Ig; } }
        #endregion

        /// <summary>
        /// The configuration is read from the factory once, here, so later changes to the factory's
        /// configuration are not seen by this instance.
        /// </summary>
        protected TargetResponseCalculatorBase(IRationaleCalculator rationaleCalculator, ResponseEngineConfigurationFactory configurationFactory,
            IAcousticalTransformation acousticalTransformation, IQueryConstantsModel constantsModel, ILogging logging)
        {
            this.rationaleCalculator = rationaleCalculator;
            this.configuration = configurationFactory.Configuration;
            this.acousticalTransformation = acousticalTransformation;
            this.constantsModel = constantsModel;
            Logging = logging;
        }

        /// <inheritdoc/>
        public List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions fcns)
        {
          // Collects one curve per signal definition, in the same order as
          // simData.SignalDefinitions.
          var allCurves = new List<AcousticalCurve>();
          // Each generated entry pairs with the signal definition at the same index in the loop
          // below.
          var allInputNeeded = fcns.GenerateInputSignals(simData);

          // Every generated signal is moved to the target-calculation environment, so the
          // interpolation and conversions treat the input as measured there.
          foreach (var inputSignals in allInputNeeded)
          {
            if (inputSignals.MainSignal !=null )inputSignals.MainSignal.EnvironmentType = SimulationEnvironmentTypeForTargetCalculation;
            if (inputSignals.OtherSignal != null) inputSignals.OtherSignal.EnvironmentType = SimulationEnvironmentTypeForTargetCalculation;
          }

          // A count mismatch is only logged, and processing continues.
          if (simData.SignalDefinitions.Count != allInputNeeded.Count)
          {
            this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Wrong number of generated signal:'{0}' ", allInputNeeded.Count));
          }

          // Targets are computed once for all signal definitions. With no client data, the
          // null-conditional operator passes a null patient to the rationale calculator.
          var rationaleTargets = rationaleCalculator.CalculateClientTarget(session.ClientData?.ClinicalPatient.ToClinicalPatientData(),
            session.InstrumentSelection);
          // Each iteration produces exactly one curve, unless the sanity check aborts the whole
          // call.
          for ( var i=0; i < simData.SignalDefinitions.Count; i++)

          {
            var inputSignalDefinition = simData.SignalDefinitions[i];
            var inputSignals = allInputNeeded[i];

            // Assume program 1 for now...
            var programIndex = 0;
            // The program list for the requested side is searched for the setup whose id matches
            // the id mapped from the program slot.
            var programs = session.InstrumentSelection.Value(simData.Side).Programs.ProgramSetups;
            for( var j=0;j < programs.Length;j++)
            {
              // The slot is mapped to an id on every pass. The first match wins, and if nothing
              // matches the index stays 0.
              if (programs[j].ProgramId == fcns.ProgramSlotToProgramId(simData.Program, session.FittingControlState))
              {
                programIndex = j;
                break;
              }
            }

            // The target is chosen by its position in the program setups, so the rationale's
            // target list must be ordered like ProgramSetups.
            var target = rationaleTargets.Value(simData.Side)[programIndex];
            // A malformed target makes the whole call return null, and any curves already built
            // for earlier signal definitions are dropped.
            if( !TargetFormatSanityCheck(target))
            {
              return null;
            }

            AcousticalCurve acousticalCurveBeforeRescaling;
            // Output limits take the prescribed MPO directly in dB SPL, with no level
            // interpolation. The frequencies are copied, while the MPO array itself is referenced.
            if (simData.CurveType == CurveType.OutputLimits)
            {
              acousticalCurveBeforeRescaling = new AcousticalCurve
              {
                EnvironmentType =  SimulationEnvironmentTypeForTargetCalculation,
                Unit = AcousticalUnit.DecibelSpl,
                Values = new PhaseSpectrum
                {
                  Frequencies = target.Frequencies.Copy(),
                  Values = target.Mpo
                }
              };
            }
            else
            {
              // All other curve types get a gain per target band, read at the input level that the
              // main signal puts into that band.
              acousticalCurveBeforeRescaling = InterpolateTargetToLevelAndGrid(inputSignalDefinition, target,
                simData, inputSignals.MainSignal);
            }
            // The curve is resampled from the target's own band frequencies onto the configured
            // default grid, so every returned curve shares that grid.
            var acousticalCurve = new PhaseSpectrum()
            {
              Frequencies = configuration.DefaultFrequencies.ToArray(),
              Values = acousticalCurveBeforeRescaling.Values.GetValues(configuration.DefaultFrequencies.ToArray()).ToArray()
            };


            // The resampled spectrum replaces the values in place. Everything after this step
            // works on default-grid values.
            acousticalCurveBeforeRescaling.Values = acousticalCurve;

            // Ig results need no conversion. Output limits are already absolute levels, so they
            // skip it too.
            if (simData.GainResultName != AcousticalTransferFunctionName.InsertionGain && simData.CurveType != CurveType.OutputLimits)
            {
              acousticalCurveBeforeRescaling =
                ConvertIgTargetToDestinationType(session, simData, acousticalCurveBeforeRescaling, allInputNeeded[i]);
            }
            // Whatever unit the conversion produced, the requested unit is stamped on the curve
            // last.
            acousticalCurveBeforeRescaling.Unit = simData.AcousticalUnit ;

            this.Log().Sensor(acousticalCurveBeforeRescaling, GetType().Name);
            allCurves.Add(acousticalCurveBeforeRescaling);
          }

          return allCurves;
        }

        /// <summary>
        /// Builds the source environment from the requested one but with the curve's environment
        /// type. The returned curve's type is chosen by ResponseMetaType.
        /// </summary>
        private AcousticalCurve ConvertIgTargetToDestinationType(SessionData session, CurveSpecificData simData,
            AcousticalCurve igTargetCurve, InputSignal inputSignal)
        {
            var sourceEnvironment = new SimulationEnvironment()
            {
                AcousticsVerified = simData.SimulationEnvironment.AcousticsVerified,
                EnvironmentType = igTargetCurve.EnvironmentType,
                FittingRationaleName = simData.SimulationEnvironment.FittingRationaleName,
                InstrumentKey = simData.SimulationEnvironment.InstrumentKey,
                Side = simData.SimulationEnvironment.Side,
                TemporaryClosedVent = true //Changed for "shape change on Min-slider in several Programmes" (bug 48945)
            };

            // The transformation methods take arrays, so the single input signal is wrapped in
            // one.
            var inputSignalAsArray = new[] { inputSignal };

            var clinicalPatient = session.ClientData?.ClinicalPatient.ToClinicalPatientData();

            // Only Gain and Output meta types are converted. Any other type logs an error and
            // yields null.
            if (simData.ResponseMetaType == ResponseMetaType.Gain)
                return ConvertIgTargetToDestinationGainType(simData, clinicalPatient,
                    inputSignalAsArray, sourceEnvironment, igTargetCurve);

            if (simData.ResponseMetaType == ResponseMetaType.Output)
                return ConvertIgTargetToDestinationOutputType(simData, clinicalPatient,
                    inputSignalAsArray, sourceEnvironment, igTargetCurve);

            this.Log().Error($"Target curves for response meta type {simData.ResponseMetaType} not supported");
            return null;
        }

        private AcousticalCurve ConvertIgTargetToDestinationGainType(CurveSpecificData simData,
            ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, SimulationEnvironment sourceEnvironment, AcousticalCurve igTargetCurve)
        {
            // The source environment carries the curve's environment type (the target-calculation
            // environment), while the destination is the environment the caller asked for.
            var destinationEnvironmentType = sourceEnvironment.EnvironmentType;
            var destinationTargetEnvironment = simData.SimulationEnvironment.EnvironmentType;

            // The Ig curve is wrapped as a linear insertion-gain transfer function with a dynamic
            // input, which is the form ConvertGain expects as its source.
            var igTarget = new AcousticalTransferFunction()
            {
                EnvironmentType = destinationEnvironmentType,
                InputName = AcousticalSignalName.Dynamic,
                Name = AcousticalTransferFunctionName.InsertionGain,
                IsLinear = true,
                Unit = igTargetCurve.Unit,
                Values = igTargetCurve.Values
            };
            var igAsArray = new[] { igTarget };

            var gainResultName = simData.GainResultName;
            if (destinationTargetEnvironment == destinationEnvironmentType)
            {// the target curve is in the same environment as the prescription (typically EarCanal) and no environment conversion is needed
                // Only the first result is used, matching the single transfer function that was
                // passed in.
                return acousticalTransformation.ConvertGain(sourceEnvironment, clinicalPatient, igAsArray, gainResultName)[0];
            }
            else
            { // an environment conversion is needed
                // The input signals are passed here, unlike in ConvertGain, because the conversion
                // between environments also takes them.
                return acousticalTransformation.ConvertGainBetweenEnvironments(sourceEnvironment,
                    clinicalPatient,
                    inputSignals, igAsArray, gainResultName, destinationTargetEnvironment)[0];
            }
        }

        /// <summary>
        /// Output targets are built by adding the Ig gain to the input level, then converting that
        /// eardrum level to the requested output.
        /// </summary>
        private AcousticalCurve ConvertIgTargetToDestinationOutputType(CurveSpecificData simData,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignalAsArray, SimulationEnvironment sourceEnvironment, AcousticalCurve igTargetCurve)
        {
            // The target gain is first turned into an absolute target level at the eardrum.
            var rearTargetCurve = ConvertIgTargetToRearTarget(clinicalPatient, inputSignalAsArray, sourceEnvironment, igTargetCurve);

            var destinationEnvironmentType = sourceEnvironment.EnvironmentType;
            var destinationTargetEnvironment = simData.SimulationEnvironment.EnvironmentType;

            // The absolute target is labelled as sound pressure at the eardrum so the
            // transformation treats it as a measured output signal.
            var rearSignal = new AcousticalSignal()
            {
                EnvironmentType = destinationEnvironmentType,
                Name = AcousticalSignalName.SoundPressureAtEardrum,
                Unit = rearTargetCurve.Unit,
                Values = rearTargetCurve.Values,
            };
            var rearAsArray = new[] { rearSignal };

            var outputResultName = simData.OutputResultName;

            if (destinationTargetEnvironment == destinationEnvironmentType)
            {// the target curve is in the same environment as the prescription (typically EarCanal) and no environment conversion is needed
                // Same environment: a type conversion only. Otherwise
                // ConvertOutputBetweenEnvironments also moves the result to the destination
                // environment. In both cases only the first result is kept.
                return acousticalTransformation.ConvertOutput(sourceEnvironment, clinicalPatient, inputSignalAsArray, rearAsArray, outputResultName)[0];
            }
            else
            { // an environment conversion is needed
                return acousticalTransformation.ConvertOutputBetweenEnvironments(sourceEnvironment, clinicalPatient, inputSignalAsArray, rearAsArray, outputResultName, destinationTargetEnvironment)[0];
            }
        }

        /// <summary>
        /// Target output level = input level at the instrument input + target gain (both in dB).
        /// For example, 60 dB at the input plus 20 dB of gain gives 80 dB.
        /// </summary>
        private AcousticalCurve ConvertIgTargetToRearTarget(ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignalAsArray, SimulationEnvironment sourceEnvironment, AcousticalCurve igTargetCurve)
        {
            // The cast applies the addition operator defined for AcousticalCurve to the first
            // calculated output and the Ig curve.
            return (AcousticalCurve)acousticalTransformation.CalculateOutput(sourceEnvironment, clinicalPatient,
                inputSignalAsArray, null, AcousticalSignalName.SoundPressureAtHearingInstrumentInput
                )[0] + igTargetCurve;
        }


        private void LogTargetGainForAlevel(string txt, double levelToLog, double[] gainsToLog)
        {
            var loggingHeader = txt;
            loggingHeader += "~" + levelToLog.ToString("F2", CultureInfo.InvariantCulture) + "Hz|";
            foreach (var gain in gainsToLog)
                loggingHeader += gain.ToString("F1", CultureInfo.InvariantCulture) + "|";
            this.Log().Info(loggingHeader);
        }

        /// <summary>
        /// Returns one input level per target band. The crossover table is chosen by the number of
        /// bands the target has.
        /// </summary>
        private double[] SpreadOnInputBandLevel(double[] targetFrequencies, SignalDefinition sd, PhaseSpectrum ipSpectrum, HipcConfiguration instrumentKey)
        {
          // The band count sets the result length, whichever branch fills it.
          var noOfOutputBands = targetFrequencies.Length;
          double[] targetCrossoverFrequencies = new double[noOfOutputBands + 1];

          switch (noOfOutputBands)
          {
            // 19 bands use the one-third-octave crossover table as given.
            case 19:
              targetCrossoverFrequencies = constantsModel.GetConstant<double[]>("ASTHI.OneThirdOctaveCrossoverFreq", instrumentKey.ToHearingDeviceConfiguration());
              break;
            case 17:
              // 17 bands use the same table with its first two edges skipped.
              targetCrossoverFrequencies = constantsModel.GetConstant<double[]>("ASTHI.OneThirdOctaveCrossoverFreq", instrumentKey.ToHearingDeviceConfiguration()).Skip(2).ToArray();
              break;
            case 21:
              targetCrossoverFrequencies = constantsModel.GetConstant<double[]>("ASTHI.DSLAllValidCrossoverFrequencies", instrumentKey.ToHearingDeviceConfiguration());
              break;
            default:
              // Any other band count falls back to the gain/MPO interface crossover table.
              targetCrossoverFrequencies = constantsModel.GetConstant<double[]>("ASTHI.GainMPOInterfaceCrossoverFrequencies", instrumentKey.ToHearingDeviceConfiguration());
              break;
          }

          // to spread on an input signal across the output bandwidth
          double[] userInputLevelsPerBand = new double[noOfOutputBands];

          // Without target shaping, levels are read straight from the spectrum or set to one flat
          // stimulus level. Crossover edges are ignored in that case.
          if (!configuration.NeedsTargetShaping(instrumentKey, sd.StimuliType))
          {
            // These stimulus types take their per-band levels from the input spectrum at each band
            // frequency.
            if (sd.StimuliType == StimuliType.Noise || sd.StimuliType == StimuliType.VAAT_Signal
              || sd.StimuliType == StimuliType.PureTone || sd.StimuliType == StimuliType.SPEECH_LOW
              || sd.StimuliType == StimuliType.SPEECH_HIGH || sd.StimuliType == StimuliType.CustomSound0
              || sd.StimuliType == StimuliType.CustomSound2)
            {
              userInputLevelsPerBand = ipSpectrum.GetValues(targetFrequencies).ToArray();
            }
            else
            {
              // Every other stimulus gets the same level in all bands. For example, a Stimulus of
              // 65 across 19 bands gives nineteen values of 65.
              userInputLevelsPerBand = userInputLevelsPerBand.Select(x => sd.Stimulus).ToArray();
            }
          }
          else
          {
            // currently we assume "regular" increasing column vectors of frequencies
            var i = 0;
            // With shaping, band i spans [crossover[i], crossover[i+1]), so the crossover table
            // needs at least one more entry than there are bands.
            while (i < userInputLevelsPerBand.Count())
            {
              // The lower edge is inclusive and the upper edge exclusive, so a line exactly on a
              // crossover belongs to the higher band.
              var findSpectrumIndexStart = Array.FindIndex(ipSpectrum.Frequencies, x => x >= targetCrossoverFrequencies[i]
                && x < targetCrossoverFrequencies[i + 1]);

              var findSpectrumIndexLast = Array.FindLastIndex(ipSpectrum.Frequencies, x => x >= targetCrossoverFrequencies[i]
                  && x < targetCrossoverFrequencies[i + 1]);

              // No spectrum line lies in this band, so the level is read at the band frequency.
              if (findSpectrumIndexStart < 0)
              {
                // In this case the level is read from the spectrum at the band's centre frequency
                // instead.
                userInputLevelsPerBand[i] = ipSpectrum.GetValues(new[] { targetFrequencies[i] }).First();
                i++;
                continue;
              }

              // Takes the contiguous run of spectrum values from the first to the last line inside
              // the band.
              var inputLevelSingleBand = ipSpectrum.Values.Skip(findSpectrumIndexStart).Take(
                findSpectrumIndexLast - findSpectrumIndexStart + 1).ToArray();

              // the input level for the current band is by standard calculated as the logarithmic summation of the input level within that bandwidth
              userInputLevelsPerBand[i] = 10 * Math.Log10(inputLevelSingleBand.Select(x => Math.Pow(10, x / 10)).ToArray().Sum());
              i++;
            }
          }
          return userInputLevelsPerBand;
        }

        /// <summary>
        /// Returns a new matrix the same shape as the input. Each row is either copied or replaced
        /// by that row's power sum, as set by the configuration for this instrument and rationale.
        /// </summary>
        private double[][] GetKneepointMatrixAdjustedToCompressionConcept(double[][] kneepointMatrix, string rationaleName, HipcConfiguration instr)
        {
          // The change type is looked up once and applies to every entry.
          var changeKneepointType = configuration.GetChangeKneepointType(instr, rationaleName);

          double[][] outputKneepointMatrix = new double[kneepointMatrix.Length][];
          for (var i = 0; i < outputKneepointMatrix.Length; i++)
          {
            outputKneepointMatrix[i] = new double[kneepointMatrix[i].Length];
            // The power sum of the whole row is computed even when only channel levels are used.
            // For example, a row [50, 50] sums to about 53.01.
            var sum = 10 * Math.Log10(kneepointMatrix[i].Select(x => Math.Pow(10, x / 10)).ToArray().Sum());
            for (var j = 0; j < outputKneepointMatrix[i].Length; j++)
            {
              switch (changeKneepointType)
              {
                case ChangeKneepointType.UseChannelLevel:
                  outputKneepointMatrix[i][j] = kneepointMatrix[i][j];
                  break;

                // Every entry in the row becomes that row's overall level, so all bands in the row
                // share one kneepoint.
                case ChangeKneepointType.UseOverallLevel:
                  outputKneepointMatrix[i][j] = sum;
                  break;

                case ChangeKneepointType.LeaveAsIs:
                default:
                  // LeaveAsIs and any unknown type throw, with the rationale name given as the
                  // parameter name.
                  throw new ArgumentException("don't know how to react on this kneepoint change type " + changeKneepointType, rationaleName);
              }
            }
          }
          return outputKneepointMatrix;
        }

        /// <summary>
        /// Builds a gain curve on the prescribed target's frequencies by reading each band's gain
        /// at the input level that the signal puts into that band.
        /// </summary>
        private AcousticalCurve InterpolateTargetToLevelAndGrid(SignalDefinition sigDef, Target prescribedTarget,
            CurveSpecificData simData, AcousticalSignal inputSignal)

        {
          // Rows index kneepoints and columns index bands, as the per-band gather below shows.
          double[][] kneepointMatrix = GetKneepointMatrixAdjustedToCompressionConcept(prescribedTarget.KneePointLevels, simData.SimulationEnvironment.FittingRationaleName, simData.SimulationEnvironment.InstrumentKey);

          double[] spreadOnInputBandLevel = SpreadOnInputBandLevel(prescribedTarget.Frequencies, sigDef, inputSignal.Values, 
            simData.SimulationEnvironment.InstrumentKey);

          // The curve starts in dB gain with zeroed values. An unhandled curve type therefore
          // returns a curve of zeros.
          AcousticalCurve responseTarget = new AcousticalCurve() { EnvironmentType = SimulationEnvironmentTypeForTargetCalculation, Unit = AcousticalUnit.DecibelGain, Values = new PhaseSpectrum { Frequencies = new double[prescribedTarget.Frequencies.Length], Values = new double[prescribedTarget.Frequencies.Length] } };
          // This replaces the freshly allocated array with a reference to the target's own
          // frequency array.
          responseTarget.Values.Frequencies = prescribedTarget.Frequencies;
          
          switch (simData.CurveType)
          {             // Phoenix PrecribedTarget -> spectrum
            // For each band, the kneepoint levels of that band form the x axis and the prescribed
            // gains the y axis. Gain is interpolated linearly at the band's input level and held
            // flat beyond the first and last kneepoints. The fitting graph's target response to
            // the stimulus is this gain curve.
            case CurveType.GainCurveSc:
            // For example, kneepoints at 40 and 80 dB with gains of 30 and 10 give 20 dB at a 60
            // dB input. At a 30 dB input the gain stays 30.
            case CurveType.StimuliResponse:
              for (int i = 0; i < prescribedTarget.Frequencies.Length; i++)
              { //spreadSpectrum
                // Although named frequencies, this array holds the band's kneepoint levels, which
                // serve as the interpolation x axis.
                var frequencies = new double[kneepointMatrix.Length];
                var gainValues = new double[prescribedTarget.Gain.Length];
                for (int j = 0; j < kneepointMatrix.Length; j++)
                {
                  // Column i of each kneepoint row and of each gain row is gathered, so the gain
                  // rows must line up with the kneepoint rows.
                  frequencies[j] = kneepointMatrix[j][i];
                  gainValues[j] = prescribedTarget.Gain[j][i];
                }
                var interSpectrum = new Spectrum() { Frequencies = new double[frequencies.Length], Values = new double[frequencies.Length] };
                interSpectrum.Frequencies = frequencies;
                interSpectrum.Values = gainValues;
                responseTarget.Values.Values[i] = interSpectrum.GetValue(spreadOnInputBandLevel[i],
                  SpectrumExtensions.InterpolationMethod.linear, SpectrumExtensions.ExtrapolationMethod.PreserveFirstLast);
                
              }
              break;

            case CurveType.OutputLimits:
              // Output limits reuse the prescribed MPO array directly, without interpolation.
              responseTarget.Values.Values = prescribedTarget.Mpo;
              break;
            default:
              // Other curve types are only logged, and the zero-filled gain curve is still
              // returned.
              this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Unhandled curve type:'{0}' /  '{1}'",
                simData.CurveType, "TargetResponseCalculator"));
              break;
          }
          return responseTarget;
        }

        /// <summary>
        /// Returns false when the frequencies, the first gain row and the MPO differ in length, or
        /// when any of them is empty. Both checks always run, so each failure is logged.
        /// </summary>
        private bool TargetFormatSanityCheck(Target target)
        {
            var ok = true;
            // Only the first gain row is checked against the frequency count.
            if (target.Frequencies.Count() != target.Gain[0].Count() ||
                target.Frequencies.Count() != target.Mpo.Count())
            {
                this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Target Sanity Failed; vector sizes:'{0}' /  '{1}'",
                    target.Gain[0].Count(), target.Frequencies.Count()));
                ok = false;
            }
            // Empty vectors would make the band interpolation and resampling meaningless, so they
            // are rejected even when the lengths match.
            if (target.Frequencies.Count() <= 0 || target.Gain[0].Count() <= 0 ||
                target.Mpo.Count() <= 0)
            {
                this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Target Sanity Failed; vector sizes:'{0}' /  '{1}'",
                    target.Gain[0].Count(), target.Frequencies.Count()));
                ok = false;
            }
            // CalculateCurve returns null for the whole request whenever this is false.
            return ok;
        }
    }
}
