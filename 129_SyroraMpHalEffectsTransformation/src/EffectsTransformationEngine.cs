/*
 * Turns named effect selections into chip parameter results and simulation results, and answers
 * lookups of effect definitions, effect states and per-program scope selections. Every effect
 * lookup first builds an EffectCollection from the supplied hiid properties through the collection
 * factory, then resolves effects by name in it. Chip output comes from two sources: the regions of
 * a selected state become "Control" entries, and formula sequences run over the caller's
 * parameters become "Content" entries. Simulation output runs the same formula chains, but it
 * keeps every input and every formula output under a dotted key and returns only the keys that the
 * simulation mappings know. Scope selections come from a fixed table held in the instance.
 */
using System.Globalization;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.EffectsTransformationEngine;

/// <summary>
/// Default class for the effects transformation engine.
/// </summary>
internal class EffectsTransformationEngine : IEffectsTransformationEngine
{
    private readonly IEffectCollectionFactory effectCollectionFactory;
    private readonly ISimulationMappingsFactory simulationMappingsFactory;
    private readonly IEffectConfigurationLoader effectConfigurationLoader;
    private readonly IFormulaProvider formulaProvider;
    private readonly ILogger logger;

    /// <summary>
    /// Fixed table from a program key to its four scope selections, always in the order Program,
    /// Group, General, Boot. Keys are matched by the default string comparer, so they are
    /// case-sensitive, and any key not listed here makes GetScopeSelection throw. Every entry
    /// shares the General record "Fixed".
    /// </summary>
    private readonly Dictionary<string, IEnumerable<ScopeSelection>> programToScopeDictionary =
        new()
        {
            {
                "P1",
                [
                    new()
                    {
                        // Numbered programs pair a Standard record with the Group record of the
                        // same number, so P2 gives Standard2 and Group2, and they use the User
                        // boot record.
                        Scope  = "Program",
                        Record = "Standard1"
                    },

                    new()
                    {
                        Scope  = "Group",
                        Record = "Group1"
                    },

                    new()
                    {
                        Scope  = "General",
                        Record = "Fixed"
                    },

                    new()
                    {
                        Scope  = "Boot",
                        Record = "User"
                    }
                ]
            },

            {
                "P2",
                [
                    new()
                    {
                        Scope  = "Program",
                        Record = "Standard2"
                    },

                    new()
                    {
                        Scope  = "Group",
                        Record = "Group2"
                    },

                    new()
                    {
                        Scope  = "General",
                        Record = "Fixed"
                    },

                    new()
                    {
                        Scope  = "Boot",
                        Record = "User"
                    }
                ]
            },

            {
                "P3",
                [
                    new()
                    {
                        Scope  = "Program",
                        Record = "Standard3"
                    },

                    new()
                    {
                        Scope  = "Group",
                        Record = "Group3"
                    },

                    new()
                    {
                        Scope  = "General",
                        Record = "Fixed"
                    },

                    new()
                    {
                        Scope  = "Boot",
                        Record = "User"
                    }
                ]
            },

            {
                "P4",
                [
                    new()
                    {
                        Scope  = "Program",
                        Record = "Standard4"
                    },

                    new()
                    {
                        Scope  = "Group",
                        Record = "Group4"
                    },

                    new()
                    {
                        Scope  = "General",
                        Record = "Fixed"
                    },

                    new()
                    {
                        Scope  = "Boot",
                        Record = "User"
                    }
                ]
            },

            {
                "TechnicalA0P1",
                [
                    new()
                    {
                        // Technical programs pair an OmniFreeField record with the group record of
                        // the same prefix, for example A0OmniFreeField with A0. Unlike P1 to P4,
                        // they use the NonUser boot record.
                        Scope  = "Program",
                        Record = "A0OmniFreeField"
                    },

                    new()
                    {
                        Scope  = "Group",
                        Record = "A0"
                    },

                    new()
                    {
                        Scope  = "General",
                        Record = "Fixed"
                    },

                    new()
                    {
                        Scope  = "Boot",
                        Record = "NonUser"
                    }
                ]
            },

            {
                "TechnicalB0P1",
                [
                    new()
                    {
                        Scope  = "Program",
                        Record = "B0OmniFreeField"
                    },

                    new()
                    {
                        Scope  = "Group",
                        Record = "B0"
                    },

                    new()
                    {
                        Scope  = "General",
                        Record = "Fixed"
                    },

                    new()
                    {
                        Scope  = "Boot",
                        Record = "NonUser"
                    }
                ]
            },

            {
                "TechnicalN0P1",
                [
                    new()
                    {
                        Scope  = "Program",
                        Record = "N0OmniFreeField"
                    },

                    new()
                    {
                        Scope  = "Group",
                        Record = "N0"
                    },

                    new()
                    {
                        Scope  = "General",
                        Record = "Fixed"
                    },

                    new()
                    {
                        Scope  = "Boot",
                        Record = "NonUser"
                    }
                ]
            }
        };

