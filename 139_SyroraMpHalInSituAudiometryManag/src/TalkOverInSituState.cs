/*
 * Talk-over state: only StopTalkOverAsync is allowed, and it sends MuteHI with Mute. Tones and
 * other transitions throw from the base class.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using System.Threading.Tasks;
using Syrora.MpHal.WorkflowProcessor;

internal class TalkOverInSituState : InSituStateBase
{
    public TalkOverInSituState(InSituStateBase state) : base(state)
    {
        StateName = "TalkOverState";
    }

    public override Task StopTalkOverAsync()
    {
        var action = new ActionActivity { Name = "MuteHI" };
        action.Input.Add("State", "Mute");
        return WorkflowProcessor.ExecuteActionActivityAsync(SessionId, Port, action);
    }
}
