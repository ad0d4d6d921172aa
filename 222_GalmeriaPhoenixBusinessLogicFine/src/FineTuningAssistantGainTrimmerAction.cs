/*
 * Action carrying a jagged array of gain deltas for the trimmer service. GetDelta returns them in
 * a GainAndMpoInfo with this action's id and description, and leaves its MPO part unset.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;


internal class FineTuningAssistantGainTrimmerAction
    : FineTuningAssistantAction
{
    internal FineTuningAssistantGainTrimmerAction(
        string id,
        double[][] deltaGain)
        : base(id, "GainTrimmer")
    {
        this.ServiceName = "TrimmerService";
        this.DeltaGain = deltaGain;
    }

    internal double[][] DeltaGain { get; }

    internal override SolutionInformation GetDelta()
    {
        return new GainAndMpoInfo
        {
            DeltaGain = this.DeltaGain,
            Description = this.Description,
            SolutionId = this.Id,
        };
    }
}
