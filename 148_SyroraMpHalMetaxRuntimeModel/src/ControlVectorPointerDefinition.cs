/*
 * Definition node for a control vector pointer. It lazily resolves its variable definition from
 * its single child, and resolves a path relative to the enclosing ControlVectorDefinition through
 * PathResolver. Its locator is keyed by its own Key. CreateInstance produces a
 * ControlVectorInstancePointerDefinition under a given instance parent and copies the identifying
 * fields across.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// ControlVectorDefinition Implementation.
    /// </summary>
    internal class ControlVectorPointerDefinition : Node, ISopiLocatorProvider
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

        public ControlVectorPointerDefinition(RegionSelection regionSelection)
        {
            Selection = regionSelection;
            // SingleOrDefault throws for several children. A non-variable child value leaves this
            // null.
            this.element = new Lazy<IVariableDefinition>(() =>
                this.Children.SingleOrDefault().Value as IVariableDefinition);

            this.pointerPath = new PathResolver<ControlVectorDefinition>(this.element)
                .GetRelativePath();

            // Built on first GetLocator call. Key.Value throws if no key is set by then.
            this.locator =
                new Lazy<Locator>(() => new ScopeRecordSelectionRamLocator {ScopeKey = this.Key.Value});
        }

        /// <summary>
        /// Returns an empty sequence when there is no parent to attach to.
        /// </summary>
        protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node parent)
        {
            if (parent == null)
            {
                return Enumerable.Empty<Node>();
            }

            // Key is copied here because the instance's locator reads its own Key. Without it,
            // GetLocator on the instance would throw.
            var elementDefinition = new ControlVectorInstancePointerDefinition(Selection){
                        Kind = "Pack",
                        Category = this.Category,
                        AccessCode = this.AccessCode,
                        Key = this.Key,
                        Name = this.Name,
                        Prototype = this
                    };
                    parent.AddChild(elementDefinition);
            return new[] { elementDefinition };
        }
    }
}
