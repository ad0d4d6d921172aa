/*
 * Builds a UTL service for a GATT medium by wrapping a GATT channel in a UtlService. The channel
 * gets a new adaptation sequencer, the default supervision timeout and the caller's settings. Any
 * failure during construction is logged and returned as null rather than thrown.
 */
using System;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Factory for creating instances of the UTL service.
/// </summary>
internal class UtlServiceFactory : IUtlServiceFactory
{
    private readonly ILogger logger;

    public UtlServiceFactory()
    {
        // The logger is null when no LoggerProvider instance exists, which is why the error path
        // logs with ?.
        logger = LoggerProvider.Instance?.GetLogger<UtlServiceFactory>();
    }

    /// <inheritdoc />
    public IUtlService Create(IGattMedium gattMedium,
        IUtlServiceConfigurationProvider utlServiceConfigurationProvider, string connectionId,
        string port)
    {
        try
        {
            GattAdaptationSequencer gattAdaptationSequencer = new GattAdaptationSequencer();
            UtlGattChannel utlGattChannel = new UtlGattChannel(gattMedium, connectionId, port, gattAdaptationSequencer,
                UtlService.DefaultSupervisionTimeout, utlServiceConfigurationProvider);

            return new UtlService(utlGattChannel);
        } catch (Exception e)
        {
            logger?.Error("Failed to establish preconditions for UtlService instantiation.", e);

            // Callers must check for null, because every exception from building the channel or
            // the service ends here.
            return null;
        }
    }
}
