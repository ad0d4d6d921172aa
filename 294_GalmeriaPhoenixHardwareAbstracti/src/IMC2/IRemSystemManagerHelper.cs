namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    /// <summary>
    /// Helpers for launching a standalone REM module and detecting whether it already runs.
    /// </summary>
    public interface IRemSystemManagerHelper
    {
        /// <summary>
        /// Returns the MutexID as defined in the RemLaunchConfiguration.
        /// </summary>
        string GetMutexId(string moduleName);

        /// <summary>
        /// Returns the startup values (modulePath and commandLineArgs) from the ConfigurationManager.
        /// </summary>
        bool GetStandaloneModuleConfiguration(string moduleName, out string modulePath, out string commandLineArgs);

        /// <summary>
        /// Checks, if a module is already running, by verifying if a named mutex exists and always returns true in Debug mode.
        /// Releases the mutex.
        /// </summary>
        /// <param name="mutexId">Name of the mutex that is also used in the module itself and must be identical.</param>
        /// <returns>True or false</returns>
        bool IsRemModuleAlreadyRunning(string mutexId);
    }
}
