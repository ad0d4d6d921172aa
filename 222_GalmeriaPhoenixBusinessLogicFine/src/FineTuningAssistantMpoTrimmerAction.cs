/*
 * Action carrying an array of MPO deltas for the trimmer service. GetDelta returns them in a
 * GainAndMpoInfo with this action's id and description, and leaves its gain part unset.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;


internal class FineTuningAssistantMpoTrimmerAction
    : FineTuningAssistantAction
{
    internal FineTuningAssistantMpoTrimmerAction(
        string id,
        double[] deltaMpo)
        : base(id, "MpoTrimmer")
    {
        this.DeltaMpo = deltaMpo;
        this.ServiceName = "TrimmerService";
    }

    internal double[] DeltaMpo { get; }

    internal override SolutionInformation GetDelta()
    {
        return new GainAndMpoInfo
        {
            DeltaMpo = this.DeltaMpo,
            Description = this.Description,
            SolutionId = this.Id,
        };
    }
}
