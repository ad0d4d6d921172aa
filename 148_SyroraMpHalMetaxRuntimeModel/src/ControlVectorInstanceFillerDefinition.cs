/*
 * Models a filler entry of a control vector instance as a tree node. It lazily resolves the
 * entry's variable definition from its single child, and a dotted filler path from its ancestors
 * up to the enclosing ControlVectorInstanceDefinition.
 */
using System;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    using DefinitionParsers;

    internal class ControlVectorInstanceFillerDefinition : Node
    {
        private readonly Lazy<IVariableDefinition> element;
        private readonly Lazy<string> fillerPath;

        public string FillerPath => fillerPath.Value;
        public IVariableDefinition VariableDefinition => element.Value;

        public RegionSelection Selection { get;  }

        public ControlVectorInstanceFillerDefinition(RegionSelection regionSelection)
        {
            Selection = regionSelection;
            // SingleOrDefault throws when there is more than one child. A child value that is not
            // an IVariableDefinition yields null.
            this.element = new Lazy<IVariableDefinition>(() =>
                Children.SingleOrDefault().Value as IVariableDefinition);

            this.fillerPath = new Lazy<string>(() =>
            {
                var controlVectorFillerPath = Name;
                var parent = Parent;
                // Prefixes each ancestor's name until the enclosing instance is reached, leaving
                // the instance's own name out. For example, Name "F" under "G" under the instance,
                // with variable "V", gives "G.F.V".
                while (parent != null)
                {
                    if (parent is ControlVectorInstanceDefinition)
                    {
                        return $"{controlVectorFillerPath}.{element.Value.Name}";
                    }
                    controlVectorFillerPath = $"{parent.Name}.{controlVectorFillerPath}";
                    parent = parent.Parent;
                }
                // Reached only when no ancestor is a ControlVectorInstanceDefinition, so the path
                // cannot be resolved for a detached node.
                throw new InvalidOperationException("Parent node was not found");
            });
        }
    }
}
