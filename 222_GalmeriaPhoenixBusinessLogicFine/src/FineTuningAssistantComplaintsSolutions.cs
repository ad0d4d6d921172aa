/*
 * Declares services bound to a FittingSoftwareModel value. One filters complaints by the per-side
 * earpiece choice. The other maps a trimmer alias and index to a text id for an unavailable
 * solution.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal interface IFineTuningAssistantComplaintsSolutions : IFittingSoftwareModelService
    {
        FineTuningAssistantComplaint[] FilterComplaintsForEarpiece(Sideable<EarpieceOption?> earpieceOptions);
    }

    internal interface IFittingSoftwareModelService
    {
        FittingSoftwareModel FittingSoftwareModel { get; }
    }

    internal interface ITextToTrimmerMapping : IFittingSoftwareModelService
    {
        string GetUnavailableTextId(string trimmerAlias, int trimmerIndex);
    }

    internal enum FittingSoftwareModel
    {
        Model1,
        Model2,
    }
}
