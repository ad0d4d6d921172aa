namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// The responsibility of this class is to create instances of <see cref="IUdaContext"/>.
/// The <see cref="MetaxRuntimeModel.UdaContextFactory"/> class differs from this class in exposing an API prepared for DI.
/// </summary>
internal class UdaContextFactory : IUdaContextFactory
{
    public IUdaContext Create(string workflowName, LoggingInterface.ILoggerProvider loggerProvider)
        => new UdaContext(workflowName, loggerProvider);
}
