/*
 * Suppresses GATT connection-error events for a port while a disconnects-expected filter is
 * applied to it. ApplyFilter adds one to a counter kept per port and filter, and returns a
 * disposable whose Dispose subtracts one again. If the disposable is never disposed, its finalizer
 * does the subtraction instead. FireEvent passes the error to the handler only when that port has
 * no counter or the counter is back at zero; otherwise it just logs a debug line.
 */
using System;
using System.Collections.Concurrent;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Class to handle filtering off connection error event for ChipService
/// </summary>
internal class CommunicationErrorFiltration : ICommunicationErrorFiltration
{
    private readonly ILogger? logger;
    
    private const int Enable = 1;
    private const int Disable = -1;
    private const int NotEnabled = 0;
    
    /// <summary>
    /// Dictionary containing filter type and the state of it. 
    /// If state equals 0 the filter is not enabled; If state equals less than 0, the filter has been disabled; if state is greater than 0, the filter is enabled
    /// </summary>
    protected ConcurrentDictionary<(string port, CommunicationErrorFilters filter), int> Filters { get; } =
        new ConcurrentDictionary<(string port, CommunicationErrorFilters filter), int>();

    public CommunicationErrorFiltration(ILoggerProvider loggerProvider)
    {
        logger = loggerProvider?.GetLogger("CommunicationErrorFilter");
    }

    /// <inheritdoc/>
    public void FireEvent(EventHandler<GattConnectionErrorEventArgs>? OnGattConnectionError,
        GattErrorEventArgs eventArgs)
    {
        var shouldSendEvent = true;

        if (Filters.TryGetValue((eventArgs.Port, CommunicationErrorFilters.GattDisconnectsExpected), out var filterState))
        {
            // Zero means every application has been released, so the event passes; any other
            // stored value suppresses it.
            shouldSendEvent = filterState == NotEnabled;
        }

        if (shouldSendEvent)
        {
            OnGattConnectionError?.Invoke(this, new GattConnectionErrorEventArgs(eventArgs.Port, eventArgs.GattStatusCode, eventArgs.GattErrorDescription, eventArgs.ErrorId, eventArgs.Context));
        }
        else
        {
            logger?.Debug(() => $"ConnectionError {eventArgs.ErrorId} with status: {eventArgs.GattStatusCode} was suppressed");
        }
    }

    /// <inheritdoc/>
    public IDisposable ApplyFilter(string port, CommunicationErrorFilters filter)
    {
        // Example: two ApplyFilter calls for one port store 1 and then 2; disposing one leaves 1,
        // so errors are still filtered, and disposing both returns the counter to 0.
        AddOrUpdateFilter(port, filter, Enable);
        
        void DisableFilter()
        {
            AddOrUpdateFilter(port, filter, Disable);
        }
        
        return new AppliedFilterDisposer(DisableFilter);
    }
    private void AddOrUpdateFilter(string port, CommunicationErrorFilters filter, int state)
    {
        // A missing key is stored with the delta as is, while an existing one is summed. Under
        // contention the update lambda may run more than once, which repeats the log line.
        Filters.AddOrUpdate((port, filter), state, (_, oldState) =>
        {
            var newState = (oldState + state);
            var isEnabled = newState == NotEnabled ? "Disabled" : "Enabled";
            logger?.Debug(() => $"CommunicationErrorFilter {filter} is {isEnabled}");
            return newState;
        });
    }
    
    private sealed class AppliedFilterDisposer : IDisposable
    {
        private readonly Action disposeAction;

        public AppliedFilterDisposer(Action disposeAction)
        {
            this.disposeAction = disposeAction;
        }

        public void Dispose()
        {
            disposeAction();
            // Keeps the finalizer from subtracting from the counter a second time.
            GC.SuppressFinalize(this);
        }

        ~AppliedFilterDisposer()
        {
            try
            {
                // Releases the filter when the disposer was dropped without being disposed; any
                // exception is swallowed so it cannot escape the finalizer thread.
                disposeAction();
            }
            catch
            {
                // No logging to avoid destructor errors
            }
        }
    }
}
