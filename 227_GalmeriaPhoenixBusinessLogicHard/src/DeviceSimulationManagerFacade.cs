/*
 * Simulates hearing-instrument output spectra by turning input signals and a program into calls on
 * an injected device simulation manager, then wrapping each returned spectrum as an output signal.
 * Every public entry exports device data for the requested side through the transformation engine
 * and maps the program slot or technical mode to a program string. A null export is logged as an
 * invalid side. The grouped path validates inputs, groups them by stimulus type, free-field angle
 * and microphone versus non-microphone path, makes one simulation call per group and writes each
 * result back at its input's original position. Tinnitus and zero-input variants query the
 * standard specification frequencies instead of input spectra, and failures are logged and turned
 * into null or partly filled results rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
// using Syrora.AudiologyService.QueryHelpers;
using Syrora.AudiologyService.TransformationEngine;
using Syrora.MpConfig;
// using Syrora.MpHal.DeviceSimulation;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DeviceSimulation;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Debug.Performance;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// HAL device simulation manager
    /// </summary>
    [Export(typeof(IDeviceSimulationManagerFacade), IsSingleton = true)]
    public class DeviceSimulationManagerFacade : IDeviceSimulationManagerFacade, ILoggable
    {
        /// <summary>
        /// Optional logger injected by the constructor; it stays null when no logging instance is
        /// registered, which is why the sensor dumps check it before asking whether the sensor is
        /// enabled.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Produces the DeviceData for one side from the session; every simulation method calls it
        /// first and treats a null result as an invalid side.
        /// </summary>
        private readonly ITransformationEngine transformationEngine;

        /// <summary>
        /// Performs the actual spectrum simulations; injected under the "HalAccessFacade" instance
        /// name.
        /// </summary>
        private readonly IDeviceSimulationManager deviceSimulationManager;

        private readonly IQueryConstantsModel constantsModel;

        /// <summary>
        /// Required name of every microphone inlet signal and expected name of the main signal; a
        /// wrong inlet name aborts preparation, while a wrong main signal name is only logged.
        /// </summary>
        private const AcousticalSignalName InputSignalName = AcousticalSignalName.InputHi;
        /// <summary>
        /// Name given to every output signal this class creates.
        /// </summary>
        private const AcousticalSignalName OutputSignalName = AcousticalSignalName.OutputHi;
        /// <summary>
        /// Sensor id used both to ask whether dumping is enabled and to tag the dumped data.
        /// </summary>
        private const string SensorName = "DeviceSimulationManagerFacade";

        /// <summary>
        /// Constructor
        /// </summary>
        [ImportingConstructor]
        public DeviceSimulationManagerFacade(ITransformationEngine transformationEngine,
                                             [Instance("HalAccessFacade")] IDeviceSimulationManager deviceSimulationManager,
                                             IQueryConstantsModel constantsModel,
                                             [Instance(IsOptional = true)] ILogging<DeviceSimulationManagerFacade> logging = null)
        {
            this.transformationEngine = transformationEngine;
            this.deviceSimulationManager = deviceSimulationManager;
            this.constantsModel = constantsModel;
            Logging = logging;
        }

        /// <summary>
        /// Simulates the given input signals.
        /// </summary>
        /// <param name="sessionData">SessionData</param>
        /// <param name="inputSignals">Array of input signals.</param>
        /// <param name="side">Hearing aid side</param>
        /// <param name="programSlot">ProgramSlot to be simulated</param>
        /// <returns>The output signals. If the inputSignal doesn't have a MicInletFront and/or a MicInletRear signal
        /// the corresponding output signal(s) will be null.</returns>
        public HearingInstrumentOutputSignal[] Simulate(SessionData sessionData, HearingInstrumentInputSignal[] inputSignals, StrictSide side, ProgramSlot programSlot)
        {
            // A null array yields null silently, while an empty array is logged as an error before
            // returning null; neither reaches the device data export.
            if (inputSignals == null)
                return null;
            if (inputSignals.Length == 0)
            {
                this.Log().Error("At least one input signal must be defined!");
                return null;
            }

            // The program conversion runs outside the shared simulation try block, so a failure
            // here reaches the caller instead of being logged.
            var halProgram = Utils.ToHalProgram(programSlot, sessionData.FittingControlState);
            return SimulateCurves(sessionData, inputSignals, side, halProgram);
        }

        /// <summary>
        /// Simulates the given input signals for the technical program in HAL.
        /// </summary>
        public HearingInstrumentOutputSignal[] SimulateTechnicalProgram(SessionData sessionData, HearingInstrumentInputSignal[] inputSignals, StrictSide side, TechnicalMode technicalMode)
        {
            if (inputSignals == null)
                return null;
            if (inputSignals.Length == 0)
            {
                this.Log().Error("At least one input signal must be defined!");
                return null;
            }

            // Same input checks as Simulate; only the program string comes from the technical mode
            // instead of a slot and fitting control state.
            var halProgram = Utils.ToHalProgram(technicalMode);
            return SimulateCurves(sessionData, inputSignals, side, halProgram);
        }

        /// <summary>
        /// Shared body of both Simulate methods. The result array has one slot per input and is
        /// allocated before the try, so after a caught exception the caller gets the array with
        /// whatever slots were filled and null in the rest; an invalid side or a failed source
        /// check returns null instead.
        /// </summary>
        private HearingInstrumentOutputSignal[] SimulateCurves(SessionData sessionData, HearingInstrumentInputSignal[] inputSignals, StrictSide side, string halProgram)
        {
            var halResponses = new HearingInstrumentOutputSignal[inputSignals.Length];
            using (this.Log().CreatePerformanceSensor("DeviceSimulationManagerFacade.Simulate", "Simulate"))
            {
                try
                {
                    // Exported once and reused for every group's simulation call.
                    DeviceData halData =  transformationEngine.ExportDeviceData(sessionData.ToExportDeviceDataParameters(side));
                    if (halData == null)
                    {
                        this.Log().Error("Invalid side: {0}", side);
                        return null;
                    }

                    // Key: stimulus type, free-field angle and whether the input goes through the
                    // microphone inlets; value: list of (front or main spectrum, rear spectrum or
                    // null, original input index).
                    var inputSpectrums = new Dictionary<Tuple<StimuliType, FreeFieldAngle, bool>, List<Tuple<PhaseSpectrum, PhaseSpectrum, int>>>();
                    // The helper returns true on failure, so an unsupported source combination
                    // returns null here; its argument exceptions for bad inlets instead land in
                    // the catch below, leaving an all-null result array.
                    if (PrepareDataForHal(inputSignals, inputSpectrums))
                    {
                        return null;
                    }

                    // One simulation call per group. Example: inputs 0 and 2 share stimulus and
                    // angle on microphones and input 1 is microphone-free; that gives two keys,
                    // the first simulated with two inlet pairs and the second with one spectrum.
                    foreach (var type in inputSpectrums.Keys)
                    {
                        var halSignalType = ConvertSignalType(type.Item1);
                        
                        SpectrumWithUnit[] halResult;
                        // Item3 true means both inlets passed the non-null check, so the front and
                        // rear arrays built here have matching lengths.
                        if (type.Item3)
                        {
                            halResult = SimulateWithMicInletSignals(inputSpectrums[type].Select(v => v.Item1).ToArray(), inputSpectrums[type].Select(v => v.Item2).ToArray(), halSignalType, halProgram, halData);
                        }
                        else
                        {
                            halResult = SimulateWithTelecoilInputSignals(inputSpectrums[type].Select(v => v.Item1).ToArray(), halSignalType, halProgram, halData);
                        }

                        // Result k belongs to list entry k of this group, whose Item3 gives the
                        // slot in the input array; in the example above, k 1 of the first group
                        // writes slot 2. If the simulation returns fewer spectra than entries, the
                        // missing slots stay null.
                        for (var k = 0; k < halResult.Length; k++)
                        {
                            SimulationEnvironmentType environmentType;
                            var originalIndex = inputSpectrums[type][k].Item3;
                            if (type.Item3) // microfon
                            {
                                environmentType = inputSignals[originalIndex].MicInletFront != null ? inputSignals[originalIndex].MicInletFront.EnvironmentType : inputSignals[originalIndex].MicInletRear.EnvironmentType;
                            }
                            else // telecoil
                            {
                                // Microphone-free inputs were grouped by their main signal, so its
                                // environment type is used.
                                environmentType = inputSignals[originalIndex].MainSignal.EnvironmentType;
                            }
                            // Insert the mains output signal into the list of output signals.
                            halResponses[originalIndex] = new HearingInstrumentOutputSignal {
                                Name = OutputSignalName,
                                EnvironmentType = environmentType,
                                Unit = halResult[k].Unit.ToAcousticalUnit(),
                                Values = new PhaseSpectrum(new Spectrum { Frequencies = halResult[k].Frequencies, Values = halResult[k].Values }),
                                InputSignal = inputSignals[originalIndex]
                            };
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged with the exception; the method then returns the partly filled array
                    // rather than null.
                    this.Log().Error("Simulate throws an exception", ex);
                }
            }
            return halResponses;
        }

        /// <summary>
        /// Validates each input and sorts it into inputSpectrums; returns true on an error that
        /// should abort the simulation and false once every input has been added. An input is
        /// accepted only with Microphone or MicrophoneFree as main source and no other source.
        /// </summary>
        private bool PrepareDataForHal(HearingInstrumentInputSignal[] inputSignals, Dictionary<Tuple<StimuliType, FreeFieldAngle, bool>, List<Tuple<PhaseSpectrum, PhaseSpectrum, int>>> inputSpectrums)
        {
            for (var index = 0; index < inputSignals.Length; ++index)
            {
                if (
                    (inputSignals[index].MainSource != InputSource.Microphone && inputSignals[index].MainSource != InputSource.MicrophoneFree) ||
                    inputSignals[index].OtherSource != InputSource.None)
                {
                    this.Log().Error("HAL can only simulate either microphone OR Telecoil input source!");
                    return true;
                }

                // A null main signal is allowed here, and a misnamed one is only logged while the
                // input is still processed.
                if (inputSignals[index].MainSignal != null && inputSignals[index].MainSignal.Name != InputSignalName)
                {
                    this.Log().Error("MainSignal has an invalid name ");
                }

                // Throws ArgumentException for a null inlet or one whose name differs from
                // InputSignalName; the exception leaves this method and is caught by
                // SimulateCurves.
                Action<AcousticalSignal> checkInletSignal = (micinsig =>
                    {
                        if (micinsig != null)
                        {
                            if (micinsig.Name != InputSignalName)
                                throw new ArgumentException("Invalid mic inlet signal name");
                        }
                        else
                        {
                            throw new ArgumentException("Invalid mic inlet signal");
                        }
                    });

                bool microphone;
                // MicrophoneFree inputs skip the inlet checks and are later simulated through the
                // telecoil call using only MainSignal values, so a null MainSignal there throws
                // when the value tuple is built.
                if (inputSignals[index].MainSource == InputSource.MicrophoneFree)
                {
                    microphone = false;
                }
                else
                {
                    checkInletSignal(inputSignals[index].MicInletFront);
                    checkInletSignal(inputSignals[index].MicInletRear);
                    microphone = true;
                }

                // OriginMainSignalDefinition must be set on every input; its stimulus type and
                // free-field angle, together with the path flag, decide which inputs share one
                // simulation call.
                var key = new Tuple<StimuliType, FreeFieldAngle, bool>(inputSignals[index].OriginMainSignalDefinition.StimuliType,
                                                                       inputSignals[index].OriginMainSignalDefinition.FreeFieldAngle, microphone);
                var value = new Tuple<PhaseSpectrum, PhaseSpectrum, int>(microphone ? inputSignals[index].MicInletFront.Values : (inputSignals[index].MainSignal).Values,
                                                                         microphone ? inputSignals[index].MicInletRear.Values : null,
                                                                         index);
                // The first input for a key creates its list and later ones append, keeping input
                // order inside the group so index k of the simulation result matches list entry k.
                if (!inputSpectrums.ContainsKey(key))
                {
                    inputSpectrums.Add(key, new List<Tuple<PhaseSpectrum, PhaseSpectrum, int>>());
                }
                inputSpectrums[key].Add(value);
            }
            return false;
        }

        /// <summary>
        /// Simulates the tinnitus curves for the given program.
        /// </summary>
        /// <param name="sessionData">SessionData</param>
        /// <param name="inputSignal">Input signal.</param>
        /// <param name="programSlot">Program to be simulated</param>
        /// <param name="side">Hearing aid side</param>
        /// <returns>The output signals. </returns>
        public HearingInstrumentOutputSignal SimulateTinnitus(SessionData sessionData, HearingInstrumentInputSignal inputSignal, StrictSide side, ProgramSlot programSlot)
        {
            // Prefers the front inlet, then the rear, then the main signal; it is evaluated inside
            // the try below, so if all three are null the resulting exception is logged and null
            // returned.
            Func<SimulationEnvironmentType> getEnvironmentType = () =>
                {
                    SimulationEnvironmentType environmentType;
                    if (inputSignal.MicInletFront != null)
                    {
                        environmentType = inputSignal.MicInletFront.EnvironmentType;
                    }
                    else if (inputSignal.MicInletRear != null)
                    {
                        environmentType = inputSignal.MicInletRear.EnvironmentType;
                    }
                    else
                    {
                        environmentType = inputSignal.MainSignal.EnvironmentType;
                    }
                    return environmentType;
                };
            var logging = this.Log();
            HearingInstrumentOutputSignal halResponse = null;
            // Converted before the try, so a conversion failure propagates to the caller.
            var halProgram = Utils.ToHalProgram(programSlot, sessionData.FittingControlState);
            using (logging.CreatePerformanceSensor("DeviceSimulationManagerFacade.SimulateTinnitus", "Simulate Tinnitus"))
            {
                try
                {
                    DeviceData halData = transformationEngine.ExportDeviceData(sessionData.ToExportDeviceDataParameters(side));
                    if (halData == null)
                    {
                        logging.Error("Invalid side: {0}", side);
                    }
                    else
                    {
                        // Tinnitus simulation takes no input spectrum; the standard specification
                        // frequencies define the grid, and the input signal only supplies the
                        // environment type and the back-reference.
                        double[] frequencies = AudiologicalConstants.StandardSpecificationFrequencies;

                        // This result is not passed through the -100 clamp used for acoustic and
                        // telecoil results.
                        SpectrumWithUnit responseSpectrum = deviceSimulationManager.SimulateTinnitus(frequencies, halProgram, halData);

                        halResponse = new HearingInstrumentOutputSignal
                                      {
                                          Name = OutputSignalName,
                                          EnvironmentType = getEnvironmentType(),
                                          Unit = responseSpectrum.Unit.ToAcousticalUnit(),
                                          Values = new PhaseSpectrum(new Spectrum { Frequencies = responseSpectrum.Frequencies, Values = responseSpectrum.Values }),
                                          InputSignal = inputSignal
                                      };
                    }
                }
                catch (Exception exception)
                {
                    logging.Error("Simulate Tinnitus threw an exception", exception);
                    // Any failure, including a null response spectrum, yields null for the caller.
                    halResponse = null;
                }
            }
            return halResponse;
        }

        /// <summary>
        /// Simulates the tinnitus curves for the given programs.
        /// </summary>
        /// <param name="sessionData">SessionData</param>
        /// <param name="inputSignals">Array of input signals.</param>
        /// <param name="programs">ProgramSlots to be simulated</param>
        /// <param name="side">Hearing aid side</param>
        /// <returns>The output signals. </returns>
        public HearingInstrumentOutputSignal[] SimulateTinnitusForPrograms(SessionData sessionData, HearingInstrumentInputSignal[] inputSignals, StrictSide side, ProgramSlot[] programs)
        {
            // Same front, rear, main preference as SimulateTinnitus but per index; the index is a
            // program index, so inputSignals needs at least as many entries as programs, otherwise
            // the exception is caught and null returned.
            Func<int, SimulationEnvironmentType> getEnvironmentType = (index) =>
            {
                SimulationEnvironmentType environmentType;
                var inputSignal = inputSignals[index];
                if (inputSignal.MicInletFront != null)
                {
                    environmentType = inputSignal.MicInletFront.EnvironmentType;
                }
                else if (inputSignal.MicInletRear != null)
                {
                    environmentType = inputSignal.MicInletRear.EnvironmentType;
                }
                else
                {
                    environmentType = inputSignal.MainSignal.EnvironmentType;
                }
                return environmentType;
            };
            var logging = this.Log();
            // Stays null when the side is invalid or any step fails, so callers get either a full
            // array or null.
            HearingInstrumentOutputSignal[] halResponses = null;
            using (logging.CreatePerformanceSensor("DeviceSimulationManagerFacade.SimulateTinnitusForPrograms", "Simulate Tinnitus"))
            {
                try
                {
                    DeviceData halData = transformationEngine.ExportDeviceData(sessionData.ToExportDeviceDataParameters(side));
                    if (halData == null)
                    {
                        logging.Error("Invalid side: {0}", side);
                    }
                    else
                    {
                        double[] frequencies = AudiologicalConstants.StandardSpecificationFrequencies;

                        // A null programs array throws here and ends in the catch with a null
                        // result.
                        int programCount = programs.Length;
                        var programList = new string[programCount];
                        for (int i = 0; i < programCount; i++)
                        {
                            // Each slot is converted with the same fitting control state;
                            // programList[i] corresponds to programs[i].
                            programList[i] = programs[i].ToHalProgram(sessionData.FittingControlState);
                        }

                        // One call covers all programs; response i is read as the result for
                        // program i and paired with input i.
                        var responseSpectrums = deviceSimulationManager.SimulateTinnitusForSelectedPrograms(frequencies, programList, halData);

                        halResponses = new HearingInstrumentOutputSignal[programCount];
                        for (int index = 0; index < programCount; index++)
                        {
                            halResponses[index] = new HearingInstrumentOutputSignal
                            {
                                Name = OutputSignalName,
                                EnvironmentType = getEnvironmentType(index),
                                Unit = responseSpectrums[index].Unit.ToAcousticalUnit(),
                                Values = new PhaseSpectrum(new PhaseSpectrum(new Spectrum { Frequencies = responseSpectrums[index].Frequencies, Values = responseSpectrums[index].Values })),
                                InputSignal = inputSignals[index]
                            };
                        }
                    }
                }
                catch (Exception exception)
                {
                    logging.Error("Simulate Tinnitus threw an exception", exception);
                    halResponses = null;
                }
            }
            return halResponses;
        }

        /// <summary>
        /// Simulate incremental gain for hearing aid when facing zero acoustic input signal levels.
        /// </summary>
        /// <param name="sessionData">SessionData</param>
        /// <param name="inputSignal">Input signal.</param>
        /// <param name="programSlot">Program to be simulated</param>
        /// <param name="side">The involved strict side</param>
        /// <returns>The output signal.</returns>
        public HearingInstrumentOutputSignal SimulateInSituLowerBounds(SessionData sessionData, HearingInstrumentInputSignal inputSignal, StrictSide side, ProgramSlot programSlot)
        {
            var logging = this.Log();
            HearingInstrumentOutputSignal halResponse = null;
            var halProgram = Utils.ToHalProgram(programSlot, sessionData.FittingControlState);
            using (logging.CreatePerformanceSensor("DeviceSimulationManagerFacade.SimulateInSituLowerBounds", "Simulate InSitu Lower Bounds"))
            {
                try
                {
                    DeviceData halData = transformationEngine.ExportDeviceData(sessionData.ToExportDeviceDataParameters(side));
                    if (halData == null)
                    {
                        logging.Error("Invalid side: {0}", side);
                    }
                    else
                    {
                        double[] frequencies = AudiologicalConstants.StandardSpecificationFrequencies;

                        // Only the first returned spectrum is used; an empty result makes First
                        // throw InvalidOperationException, which the catch turns into null.
                        SpectrumWithUnit responseSpectrum = deviceSimulationManager.SimulateZeroAcousticInputs(frequencies, halProgram, halData).First();

                        // The environment type is fixed regardless of which inlets the input
                        // signal carries.
                        halResponse = new HearingInstrumentOutputSignal()
                        {
                            Name = OutputSignalName,
                            EnvironmentType = SimulationEnvironmentType.MicrophoneInletToHAReceiver, // Search: __IGAlgoMethodFix_199
                            Unit = responseSpectrum.Unit.ToAcousticalUnit(),
                            Values = new PhaseSpectrum(new Spectrum { Frequencies = responseSpectrum.Frequencies, Values = responseSpectrum.Values }),
                            InputSignal = inputSignal
                        };
                    }
                }
                catch (Exception exception)
                {
                    logging.Error("Simulate InSitu Lower Bounds threw an exception", exception);
                    halResponse = null;
                }
            }
            return halResponse;
        }

        /// <summary>
        /// Pairs each front inlet spectrum with the rear inlet at the same index, sends all pairs
        /// in one acoustic simulation call and clamps the result.
        /// </summary>
        private SpectrumWithUnit[] SimulateWithMicInletSignals(PhaseSpectrum[] micInletFront, PhaseSpectrum[] micInletRear, SpectrumSignalType halSignalType, string halProgram, DeviceData halData)
        {
            // Zip would silently drop an unmatched tail, so unequal lengths are rejected up front;
            // from SimulateCurves the arrays come from the same list and match.
            if (micInletFront.Length != micInletRear.Length)
            {
                throw new ArgumentException("Not the same size of front and rear inlet arrays");
            }
            // Values become the magnitude and Phases the phase of each polar spectrum, with
            // frequencies taken per inlet.
            Inlets[] halInput = micInletFront.Zip(micInletRear, (psF, psR) => new Inlets()
            {
                Front = new PolarSpectrum()
                {
                    Frequencies = psF.Frequencies,
                    Magnitude = psF.Values,
                    Phase = psF.Phases
                },
                Rear = new PolarSpectrum()
                {
                    Frequencies = psR.Frequencies,
                    Magnitude = psR.Values,
                    Phase = psR.Phases
                }

            }).ToArray();

            // Sensor data is built only when a logger exists and the sensor is enabled, so nothing
            // is allocated otherwise; Spectrums stays null because the inlets carry the data.
            if (Logging != null && this.Log().IsSensorEnabled(SensorName))
            {
                var sensorData = new DeviceSimulationManagerSensorData()
                {
                    Spectrums = null,
                    MicFrontInlets = micInletFront,
                    MicRearInlets = micInletRear,
                    SignalType = halSignalType,
                    Program = halProgram,
                    DeviceData = halData
                };

                DumpSensorData(sensorData);
            }

            SpectrumWithUnit[] halResult;
            // Nested inside the caller's sensor of the same name, timing just the device call and
            // the clamp.
            using (this.Log().CreatePerformanceSensor("DeviceSimulationManagerFacade.Simulate", " HAL Simulate"))
            {
                halResult = deviceSimulationManager.SimulateAcousticInputs(halInput, halSignalType, halProgram, halData); // Search: __IGAlgoMethodFix_02
                ValidateHalOutput(halResult);
            }

            return halResult;
        }

        /// <summary>
        /// Sends each spectrum as a two-element array of frequencies and values, dropping phases,
        /// in one telecoil simulation call, then clamps the result.
        /// </summary>
        private SpectrumWithUnit[] SimulateWithTelecoilInputSignals(PhaseSpectrum[] telecoilInputs, SpectrumSignalType halSignalType, string halProgram, DeviceData halData)
        {
            if (Logging != null && this.Log().IsSensorEnabled(SensorName))
            {
                var sensorData = new DeviceSimulationManagerSensorData()
                {
                    Spectrums = telecoilInputs.Select(s => new Spectrum()
                    {
                        Frequencies = s.Frequencies,
                        Values = s.Values
                    }).ToArray(),
                    MicFrontInlets = null,
                    MicRearInlets = null,
                    SignalType = halSignalType,
                    Program = halProgram,
                    DeviceData = halData
                };

                DumpSensorData(sensorData);
            }

            SpectrumWithUnit[] halResult;
            using (this.Log().CreatePerformanceSensor("DeviceSimulationManagerFacade.Simulate", " HAL Simulate"))
            {
                // Example: three input spectra become a 3 by 2 jagged array where row i holds
                // spectrum i's frequencies, then its values.
                halResult = deviceSimulationManager.SimulateTelecoil(telecoilInputs.Select(s => new double[][]
                {
                    s.Frequencies, s.Values
                }).ToArray(), halSignalType, halProgram, halData); // Search: __IGAlgoMethodFix_27

                ValidateHalOutput(halResult);
            }

            return halResult;
        }

        /// <summary>
        /// Clamps in place: any value below -100 in the returned spectra is set to -100, so callers
        /// see the modified arrays; a null array or null entries are skipped. Example: values
        /// [-120, -50, -101] become [-100, -50, -100].
        /// </summary>
        private void ValidateHalOutput(SpectrumWithUnit[] halResponses)
        {
            if (halResponses == null)
            {
                return;
            }
            var hasError = false;
            foreach (SpectrumWithUnit t in halResponses)
            {
                if (t?.Values != null)
                {
                    for(var j = 0; j< t.Values.Length; j++)
                    {
                        if (t.Values[j] < -100) // Search: __IGAlgoMethodFix_29
                        {
                            t.Values[j] = -100; // Search: __IGAlgoMethodFix_29
                            hasError = true;
                        } 
                    }
                }
            }
            // One warning per call, however many values were clamped.
            if (hasError)
            {
                this.Log().Warn("HAL DeviceSimulationManager produced strange data (smaller than {0} db 711 SPL output)", -100.0);//Search: __IGAlgoMethodFix_26
            }
        }

        /// <summary>
        /// Five ICS stimulus types map to Inter, every other stimulus type to Intra.
        /// </summary>
        private static SpectrumSignalType ConvertSignalType(StimuliType blType)
        {
            if (blType.Equals(StimuliType.Ics162) || blType.Equals(StimuliType.Ics210) ||
                blType.Equals(StimuliType.Ics180) || blType.Equals(StimuliType.Ics270) || blType.Equals(StimuliType.Ics243))
            {
                return SpectrumSignalType.Inter;
            }
            return SpectrumSignalType.Intra;
        }

        /// <summary>
        /// Repeats the logger and sensor check so the dump is skipped when sensing is off even if a
        /// caller did not check.
        /// </summary>
        private void DumpSensorData(DeviceSimulationManagerSensorData sensorData)
        {
            if (Logging != null && this.Log().IsSensorEnabled(SensorName))
            {
                this.Log().Sensor(sensorData, SensorName);
            }
        }
    }
}
