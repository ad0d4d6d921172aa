using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.WorkflowProcessor.Uda;

/// <summary>
/// Factory for creating per-session UDA connection context.
/// </summary>
public interface IUdaConnectionContextFactory
{
    /// <summary>
    /// Creates a context connected to an existing chip communication channel.
    /// </summary>
    /// <param name="chipControllerProvider">The chip controller provider providing communication channel.</param>
    /// <param name="port">The port identifier for logging and error correlation.</param>
    /// <param name="workflowName">The name of the workflow for logging.</param>
    /// <param name="loggerProvider">Logger provider for creating chip-specific file loggers.</param>
    /// <returns>A new UDA context ready for session use.</returns>
    IUdaContext Create(IChipControllerProvider chipControllerProvider, string port, string workflowName, ILoggerProvider loggerProvider);
}
