/*
 * Reports whether a fitting session's current program configuration holds at least one program
 * that the info provider classifies as a music experience program. Both dependencies are lazy and
 * resolved on the first call.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(
        new[] { typeof(IIncompatibleProgramsNotificationSupport) },
        IsSingleton = true)]
    internal class IncompatibleProgramsNotificationSupport : IIncompatibleProgramsNotificationSupport
    {
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        [ImportingConstructor]
        public IncompatibleProgramsNotificationSupport(
            Lazy<IProgramManager> programManager,
            Lazy<IProgramInfoProvider> programInfoProvider)
        {
            this.programManager = programManager;
            this.programInfoProvider = programInfoProvider;
        }

        public bool IsSuggestedReplacementProgramPresent(string fittingSessionId)
        {
            // Each entry's Programs collection is flattened into one sequence, evaluated only when
            // Any enumerates it below.
            var programsForInstrument = programManager.Value.GetCurrentConfiguration(fittingSessionId).AsEnumerable().SelectMany(programs => programs.Programs);
            // Any stops at the first match; an empty configuration gives false.
            return programsForInstrument.Any(program => programInfoProvider.Value.IsMusicExperienceProgram(program.ProgramValue));
        }
    }
}
