/*
 * Holds the scope, control item and content changes found in RAM, plus the highest host access
 * code needed to apply them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.Util
{
    public class DetectRamChangesResult
    {
        public ICollection<ScopeSelection> ChangedScopeSelections { get; set; }
        public ICollection<IControlVectorItem> ChangedControlItems { get; set; }
        public ICollection<IVariable> ChangedContent { get; set; }
        public int AccessCode { get; set; }
        /// <summary>
        /// Checked left to right, so a null collection throws only if every collection before it is
        /// empty.
        /// </summary>
        public bool HasChanges => ChangedScopeSelections.Any() || ChangedControlItems.Any() || ChangedContent.Any();
    }
}
