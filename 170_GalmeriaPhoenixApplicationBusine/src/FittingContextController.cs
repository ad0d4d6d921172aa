/*
 * Holds the application's single current fitting context and replaces it only when the new context
 * passes a consistency check. A context is accepted when it has office connection data and, if it
 * names a client with connection data, that client's key equals the office connection. An accepted
 * context is stored and then published as a FittingContextChangedEvent through the event
 * aggregator. A rejected context is logged and the previous context stays in place.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.Application.BusinessTierFacade;

/// <summary>
/// Controller that keeps the current fitting context
/// </summary>
[Export(typeof(IFittingContextController), IsSingleton = true)]
internal sealed class FittingContextController : IFittingContextController, ILoggable
{
    public ILogging Logging { get; private set; }

    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Starts as a context built from three nulls, so GetCurrentContext returns an object even
    /// before the first SetNewContext call.
    /// </summary>
    private FittingContext currentFittingContext = new FittingContext(null, null, null);

    [ImportingConstructor]
    public FittingContextController(
        IEventAggregator eventAggregator,
        [Instance(IsOptional = true)] ILogging<FittingContextController> logger = null)
    {
        this.eventAggregator = eventAggregator;
        Logging = logger;
    }

    public FittingContext GetCurrentContext()
    {
        return currentFittingContext;
    }

    public void SetNewContext(FittingContext newContext)
    {
        // A null context, a null OfficeConnection or empty ConnectionData all go to the error
        // branch.
        if (newContext?.OfficeConnection != null && !string.IsNullOrEmpty(newContext.OfficeConnection.ConnectionData))
        {
            // only if we have an official client, and the client itself has a meaningful key
            if (newContext.ClientId != null && newContext.ClientId.ConnectionKey != null
                && !string.IsNullOrEmpty(newContext.ClientId.ConnectionKey.ConnectionData)
                && !newContext.ClientId.ConnectionKey.Equals(newContext.OfficeConnection))

            {
                // On a key mismatch, the new context is dropped and no event is published.
                this.Log()
                    .Warn($"ConnectionData at ClientId '{newContext.ClientId.ConnectionKey.ConnectionData}'" +
                          $" and OfficeConnection ({newContext.OfficeConnection?.ConnectionData}) of the new context " +
                          $"don't match! clientId:{newContext.ClientId.Id}");
                return;
            }
            // A client with no key, or with empty key data, is accepted without the key
            // comparison.
            currentFittingContext = newContext;
            // The field is assigned before publishing, so subscribers that call GetCurrentContext
            // see the new context.
            eventAggregator.Publish(new FittingContextChangedEvent(newContext));
        }
        else
        {
            this.Log().Error("New fitting context handed over is null");
        }
    }
}
