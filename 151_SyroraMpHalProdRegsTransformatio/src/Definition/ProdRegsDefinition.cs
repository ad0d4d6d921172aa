/*
 * Builds the queryable definition model from a parsed node tree. The constructor turns every unit
 * property in the general and program scopes into property definitions through the factory, then
 * builds per-scope metadata. For the program scope this metadata includes the template-to-units
 * map, the valid slots and the bit widths of the slot and template fields. Results are computed
 * once and returned as-is by the getters. GetUnitFilter uses the template map to narrow properties
 * to the units of one program template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal class ProdRegsDefinition : IProdRegsDefinition
    {
        private const string ProgramSlotPropertyName = "ProgramSlot";
        private const string ProgramTemplatePropertyName = "ProgramTemplate";

        private readonly IPropertyDefinitionFactory factory;
        private readonly IBitSizeCalculator bitSizeCalculator;
        private readonly ProdRegsDefinitionNode root;

        private readonly IEnumerable<IPropertyDefinition> generalProperties;
        private readonly IEnumerable<IPropertyDefinition> programProperties;

        private readonly IDictionary<ScopeType, IProdRegsScopeDefinition> scopeDefinitions;

        internal ProdRegsDefinition(ProdRegsDefinitionNode root, IPropertyDefinitionFactory factory, IBitSizeCalculator bitSizeCalculator)
        {
            ArgumentNullException.ThrowIfNull(root, nameof(root));
            ArgumentNullException.ThrowIfNull(factory, nameof(factory));
            ArgumentNullException.ThrowIfNull(bitSizeCalculator, nameof(bitSizeCalculator));

            this.root = root;
            this.factory = factory;
            this.bitSizeCalculator = bitSizeCalculator;

            // root and bitSizeCalculator must be assigned before these calls, because the
            // gathering methods read both fields.
            generalProperties = GatherPropertyDefinitions(this.root.GeneralDefinition);
            programProperties = GatherPropertyDefinitions(this.root.ProgramDefinition);

            scopeDefinitions = GatherScopeDefinitions();
        }

        private IDictionary<ScopeType, IProdRegsScopeDefinition> GatherScopeDefinitions()
        {
            var definitions = new Dictionary<ScopeType, IProdRegsScopeDefinition>();

            if (root.GeneralDefinition != null)
            {
                // The general scope gets a default scope definition with no template map or slot
                // data.
                definitions.Add(ScopeType.General, new ProdRegsScopeDefinition());
            }

            if (root.ProgramDefinition != null)
            {
                var map = GatherProgramTemplateUnitMap();
                // When a program scope exists, ProgramProperties must hold both the ProgramSlot
                // and ProgramTemplate entries; their restriction lists define the allowed values.
                var programSlots = root.ProgramProperties[ProgramSlotPropertyName].Restrictions;
                var programTemplates = root.ProgramProperties[ProgramTemplatePropertyName].Restrictions;

                definitions.Add(ScopeType.Program,
                    new ProdRegsScopeDefinition
                    {
                        DefinedProgramTemplatesMap = map,
                        ValidProgramSlots = programSlots,
                        BitSizeProgramSlot = bitSizeCalculator.Calculate(programSlots),
                        BitSizeProgramTemplate = bitSizeCalculator.Calculate(programTemplates)
                    });
            }

            return definitions;
        }

        private Dictionary<string, string[]> GatherProgramTemplateUnitMap()
        {
            // Flattens the groups so that each template maps to its group's unit names; a template
            // listed in two groups makes ToDictionary throw on the duplicate key.
            var map =
                root.ProgramTemplateGroups.SelectMany(groupNode =>
                    groupNode.ProgramTempletes.Select(template => new { Template = template, groupNode.Units }))
                    .ToDictionary(e => e.Template, e => e.Units);
            return map;
        }

        private IEnumerable<IPropertyDefinition> GatherPropertyDefinitions(ProdRegsScopeDefinitionNode scopeNode)
        {
            // A missing scope or unit list yields no properties rather than an error; null units
            // and null properties are skipped below.
            if (scopeNode == null || scopeNode.Units == null) { return Enumerable.Empty<IPropertyDefinition>(); }

            var properties = scopeNode.Units
                .Where(unit => unit != null && unit.Properties != null)
                .SelectMany(unit => unit.Properties, (unit, property) => new { Unit = unit, Property = property })
                .Where(unitAndProperty => unitAndProperty.Property != null)
                .Select(unitAndProperty => factory.Create(unitAndProperty.Unit, unitAndProperty.Property));

            // ToList forces factory.Create to run once per property here, instead of again on
            // every enumeration of the result.
            return properties.ToList();
        }

        internal ProdRegsDefinitionNode Root => root;

        /// <summary>
        /// Parses the version string on each access; a null string gives a null Version.
        /// </summary>
        public Version Version => root.Version == null ? null : new Version(root.Version);

        public IEnumerable<IPropertyDefinition> GetGeneralDefinitions()
        {
            return generalProperties;
        }

        public IEnumerable<IPropertyDefinition> GetProgramDefinitions()
        {
            return programProperties;
        }

        public IDictionary<ScopeType, IProdRegsScopeDefinition> GetScopeDefinitions()
        {
            return scopeDefinitions;
        }

        /// <summary>
        /// With a program scope, returns a predicate that keeps properties whose unit belongs to
        /// the template, and throws for an unknown template; without a program scope every property
        /// passes.
        /// </summary>
        public Func<IPropertyDefinition, bool> GetUnitFilter(string programTemplate)
        {
            if (scopeDefinitions.TryGetValue(ScopeType.Program, out IProdRegsScopeDefinition definition))
            {
                if (definition.DefinedProgramTemplatesMap.TryGetValue(programTemplate, out string[] unitNames))
                {
                    var units = new HashSet<string>(unitNames);
                    return propertyDefinition => units.Contains(propertyDefinition.UnitName);
                }
                throw new ArgumentException("ProgramTemplate: " + programTemplate + " not recognized!");
            }

            return _ => true;
        }
    }
}
