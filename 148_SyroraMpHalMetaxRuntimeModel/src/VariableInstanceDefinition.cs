/*
 * Binds a variable definition to a concrete parent node, as created by
 * VariableDefinition.CreateInstance. Shape, address and type data read through to the definition,
 * while Content and MemoryTypes are held by the instance itself. The locator is resolved once,
 * from the parent's ancestors, during construction.
 */
using Syrora.MpHal.MetaxRuntimeModel.Converter;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class VariableInstanceDefinition : Node, IVariableDefinition
    {
        private readonly VariableDefinition variableDefinition;
        private readonly Locator sopiLocator;

        public VariableInstanceDefinition(VariableDefinition variableDefinition, Node parent)
        {
            this.variableDefinition = variableDefinition;
            // The locator is looked up before this node joins the parent, and it is null when the
            // ancestor search finds nothing.
            this.sopiLocator = parent.FindSopiLocatorInAncestors()?.GetLocator(null, false);

            parent.AddChild(this);
        }

        public override string Name => variableDefinition.Name;

        /// <summary>
        /// We cannot trust parent to be luckily in sync with this
        /// </summary>
        public int Id { get; internal set; }

        public new IVariableDefinition Prototype
        {
            get => base.Prototype as IVariableDefinition;
            // A value that is not a Node is stored as null.
            set => base.Prototype = value as Node;
        }

        public override string Kind => variableDefinition.Kind;

        public int Extent => variableDefinition.Extent;
        public int[] Dimensions => variableDefinition.Dimensions;

        public int[] Distances => variableDefinition.Distances;
        public int[] Extents => variableDefinition.Extents;
        public ContentType Content { get; set; }

        public MemoryTypes MemoryTypes { get; set; }

        public int TotalCount => variableDefinition.TotalCount;

        public int RowCount => variableDefinition.RowCount;

        public int ColumnCount => variableDefinition.ColumnCount;

        public int Address => variableDefinition.Address;
        public int Wo => variableDefinition.Wo;

        public Primitive Primitive => variableDefinition.Primitive;
        public Storage Storage => variableDefinition.Storage;
        public Access Access => variableDefinition.Access;
        public VariableConverter Converter => variableDefinition.Converter;

        public bool Volatile => variableDefinition.Volatile;

        public VariableTypes VariableType
        {
            get => variableDefinition.VariableType;
            // Writes through to the shared definition, so it changes the type seen by every
            // instance of that definition.
            set { variableDefinition.VariableType = value; }
        }

        public ScopeTypes Scope
        {
            get => variableDefinition.Scope;
            // Assignments are ignored, and Scope always comes from the definition.
            set { }
        }

        public Locator GetLocator(string entry = null, bool activate = false)
        {
            // Arguments are ignored, and the locator captured in the constructor is returned.
            return sopiLocator;
        }
    }
}
