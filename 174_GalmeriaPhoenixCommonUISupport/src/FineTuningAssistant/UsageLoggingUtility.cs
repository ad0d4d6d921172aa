using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    public static class UsageLoggingUtility
    {
        /// <summary>
        /// Creates a <see cref="FineTuningAssistantPath"/>.
        /// </summary>
        /// <param name="category">Selected category</param>
        /// <param name="topic">Selected topic</param>
        /// <param name="complaint">Selected complaint</param>
        /// <returns>The created instance.</returns>
        public static FineTuningAssistantPath CreatePath(Category? category, Topic? topic = null, Complaint? complaint = null)
        {
            // The most specific level given sets the section id: complaint, then topic, then
            // category. Category must not be null, or this line throws.
            string? sectionId = category.SectionId;
            if (complaint != null) sectionId = complaint.SectionId;
            else if (topic != null) sectionId = topic.SectionId; 
            return new FineTuningAssistantPath()
            {
                SectionId = sectionId,
                Category = category.Description,
                Topic = topic?.Description,
                Complaint = complaint?.Description
            };
        }

        /// <summary>
        /// Creates a <see cref="FineTuningAssistantPath"/>.
        /// </summary>
        /// <param name="selectedCategory">Selected category</param>
        /// <param name="selectedTopic">Selected topic</param>
        /// <param name="selectedComplaint">Selected complaint</param>
        /// <param name="sides">Available sides</param>
        /// <param name="solutionInformation">Solution information for all sides</param>
        /// <returns>The created instance.</returns>
        public static FineTuningAssistantPath CreateApplySolutionPath<T>(Category? selectedCategory, Topic? selectedTopic, Complaint? selectedComplaint, StrictSide[] sides, Sideable<T> solutionInformation) where T : SolutionInformation
        {
            var path = CreatePath(selectedCategory, selectedTopic, selectedComplaint);

            // Only sides present in both sides and solutionInformation are filled in; anything not
            // Left is written as the right solution.
            foreach (var side in sides)
            {
                if (solutionInformation.HasSide(side))
                {
                    // If sides lists the same side twice, the later pass writes over the earlier
                    // one with the same value.
                    if (side == StrictSide.Left)
                        path.LeftSolution = solutionInformation.Value(side)?.Description;
                    else
                        path.RightSolution = solutionInformation.Value(side)?.Description;
                }
            }
            return path;
        }
    }
}
