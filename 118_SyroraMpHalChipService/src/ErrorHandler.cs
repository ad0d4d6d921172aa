using System;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService;

internal class ErrorHandler
{
    /// <summary>
    /// Returns true only when notify was invoked with error args.
    /// </summary>
    public static bool TryHandle(Exception exception, string port, Action<StateManagerEventArgs> notify)
    {
        if (TryGetErrorEventArgs(exception, port, out var eventArgs))
        {
            notify(eventArgs);
            return true;
        }

        return false;
    }

    private static bool TryGetErrorEventArgs(Exception exception, string port, out StateManagerEventArgs eventArgs)
    {
        // An AggregateException can be used to give multiple errors in one exception. 
        // When we receive multiple errors, we have chosen to only handle the first non-recoverable error, 
        // which will be given to a failed event, and any error after that discarded.
        if (exception is AggregateException aggregateException)
        {
            eventArgs = null;
            if (aggregateException.InnerExceptions is null || aggregateException.InnerExceptions.Count is 0)
            {
                return false;
            }

            // Inner exceptions are checked in order: recoverable ones are skipped, the first
            // non-recoverable one is returned, and one that maps to no event is skipped.
            StateManagerEventArgs recoverableArgs = null;
            foreach (var innerException in aggregateException.InnerExceptions)
            {
                if (TryGetErrorEventArgs(innerException, port, out eventArgs))
                {
                    if (eventArgs.Recoverable)
                    {
                        recoverableArgs = eventArgs;
                        continue;
                    }

                    return true;
                }
                continue;
            }

            // Reached when no inner error was non-recoverable; the args of the last recoverable
            // one are then reported, if any.
            eventArgs = recoverableArgs;
            return recoverableArgs is not null;
        }

        eventArgs = new StateManagerEventArgs
        {
            Port = port,
            HasError = true,
            ErrorMessage = exception.Message,
        };

        if (exception is MediumException mediumException)
        {
            eventArgs.ErrorId = mediumException.BusinessErrorId;
            eventArgs.Recoverable = mediumException.Recoverable;

            // Status codes of 0xFFF0 and above get no Bluetooth error details attached.
            if (mediumException is AttMediumException attMediumException && attMediumException.StatusCode < 0xFFF0)
            {
                eventArgs.AdditionalErrorInformation = new BluetoothErrorInformation
                {
                    GattStatus = attMediumException.StatusCode,
                    GattErrorDescription = attMediumException.GattErrorDescription,
                    Context = attMediumException.Context,
                };
            }

            return true;
        }

        if (exception is NinjagoException ninjagoException)
        {
            eventArgs.ErrorId = ninjagoException.BusinessErrorId;
            eventArgs.Recoverable = ninjagoException.Recoverable;
            return true;
        }

        if (exception is ChipServiceException chipServiceException)
        {
            // ServiceDisconnected should not trigger an ErrorMessage event.
            if (chipServiceException.CommunicationErrorId == ErrorId.ServiceDisconnected)
            {
                return false;
            }

            eventArgs.ErrorId = chipServiceException.BusinessErrorId;
            eventArgs.Recoverable = chipServiceException.Recoverable;
            return true;
        }

        // Any other exception type produces no event, and the caller gets false.
        return false;
    }
}
