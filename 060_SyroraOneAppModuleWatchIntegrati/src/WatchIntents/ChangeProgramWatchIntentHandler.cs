/*
 * Switches the current program when the watch asks for one by id, and skips the request if the id
 * is missing, already active or absent from the current program list.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Module.WatchIntegration.Core.Program;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public sealed class ChangeProgramWatchIntentHandler : WatchIntentHandlerBase<ChangeProgramRequest>
{
    private IProgramManager programManager;
    private IAppLogger<ChangeProgramWatchIntentHandler> logger;

    public ChangeProgramWatchIntentHandler(IProgramManager programManager, IAppLogger<ChangeProgramWatchIntentHandler> logger)
    {
        this.programManager = programManager;
        this.logger = logger;
    }

    protected override Task Handle(ChangeProgramRequest requestData)
    {
        // A null id comes from a watch id that did not parse as an integer; it is logged and
        // dropped.
        if (!requestData.ProgramId.HasValue)
        {
            this.logger.Warning("Could not read ProgramId");
            return Task.CompletedTask;
        }

        // Asking for the program that is already active returns at once, so SetProgramAsync is not
        // called.
        var currentProgramId = this.programManager.CurrentProgram.IdFromAnyHi();
        if (currentProgramId == requestData.ProgramId)
        {
            return Task.CompletedTask;
        }

        // Only ids present in CurrentProgramList can be set; e.g. id 5 with a list holding ids 1
        // to 4 logs a warning and does nothing.
        var program = this.programManager.CurrentProgramList.FirstOrDefault(p => p.Id == requestData.ProgramId);
        if (program == null)
        {
            this.logger.Warning("Requested program is not available");
            return Task.CompletedTask;
        }

        return this.programManager.SetProgramAsync(program);
    }
}
