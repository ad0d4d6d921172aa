using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Syrora.AudiologyService;

namespace Phoenix.Managers.Tests;

public class BinauralConflictTests
{
    /// <summary>
    /// The binaural conflicts the settings validation (269) reports for two instruments whose programs, program names,
    /// trimmers or single-sided deafness differ, the in-situ audiogram conflict of an import (278) and the tinnitus conflict, answered at the dialogs, each go to the one
    /// connect-flow handler (211) that takes them, as the connect flow picks it among the handlers the composition
    /// registers; the program names' handler executes its answer.
    /// </summary>
    [Fact]
    public async Task ABinauralConflictAnsweredAtTheDialogsIsExecutedByItsConnectFlowHandler()
    {
        var host = DetectConnectTests.Compose();
        var decisions = await host.Get<IBinauralSettingsDecisionCollector>().Collect(DetectConnectTests.SessionId,
            [BinauralSettingsType.Program, BinauralSettingsType.ProgramLabel, BinauralSettingsType.StringTrimmer, BinauralSettingsType.Matrix, BinauralSettingsType.Exclusion,
             BinauralSettingsType.UseInSituAudiogram]);
        // The tinnitus conflict (211's validation: tinnitus forced off on one side) as 179's confirmation step answers it.
        decisions = [.. decisions, new BinauralConflictDecision { Conflict = BinauralSettingsType.TinnitusInBinauralSettings }];
        // The connect flow's handlers, registered under its own (internal) handler interface.
        var handlerType = typeof(BinauralConflictHandler<>).Assembly.GetType("Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.IBinauralConflictHandler");
        var handlers = ((IEnumerable<object>)host.Services.GetService(typeof(IEnumerable<>).MakeGenericType(handlerType))).Cast<dynamic>().ToArray();

        var chosen = decisions.Select(d => Assert.Single(handlers, h => (bool)h.CanHandle(d))).ToArray();

        // The user's answer to the program names (the left side's names) is executed by the program labels' handler.
        BinauralConflictExecutionResult result = chosen[1].Execute(new SessionData { InstrumentSelection = new Sideable<InstrumentSelectionData>() }, decisions[1]);
        Assert.Equal(BinauralSettingsType.ProgramLabel, result.Conflict);
    }
}
