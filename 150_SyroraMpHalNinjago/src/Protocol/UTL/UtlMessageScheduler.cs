/*
 * Turns UTL operations into UTL messages ready to send, resolving the target service handle from
 * the discovered services and stamping each message with the next message id. Operations that do
 * not implement IUtlOperation yield null. The id counter is instance state, advanced on every
 * scheduled message.
 */
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal class UtlMessageScheduler : IUtlMessageScheduler
{
    private readonly ILogger? logger;
    private const int InitialMessageId = 1;
    private const int MessageIdLimit = 255;

    /// <summary>
    /// Starting from int.MaxValue, the first call wraps to 1, then yields 3, 5, and so on up to
    /// 255, after which it wraps back to 1.
    /// </summary>
    private int NextMessageId
    {
        get
        {
            if (messageIdCounter >= MessageIdLimit)
            {
                messageIdCounter = 1;
            }
            else
            {
                messageIdCounter += 2; // valid messageId's are odd numbers, IH used even numbers for events
            }

#pragma warning disable S2696
            return messageIdCounter;
#pragma warning restore
        }
    }
    

    private int messageIdCounter = int.MaxValue;
    
    public UtlMessageScheduler(ILogger? logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// The next id handed out is value plus 2, or 1 if value is 255 or more.
    /// </summary>
    public void ResetMessageCounter(int value)
    {
        messageIdCounter = value;
    }
    
    public virtual UtlMessage? Schedule(IOperation operation, IDictionary<int, ServiceInfo> services)
    {
        if (operation is not IUtlOperation internalOperation)
        {
            return default;
        }

        var serviceHandle = GetServiceHandle(internalOperation.ServiceId, services);

        // Initialiser order takes the id before Encode runs, so an id is used up even if encoding
        // throws.
        return new UtlMessage
        {
            ServiceHandle = serviceHandle,
            Identifier = NextMessageId,
            Code = internalOperation.Code,
            Content = internalOperation.Encode(logger, operation.Name)
        };
    }

    /// <summary>
    /// Service id 0 maps to handle 0 without consulting the services; any other id must be
    /// discovered and available, or a NinjagoException is thrown.
    /// </summary>
    private byte GetServiceHandle(int serviceId, IDictionary<int, ServiceInfo> services)
    {
        if (serviceId == 0)
        {
            return 0;
        }

        if (!services.TryGetValue(serviceId, out var serviceInfo))
        {
            throw new NinjagoException(
                $"Unable to find service id: {serviceId} in ServiceDiscovery id's: {string.Join(", ", services.Keys)}.");
        }

        if (!serviceInfo.IsAvailable)
        {
            throw new NinjagoException(
                $"Service id: {serviceInfo.Id}, handle: {serviceInfo.Handle} unavailable, status: {serviceInfo.Status}.");
        }

        return serviceInfo.Handle;
    }
}
