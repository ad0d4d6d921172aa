/*
 * Models a control item inside a control vector instance. It lazily resolves its variable
 * definition from its single child, and a control path made of the names between it and the
 * enclosing ControlVectorInstanceDefinition, followed by the variable's name.
 */
using System;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class ControlVectorInstanceItemDefinition : ControlVectorInstanceItemDefinitionBase
    {
        private readonly Lazy<IVariableDefinition> element;
        private readonly Lazy<string> controlPath;

        public override string ControlPath => controlPath.Value;

        public override IVariableDefinition VariableDefinition => element.Value;

        public override RegionSelection Selection { get; set; }
        public ControlVectorInstanceItemDefinition(RegionSelection regionSelection)
        {
            Selection = regionSelection;
            // SingleOrDefault throws if the node has several children. The cast yields null when
            // the child value is not a variable definition.
            this.element = new Lazy<IVariableDefinition>(() =>
                Children.SingleOrDefault().Value as IVariableDefinition);

            this.controlPath = new Lazy<string>(() =>
            {
                var controlpath = Name;
                var parent = Parent;
                // With Name "GAIN" whose parent "EQ" sits directly under the instance, and
                // variable "RE", the loop yields "EQ.GAIN.RE". The instance's own name is never
                // part of the path.
                while (parent != null)
                {
                    if (parent is ControlVectorInstanceDefinition)
                    {
                        return $"{controlpath}.{element.Value.Name}";
                    }
                    controlpath = $"{parent.Name}.{controlpath}";
                    parent = parent.Parent;
                }
                // Throws when the loop runs out of ancestors without meeting a
                // ControlVectorInstanceDefinition.
                throw new InvalidOperationException("Parent node was not found");
            });
        }
    }
}
