/*
 * Turns caller spectra given in dB (magnitude, with optional phase in degrees) into complex pascal
 * signals, runs them through the device simulation engine, and converts the engine's pascal
 * responses back into dB levels. Each public method follows the same order: check and map the
 * signal type, build the input signals, create an effect value provider for the program, ask
 * SimulationSetupProvider for settings blocks, simulate, then convert. The provider is created
 * before the settings are built because both the settings and the later noise-floor lookup read
 * from it. The logger is optional, and every use of it is null-guarded, so a null logger only
 * turns off scopes, sensors and timing.
 */
namespace Syrora.MpHal.DeviceSimulationManager
{
    using Syrora.MpHal.DeviceSimulationEngine;
    using Syrora.MpHal.HearingInstrumentContracts;
    using Syrora.MpHal.HearingInstrumentCore.Extensions.Spectrum;
    using Syrora.MpHal.LoggingInterface;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using LogInterface = LoggingInterface.ILogger;

    /// <summary>
    /// Holds no state of its own beyond the three injected collaborators, so concurrent calls share
    /// only the engine, the factory and the logger.
    /// </summary>
    internal class DeviceSimulationManager : IDeviceSimulationManager
    {
        private readonly IDeviceSimulationEngine deviceSimulationEngine;
        private readonly ISimulationEffectValueProviderFactory simulationEffectValueProviderFactory;
        private readonly LogInterface logger;

        /// <summary>
        /// No argument is null-checked; the engine and the factory are dereferenced on every call,
        /// but the logger may be null.
        /// </summary>
        public DeviceSimulationManager(
            IDeviceSimulationEngine deviceSimulationEngine,
            ISimulationEffectValueProviderFactory simulationEffectValueProviderFactory,
            LoggingInterface.ILogger<DeviceSimulationManager> logger)
        {
            this.deviceSimulationEngine = deviceSimulationEngine;
            this.simulationEffectValueProviderFactory = simulationEffectValueProviderFactory;
            this.logger = logger;
        }

        /// <summary>
        /// Only the front channel of each inlet is simulated. The result has one spectrum for each
        /// response the engine returns, using the noise-floor-clamped conversion.
        /// </summary>
        public SpectrumWithUnit[] SimulateAcousticInputs(
            Inlets[] inlets,
            SpectrumSignalType signalType,
            string program,
            DeviceData deviceData)
        {
            using var _ = logger?.SetScopedContext(new LoggingScope("IDeviceSimulationManager.SimulateAcousticInputs"));

            if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateAcousticInputs.InputInlets"))
            {
                logger.Sensor(inlets, "SimulationManager.SimulateAcousticInputs.InputInlets");
            }

            // Any SpectrumSignalType other than Level or Coefficient throws here, before any
            // signal is built or the engine is called.
            var engineSignalType = signalType switch
            {
                SpectrumSignalType.Level => SignalType.Level,
                SpectrumSignalType.Coefficient => SignalType.Coefficient,
                _ => throw new NotSupportedException($"SignalType: {signalType} not supported"),
            };

            // Each inlet becomes one dual-channel signal whose Rear is null, so whatever the inlet
            // carries besides Front is ignored.
            var signals = inlets.Select(
                i => ConvertSignalToFrontChannelInPascal(i, engineSignalType)).ToArray();

            // Throws if the production registers lack the expected unit or properties, or hold
            // them more than once, because GetAamWeight uses Single.
            var aamWeight = GetAamWeight(deviceData.ProdRegs);

            // Declared with using var, so this timing sensor stays open until the method returns
            // and covers the nested sensors below.
            using var ___ = logger?.CreatePerformanceSensor("SimulationManagerSensor");

            ISimulationEffectValueProvider simulationEffectValueProvider;
            using (logger?.CreatePerformanceSensor("DataPopulationSensor"))
                {
                    // The provider is bound to this one program; the same instance feeds both the
                    // settings blocks and the response conversion.
                    simulationEffectValueProvider = this.simulationEffectValueProviderFactory.CreateForSpecificProgram(deviceData, program);
                }

                List<Settings> settingsBlocks;
                using (logger?.CreatePerformanceSensor("SettingsBlockSensor"))
                {
                    settingsBlocks =
                        SimulationSetupProvider.GetSimulateAcousticInputsBlockSettings(deviceData.HipcConfiguration, aamWeight, simulationEffectValueProvider);
                }

                Response[] responses;
                SpectrumWithUnit[] result;
                using (logger?.CreatePerformanceSensor("SimulationEngineSensor"))
                {
                    // The list is copied to an array once, so the settings that are logged and the
                    // settings that are simulated are the same array.
                    var settings = settingsBlocks.ToArray();
                    if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateAcousticInputs.Settings"))
                    {
                        logger.Sensor(new SettingsContainer(settings), "SimulationManager.SimulateAcousticInputs.Settings");
                    }

                    responses = this.deviceSimulationEngine.Simulate(signals, settings);
                }

                result =
                        ConvertResponsesToPressureLevels(simulationEffectValueProvider, deviceData.HipcConfiguration, responses);

                if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateAcousticInputs.ReturnSpectrums"))
                {
                    logger.Sensor(result, "SimulationManager.SimulateAcousticInputs.ReturnSpectrums");
                }

                return result;
        }

