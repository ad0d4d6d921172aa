using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService;

public partial class ConfigurationReplicator
{
    /// <summary>
    /// Puts back the programs the destination had that the copied programs lack, each after the
    /// program it followed before, or at the end when that one is not there.
    /// </summary>
    private static void AddMissingPrograms(ProgramConfiguration originalPrograms, ProgramConfiguration programs)
    {
        if (originalPrograms?.ProgramSetups == null || programs?.ProgramSetups == null)
        {
            return;
        }

        ProgramId? previous = null;
        foreach (var program in originalPrograms.ProgramSetups)
        {
            var addAfter = previous.HasValue && programs.ProgramSetups.Any(p => p.ProgramId == previous.Value) ? previous : null;
            AddProgramIfMissing(programs, program, addAfter);
            previous = program.ProgramId;
        }
    }
}
