using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// This class wraps the functionality of the Environment class making the code easier to test
    /// </summary>
    [Export(new[] { typeof(IEnvironmentWrapper) }, IsSingleton = true)]
    internal class EnvironmentWrapper : IEnvironmentWrapper
    {
        /// <summary>
        /// Gets the command line arguments.
        /// </summary>
        public string[] GetCommandLineArgs()
        {
            // The returned array includes the program name as its first element.
            return Environment.GetCommandLineArgs();
        }
    }
}