    /// <summary>
    /// Initializes a new instance of the <see cref="EffectsTransformationEngine"/> class.
    /// </summary>
    /// <param name="effectCollectionFactory">The effect collection factory used to retrieve the effects.</param>
    /// <param name="formulaProvider">The formula provider used to calculate the formulas embedded in the effects.</param>
    /// <param name="effectConfigurationLoader">The effect configuration loader used by the factory effect configuration.</param>
    /// <param name="simulationMappingsFactory">The simulation mappings factory used to provide the effect output to simulation mapping.</param>
    /// <param name="logger">The logger.</param>
    public EffectsTransformationEngine(
        IEffectCollectionFactory effectCollectionFactory,
        IFormulaProvider formulaProvider,
        IEffectConfigurationLoader effectConfigurationLoader,
        ISimulationMappingsFactory simulationMappingsFactory,
        ILogger<EffectsTransformationEngine> logger)
    {
        // No dependency is null-checked here. Only the logger is used through null-conditional
        // calls, so a null logger just skips logging and the performance sensor. A null collection
        // factory, loader or mappings factory fails when it is first called.
        this.effectCollectionFactory = effectCollectionFactory;
        this.simulationMappingsFactory = simulationMappingsFactory;
        this.formulaProvider = formulaProvider;
        this.effectConfigurationLoader = effectConfigurationLoader;
        this.logger = logger;
    }

    /// <inheritdoc/>
    public IEnumerable<ChipEffectResult> TransformToChip(EffectSelectionContainer container)
    {
        // Only the container is checked; its EffectSelections and HiidProperties are used as they
        // are. The input is logged before any work and the full result after it.
        ArgumentNullException.ThrowIfNull(container);
        logger?.Sensor(new ObjectsContainer { Objects = container.EffectSelections }, "TransformToChipIn");

        List<ChipEffectResult> result =
        [
        ];

        // A null logger yields a null disposable, which a using statement accepts, so the timed
        // block still runs without a sensor.
        using (logger?.CreatePerformanceSensor(nameof(EffectsTransformationEngine), nameof(TransformToChip)))
        {
            // The collection is built once per call and shared by every selection in the loop.
            EffectCollection effectCollection = this.effectCollectionFactory.Create(container.HiidProperties);
            foreach (EffectSelection selection in container.EffectSelections)
            {
                Effect effect = effectCollection.GetEffect(selection.EffectName);
                // The three type checks are separate ifs, not an else chain. A selection matching
                // more than one of these types contributes from every matching block, and one
                // matching none contributes nothing. A state selection adds one Control entry per
                // region of the named state.
                if (selection is EffectSelectionState stateSelection)
                {
                    IEnumerable<ChipEffectResult> stateResult = GetStateChipParameters(
                        effect,
                        stateSelection.State,
                        stateSelection.ScopeRecord);
                    result.AddRange(stateResult);
                }

                // A formula selection runs every formula sequence of the effect over its
                // Parameters and adds the resulting Content entries.
                if (selection is EffectSelectionFormula formulaSelection)
                {
                    IEnumerable<ChipEffectResult> chipResults = GetChipParameters(
                        effect,
                        formulaSelection.ScopeRecord,
                        formulaSelection.Parameters,
                        container.HiidProperties);
                    result.AddRange(chipResults);
                }

                // For a combined selection the state's Control entries come first, then the
                // formula Content entries, both tagged with the same scope record.
                if (selection is EffectSelectionStateFormula stateFormulaSelection)
                {
                    IEnumerable<ChipEffectResult> stateResult = GetStateChipParameters(
                        effect,
                        stateFormulaSelection.State,
                        stateFormulaSelection.ScopeRecord);
                    result.AddRange(stateResult);

                    IEnumerable<ChipEffectResult> chipResults = GetChipParameters(
                        effect,
                        stateFormulaSelection.ScopeRecord,
                        stateFormulaSelection.Parameters,
                        container.HiidProperties);
                    result.AddRange(chipResults);
                }
            }
        }

        logger?.Sensor(new ObjectsContainer { Objects = result }, "TransformToChipOut");
        // The list is returned as built; an empty selection list gives an empty result.
        return result;
    }

