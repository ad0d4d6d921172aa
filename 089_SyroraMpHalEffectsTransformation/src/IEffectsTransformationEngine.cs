using System.Collections.Generic;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    /// <summary>
    /// Represents a proxy to the Effects Transformation Engine within the Dataflow.
    /// </summary>
    public interface IEffectsTransformationEngine
    {
        /// <summary>
        /// Transforms the effects from the given configuration dictionary into chip effect results.
        /// </summary>
        /// <param name="container">The actual effect transformation configuration container.</param>
        /// <returns>The chip transformation result.</returns>
        IEnumerable<ChipEffectResult> TransformToChip(EffectSelectionContainer container);

        /// <summary>
        /// Transforms the effects from the given configuration dictionary into simulation effect results.
        /// </summary>
        /// <param name="container">The actual effect transformation configuration container.</param>
        /// <returns>The simulation transformation result.</returns>
        IEnumerable<SimulationEffectResult> TransformToSimulation(EffectSelectionContainer container);

        /// <summary>
        /// Gets a single effect with all its states and their configurations.
        /// </summary>
        /// <param name="hiidProperties">Used to find the file(s) to process.</param>
        /// <param name="effectName">Name of the effect to process.</param>
        /// <returns>The effect.</returns>
        EffectDefinition GetEffect(IReadOnlyDictionary<string, object> hiidProperties, string effectName);

        /// <summary>
        /// Gets a single of more effects, each with all its states and their configurations.
        /// </summary>
        /// <param name="hiidProperties">Used to find the file(s) to process.</param>
        /// <param name="effectNames">Names of the effects to be returned.</param>
        /// <returns>The effect.</returns>
        /// <remarks>
        /// <para>As there is a certain overhead reading from disk and creating the configuration in memory, as described in the documentation for the MP HAL Effects Editor / Manager, there is also for this method call.</para>
        /// <para>Making one call fetching a lot of effects with all their states are seen as faster than making multiple calls returning single effects.</para>
        /// </remarks>
        IEnumerable<EffectDefinition> GetEffects(IReadOnlyDictionary<string, object> hiidProperties, params string[] effectNames);

        /// <summary>
        /// Gets a single effect state with its configuration.
        /// </summary>
        /// <param name="hiidProperties">Used to find the file(s) to process.</param>
        /// <param name="effectName">Name of the effect to process.</param>
        /// <param name="stateName">Name of the state to process.</param>
        /// <returns>The effect state configuration.</returns>
        EffectStateDefinition GetEffectState(IReadOnlyDictionary<string, object> hiidProperties, string effectName, string stateName);

        /// <summary>
        /// Gets a list of effects and their states with configuration. Each element contains: EffectName, StateName, Selection and Content.
        /// </summary>
        /// <param name="hiidProperties">Used to find the file(s) to process.</param>
        /// <param name="effectNames">Names of the effects to be returned.</param>
        /// <returns>The effect state configurations.</returns>
        /// <remarks>
        /// <para>As there is a certain overhead reading from disk and creating the configuration in memory, as described in the documentation for the MP HAL Effects Editor / Manager, there is also for this method call.</para>
        /// <para>Making one call fetching a lot of effects with all their states are seen as faster than making multiple calls returning single effects.</para>
        /// </remarks>
        IEnumerable<EffectStateDefinition> GetEffectStates(IReadOnlyDictionary<string, object> hiidProperties, params string[] effectNames);

        /// <summary>
        /// Gets a number of selections including all parameterised effects (selections and states) and their scopes based on the HIID properties.
        /// </summary>
        /// <param name="hiidProperties">Used to find the file(s) to process.</param>
        /// <param name="effectNames">Names of the effects to be returned.</param>
        /// <returns>The scope definition (selection).</returns>
        EffectSelectionContainer GetFactoryEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties, params string[] effectNames);

        /// <summary>
        /// Gets the scope selections in the flow scope. This includes program, device class, platform, customer, product id, hardware mask and software mask.
        /// </summary>
        /// <param name="program">The program to retrieve info about, e.g. '60xx', 'sr761u', 'sr750u' or 'sr750'.</param>
        /// <returns>The scope selections.</returns>
        IEnumerable<ScopeSelection> GetScopeSelection(string program);
    }
}
