/*
 * Initial state, whose only allowed operation is activation. It records the instrument's muted
 * flag, mutes the instrument and switches to the in-situ program in one batch, then keeps the
 * program that was replaced.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.WorkflowProcessor;

internal class UnitializedInSituState : InSituStateBase
{
    public UnitializedInSituState(string sessionId, string port, IWorkflowProcessor workflowProcessor, IChipService chipService) :
        base(sessionId, port, workflowProcessor, chipService)
    {
        StateName = "UnitializedState";
    }

    public override async Task ActivateAsync()
    {
        var session = ChipService.GetSessionData(SessionId);
        // Checked again because the session's detected instruments are read anew at activation
        // time.
        if (!session.DetectedInstruments.TryGetValue(Port, out var instrument))
        {
            throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "No instrument detected on port {0}", Port), "Port");
        }

        OriginalMutedState = instrument.IsInstrumentMuted;

        var ma = new ActionActivity { Name = "MuteHI" };
        ma.Input["State"] = "Mute";

        var pa = new ChipActivity { Name = "ProgramChange", Command = new ProgramChangeChipCommand() { Program = InSituConstants.InsituAudiometryProgram, Silent = true } };

        // Mute comes before the program change within the single batch.
        IEnumerable<Activity> actions = new Activity[] { ma, pa };
        var result = await WorkflowProcessor
            .ExecuteActivitiesAsync(SessionId, Port, actions)
            .ConfigureAwait(false);

        // Single throws unless exactly one result is named ProgramChange, and the casts throw if
        // the types differ. In either case OriginalProgram stays empty and the controller keeps
        // this state.
        OriginalProgram = ((ProgramChangeChipCommand)((ChipActivityResult)result.Single(r => r.Name == "ProgramChange")).Command).OriginalProgram;
    }

    public override Task DeactivateAsync()
    {
        throw new InvalidOperationException("Cannot deactivate in " + StateName + " state");
    }
}
