/*
 * Common base holding an id, a description and an optional dotted section id; only the id is fixed
 * after construction.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantId
{
    internal FineTuningAssistantId(string id, string description, string sectionId = null)
    {
        this.Id = id;
        this.Description = description;
        this.SectionId = sectionId;
    }

    internal string Id { get; }

    internal string Description { get; set; }

    internal string SectionId { get; set; }
}