        /// <summary>
        /// Unlike the acoustic path, this method computes no AAM weight, opens no performance
        /// sensors and builds one fixed input rather than one per caller spectrum.
        /// </summary>
        public SpectrumWithUnit[] SimulateZeroAcousticInputs(
            double[] frequencies,
            string program,
            DeviceData deviceData)
        {
            using var _ = logger?.SetScopedContext(new LoggingScope("IDeviceSimulationManager.SimulateZeroAcousticInputs"));

            // The values are literal 0.0, one per frequency, passed as a double vector without any
            // dB-to-pascal conversion; an empty frequency array gives an empty signal.
            var signals = new[]
            {
                new SingleChannelDoubleVectorSignal
                {
                    Frequencies = frequencies,
                    SignalType = SignalType.Level,
                    Values = Enumerable.Repeat(0.0, frequencies.Length).ToArray(),
                },
            };
            var simulationEffectValueProvider = this.simulationEffectValueProviderFactory.CreateForSpecificProgram(deviceData, program);
            var settingsBlocks =
                SimulationSetupProvider.GetSimulateZeroAcousticInputsBlockSettings(deviceData.HipcConfiguration, simulationEffectValueProvider);
            var settings = settingsBlocks.ToArray();
            if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateZeroAcousticInputs.Settings"))
            {
                logger.Sensor(new SettingsContainer(settings), "SimulationManager.SimulateZeroAcousticInputs.Settings");
            }

            var responses = this.deviceSimulationEngine.Simulate(signals, settings);

            var result =
                ConvertResponsesToPressureLevels(simulationEffectValueProvider, deviceData.HipcConfiguration, responses);

            if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateZeroAcousticInputs.ReturnSpectrums"))
            {
                logger.Sensor(result, "SimulationManager.SimulateZeroAcousticInputs.ReturnSpectrums");
            }

            return result;
        }

