using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Phoenix.FineTuning.Tests;

/// <summary>The fitting graph's curves of the instrument's streaming programs, through the response manager (261) and engine (259).</summary>
public class StreamingProgramTests
{
    /// <summary>
    /// A request for the remote microphone program (the graph's program slot RemoteMic): the engine reaches the remote
    /// microphone program's setup and the client's audiogram comes back.
    /// </summary>
    [Fact]
    public void TheFittingGraphsCurvesComeBackForTheRemoteMicrophoneProgram()
    {
        var (storage, manager) = ResponseTests.Compose();
        ResponseTests.Store(storage, "mic", [20, 25, 35, 50, 65, 70]);
        Assert.True(storage.TryGetSessionForWrite("mic", out var write));
        using (write)
        {
            var programs = write.Session.InstrumentSelection.Left.Programs;
            programs.ProgramSetups = [programs.ProgramSetups[0], new ProgramSetup { ProgramId = ProgramId.RemoteMic1, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.NALNL2" }];
            write.Commit();
        }

        var audiogram = ResponseTests.Definition(ResponseType.Audiogram, CurveType.AcAudiogram, StimuliType.Audiometry);
        audiogram.Program = ProgramSlot.RemoteMic;

        Assert.Equal(new double[] { 20, 25, 35, 50, 65, 70 }, ResponseTests.Values(Assert.Single(manager.GetResponse("mic", [audiogram]))));
    }
}
