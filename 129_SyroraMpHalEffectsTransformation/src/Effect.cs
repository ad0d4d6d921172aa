/*
 * Holds one effect's definition: its name, scope, named states, the input parameter specification
 * its formulas use, and its formula sequences. GetState returns the state whose name matches
 * exactly, or throws InvalidOperationException naming the state, effect and scope.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    internal class Effect
    {
        public Effect()
        {
            States = new List<EffectState>();
            FormulaSequences = new List<FormulaSequence>();
        }

        public string EffectName { get; set; }

        public string EffectScope { get; set; }

        public List<EffectState> States { get; set; }

        public ParameterSpecification FormulaInput { get; set; }

        public List<FormulaSequence> FormulaSequences { get; set; }

        public EffectState GetState(string stateName)
        {
            // SingleOrDefault also throws if two states share the requested name, so state names
            // must be unique within an effect.
            var state = States.SingleOrDefault(s => s.Name == stateName);
            if (state == null)
            {
                string msg = string.Format(CultureInfo.InvariantCulture, "State '{0}' was not found on effect '{1}' in scope '{2}.", stateName, EffectName, EffectScope);
                throw new System.InvalidOperationException(msg);
            }
            return state;
        }

        public override string ToString()
        {
            return EffectName;
        }
    }

}
