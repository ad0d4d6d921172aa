/*
 * Implements the activated state, where tones and talk-over are allowed. Each tone start batches
 * only the configuration actions whose values changed, adds a start action, runs the batch through
 * the workflow processor and then caches the new values. StopTonesAsync and StartTalkOverAsync
 * each send a single action, and the controller moves to talk-over only after StartTalkOverAsync
 * completes.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.WorkflowProcessor;

internal class ActivatedInSituState : InSituStateBase
{
    public ActivatedInSituState(InSituStateBase state) : base(state)
    {
        StateName = "ActivatedState";
    }

    public override Task StartPureToneAsync(double signalLevel, double frequency)
    {
        const string continuousPureTonesStimulus = "Continuous";
        return StartToneAsync(signalLevel, frequency, continuousPureTonesStimulus);
    }

    public override Task StartPulsedTonesAsync(double signalLevel, double frequency)
    {
        const string pulsedTonesStimulus = "ContinuousPulses";
        return StartToneAsync(signalLevel, frequency, pulsedTonesStimulus);
    }

    public override Task StartSinglePulsedToneAsync(double signalLevel, double frequency)
    {
        const string singlePulsedTonesStimulus = "SinglePulse";
        return StartToneAsync(signalLevel, frequency, singlePulsedTonesStimulus);
    }

    public override Task StopTonesAsync()
    {
        var action = new ActionActivity { Name = "StopInsituAudiometryTone" };
        return WorkflowProcessor.ExecuteActionActivityAsync(SessionId, Port, action);
    }

    public override Task StartTalkOverAsync()
    {
        var action = new ActionActivity { Name = "MuteHI" };
        action.Input.Add("State", "Unmute");
        return WorkflowProcessor.ExecuteActionActivityAsync(SessionId, Port, action);
    }

    /// <summary>
    /// Builds the batch in a fixed order: stimulus type, frequency, level, then
    /// StartInsituAudiometryTone, which always comes last. The cached values start as -1 and a null
    /// stimulus, so the first call sends all four. After a pure tone at level 40 and frequency
    /// 1000, a pulsed tone at 40 and 1000 sends only the type change and the start.
    /// </summary>
    private async Task StartToneAsync(double signalLevel, double frequency, string stimulusType)
    {
        var actions = new List<ActionActivity>();
        if (StimulusType != stimulusType)
        {
            var activity = new ActionActivity { Name = "ConfigureInsituAudiometryType" };
            activity.Input.Add("StimulusType", stimulusType);
            actions.Add(activity);
        }

        if (Frequency != frequency)
        {
            var activity = new ActionActivity { Name = "ConfigureInsituAudiometryToneFrequency" };
            activity.Input.Add("Frequency", frequency);
            actions.Add(activity);
        }

        if (SignalLevel != signalLevel)
        {
            var activity = new ActionActivity { Name = "ConfigureInsituAudiometryToneLevel" };
            activity.Input.Add("Level", signalLevel);
            actions.Add(activity);
        }

        var toneActivity = new ActionActivity { Name = "StartInsituAudiometryTone" };
        actions.Add(toneActivity);

        await WorkflowProcessor.ExecuteActivitiesAsync(SessionId, Port, actions).ConfigureAwait(false);
        // The cache is updated only after the batch succeeds, so a failed batch keeps the old
        // values and the next call sends the changed settings again.
        Frequency = frequency;
        SignalLevel = signalLevel;
        StimulusType = stimulusType;
    }
}
