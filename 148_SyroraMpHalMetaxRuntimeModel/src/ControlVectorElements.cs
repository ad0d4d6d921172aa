namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

    /// <summary>
    /// Defines the <see cref="ControlVectorAuxiliaryDefinition" />.
    /// </summary>
    internal class ControlVectorAuxiliaryDefinition : Node
    {
        private readonly Lazy<IVariableDefinition> element;
        private readonly Lazy<string> auxiliaryPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlVectorAuxiliaryDefinition"/> class.
        /// </summary>
        /// <param name="regionSelection">The regionSelection<see cref="RegionSelection"/>.</param>
        public ControlVectorAuxiliaryDefinition(RegionSelection regionSelection)
        {
            // Path and variable are resolved lazily, after the node has been attached to its
            // parent and given its child.
            this.Selection = regionSelection;
            this.element = new Lazy<IVariableDefinition>(
                () => Children.SingleOrDefault().Value as IVariableDefinition);

            // Builds the path from the nearest ControlVectorDefinition ancestor down, ending with
            // the variable name; for example node "A" under group "G" with variable "V" gives
            // "G.A.V". The ControlVectorDefinition's own name is not included.
            this.auxiliaryPath = new Lazy<string>(() =>
            {
                string path = this.Name;

                Node parentNode = this.Parent;

                while (parentNode != null)
                {
                    if (parentNode is ControlVectorDefinition)
                    {
                        return path + "." + this.element.Value.Name;
                    }
                    else
                    {
                        path = parentNode.Name + "." + path;
                    }

                    parentNode = parentNode.Parent;
                }

                // A node not placed under a ControlVectorDefinition has no path, and reading
                // AuxiliaryPath throws.
                throw new InvalidOperationException("Parent node was not found");
            });
        }

        /// <summary>
        /// Gets the AuxiliaryPath.
        /// </summary>
        public string AuxiliaryPath
        {
            get
            {
                return this.auxiliaryPath.Value;
            }
        }

        /// <summary>
        /// Gets the VariableDefinition.
        /// </summary>
        public IVariableDefinition VariableDefinition
        {
            get
            {
                return this.element.Value;
            }
        }

        /// <summary>
        /// Gets or sets the Selection.
        /// </summary>
        public RegionSelection Selection { get; private set; }

        /// <summary>
        /// The CreateInstance.
        /// </summary>
        /// <param name="valueIdFactory">The value id factory.</param>
        /// <param name="parent">The parent node.</param>
        /// <returns>The <see cref="IEnumerable{Node}"/>.</returns>
        protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node parent)
        {
            // Make sure we have valid parent node
            if (parent == null)
            {
                // Without a parent the instance would be unreachable, so none is created.
                return Enumerable.Empty<Node>();
            }

            // Copies the prototype's metadata onto an instance node, which the parent then owns.
            var instance = new ControlVectorInstanceAuxiliaryDefinition(this.Selection)
            {
                Kind = "Pack",
                Category = this.Category,
                AccessCode = this.AccessCode,
                Key = this.Key,
                Name = this.Name,
                Prototype = this,
            };

            // Add the instance to the parent instance
            parent.AddChild(instance);

            return new[] { instance };
        }
    }

    /// <summary>
    /// Defines the <see cref="ControlVectorAuxiliaryItem" />.
    /// </summary>
    internal class ControlVectorAuxiliaryItem : IControlVectorAuxiliaryItem
    {
        private readonly IInternalVariable auxiliaryControlVariable;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlVectorAuxiliaryItem"/> class.
        /// </summary>
        /// <param name="auxiliaryVariable">The auxiliaryVariable<see cref="IInternalVariable"/>.</param>
        /// <param name="controlPath">The controlPath<see cref="string"/>.</param>
        internal ControlVectorAuxiliaryItem(IInternalVariable auxiliaryVariable, string controlPath)
        {
            this.auxiliaryControlVariable = auxiliaryVariable;
            this.Path = controlPath;
        }

        /// <summary>
        /// Gets the Variable.
        /// </summary>
        public IVariable Variable
        {
            get
            {
                return this.auxiliaryControlVariable;
            }
        }

        /// <summary>
        /// Gets the VariableAddress.
        /// </summary>
        public int VariableAddress
        {
            get
            {
                return this.auxiliaryControlVariable.Definition.Address;
            }
        }

        /// <summary>
        /// Gets the Path.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public int Value
        {
            get
            {
                if (!this.Variable.HasValue())
                {
                    // -1 marks an unset variable, so it cannot be told apart from a stored -1.
                    return -1;
                }

                return Convert.ToInt32(this.Variable.ToPrimValue(Array.Empty<int>()));
            }

            set
            {
                this.Variable.SetPrimValue(value, Array.Empty<int>());
            }
        }

        /// <summary>
        /// Gets the Key.
        /// </summary>
        public int? Key
        {
            get
            {
                // Auxiliary items never carry an effect key.
                return null;
            }
        }

        /// <summary>
        /// The Equals.
        /// </summary>
        /// <param name="other">The other<see cref="IControlVectorItem"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool Equals(IControlVectorItem other)
        {
            return this.auxiliaryControlVariable.Equals(other.ControlVariable);
        }

        /// <summary>
        /// The GetHashCode.
        /// </summary>
        /// <returns>The <see cref="int"/>.</returns>
        public override int GetHashCode()
        {
            return this.auxiliaryControlVariable.GetHashCode();
        }

        /// <summary>
        /// The Equals.
        /// </summary>
        /// <param name="obj">The obj<see cref="object"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Equals(object obj)
        {
            // Two items are equal when they wrap the same variable.
            return obj is ControlVectorAuxiliaryItem other
                && this.auxiliaryControlVariable.Equals(other.auxiliaryControlVariable);
        }
    }

    /// <summary>
    /// Defines the <see cref="ControlVectorDefinition" />.
    /// </summary>
    internal class ControlVectorDefinition : Node
    {
        private readonly Lazy<ControlVectorPointerDefinition> pointer;
        private readonly Lazy<IEnumerable<ControlVectorItemDefinition>> elements;
        private readonly Lazy<IEnumerable<ControlVectorAuxiliaryDefinition>> auxiliarElements;
        private readonly Lazy<IEnumerable<ControlVectorFillerDefinition>> fillerElements;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlVectorDefinition"/> class.
        /// </summary>
        /// <param name="selection">The selection<see cref="RegionSelection"/>.</param>
        public ControlVectorDefinition(RegionSelection selection)
        {
            this.Selection = selection;
            this.Instances = new List<ControlVectorInstanceDefinition>();
            // Child lists are computed once on first access; children added after that are not
            // seen.
            this.elements = new Lazy<IEnumerable<ControlVectorItemDefinition>>(
                () => (from item in this
                         where item is ControlVectorItemDefinition
                         select item as ControlVectorItemDefinition).ToArray());

            this.auxiliarElements = new Lazy<IEnumerable<ControlVectorAuxiliaryDefinition>>(
                () => (from item in this
                         where item is ControlVectorAuxiliaryDefinition
                         select item as ControlVectorAuxiliaryDefinition).ToArray());

            this.fillerElements = new Lazy<IEnumerable<ControlVectorFillerDefinition>>(
                () => (from item in this
                         where item is ControlVectorFillerDefinition
                         select item as ControlVectorFillerDefinition).ToArray());

            // A control vector may have at most one pointer child; two make SingleOrDefault throw.
            this.pointer = new Lazy<ControlVectorPointerDefinition>(
                () => this.OfType<ControlVectorPointerDefinition>().SingleOrDefault());
        }

        /// <summary>
        /// Gets the Scope.
        /// </summary>
        public ScopeTypes Scope
        {
            get
            {
                // A name that is not a ScopeTypes member yields int.MinValue cast to the enum
                // instead of throwing.
                if (!Enum.TryParse(this.Name, out ScopeTypes scope))
                {
                    return (ScopeTypes)int.MinValue;
                }

                return scope;
            }
        }

        /// <summary>
        /// Gets the Elements.
        /// </summary>
        public IEnumerable<ControlVectorItemDefinition> Elements
        {
            get
            {
                return this.elements.Value;
            }
        }

        /// <summary>
        /// Gets the AuxiliaryElements.
        /// </summary>
        public IEnumerable<ControlVectorAuxiliaryDefinition> AuxiliaryElements
        {
            get
            {
                return this.auxiliarElements.Value;
            }
        }

        /// <summary>
        /// Gets the FillerElements.
        /// </summary>
        public IEnumerable<ControlVectorFillerDefinition> FillerElements
        {
            get
            {
                return this.fillerElements.Value;
            }
        }

        /// <summary>
        /// Gets the PointerDefinition.
        /// </summary>
        public ControlVectorPointerDefinition PointerDefinition
        {
            get
            {
                return this.pointer.Value;
            }
        }

        /// <summary>
        /// Gets or sets the Selection.
        /// </summary>
        public RegionSelection Selection { get; private set; }

        /// <summary>
        /// Gets or sets the Instances.
        /// </summary>
        public List<ControlVectorInstanceDefinition> Instances { get; set; }

        /// <summary>
        /// The CreateInstance.
        /// </summary>
        /// <param name="valueIdFactory">The value id factory.</param>
        /// <param name="parent">The parent.</param>
        /// <returns>The <see cref="IEnumerable{Node}"/>.</returns>
        protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node parent)
        {
            // Returns the instances built earlier instead of creating new nodes.
            return this.Instances;
        }
    }

    /// <summary>
    /// Defines the <see cref="ControlVectorFillerDefinition" />.
    /// </summary>
    internal class ControlVectorFillerDefinition : Node
    {
        private readonly Lazy<IVariableDefinition> element;
        private readonly Lazy<string> fillerPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlVectorFillerDefinition"/> class.
        /// </summary>
        /// <param name="regionSelection">The regionSelection<see cref="RegionSelection"/>.</param>
        public ControlVectorFillerDefinition(RegionSelection regionSelection)
        {
            this.Selection = regionSelection;
            this.element = new Lazy<IVariableDefinition>(
                () => Children.SingleOrDefault().Value as IVariableDefinition);

            // Same path rule as for auxiliary entries: names from below the nearest
            // ControlVectorDefinition, joined with dots, plus the variable name.
            this.fillerPath = new Lazy<string>(() =>
            {
                string path = this.Name;

                Node parentNode = this.Parent;

                while (parentNode != null)
                {
                    if (parentNode is ControlVectorDefinition)
                    {
                        return path + "." + this.element.Value.Name;
                    }
                    else
                    {
                        path = parentNode.Name + "." + path;
                    }

                    parentNode = parentNode.Parent;
                }

                throw new InvalidOperationException("Parent node was not found");
            });
        }

        /// <summary>
        /// Gets the FillerPath.
        /// </summary>
        public string FillerPath
        {
            get
            {
                return this.fillerPath.Value;
            }
        }

        /// <summary>
        /// Gets the VariableDefinition.
        /// </summary>
        public IVariableDefinition VariableDefinition
        {
            get
            {
                return this.element.Value;
            }
        }

        /// <summary>
        /// Gets or sets the Selection.
        /// </summary>
        public RegionSelection Selection { get; private set; }

        /// <summary>
        /// The CreateInstance.
        /// </summary>
        /// <param name="valueIdFactory">The value id factory.</param>
        /// <param name="parent">The parent node.</param>
        /// <returns>The <see cref="IEnumerable{Node}"/>.</returns>
        protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node parent)
        {
            // Make sure we have valid parent node
            if (parent == null)
            {
                return Enumerable.Empty<Node>();
            }

            var instance = new ControlVectorInstanceFillerDefinition(this.Selection)
            {
                Kind = "Pack",
                Category = this.Category,
                AccessCode = this.AccessCode,
                Key = this.Key,
                Name = this.Name,
                Prototype = this,
            };

            // Add the instance to the parent instance
            parent.AddChild(instance);

            return new[] { instance };
        }
    }

    /// <summary>
    /// Defines the <see cref="ControlVectorFillerItem" />.
    /// </summary>
    internal class ControlVectorFillerItem : IControlVectorFillerItem
    {
        private readonly IInternalVariable fillerControlVariable;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlVectorFillerItem"/> class.
        /// </summary>
        /// <param name="fillerVariable">The fillerVariable<see cref="IInternalVariable"/>.</param>
        /// <param name="controlPath">The controlPath<see cref="string"/>.</param>
        internal ControlVectorFillerItem(IInternalVariable fillerVariable, string controlPath)
        {
            this.fillerControlVariable = fillerVariable;
            this.Path = controlPath;
        }

        /// <summary>
        /// Gets the Variable.
        /// </summary>
        public IVariable Variable
        {
            get
            {
                return this.fillerControlVariable;
            }
        }

        /// <summary>
        /// Gets the VariableAddress.
        /// </summary>
        public int VariableAddress
        {
            get
            {
                return this.fillerControlVariable.Definition.Address;
            }
        }

        /// <summary>
        /// Gets the Path.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public int Value
        {
            get
            {
                if (!this.Variable.HasValue())
                {
                    // -1 marks an unset variable and cannot be told apart from a stored -1.
                    return -1;
                }

                return Convert.ToInt32(this.Variable.ToPrimValue(Array.Empty<int>()));
            }

            set
            {
                this.Variable.SetPrimValue(value, Array.Empty<int>());
            }
        }

        /// <summary>
        /// Gets the Key.
        /// </summary>
        public int? Key
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The Equals.
        /// </summary>
        /// <param name="other">The other<see cref="IControlVectorItem"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool Equals(IControlVectorItem other)
        {
            return this.fillerControlVariable.Equals(other.ControlVariable);
        }

        /// <summary>
        /// The GetHashCode.
        /// </summary>
        /// <returns>The <see cref="int"/>.</returns>
        public override int GetHashCode()
        {
            return this.fillerControlVariable.GetHashCode();
        }

        /// <summary>
        /// The Equals.
        /// </summary>
        /// <param name="obj">The obj<see cref="object"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Equals(object obj)
        {
            // Two items are equal when they wrap the same variable.
            return obj is ControlVectorFillerItem other
                && this.fillerControlVariable.Equals(other.fillerControlVariable);
        }
    }

    /// <summary>
    /// Defines the <see cref="ControlVectorInstanceAuxiliaryDefinition" />.
    /// </summary>
    internal class ControlVectorInstanceAuxiliaryDefinition : Node
    {
        private readonly Lazy<IVariableDefinition> element;
        private readonly Lazy<string> auxiliaryPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlVectorInstanceAuxiliaryDefinition"/> class.
        /// </summary>
        /// <param name="regionSelection">The regionSelection<see cref="RegionSelection"/>.</param>
        public ControlVectorInstanceAuxiliaryDefinition(RegionSelection regionSelection)
        {
            this.Selection = regionSelection;
            this.element = new Lazy<IVariableDefinition>(
                () => Children.SingleOrDefault().Value as IVariableDefinition);

            // Here the walk stops at a ControlVectorInstanceDefinition, so this path is relative
            // to the instance, not the definition.
            this.auxiliaryPath = new Lazy<string>(() =>
            {
                string path = this.Name;

                Node parentNode = this.Parent;

                while (parentNode != null)
                {
                    if (parentNode is ControlVectorInstanceDefinition)
                    {
                        return path + "." + this.element.Value.Name;
                    }
                    else
                    {
                        path = parentNode.Name + "." + path;
                    }

                    parentNode = parentNode.Parent;
                }

                throw new InvalidOperationException("Parent node was not found");
            });
        }

        /// <summary>
        /// Gets the AuxiliaryPath.
        /// </summary>
        public string AuxiliaryPath
        {
            get
            {
                return this.auxiliaryPath.Value;
            }
        }

        /// <summary>
        /// Gets the VariableDefinition.
        /// </summary>
        public IVariableDefinition VariableDefinition
        {
            get
            {
                return this.element.Value;
            }
        }

        /// <summary>
        /// Gets or sets the Selection.
        /// </summary>
        public RegionSelection Selection { get; private set; }
    }
}