    /// <inheritdoc/>
    public IEnumerable<SimulationEffectResult> TransformToSimulation(EffectSelectionContainer container)
    {
        ArgumentNullException.ThrowIfNull(container);
        logger?.Sensor(new ObjectsContainer { Objects = container.EffectSelections }, "TransformToSimulationIn");

        List<SimulationEffectResult> result =
        [
        ];

        // As in TransformToChip, a null logger leaves the block untimed but still runs it.
        using (logger?.CreatePerformanceSensor(nameof(EffectsTransformationEngine), nameof(TransformToSimulation)))
        {
            EffectCollection effectCollection = this.effectCollectionFactory.Create(container.HiidProperties);
            foreach (EffectSelection selection in container.EffectSelections)
            {
                Effect effect = effectCollection.GetEffect(selection.EffectName);
                // Only formula-based selections produce simulation output. A selection that is
                // only a state still has its effect looked up above, but it adds nothing.
                if (selection is EffectSelectionFormula formulaSelection)
                {
                    IEnumerable<SimulationEffectResult> chipResults = GetSimulationParameters(
                        container.HiidProperties,
                        effect,
                        formulaSelection.ScopeRecord,
                        formulaSelection.Parameters);
                    result.AddRange(chipResults);
                }

                // The combined selection contributes only its formula part here; its state plays
                // no part in simulation output.
                if (selection is EffectSelectionStateFormula stateFormulaSelection)
                {
                    IEnumerable<SimulationEffectResult> chipResults = GetSimulationParameters(
                        container.HiidProperties,
                        effect,
                        stateFormulaSelection.ScopeRecord,
                        stateFormulaSelection.Parameters);
                    result.AddRange(chipResults);
                }
            }
        }

        logger?.Sensor(new ObjectsContainer { Objects = result }, "TransformToSimulationOut");
        return result;
    }

    /// <inheritdoc/>
    public EffectDefinition GetEffect(IReadOnlyDictionary<string, object> hiidProperties, string effectName)
    {
        // Only the name is checked; the hiid properties go straight to the collection factory. The
        // returned definition's States is a deferred projection over the effect's states.
        ArgumentNullException.ThrowIfNull(effectName);

        EffectCollection collection = this.effectCollectionFactory.Create(hiidProperties);
        Effect effect = collection.GetEffect(effectName);
        return GetEffectDefinition(effect);
    }

    /// <inheritdoc/>
    public IEnumerable<EffectDefinition> GetEffects(IReadOnlyDictionary<string, object> hiidProperties, params string[] effectNames)
    {
        EffectCollection collection = this.effectCollectionFactory.Create(hiidProperties);
        // An empty name list means every effect in the collection. A null array passed explicitly
        // makes Any throw ArgumentNullException.
        if (!effectNames.Any())
        {
            IEnumerable<EffectDefinition> result = collection.GetEffects().Select(GetEffectDefinition);
            return result.ToList();
        }
        else
        {
            // ToList runs the name lookups now, so a failing lookup surfaces in this call rather
            // than when the caller enumerates.
            IEnumerable<EffectDefinition> result = effectNames.Select(
                effectName =>
                {
                    Effect effect = collection.GetEffect(effectName);
                    return GetEffectDefinition(effect);
                });

            return result.ToList();
        }
    }

