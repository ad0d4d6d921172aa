/*
 * Definition node for one control vector item. It lazily resolves its variable definition from its
 * single child, and resolves its control path relative to the enclosing ControlVectorDefinition
 * through PathResolver. Its locator is built from its Key. CreateInstance turns it into a
 * ControlVectorInstanceItemDefinitionWrapper attached under the given instance parent.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using DefinitionParsers;

    /// <summary>
    /// ControlVectorDefinition Implementation.
    /// </summary>
    internal class ControlVectorItemDefinition : Node, ISopiLocatorProvider
    {
        private readonly Lazy<IVariableDefinition> element;
        private readonly Lazy<string> controlPath;

        private readonly Lazy<Locator> locator;

        public string ControlPath => this.controlPath.Value;

        public IVariableDefinition VariableDefinition => this.element.Value;

        public RegionSelection Selection { get; }

        public Locator GetLocator()
        {
            return this.locator.Value;
        }

        public ControlVectorItemDefinition(RegionSelection selection)
        {
            this.Selection = selection;

            // SingleOrDefault throws if more than one child exists. A non-variable child value
            // leaves this null.
            this.element = new Lazy<IVariableDefinition>(() =>
                this.Children.SingleOrDefault().Value as IVariableDefinition);

            this.controlPath = new PathResolver<ControlVectorDefinition>(this.element)
                .GetRelativePath();

            // Key.Value throws on first GetLocator call if this definition has no key.
            this.locator =
                new Lazy<Locator>(() => new EffectStateSelectionRamLocator {EffectKey = Key.Value});
        }

        /// <summary>
        /// With no parent there is nowhere to attach the instance, so nothing is created.
        /// </summary>
        protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node parent)
        {
            if (parent == null)
            {
                return Enumerable.Empty<Node>();
            }

            // The wrapper reads Name, Category, Key and Selection from this definition. Only Kind
            // and Prototype are set on it here.
            var node = new ControlVectorInstanceItemDefinitionWrapper(this){
                    Kind = "Pack",
                    Prototype = this
                };
                parent.AddChild(node);
            return new[] { node };
        }
    }
}
