namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// Environment Wrapper interface.
    /// </summary>
    internal interface IEnvironmentWrapper
    {
        /// <summary>
        /// Gets the commandline arguments.
        /// </summary>
        /// <returns>all commandline arguments.</returns>
        string[] GetCommandLineArgs();
    }
}
