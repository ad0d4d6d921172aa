/*
 * Turns the XML of a transformation package into a TransformationPlan of transformation parts,
 * each listing its selection transformers before its content transformers. The scope translation
 * is read first into two tables: effect record to program slot, and slot to the slot it inherits
 * from. Every transformer's Scope attribute is then resolved against these tables into groups of
 * records per slot. Functions get their executors from the function provider factory while parsing
 * and are reordered so that producers come before consumers. A missing required attribute throws
 * ArgumentException naming the attribute and the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory
{
    /// <summary>
    /// Parses transformation packages older than version 5.0, and holds the parsing of the elements that both
    /// package versions share (scope translation, parameters, transformations, function inputs and outputs).
    /// </summary>
    /// <remarks>
    /// The scope translation maps effect records onto production-register program slots:
    /// <code>
    /// &lt;ProdRegsProgramSlot2RecordTable&gt;
    ///   &lt;ProgramSlot Name="P2" InheritSlot="P1"&gt;
    ///     &lt;Record Scope="Program" Name="2" /&gt;
    ///   &lt;/ProgramSlot&gt;
    /// &lt;/ProdRegsProgramSlot2RecordTable&gt;
    /// </code>
    /// A transformer names the effect scope it writes with its Scope attribute.
    /// </remarks>
    internal class ProdRegsTransformationsParserV1 : IProdRegsTransformationsParser
    {
        /// <summary>
        /// Chooses a function provider by each Function's Format attribute; it is used only while
        /// parsing functions.
        /// </summary>
        private readonly IFunctionProviderFactory functionProviderFactory;

        public ProdRegsTransformationsParserV1( IFunctionProviderFactory functionProviderFactory )
        {
            this.functionProviderFactory = functionProviderFactory;
        }

        public ITransformationPlan ParseProdRegsTransformationsPackage( ProdRegsTransformationsPackage prodRegsTransformations,
                                                                        IReadOnlyDictionary<string, object> hiidProperties )
        {
            // Both tables come from the same ScopeTranslation element. A package without one gives
            // empty tables, so all of its transformers take the general-scope group.
            ArgumentNullException.ThrowIfNull( prodRegsTransformations, nameof (prodRegsTransformations) );
            var slot2RecordTable = ParseSlot2RecordTable( prodRegsTransformations.ScopeTranslation );
            var slotInheritance = ParseProgramSlotInheritance( prodRegsTransformations.ScopeTranslation );
            return new TransformationPlan( ParseTransformationParts( prodRegsTransformations.TransformationParts, slot2RecordTable,
                                                                     slotInheritance, hiidProperties ) );
        }

        public ITransformationPlan ParseHwTransformationsPackage( HwTransformationsPackage hwTransformations,
                                                                  IReadOnlyDictionary<string, object> hiidProperties )
        {
            ArgumentNullException.ThrowIfNull( hwTransformations, nameof (hwTransformations) );
            // Hardware packages have no scope translation, so every transformer here gets the
            // single group without a program slot.
            return new TransformationPlan( ParseTransformationParts( hwTransformations.TransformationParts,
                                                                     new Dictionary<EffectRecord, string>( 0 ),
                                                                     new Dictionary<string, string>( 0 ), hiidProperties ) );
        }

        /// <summary>
        /// Maps every effect record of the scope translation onto the program slot it belongs to.
        /// </summary>
        internal static Dictionary<EffectRecord, string> ParseSlot2RecordTable( XElement scopeTranslation )
        {
            var table = new Dictionary<EffectRecord, string>();
            if ( scopeTranslation == null )
            {
                return table;
            }

            // Descendants matches ProgramSlot elements at any depth below the translation, not
            // only direct children.
            foreach ( var slot in scopeTranslation.Descendants( "ProgramSlot" ) )
            {
                var slotName = RequiredAttribute( slot, "Name", "ProgramSlot" );
                foreach ( var record in slot.Elements( "Record" ) )
                {
                    // Add throws ArgumentException if an equal record is already mapped, so a
                    // record listed under two slots fails the parse.
                    table.Add( new EffectRecord( RequiredAttribute( record, "Scope", "Record" ), RequiredAttribute( record, "Name", "Record" ) ),
                               slotName );
                }
            }

            return table;
        }

        /// <summary>
        /// Gives, for every program slot that inherits, the slot its missing values come from.
        /// </summary>
        internal static Dictionary<string, string> ParseProgramSlotInheritance( XElement scopeTranslation )
        {
            if ( scopeTranslation == null )
            {
                return new Dictionary<string, string>( 0 );
            }

            // Slots with no InheritSlot, or an empty one, are left out; for the remarks' table
            // this gives {P2: P1}. ToDictionary throws if two inheriting slots share a name.
            return scopeTranslation.Descendants( "ProgramSlot" )
                                   .Select( slot => new ProgramSlotInheritNode( RequiredAttribute( slot, "Name", "ProgramSlot" ),
                                                                                slot.Attribute( "InheritSlot" )?.Value ) )
                                   .Where( node => !string.IsNullOrEmpty( node.InheritSlot ) )
                                   .ToDictionary( node => node.Name, node => node.InheritSlot );
        }

        /// <summary>
        /// Groups the records of the transformer's scope by their source program slot. A scope with no
        /// records in the table (general scope) gives one group without a program slot.
        /// </summary>
        internal static ILookup<ProgramSlotInfo, EffectRecord> CreateSlot2RecordsLookUp( XElement transformer,
                                                                                        Dictionary<EffectRecord, string> slot2RecordTable,
                                                                                        Dictionary<string, string> slotInheritance )
        {
            ArgumentNullException.ThrowIfNull( transformer, nameof (transformer) );
            // A transformer without a Scope attribute matches no records because of the scope !=
            // null check, and so falls into the general case with a null scope.
            var scope = transformer.Attribute( "Scope" )?.Value;
            var records = slot2RecordTable.Where( entry => scope != null && entry.Key.Scope == scope ).ToList();
            if ( records.Count == 0 )
            {
                // General case: one record with the scope and no name, keyed by a slot info that
                // has neither a slot nor an inherited slot.
                return new[] { new EffectRecord( scope, null ) }.ToLookup( _ => new ProgramSlotInfo( null, null ) );
            }

            // Example with the remarks' table: scope Program finds record (Program, 2) in slot P2,
            // which inherits P1, giving group (P2, P1) with [(Program, 2)]. Slots that inherit
            // nothing get a null inherited slot.
            return records.ToLookup( entry => new ProgramSlotInfo( entry.Value, slotInheritance.GetValueOrDefault( entry.Value ) ),
                                     entry => entry.Key );
        }

        internal static IEnumerable<ParameterNode> ParseParameters( XElement parameters )
        {
            if ( parameters == null )
            {
                return new List<ParameterNode>( 0 );
            }

            // Only direct Parameter children are read, and the list is built at once rather than
            // left as a lazy query over the XML.
            return parameters.Elements( "Parameter" ).Select( ParseParameterNode ).ToList();
        }

        /// <summary>
        /// Each transformation holds its conditions and the effect states it selects. Condition values are
        /// compared without regard to case, so they are kept upper case.
        /// </summary>
        internal static IEnumerable<TransformationNode> ParseTransformations( XElement transformations )
        {
            if ( transformations == null )
            {
                return new List<TransformationNode>( 0 );
            }

            // A missing Conditions or Results element gives an empty list, so a transformation
            // with no conditions is still kept.
            return transformations.Elements( "Transformation" )
                                  .Select( transformation => new TransformationNode(
                                               transformation.Element( "Conditions" )?.Elements( "Condition" ).Select( ParseConditionNode ).ToList()
                                               ?? new List<ConditionNode>( 0 ),
                                               transformation.Element( "Results" )?.Elements( "Result" ).Select( ParseParameterNode ).ToList()
                                               ?? new List<ParameterNode>( 0 ) ) )
                                  .ToList();
        }

        /// <summary>
        /// Orders the functions so that each comes after the functions whose outputs it reads
        /// ("Functions.&lt;name&gt;.&lt;output&gt;" links); a cycle throws.
        /// </summary>
        internal static IEnumerable<FunctionNode> SortFunctionsInCallOrder( List<FunctionNode> functions )
        {
            // ToDictionary throws if two functions share a Name.
            var byName = functions.ToDictionary( function => function.Name );
            var sorted = new List<FunctionNode>( functions.Count );
            var visiting = new HashSet<string>();
            var done = new HashSet<string>();

            // Depth-first visit: a function is appended only after every function it reads from,
            // so sorted ends up in topological order.
            void Visit( FunctionNode function )
            {
                if ( done.Contains( function.Name ) )
                {
                    return;
                }

                // A name still in visiting means the walk came back to it through its own
                // dependencies; for example, A reads B and B reads A.
                if ( !visiting.Add( function.Name ) )
                {
                    throw new InvalidOperationException( $"The function '{function.Name}' depends on its own output." );
                }

                foreach ( var dependency in CalledFunctions( function.Inputs ) )
                {
                    // Links to names not in this list are skipped and impose no order.
                    if ( byName.TryGetValue( dependency, out var calledFunction ) )
                    {
                        Visit( calledFunction );
                    }
                }

                visiting.Remove( function.Name );
                done.Add( function.Name );
                sorted.Add( function );
            }

            // Example: [A, B, C] with A reading C gives [C, A, B], because a dependency is pulled
            // in just before its first reader.
            functions.ForEach( Visit );
            return sorted;
        }

        internal static ParameterNode ParseParameterNode( XElement parameter )
        {
            ArgumentNullException.ThrowIfNull( parameter, nameof (parameter) );
            var name = RequiredAttribute( parameter, "Name", parameter.Name.LocalName );
            var value = parameter.Attribute( "Value" )?.Value;
            var link = parameter.Attribute( "Link" )?.Value;
            // At least one of Value and Link is required; both may be present.
            if ( value == null && link == null )
            {
                throw new ArgumentException( $"Must have either a 'Link' attribute or a 'Value' attribute on <{parameter.Name.LocalName}> '{name}'",
                                             nameof (parameter) );
            }

            // Type defaults to String only for literal values; a link-only parameter without a
            // Type keeps a null type.
            var type = parameter.Attribute( "Type" )?.Value ?? ( value != null ? "String" : null );
            // Nested Input elements are parsed recursively under the same rules, so links can sit
            // at any depth.
            var inputs = parameter.Element( "Inputs" )?.Elements( "Input" ).Select( ParseParameterNode ).ToList()
                         ?? new List<ParameterNode>( 0 );
            return new ParameterNode( name, value, type, link, inputs );
        }

        internal static string ParseOutputNode( XElement output )
        {
            ArgumentNullException.ThrowIfNull( output, nameof (output) );
            return RequiredAttribute( output, "Name", "Output" );
        }

        private IEnumerable<TransformationPart> ParseTransformationParts( XElement[] parts, Dictionary<EffectRecord, string> slot2RecordTable,
                                                                        Dictionary<string, string> slotInheritance,
                                                                        IReadOnlyDictionary<string, object> hiidProperties )
        {
            // Every child element of SelectionTransformers or ContentTransformers counts as a
            // transformer, whatever its name. All transformers are built eagerly, so executors are
            // fetched and errors raised at parse time. A content transformer must have a Link
            // attribute and a Variables element.
            return ( parts ?? Array.Empty<XElement>() )
                   .Select( part => new TransformationPart(
                                RequiredAttribute( part, "Name", "TransformationPart" ),
                                ( part.Element( "SelectionTransformers" )?.Elements() ?? Enumerable.Empty<XElement>() )
                                .Select( transformer => (Transformer)new SelectionTransformer(
                                             CreateSlot2RecordsLookUp( transformer, slot2RecordTable, slotInheritance ),
                                             ParseFunctions( transformer.Element( "Functions" ), hiidProperties ),
                                             ParseParameters( transformer.Element( "Parameters" ) ).ToList(),
                                             ParseTransformations( transformer.Element( "Transformations" ) ).ToList() ) )
                                .Concat( ( part.Element( "ContentTransformers" )?.Elements() ?? Enumerable.Empty<XElement>() )
                                         .Select( transformer => new ContentTransformer(
                                                      CreateSlot2RecordsLookUp( transformer, slot2RecordTable, slotInheritance ),
                                                      ParseFunctions( transformer.Element( "Functions" ), hiidProperties ),
                                                      ParseParameters( transformer.Element( "Parameters" ) ).ToList(),
                                                      RequiredAttribute( transformer, "Link", "ContentTransformer" ),
                                                      transformer.Element( "Variables" )?.Elements().Select( ParseParameterNode ).ToList()
                                                      ?? throw new ArgumentException( "Missing <Variables> on <ContentTransformer>", nameof (parts) ) ) ) )
                                .ToList() ) )
                   .ToList();
        }

        private List<FunctionNode> ParseFunctions( XElement functions, IReadOnlyDictionary<string, object> hiidProperties )
        {
            if ( functions == null )
            {
                return new List<FunctionNode>( 0 );
            }

            // Each function's executor is obtained from the provider for its Format, using its
            // Link and the hiid properties, before sorting. A missing Inputs or Outputs element
            // leaves a null list here, not an empty one; CalledFunctions treats null inputs as
            // none.
            var functionList = functions.Elements( "Function" ).Select( function =>
            {
                var link = RequiredAttribute( function, "Link", "Function" );
                var format = RequiredAttribute( function, "Format", "Function" );
                var executor = functionProviderFactory.GetFunctionProvider( format ).GetFunctionExecutor( hiidProperties, link );
                return new FunctionNode( RequiredAttribute( function, "Name", "Function" ), link, format,
                                         function.Element( "Inputs" )?.Elements( "Input" ).Select( ParseParameterNode ).ToList(),
                                         function.Element( "Outputs" )?.Elements( "Output" ).Select( ParseOutputNode ).ToList(),
                                         executor );
            } ).ToList();
            return SortFunctionsInCallOrder( functionList ).ToList();
        }

        private static ConditionNode ParseConditionNode( XElement condition )
        {
            // Values are upper-cased with the invariant culture, so the result does not depend on
            // the current culture.
            return new ConditionNode( RequiredAttribute( condition, "Parameter", "Condition" ),
                                      condition.Elements( "Include" ).Select( value => RequiredAttribute( value, "Value", "Include" ).ToUpperInvariant() ).ToList(),
                                      condition.Elements( "Exclude" ).Select( value => RequiredAttribute( value, "Value", "Exclude" ).ToUpperInvariant() ).ToList() );
        }

        private static IEnumerable<string> CalledFunctions( IEnumerable<ParameterNode> inputs )
        {
            foreach ( var input in inputs ?? Enumerable.Empty<ParameterNode>() )
            {
                // Only links of exactly three dot-separated parts that start with Functions count:
                // Functions.Scale.Out yields Scale, while Functions.Scale or Params.X.Y yield
                // nothing.
                var linkParts = input.Link?.Split( '.' );
                if ( linkParts is { Length: 3 } && linkParts[ 0 ] == "Functions" )
                {
                    yield return linkParts[ 1 ];
                }

                // Nested inputs are walked too, so a dependency buried in an input's own inputs
                // still orders the functions.
                foreach ( var nested in CalledFunctions( input.Inputs ) )
                {
                    yield return nested;
                }
            }
        }

        private static string RequiredAttribute( XElement element, string attribute, string elementName )
        {
            // Error messages use the caller's element name; for parameters this is the XML
            // element's own local name, such as Parameter, Result or Input.
            return element.Attribute( attribute )?.Value
                   ?? throw new ArgumentException( $"Missing '{attribute}' attribute on <{elementName}>", nameof (element) );
        }
    }
}
