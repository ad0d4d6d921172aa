/*
 * Turns hearing-instrument simulation requests into calls on acoustical models and collects the
 * per-signal results into arrays. Each internal method first checks its arguments with the private
 * Assert helpers. It then picks the frequency grid for the call from the first input, gain or
 * output array, or from the transfer-function helper when no array supplies one. With that grid it
 * asks the factory for a model of the given environment and patient. Finally it loops over the
 * signal arrays, index by index, and lets the model compute or convert each entry. Apart from the
 * two injected collaborators no state is kept, so every call builds its models afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
// using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation.Calculators;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Stateless apart from the two collaborators handed in through the importing constructor; the
    /// signal arrays passed to a method are only read by it, and each call returns newly built
    /// result arrays.
    /// </summary>
    [Export(typeof(AcousticalModelFacade), IsSingleton = false)]
    class AcousticalModelFacade
    {
        #region Fields

        /// <summary>
        /// Builds a fresh IAcousticalModel for every call from environment, patient and frequency
        /// grid; no model is cached between calls.
        /// </summary>
        private readonly AcousticalModelFactory factory;
        /// <summary>
        /// Used only to supply the instrument's standard frequency grid when none of the passed
        /// arrays can provide one.
        /// </summary>
        private readonly AcousticalTransferFunctionHelper transferFunctionHelper;

        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public AcousticalModelFacade(AcousticalModelFactory factory, AcousticalTransferFunctionHelper transferFunctionHelper)
        {
            this.factory = factory;
            this.transferFunctionHelper = transferFunctionHelper;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Overload keyed on an output signal name: returns one hearing-instrument input signal per
        /// entry of inputSignals, or null when the model reports no dependency on
        /// hearing-instrument output signals for that name. Callers must therefore handle a null
        /// result, not an empty array.
        /// </summary>
        internal HearingInstrumentInputSignal[] CalculateHIInputSignal(
            SimulationEnvironment env,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals,
            AcousticalSignalName usedForOutputSignal)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);
            AssertInputSignals(inputSignals);

            // The model's grid is taken from the first input signal's active source, so all input
            // signals are expected to share that grid.
            IAcousticalModel acousticalModel = factory.CreateModel(
                env,
                clinicalPatient,
                inputSignals[0].GetActiveInputSource().Values.Frequencies);

            if (acousticalModel.DependsOnHiOutputSignals(usedForOutputSignal))
            {
                return CalculateHIInputSignal_Private(inputSignals, acousticalModel);
            }

            return null;
        }

        /// <summary>
        /// Same flow as the overload above, but the dependency test is made for a transfer-function
        /// (gain) name instead of a signal name.
        /// </summary>
        internal HearingInstrumentInputSignal[] CalculateHIInputSignal(
            SimulationEnvironment env,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals,
            AcousticalTransferFunctionName usedForGain)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);
            AssertInputSignals(inputSignals);

            IAcousticalModel acousticalModel = factory.CreateModel(
                env,
                clinicalPatient,
                inputSignals[0].GetActiveInputSource().Values.Frequencies);

            if (acousticalModel.DependsOnHiOutputSignals(usedForGain))
            {
                return CalculateHIInputSignal_Private(inputSignals, acousticalModel);
            }

            return null;
        }

        /// <summary>
        /// Computes the named output for each input signal, in the same order. hiOutputSignals is
        /// optional; when it is given it is read at the same index as inputSignals, so it must be
        /// at least as long as inputSignals.
        /// </summary>
        internal AcousticalSignal[] CalculateOutput(
            SimulationEnvironment env,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals,
            HearingInstrumentOutputSignal[] hiOutputSignals,
            AcousticalSignalName outputName)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);
            AssertInputSignals(inputSignals);

            IAcousticalModel acousticalModel = factory.CreateModel(
                env,
                clinicalPatient,
                inputSignals[0].GetActiveInputSource().Values.Frequencies);

            var outputSignals = new List<AcousticalSignal>();
            for (int i = 0; i < inputSignals.Length; i++)
            {
                var inputSignal = inputSignals[i];
                // The null-conditional index passes null to the model when no hearing-instrument
                // output signals were supplied, instead of throwing.
                var hiinputSignal = hiOutputSignals?[i];
                AcousticalSignal outputSignal = acousticalModel.CalculateOutput(inputSignal, hiinputSignal, outputName);
                outputSignals.Add(outputSignal);
            }

            return outputSignals.ToArray();
        }

        /// <summary>
        /// Unlike the other calculators, inputSignals is optional here; it only decides the grid
        /// and how many gains are produced.
        /// </summary>
        internal AcousticalTransferFunction[] CalculateGain(
            SimulationEnvironment env,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals,
            HearingInstrumentOutputSignal[] hiOutputSignals,
            AcousticalTransferFunctionName gainName)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);

            // Grid priority is the first input signal's active source, then the first
            // hearing-instrument output signal, then the instrument's standard frequencies looked
            // up by InstrumentKey.
            double[] standardFrequencies;
            if (inputSignals != null && inputSignals.Length > 0)
            {
                standardFrequencies = inputSignals[0].GetActiveInputSource().Values.Frequencies;
            }
            else if (hiOutputSignals != null && hiOutputSignals.Length > 0)
            {
                standardFrequencies = hiOutputSignals[0].Values.Frequencies;
            }
            else
            {
                standardFrequencies = transferFunctionHelper.GetStandardFrequencies(env.InstrumentKey);
            }

            IAcousticalModel acousticalModel = factory.CreateModel(
                env,
                clinicalPatient,
                standardFrequencies);

            // When inputSignals is null the loop is skipped and an empty array is returned, even
            // if hiOutputSignals or the standard grid were available for building the model.
            var outputSignals = new List<AcousticalTransferFunction>();
            if (inputSignals != null)
            {
                for (int i = 0; i < inputSignals.Length; i++)
                {
                    var inputSignal = inputSignals[i];
                    // hiOutputSignals is read at the input's index, so when it is present it must
                    // be at least as long as inputSignals.
                    var hiinputSignal = hiOutputSignals?[i];
                    AcousticalTransferFunction outputGain = acousticalModel.CalculateGain(inputSignal, hiinputSignal, gainName);
                    outputSignals.Add(outputGain);
                }
            }

            return outputSignals.ToArray();
        }

        /// <summary>
        /// Computes outputs from measured real-ear data: a reference signal, unaided curves and
        /// aided curves, any of which may be null. The first usable array sets both the frequency
        /// grid and the number of results.
        /// </summary>
        internal AcousticalSignal[] CalculateOutputMeasured(
            SimulationEnvironment env,
            ClinicalPatientData clinicalPatient,
            InputSignal[] remReference,
            AcousticalCurve[] remUnaided,
            AcousticalCurve[] remAided,
            AcousticalSignalName outputName)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);

            double[] frequencies;
            int signalsCount;
            // A reference array wins whenever its first entry is non-null, and then its active
            // source must be named Input2C; any other source name throws ArgumentException, even
            // if aided or unaided curves were also supplied.
            if (remReference != null && remReference.Any() && remReference[0] != null)
            {
                var refSignalSource = remReference[0].GetActiveInputSource();
                if (refSignalSource.Name == AcousticalSignalName.Input2C)
                {
                    signalsCount = remReference.Length;
                    // The cast is valid only because an Input2C source is an AcousticalCurve here;
                    // the grid comes from that curve.
                    frequencies = ((AcousticalCurve)refSignalSource).Values.Frequencies;
                }
                else
                {
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "CalculateOutputMeasured was called with mismatching input signal type."));
                }
            }
            else if (remAided != null && remAided.Any() && remAided[0] != null)
            {
                signalsCount = remAided.Length;
                frequencies = remAided[0].Values.Frequencies;

                if (remUnaided != null && remUnaided.Any() && remUnaided[0] != null && remUnaided[0].Values.Frequencies.Length > frequencies.Length)
                {
                    signalsCount = remUnaided.Length;
                    frequencies = remUnaided[0].Values.Frequencies;
                }
            }
            else if (remUnaided != null && remUnaided.Any() && remUnaided[0] != null)
            {
                signalsCount = remUnaided.Length;
                frequencies = remUnaided[0].Values.Frequencies;
            }
            else
            {
                // Reached when every array is null, empty or starts with null, so there is nothing
                // to size the results from.
                throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "CalculateOutputMeasured cannot be called without any signal."));
            }

            var acousticalModel = factory.CreateModel(env, clinicalPatient, frequencies);

            var outputSignals = new List<AcousticalSignal>();
            // Every non-null array is read at each index up to signalsCount, so each supplied
            // array must have at least signalsCount entries; a null array yields null for all its
            // positions.
            for (int i = 0; i < signalsCount; i++)
            {
                InputSignal refSignal = remReference?[i];
                AcousticalCurve unaidedSignal = remUnaided?[i];
                AcousticalCurve aidedSignal = remAided?[i];
                AcousticalSignal signalResult = acousticalModel.CalculateOutputMeasured(refSignal, unaidedSignal, aidedSignal, outputName);
                outputSignals.Add(signalResult);
            }

            return outputSignals.ToArray();
        }

        /// <summary>
        /// Gain counterpart of CalculateOutputMeasured with the same rules for choosing the grid
        /// and count: an Input2C reference first, then aided curves unless unaided ones have more
        /// frequencies, then unaided curves, otherwise InvalidOperationException.
        /// </summary>
        internal AcousticalTransferFunction[] CalculateGainMeasured(
            SimulationEnvironment env,
            ClinicalPatientData clinicalPatient,
            InputSignal[] remReference,
            AcousticalCurve[] remUnaided,
            AcousticalCurve[] remAided,
            AcousticalTransferFunctionName gainName)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);

            double[] frequencies;
            int signalsCount;
            // A non-Input2C reference throws here and does not fall back to the aided or unaided
            // curves.
            if (remReference != null && remReference.Any() && remReference[0] != null)
            {
                var refSignalSource = remReference[0].GetActiveInputSource();
                if (refSignalSource.Name == AcousticalSignalName.Input2C)
                {
                    signalsCount = remReference.Length;
                    frequencies = ((AcousticalCurve)refSignalSource).Values.Frequencies;
                }
                else
                {
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "CalculateGainMeasured was called with mismatching input signal type."));
                }
            }
            else if (remAided != null && remAided.Any() && remAided[0] != null)
            {
                signalsCount = remAided.Length;
                frequencies = remAided[0].Values.Frequencies;

                // Finer grid wins: the unaided curves replace the aided ones only when they hold
                // strictly more frequencies, so with equal counts the aided array stays in charge.
                if (remUnaided != null && remUnaided.Any() && remUnaided[0] != null && remUnaided[0].Values.Frequencies.Length > frequencies.Length)
                {
                    signalsCount = remUnaided.Length;
                    frequencies = remUnaided[0].Values.Frequencies;
                }
            }
            else if (remUnaided != null && remUnaided.Any() && remUnaided[0] != null)
            {
                signalsCount = remUnaided.Length;
                frequencies = remUnaided[0].Values.Frequencies;
            }
            else
            {
                throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "CalculateGainMeasured cannot be called without any signal."));
            }

            var acousticalModel = factory.CreateModel(env, clinicalPatient, frequencies);

            var outputSignals = new List<AcousticalTransferFunction>();
            // The per-index reads assume all supplied arrays are aligned with the array that set
            // signalsCount.
            for (int i = 0; i < signalsCount; i++)
            {
                InputSignal refSignal = remReference?[i];
                AcousticalCurve unaidedSignal = remUnaided?[i];
                AcousticalCurve aidedSignal = remAided?[i];
                AcousticalTransferFunction signalResult = acousticalModel.CalculateGainMeasured(refSignal, unaidedSignal, aidedSignal, gainName);
                outputSignals.Add(signalResult);
            }

            return outputSignals.ToArray();
        }

        /// <summary>
        /// Derives the real-ear reference signal for one input. Only env is checked here; the
        /// patient data is passed to the factory unchecked.
        /// </summary>
        internal InputSignal CalculateRemReferenceSignal(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal inputSignal)
        {
            AssertSimulationEnvironmentSetup(env);

            // The model is built before the source type is checked, so a mismatching signal is
            // still rejected, but only after the model has been created.
            var acousticalModel = factory.CreateModel(env, clinicalPatient, inputSignal.GetActiveInputSource().Values.Frequencies);

            // Only an Input2D active source is accepted; any other source name raises
            // ArgumentException.
            if (inputSignal.GetActiveInputSource().Name != AcousticalSignalName.Input2D)
            {
                throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "CalculateRemReferenceSignal was called with mismatching input signal type."));
            }

            return acousticalModel.CalculateRemReferenceSignal(inputSignal);
        }

        /// <summary>
        /// Converts each source gain to destGainName within the same environment, keeping the input
        /// order. The grid is taken from the first gain, so all gains are expected to share it.
        /// </summary>
        internal AcousticalTransferFunction[] ConvertGain(
            SimulationEnvironment env,
            ClinicalPatientData clinicalPatient,
            AcousticalTransferFunction[] sourceGain,
            AcousticalTransferFunctionName destGainName)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);
            AssertAcousticalTransferFunctions(sourceGain);

            var destAcousticalTransferFunctions = new List<AcousticalTransferFunction>();

            IAcousticalModel acousticalModel = factory.CreateModel(
                env,
                clinicalPatient,
                sourceGain[0].Values.Frequencies);

            foreach (AcousticalTransferFunction acousticalTransferFunction in sourceGain)
            {
                // Every source gain must already belong to env's environment type; this method
                // does not cross environments, ConvertGainBetweenEnvironments does.
                if (env.EnvironmentType != acousticalTransferFunction.EnvironmentType)
                {
                    throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Cannot convert gain '{0}' in environment '{1}' into '{2}' in environment '{3}'", acousticalTransferFunction.Name, acousticalTransferFunction.EnvironmentType, destGainName, env.EnvironmentType));
                }

                // No input signal is available here, so the model converts each gain with a null
                // input signal.
                AcousticalTransferFunction destAcousticalTransferFunction = acousticalModel.ConvertGain(null, acousticalTransferFunction, destGainName);
                destAcousticalTransferFunctions.Add(destAcousticalTransferFunction);
            }

            return destAcousticalTransferFunctions.ToArray();
        }

        /// <summary>
        /// Converts outputs to destOutputName within one environment. inputSignals is optional, but
        /// when it is given it must match sourceOutput in length so entries pair up index by index.
        /// </summary>
        internal AcousticalSignal[] ConvertOutput(
            SimulationEnvironment env,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals,
            AcousticalSignal[] sourceOutput,
            AcousticalSignalName destOutputName)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);
            AssertAcousticalSignal(sourceOutput);

            if (sourceOutput == null || sourceOutput.Length == 0)
            {
                throw new ArgumentNullException(nameof(sourceOutput));
            }

            // A size mismatch is rejected up front so that the paired inputSignals index below
            // cannot run past either array.
            if (inputSignals != null && inputSignals.Length != sourceOutput.Length)
            {
                throw new ArgumentException(string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Sizes of {0} and {1} don't match",
                    nameof(inputSignals),
                    nameof(sourceOutput)));
            }

            var destOutputSignals = new List<AcousticalSignal>();

            IAcousticalModel acousticalModel = factory.CreateModel(
                env,
                clinicalPatient,
                sourceOutput[0].Values.Frequencies);

            for (int i = 0; i < sourceOutput.Length; i++)
            {
                AcousticalSignal sourceOutputSignal = sourceOutput[i];
                InputSignal inputSignal = inputSignals?[i];

                // As with ConvertGain, each source output must already be in env's environment
                // type, otherwise InvalidOperationException names both the source and the
                // requested destination.
                if (env.EnvironmentType != sourceOutputSignal.EnvironmentType)
                {
                    throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Cannot convert output '{0}' in environment '{1}' into '{2}' in environment '{3}'", sourceOutputSignal.Name, sourceOutputSignal.EnvironmentType, destOutputName, env.EnvironmentType));
                }

                AcousticalSignal destAcousticalSignal = acousticalModel.ConvertOutput(inputSignal, sourceOutputSignal, destOutputName);
                destOutputSignals.Add(destAcousticalSignal);
            }

            return destOutputSignals.ToArray();
        }

        /// <summary>
        /// Produces, for each input signal, a pair describing that signal in the source environment
        /// and in destEnvType. It uses two models built on the same grid, one per environment.
        /// </summary>
        internal TwoEnvironmentInputSignals[] ConvertInputSignals(
            SimulationEnvironment sourceEnv,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals,
            SimulationEnvironmentType destEnvType)
        {
            AssertSimulationEnvironmentSetup(sourceEnv);
            AssertClinicalPatientSetup(clinicalPatient);
            AssertInputSignals(inputSignals);

            double[] standardFrequencies = inputSignals[0].GetActiveInputSource().Values.Frequencies;

            IAcousticalModel acousticalModel = factory.CreateModel(
                sourceEnv,
                clinicalPatient,
                standardFrequencies);

            // The destination environment copies every setting of the source except
            // EnvironmentType, so both models differ only in environment.
            var destEnv = new SimulationEnvironment
            {
                FittingRationaleName = sourceEnv.FittingRationaleName,
                InstrumentKey = sourceEnv.InstrumentKey,
                Side = sourceEnv.Side,
                TemporaryClosedVent = sourceEnv.TemporaryClosedVent,
                EnvironmentType = destEnvType,
                AcousticsVerified = sourceEnv.AcousticsVerified
            };

            IAcousticalModel destAcousticalModel = factory.CreateModel(
                destEnv,
                clinicalPatient,
                standardFrequencies);

            // Capacity is preset to the input count because exactly one pair is added per input.
            var twoEnvSignals = new List<TwoEnvironmentInputSignals>(inputSignals.Length);

            foreach (var inputSignal in inputSignals)
            {
                TwoEnvironmentInputSignals twoEnvSignal = acousticalModel.ConvertInputSignal(inputSignal, destAcousticalModel);
                twoEnvSignals.Add(twoEnvSignal);
            }

            return twoEnvSignals.ToArray();
        }

        /// <summary>
        /// Converts gains to destGainName, moving them into destEnvType when that differs from the
        /// source environment. inputSignals is required and read at each gain's index, so it needs
        /// at least as many entries as sourceGains.
        /// </summary>
        internal AcousticalTransferFunction[] ConvertGainBetweenEnvironments(
            SimulationEnvironment sourceEnv,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals,
            AcousticalTransferFunction[] sourceGains,
            AcousticalTransferFunctionName destGainName,
            SimulationEnvironmentType destEnvType)
        {
            AssertSimulationEnvironmentSetup(sourceEnv);
            AssertClinicalPatientSetup(clinicalPatient);
            AssertAcousticalTransferFunctions(sourceGains);
            AssertInputSignals(inputSignals);

            var destGains = new List<AcousticalTransferFunction>();

            // The grid comes from the first input's MainSignal, whereas most other methods use
            // GetActiveInputSource.
            double[] standardFrequencies = inputSignals[0].MainSignal.Values.Frequencies;

            IAcousticalModel acousticalModel = factory.CreateModel(
                sourceEnv,
                clinicalPatient,
                standardFrequencies);

            // Same environment: a single direct conversion per gain with its paired input signal
            // is enough.
            if (sourceEnv.EnvironmentType == destEnvType)
            {
                for (int i = 0; i < sourceGains.Length; i++)
                {
                    var sourceGain = sourceGains[i];
                    var inputSignal = inputSignals[i];

                    AcousticalTransferFunction destGain = acousticalModel.ConvertGain(inputSignal, sourceGain, destGainName);
                    destGains.Add(destGain);
                }
            }
            else
            {
                // Mirrors the source environment except for EnvironmentType, just as in
                // ConvertInputSignals.
                var destEnv = new SimulationEnvironment
                {
                    EnvironmentType = destEnvType,
                    FittingRationaleName = sourceEnv.FittingRationaleName,
                    InstrumentKey = sourceEnv.InstrumentKey,
                    Side = sourceEnv.Side,
                    TemporaryClosedVent = sourceEnv.TemporaryClosedVent,
                    AcousticsVerified = sourceEnv.AcousticsVerified
                };

                IAcousticalModel destAcousticalModel = factory.CreateModel(
                    destEnv,
                    clinicalPatient,
                    standardFrequencies);

                for (int i = 0; i < sourceGains.Length; i++)
                {
                    var sourceGain = sourceGains[i];
                    var inputSignalSource = inputSignals[i];

                    // First the input is expressed in both environments. InputSignal1 is then used
                    // with the source model and InputSignal2 with the destination model.
                    TwoEnvironmentInputSignals inputSignals1 = acousticalModel.ConvertInputSignal(inputSignalSource, destAcousticalModel);

                    // The gain travels via SPLSourceOutputGain. The source model turns the gain
                    // into this intermediate form, and the destination model converts it into
                    // destGainName.
                    AcousticalTransferFunction sourceOutput1Gain = acousticalModel.ConvertGain(inputSignals1.InputSignal1, sourceGain, AcousticalTransferFunctionName.SPLSourceOutputGain);
                    AcousticalTransferFunction destGain = destAcousticalModel.ConvertGain(inputSignals1.InputSignal2, sourceOutput1Gain, destGainName);
                    destGains.Add(destGain);
                }
            }

            return destGains.ToArray();
        }

        /// <summary>
        /// Output counterpart of ConvertGainBetweenEnvironments. Here inputSignals is optional, and
        /// leaving it out selects a simpler conversion path when the environment changes.
        /// </summary>
        internal AcousticalSignal[] ConvertOutputBetweenEnvironments(
            SimulationEnvironment sourceEnv,
            ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals,
            AcousticalSignal[] sourceOutputs,
            AcousticalSignalName destOutputName,
            SimulationEnvironmentType destEnvType)
        {
            AssertSimulationEnvironmentSetup(sourceEnv);
            AssertClinicalPatientSetup(clinicalPatient);
            AssertAcousticalSignal(sourceOutputs);

            var destOutputs = new List<AcousticalSignal>();
            // With no input signals the grid falls back to the instrument's standard frequencies,
            // keyed by InstrumentKey.
            double[] standardFrequencies = inputSignals != null && inputSignals.Length > 0
                ? inputSignals[0].MainSignal.Values.Frequencies
                : null;

            if (standardFrequencies == null)
            {
                standardFrequencies = transferFunctionHelper.GetStandardFrequencies(sourceEnv.InstrumentKey);
            }

            IAcousticalModel acousticalModel = factory.CreateModel(
                sourceEnv,
                clinicalPatient,
                standardFrequencies);

            // Same environment: each output is converted directly, with its paired input signal or
            // null.
            if (sourceEnv.EnvironmentType == destEnvType)
            {
                for (int i = 0; i < sourceOutputs.Length; i++)
                {
                    var sourceOutput = sourceOutputs[i];
                    InputSignal inputSignalSource = inputSignals?[i];

                    AcousticalSignal destOutput = acousticalModel.ConvertOutput(
                        inputSignalSource,
                        sourceOutput,
                        destOutputName);

                    destOutputs.Add(destOutput);
                }
            }
            else
            {
                var destEnv = new SimulationEnvironment
                {
                    EnvironmentType = destEnvType,
                    FittingRationaleName = sourceEnv.FittingRationaleName,
                    InstrumentKey = sourceEnv.InstrumentKey,
                    Side = sourceEnv.Side,
                    TemporaryClosedVent = sourceEnv.TemporaryClosedVent,
                    AcousticsVerified = sourceEnv.AcousticsVerified
                };

                IAcousticalModel destAcousticalModel = factory.CreateModel(
                    destEnv,
                    clinicalPatient,
                    standardFrequencies);

                for (int i = 0; i < sourceOutputs.Length; i++)
                {
                    var sourceOutput = sourceOutputs[i];

                    // This test does not depend on i, so either every output takes the no-input
                    // path or every output takes the input path.
                    if (inputSignals == null || !inputSignals.Any())
                    {
                        // Without inputs, the output is converted to Output1 in the source
                        // environment and relabelled with destEnvType. The destination model then
                        // converts it to the requested name.
                        var sourceOutput1 = acousticalModel.ConvertOutput(null, sourceOutput, AcousticalSignalName.Output1);
                        sourceOutput1.EnvironmentType = destEnvType;
                        AcousticalSignal destOutput = destAcousticalModel.ConvertOutput(null, sourceOutput1, destOutputName);
                        destOutputs.Add(destOutput);
                    }
                    else
                    {
                        InputSignal inputSignalSource = inputSignals[i];

                        // Both models compute the hearing-instrument input signal for the same
                        // source input, giving what the instrument receives in each environment.
                        HearingInstrumentInputSignal sourceHiInputSignal = acousticalModel.CalculateHIInputSignal(inputSignalSource, false);
                        HearingInstrumentInputSignal destHiInputSignal = destAcousticalModel.CalculateHIInputSignal(inputSignalSource, false);

                        // The source environment's hearing-instrument input is subtracted from
                        // Output1 and the destination's is added, using AcousticalSignal's own
                        // operators, before the destination model takes over.
                        AcousticalSignal sourceOutput1 =
                            acousticalModel.ConvertOutput(inputSignalSource, sourceOutput, AcousticalSignalName.Output1) - sourceHiInputSignal.GetActiveInputSource() + destHiInputSignal.GetActiveInputSource();

                        // Name and EnvironmentType are set explicitly on the operator result so
                        // the destination model sees it as Output1 in destEnvType.
                        sourceOutput1.Name = AcousticalSignalName.Output1;
                        sourceOutput1.EnvironmentType = destEnvType;

                        AcousticalSignal destOutput = destAcousticalModel.ConvertOutput(inputSignalSource, sourceOutput1, destOutputName);
                        destOutputs.Add(destOutput);
                    }
                }
            }

            return destOutputs.ToArray();
        }

        /// <summary>
        /// Converts each hearing-loss signal through the model on the instrument's standard grid,
        /// then returns it on its own original grid. A null array throws, and an empty array yields
        /// an empty result.
        /// </summary>
        internal AcousticalSignal[] ConvertHearingLoss(SimulationEnvironment env, ClinicalPatientData clinicalPatient, AcousticalSignal[] origin)
        {
            AssertSimulationEnvironmentSetup(env);
            AssertClinicalPatientSetup(clinicalPatient);

            if (origin == null)
            {
                throw new ArgumentNullException(nameof(origin));
            }

            // The standard grid is always used here, whatever grids the origin signals carry.
            double[] standardFrequencies = transferFunctionHelper.GetStandardFrequencies(env.InstrumentKey);

            IAcousticalModel acousticalModel = factory.CreateModel(
                env,
                clinicalPatient,
                standardFrequencies);

            var convertedSignals = new AcousticalSignal[origin.Length];
            for (int i = 0; i < origin.Length; i++)
            {
                // Each signal is resampled onto the standard grid, converted, then resampled back;
                // for example, an 8-point signal is converted on the standard grid and returned
                // with its 8 original frequencies.
                AcousticalSignal originStandardFrequencies = origin[i].ASToFrequencies(standardFrequencies);
                AcousticalSignal hearingLossConvertedSignal = acousticalModel.ConvertHearingLoss(originStandardFrequencies);
                convertedSignals[i] = hearingLossConvertedSignal.ASToFrequencies(origin[i].Values.Frequencies);
            }

            return convertedSignals;
        }

        /// <summary>
        /// Shared by both CalculateHIInputSignal overloads once the dependency test has passed;
        /// yields one hearing-instrument input signal per input signal, in the same order.
        /// </summary>
        private static HearingInstrumentInputSignal[] CalculateHIInputSignal_Private(InputSignal[] inputSignals, IAcousticalModel acousticalModel)
        {
            var hiInputSignals = new List<HearingInstrumentInputSignal>();

            foreach (var inputSignal in inputSignals)
            {
                var hiInputSignal = acousticalModel.CalculateHIInputSignal(inputSignal);
                hiInputSignals.Add(hiInputSignal);
            }
            return hiInputSignals.ToArray();
        }

        // Assertions
        private static void AssertSimulationEnvironmentSetup(SimulationEnvironment env)
        {
            if (env == null)
            {
                throw new ArgumentNullException(nameof(env));
            }

            if (!env.Side.HasValue)
            {
                throw new ArgumentException(nameof(env) + ".Side must be specified!", nameof(env));
            }
        }

        private static void AssertClinicalPatientSetup(ClinicalPatientData clinicalPatient)
        {
            if (clinicalPatient == null)
            {
                throw new ArgumentNullException(nameof(clinicalPatient));
            }
        }

        private static void AssertInputSignals(InputSignal[] inputSignals)
        {
            // An empty array is reported as ArgumentNullException as well, since callers read
            // index 0 right after this check.
            if (inputSignals == null || inputSignals.Length == 0)
            {
                throw new ArgumentNullException(nameof(inputSignals));
            }
        }

        private static void AssertAcousticalTransferFunctions(AcousticalTransferFunction[] acousticalTransferFunctions)
        {
            // A null or empty array throws ArgumentNullException; callers then take the grid from
            // the first entry.
            if (acousticalTransferFunctions == null || acousticalTransferFunctions.Length == 0)
            {
                throw new ArgumentNullException(nameof(acousticalTransferFunctions));
            }
        }

        private static void AssertAcousticalSignal(AcousticalSignal[] acousticalSignals)
        {
            // Treats an empty array like null, so ConvertOutput and
            // ConvertOutputBetweenEnvironments always have at least one output to process.
            if (acousticalSignals == null || acousticalSignals.Length == 0)
            {
                throw new ArgumentNullException(nameof(acousticalSignals));
            }
        }

        private static void AssertTwoEnvironmentInputSignals(TwoEnvironmentInputSignals[] twoEnvInputSignals)
        {
            // Rejects a null or empty array of two-environment pairs with ArgumentNullException,
            // using the same rule as the other checks.
            if (twoEnvInputSignals == null || twoEnvInputSignals.Length == 0)
            {
                throw new ArgumentNullException(nameof(twoEnvInputSignals));
            }
        }

        #endregion Methods
    }
}
