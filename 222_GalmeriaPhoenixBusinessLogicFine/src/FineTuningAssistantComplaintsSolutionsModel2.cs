using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

/// <summary>
/// Implementation of complaints and solutions for fitting software model 2.
/// </summary>
[Export(typeof(IFineTuningAssistantComplaintsSolutions), IsSingleton = true)]
internal partial class FineTuningAssistantComplaintsSolutionsModel2 : IFineTuningAssistantComplaintsSolutions, IFittingSoftwareModelService
{
    /// <summary>
    /// This instance is exported as a singleton, so this reference is shared by every consumer and
    /// is set only once, in the constructor.
    /// </summary>
    private readonly FineTuningAssistantActions fineTuningAssistantActions;

    /// <summary>
    /// Constructor for the <see cref="FineTuningAssistantComplaintsSolutionsModel2"/> class.
    /// </summary>
    /// <param name="fineTuningAssistantActions">The fitting assistant actions.</param>
    [ImportingConstructor]
    internal FineTuningAssistantComplaintsSolutionsModel2(FineTuningAssistantActions fineTuningAssistantActions)
    {
        this.fineTuningAssistantActions = fineTuningAssistantActions;
    }

    /// <inheritdoc />
    public FittingSoftwareModel FittingSoftwareModel => FittingSoftwareModel.Model2;

    /// <summary>
    /// Filters out complaint solutions from complaint list that aren't applicable to the earpieces selected
    /// </summary>
    /// <param name="earpieceOptions">Options selected for earpieces</param>
    /// <returns>List of complaint solutions that are possible based on the selected earpiece options</returns>
    public FineTuningAssistantComplaint[] FilterComplaintsForEarpiece(Sideable<EarpieceOption?> earpieceOptions)
    {
        // Every call builds the complaint list again through GenerateComplaintsSolutions and then
        // filters it, so the returned array is new each time. Callers may change it without
        // affecting this singleton or later calls.
        return FilterComplaint.FilterForEarpiece(earpieceOptions, GenerateComplaintsSolutions()).ToArray();
    }
}
