/*
 * Serves the Model1 fitting software's fine-tuning complaints as a single shared instance exported
 * through the composition container. Each filter request regenerates the full complaint set,
 * narrows it by the earpiece options given per side, and returns the result as an array.
 */
using System.Linq;
// using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant.GeneratedComplaintsSolutions;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    [Export(typeof(IFineTuningAssistantComplaintsSolutions), IsSingleton = true)]
    internal partial class FineTuningAssistantComplaintsSolutionsModel1
        : IFineTuningAssistantComplaintsSolutions, IFittingSoftwareModelService
    {
        private readonly FineTuningAssistantActions fineTuningAssistantActions;

        [ImportingConstructor]
        internal FineTuningAssistantComplaintsSolutionsModel1(FineTuningAssistantActions fineTuningAssistantActions)
        {
            this.fineTuningAssistantActions = fineTuningAssistantActions;
        }

        /// <summary>
        /// Tells callers of IFittingSoftwareModelService which fitting software model this instance
        /// serves.
        /// </summary>
        public FittingSoftwareModel FittingSoftwareModel => FittingSoftwareModel.Model1;

        /// <summary>
        /// Each call builds the complaints again rather than caching them, then returns a new array
        /// of those FilterForEarpiece keeps.
        /// </summary>
        public FineTuningAssistantComplaint[] FilterComplaintsForEarpiece(Sideable<EarpieceOption?> earpieceOptions)
        {
            return FilterComplaint.FilterForEarpiece(earpieceOptions,
                GenerateComplaintsSolutions())
                .ToArray();
        }
    }
}
