/*
 * Resolves simulation parameters for one device by combining run-time effect selections, derived
 * from device registers, with build-time factory effect states and model constants. Populate fills
 * every lookup table. A background task turns the device data into effect selections and formula
 * results, while the calling thread derives the hardware identification data, generation, effect
 * definitions and factory states, then waits for the task. SetScopeSelection must supply the
 * program scope records afterwards, because each effect-scoped lookup maps the effect to its scope
 * and that scope to a record before searching the tables. Platform lookups only need the
 * configuration read by Populate.
 */
namespace Syrora.MpHal.DeviceSimulationManager
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Syrora.MpHal.EffectsTransformationEngine;
    using Syrora.MpHal.HardwareAbstractionInterfaces;
    using Syrora.MpHal.HearingInstrumentContracts;
    using Syrora.MpHal.LoggingInterface;
    using Syrora.MpHal.ProdRegsTransformationEngine;

    internal class SimulationEffectValueProvider : ISimulationEffectValueProvider
    {
        /// <summary>
        /// Device configuration kept by Populate and passed as context to every constant lookup.
        /// </summary>
        private IReadOnlyDictionary<string, object> hipcConfiguration;
        private readonly IProdRegsTransformationEngine prodRegsTransformationEngine;
        private readonly IEffectsTransformationEngine effectsTransformationEngine;
        private readonly IRuntimeModelProvider runtimeModelProvider;
        private readonly IHiidDataUpdater hiidDataUpdater;

        private readonly ILogger logger;

        /// <summary>
        /// Run-time selections keyed by effect name concatenated with scope record, e.g. effect "A"
        /// and record "1" give "A1". This table is written on the background task.
        /// </summary>
        private Dictionary<string, EffectSelection> runTimeEffectSelections;
        /// <summary>
        /// Formula results keyed by result name, scope record and scope concatenated. Lookups build
        /// the key from the parameter name, so a parameter name must equal the result name to be
        /// found.
        /// </summary>
        private Dictionary<string, SimulationEffectResult> simulationEffectResults;
        /// <summary>
        /// Factory states keyed like the run-time selections, used when no run-time selection
        /// exists for an effect in its record.
        /// </summary>
        private Dictionary<string, EffectSelectionState> factoryEffectSelectionStates;
        private IEnumerable<EffectDefinition> simulationEffectDefinition;
        /// <summary>
        /// Stays null until SetScopeSelection runs, and GetScopeRecord reads it on every
        /// effect-scoped lookup.
        /// </summary>
        private IEnumerable<ScopeSelection> scopeRecordSelection;
        /// <summary>
        /// Null when no compatibility information is returned for the hardware identification data.
        /// </summary>
        private Version generation;

        public ITransformationModelProvider TransformationModelProvider { get; }

        internal SimulationEffectValueProvider(
            IProdRegsTransformationEngine prodRegsTransformationEngine,
            IEffectsTransformationEngine effectsTransformationEngine,
            IRuntimeModelProvider runtimeModelProvider,
            ITransformationModelProvider transformationModelProvider,
            IHiidDataUpdater hiidDataUpdater,
            ILoggerProvider loggerProvider)
        {
            this.TransformationModelProvider = transformationModelProvider;
            this.prodRegsTransformationEngine = prodRegsTransformationEngine;
            this.effectsTransformationEngine = effectsTransformationEngine;
            this.runtimeModelProvider = runtimeModelProvider;
            this.hiidDataUpdater = hiidDataUpdater;
            // The logger is optional: a null provider leaves it null, and every sensor call below
            // is null-conditional.
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
        }

        /// <summary>
        /// Populate must run before any lookup, because it writes all the tables that the public
        /// members read.
        /// </summary>
        internal void Populate(DeviceData deviceData)
        {
            // Run TransformToEffects and TransformToSimulation method in parallel for faster
            Task transformToSimulationTask = Task.Run(() =>
            {
                using (IPerformanceSensor transformSimulationEngineSensor =
                        this.logger?.CreatePerformanceSensor("TransformationPopulateSensor"))
                {
                    var simulationEffectResult = this.prodRegsTransformationEngine.TransformToEffects(deviceData);
                    // ToDictionary throws on duplicate keys, so two selections with the same
                    // effect name and scope record abort Populate.
                    this.runTimeEffectSelections = simulationEffectResult.EffectSelections.ToDictionary(selection => selection.EffectName + selection.ScopeRecord);
                    transformSimulationEngineSensor?.Step("ProdRegsTransformationEngine.TransformToEffects method finished");

                    // The formula transformation consumes the output of TransformToEffects, so
                    // both steps must run in this order on the same task.
                    this.simulationEffectResults = this.effectsTransformationEngine.TransformToSimulation(simulationEffectResult).ToDictionary(
                        simulationEffectResult =>
                            simulationEffectResult.Name + simulationEffectResult.ScopeRecord + simulationEffectResult.Scope);
                }
            });

            // Run other methods in main thread for faster
            using (IPerformanceSensor constantProviderSensor =
                   this.logger?.CreatePerformanceSensor("ConfigurationPopulateSensor"))
            {
                this.hipcConfiguration = deviceData.HipcConfiguration;
                constantProviderSensor?.Step(
                    "SimulationEffectValueProvider.GetScopeSelection method finished");

                // These properties are derived from the configuration and the selection version,
                // and they drive the generation, the effect list and the factory configuration
                // below.
                var hiid = this.CollectHiidData(deviceData).Properties;
                generation = this.runtimeModelProvider.GetCompatibilityInformation(hiid)?.Generation;

                var effectNames = (this.TransformationModelProvider.GetSimulationEffects(hiid)).ToList();
                constantProviderSensor?.Step("TransformationModelProvider.GetSimulationEffects method finished");

                // Six input effects are appended to the model's list so that their definitions and
                // factory states are loaded as well.
                effectNames.Add("Effects.InputAmpGainFrontMic");
                effectNames.Add("Effects.InputAmpGainRearMic");
                effectNames.Add("Effects.InputChannelHighPassFront");
                effectNames.Add("Effects.InputChannelHighPassRear");
                effectNames.Add("Effects.InputChannelLowPassFront");
                effectNames.Add("Effects.InputChannelLowPassRear");

                // Definitions are requested with the "Effects." prefix removed, e.g.
                // "Effects.InputAmpGainFrontMic" becomes "InputAmpGainFrontMic". The factory
                // configuration below receives the full prefixed names instead.
                this.simulationEffectDefinition = this.effectsTransformationEngine.GetEffects(hiid, effectNames.Select(effect => effect.Replace("Effects.", string.Empty)).ToArray());
                constantProviderSensor?.Step("EffectsTransformationEngine.GetEffects method finished");

                var factoryEffectSelection = this.effectsTransformationEngine.GetFactoryEffectsConfiguration(hiid, effectNames.ToArray());
                // OfType keeps only state selections, so any other selection kind in the factory
                // configuration is dropped.
                this.factoryEffectSelectionStates = factoryEffectSelection.EffectSelections
                    .OfType<EffectSelectionState>().ToDictionary(
                        simulationEffectResult =>
                            simulationEffectResult.EffectName + simulationEffectResult.ScopeRecord);
                constantProviderSensor?.Step("EffectsTransformationEngine.GetFactoryEffectsConfiguration method finished");
            }

            try
            {
                // Waiting here guarantees that the run-time tables are written before Populate
                // returns. A failure on the task surfaces as an AggregateException.
                transformToSimulationTask.Wait();
            }
            catch (AggregateException aggregatedException)
            {
                throw aggregatedException.Flatten(); // This will have an actual stack trace
            }
        }

        public bool EffectExists(string effectName)
        {
            // Linear scan of the definitions loaded by Populate, using exact, case-sensitive name
            // matching.
            return this.simulationEffectDefinition.Any(
                definition => definition.EffectName == effectName);
        }

        public Version GetGenerationVersion()
        {
            return generation;
        }

        /// <summary>
        /// A run-time selection for the effect in its current record wins, and the factory state is
        /// the fallback. A formula selection reads the simulation result, while a state selection
        /// reads an FDSM constant. Any miss throws ArgumentException.
        /// </summary>
        public T GetParameter<T>(string parameterName, string effectName)
        {
            var scopeRecord = this.GetScopeRecord(effectName);

            if (!this.runTimeEffectSelections.TryGetValue(effectName + scopeRecord.Record, out var effectSelection))
            {
                if (!this.factoryEffectSelectionStates.TryGetValue(effectName + scopeRecord.Record, out var state))
                {
                    throw new ArgumentException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "While getting build-time simulation parameter {0}: No effect result for the effect {1} in scope record: {2}, {3}",
                            parameterName,
                            effectName,
                            scopeRecord.Scope,
                            scopeRecord.Record));
                }

                return this.GetFdsmConstantParameter<T>(parameterName, effectName, state);
            }
            else if (effectSelection is EffectSelectionFormula)
            {
                // This key starts with the parameter name, not the effect name, e.g. parameter
                // "P", record "1" and scope "S" give "P1S".
                if (!this.simulationEffectResults.TryGetValue(parameterName + scopeRecord.Record + scopeRecord.Scope, out var effectResult))
                {
                    throw new ArgumentException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "While getting run-time simulation parameter {0}: No effect result for the effect {1} in scope record: {2}, {3}",
                            parameterName, effectName, scopeRecord.Scope, scopeRecord.Record));
                }

                return GetSimulationFormulaOutput<T>(effectResult);
            }
            else if (effectSelection is EffectSelectionState state)
            {
                // Uses the effect name stored on the selection rather than the argument.
                return this.GetFdsmConstantParameter<T>(parameterName, state.EffectName, state);
            }

            // Reached only for a run-time selection that is neither a formula nor a state.
            throw new ArgumentException(string.Format(
                CultureInfo.InvariantCulture,
                "While getting simulation parameter {0}: No effect result for the effect {1} in scope record: {2}, {3}",
                parameterName, effectName, scopeRecord.Scope, scopeRecord.Record));
        }

        /// <summary>
        /// Follows the same lookup order as GetParameter, but each table miss returns false with a
        /// default value. An unknown effect still throws from GetScopeRecord, and a formula value
        /// of the wrong type still throws from the cast.
        /// </summary>
        public bool TryGetParameter<T>(string parameterName, string effectName, out T parameter)
        {
            var scopeRecord = this.GetScopeRecord(effectName);

            if (!this.runTimeEffectSelections.TryGetValue(effectName + scopeRecord.Record, out var effectSelection))
            {
                if (!this.factoryEffectSelectionStates.TryGetValue(effectName + scopeRecord.Record, out var state))
                {
                    parameter = default;
                    return false;
                }

                return this.TryGetFdsmConstantParameter<T>(parameterName, effectName, state, out parameter);
            }
            else if (effectSelection is EffectSelectionFormula)
            {
                if (!this.simulationEffectResults.TryGetValue(parameterName + scopeRecord.Record + scopeRecord.Scope, out var effectResult))
                {
                    parameter = default;
                    return false;
                }

                parameter = GetSimulationFormulaOutput<T>(effectResult);
                return true;
            }
            else if (effectSelection is EffectSelectionState state)
            {
                return this.TryGetFdsmConstantParameter<T>(parameterName, state.EffectName, state, out parameter);
            }

            parameter = default;
            return false;
        }

        private HiidData CollectHiidData(DeviceData deviceData)
        {
            // A null HiidSelection yields a null version, which is passed to the updater and
            // stored as is.
            var version = deviceData.HiidSelection?.Version;
            var props = this.hiidDataUpdater.GetHiidFromHipc(version, deviceData.HipcConfiguration);

            var hiidData = new HiidData
            {
                Version = version,
                Properties = new System.Collections.ObjectModel.ReadOnlyDictionary<string, object>(props),
            };

            return hiidData;
        }

        /// <summary>
        /// Maps an effect to its scope through its definition, then to the single record chosen for
        /// that scope by SetScopeSelection.
        /// </summary>
        private ScopeSelection GetScopeRecord(string effectName)
        {
            // SingleOrDefault throws if two definitions share the name. An absent effect, or one
            // with a null scope, gives null and the ArgumentException below.
            var scope = this.simulationEffectDefinition.SingleOrDefault(definition => definition.EffectName == effectName)?.Scope;
            if (scope is null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Effect with the name {0} doesn't exists.", effectName));
            }

            // Single throws unless exactly one selected record has this scope.
            var scopeRecord = this.scopeRecordSelection.Single(record => record.Scope == scope);
            return scopeRecord;
        }

        public T GetEsPlatformParameter<T>(string parameterName)
        {
            // Platform constants live under the "ESPlatform." path, e.g. "Foo" is read as
            // "ESPlatform.Foo".
            string parameterNamePath = "ESPlatform." + parameterName;
            return this.TransformationModelProvider.GetConstant<T>(parameterNamePath, this.hipcConfiguration);
        }

        public bool TryGetEsPlatformParameter<T>(string parameterName, out T parameter)
        {
            string parameterNamePath = "ESPlatform." + parameterName;
            return this.TransformationModelProvider.TryGetConstant<T>(parameterNamePath, this.hipcConfiguration, out parameter);
        }

        public void SetScopeSelection(string program)
        {
            // Replaces the scope records used by all later effect-scoped lookups; the factory
            // calls this after Populate.
            this.scopeRecordSelection = this.effectsTransformationEngine.GetScopeSelection(program);
        }

        /// <summary>
        /// Reads "FDSM." plus the parameter name and adds one context entry mapping the effect to
        /// its state. For example, effect "E" in state "On" gives "Effects.E" = "Effects.E.On".
        /// </summary>
        private T GetFdsmConstantParameter<T>(string parameterName, string effectName, EffectSelectionState state)
        {
            string namePath = "FDSM." + parameterName;
            var effectWithStateName = "Effects." + effectName;
            return this.TransformationModelProvider.GetConstant<T>(namePath, this.hipcConfiguration, new Dictionary<string, object> { { effectWithStateName, effectWithStateName + "." + state.State } });
        }

        /// <summary>
        /// Non-throwing form of GetFdsmConstantParameter, using the same path and the same
        /// effect-state context.
        /// </summary>
        private bool TryGetFdsmConstantParameter<T>(string parameterName, string effectName, EffectSelectionState state, out T constant)
        {
            string namePath = "FDSM." + parameterName;
            var effectWithStateName = "Effects." + effectName;
            return this.TransformationModelProvider.TryGetConstant<T>(
                namePath,
                this.hipcConfiguration,
                new Dictionary<string, object> { { effectWithStateName, effectWithStateName + "." + state.State } },
                out constant);
        }

        private static T GetSimulationFormulaOutput<T>(SimulationEffectResult effectResult)
        {
            // Casting through object allows only unboxing or reference conversion, so a stored
            // value that is not a T throws InvalidCastException.
            T formulaOutput = (T)(object)effectResult.Value;

            // Transpose arrays to give them dims [channels, nodes/bands] instead of [nodes/bands, channels]
            if (formulaOutput is double[][] doubleArray)
            {
                formulaOutput = (T)(object)ExtensionLibrary.Transpose(doubleArray);
            }

            // Only jagged double and Complex arrays are transposed; every other type, including
            // rectangular arrays, is returned as stored.
            if (formulaOutput is System.Numerics.Complex[][] complexArray)
            {
                formulaOutput = (T)(object)ExtensionLibrary.Transpose(complexArray);
            }

            return formulaOutput;
        }
    }
}
