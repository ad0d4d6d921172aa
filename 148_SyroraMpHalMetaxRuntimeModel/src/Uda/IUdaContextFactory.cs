using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    /// <summary>
    /// Creates one context per workflow run, with logging taken from the given provider.
    /// </summary>
    public interface IUdaContextFactory
    {
        /// <summary>
        /// Creates the uda context.
        /// </summary>
        /// <param name="workflowName">Name of the workflow.</param>
        /// <param name="loggerProvider">The logger provider.</param>
        /// <returns></returns>
        IUdaContext Create(string workflowName, ILoggerProvider loggerProvider);
    }
}
