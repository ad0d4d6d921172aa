using System;
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Provides a factory for creating <see cref="IRemoteAssistanceTransport"/> instances.
/// </summary>
public class RemoteAssistanceTransportFactory : IRemoteAssistanceTransportFactory
{
    private readonly IRemoteAssistanceCloudProxy remoteAssistanceCloudProxy;
    private readonly IHalDataSerializer serializer;
    private readonly ILoggerProvider? loggerProvider;
    private readonly ILogger? logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteAssistanceTransportFactory"/> class.
    /// </summary>
    /// <param name="remoteAssistanceCloudProxy">The remote assistance cloud proxy.</param>
    /// <param name="serializer">The data serializer.</param>
    /// <param name="loggerProvider">The logger provider.</param>
    public RemoteAssistanceTransportFactory(
        IRemoteAssistanceCloudProxy remoteAssistanceCloudProxy,
        IHalDataSerializer serializer,
        ILoggerProvider? loggerProvider)
    {
        this.remoteAssistanceCloudProxy = remoteAssistanceCloudProxy;
        this.serializer = serializer;
        this.loggerProvider = loggerProvider;
        // The logger is keyed by the runtime type name, so a subclass logs under its own name.
        logger = loggerProvider?.GetLogger(GetType().ToString());
    }

    /// <inheritdoc/>
    public IRemoteAssistanceTransport Create(string remoteAssistanceId, ParticipantMode participantMode)
    {
        // The message is built inside a lambda, so the formatting cost is paid only when debug
        // logging is enabled.
        logger?.Debug(() => FormattableString.Invariant($"Creating RemoteAssistanceTransport - participantMode: {participantMode}"));
        // Every transport gets the same fixed 90000 and shares this factory's proxy, serializer
        // and logger provider; only the id and the participant mode differ per call.
        return new RemoteAssistanceTransport(remoteAssistanceCloudProxy, serializer, loggerProvider, remoteAssistanceId, participantMode,
            90000);
    }
}
