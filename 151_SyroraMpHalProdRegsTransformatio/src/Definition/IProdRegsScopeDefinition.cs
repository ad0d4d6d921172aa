/*
 * Holds, for one scope, the bit widths of program slot and template, the valid slot names and the
 * template map.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal interface IProdRegsScopeDefinition
    {
        int BitSizeProgramSlot { get; set; }
        int BitSizeProgramTemplate { get; set; }
        string[] ValidProgramSlots { get; set; }
        IDictionary<string, string[]> DefinedProgramTemplatesMap { get; set; }
        /// <summary>
        /// Together with GetIndexFromProgramTemplate, maps between a program template name and its
        /// integer index in both directions.
        /// </summary>
        string GetProgramTemplateFromIndex(int index);
        int GetIndexFromProgramTemplate(string programTemplate);
    }
}
