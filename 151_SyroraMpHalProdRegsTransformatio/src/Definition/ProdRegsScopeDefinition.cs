using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    /// <summary>
    /// The <see cref="ProdRegsScopeDefinition"/> is the collection of data aggregated from the <see cref="ProdRegsScopeDefinitionNode"/> and <see cref="UnitDefinitionNode"/> that make up the known definition of a specific scope of the ProdRegsMap.xml file.
    /// </summary>
    internal class ProdRegsScopeDefinition : IProdRegsScopeDefinition
    {
        /// <summary>
        /// Gets/Sets the Bit Size of the ProgramSlot.
        /// </summary>
        /// <remarks>This value will be set when loading the defined program slots into the TransformationEngine.</remarks>
        public int BitSizeProgramSlot { get; set; }

        /// <summary>
        /// Gets/Sets the Bit Size of the ProgramTemplate.
        /// </summary>
        /// <remarks>This value will be set when loading the defined program templates into the TransformationEngine.</remarks>
        public int BitSizeProgramTemplate { get; set; }

        /// <summary>
        /// Gets or Sets all the valid program slots.
        /// </summary>
        public string[] ValidProgramSlots { get; set; }

        /// <summary>
        /// Gets or Sets all the program templates defined.
        /// </summary>
        public IDictionary<string, string[]> DefinedProgramTemplatesMap { get; set; }

        /// <summary>
        /// The index follows the key order of DefinedProgramTemplatesMap, and a new list is copied
        /// on each call. An out-of-range index throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetProgramTemplateFromIndex(int index)
        {
            return this.DefinedProgramTemplatesMap.Keys.ToList()[index];
        }
        /// <summary>
        /// Returns -1 for a template that is not in the map. It uses the same key order as
        /// GetProgramTemplateFromIndex, so the two map back and forth.
        /// </summary>
        public int GetIndexFromProgramTemplate(string programTemplate)
        {
            return this.DefinedProgramTemplatesMap.Keys.ToList().IndexOf(programTemplate);
        }
    }
}