        /// <summary>
        /// Each telecoil input is a jagged array in which index 0 holds frequencies and index 1
        /// holds dB SPL magnitudes; any phase is dropped.
        /// </summary>
        public SpectrumWithUnit[] SimulateTelecoil(
            double[][][] telecoilInputs,
            SpectrumSignalType signalType,
            string program,
            DeviceData deviceData)
        {
            using var _ = logger?.SetScopedContext(new LoggingScope("IDeviceSimulationManager.SimulateTelecoil"));

            if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateTelecoil.TelecoilInputs"))
            {
                logger.Sensor(telecoilInputs, "SimulationManager.SimulateTelecoil.TelecoilInputs");
            }

            var engineSignalType = signalType switch
            {
                SpectrumSignalType.Level => SignalType.Level,
                SpectrumSignalType.Coefficient => SignalType.Coefficient,
                _ => throw new NotSupportedException($"SignalType: {signalType} not supported"),
            };

            // One complex signal per input; s[1] must be at least as long as s[0], otherwise the
            // conversion throws IndexOutOfRangeException.
            var signals = telecoilInputs.Select(
                s => new SingleChannelComplexVectorSignal
                {
                    Frequencies = s[0],
                    SignalType = engineSignalType,
                    Values = ConvertToComplexInPascal(s),
                }).ToArray();

            var aamWeight = GetAamWeight(deviceData.ProdRegs);

            using var ___ = logger?.CreatePerformanceSensor("SimulationManagerSensor");

            ISimulationEffectValueProvider simulationEffectValueProvider;
            using (logger?.CreatePerformanceSensor("DataPopulationSensor"))
                {
                    simulationEffectValueProvider = this.simulationEffectValueProviderFactory.CreateForSpecificProgram(deviceData, program);
                }

                List<Settings> settingsBlocks;
                using (logger?.CreatePerformanceSensor("SettingsBlockSensor"))
                {
                    settingsBlocks =
                        SimulationSetupProvider.GetSimulateTelecoilBlockSettings(deviceData.HipcConfiguration, aamWeight, simulationEffectValueProvider);
                }

                Response[] responses;
                SpectrumWithUnit[] result;
                using (logger?.CreatePerformanceSensor("SimulationEngineSensor"))
                {
                    var settings = settingsBlocks.ToArray();
                    if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateTelecoil.Settings"))
                    {
                        logger.Sensor(new SettingsContainer(settings), "SimulationManager.SimulateTelecoil.Settings");
                    }

                    responses = this.deviceSimulationEngine.Simulate(signals, settings);
                }

                result =
                        ConvertResponsesToPressureLevels(simulationEffectValueProvider, deviceData.HipcConfiguration, responses);

                if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateTelecoil.ReturnSpectrums"))
                {
                    logger.Sensor(result, "SimulationManager.SimulateTelecoil.ReturnSpectrums");
                }

                return result;
        }

        /// <summary>
        /// Feeds a flat -60 dB SPL input through DSP-only settings and returns a two-row array: row
        /// 0 is the caller's frequencies, row 1 is the output level plus 60, which is the gain in
        /// dB. Output is always in dB SPL, whatever the device type, and no noise floor is applied.
        /// </summary>
        public double[][] SimulateSoftGain(
            double[] frequencies,
            string program,
            DeviceData deviceData)
        {
            using var _ = logger?.SetScopedContext(new LoggingScope("IDeviceSimulationManager.SimulateSoftGain"));

            // -60 dB SPL is 10^(-3) * 2e-5 = 2e-8 Pa, a real value with zero phase, repeated for
            // each frequency.
            var values = Enumerable.Repeat(FromDbSplToPascalComplex(-60), frequencies.Length).ToArray();
            Signal floatGainSignal = new SingleChannelComplexVectorSignal
            {
                Frequencies = frequencies,
                SignalType = SignalType.Level,
                Values = values,
            };
            var signals = new[]
            {
                floatGainSignal,
            };
            var aamWeight = GetAamWeight(deviceData.ProdRegs);
            var simulationEffectValueProvider = this.simulationEffectValueProviderFactory.CreateForSpecificProgram(deviceData, program);
            // These settings depend only on the AAM weight and the provider, not on
            // HipcConfiguration.
            var settings =
                SimulationSetupProvider.GetSettingsToSimulateDspOnlyFixedDirGain(
                    aamWeight,
                    simulationEffectValueProvider).ToArray();
            if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateSoftGain.Settings"))
            {
                logger.Sensor(new SettingsContainer(settings), "SimulationManager.SimulateSoftGain.Settings");
            }

            var responses = this.deviceSimulationEngine.Simulate(signals, settings);
            // Only the first response is read, and its signal must be a
            // SingleChannelDoubleVectorSignal or the cast throws. For example, an output of 2e-6
            // Pa gives 20*log10(2e-6*5e4) = -20 dB SPL, and -20 - (-60) = 40 dB of gain.
            var outputValues = ((SingleChannelDoubleVectorSignal)responses[0]
                       .Signal).Values
                .Select(
                    valueInPascal =>
                        PascalToPressureLevel(valueInPascal, OutputSignalUnit.dBSPL) - -60)
                .ToArray();

            var result = new[]
            {
                frequencies,
                outputValues,
            };
            if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateSoftGain.ReturnSpectrum"))
            {
                logger.Sensor(result, "SimulationManager.SimulateSoftGain.ReturnSpectrum");
            }

            return result;
        }

