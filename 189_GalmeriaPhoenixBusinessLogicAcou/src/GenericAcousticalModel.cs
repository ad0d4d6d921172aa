/*
 * Models how sound passes through a hearing instrument in one simulated environment. It turns a
 * free-field input into the instrument's input, turns the instrument's 711 output into its output
 * and the aided ear signal, and derives or converts the gains between these points.
 * Environment-specific gains, frequencies and the vent/instrument combinator come from an
 * IConcreteAcousticalModel that Initialize stores, so Initialize must run before any calculation
 * that reads it. Public methods check the requested signal or gain name and hand off to a private
 * calculator for that name. SetProperties labels gain results, and most steps log their inputs and
 * results under one sensor name.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Apart from the logger, the concrete model reference is the only field, and each method reads
    /// that model at call time rather than caching anything from it.
    /// </summary>
    internal class GenericAcousticalModel : IAcousticalModel, ILoggable
    {
        /// <summary>
        /// Exposed through ILoggable; every sensor entry below is written through
        /// LoggingExtension.Log(this).
        /// </summary>
        public ILogging Logging { get; }
        /// <summary>
        /// Supplies the environment-specific gains (input, coil, output, vent, unaided, REM
        /// reference, hearing-loss conversion), the model frequency grid and the vent/instrument
        /// combinator. It stays null until Initialize runs, and any calculation that reads it
        /// before then fails.
        /// </summary>
        private IConcreteAcousticalModel concreteModel;
        /// <summary>
        /// Sensor name for every log entry of this class. The insertion gain also checks it with
        /// IsSensorEnabled before its optional unaided logging.
        /// </summary>
        private const string SensorNameMain = "GenericAcousticalModel";

        #region constructor

        /// <summary>
        /// Initialize a new instance of the GenericAcousticalModel class.
        /// </summary>
        public GenericAcousticalModel(ILogging logging)
        {
            this.Logging = logging;
        }

        #endregion


        #region methods

        /// <summary>
        /// Stores the model without checking it. Calling it again switches all later calculations
        /// to the new model.
        /// </summary>
        public void Initialize(IConcreteAcousticalModel aConcreteModel)
        {
            concreteModel = aConcreteModel;
        }
        /// <summary>
        /// Reports whether a signal can only be computed once the instrument's output is known.
        /// Input-side signals, the unaided output and the vent path return false. The 711,
        /// instrument and aided outputs and the two names below return true. Any other name, such
        /// as REMReference, throws NotImplementedException rather than returning a default.
        /// </summary>
        public bool DependsOnHiOutputSignals(AcousticalSignalName signalName)
        {
            switch (signalName)
            {
                case AcousticalSignalName.InputUnaided:
                case AcousticalSignalName.InputHi:
                case AcousticalSignalName.OutputUnaided:
                case AcousticalSignalName.OutputVent:
                    return false;
                case AcousticalSignalName.Output711:
                case AcousticalSignalName.OutputHi:
                case AcousticalSignalName.OutputAided:
                // The desired main signal is the in-situ output; the instrument input is asked for
                // to be simulated, so both need the instrument input signals.
                case AcousticalSignalName.DesiredMainSignal:
                case AcousticalSignalName.HearingInstrumentInput:
                    return true;
                default:
                    throw new NotImplementedException($"Whether signal '{signalName}' depends on HiOutputSignals is unknown");
            }
        }

        /// <summary>
        /// Same question for gains. Gains whose output side is the 711 or aided output need the
        /// instrument's output. The transfer to the instrument input, the vent, the unaided path
        /// and the fixed output gain do not. Names outside these seven, including the REM gains and
        /// SPLSourceOutputGain, throw NotImplementedException.
        /// </summary>
        public bool DependsOnHiOutputSignals(AcousticalTransferFunctionName gainName)
        {
            switch (gainName)
            {
                case AcousticalTransferFunctionName.TransferTo711:
                case AcousticalTransferFunctionName.Aided:
                case AcousticalTransferFunctionName.Insertion:
                    return true;
                case AcousticalTransferFunctionName.TransferToHi:
                case AcousticalTransferFunctionName.Vent:
                case AcousticalTransferFunctionName.Unaided:
                case AcousticalTransferFunctionName.Out:
                    return false;
                default:
                    throw new NotImplementedException($"Whether gain '{gainName}' depends on HiOutputSignals is unknown");
            }
        }

        /// <summary>
        /// The concrete model's own setting chooses between the microphone-position path and the
        /// simple path. The same input can therefore give front/rear inlet signals in one
        /// environment and plain main/other signals in another.
        /// </summary>
        public HearingInstrumentInputSignal CalculateHIInputSignal(InputSignal inputSignal) 
        {
            return CalculateHIInputSignal(inputSignal, concreteModel.UseMicPositionDependentInputGain);
        }
        /// <summary>
        /// Accepts only input whose active signal is named InputUnaided; anything else throws
        /// ArgumentException, and null throws ArgumentNullException. Telecoil input always takes
        /// the coil path regardless of the flag. Any other source takes the microphone-position
        /// path when the flag is set, and the simple path otherwise.
        /// </summary>
        public HearingInstrumentInputSignal CalculateHIInputSignal(InputSignal inputSignal, bool useMicPositionDependentInputGain)
        {
            if (inputSignal == null) throw new ArgumentNullException("inputSignal");

            InputSource mainSource;
            // GetActiveInputSource returns the active signal and also reports its source through
            // mainSource, which decides the branch below.
            if (inputSignal.GetActiveInputSource(out mainSource).Name != AcousticalSignalName.InputUnaided)
            {
                throw new ArgumentException("inputSignal main signal's name mismatch", "inputSignal");
            }

            HearingInstrumentInputSignal inletSignal;
            // Telecoil is routed away from these two paths because the microphone-position path
            // throws for non-microphone sources and the simple path adds no coil gain.
            if (mainSource != InputSource.Telecoil)
            {
                inletSignal = useMicPositionDependentInputGain ? 
                    CalculateMicInletSignals(inputSignal) :
                    CalculateHIInputSignals_Simple(inputSignal);
            }
            else
                inletSignal = CalculateHIInputSignals_SimpleCoil(inputSignal);

            return inletSignal;

        }

        /// <summary>
        /// Re-expresses an input signal as the input another environment would need to produce the
        /// same instrument input. It first computes the instrument input with this model's simple
        /// gains. It then removes the other model's input gain from one channel and copies the
        /// other channel unchanged. Both new signals are tagged with the other model's environment
        /// type, and the result carries the original input, the computed instrument input and the
        /// converted input together.
        /// </summary>
        public TwoEnvironmentInputSignals ConvertInputSignal(InputSignal inputSignal1, IAcousticalModel otherModel)
        {
            // Input signals are converted with own internal model
            HearingInstrumentInputSignal inletSignal = CalculateHIInputSignal(inputSignal1, false);

            // Throw if specified other acousticalmodel is not a GenericAcousticalModel (specifically another environment type)
            GenericAcousticalModel otherGeneric = otherModel as GenericAcousticalModel;
            // The other model must be a GenericAcousticalModel because its concrete model's gains
            // are read directly below; any other implementation, or null, throws
            // ArgumentException. Errors in the input signal surface first, since the instrument
            // input is computed before this check.
            if (otherGeneric == null)
            {
                throw new ArgumentException("Parameter 'otherModel' is not of " +
                    $"type '{typeof(GenericAcousticalModel)}'. This method " +
                    $"cannot convert signals between different Acoustical models.", nameof(otherModel));
            }

            AcousticalSignal mainSignal2;
            AcousticalSignal otherSignal2;
            // Only one channel is converted: the main channel if its source is microphone or
            // telecoil, otherwise the other channel. If neither qualifies,
            // InvalidOperationException is thrown. For example, a main microphone inlet of 63 with
            // an other-model simple input gain of 5 becomes 58 in the other environment.
            if (inletSignal.MainSource == InputSource.Microphone || inletSignal.MainSource == InputSource.Telecoil)
            {
                mainSignal2 = inletSignal.MainSource == InputSource.Microphone
                    ? inletSignal.MainSignal - otherGeneric.concreteModel.SimpleInputGain
                    : inletSignal.MainSignal - otherGeneric.concreteModel.CoilInputGain;
                // The unconverted channel is copied, so setting EnvironmentType below does not
                // alter inputSignal1. A missing channel stays null.
                otherSignal2 = (AcousticalSignal)inputSignal1.OtherSignal?.Copy();
            }
            else if (inletSignal.OtherSource == InputSource.Microphone || inletSignal.OtherSource == InputSource.Telecoil)
            {
                mainSignal2 = (AcousticalSignal)inputSignal1.MainSignal?.Copy();
                otherSignal2 = inletSignal.OtherSource == InputSource.Microphone
                    ? inletSignal.OtherSignal - otherGeneric.concreteModel.SimpleInputGain
                    : inletSignal.OtherSignal - otherGeneric.concreteModel.CoilInputGain;
            }
            else
            {
                throw new InvalidOperationException("The input signal does not have any Microphone signal.");
            }

            // These null checks cover a channel that was absent in the input and so was copied as
            // null.
            if(mainSignal2 != null)
                mainSignal2.EnvironmentType = otherGeneric.concreteModel.SimulationEnvType;
            if (otherSignal2 != null)
                otherSignal2.EnvironmentType = otherGeneric.concreteModel.SimulationEnvType;

            // Sources and origin definitions are carried over unchanged, so only the signal values
            // and their environment type differ from inputSignal1.
            var inputSignal2 = new InputSignal
                                   {
                                       MainSignal = mainSignal2,
                                       OtherSignal = otherSignal2,
                                       MainSource = inputSignal1.MainSource,
                                       OtherSource = inputSignal1.OtherSource,
                                       OriginMainSignalDefinition = inputSignal1.OriginMainSignalDefinition,
                                       OriginOtherSignalDefinition = inputSignal1.OriginOtherSignalDefinition
                                   };

            // InputSignal1 is the caller's own object, not a copy.
            return new TwoEnvironmentInputSignals
                       {
                           InputSignal1 = inputSignal1,
                           HIInputSignal = inletSignal,
                           InputSignal2 = inputSignal2
                       };
        }

        /// <summary>
        /// Computes a named output from a simulated input and, where needed, the instrument's 711
        /// output. Names outside the listed cases throw NotImplementedException.
        /// </summary>
        public AcousticalSignal CalculateOutput(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal, AcousticalSignalName outputName)
        {
            AcousticalSignal ret;
            // Only Output711, OutputAided and OutputUnaided are public outputs, besides the names
            // below that stand for one of them or for the instrument's input. InputHi has its own
            // method, and OutputHi and OutputVent are intermediate steps that callers must not
            // request.
            switch (outputName)
            {
                case AcousticalSignalName.InputUnaided:
                    throw new InvalidOperationException($"Output for '{outputName}' cannot be calculated with this method.");
                case AcousticalSignalName.InputHi:
                    throw new InvalidOperationException($"Output for '{outputName}' cannot be calculated with this method. " +
                        "CalculateHiInputSignal should be used."); 
                case AcousticalSignalName.Output711:
                case AcousticalSignalName.OutputAided:
                case AcousticalSignalName.OutputUnaided:
                    // Each of these goes to its private calculator. Output711 returns the given
                    // instrument output after a null check, while OutputUnaided ignores
                    // hiOutputSignal entirely.
                    ret = CalculateOutputPrivate(inputSignal, hiOutputSignal, outputName);
                    break;
                // The desired main signal is the aided output in the ear.
                case AcousticalSignalName.DesiredMainSignal:
                    ret = CalculateOutputPrivate(inputSignal, hiOutputSignal, AcousticalSignalName.OutputAided);
                    break;
                // The sound pressure at the instrument's input is its active input signal.
                case AcousticalSignalName.SoundPressureAtHearingInstrumentInput:
                    // The flag is false so the simple path fills MainSignal and OtherSignal, from
                    // which the active one is taken.
                    ret = CalculateHIInputSignal(inputSignal, false).GetActiveInputSource();
                    break;
                case AcousticalSignalName.OutputHi:
                case AcousticalSignalName.OutputVent:
                    throw new InvalidOperationException($"Output for '{outputName}' is only internal");

                default:
                    throw new NotImplementedException($"Output for '{outputName}' is not defined");
            }
            // Whatever name the calculation left on the result, this line replaces it with the
            // requested name. An alias request such as SoundPressureAtHearingInstrumentInput or
            // DesiredMainSignal is therefore not reported as InputHi or OutputAided.
            ret.Name = outputName;
            return ret;
        }

        /// <summary>
        /// Only the unaided, aided and insertion gains are offered here. Every other name ends in
        /// an exception whose message says why the gain is refused.
        /// </summary>
        public AcousticalTransferFunction CalculateGain(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal, AcousticalTransferFunctionName gainName)
        {
            AcousticalTransferFunction result;
            switch (gainName)
            {
                case AcousticalTransferFunctionName.TransferToHi:
                    throw new InvalidOperationException($"Gain for '{gainName}' cannot be calculated with this method.");
                case AcousticalTransferFunctionName.Unaided:
                case AcousticalTransferFunctionName.Aided:
                case AcousticalTransferFunctionName.Insertion:
                    // The private calculators check their own arguments: Unaided needs neither
                    // signal, whereas Aided and Insertion require both.
                    result = CalculateGainPrivate(inputSignal, hiOutputSignal, gainName);
                    break;
                case AcousticalTransferFunctionName.TransferTo711:
                    throw new InvalidOperationException($"Gain for '{gainName}' cannot be calculated with the '{this.GetType().Name}'"); 
                case AcousticalTransferFunctionName.Vent:
                case AcousticalTransferFunctionName.Out:
                    throw new InvalidOperationException($"Gain for '{gainName}' is only an internal transformation");
                default:
                    throw new NotImplementedException($"Gain for '{gainName}' is not defined");
            }
            return result;
        }

        /// <summary>
        /// Turns a known gain into another named gain for this environment. The source gain and, if
        /// given, the input signal are first resampled to the model's frequency grid so all
        /// arithmetic below uses one grid. inputSignal may be null: conversions between the 711 and
        /// aided gains then throw InvalidOperationException, while aided to insertion and back work
        /// without it.
        /// </summary>
        public AcousticalTransferFunction ConvertGain(InputSignal inputSignal, AcousticalTransferFunction sourceGain, AcousticalTransferFunctionName destGainName)
        {
            if (sourceGain == null) throw new ArgumentNullException("sourceGain");

            return ConvertGainPrivate(inputSignal?.ISToFrequencies(this.concreteModel.ModelFrequencies), sourceGain.ATFToFrequencies(concreteModel.ModelFrequencies), destGainName);
        }

        /// <summary>
        /// Output counterpart of ConvertGain: both inputs are resampled to the model frequencies
        /// first. A null inputSignal is accepted throughout; conversions across the vent then build
        /// no vent path.
        /// </summary>
        public AcousticalSignal ConvertOutput(InputSignal inputSignal, AcousticalSignal sourceOutput, AcousticalSignalName destOutputName)
        {
            if (sourceOutput == null) throw new ArgumentNullException("sourceOutput");

            return ConvertOutputPrivate(inputSignal?.ISToFrequencies(this.concreteModel.ModelFrequencies), sourceOutput.ASToFrequencies(concreteModel.ModelFrequencies), destOutputName);
        }

        /// <summary>
        /// Builds the aided or unaided ear output from real-ear measurements, where each curve may
        /// be a measured signal or a transfer function relative to the REM reference. Other names
        /// throw NotImplementedException.
        /// </summary>
        public AcousticalSignal CalculateOutputMeasured(InputSignal remReference, AcousticalCurve remUnaided, AcousticalCurve remAided, AcousticalSignalName outputName)
        {
            AcousticalSignal ret;
            switch (outputName)
            {
                case AcousticalSignalName.OutputAided:
                case AcousticalSignalName.OutputUnaided:
                    ret = CalculateOutputMeasuredPrivate(remReference, remUnaided, remAided, outputName);
                    break;
                default:
                    throw new NotImplementedException($"Output for '{outputName}' cannot be calculated by this method.");
            }
            return ret;
        }

        /// <summary>
        /// Derives gains from real-ear measurements. The two Rem gains are relative to the REM
        /// reference. Aided adds the REM reference gain back so it is relative to the free-field
        /// input. Insertion is the aided minus the unaided measurement.
        /// </summary>
        public AcousticalTransferFunction CalculateGainMeasured(InputSignal remReference, AcousticalCurve remUnaided, AcousticalCurve remAided, AcousticalTransferFunctionName gainName)
        {
            AcousticalTransferFunction ret;
            switch (gainName)
            {
                case AcousticalTransferFunctionName.Aided:
                case AcousticalTransferFunctionName.Insertion:
                case AcousticalTransferFunctionName.RemUnaidedMainRemReference:
                case AcousticalTransferFunctionName.RemAidedMainRemReference:
                    ret = CalculateGainMeasuredPrivate(remReference, remUnaided, remAided, gainName);
                    break;
                default:
                    throw new NotImplementedException($"Gain for '{gainName}' cannot be calculated by this method.");
            } 
            return ret;
        }

        /// <summary>
        /// Converts a hearing-loss curve between IEC units and dB HL units for the three accepted
        /// environment types; any other type throws ArgumentException. The direction of conversion
        /// follows the curve's unit, not a parameter.
        /// </summary>
        public AcousticalSignal ConvertHearingLoss(AcousticalSignal origin)
        {
            if (origin == null) throw new ArgumentNullException("origin");
            if (origin.EnvironmentType != SimulationEnvironmentType.FieldStudy &&
                origin.EnvironmentType != SimulationEnvironmentType.Neutral_OneLevel &&
                origin.EnvironmentType != SimulationEnvironmentType.ZC_Mic)
                throw new ArgumentException(
                    $"Wrong origin's environment type '{origin.EnvironmentType}'. " +
                    $"Method can only process '{SimulationEnvironmentType.FieldStudy}'",
                    nameof(origin));

            return ConvertHearingLossPrivate(origin);
        }

        /// <summary>
        /// Predicts what the real-ear reference microphone would measure for a simulated input,
        /// accepting only input whose active signal is named InputUnaided. Each channel with a
        /// microphone source gets the REM reference gain, and other channels are copied without
        /// gain. Both channels are renamed REMReference. For example, a microphone main signal of
        /// 60 with a reference gain of 2 gives a reference of 62.
        /// </summary>
        public InputSignal CalculateRemReferenceSignal(InputSignal inputSignal) 
        {
            // We need the main input signal
            InputSource mainSource;
            if (inputSignal.GetActiveInputSource(out mainSource).Name != AcousticalSignalName.InputUnaided)
            {
                throw new ArgumentException("inputSignal main signal's name mismatch", "inputSignal");
            }

            AcousticalSignal mainSignal;
            mainSignal = (inputSignal.MainSource == InputSource.Microphone)
                    ? inputSignal.MainSignal + concreteModel.RemReferenceGain
                    : (AcousticalSignal)inputSignal.MainSignal?.Copy(); // no gain for mic inlet or simple coil
            if (mainSignal != null)
            {
                // Phases are cleared whether or not the input carried them, so the reference holds
                // magnitudes only.
                mainSignal.Values.Phases = null;
                mainSignal.Name = AcousticalSignalName.REMReference;
            }
            AcousticalSignal otherSignal = (inputSignal.OtherSource == InputSource.Microphone)
                    ? inputSignal.OtherSignal + concreteModel.RemReferenceGain
                    : (AcousticalSignal)inputSignal.OtherSignal?.Copy(); // no gain for mic inlet or simple coil
            if (otherSignal != null)
            {
                otherSignal.Values.Phases = null;
                otherSignal.Name = AcousticalSignalName.REMReference;
            }

            var ret = new InputSignal
                          {
                              OriginMainSignalDefinition = inputSignal.OriginMainSignalDefinition,
                              OriginOtherSignalDefinition = inputSignal.OriginOtherSignalDefinition,
                              MainSignal = mainSignal,
                              OtherSignal = otherSignal,
                              MainSource = inputSignal.MainSource,
                              OtherSource = inputSignal.OtherSource,
                          };
            return ret;
        }

        #endregion


        #region private methods         

        /// <summary>
        /// Models a directional instrument with separate front and rear microphone inlet signals.
        /// Each is the active input plus the concrete model's gain for that microphone position at
        /// the signal's free-field angle. Only a microphone active source is handled; others throw
        /// NotImplementedException. MainSignal and OtherSignal are left null, so callers needing
        /// them must use the simple path.
        /// </summary>
        private HearingInstrumentInputSignal CalculateMicInletSignals(InputSignal inputSignal)
        {
            InputSource mainSource;
            AcousticalSignal signal = inputSignal.GetActiveInputSource(out mainSource);
            if ( mainSource != InputSource.Microphone) throw new NotImplementedException($"Directionality is currently not supported for simulation with input source '{mainSource}'");
            bool phases = signal.Values.HasPhases();
            // The angle comes from the main origin definition when present, otherwise from the
            // other one.
            var freeFieldAngle = inputSignal.OriginMainSignalDefinition?.FreeFieldAngle ?? inputSignal.OriginOtherSignalDefinition.FreeFieldAngle;
            AcousticalSignal frontSignal = signal + concreteModel.GetInputGain(freeFieldAngle, MicrophonePosition.Front);
            AcousticalSignal rearSignal = signal + concreteModel.GetInputGain(freeFieldAngle, MicrophonePosition.Rear);
            frontSignal.Name = rearSignal.Name = AcousticalSignalName.InputHi;
            // Unlike the simple paths, phases are kept when the input had them and removed only
            // when it had none, so the result has phases only if the input did.
            if (!phases)
            {
                frontSignal.Values.Phases = null;
                rearSignal.Values.Phases = null;
            }

            var ret = new HearingInstrumentInputSignal
            {
                OriginMainSignalDefinition = inputSignal.OriginMainSignalDefinition,
                OriginOtherSignalDefinition = inputSignal.OriginOtherSignalDefinition,
                MainSignal = null,
                OtherSignal = null,
                MicInletFront = frontSignal,
                MicInletRear = rearSignal,
                MainSource = inputSignal.MainSource,
                OtherSource = inputSignal.OtherSource,
            };
            // Only the result is logged here, not the input.
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;            
        }
        /// <summary>
        /// Computes the instrument input without directional modelling. A microphone channel gets
        /// the concrete model's simple input gain, and any other channel is copied. Both channels
        /// lose their phases and are renamed InputHi, and the front/rear inlet signals stay null.
        /// The input and the result are both logged.
        /// </summary>
        private HearingInstrumentInputSignal CalculateHIInputSignals_Simple(InputSignal inputSignal)
        {
            LoggingExtension.Log(this).Sensor(inputSignal, SensorNameMain);

            AcousticalSignal mainSignal;
            // Main and other channels are handled independently by their own source. An input with
            // a microphone main channel and a non-microphone other channel therefore gets gain on
            // the main channel only.
            mainSignal = (inputSignal.MainSource == InputSource.Microphone)
                         ? inputSignal.MainSignal + concreteModel.SimpleInputGain
                         : (AcousticalSignal)inputSignal.MainSignal?.Copy(); // no gain for mic inlet or simple coil
            if (mainSignal != null)
            {
                mainSignal.Values.Phases = null;
                mainSignal.Name = AcousticalSignalName.InputHi;
            }

            AcousticalSignal otherSignal = (inputSignal.OtherSource == InputSource.Microphone)
                         ? inputSignal.OtherSignal + concreteModel.SimpleInputGain
                         : (AcousticalSignal)inputSignal.OtherSignal?.Copy(); // no gain for mic inlet or simple coil
            if (otherSignal != null)
            {
                otherSignal.Values.Phases = null;
                otherSignal.Name = AcousticalSignalName.InputHi;
            }

            var ret = new HearingInstrumentInputSignal
                          {
                              OriginMainSignalDefinition = inputSignal.OriginMainSignalDefinition,
                              OriginOtherSignalDefinition = inputSignal.OriginOtherSignalDefinition,
                              MainSignal = mainSignal,
                              OtherSignal = otherSignal,
                              MicInletFront = null,
                              MicInletRear = null,
                              MainSource = inputSignal.MainSource,
                              OtherSource = inputSignal.OtherSource,
                          };
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }
        /// <summary>
        /// Telecoil counterpart of the simple path. A telecoil channel gets the coil input gain, a
        /// non-telecoil channel is copied, and then phases are cleared and the channels renamed
        /// InputHi. For example, a telecoil main signal of 55 with a coil gain of 4 yields an
        /// instrument input of 59.
        /// </summary>
        private HearingInstrumentInputSignal CalculateHIInputSignals_SimpleCoil(InputSignal inputSignal)
        {
            LoggingExtension.Log(this).Sensor(inputSignal, SensorNameMain);

            AcousticalSignal mainSignal;
            mainSignal = (inputSignal.MainSource == InputSource.Telecoil)
                         ? inputSignal.MainSignal + concreteModel.CoilInputGain
                         : (AcousticalSignal)inputSignal.MainSignal?.Copy(); // no gain
            if (mainSignal != null)
            {
                mainSignal.Values.Phases = null;
                mainSignal.Name = AcousticalSignalName.InputHi;
            }

            AcousticalSignal otherSignal = (inputSignal.OtherSource == InputSource.Telecoil)
                         ? inputSignal.OtherSignal + concreteModel.CoilInputGain
                         : (AcousticalSignal)inputSignal.OtherSignal?.Copy(); // no gain
            if (otherSignal != null)
            {
                otherSignal.Values.Phases = null;
                otherSignal.Name = AcousticalSignalName.InputHi;
            }

            var ret = new HearingInstrumentInputSignal
            {
                OriginMainSignalDefinition = inputSignal.OriginMainSignalDefinition,
                OriginOtherSignalDefinition = inputSignal.OriginOtherSignalDefinition,
                MainSignal = mainSignal,
                OtherSignal = otherSignal,
                MicInletFront = null,
                MicInletRear = null,
                MainSource = inputSignal.MainSource,
                OtherSource = inputSignal.OtherSource,
            };
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }

        /// <summary>
        /// Dispatches a base output name to its calculator; any other name throws
        /// NotImplementedException. Each calculator does its own null checks.
        /// </summary>
        private AcousticalSignal CalculateOutputPrivate(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal, AcousticalSignalName outputName)
        {
            AcousticalSignal ret;

            switch (outputName)
            {
                case AcousticalSignalName.OutputHi: ret = CalculateOutput_OutputHi(hiOutputSignal); break;
                case AcousticalSignalName.OutputAided: ret = this.CalculateOutput_OutputAided(inputSignal, hiOutputSignal); break;
                case AcousticalSignalName.OutputUnaided: ret = this.CalculateOutput_OutputUnaided(inputSignal); break;
                case AcousticalSignalName.Output711: ret = this.CalculateOutput_HiOutput711(hiOutputSignal); break;
                case AcousticalSignalName.OutputVent: ret = this.CalculateOutput_OutputVent(inputSignal); break;
                default:
                    throw new NotImplementedException($"No output signal defined for AcousticalSignalName '{outputName}'");
            }
            return ret;
        }

        /// <summary>
        /// The 711 output is the instrument's output signal itself, so this only checks, logs and
        /// returns it; no gain is applied.
        /// </summary>
        private AcousticalSignal CalculateOutput_HiOutput711(HearingInstrumentOutputSignal hiOutputSignal)
        {
            if (hiOutputSignal == null) throw new ArgumentNullException("hiOutputSignal");

            LoggingExtension.Log(this).Sensor(hiOutputSignal, SensorNameMain);
            return hiOutputSignal;
        }

        /// <summary>
        /// Computes the sound reaching the ear through the vent as the active input plus the vent
        /// gain. It returns null when the model has no vent gain or the active source is telecoil,
        /// and callers pass that null on to the vent/instrument combinator. Failures inside the try
        /// are rethrown as InvalidOperationException naming the environment.
        /// </summary>
        private AcousticalSignal CalculateOutput_OutputVent(InputSignal inputSignal)
        {
            // The null check sits outside the try, so a null input surfaces as
            // ArgumentNullException rather than the wrapped exception.
            if (inputSignal == null) throw new ArgumentNullException("inputSignal");
            LoggingExtension.Log(this).Sensor(inputSignal, SensorNameMain);
            try
            {
                // No vent ..
                if (concreteModel.VentGain == null)
                    return null;

                // VentGain only for Microphone or Direct audio input..
                InputSource mainSource;
                AcousticalSignal activeSignal = inputSignal.GetActiveInputSource(out mainSource);
                if (mainSource != InputSource.Telecoil)
                {
                    AcousticalSignal ret = activeSignal + concreteModel.VentGain;
                    ret.Name = AcousticalSignalName.OutputVent;
                    LoggingExtension.Log(this).Sensor(ret, SensorNameMain);

                    return ret;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Cannot calculate '{AcousticalSignalName.OutputVent}' " +
                                                    $"for Environment Type '{concreteModel.SimulationEnvType}'", ex);
            }
        }
        /// <summary>
        /// The aided ear output combines two paths: the instrument's output after the output gain,
        /// and the vent path, which may be null. The combinator's CalculateForward merges them;
        /// ConvertOutput_AidedToHi and ConvertGain_AidedTo711 use CalculateReverse to undo this
        /// step. Any failure, including a missing output gain, is rethrown as
        /// InvalidOperationException naming the environment.
        /// </summary>
        private AcousticalSignal CalculateOutput_OutputAided(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal)
        {
            if (inputSignal == null) throw new ArgumentNullException("inputSignal");
            if (hiOutputSignal == null) throw new ArgumentNullException("hiOutputSignal");
            // Resampling puts the instrument output on the same grid as the model gains; the
            // resampled version is the one logged and used.
            var hiOutputSignalFrequencies = hiOutputSignal.HIOSToFrequencies(concreteModel.ModelFrequencies);
            LoggingExtension.Log(this).Sensor(inputSignal, SensorNameMain);
            LoggingExtension.Log(this).Sensor(hiOutputSignalFrequencies, SensorNameMain);
            try
            {
                AcousticalSignal rightSide = CalculateOutput_OutputHi(hiOutputSignalFrequencies);
                AcousticalSignal leftSide = CalculateOutput_OutputVent(inputSignal);
                // Vent first, instrument second: every CalculateForward and CalculateReverse call
                // in this class uses this argument order.
                AcousticalSignal ret = concreteModel.VentHiCombinator.CalculateForward(leftSide, rightSide);
                ret.Name = AcousticalSignalName.OutputAided;

                LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
                return ret;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Cannot calculate '{AcousticalSignalName.OutputAided}' " +
                                                    $"for Environment Type '{concreteModel.SimulationEnvType}'", ex);
            }
        }
        /// <summary>
        /// Instrument output is the resampled 711 output plus the model's output gain; for example,
        /// 90 plus an output gain of 5 gives 95. A model without an output gain throws
        /// InvalidOperationException, which is not wrapped here.
        /// </summary>
        private AcousticalSignal CalculateOutput_OutputHi(HearingInstrumentOutputSignal hiOutputSignal)
        {
            if (hiOutputSignal == null) throw new ArgumentNullException("hiOutputSignal");
            var hiOutputSignalFrequencies = hiOutputSignal.HIOSToFrequencies(concreteModel.ModelFrequencies);
            LoggingExtension.Log(this).Sensor(hiOutputSignalFrequencies, SensorNameMain);

            if (concreteModel.OutputGain == null)
            {
                throw new InvalidOperationException($"OutputGain does not exist for Environment Type '{concreteModel.SimulationEnvType}'");
            }
            AcousticalSignal ret = hiOutputSignalFrequencies + concreteModel.OutputGain;
            ret.Name = AcousticalSignalName.OutputHi;
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }
        /// <summary>
        /// Open-ear output is the active input plus the model's unaided gain; for example, an input
        /// of 60 and an unaided gain of 12 give 72. A missing unaided gain throws, and that
        /// exception is wrapped together with any other failure.
        /// </summary>
        private AcousticalSignal CalculateOutput_OutputUnaided(InputSignal inputSignal)
        {
            if (inputSignal == null) throw new ArgumentNullException("inputSignal");
            LoggingExtension.Log(this).Sensor(inputSignal, SensorNameMain);
            try
            {
                if (concreteModel.UnaidedGain == null)
                {
                    throw new InvalidOperationException($"UnaidedGain does not exist for Environment Type '{concreteModel.SimulationEnvType}'");
                }
                var ret = inputSignal.GetActiveInputSource() + concreteModel.UnaidedGain;
                ret.Name = AcousticalSignalName.OutputUnaided;
                LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
                return ret;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Cannot calculate '{AcousticalSignalName.OutputUnaided}' " +
                                                    $"for Environment Type '{concreteModel.SimulationEnvType}'", ex);
            }
        }

        /// <summary>
        /// Dispatches a gain name to its calculator; names outside these five throw
        /// NotImplementedException.
        /// </summary>
        private AcousticalTransferFunction CalculateGainPrivate(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal, AcousticalTransferFunctionName gainName)
        {

            AcousticalTransferFunction result;

            switch (gainName)
            {
                case AcousticalTransferFunctionName.Insertion: result = CalculateGain_InsertionGain(inputSignal, hiOutputSignal); break;
                case AcousticalTransferFunctionName.Unaided: result = CalculateGain_UnaidedGain(); break;
                case AcousticalTransferFunctionName.Out: result = CalculateGain_OutputGain(); break;                
                case AcousticalTransferFunctionName.Aided: result = CalculateGain_AidedGain(inputSignal, hiOutputSignal); break;
                case AcousticalTransferFunctionName.Vent: result = CalculateGain_VentGain(); break;
                default:
                    throw new NotImplementedException($"No Gain defined for AcousticalTransferFunctionName '{gainName}'");
            }
            return result;
        }
        /// <summary>
        /// The vent, output and unaided gains are fixed properties of the environment. Their
        /// calculators therefore return the concrete model's gain, labelled by SetProperties with
        /// its name, endpoints and environment, and throw InvalidOperationException when the model
        /// has no such gain.
        /// </summary>
        private AcousticalTransferFunction CalculateGain_VentGain()
        {
            if (concreteModel.VentGain == null)
            {
                throw new InvalidOperationException($"VentGain does not exist for Environment Type '{concreteModel.SimulationEnvType}'");
            }
            AcousticalTransferFunction ret = this.concreteModel.VentGain;
            SetProperties(ret, AcousticalTransferFunctionName.Vent, concreteModel.SimulationEnvType);
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }
        /// <summary>
        /// Labelled as the Out gain, from the 711 output to the instrument output, and marked
        /// linear.
        /// </summary>
        private AcousticalTransferFunction CalculateGain_OutputGain()
        {
            if (concreteModel.OutputGain == null)
            {
                throw new InvalidOperationException($"OutputGain does not exist for Environment Type '{concreteModel.SimulationEnvType}'");
            }
            AcousticalTransferFunction ret = this.concreteModel.OutputGain;
                        
            SetProperties(ret, AcousticalTransferFunctionName.Out, concreteModel.SimulationEnvType);
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }
        /// <summary>
        /// Labelled as the Unaided gain, from the free-field input to the unaided ear output, and
        /// marked linear.
        /// </summary>
        private AcousticalTransferFunction CalculateGain_UnaidedGain()
        {
            if (concreteModel.UnaidedGain == null)
            {
                throw new InvalidOperationException($"UnaidedGain does not exist for Environment Type '{concreteModel.SimulationEnvType}'");
            }

            AcousticalTransferFunction ret = this.concreteModel.UnaidedGain;

            SetProperties(ret, AcousticalTransferFunctionName.Unaided, concreteModel.SimulationEnvType); 

            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }
        /// <summary>
        /// Aided gain is the aided ear output minus the free-field input, so it includes the
        /// instrument, the vent and their combination. For example, an aided output of 95 for an
        /// input of 65 gives an aided gain of 30. It is labelled non-linear, and any failure is
        /// rethrown as InvalidOperationException naming the environment.
        /// </summary>
        private AcousticalTransferFunction CalculateGain_AidedGain(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal)
        {
            if (inputSignal == null) throw new ArgumentNullException("inputSignal");
            if (hiOutputSignal == null) throw new ArgumentNullException("hiOutputSignal");
            var hiOutputSignalFrequencies = hiOutputSignal.HIOSToFrequencies(concreteModel.ModelFrequencies);
            LoggingExtension.Log(this).Sensor(inputSignal, SensorNameMain);
            LoggingExtension.Log(this).Sensor(hiOutputSignalFrequencies, SensorNameMain);

            const AcousticalTransferFunctionName gainName = AcousticalTransferFunctionName.Aided;
            try
            {
                // Subtracting the input signal from the output signal yields the transfer function
                // that SetProperties then labels.
                AcousticalTransferFunction ret = CalculateOutput_OutputAided(inputSignal, hiOutputSignalFrequencies) -
                                                 inputSignal.GetActiveInputSource();
                SetProperties(ret, gainName, concreteModel.SimulationEnvType);
                LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
                return ret;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Cannot calculate '{gainName}' for Environment Type '{concreteModel.SimulationEnvType}'", ex);
            }
        }
        
        /// <summary>
        /// Insertion gain is the aided gain minus the unaided gain, that is, what the instrument
        /// adds over the open ear. For example, an aided gain of 30 and an unaided gain of 12 give
        /// 18. The unaided gain is checked only after the aided gain is computed, so errors in the
        /// aided calculation surface first.
        /// </summary>
        private AcousticalTransferFunction CalculateGain_InsertionGain(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal)            
        {
            if (inputSignal == null) throw new ArgumentNullException("inputSignal");
            if (hiOutputSignal == null) throw new ArgumentNullException("hiOutputSignal");
            var hiOutputSignalFrequencies = hiOutputSignal.HIOSToFrequencies(concreteModel.ModelFrequencies);

            LoggingExtension.Log(this).Sensor(inputSignal, SensorNameMain);
            LoggingExtension.Log(this).Sensor(hiOutputSignalFrequencies, SensorNameMain);
            try
            {
                var aidedGain = CalculateGain_AidedGain(inputSignal, hiOutputSignalFrequencies);

                if (concreteModel.UnaidedGain == null)
                {
                    throw new InvalidOperationException($"UnaidedGain does not exist for Environment Type '{concreteModel.SimulationEnvType}'");
                }

                // The unaided output is computed only for its sensor logging and its result is
                // discarded. It is skipped when the sensor is off and never affects the returned
                // gain.
                if (LoggingExtension.Log(this).IsSensorEnabled(SensorNameMain))
                {
                    CalculateOutput_OutputUnaided(inputSignal);
                }

                AcousticalTransferFunction ret = aidedGain - concreteModel.UnaidedGain;
      
                SetProperties(ret, AcousticalTransferFunctionName.Insertion, concreteModel.SimulationEnvType);
                LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
                return ret;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Cannot calculate '{AcousticalTransferFunctionName.Insertion}' " +
                                                    $"for Environment Type '{concreteModel.SimulationEnvType}'", ex);
            }
            
        }

        /// <summary>
        /// Converts between the 711 gain (or SPLSourceOutputGain, handled the same way), the aided
        /// gain and the insertion gain. Same-name requests return a copy, and direct pairs call a
        /// dedicated converter. Conversions from 711 to insertion, or back, pass through the aided
        /// gain in two recursive steps. Unsupported pairs throw NotImplementedException, and every
        /// result is labelled with the requested name and this environment.
        /// </summary>
        private AcousticalTransferFunction ConvertGainPrivate(InputSignal inputSignal, AcousticalTransferFunction sourceGain, AcousticalTransferFunctionName destGainName)
        {
            AcousticalTransferFunction ret;
            if (sourceGain.Name == destGainName)
            {
                ret = (AcousticalTransferFunction)sourceGain.Copy();
            }
            else
            {
                // The source output gain a conversion between environments passes through is the
                // instrument's 711 gain.
                switch (sourceGain.Name)
                {
                    case AcousticalTransferFunctionName.TransferTo711:
                    case AcousticalTransferFunctionName.SPLSourceOutputGain:
                        switch (destGainName)
                        {
                            case AcousticalTransferFunctionName.Aided:
                                ret = ConvertGain_711ToAided(inputSignal, sourceGain);
                                break;
                            case AcousticalTransferFunctionName.Insertion:
                                // Use the aided gain as baseline
                                AcousticalTransferFunction ampTransferFunctionToAid = ConvertGainPrivate(inputSignal, sourceGain, AcousticalTransferFunctionName.Aided);
                                // The recursive call's SetProperties has labelled the intermediate
                                // result Aided, which is what lets this second call take the Aided
                                // branch.
                                ret = ConvertGainPrivate(inputSignal, ampTransferFunctionToAid, AcousticalTransferFunctionName.Insertion);
                                break;
                            default: throw new NotImplementedException($"Not implemented for destGainName '{destGainName}'");

                        }
                        break;
                    case AcousticalTransferFunctionName.Aided:
                        switch (destGainName)
                        {
                            case AcousticalTransferFunctionName.TransferTo711:
                            case AcousticalTransferFunctionName.SPLSourceOutputGain:
                                ret = ConvertGain_AidedTo711(inputSignal, sourceGain);
                                break;
                            case AcousticalTransferFunctionName.Insertion:
                                ret = ConvertGain_AidedToInsertion(sourceGain);
                                break;
                            default: throw new NotImplementedException($"Not implemented for destGainName '{destGainName}'");
                        }
                        break;
                    case AcousticalTransferFunctionName.Insertion:
                        switch (destGainName)
                        {
                            case AcousticalTransferFunctionName.TransferTo711:
                            case AcousticalTransferFunctionName.SPLSourceOutputGain:
                                // Use the aided gain as baseline
                                AcousticalTransferFunction ampTransferFunctionToAid = ConvertGainPrivate(inputSignal, sourceGain, AcousticalTransferFunctionName.Aided);
                                // Same two-step route in reverse. A request for
                                // SPLSourceOutputGain still converts to TransferTo711 here, and
                                // the final SetProperties below relabels it with the requested
                                // name.
                                ret = ConvertGainPrivate(inputSignal, ampTransferFunctionToAid, AcousticalTransferFunctionName.TransferTo711);
                                break;
                            case AcousticalTransferFunctionName.Aided:
                                ret = ConvertGain_InsertionToAided(sourceGain);
                                break;
                            default: throw new NotImplementedException($"Not implemented for destGainName '{destGainName}'");
                        }
                        break;
                    default: throw new NotImplementedException($"Not implemented for sourceGain '{sourceGain.Name}'");
                }
            }
            // Labelling here also stamps copies, so a same-name copy takes this environment's
            // type. A destination name SetProperties does not list throws after the conversion has
            // been done.
            SetProperties(ret, destGainName, concreteModel.SimulationEnvType);
            return ret;
        }
        /// <summary>
        /// Undoes ConvertGain_711ToAided step by step. It rebuilds the aided output from input plus
        /// aided gain, removes the vent path with CalculateReverse, removes the output gain, then
        /// subtracts the instrument input. Converting a 711 gain to aided and back therefore
        /// returns the same gain, to the extent that CalculateReverse inverts CalculateForward.
        /// Only microphone and telecoil sources are handled.
        /// </summary>
        private AcousticalTransferFunction ConvertGain_AidedTo711(InputSignal inputSignal, AcousticalTransferFunction aidedGain)
        {
            if (inputSignal == null)
                throw new InvalidOperationException($"Converting from '{AcousticalTransferFunctionName.Aided}' to '{AcousticalTransferFunctionName.TransferTo711}'' requires an inputSignal");

            InputSource source;
            AcousticalSignal activeInput = inputSignal.GetActiveInputSource(out source);            
            // HiOut = (activeInput + aided)
            var hiOut = (activeInput + aidedGain);
            // Vent = (activeInput + ventGain)
            AcousticalSignal vent = (concreteModel.VentGain != null && source != InputSource.Telecoil) 
                                        ? (activeInput + concreteModel.VentGain) 
                                        : null;
            // HiOutNext = VentHiCombinator.CalculateReverse(Vent, HiOut) - OutputGain
            var hiOutNext = this.concreteModel.VentHiCombinator.CalculateReverse(vent, hiOut) - concreteModel.OutputGain;
            // InputGain = SimpleInputGain (for Microphone) or CoilInputGain (for Telecoil)
            AcousticalSignal inputGain;
            // Despite its name, inputGain holds the instrument input signal, the active input plus
            // the input gain; subtracting it leaves only the 711 gain.
            if (source == InputSource.Microphone)
            {
                inputGain = activeInput + concreteModel.SimpleInputGain;
            }
            else if (source == InputSource.Telecoil)
            {
                inputGain = activeInput + concreteModel.CoilInputGain;
            }
            else
            {
                throw new InvalidOperationException($"Convert method not implemented for '{source}'");
            }
            // 711 = HiOutNext - InputGain
            AcousticalTransferFunction ret = hiOutNext - inputGain;
                        
            return ret;
        }
        /// <summary>
        /// Runs the model forward from a 711 gain. Instrument input plus 711 gain plus output gain
        /// gives the instrument output, which the combinator merges with the vent path; subtracting
        /// the active input yields the aided gain. For example, with an input of 60 and an aided
        /// output of 87, the aided gain is 27. A null input throws because every step is built on
        /// it.
        /// </summary>
        private AcousticalTransferFunction ConvertGain_711ToAided(InputSignal inputSignal, AcousticalTransferFunction hiGain711)
        {
            if (inputSignal == null)
                throw new InvalidOperationException($"Converting from '{AcousticalTransferFunctionName.TransferTo711}' to '{AcousticalTransferFunctionName.Aided}'' requires an inputSignal");

            InputSource source;
            AcousticalSignal activeInput = inputSignal.GetActiveInputSource(out source);
            // InputGain = SimpleInputGain (for Microphone) or CoilInputGain (for Telecoil)
            AcousticalSignal inputGain;
            // Telecoil uses the coil input gain. Other sources throw InvalidOperationException
            // before any vent or output gain is read.
            if (source == InputSource.Microphone)
            {
                inputGain = activeInput + concreteModel.SimpleInputGain;
            }
            else if (source == InputSource.Telecoil)
            {
                inputGain = activeInput + concreteModel.CoilInputGain;
            }
            else
            {
                throw new InvalidOperationException($"Convert method not implemented for '{source}'");
            }
            // HiOut = InputGain + HiGain + OutputGain
            AcousticalSignal hiOut = inputGain + hiGain711 + concreteModel.OutputGain;
            // Vent = (activeInput + ventGain)
            AcousticalSignal vent = (concreteModel.VentGain!=null && source != InputSource.Telecoil) 
                                        ? (activeInput + concreteModel.VentGain) 
                                        : null;            
            // OutputAided = VentHiCombinator.CalculateForward(Vent, HiOut)
            var outputAided = this.concreteModel.VentHiCombinator.CalculateForward(vent, hiOut);
            // Aided = OutputAided - ActiveInput
            AcousticalTransferFunction ret = outputAided - activeInput;
            
            return ret;
        }
        /// <summary>
        /// Insertion gain is aided minus unaided gain; for example, 27 minus 12 gives 15. An
        /// environment without an unaided gain cannot express insertion gain and throws
        /// InvalidOperationException.
        /// </summary>
        private AcousticalTransferFunction ConvertGain_AidedToInsertion(AcousticalTransferFunction aidedGain)
        {
            if (concreteModel.UnaidedGain == null)
                throw new InvalidOperationException($"Converting from '{aidedGain.Name}' to '{AcousticalTransferFunctionName.Insertion}' does not make sense in environment '{aidedGain.EnvironmentType}'");
               
            return aidedGain- concreteModel.UnaidedGain;
        }
        /// <summary>
        /// Inverse of the aided-to-insertion step: insertion plus unaided gain, so 15 plus 12 gives
        /// back 27.
        /// </summary>
        private AcousticalTransferFunction ConvertGain_InsertionToAided(AcousticalTransferFunction insertionGain)
        {
            if (concreteModel.UnaidedGain == null)
                throw new InvalidOperationException($"Converting from '{insertionGain.Name}' to '{AcousticalTransferFunctionName.Aided}' does not make sense in environment '{insertionGain.EnvironmentType}'");
                
            return insertionGain + concreteModel.UnaidedGain;
        }

        /// <summary>
        /// Labels a transfer function with its name, the signals it maps from and to, whether it is
        /// linear, and its environment. The 711, SPL source output, insertion, aided, REM aided and
        /// Undefined gains are marked non-linear, and the rest are linear. Names not listed throw
        /// NotImplementedException, which also ends any conversion or measured calculation that
        /// targets them.
        /// </summary>
        private static void SetProperties(
            AcousticalTransferFunction transferFunction, AcousticalTransferFunctionName name, SimulationEnvironmentType envType)
        {
            switch (name)
            {
                case AcousticalTransferFunctionName.TransferTo711:
                // SPLSourceOutputGain gets the same endpoints and linearity as TransferTo711; only
                // the Name set after the switch tells them apart.
                case AcousticalTransferFunctionName.SPLSourceOutputGain:
                    transferFunction.InputName = AcousticalSignalName.InputHi;
                    transferFunction.OutputName = AcousticalSignalName.Output711;
                    transferFunction.IsLinear = false;
                    break;
                case AcousticalTransferFunctionName.TransferToHi:
                    transferFunction.InputName = AcousticalSignalName.InputUnaided;
                    transferFunction.OutputName = AcousticalSignalName.InputHi;
                    transferFunction.IsLinear = true;
                    break;
                case AcousticalTransferFunctionName.Insertion:
                    transferFunction.InputName = AcousticalSignalName.OutputUnaided;
                    transferFunction.OutputName = AcousticalSignalName.OutputAided;
                    transferFunction.IsLinear = false;
                    break;
                case AcousticalTransferFunctionName.Unaided:
                    transferFunction.InputName = AcousticalSignalName.InputUnaided;
                    transferFunction.OutputName = AcousticalSignalName.OutputUnaided;
                    transferFunction.IsLinear = true;
                    break;
                case AcousticalTransferFunctionName.Out:
                    transferFunction.InputName = AcousticalSignalName.Output711;
                    transferFunction.OutputName = AcousticalSignalName.OutputHi;
                    transferFunction.IsLinear = true;
                    break;
                case AcousticalTransferFunctionName.Aided:
                    transferFunction.InputName = AcousticalSignalName.InputUnaided;
                    transferFunction.OutputName = AcousticalSignalName.OutputAided;
                    transferFunction.IsLinear = false;
                    break;
                case AcousticalTransferFunctionName.Vent:
                    transferFunction.InputName = AcousticalSignalName.InputUnaided;
                    transferFunction.OutputName = AcousticalSignalName.OutputVent;
                    transferFunction.IsLinear = true;
                    break;
                case AcousticalTransferFunctionName.Undefined:
                    transferFunction.InputName = AcousticalSignalName.Undefined;
                    transferFunction.OutputName = AcousticalSignalName.Undefined;
                    transferFunction.IsLinear = false;
                    break;
                case AcousticalTransferFunctionName.RemAidedMainRemReference:
                    transferFunction.InputName = AcousticalSignalName.REMReference;
                    transferFunction.OutputName = AcousticalSignalName.OutputAided;
                    transferFunction.IsLinear = false;
                    break;
                case AcousticalTransferFunctionName.RemUnaidedMainRemReference:
                    transferFunction.InputName = AcousticalSignalName.REMReference;
                    transferFunction.OutputName = AcousticalSignalName.OutputUnaided;
                    transferFunction.IsLinear = true;
                    break;
                case AcousticalTransferFunctionName.RemReferenceTransferFunction:
                    transferFunction.InputName = AcousticalSignalName.InputUnaided;
                    transferFunction.OutputName = AcousticalSignalName.REMReference;
                    transferFunction.IsLinear = true;
                    break;
                default:
                    throw new NotImplementedException($"No properties defined for AcousticalTransferFunctionName '{name}'");
            }
            // Name and environment are set after the switch, so every listed case gets them, and
            // an unlisted name throws before the object is changed.
            transferFunction.Name = name;
            transferFunction.EnvironmentType = envType;
        }

        /// <summary>
        /// Converts between the 711 output, the instrument output and the aided ear output,
        /// treating the aliases named in the comment below as their base signal. Every conversion
        /// passes through the instrument output. 711 to aided adds the output gain and then
        /// combines with the vent path; aided to 711 reverses the combinator and then removes the
        /// output gain. Same-name requests return a copy, and unsupported pairs throw
        /// InvalidOperationException.
        /// </summary>
        private AcousticalSignal ConvertOutputPrivate(InputSignal input, AcousticalSignal sourceOutput, AcousticalSignalName destOutputName)
        {
            AcousticalSignal dest;
            if (sourceOutput.Name == destOutputName)
            {
                // The copy keeps its name, while converted results are renamed to the requested
                // name below.
                dest = (AcousticalSignal)sourceOutput.Copy();
            }
            else
            {
                // Output1 is the instrument's 711 output; the sound pressure at the eardrum is the
                // aided output; the output in the ear or the 2cc coupler is the aided output there.
                switch (sourceOutput.Name)
                {
                    case AcousticalSignalName.Output711:
                    case AcousticalSignalName.Output1:
                        switch (destOutputName)
                        {
                            case AcousticalSignalName.OutputHi:
                                dest = ConvertOutput_711ToHi(sourceOutput); break;
                            case AcousticalSignalName.OutputAided:
                            case AcousticalSignalName.HiEarOutput:
                            case AcousticalSignalName.EarOutput2cc:
                                var hiOut = ConvertOutput_711ToHi(sourceOutput);
                                dest = ConvertOutput_HiToAided(input, hiOut); break;
                            default: throw new InvalidOperationException($"No conversions implemented from '{sourceOutput.Name}' to '{destOutputName}'");
                        }
                        break;
                    case AcousticalSignalName.OutputHi:
                        switch (destOutputName)
                        {
                            case AcousticalSignalName.Output711: dest = ConvertOutput_HiTo711(sourceOutput); break;                            
                            case AcousticalSignalName.OutputAided:
                            case AcousticalSignalName.HiEarOutput:
                            case AcousticalSignalName.EarOutput2cc: dest = ConvertOutput_HiToAided(input, sourceOutput); break;
                            default: throw new InvalidOperationException($"No conversions implemented from '{sourceOutput.Name}' to '{destOutputName}'");
                        }
                        break;
                    case AcousticalSignalName.OutputAided: 
                    case AcousticalSignalName.SoundPressureAtEardrum:
                        switch (destOutputName)
                        {
                            case AcousticalSignalName.Output711:
                            case AcousticalSignalName.Output1:
                                var hiOut = ConvertOutput_AidedToHi(input, sourceOutput);                                
                                dest = ConvertOutput_HiTo711(hiOut); break;
                            case AcousticalSignalName.OutputHi: dest = ConvertOutput_AidedToHi(input, sourceOutput); break;
                            default: throw new InvalidOperationException($"No conversions implemented from '{sourceOutput.Name}' to '{destOutputName}'");
                        }
                        break;
                    default: throw new InvalidOperationException($"No conversions implemented for sourceOutput '{sourceOutput.Name}'");
                }
                dest.Name = destOutputName;
            }
            return dest;
        }
        /// <summary>
        /// Adds the output gain: a 711 output of 90 with an output gain of 5 gives 95.
        /// ConvertOutput_HiTo711 subtracts the same gain, so the two are exact inverses.
        /// </summary>
        private AcousticalSignal ConvertOutput_711ToHi(AcousticalSignal hiOutput711)
        {
            return hiOutput711 + concreteModel.OutputGain;
        }
        private AcousticalSignal ConvertOutput_HiTo711(AcousticalSignal outputHi)
        {
            return outputHi - concreteModel.OutputGain;
        }
        /// <summary>
        /// Merges the instrument output with the vent path, as CalculateOutput_OutputAided does.
        /// The vent path is null when there is no input, no vent gain or a telecoil source. source
        /// starts as NoInputSource because it is only assigned when an input signal exists.
        /// </summary>
        private AcousticalSignal ConvertOutput_HiToAided(InputSignal inputSignal, AcousticalSignal outputHi) 
        {
            InputSource source = InputSource.NoInputSource;
            AcousticalSignal activeInput = (inputSignal != null) ? inputSignal.GetActiveInputSource(out source) : null;
            AcousticalSignal ventSignal = (concreteModel.VentGain != null && activeInput != null && source != InputSource.Telecoil) ? activeInput + concreteModel.VentGain : null;
            return concreteModel.VentHiCombinator.CalculateForward(ventSignal, outputHi); 
        }
        /// <summary>
        /// Inverse of ConvertOutput_HiToAided: the same vent path is built, and CalculateReverse
        /// removes it from the aided output.
        /// </summary>
        private AcousticalSignal ConvertOutput_AidedToHi(InputSignal inputSignal, AcousticalSignal outputAided)
        {
            InputSource source = InputSource.NoInputSource;
            AcousticalSignal activeInput = (inputSignal != null) ? inputSignal.GetActiveInputSource(out source) : null;
            AcousticalSignal ventSignal = (concreteModel.VentGain != null && activeInput != null && source != InputSource.Telecoil) ? activeInput + concreteModel.VentGain : null;
            return concreteModel.VentHiCombinator.CalculateReverse(ventSignal, outputAided); 
        }

        /// <summary>
        /// IEC values gain the model's ConversionHL and become dB HL: the neutral variant for
        /// Neutral_OneLevel, the plain variant otherwise. Both dB HL variants lose the same
        /// conversion and become IEC, so 20 with a conversion of 5 becomes 25 and converts back to
        /// 20. Other units throw InvalidOperationException.
        /// </summary>
        private AcousticalSignal ConvertHearingLossPrivate(AcousticalSignal origin)
        {
            AcousticalSignal ret;

            switch (origin.Unit)
            {
                case AcousticalUnit.IEC:
                    ret = origin + concreteModel.ConversionHL;
                    
                    if (origin.EnvironmentType == SimulationEnvironmentType.Neutral_OneLevel)
                        ret.Unit = AcousticalUnit.DB_HL_FidNeutral;
                    else
                        ret.Unit = AcousticalUnit.DB_HL_Fid;

                    break;
                case AcousticalUnit.DB_HL_Fid:
                case AcousticalUnit.DB_HL_FidNeutral:
                    ret = origin - concreteModel.ConversionHL;
                    ret.Unit = AcousticalUnit.IEC;
                    break;
                default:
                    throw new InvalidOperationException($"No hearing loss conversion defined for unit '{origin.Unit}'");
            }
            return ret;
        }

        /// <summary>
        /// Dispatches a measured gain name to its calculator, then labels and logs whichever result
        /// comes back.
        /// </summary>
        private AcousticalTransferFunction CalculateGainMeasuredPrivate(InputSignal remReference, AcousticalCurve remUnaided, AcousticalCurve remAided, AcousticalTransferFunctionName gainName)
        {
            AcousticalTransferFunction ret;

            switch (gainName)
            {
                case AcousticalTransferFunctionName.RemAidedMainRemReference: ret = CalculateRemAidedMainGain(remReference, remAided); break;
                case AcousticalTransferFunctionName.RemUnaidedMainRemReference: ret = CalculateRemUnaidedMainGain(remReference, remUnaided); break;
                case AcousticalTransferFunctionName.Aided: ret = CalculateAidedGain(remReference, remAided); break;
                case AcousticalTransferFunctionName.Insertion: ret = CalculateInsertionGain(remReference, remAided, remUnaided); break;
                default:
                    throw new NotImplementedException($"Gain for '{gainName}' cannot be calculated by this method.");
            }
            SetProperties(ret, gainName, concreteModel.SimulationEnvType);
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }
        /// <summary>
        /// Aided measurement relative to the REM reference. A transfer function already is that
        /// gain, so it is only resampled and no reference is needed. A signal has the reference's
        /// active channel subtracted: 90 minus a reference of 62 gives 28. Any other curve type, or
        /// a signal without a reference, throws ArgumentException.
        /// </summary>
        private AcousticalTransferFunction CalculateRemAidedMainGain(InputSignal remReference, AcousticalCurve remAided)
        {
            if (remAided == null) throw new ArgumentNullException("remAided");
            LoggingExtension.Log(this).Sensor(remAided, SensorNameMain);

            AcousticalTransferFunction remAidedTF = remAided as AcousticalTransferFunction;
            if (remAidedTF != null)
                return remAidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies);
            AcousticalSignal remAidedSignal = remAided as AcousticalSignal;
            if (remReference == null || remAidedSignal==null) throw new ArgumentException("No valid input parameter because either no rem reference or mismatching AcousticalCurve type is passed.");
            LoggingExtension.Log(this).Sensor(remReference, SensorNameMain);
            return remAidedSignal - remReference.GetActiveInputSource();
        }
        /// <summary>
        /// Same as the REM aided gain, for the unaided measurement: a transfer function is
        /// resampled, and a signal has the reference's active channel subtracted.
        /// </summary>
        private AcousticalTransferFunction CalculateRemUnaidedMainGain(InputSignal remReference, AcousticalCurve remUnaided)
        {
            if (remUnaided == null) throw new ArgumentNullException("remUnaided");
            LoggingExtension.Log(this).Sensor(remUnaided, SensorNameMain);

            AcousticalTransferFunction remUnaidedTF = remUnaided as AcousticalTransferFunction;
            if (remUnaidedTF != null)
                return remUnaidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies);
            AcousticalSignal remUnaidedSignal = remUnaided as AcousticalSignal;
            if (remReference == null || remUnaidedSignal == null) throw new ArgumentException("No valid input parameter because either no input signal or mismatching AcousticalCurve type is passed.");
            LoggingExtension.Log(this).Sensor(remReference, SensorNameMain);

            var ret = remUnaidedSignal - remReference.GetActiveInputSource();
            
            return ret;
        }
        /// <summary>
        /// Aided gain relative to the free-field input rather than the reference microphone. The
        /// reference contains the REM reference gain, so that gain is taken off the reference, or
        /// added to a measured transfer function. A reference of 62 with a reference gain of 2
        /// means an input of 60, so an aided signal of 90 gives 30. A transfer function of 28 plus
        /// 2 gives the same 30.
        /// </summary>
        private AcousticalTransferFunction CalculateAidedGain(InputSignal remReference, AcousticalCurve remAided)
        {
            if (remAided == null) throw new ArgumentNullException("remAided");
            LoggingExtension.Log(this).Sensor(remAided, SensorNameMain);

            AcousticalTransferFunction remAidedTF = remAided as AcousticalTransferFunction;
            if (remAidedTF != null)
                return remAidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies) + this.concreteModel.RemReferenceGain;
            AcousticalSignal remAidedSignal = remAided as AcousticalSignal;
            if (remReference == null || remAidedSignal == null) throw new ArgumentException("No valid input parameter because either no input signal or mismatching AcousticalCurve type is passed.");
            LoggingExtension.Log(this).Sensor(remReference, SensorNameMain);
            
            var input = remReference.GetActiveInputSource() - this.concreteModel.RemReferenceGain;
            var ret = remAidedSignal - input;
            
            return ret;
        }
        /// <summary>
        /// Insertion gain is aided minus unaided; both measurements share the reference, so it
        /// cancels. Two signals, or two transfer functions, are subtracted directly: an aided
        /// signal of 90 and an unaided signal of 75 give 15. In the mixed cases the transfer
        /// function is added to the reference's active channel to make it a signal first, so only
        /// those cases need a reference.
        /// </summary>
        private AcousticalTransferFunction CalculateInsertionGain(InputSignal remReference, AcousticalCurve remAided, AcousticalCurve remUnaided)
        {
            if (remAided == null) throw new ArgumentNullException("remAided");
            if (remUnaided == null) throw new ArgumentNullException("remUnaided");

            LoggingExtension.Log(this).Sensor(remAided, SensorNameMain);
            LoggingExtension.Log(this).Sensor(remUnaided, SensorNameMain);

            AcousticalSignal remAidedSignal = remAided as AcousticalSignal,
                             remUnaidedSignal = remUnaided as AcousticalSignal;
            AcousticalTransferFunction remUnaidedTF = remUnaided as AcousticalTransferFunction;
            if (remAidedSignal != null)
            {
                if (remUnaidedSignal != null)
                {
                    return remAidedSignal - remUnaidedSignal;
                }
                else
                {
                    // Here the aided curve is a signal and the unaided one must be a transfer
                    // function. The unaided output is rebuilt as reference plus that transfer
                    // function.
                    if (remReference == null || remUnaidedTF == null) throw new ArgumentException("No input signal or mismatching AcousticalCurve type is passed.");
                    LoggingExtension.Log(this).Sensor(remReference, SensorNameMain);
                    var unaidedGain = remReference.GetActiveInputSource() + remUnaidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies);
                    return remAidedSignal - unaidedGain;
                }
            }
            else
            {
                AcousticalTransferFunction remAidedTF = remAided as AcousticalTransferFunction;
                if (remAidedTF == null) throw new ArgumentException("Mismatching AcousticalCurve type is passed.");
                if (remUnaidedTF != null)
                {
                    return remAidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies) - remUnaidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies);
                }
                // Here the aided curve is a transfer function and the unaided one must be a
                // signal. The aided output is rebuilt as reference plus the transfer function.
                if (remReference == null || remUnaidedSignal == null) throw new ArgumentException("No input signal or mismatching AcousticalCurve type is passed.");
                LoggingExtension.Log(this).Sensor(remReference, SensorNameMain);
                var aidedSignal = remReference.GetActiveInputSource() + remAidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies);
                return aidedSignal - remUnaidedSignal;
            }
        }   
        /// <summary>
        /// Dispatches to the aided or unaided measured-output calculator; other names throw
        /// NotImplementedException.
        /// </summary>
        private AcousticalSignal CalculateOutputMeasuredPrivate(InputSignal remReference, AcousticalCurve remUnaided, AcousticalCurve remAided, AcousticalSignalName outputName)
        {
            AcousticalSignal ret;

            switch (outputName)
            {
                case AcousticalSignalName.OutputAided: ret = CalculateOutputAided(remReference, remAided); break;
                case AcousticalSignalName.OutputUnaided: ret = this.CalculateOutputUnaided(remReference, remUnaided); break;
                default:
                    throw new NotImplementedException($"No output signal defined for AcousticalSignalName '{outputName}'");
            }
            return ret;
        }
        /// <summary>
        /// A measured signal already is the aided output and is returned as given, without
        /// renaming. A transfer function becomes the output by adding it to the reference's active
        /// channel, for example 62 plus 28 gives 90, and is then named OutputAided.
        /// </summary>
        private AcousticalSignal CalculateOutputAided(InputSignal remReference, AcousticalCurve remAided)
        {
            if (remAided == null) throw new ArgumentNullException("remAided");
            LoggingExtension.Log(this).Sensor(remAided, SensorNameMain);
            AcousticalSignal remAidedSignal = remAided as AcousticalSignal;
            if (remAidedSignal != null)
            {
                return remAidedSignal;
            }
            AcousticalTransferFunction remAidedTF = remAided as AcousticalTransferFunction;
            if (remReference == null || !(remAidedTF != null)) throw new ArgumentException("No valid input parameter because either no input signal or mismatching AcousticalCurve type is passed.");
            LoggingExtension.Log(this).Sensor(remReference, SensorNameMain);
            var remAidedML = remAidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies);
            var refML = remReference.GetActiveInputSource();
            var ret = refML + remAidedML;
            ret.Name = AcousticalSignalName.OutputAided;
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }
        /// <summary>
        /// Same construction for the unaided measurement: a reference of 62 plus a transfer
        /// function of 13 gives 75, named OutputUnaided, while a measured signal is returned as
        /// given.
        /// </summary>
        private AcousticalSignal CalculateOutputUnaided(InputSignal remReference, AcousticalCurve remUnaided)
        {
            if (remUnaided == null) throw new ArgumentNullException("remUnaided");
            LoggingExtension.Log(this).Sensor(remUnaided, SensorNameMain);
            AcousticalSignal remUnaidedSignal = remUnaided as AcousticalSignal;
            if (remUnaidedSignal != null)
            {
                return remUnaidedSignal;
            }
            AcousticalTransferFunction remUnaidedTF = remUnaided as AcousticalTransferFunction;
            if (remReference == null || !(remUnaidedTF != null)) throw new ArgumentException("No valid input parameter because either no input signal or mismatching AcousticalCurve type is passed.");
            LoggingExtension.Log(this).Sensor(remReference, SensorNameMain);
            var remUnaidedML = remUnaidedTF.ATFToFrequencies(this.concreteModel.ModelFrequencies);
            var refML = remReference.GetActiveInputSource();
            var ret = refML + remUnaidedML;
            ret.Name = AcousticalSignalName.OutputUnaided;
            LoggingExtension.Log(this).Sensor(ret, SensorNameMain);
            return ret;
        }
        
        #endregion
    }
}
