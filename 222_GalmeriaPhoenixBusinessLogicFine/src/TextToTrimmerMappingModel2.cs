/*
 * Maps a trimmer alias and trimmer index to a text identifier for the Model2 fitting software
 * model, and returns null when the pair has no entry. The table is filled once in the constructor,
 * and afterwards it is only read by GetUnavailableTextId. The export is marked as a singleton, so
 * one table serves every lookup.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    using System.Collections.Generic;

    using Galmeria.Phoenix.Composition;

    [Export(typeof(ITextToTrimmerMapping), IsSingleton = true)]
    internal class TextToTrimmerMappingModel2 : ITextToTrimmerMapping, IFittingSoftwareModelService
    {
        /// <summary>
        /// The value is fixed, and it marks this mapping as the Model2 one among the
        /// IFittingSoftwareModelService implementations.
        /// </summary>
        public FittingSoftwareModel FittingSoftwareModel => FittingSoftwareModel.Model2;

        private readonly IDictionary<string, string> mapping = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TextToTrimmerMappingModel2"/> class.
        /// </summary>
        [ImportingConstructor]
        internal TextToTrimmerMappingModel2()
        {
            // Each key is an alias and an index joined by an underscore, exactly as
            // GetUnavailableTextId builds it. Keys with a space, such as "Transient NM_1", match
            // only an alias that contains that space. Several keys share one identifier, but keys
            // must stay distinct because Add throws on a repeated key.
            this.mapping.Add("Transient NM_1", "DF4AC1F81DEDECCABD90C75F5D28BD4F792B92C7");
            this.mapping.Add("NSComplexAndTargetLoss_1", "94D1A8EF1A5A560214063E22C7606A9FA2FC81A2");
            this.mapping.Add("NSComplexAndTargetLoss_2", "1424455BF39E20FA8DC0C5586564D9B7F564F2B1");
            this.mapping.Add("NSComplexAndSimpleAndOmniDir_1", "94D1A8EF1A5A560214063E22C7606A9FA2FC81A2");
            this.mapping.Add("NSComplexAndSimpleAndOmniDir_2", "7BDB10F9B48A0F500A1A22070EE862E36D2F132A");
            this.mapping.Add("NSComplexAndTransitionAndTargetLoss_2", "F4017D6F68F5BC339389FA4A3CB60B546CD719A8");
            this.mapping.Add("NSComplexAndTransitionAndTargetLoss_1", "94D1A8EF1A5A560214063E22C7606A9FA2FC81A2");
            this.mapping.Add("NSComplexAndTransitionAndTargetLoss_3", "1424455BF39E20FA8DC0C5586564D9B7F564F2B1");
            this.mapping.Add("NSComplexAndTransition_1", "94D1A8EF1A5A560214063E22C7606A9FA2FC81A2");
            this.mapping.Add("NSComplexAndTransition_2", "F4017D6F68F5BC339389FA4A3CB60B546CD719A8");
            this.mapping.Add("NS SimpleAndComplex_1", "94D1A8EF1A5A560214063E22C7606A9FA2FC81A2");
            this.mapping.Add("NSComplexSimpleAndTransition_1", "94D1A8EF1A5A560214063E22C7606A9FA2FC81A2");
            this.mapping.Add("NSComplexSimpleAndTransition_2", "F4017D6F68F5BC339389FA4A3CB60B546CD719A8");
        }

        public string GetUnavailableTextId(string trimmerAlias, int trimmerIndex)
        {
            // For example, alias "NSComplexAndTransition" with index 2 gives
            // "NSComplexAndTransition_2", which has an entry. Index 3 gives a key with no entry,
            // so null is returned. A null alias becomes "_2", which also misses.
            string trimmerAliasIndex = $"{trimmerAlias}_{trimmerIndex}";

            return this.mapping.ContainsKey(trimmerAliasIndex) ? this.mapping[trimmerAliasIndex] : null;
        }
    }
}