    /// <inheritdoc/>
    public EffectStateDefinition GetEffectState(IReadOnlyDictionary<string, object> hiidProperties, string effectName, string stateName)
    {
        ArgumentNullException.ThrowIfNull(effectName);
        ArgumentNullException.ThrowIfNull(stateName);

        EffectCollection collection = this.effectCollectionFactory.Create(hiidProperties);
        Effect effect = collection.GetEffect(effectName);
        // Single throws InvalidOperationException when no state has this name or when more than
        // one does. Names are compared with ordinal string equality.
        EffectState state = effect.States.Single(s => s.Name == stateName);
        return new()
        {
            EffectName = effect.EffectName,
            StateName = state.Name,
            Content = state.Content,
            Selection = state.Selection
        };
    }

    /// <inheritdoc/>
    public IEnumerable<EffectStateDefinition> GetEffectStates(IReadOnlyDictionary<string, object> hiidProperties, string effectName)
    {
        ArgumentNullException.ThrowIfNull(effectName);

        EffectCollection collection = this.effectCollectionFactory.Create(hiidProperties);
        Effect effect = collection.GetEffect(effectName);
        // The projection is deferred. The collection and effect are fetched once here, but the
        // definitions are rebuilt from effect.States on each enumeration by the caller.
        return effect.States.Select(s => new EffectStateDefinition()
        {
            EffectName = effect.EffectName,
            StateName = s.Name,
            Content = s.Content,
            Selection = s.Selection
        });
    }

    /// <inheritdoc />
    public IEnumerable<EffectStateDefinition> GetEffectStates(IReadOnlyDictionary<string, object> hiidProperties, params string[] effectNames)
    {
        // Unlike GetEffects, an empty name list gives an empty result rather than the states of
        // every effect.
        if (!effectNames.Any())
        {
            return new List<EffectStateDefinition>();
        }

        // Each single string argument binds to the single-name overload, because overload
        // resolution prefers that normal form over this params form. As a result, every name
        // rebuilds the effect collection through the factory. ToList makes the combined states
        // concrete, in name order.
        return effectNames.SelectMany(effectName => GetEffectStates(hiidProperties, effectName)).ToList();
    }

