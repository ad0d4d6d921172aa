/*
 * Describes one selection condition: a parameter name plus the values that admit or exclude it.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class ConditionNode
    {
        public string Parameter { get; }

        /// <summary>
        /// When this list is non-empty, ExcludeValues are ignored, and the upper-cased parameter
        /// value must equal one entry exactly.
        /// </summary>
        public IEnumerable<string> IncludeValues { get; }

        public IEnumerable<string> ExcludeValues { get; }

        public ConditionNode(
            string parameter,
            IEnumerable<string> includeValues,
            IEnumerable<string> excludeValues)
        {
            Parameter = parameter;
            IncludeValues = includeValues;
            ExcludeValues = excludeValues;
        }
    }
}
