/*
 * Looks up a text ID from a trimmer alias and trimmer index for one fitting software model. The
 * constructor fills a fixed dictionary once, and GetUnavailableTextId joins its two arguments into
 * a key and reads that dictionary. Nothing changes the table after construction, so lookups only
 * read it.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    [Export(new Type[] { typeof(ITextToTrimmerMapping) }, IsSingleton = true)]
    internal class TextToTrimmerMappingModel1 : ITextToTrimmerMapping, IFittingSoftwareModelService
    {
        // Always reports Model1, tying this table to that one model.
        public FittingSoftwareModel FittingSoftwareModel
        {
            get { return FittingSoftwareModel.Model1; }
        }

        // Keys have the form "alias_index", and several keys map to the same ID string.
        private readonly IDictionary<string, string> mapping = new Dictionary<string, string>();

        [ImportingConstructor]
        internal TextToTrimmerMappingModel1()
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so every key added here
            // must stay unique.
            this.mapping.Add("Transient NM_1", "DF4AC1F81DEDECCABD90C75F5D28BD4F792B92C7");
            this.mapping.Add("NSComplexAndTargetLoss_1", "B4C58A21830BAF4A25A4B34A13AC570F0F4D9FCF");
            this.mapping.Add("NSComplexAndTargetLoss_2", "1424455BF39E20FA8DC0C5586564D9B7F564F2B1");
            this.mapping.Add("NSComplexAndSimpleAndOmniDir_1", "D768074240267B3E861F0930080D528096068F7F");
            this.mapping.Add("NSComplexAndSimpleAndOmniDir_2", "B4C58A21830BAF4A25A4B34A13AC570F0F4D9FCF");
            this.mapping.Add("NSComplexAndSimpleAndOmniDir_3", "7BDB10F9B48A0F500A1A22070EE862E36D2F132A");
            this.mapping.Add("NSComplexAndTransitionAndTargetLoss_2", "E40291363B8A2A7D3494CDEE4CFFA3B7EC92683B");
            this.mapping.Add("NSComplexAndTransitionAndTargetLoss_1", "B4C58A21830BAF4A25A4B34A13AC570F0F4D9FCF");
            this.mapping.Add("NSComplexAndTransitionAndTargetLoss_3", "1424455BF39E20FA8DC0C5586564D9B7F564F2B1");
            this.mapping.Add("NS Simple_1", "D768074240267B3E861F0930080D528096068F7F");
            this.mapping.Add("NSComplexAndTransition_2", "E40291363B8A2A7D3494CDEE4CFFA3B7EC92683B");
            this.mapping.Add("NSComplexAndTransition_1", "B4C58A21830BAF4A25A4B34A13AC570F0F4D9FCF");
            this.mapping.Add("NS SimpleAndComplex_1", "D768074240267B3E861F0930080D528096068F7F");
            this.mapping.Add("NS SimpleAndComplex_2", "B4C58A21830BAF4A25A4B34A13AC570F0F4D9FCF");
            this.mapping.Add("NSComplexSimpleAndTransition_3", "E40291363B8A2A7D3494CDEE4CFFA3B7EC92683B");
            this.mapping.Add("NSComplexSimpleAndTransition_1", "D768074240267B3E861F0930080D528096068F7F");
            this.mapping.Add("NSComplexSimpleAndTransition_2", "B4C58A21830BAF4A25A4B34A13AC570F0F4D9FCF");
        }

        public string GetUnavailableTextId(string trimmerAlias, int trimmerIndex)
        {
            // For example, alias "NS Simple" with index 1 gives "NS Simple_1", which is present.
            // Index 4 gives "NS Simple_4", which is not.
            string key = $"{trimmerAlias}_{trimmerIndex}";
            // Lookup is ordinal and case-sensitive, so "ns simple_1" misses.
            if (this.mapping.ContainsKey(key))
            {
                return this.mapping[key];
            }
            else
            {
                // A missing pair yields null rather than throwing, so callers must handle null.
                return null;
            }
        }
    }
}
