/*
 * Represents a named value in the plan whose value comes from a lookup delegate. That delegate is
 * either built from the node's own fields by InputParameterResolver or shared with another node.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class ParameterNode
    {
        public string Name { get; }

        public string Value { get; }

        public string Type { get; }

        public string Link { get; }

        public IEnumerable<ParameterNode> Inputs { get; }

        public Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object> ParameterLookUp { get; }

        /// <summary>
        /// Clones another node under a new name, reusing its lookup delegate instead of resolving a
        /// new one.
        /// </summary>
        public ParameterNode(string name, ParameterNode otherParameterNode)
        {
            Name = name;
            Value = otherParameterNode.Value;
            Type = otherParameterNode.Type;
            Link = otherParameterNode.Link;
            Inputs = otherParameterNode.Inputs;
            ParameterLookUp = otherParameterNode.ParameterLookUp;
        }

        public ParameterNode(string name, string value, string type, string link, IEnumerable<ParameterNode> inputs)
        {
            Name = name;
            Value = value;
            Type = type;
            Link = link;
            Inputs = inputs;
            // This is assigned last because the resolver receives this node, so every other field
            // must already be set.
            ParameterLookUp = InputParameterResolver.ResolveParameter(this);
        }

        public object LookUpParameterValue(IInputProvider inputProvider, IReadOnlyDictionary<string, object> functionOutputValues, ProgramSlotInfo programSlotInfo)
        {
            // Runs the delegate chosen at construction; the node keeps no cached result.
            return ParameterLookUp(inputProvider, functionOutputValues, programSlotInfo);
        }
    }
}
