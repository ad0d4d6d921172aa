#pragma warning disable SA1615 // Element return value should be documented
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The ControlDefinition.
    /// </summary>
    internal class ControlDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDefinition"/> class.
        /// </summary>
        /// <param name="controlVector">The control vector<see cref="ControlVectorDefinition"/>.</param>
        public ControlDefinition(ControlVectorDefinition controlVector)
        {
            this.ControlVector = controlVector;
            // ToDictionary throws if two instances share a ScopeRecord, so record names must be
            // unique within one control vector.
            this.ControlVectorInstances = controlVector.Instances.ToDictionary(v => v.ScopeRecord, v => v);
        }

        /// <summary>
        /// Gets the ControlVector.
        /// </summary>
        public ControlVectorDefinition ControlVector { get; private set; }

        /// <summary>
        /// Gets the ControlVectorInstances.
        /// </summary>
        public IDictionary<string, ControlVectorInstanceDefinition> ControlVectorInstances { get; private set; }
    }

    /// <summary>
    /// The ControlDefinitionTable.
    /// </summary>
    internal class ControlDefinitionTable
    {
        private readonly IDictionary<ScopeTypes, ControlDefinition> controlScopes;
        private readonly ProgramControlDefinitionTable programControlDefinitions;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDefinitionTable"/> class.
        /// </summary>
        /// <param name="controlDefinitions">The controlDefinitions<see cref="IEnumerable{ControlDefinition}"/>.</param>
        /// <param name="cycleConfigurations">The cycleConfigurations<see cref="IEnumerable{IProgramCycleConfigDefinition}"/>.</param>
        /// <param name="cycleControls">The cycleControls<see cref="IEnumerable{IProgramCycleControlDefinition}"/>.</param>
        internal ControlDefinitionTable(
            IEnumerable<ControlDefinition> controlDefinitions,
            IEnumerable<IProgramCycleConfigDefinition> cycleConfigurations,
            IEnumerable<IProgramCycleControlDefinition> cycleControls)
        {
            // Keyed by scope; ToDictionary throws on duplicate scopes, and every definition whose
            // name fails to parse maps to the same int.MinValue scope, so two such names also
            // throw here.
            var cscps = controlDefinitions.ToDictionary(cd => cd.ControlVector.Scope);
            this.controlScopes = cscps;
            this.programControlDefinitions = new ProgramControlDefinitionTable(cycleConfigurations, cycleControls);
        }

        /// <summary>
        /// Gets the Scopes.
        /// </summary>
        internal IEnumerable<ScopeTypes> Scopes => this.controlScopes.Keys;

        /// <summary>
        /// The SelectControlDefinition.
        /// </summary>
        /// <param name="scopeKey">The scopeKey<see cref="int"/>.</param>
        /// <returns>The <see cref="ControlDefinition"/>.</returns>
        private ControlDefinition SelectControlDefinition(int scopeKey)
        {
            // SingleOrDefault throws InvalidOperationException, not ArgumentException, when two
            // scopes share the same key; no match throws ArgumentException.
            return this.controlScopes.Values.SingleOrDefault(controlDefinition => controlDefinition.ControlVector.Key == scopeKey) ?? throw new ArgumentException($"The scope does not exists. ScopeKey: {scopeKey}", nameof(scopeKey));
        }

        /// <summary>
        /// The SelectControlVectorDefinition.
        /// </summary>
        /// <param name="scope">The scope<see cref="ScopeTypes"/>.</param>
        /// <returns>The <see cref="ControlVectorDefinition"/>.</returns>
        internal ControlVectorDefinition SelectControlVectorDefinition(ScopeTypes scope)
        {
            if (!this.controlScopes.TryGetValue(scope, out ControlDefinition controlScope))
            {
                throw new ArgumentException($"The scope does not exists. Scope: {scope}", nameof(scope));
            }

            return controlScope.ControlVector;
        }

        /// <summary>
        /// The SelectControlVectorDefinition.
        /// </summary>
        /// <param name="scopeKey">The scopeKey<see cref="int"/>.</param>
        /// <returns>The <see cref="ControlVectorDefinition"/>.</returns>
        internal ControlVectorDefinition SelectControlVectorDefinition(int scopeKey)
        {
            ControlDefinition controlScope = this.SelectControlDefinition(scopeKey);
            return controlScope.ControlVector;
        }

        /// <summary>
        /// The SelectControlItemDefinition.
        /// </summary>
        /// <param name="effectKey">The effectKey<see cref="int"/>.</param>
        /// <returns>The <see cref="ControlVectorItemDefinition"/>.</returns>
        internal ControlVectorItemDefinition SelectControlItemDefinition(int effectKey)
        {
            // Searches the items of every scope; an effect key must be unique across all scopes,
            // or SingleOrDefault throws InvalidOperationException.
            return this.controlScopes.Values.SelectMany(controlScope => controlScope.ControlVector.Elements).SingleOrDefault(element => element.Key == effectKey) ?? throw new ArgumentException($"No control item for the effect exists. EffectKey: {effectKey}", nameof(effectKey));
        }

        /// <summary>
        /// The SelectControlVectorInstanceDefinition.
        /// </summary>
        /// <param name="item">The item<see cref="IGenericValueElement"/>.</param>
        /// <returns>The <see cref="ControlVectorInstanceDefinition"/>.</returns>
        internal ControlVectorInstanceDefinition SelectControlVectorInstanceDefinition(IGenericValueElement item)
        {
            // Matches on both key and record value across all scopes. No match returns the default
            // KeyValuePair, whose Value is null, so callers get null rather than an exception;
            // more than one match throws.
            return this.controlScopes.Values.SelectMany(r => r.ControlVectorInstances).SingleOrDefault(r => (r.Value.Key == item.Key) && (r.Value.Value == item.Value)).Value;
        }

        /// <summary>
        /// The SelectControlVectorInstanceDefinition.
        /// </summary>
        /// <param name="scope">The scope<see cref="ScopeTypes"/>.</param>
        /// <param name="scopeRecord">The scopeRecord<see cref="string"/>.</param>
        /// <returns>The <see cref="ControlVectorInstanceDefinition"/>.</returns>
        internal ControlVectorInstanceDefinition SelectControlVectorInstanceDefinition(ScopeTypes scope, string scopeRecord)
        {
            if (!this.controlScopes.TryGetValue(scope, out ControlDefinition controlScope))
            {
                throw new ArgumentException($"The scope does not exists. Scope: {scope}", nameof(scope));
            }

            // Record lookup is by exact ScopeRecord string, as stored by ControlDefinition.
            if (!controlScope.ControlVectorInstances.TryGetValue(scopeRecord, out ControlVectorInstanceDefinition controlInstance))
            {
                throw new ArgumentException($"The scope record does not exist. Looking for '{scopeRecord}' in '{scope}'", nameof(scopeRecord));
            }

            return controlInstance;
        }

        /// <summary>
        /// The SelectControlVectorInstanceDefinition.
        /// </summary>
        /// <param name="scopeKey">The scopeKey<see cref="int"/>.</param>
        /// <param name="scopeRecordKey">The scopeRecordKey<see cref="int"/>.</param>
        /// <returns>The <see cref="ControlVectorInstanceDefinition"/>.</returns>
        internal ControlVectorInstanceDefinition SelectControlVectorInstanceDefinition(int scopeKey, int scopeRecordKey)
        {
            ControlDefinition controlScope = this.SelectControlDefinition(scopeKey);
            // Matches only the record value within the chosen scope; two instances with the same
            // value make SingleOrDefault throw.
            return controlScope.ControlVectorInstances.Values.SingleOrDefault(controlInstanceDefinition => controlInstanceDefinition.Value == scopeRecordKey) ?? throw new ArgumentException($"The scope record does not exist. ScopeKey: {scopeKey}, ScopeRecordKey: {scopeRecordKey}'");
        }

        /// <summary>
        /// The SelectProgramCycleConfigurationDefinitions.
        /// </summary>
        /// <returns>The <see cref="IEnumerable{IProgramCycleConfigDefinition}"/>.</returns>
        internal IEnumerable<IProgramCycleConfigDefinition> SelectProgramCycleConfigurationDefinitions()
        {
            return this.programControlDefinitions.CycleConfigurations;
        }

        /// <summary>
        /// The SelectProgramCycleControlDefinitions.
        /// </summary>
        /// <returns>The <see cref="IEnumerable{IProgramCycleControlDefinition}"/>.</returns>
        internal IEnumerable<IProgramCycleControlDefinition> SelectProgramCycleControlDefinitions()
        {
            return this.programControlDefinitions.CycleControls;
        }
    }
}
