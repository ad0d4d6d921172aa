/*
 * Models the pointer entry of a control vector instance. It lazily resolves the pointer's variable
 * definition from its single child, and a dotted pointer path up to the enclosing
 * ControlVectorInstanceDefinition. It also provides a locator that pairs its own key with the
 * parent instance's index.
 */
using System;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class ControlVectorInstancePointerDefinition : Node, ISopiLocatorProvider
    {
        private readonly Lazy<IVariableDefinition> element;
        private readonly Lazy<string> pointerPath;

        private readonly Lazy<Locator> locator;

        public string PointerPath => this.pointerPath.Value;
        public IVariableDefinition VariableDefinition => this.element.Value;


        public RegionSelection Selection { get; }

        public Locator GetLocator()
        {
            return this.locator.Value;
        }

        public ControlVectorInstancePointerDefinition(RegionSelection regionSelection)
        {
            Selection = regionSelection;
            // SingleOrDefault throws for more than one child. A child value of another type leaves
            // VariableDefinition null.
            this.element = new Lazy<IVariableDefinition>(() =>
                this.Children.SingleOrDefault().Value as IVariableDefinition);

            this.pointerPath = new Lazy<string>(() =>
            {
                var controlVectorPointerPath = this.Name;
                var parent = this.Parent;
                // Ancestor names are prepended until the enclosing instance is reached. For
                // example, Name "PTR" directly under the instance, with variable "SEL", gives
                // "PTR.SEL".
                while (parent != null)
                {
                    if (parent is ControlVectorInstanceDefinition)
                    {
                        return $"{controlVectorPointerPath}.{this.element.Value.Name}";
                    }
                    controlVectorPointerPath = $"{parent.Name}.{controlVectorPointerPath}";
                    parent = parent.Parent;
                }
                throw new InvalidOperationException("Parent node was not found");
            });
            
            // ScopeKey is this node's Key, which ControlVectorPointerDefinition.CreateInstance
            // copies from the definition. Key.Value throws if it is null, and the cast requires
            // the direct parent to be an instance.
            this.locator = new Lazy<Locator>(() =>
                    new ScopeRecordSelectionNvramLocator { ScopeKey = Key.Value, RecordKey = ((ControlVectorInstanceDefinition)Parent).Value });
        }
    }
}
