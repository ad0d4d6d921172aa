using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// ControlVectorDefinition Implementation.
    /// </summary>
    internal class ControlVectorInstanceDefinition : Node
    {

        /// <summary>
        /// Each Lazy list is built on first access from the children present then; children added
        /// afterwards are not seen.
        /// </summary>
        private readonly Lazy<IEnumerable<ControlVectorInstanceItemDefinitionBase>> elements;
        private readonly Lazy<ControlVectorInstancePointerDefinition> pointer;
        private readonly Lazy<IEnumerable<ControlVectorInstanceAuxiliaryDefinition>> auxiliaryElements;
        private readonly Lazy<IEnumerable<ControlVectorInstanceFillerDefinition>> fillerElements;

        /// <summary>
        /// Gets the key.
        /// </summary>
        public override int? Key => Prototype?.Key;

        /// <summary>
        /// Gets the key implemented as value for consistency reasons.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Gets the control vector elements.
        /// </summary>
        public IEnumerable<ControlVectorInstanceItemDefinitionBase> Elements => this.elements.Value;

        /// <summary>
        /// Gets the pointer to a control vector selection.
        /// </summary>
        /// <returns>The pointer to the control vector selection.</returns>
        public ControlVectorInstancePointerDefinition PointerDefinition => this.pointer.Value;

        /// <summary>
        /// Gets or sets which scope instance this control vector selects.
        /// </summary>
        public ScopeTypes Scope { get; set; }

        /// <summary>
        /// Gets which scope record this control vector selects.
        /// </summary>
        public string ScopeRecord => this.Name;

        /// <summary>
        /// The region selection passed in at construction.
        /// </summary>
        public RegionSelection Selection { get; }

        /// <summary>
        /// The prototype as a control vector definition; throws InvalidOperationException if the
        /// prototype is missing or of another type.
        /// </summary>
        public ControlVectorDefinition ControlVectorReference
        {
            get {
                if (this.Prototype is not ControlVectorDefinition prototype) 
                {
                    throw new InvalidOperationException("Control vector reference does not exists");
                }

                return prototype;
            }
        }

        public IEnumerable<ControlVectorInstanceAuxiliaryDefinition> AuxiliaryElements => this.auxiliaryElements.Value;

        public IEnumerable<ControlVectorInstanceFillerDefinition> FillerElements => this.fillerElements.Value;


        public ControlVectorInstanceDefinition(int index, RegionSelection selection)
        {
            this.Value = index;

            this.Selection = selection;

            this.elements = new Lazy<IEnumerable<ControlVectorInstanceItemDefinitionBase>>(() =>
                this.OfType<ControlVectorInstanceItemDefinitionBase>().ToArray());

            // SingleOrDefault gives null when there is no pointer child and throws when there is
            // more than one.
            this.pointer = new Lazy<ControlVectorInstancePointerDefinition>(() =>
                this.OfType<ControlVectorInstancePointerDefinition>().SingleOrDefault());

            this.auxiliaryElements = new Lazy<IEnumerable<ControlVectorInstanceAuxiliaryDefinition>>(() =>
                this.OfType<ControlVectorInstanceAuxiliaryDefinition>().ToArray());

            this.fillerElements = new Lazy<IEnumerable<ControlVectorInstanceFillerDefinition>>(() =>
                this.OfType<ControlVectorInstanceFillerDefinition>().ToArray());
        }
    }
}