        /// <summary>
        /// Simulates with a coefficient-type EmptySignal, so the result reflects the tinnitus gain
        /// blocks alone. Only the first converted response is returned.
        /// </summary>
        public SpectrumWithUnit SimulateTinnitus(double[] frequencies, string program, DeviceData deviceData)
        {
            using var _ = logger?.SetScopedContext(new LoggingScope("IDeviceSimulationManager.SimulateTinnitus"));

            var simulationEffectValueProvider = this.simulationEffectValueProviderFactory.CreateForSpecificProgram(deviceData, program);
            var signals = new Signal[]
            {
                new EmptySignal
                {
                    Frequencies = frequencies,
                    SignalType = SignalType.Coefficient,
                },
            };
            var settingsBlock =
                SimulationSetupProvider.GetSimulateTinnitusGainBlockSettings(deviceData.HipcConfiguration, simulationEffectValueProvider);

            var settings = settingsBlock.ToArray();
            if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateTinnitus.Settings"))
            {
                logger.Sensor(new SettingsContainer(settings), "SimulationManager.SimulateTinnitus.Settings");
            }

            var responses = this.deviceSimulationEngine.Simulate(signals, settings);

            // Passing false skips the measurement noise floor, so low tinnitus levels are not
            // lifted to the floor.
            var result =
                ConvertResponsesToPressureLevels(simulationEffectValueProvider, deviceData.HipcConfiguration, responses, false);

            if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateTinnitus.ReturnSpectrum"))
            {
                logger.Sensor(result[0], "SimulationManager.SimulateTinnitus.ReturnSpectrum");
            }

            return result[0];
        }

        /// <summary>
        /// One provider is created for the whole device and re-scoped to each program in turn, so
        /// results[i] always corresponds to programs[i]. An empty programs array returns an empty
        /// array without calling the engine.
        /// </summary>
        public SpectrumWithUnit[] SimulateTinnitusForSelectedPrograms(
            double[] frequencies,
            string[] programs,
            DeviceData deviceData)
        {
            using var _ = logger?.SetScopedContext(new LoggingScope("IDeviceSimulationManager.SimulateTinnitusForSelectedPrograms"));

            var simulationEffectValueProvider = this.simulationEffectValueProviderFactory.Create(deviceData);
            var signals = new Signal[1];
            var results = new SpectrumWithUnit[programs.Length];

            for (var i = 0; i < programs.Length; ++i)
            {
                // Must run before the settings blocks are built, because
                // GetSimulateTinnitusGainBlockSettings reads the provider's current scope.
                simulationEffectValueProvider.SetScopeSelection(programs[i]);

                // The single-slot signals array is reused across iterations, and its element is
                // replaced with a fresh EmptySignal on each pass.
                signals[0] = new EmptySignal
                {
                    Frequencies = frequencies,
                    SignalType = SignalType.Coefficient,
                };

                var settingsBlock =
                    SimulationSetupProvider.GetSimulateTinnitusGainBlockSettings(deviceData.HipcConfiguration, simulationEffectValueProvider);

                var settings =
                    settingsBlock.ToArray();
                if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateTinnitusForSelectedPrograms.Settings"))
                {
                    logger.Sensor(new SettingsContainer(settings), "SimulationManager.SimulateTinnitusForSelectedPrograms.Settings");
                }

                var responses = this.deviceSimulationEngine.Simulate(signals, settings);

                var result =
                    ConvertResponsesToPressureLevels(simulationEffectValueProvider, deviceData.HipcConfiguration, responses, false);

                if (logger != null && logger.IsSensorEnabled("SimulationManager.SimulateTinnitusForSelectedPrograms.ReturnSpectrum"))
                {
                    logger.Sensor(result[0], "SimulationManager.SimulateTinnitusForSelectedPrograms.ReturnSpectrum");
                }

                results[i] = result[0];
            }

            return results;
        }

        /// <summary>
        /// Only inlets.Front is read. The frequencies are shared with the front spectrum rather
        /// than copied, and the rear channel is left null.
        /// </summary>
        private static Signal ConvertSignalToFrontChannelInPascal(Inlets inlets, SignalType signalType)
        {
            var signal = ConvertToComplexInPascal(inlets.Front);

            Signal dualChannelSignal = new DualChannelComplexVectorSignal
            {
                Frequencies = inlets.Front.Frequencies,
                SignalType = signalType,
                Front = signal,
                Rear = null,
            };
            return dualChannelSignal;
        }

