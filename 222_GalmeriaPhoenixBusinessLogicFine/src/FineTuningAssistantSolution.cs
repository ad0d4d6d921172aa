/*
 * A solution entry under a complaint, holding per-side enabled and unavailable flags, an earpiece
 * option, a priority string and parameterized texts. A solution counts as recommended only when
 * its priority equals "Recommended" exactly, and ForceToRecommended sets that value.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

using System.Collections.Generic;
using Galmeria.Phoenix;

internal class FineTuningAssistantSolution : FineTuningAssistantId
{
    private const string RecommendedName = "Recommended";

    internal FineTuningAssistantSolution(
        string earpieceOption,
        string solutionPriority,
        string solutionId,
        string description,
        string sectionId,
        ParameterizedText[] parameterizedTexts)
        : base(solutionId, description, sectionId)
    {
        this.Description = description;
        this.SolutionPriority = solutionPriority;
        this.EarpieceOption = earpieceOption;
        this.ParameterizedTexts = parameterizedTexts;
    }

    /// <summary>
    /// Both per-side flag objects are created with each solution, so callers set side values on
    /// them instead of replacing them.
    /// </summary>
    internal Sideable<bool?> IsEnabled { get; } = new();

    internal Sideable<bool> IsUnavailable { get; } = new();

    internal string SolutionPriority { get; private set; }

    internal string EarpieceOption { get; }

    internal string[] UnavailableTextIds { get; set; }

    internal List<StrictSide> Sides { get; set; }

    internal ParameterizedText[] ParameterizedTexts { get; }

    internal void ForceToRecommended()
    {
        this.SolutionPriority = RecommendedName;
    }

    internal bool IsRecommended()
    {
        return this.SolutionPriority == RecommendedName;
    }
}
