namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Galmeria.Phoenix.BusinessLogic.HIConnection;

    /// <summary>
    /// The detect command builder.
    /// </summary>
    public interface IDetectCommandBuilder
    {
        /// <summary>
        /// Add a command to build.
        /// </summary>
        /// <param name="name">The command name.</param>
        /// <param name="commandToken">The command token.</param>
        /// <returns>The next instance of <see cref="IDetectCommandBuilder"/>.</returns>
        IDetectCommandBuilder AddCommand(string name, int commandToken);

        /// <summary>
        /// Adds parameter to the last command.
        /// </summary>
        /// <param name="commandToken">The command token.</param>
        /// <param name="name">The parameter name.</param>
        /// <param name="value">The parameter value.</param>
        /// <returns>Control.</returns>
        IDetectCommandBuilder AddParameter(int commandToken, string name, object value);

        /// <summary>
        /// Creates array of supported <see cref="DetectCommand"/>s.
        /// </summary>
        /// <returns>List of <see cref="DetectCommand"/>s.</returns>
        DetectCommand[] Build();
    }
}