        /// <summary>
        /// The output length follows Frequencies, so Magnitude, and Phase when it is present, must
        /// be at least that long. A null or empty Phase gives real values with zero phase;
        /// otherwise each magnitude is paired with the phase at the same index.
        /// </summary>
        private static Complex[] ConvertToComplexInPascal(PolarSpectrum polarSpectrum)
        {
            var result = new Complex[polarSpectrum.Frequencies.Length];

            if (polarSpectrum.Phase == null || polarSpectrum.Phase.Length == 0)
            {
                for (var i = 0; i < polarSpectrum.Frequencies.Length; ++i)
                {
                    result[i] = FromDbSplToPascalComplex(polarSpectrum.Magnitude[i]);
                }
            }
            else
            {
                for (var i = 0; i < polarSpectrum.Frequencies.Length; ++i)
                {
                    result[i] = FromDbSplAndPhaseToPascalComplex(polarSpectrum.Magnitude[i], polarSpectrum.Phase[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads frequencies from spectrum[0] only to size the loop; the magnitudes come from
        /// spectrum[1].
        /// </summary>
        private static Complex[] ConvertToComplexInPascal(double[][] spectrum)
        {
            var result = new Complex[spectrum[0].Length];

            for (var i = 0; i < spectrum[0].Length; ++i)
            {
                result[i] = FromDbSplToPascalComplex(spectrum[1][i]);
            }

            return result;
        }

        /// <summary>
        /// Every response signal must be a SingleChannelDoubleVectorSignal. Each pascal value is
        /// converted with PascalToPressureLevel, where Math.Max with double.Epsilon keeps zero or
        /// negative pressure out of Log10; zero pressure therefore maps to about -6466 dB instead
        /// of negative infinity.
        /// </summary>
        private static SpectrumWithUnit[] ConvertResponsesToPressureLevels(
        ISimulationEffectValueProvider simulationEffectValueProvider,
        IReadOnlyDictionary<string, object> hipcConfiguration,
        Response[] responses,
        bool useFloor711 = true)
        {
            var outputUnit = GetOutputSignalUnit(hipcConfiguration);
            SpectrumWithUnit[] results;
            // The floor is applied only when useFloor711 is true and the transformation model
            // provides the constant for this configuration; otherwise the plain conversion below
            // is used.
            if (useFloor711 && simulationEffectValueProvider.TransformationModelProvider.TryGetConstant<object>("ASTHI.MeasurementNoiseFloor711", hipcConfiguration, out var noiseFloorConstant))
            {
                // Zip with Math.Max raises each level to at least the floor at the same frequency:
                // a level of 10 against a floor of 15 gives 15. Zip also stops at the shorter
                // sequence, so fewer floor values would shorten the result.
                var measurementNoiseFloor711 = noiseFloorConstant as double[][];
                results = responses.Select(
                                    response => new SpectrumWithUnit
                                    {
                                        Frequencies = response.Signal.Frequencies,
                                        Values = ((SingleChannelDoubleVectorSignal)response.Signal).Values.Select(
                                            v => PascalToPressureLevel(v, outputUnit)).Zip(measurementNoiseFloor711.GetValues(response.Signal.Frequencies), Math.Max).ToArray(),
                                        Unit = outputUnit,
                                    })
                                  .ToArray();
            }
            else
            {
                // Plain conversion path: same shape as the branch above, without the floor clamp.
                results = responses.Select(
                                    response => new SpectrumWithUnit
                                {
                                    Frequencies = response.Signal.Frequencies,
                                    Values = ((SingleChannelDoubleVectorSignal)response.Signal).Values.Select(
                                        value => PascalToPressureLevel(value, outputUnit)).ToArray(),
                                    Unit = outputUnit,
                                })
                                    .ToArray();
            }

            return results;
        }

        /// <summary>
        /// Returns a weight between the adaptation start and end steps. Manual mode gives 0, and
        /// reaching the end step gives 0. Otherwise the weight is (end - current) / (end - start):
        /// with start 0, end 10 and current 4, it is 6 / 10 = 0.6, and at current == start it is 1.
        /// </summary>
        private static double GetAamWeight(ProdRegs prodRegs)
        {
            var adaptationManagerGlobal = prodRegs.Units.Single(unit => unit.Name == "AdaptationManagerGlobal");

            var mode = (string)adaptationManagerGlobal.Properties.Single(prop => prop.Key == "Mode").Value;
            if (mode == "Manual")
            {
                return 0;
            }

            // The boxed values must be exactly int for the start and end steps and double for the
            // current step, or the unboxing casts throw InvalidCastException.
            var startStep = (int)adaptationManagerGlobal.Properties
                             .Single(prop => prop.Key == "StartStep").Value;
            var endStep = (int)adaptationManagerGlobal.Properties
                           .Single(prop => prop.Key == "EndStep").Value;
            var currentStep = (double)adaptationManagerGlobal.Properties
                                   .Single(prop => prop.Key == "CurrentStep").Value;

            // This check runs before the start/end comparison, so start == end == current returns
            // 0 instead of throwing.
            if (currentStep == endStep)
            {
                return 0;
            }

            // With start == end, the divisor would be zero; that case falls through to the
            // exception below.
            if (startStep != endStep)
            {
                var wAAM = (endStep - currentStep) / (endStep - startStep);
                return wAAM;
            }

            throw new DivideByZeroException("StartStep and StopStep must not be equal");
        }

        /// <summary>
        /// Inverse of the dB SPL branch of PascalToPressureLevel. For example, 94 dB gives 10^4.7 *
        /// 2e-5 ≈ 1.0024 Pa as a real number with a zero imaginary part.
        /// </summary>
        private static Complex FromDbSplToPascalComplex(double dbValue)
        {
            // 0 dBSPL = 2e-5 Pa
            var value = Math.Pow(10, dbValue / 20) * 2e-5;
            return new Complex(value, 0);
        }

        /// <summary>
        /// Same magnitude scaling as FromDbSplToPascalComplex, but the phase is taken in degrees.
        /// For example, 90 degrees becomes π/2, giving a purely imaginary value.
        /// </summary>
        private static Complex FromDbSplAndPhaseToPascalComplex(double magnitude, double phase)
        {
            // 0 dBSPL = 2e-5 Pa
            var value = Math.Pow(10, magnitude / 20) * 2e-5;

            // Convert to radian
            var phaseInRad = phase * Math.PI / 180;
            return Complex.FromPolarCoordinates(value, phaseInRad);
        }

        /// <summary>
        /// Conversion logic for magnitude.  The equation is represented by:
        /// Pressuere_level(dBSPL) = 20 * log10(Pressuere_(Pa)) + 94
        /// </summary>
        private static double PascalToPressureLevel(double value, OutputSignalUnit outputUnit) =>
            outputUnit switch
            {
                OutputSignalUnit.dBSPL => 20 * Math.Log10(Math.Max(value * 5e4, double.Epsilon)),
                OutputSignalUnit.dBreV => 20 * Math.Log10(Math.Max(value * 1e6, double.Epsilon)),
                _ => throw new NotSupportedException($"Unsupported OutputSignalUnit: {outputUnit}"),
            };

        /// <summary>
        /// Reads the device type from the configuration; a missing key leaves hearingDeviceType
        /// null, which falls through to dB SPL.
        /// </summary>
        private static OutputSignalUnit GetOutputSignalUnit(IReadOnlyDictionary<string, object> hipcConfiguration)
        {
            // Unit is dependent on HearingDeviceType:
            // BAHS is dBreV, all other types are dB SPL
            hipcConfiguration.TryGetValue("HIPC.HearingDeviceType", out var hearingDeviceType);
            // Compares the value's string form exactly, so any other value, or a differently cased
            // one, selects dB SPL. The dBreV branch of PascalToPressureLevel scales by 1e6, that
            // is, relative to 1e-6.
            var outputUnit = hearingDeviceType?.ToString() == "HIPC.HearingDeviceType.BAHS"
                                 ? OutputSignalUnit.dBreV
                                 : OutputSignalUnit.dBSPL;
            return outputUnit;
        }
    }
}
