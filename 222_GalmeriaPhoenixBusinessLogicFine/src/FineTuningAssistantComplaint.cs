/*
 * A complaint node in the fine-tuning tree, identified by a three-part dotted section id whose
 * parts give the category, topic and solution levels. The constructor pairs grouping descriptions
 * with their ids to make the category and topic nodes. It then checks the section id and keeps
 * each part, so that the dotted prefix for each tree level can be rebuilt.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

using System;
using System.Collections.Generic;
using System.Linq;

internal class FineTuningAssistantComplaint : FineTuningAssistantId
{
    private const int CategoryGroupingIndex = 0;
    private const int TopicGroupingIndex = 1;

    private const int CategorySectionIndex = 0;
    private const int TopicSectionIndex = 1;
    private const int SolutionSectionIndex = 2;

    private readonly string categorySectionId;
    private readonly string topicSectionId;
    private readonly string solutionSectionId;

    private readonly char separator = '.';

    internal FineTuningAssistantComplaint(
        string complaintId,
        string[] grouping,
        string[] groupingIds,
        string description,
        string sectionId)
        : base(complaintId, description, sectionId)
    {
        // Zip stops at the shorter array. Category and Topic therefore need at least two entries
        // in both grouping and groupingIds, or their getters throw IndexOutOfRangeException.
        this.Grouping = grouping.Zip(
            groupingIds,
            (groupDescription, groupId) => new FineTuningAssistantId(
                id: groupId,
                description: groupDescription,
                sectionId: sectionId)).ToArray();

        this.Description = description;

        this.SectionId = sectionId;

        var sectionIds = sectionId.Split(this.separator);

        if (sectionIds.Length != 3)
        {
            throw new ArgumentOutOfRangeException(
                nameof(sectionId),
                "sectionId must consist of 3 components of the format x.y.z eg. 1.3.5");
        }

        this.categorySectionId = sectionIds[CategorySectionIndex];
        this.topicSectionId    = sectionIds[TopicSectionIndex];
        this.solutionSectionId = sectionIds[SolutionSectionIndex];
    }

    internal List<FineTuningAssistantSolution> Solutions { get; set; }

    private FineTuningAssistantId[] Grouping { get; }

    internal FineTuningAssistantId Category => this.Grouping[CategoryGroupingIndex];

    internal FineTuningAssistantId Topic => this.Grouping[TopicGroupingIndex];

    internal string CategorySectionId => this.categorySectionId ?? "";

    internal string TopicSectionId => $"{this.categorySectionId}{this.separator}{this.topicSectionId}";

    internal string SolutionSectionId => $"{this.categorySectionId}{this.separator}{this.topicSectionId}{this.separator}{this.solutionSectionId}";
}
