using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// A module manager that does nothing and will be replaced whenever a session is opened.
    /// </summary>
    internal class EmptyModuleManager : IOasModuleManager, IOfficeImcAccessor
    {
        private readonly IList<IOasModule> availableModules;

        public EmptyModuleManager()
        {
            // The list is created empty and never filled, so AvailableModules always yields no
            // modules.
            availableModules = new List<IOasModule>();
        }

        public IEnumerable<IOasModule> AvailableModules { get { return availableModules; } }

        /// <summary>
        /// Returns a default ResolvedModule for any module id and ignores the argument.
        /// </summary>
        public ResolvedModule InitializeModuleForImc(int moduleId) { return new ResolvedModule(); }

        public ImcLaunchStatus LaunchImcModule(object clientCallbackObject)
        {
            // Reports not initialized rather than success, so callers do not treat an IMC module
            // as running.
            return ImcLaunchStatus.NotYetInitialized;
        }

        /// <summary>
        /// Does nothing, so calling it repeatedly or before a launch is harmless.
        /// </summary>
        public void CloseImcModule()
        {
        }
    }
}
