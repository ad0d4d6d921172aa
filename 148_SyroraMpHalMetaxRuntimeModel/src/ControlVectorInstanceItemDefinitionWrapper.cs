/*
 * Wraps a ControlVectorItemDefinition as an item of a control vector instance. Name, Category, Key
 * and Selection are read from the wrapped definition. Only the variable definition, the control
 * path and the locator are derived from this node's own place in the tree. All three are computed
 * lazily on first access and then cached, so the node must already be attached under its instance
 * and have its child before they are read.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using System.Linq;
    using DefinitionParsers;

    internal class ControlVectorInstanceItemDefinitionWrapper : ControlVectorInstanceItemDefinitionBase, ISopiLocatorProvider
    {
        private readonly ControlVectorItemDefinition controlVectorItemDefinition;
        private readonly Lazy<IVariableDefinition> element;
        private readonly Lazy<string> controlPath;

        private readonly Lazy<Locator> locator;

        public ControlVectorInstanceItemDefinitionWrapper(ControlVectorItemDefinition controlVectorItemDefinition)
        {
            this.controlVectorItemDefinition = controlVectorItemDefinition;

            // Resolved from this node's single child, not from the wrapped definition.
            // SingleOrDefault throws if there are several children.
            this.element = new Lazy<IVariableDefinition>(() =>
                Children.SingleOrDefault().Value as IVariableDefinition);

            // Builds the dotted path from the names between this node and the enclosing instance,
            // then appends the variable's name. Because Name is overridden, this node's segment is
            // the wrapped definition's name.
            this.controlPath = new Lazy<string>(() =>
            {
                var controlpath = Name;
                var parent = Parent;
                while (parent != null)
                {
                    if (parent is ControlVectorInstanceDefinition)
                    {
                        return $"{controlpath}.{element.Value.Name}";
                    }
                    controlpath = $"{parent.Name}.{controlpath}";
                    parent = parent.Parent;
                }
                throw new InvalidOperationException("Parent node was not found");
            });
            
            // EffectKey comes from the wrapped definition's Key and RecordKey from the parent
            // instance's index. Key.Value throws when the key is null, and the cast throws when
            // the direct parent is not a ControlVectorInstanceDefinition.
            this.locator =
                new Lazy<Locator>(() => new EffectStateSelectionNvramLocator {EffectKey = this.Key.Value, RecordKey = ((ControlVectorInstanceDefinition)this.Parent).Value});
        }

        public override string ControlPath => controlPath.Value;

        public override IVariableDefinition VariableDefinition => element.Value;

        public override RegionSelection Selection => controlVectorItemDefinition.Selection;

        public override string Name => controlVectorItemDefinition.Name;
        public override Category Category => controlVectorItemDefinition.Category;
        public override int? Key => controlVectorItemDefinition.Key;

        public Locator GetLocator()
        {
            return this.locator.Value;
        }
    }
}