    /// <inheritdoc/>
    public EffectSelectionContainer GetFactoryEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties, params string[] effectNames)
    {
        return this.effectConfigurationLoader.GetFactoryConfigurationEffectSelection(hiidProperties, []);
    }

    /// <inheritdoc/>
    public IEnumerable<ScopeSelection> GetScopeSelection(string program)
    {
        // A null program makes the dictionary lookup throw ArgumentNullException, and an unknown
        // key gets InvalidOperationException. The stored sequence is returned directly, so every
        // call for the same program yields the same instance.
        if (!this.programToScopeDictionary.TryGetValue(program, out IEnumerable<ScopeSelection>? scopes))
        {
            throw new InvalidOperationException("The program scope does not exist");
        }

        return scopes;
    }

    private static EffectDefinition GetEffectDefinition(Effect effect)
    {
        // States is a lazy Select over the effect's states, so it reflects them each time it is
        // enumerated. Category is set to an empty string here.
        return new()
        {
            Category = string.Empty,
            EffectName = effect.EffectName,
            Scope = effect.EffectScope,
            States = effect.States.Select(
                state => new EffectStateDefinition()
                {
                    EffectName = effect.EffectName,
                    StateName = state.Name,
                    Content = state.Content,
                    Selection = state.Selection
                })
        };
    }

    private static IEnumerable<ChipEffectResult> GetStateChipParameters(
        Effect effect,
        string stateName,
        string scopeRecord)
    {
        EffectState state = effect.GetState(stateName);
        // The result is deferred; TransformToChip consumes it at once through AddRange. Each
        // region becomes one Control entry whose Name is the region's Control and whose Value is
        // its Number, with Region left unset.
        IEnumerable<ChipEffectResult> result = state.Regions.Select(
            regionDefinition => new ChipEffectResult()
            {
                Scope         = effect.EffectScope,
                ScopeRecord   = scopeRecord,
                ParameterType = "Control",
                Name          = regionDefinition.Control,
                Value         = regionDefinition.Number,
            });

        return result;
    }

    /// <summary>
    /// Runs each formula sequence of the effect and turns the sequence's declared outputs into
    /// Content entries. Example: with input {Gain: 3}, a formula parameter with Name "x" and Link
    /// "Gain" receives {x: 3}. If the formula returns {y: 6}, the variables become {Gain: 3, y: 6}.
    /// An output definition with Link "y" and Name "Reg" then yields an entry with Name "Reg",
    /// Value 6 and that definition's Region.
    /// </summary>
    private IEnumerable<ChipEffectResult> GetChipParameters(
        Effect effect,
        string scopeRecord,
        IDictionary<string, object> formulaInput,
        IReadOnlyDictionary<string, object> hiidProperties)
    {
        List<ChipEffectResult> resultCollection =
        [
        ];

        // Execute formulas
        foreach (FormulaSequence sequence in effect.FormulaSequences)
        {
            // Every sequence starts from a fresh copy of the caller's input. Outputs of one
            // sequence are therefore invisible to the next, and the caller's dictionary is not
            // written to.
            Dictionary<string, object> variables = new(formulaInput);
            foreach (EffectFormula formula in sequence.Formulas)
            {
                // Map input in formula variables (name) with application variables (link)
                Dictionary<string, object> formulaChipInput = new();
                // Each formula sees only its declared parameters, renamed from the variable Link
                // to the formula's own Name. A Link missing from the variables stops the whole
                // transformation with InvalidOperationException, and two parameters with the same
                // Name make the Add below throw ArgumentException.
                foreach (EffectParameter definition in formula.FormulaInput.GetParameters())
                {
                    if (!variables.TryGetValue(definition.Link, out object? value))
                    {
                        string msg = string.Format(
                            CultureInfo.InvariantCulture,
                            "Parameter link '{0}' not found for effect '{1}'",
                            definition.Link,
                            effect);
                        throw new InvalidOperationException(msg);
                    }

                    formulaChipInput.Add(definition.Name, value);
                }

                // Formulas run in list order, so a formula can read only the inputs and the
                // outputs of earlier formulas in the same sequence.
                IReadOnlyDictionary<string, object> outputValues = formula.Execute(formulaChipInput, this.formulaProvider, hiidProperties);

                // Add to output to variables to be used by next formula
                foreach (KeyValuePair<string, object> item in outputValues)
                {
                    // Add throws ArgumentException if an output name equals an input key or an
                    // earlier output in this sequence, so names must be unique within a sequence.
                    variables.Add(item.Key, item.Value);
                }
            }

            // Add all output defined in formula sequence output
            foreach (RegisterDefinition outputDefinition in sequence.Output.GetRegisterDefinitions())
            {
                // Outputs are read by Link from the final variables, so they may name caller
                // inputs as well as formula results; a Link that is in neither throws.
                if (!variables.TryGetValue(outputDefinition.Link, out object? value))
                {
                    string msg = string.Format(
                        CultureInfo.InvariantCulture,
                        "Result '{0}' not found for effect {1}'",
                        outputDefinition.Link,
                        effect);
                    throw new InvalidOperationException(msg);
                }

                ChipEffectResult chipEffectResult = new ChipEffectResult()
                {
                    Name          = outputDefinition.Name,
                    Region        = outputDefinition.Region,
                    Scope         = effect.EffectScope,
                    ScopeRecord   = scopeRecord,
                    ParameterType = "Content",
                    Value         = value,
                };
                // Entries are appended in sequence order and, within a sequence, in the order of
                // the output definitions.
                resultCollection.Add(chipEffectResult);
            }
        }

        return resultCollection;
    }

    /// <summary>
    /// Produces simulation values rather than chip registers. It gathers the caller's inputs and
    /// every formula output under dotted names, then keeps only the names the simulation mappings
    /// recognise. The sequences' Output definitions are not read here.
    /// </summary>
    private IEnumerable<SimulationEffectResult> GetSimulationParameters(
        IReadOnlyDictionary<string, object> hiidProperties,
        Effect effect,
        string scopeRecord,
        IDictionary<string, object> formulaInput)
    {
        // An effect without formula sequences yields nothing, even for inputs that would have a
        // mapping. Otherwise inputs are recorded as Effects.<EffectName>.<key>, so effect "Tone"
        // with input "Level" gives "Effects.Tone.Level".
        if (!effect.FormulaSequences.Any())
        {
            return Array.Empty<SimulationEffectResult>();
        }

        // Simulation input formula output are named without Effects prefix
        IDictionary<string, object> outputResult = formulaInput.ToDictionary(
            input => string.Format(
                CultureInfo.InvariantCulture,
                "Effects.{0}.{1}",
                effect.EffectName,
                input.Key),
            input => input.Value);

        // Execute formulas
        foreach (FormulaSequence sequence in effect.FormulaSequences)
        {
            // As in the chip path, each sequence starts from a fresh copy of the caller's input
            // and chains formula outputs through the variables. A missing Link throws the same
            // way.
            Dictionary<string, object> variables = new(formulaInput);
            foreach (EffectFormula formula in sequence.Formulas)
            {
                // Map input in formula variables (name) with application variables (link)
                Dictionary<string, object> formulaInputValues = new();
                foreach (EffectParameter definition in formula.FormulaInput.GetParameters())
                {
                    if (!variables.TryGetValue(definition.Link, out object? value))
                    {
                        string msg = string.Format(
                            CultureInfo.InvariantCulture,
                            "Parameter link '{0}' not found for effect '{1}'",
                            definition.Link,
                            effect);
                        throw new InvalidOperationException(msg);
                    }

                    formulaInputValues.Add(definition.Name, value);
                }

                IReadOnlyDictionary<string, object> outputValues = formula.Execute(formulaInputValues, this.formulaProvider, hiidProperties);

                // Add to output to variables to be used by next formula
                foreach (KeyValuePair<string, object> item in outputValues)
                {
                    variables.Add(item.Key, item.Value);
                    // Each output is also recorded as
                    // Effects.<EffectName>.Function.<FormulaName>.<key>, so formula "Calc" of
                    // effect "Tone" returning "Db" gives "Effects.Tone.Function.Calc.Db". Unlike
                    // the variables, this dictionary spans all sequences. The same formula name
                    // and output key in two sequences therefore makes the Add below throw
                    // ArgumentException.
                    string outputName = string.Format(
                        CultureInfo.InvariantCulture,
                        "Effects.{0}.Function.{1}.{2}",
                        effect.EffectName,
                        formula.FormulaName,
                        item.Key);
                    outputResult.Add(outputName, item.Value);
                }
            }
        }

        // Get simulation effects, either output or input in effect definition
        List<SimulationEffectResult> resultCollection =
        [
        ];

        // Mappings are built from the hiid properties once per call, after every formula has run.
        SimulationMappings simulationMappings = this.simulationMappingsFactory.Create(hiidProperties);
        foreach (KeyValuePair<string, object> output in outputResult)
        {
            // Keys without a mapping are dropped. A mapped key yields a result named with the
            // simulation name and carrying the value stored under the dotted key.
            if (simulationMappings.TryGetValue(output.Key, out string? simulationName))
            {
                resultCollection.Add(new()
                {
                    EffectName  = effect.EffectName,
                    Name        = simulationName,
                    Value       = output.Value,
                    Scope       = effect.EffectScope,
                    ScopeRecord = scopeRecord,
                });
            }
        }

        return resultCollection;
    }
}
