using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    /// <summary>
    /// Class used to represent a Product Registers configuration.<br />
    /// This class carries out all parsing activity of the input Xml file.
    /// </summary>
    internal class ProdRegsDefinitionParser : IProdRegsDefinitionParser
    {
        private const string GeneralScopeName = "General";
        private const string ProgramScopeName = "Program";
        /// <summary>
        /// The serializer is built once, on first use, because building an XmlSerializer for a type
        /// is costly. Lazy makes that first build thread-safe.
        /// </summary>
        private static readonly Lazy<XmlSerializer> serializer = new Lazy<XmlSerializer>(() => new XmlSerializer(typeof(ProdRegsMapXml)));

        /// <summary>
        /// Parses the Product Registers configuration Xml file.
        /// </summary>
        /// <param name="prodRegsMapXml">The root element of the Product Registers configuration file.</param>
        /// <param name="version">The version of the Product Registers configuration file.</param>
        /// <returns>A root node of a Product Registers definitions representation.</returns>
        public ProdRegsDefinitionNode Parse(XElement prodRegsMapXml, Version version)
        {
            // The reader starts at the element passed in, so that element must be ProdRegsMap in
            // the namespace declared on ProdRegsMapXml, or deserialization fails.
            var progRegsMap = (ProdRegsMapXml)serializer.Value.Deserialize(prodRegsMapXml.CreateReader());
            // Create a Property Type cache (dictionary) so we don't re-create them all the time
            var variableTypes = ExtractVariableTypes(progRegsMap);

            // A null version gives a null Version string instead of an exception.
            var prodRegsNode = new ProdRegsDefinitionNode
                                   {
                                       Version = version?.ToString(), 
                                       SchemaVersion = progRegsMap.SchemaVersion 
                                   };

            // Scopes must exist first, because unit parsing looks the scope nodes up by name and
            // attaches units to them.
            ParseAndAddProdRegsScopeNodes(prodRegsNode, progRegsMap);
            // Needs the type cache built above. A property whose Type is not in the cache throws
            // KeyNotFoundException.
            ParseAndAddUnitNodes(progRegsMap, prodRegsNode.GeneralDefinition, prodRegsNode.ProgramDefinition, variableTypes);
            ParseAndAddProdRegsProgramSlots(prodRegsNode, progRegsMap);
            ParseAndAddProgramTemplateGroupNodes(prodRegsNode, progRegsMap);
            // Program-level properties hang directly off the root node and use "ProdRegs" as the
            // parent part of their keys.
            ParseAndAddProgramPropertyNodes(prodRegsNode, progRegsMap, variableTypes);
            return prodRegsNode;
        }

        private static void ParseAndAddProgramPropertyNodes(ProdRegsDefinitionNode prodRegsNode, ProdRegsMapXml progRegsMap, Dictionary<string, PropertyType> variableTypes)
        {
            // ToDictionary throws if two program properties share a name.
            prodRegsNode.ProgramProperties = ParseProperties(variableTypes, progRegsMap.ProdRegsProgramProperties, "ProdRegs", prodRegsNode).ToDictionary(p => p.Name);
        }

        private static void ParseAndAddProgramTemplateGroupNodes(ProdRegsDefinitionNode prodRegsNode, ProdRegsMapXml progRegsMap)
        {
            // Only names and unit links are kept; the links are not matched against unit nodes
            // here.
            prodRegsNode.ProgramTemplateGroups = progRegsMap.ProgramTemplateGroups.Select(ptg => new ProgramTemplateGroupNode(ptg.Name, prodRegsNode)
                                                                                                    {
                                                                                                        ProgramTempletes = ptg.ProgramTemplates.Select(pt => pt.Name).ToArray(),
                                                                                                        Units = ptg.Units.Select(u => u.Link).ToArray()
                                                                                                    }).ToArray();
        }

        private static void ParseAndAddProdRegsProgramSlots(ProdRegsDefinitionNode prodRegsNode, ProdRegsMapXml progRegsMap)
        {
            prodRegsNode.ValidProdRegsProgramSlots = progRegsMap.ProdRegsProgramSlots.Select(s => s.Name).ToArray();
        }

        /// <summary>
        /// Create and add all <see cref="UnitDefinitionNode"/> and <see cref="PropertyDefinitionNode"/> to the scopes.
        /// </summary>
        /// <param name="progRegsMap">The <see cref="ProdRegsMapXml"/> Xml deserialized object.</param>
        /// <param name="generalScope">The general scope node.</param>
        /// <param name="programScope">The program scope node.</param>
        /// <param name="propertyTypes">Variable/property Types cache.</param>
        private static void ParseAndAddUnitNodes(ProdRegsMapXml progRegsMap, ProdRegsScopeDefinitionNode generalScope, ProdRegsScopeDefinitionNode programScope, Dictionary<string, PropertyType> propertyTypes)
        {
            // Only the General and Program scopes can receive units. Any other scope declared in
            // the map cannot be found by name here.
            var scopeRefDictionary = new Dictionary<string, ProdRegsScopeDefinitionNode>();
            if (generalScope != null)
            {
                scopeRefDictionary.Add(generalScope.Name, generalScope);
            }

            if (programScope != null)
            {
                scopeRefDictionary.Add(programScope.Name, programScope);
            }

            // Units are grouped by their ProdRegsScope attribute. A unit naming any other scope,
            // or one that is absent, makes the lookup below throw KeyNotFoundException.
            var eligibleScopes = progRegsMap.Units.GroupBy(u => u.ProdRegsScope);

            foreach (var eligibleScope in eligibleScopes)
            {
                var scopeNode = scopeRefDictionary[eligibleScope.Key];
                // The scope's Units become an array in document order. A scope that no unit names
                // keeps its previous Units value.
                scopeNode.Units = eligibleScope.Select(u =>
                                                           {
                                                               var unitNode = new UnitDefinitionNode(u.Name, scopeNode);
                                                               unitNode.Properties = ParseProperties(propertyTypes, u.Properties, u.Name, unitNode);
                                                               return unitNode;
                                                           })
                    .ToArray();
            }
        }

        /// <summary>
        /// The result is turned into an array so the nodes are built once. Parent name and property
        /// name form the key; unit "Gain" with property "Level" gives ("Gain", "Level").
        /// </summary>
        private static IEnumerable<PropertyDefinitionNode> ParseProperties(Dictionary<string, PropertyType> variableTypes, IEnumerable<PropertyXml> properties, string parentName, IDefinitionNode parent)
        {
            return properties.Select(p => new PropertyDefinitionNode(p.Name, parent)
                                              {
                                                  Key = new ParameterKey(parentName, p.Name),
                                                  MaxValue = p.MaxValue,
                                                  MinValue = p.MinValue,
                                                  Precision = p.Precision,
                                                  Type = variableTypes[p.Type],
                                                  MaxBytes = p.MaxBytes,
                                                  Restrictions = ParseRestrictions(p),
                                                  Dimensions = ParseDimensions(p),
                                                  Frequencies = ParseFrequencies(p)
                                              })
                .ToArray();
        }

        /// <summary>
        /// Create and add all <see cref="ProdRegsScopeDefinitionNode"/> nodes.
        /// </summary>
        /// <param name="prodRegsNode">The Product Registers node.</param>
        /// <param name="progRegsMap">The <see cref="ProdRegsMapXml"/> Xml deserialized object.</param>
        private static void ParseAndAddProdRegsScopeNodes(ProdRegsDefinitionNode prodRegsNode, ProdRegsMapXml progRegsMap)
        {
            var scopes = progRegsMap.ProdRegsScopes.Select(s => new ProdRegsScopeDefinitionNode(s.Name, prodRegsNode)).ToArray();
            // SingleOrDefault gives null when the scope is not declared and throws when the name
            // appears twice. Names are matched case-sensitively.
            prodRegsNode.GeneralDefinition = scopes.SingleOrDefault(s => s.Name == GeneralScopeName);
            prodRegsNode.ProgramDefinition = scopes.SingleOrDefault(s => s.Name == ProgramScopeName);
        }

        /// <summary>
        /// Extracts and sets up the VariableTypes for the current ProdRegsMap XML file.
        /// </summary>
        /// <param name="progRegsMap">The root element of the ProdRegsMap XML file</param>
        private static Dictionary<string, PropertyType> ExtractVariableTypes(ProdRegsMapXml progRegsMap)
        {
            // Throws on a type name declared twice. An unknown type name makes CreatePropertyType
            // throw ArgumentException, which fails the whole parse.
            var variableTypes =
                progRegsMap.RestrictedVariableTypes
                         .ToDictionary(pt => pt.Type, pt => CreatePropertyType(pt.Type))
                ;
            return variableTypes;
        }

        /// <summary>
        /// Maps a type name to a format and kind; "VectorInt" gives Vector of Int and "Spectrum"
        /// gives Curve of Double. Names are case-sensitive.
        /// </summary>
        private static PropertyType CreatePropertyType(string type)
        {
            switch (type)
            {
                case "Double": return new PropertyType { Format = FormatType.Scalar, Kind = KindType.Double, Name = type };
                case "Int": return new PropertyType { Format = FormatType.Scalar, Kind = KindType.Int, Name = type };
                case "String": return new PropertyType { Format = FormatType.Scalar, Kind = KindType.String, Name = type };
                case "Boolean": return new PropertyType { Format = FormatType.Scalar, Kind = KindType.Boolean, Name = type };
                case "VectorDouble": return new PropertyType { Format = FormatType.Vector, Kind = KindType.Double, Name = type };
                case "MatrixDouble": return new PropertyType { Format = FormatType.Matrix, Kind = KindType.Double, Name = type };
                case "VectorInt": return new PropertyType { Format = FormatType.Vector, Kind = KindType.Int, Name = type };
                case "MatrixInt": return new PropertyType { Format = FormatType.Matrix, Kind = KindType.Int, Name = type };
                case "Spectrum": return new PropertyType { Format = FormatType.Curve, Kind = KindType.Double, Name = type };
                default: throw new ArgumentException("The property type is not supported");
            }
        }

        private static string[] ParseRestrictions(PropertyXml p)
        {
            var restrictions = p.Restrictions.Select(r => r.Value).ToArray();
            // An empty list becomes null, so callers must test for null, not length, to mean "no
            // restrictions".
            return restrictions.Length > 0 ? restrictions : null;
        }

        private static int[] ParseDimensions(PropertyXml p)
        {
            if (string.IsNullOrWhiteSpace(p.Dimensions))
            {
                return null;
            }

            // Brackets around the list are allowed; "[2, 3]" gives {2, 3}. int.Parse uses the
            // current culture and throws FormatException on any entry that is not an integer.
            return p.Dimensions.Trim('[', ']').Split(',')
                .Select(d => d.Trim())
                .Select(int.Parse)
                .ToArray();
        }

        /// <summary>
        /// Parses all the frequencies.
        /// </summary>
        /// <param name="p">The property containing the Frequencies.</param>
        /// <returns>The parsed Frequencies.</returns>
        /// <remarks>
        /// NOTE: NO SUPPORT FOR MULTIPLE LEVELS ARE PRESENT (I.E MULTIPLE DIMENSIONS).
        /// DOUBLE[] [] [] WILL DEFINITELY BREAK THIS METHOD.
        /// </remarks>
        /// <remarks>
        /// CURRENTLY THIS METHOD SUPPORTS A SINGLE DIMENSION FREQUENCY ( DOUBLE [] ).
        /// THIS METHOD IS PLACED HERE USED ONLY FOR FLEXIBILITY TO ADD NEW CODE FOR FREQUENCIES AND TESTING AS NEW DIMENSIONS FOR FREQUENCIES ARE AVAILABLE.
        /// </remarks>
        private static double[] ParseFrequencies(PropertyXml p)
        {
            // The invariant culture keeps the dot as the decimal point on any machine locale;
            // "250, 500.5" gives {250.0, 500.5}. An empty or blank value gives null.
            return string.IsNullOrWhiteSpace(p.Frequencies) ? null : p.Frequencies.Split(',')
                .Select(d => d.Trim())
                .Select(d => double.Parse(d, System.Globalization.CultureInfo.InvariantCulture))
                .ToArray();
        }
    }
}
