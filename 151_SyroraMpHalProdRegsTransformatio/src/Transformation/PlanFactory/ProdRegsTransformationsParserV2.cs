using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory
{
    /// <summary>
    /// Parses transformation parts. Handles transformation part for HW transformations package. And ProdRegs transformation package.
    /// </summary>
    internal class ProdRegsTransformationsParserV2 : IProdRegsTransformationsParser
    {
        private readonly IFunctionProviderFactory functionProviderFactory;

        /// <summary>
        /// Initializes a new instance of the ProdRegsTransformationsParserV2 class.
        /// </summary>
        public ProdRegsTransformationsParserV2( IFunctionProviderFactory functionProviderFactory )
        {
            this.functionProviderFactory = functionProviderFactory;
        }

        /// <summary>
        /// Parses HW transformations.
        /// </summary>
        /// <param name="hwTransformations">HW transformations</param>
        /// <param name="hiidProperties">External properties.</param>
        /// <returns>Transformation plan that can executed to transform the prod regs list to a new prod regs list.</returns>
        public ITransformationPlan ParseHwTransformationsPackage( HwTransformationsPackage hwTransformations,
                                                                  IReadOnlyDictionary<string, object> hiidProperties )
        {
            ArgumentNullException.ThrowIfNull( hwTransformations, nameof (hwTransformations) );
            // HW packages have no scope translation, so both tables start empty and every slot
            // lookup runs against an empty mapping.
            Dictionary<EffectRecord, string> slot2RecordTable
                                             = new Dictionary<EffectRecord, string>( /* no records */ 0 );
            Dictionary<string, string> slotInheritance = new Dictionary<string, string>( /* no slots */ 0 );
            IEnumerable<TransformationPart> parts
                = ParseTransformationParts( hwTransformations.TransformationParts, slot2RecordTable, slotInheritance,
                                            hiidProperties );
            return new TransformationPlan( parts );
        }

        /// <summary>
        /// Parses prod regs transformations.
        /// </summary>
        /// <param name="prodRegsTransformations">Prod Regs transformations</param>
        /// <param name="hiidProperties">External properties.</param>
        /// <returns>Transformation plan that can executed to transform the prod regs list to a new prod regs list.</returns>
        public ITransformationPlan ParseProdRegsTransformationsPackage(
            ProdRegsTransformationsPackage prodRegsTransformations, IReadOnlyDictionary<string, object> hiidProperties )
        {
            ArgumentNullException.ThrowIfNull( prodRegsTransformations, nameof (prodRegsTransformations) );
            // Both tables come from the same ScopeTranslation element and are shared by every
            // transformer in the package.
            Dictionary<EffectRecord, string> slot2RecordTable
                = ProdRegsTransformationsParserV1.ParseSlot2RecordTable( prodRegsTransformations.ScopeTranslation );
            Dictionary<string, string> slotInheritance
                = ProdRegsTransformationsParserV1.ParseProgramSlotInheritance(
                    prodRegsTransformations.ScopeTranslation );
            IEnumerable<TransformationPart> parts
                = ParseTransformationParts( prodRegsTransformations.TransformationParts, slot2RecordTable,
                                            slotInheritance, hiidProperties );
            return new TransformationPlan( parts );
        }

        /// <summary>
        /// Parses the transformation parts.
        /// </summary>
        /// <param name="parts">The Transformation parts to parse.</param>
        /// <param name="slot2RecordTable">Mapping from program slots and memory addresses to effect records.</param>
        /// <param name="slotInheritance">The inheritance relationships between records and slots.</param>
        /// <param name="hiidProperties">External properties.</param>
        /// <returns>Transformation parts.</returns>
        private IEnumerable<TransformationPart> ParseTransformationParts( XElement[] parts,
                                                                        Dictionary<EffectRecord, string> slot2RecordTable,
                                                                        Dictionary<string, string> slotInheritance,
                                                                        IReadOnlyDictionary<string, object>
                                                                            hiidProperties )
        {
            // ToList parses every part now, so a malformed part fails while the plan is built, not
            // later when it runs.
            return parts.Select( part => ParseTransformationPart( part, slot2RecordTable, slotInheritance, hiidProperties ) )
                        .ToList();
        }

        /// <summary>
        /// Parse a transformation part.
        /// </summary>
        /// <param name="part">The transformation part to parse.</param>
        /// <param name="slot2RecordTable">Mapping from program slots and memory addresses to effect records.</param>
        /// <param name="slotInheritance">The inheritance relationships between records and slots.</param>
        /// <param name="hiidProperties">External properties.</param>
        /// <returns>Parsed transformation part.</returns>
        private TransformationPart ParseTransformationPart( XElement part, Dictionary<EffectRecord, string> slot2RecordTable,
                                                            Dictionary<string, string> slotInheritance,
                                                            IReadOnlyDictionary<string, object> hiidProperties )
        {
            ArgumentNullException.ThrowIfNull( part, nameof (part) );
            // The name is read before the try block, so a missing name throws without the
            // TransformationName entry.
            XAttribute nameAttr = part.Attribute( "Name" ) ??
                                  throw new ArgumentException( "Missing 'Name' attribute on TransformationPart", nameof (part) );
            try
            {
                IEnumerable<Transformer> selection
                    = ParseSelectionTransformers( part.Element( "SelectionTransformers" ), slot2RecordTable,
                                                  slotInheritance, hiidProperties );
                IEnumerable<Transformer> content
                    = ParseContentTransformers( part.Element( "ContentTransformers" ), slot2RecordTable,
                                                slotInheritance, hiidProperties );
                // Selection transformers come before content transformers in the resulting part,
                // and this order is kept in the plan.
                return new TransformationPart( nameAttr.Value, selection.Concat( content ) );
            }
            catch ( Exception e )
            {
                // The part name is attached to the exception data so a failure deep inside a
                // transformer can be traced to its part; the original exception is rethrown with
                // its stack intact.
                e.Data[ "TransformationName" ] = nameAttr.Value;
                throw;
            }
        }

        /// <summary>
        /// Parses a list of selection transformers.
        /// </summary>
        /// <param name="transformers">XML element to parse.</param>
        /// <param name="slot2RecordTable">Mapping from program slots and memory addresses to effect records.</param>
        /// <param name="slotInheritance">The inheritance relationships between records and slots.</param>
        /// <param name="hiidProperties">External properties.</param>
        /// <returns>List of transformers.</returns>
        private IEnumerable<Transformer> ParseSelectionTransformers( XElement transformers,
                                                                     Dictionary<EffectRecord, string> slot2RecordTable,
                                                                     Dictionary<string, string> slotInheritance,
                                                                     IReadOnlyDictionary<string, object> hiidProperties )
        {
            // A missing SelectionTransformers element is allowed and yields an empty list, so a
            // part may consist of content transformers only.
            if ( transformers == null ) return new List<SelectionTransformer>( /* no transformers */ 0 );
            return transformers.Elements().Select( transformer =>
                                                       ParseSelectionTransformer( transformer, slot2RecordTable,
                                                                                  slotInheritance,
                                                                                  hiidProperties ) ).ToList();
        }

        /// <summary>
        /// Parse a selection transformer.
        /// </summary>
        /// <param name="transformer">The selection transformer to parse.</param>
        /// <param name="slot2RecordTable">Mapping from program slots and memory addresses to effect records.</param>
        /// <param name="slotInheritance">The inheritance relationships between records and slots.</param>
        /// <param name="hiidProperties">External properties.</param>
        /// <returns>Parsed selection transformer.</returns>
        internal SelectionTransformer ParseSelectionTransformer( XElement transformer, Dictionary<EffectRecord, string> slot2RecordTable,
                                                                Dictionary<string, string> slotInheritance, IReadOnlyDictionary<string, object> hiidProperties )
        {
            ArgumentNullException.ThrowIfNull( transformer, nameof (transformer) );
            var source = ProdRegsTransformationsParserV1.CreateSlot2RecordsLookUp(
                transformer, slot2RecordTable, slotInheritance );
            var functions = ParseFunctions( transformer.Element( "Functions" ), hiidProperties ).ToList();
            var parameters = ProdRegsTransformationsParserV1.ParseParameters( transformer.Element( "Parameters" ) ).ToList();
            var transformations = ProdRegsTransformationsParserV1.ParseTransformations( transformer.Element( "Transformations" )).ToList();
            return new SelectionTransformer( source, functions, parameters, transformations);
        }

        /// <summary>
        /// Parses a list of content transform.
        /// </summary>
        /// <param name="transformers">XML element to parse.</param>
        /// <param name="slot2RecordTable">Mapping from program slots and memory addresses to effect records.</param>
        /// <param name="slotInheritance">The inheritance relationships between records and slots.</param>
        /// <param name="hiidProperties">External properties.</param>
        /// <returns>List of transformers.</returns>
        private IEnumerable<Transformer> ParseContentTransformers( XElement transformers,
                                                                     Dictionary<EffectRecord, string> slot2RecordTable,
                                                                     Dictionary<string, string> slotInheritance,
                                                                     IReadOnlyDictionary<string, object> hiidProperties )
        {
            // A missing ContentTransformers element is allowed and yields an empty list, unlike a
            // missing Variables element inside a content transformer, which throws.
            if ( transformers == null ) return new List<ContentTransformer>( /* no transformers */ 0 );
            return transformers.Elements().Select( transformer =>
                                                       ParseContentTransformer( transformer, slot2RecordTable,
                                                                                slotInheritance, hiidProperties ) ).ToList();
        }

        /// <summary>
        /// Parse a content transformer.
        /// </summary>
        /// <param name="transformer">The Content transformer to parse.</param>
        /// <param name="slot2RecordTable">Mapping from program slots and memory addresses to effect records.</param>
        /// <param name="slotInheritance">The inheritance relationships between records and slots.</param>
        /// <param name="hiidProperties">External properties.</param>
        /// <returns>Parsed Content transformer.</returns>
        internal ContentTransformer ParseContentTransformer( XElement transformer,
                                                           Dictionary<EffectRecord, string> slot2RecordTable,
                                                           Dictionary<string, string> slotInheritance,
                                                           IReadOnlyDictionary<string, object> hiidProperties )
        {
            ArgumentNullException.ThrowIfNull( transformer, nameof (transformer) );
            var source = ProdRegsTransformationsParserV1.CreateSlot2RecordsLookUp(
                transformer, slot2RecordTable, slotInheritance );
            var functions = ParseFunctions( transformer.Element( "Functions" ), hiidProperties ).ToList();
            var parameters = ProdRegsTransformationsParserV1.ParseParameters( transformer.Element( "Parameters" ) ).ToList();
            var linkAttr = transformer.Attribute( "Link" ) ??
                           throw new ArgumentException( "Missing 'Link' attribute on <ContentTransformer>", nameof (transformer) );
            var link = linkAttr.Value;
            var variables = ParseVariables( transformer.Element( "Variables" ) ).ToList();
            return new ContentTransformer( source, functions, parameters, link, variables);
        }

        /// <summary>
        /// A missing Functions element yields an empty list; only elements named Function are read,
        /// other children are ignored.
        /// </summary>
        internal IEnumerable<FunctionNode> ParseFunctions( XElement functions, IReadOnlyDictionary<string, object> hiidProperties )
        {
            if ( functions == null )
            {
                return new List<FunctionNode>( 0 );
            }
            // SRS-09680-TINY-CODE-DEFINITION-2
            var functionList = functions.Elements( "Function" ).Select( functionElement => ParseFunction( functionElement, hiidProperties ) )
                                      .ToList();
            // Functions are returned in call order, not document order, so a function comes after
            // the functions it depends on.
            var sortedFunctions = ProdRegsTransformationsParserV1.SortFunctionsInCallOrder( functionList );
            return sortedFunctions;
        }

        private FunctionNode ParseFunction( XElement functionElement, IReadOnlyDictionary<string, object> hiidProperties )
        {
            // SRS-09681-TINY-CODE-DEFINITION-3
            XAttribute idAttr = functionElement.Attribute( "Name" ) ??
                                throw new ArgumentException( "Missing 'Name' attribute on <Function>", nameof (functionElement) );
            XAttribute linkAttr = functionElement.Attribute( "Link" ) ??
                                  throw new ArgumentException( "Missing 'Link' attribute on <Function>", nameof (functionElement) );
            XAttribute formatAttr = functionElement.Attribute( "Format" ) ??
                                    throw new ArgumentException( "Missing 'format' attribute", nameof (functionElement) );
            var link = linkAttr.Value;
            var format = formatAttr.Value;
            // The executor is resolved while parsing, so an unknown format or link fails when the
            // plan is built and the HIID properties are fixed into each function node.
            var functionProvider = functionProviderFactory.GetFunctionProvider( format );
            var functionExecutor = functionProvider.GetFunctionExecutor( hiidProperties, link );
            // Missing Inputs or Outputs elements give empty lists, so a function may have neither.
            return new FunctionNode( idAttr.Value, link, format,
                                     functionElement.Element( "Inputs" )
                                                    ?.Elements( "Input" )
                                                    .Select( ProdRegsTransformationsParserV1.ParseParameterNode )
                                                    .ToList() ?? new List<ParameterNode>(),
                                     functionElement.Element( "Outputs" )
                                                    ?.Elements( "Output" )
                                                    .Select( ProdRegsTransformationsParserV1.ParseOutputNode )
                                                    .ToList() ?? new List<string>(),
                                     functionExecutor );
        }

        /// <summary>
        /// Parses a list of variables.
        /// </summary>
        /// <param name="variables">XML element to parse.</param>
        /// <returns>List of variables.</returns>
        private static IEnumerable<ParameterNode> ParseVariables( XElement variables )
        {
            // Every content transformer must carry a Variables element; an empty one is accepted
            // and gives no variables.
            ArgumentNullException.ThrowIfNull( variables, nameof(variables) );
            return variables.Elements().Select( ParseVariableNode ).ToList();
        }

        /// <summary>
        /// Parses a Variable to a Parameter Node
        /// </summary>
        /// <param name="parameter">XML element to parse.</param>
        private static ParameterNode ParseVariableNode(XElement parameter)
        {
            ArgumentNullException.ThrowIfNull( parameter, nameof(parameter) );
            var linkAttr = parameter.Attribute( "Link" ) ??
                           throw new ArgumentException( "Missing 'Link' attribute on <Variable> or <Input>", nameof(parameter) );
            var valueAttr = parameter.Attribute( "Value" );
            var typeAttr = parameter.Attribute( "Type" );
            var linkValueAttr = parameter.Attribute( "LinkValue" );
            // Exactly one of Value and LinkValue must be present; having both or neither throws.
            if ( valueAttr != null && linkValueAttr != null )
            {
                throw new ArgumentException( "Cannot have both an 'LinkValue' attribute and an 'Value' attribute on <Variable> or <Input>", nameof(parameter) );
            }
            if ( valueAttr == null && linkValueAttr == null )
            {
                throw new ArgumentException( "Must have either an 'LinkValue' attribute or an 'Value' attribute on <Variable> or <Input>", nameof(parameter) );
            }
            var inputs = parameter.Element( "Inputs" )?.Elements( "Input" ).ToList() ?? new List<XElement>( 0 );
            // Nested inputs are only allowed with LinkValue, because a literal Value has nothing
            // to feed them into.
            if(inputs.Any() && linkValueAttr == null)
            {
                throw new ArgumentException("Cannot have nested 'Inputs' without an 'LinkValue' attribute on <Variable> or <Input>", nameof(parameter));
            }
            // SRS-09682-TINY-CODE-DEFINITION-8
            var id = linkAttr.Value;
            var value = valueAttr?.Value;
            var type = typeAttr?.Value;
            // A literal Value with no Type defaults to "String"; a LinkValue node with no Type
            // keeps a null type.
            type ??= valueAttr != null ? "String" : null;
            return new ParameterNode(
                id,
                value,
                type,
                linkValueAttr?.Value,
                inputs.Select( ParseVariableNode ).ToList()
            );
        }
    }
}
