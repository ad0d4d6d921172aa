/*
 * Turns characteristic-changed responses into CharacteristicChanged events that are not raised on
 * the response call itself. OnResponse picks out CharacteristicChangedResponse messages and posts
 * their device, characteristic and new value to an action block created in the constructor. The
 * block's delegate then invokes the event for each posted item, catching and logging handler
 * exceptions. Outgoing commands pass through untouched, and Dispose completes the block.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.AndroidAbstractions;
using Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.Utils;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters
{
    internal class CharacteristicChangedFilter : ICharacteristicChangedFilter
    {
        private readonly ILogger logger;
        /// <summary>
        /// Queue between the response path and event subscribers; the block hands each posted args
        /// object to NotifyCharacteristicChanged.
        /// </summary>
        private readonly IActionBlock<ICharacteristicChangedEventArgs> notificationsQueue;
        private bool disposed;

        public CharacteristicChangedFilter(
            IActionBlockFactory actionBlockFactory,
            ILoggerProvider loggerProvider)
        {
            disposed = false;
            // The logger stays null when no provider is given, which is why every logging call
            // uses the null-conditional operator.
            logger = loggerProvider?.GetLogger(GetType().ToString());

            notificationsQueue = actionBlockFactory
                .Create<ICharacteristicChangedEventArgs>(
                    evenArgs =>
                    {
                        NotifyCharacteristicChanged(evenArgs);
                    });
        }

        /// <inheritdoc/>
        public event EventHandler<ICharacteristicChangedEventArgs>? CharacteristicChanged;

        /// <inheritdoc/>
        public IExecuteAction OnExecuteCommand(IExecuteAction action)
        {
            // This filter only watches responses, so an outgoing action is returned unchanged.
            return action;
        }

        /// <inheritdoc/>
        public Alternative<BluetoothCommand> OnResponse(IBluetoothResponse response)
        {
            if (response is CharacteristicChangedResponse characteristicResponse)
            {
                logger?.Debug(() => $"[CharacteristicChangedFilter] Characteristic changed response found: {characteristicResponse}. " +
                    $"Device: {characteristicResponse.GattConnection.Device.Address}. " +
                    $"Port: {characteristicResponse.GattConnection.Device.Address}");
                PostNotifyCharacteristicChanged(characteristicResponse.GattConnection.Device, characteristicResponse.Characteristic, characteristicResponse.NewValue);
            }

            // No follow-up command is produced for any response, and responses of other types are
            // ignored.
            return Alternative.None<BluetoothCommand>();
        }

        /// <summary>
        /// Disposes characteristic changed filter.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Only the explicit Dispose path does work; Dispose(false) returns without touching
            // the queue.
            if (disposing)
            {
                // A second Dispose call returns here, so this method calls Complete at most once.
                if (disposed)
                {
                    return;
                }

                if (notificationsQueue != null)
                {
                    // Signals the queue that this filter will post no more notifications.
                    notificationsQueue.Complete();
                }

                disposed = true;
            }
        }

        private void NotifyCharacteristicChanged(ICharacteristicChangedEventArgs eventArgs)
        {
            try
            {
                // Handler exceptions are caught here so a failing subscriber does not escape into
                // the queue's processing delegate; the address in the warning is empty when Device
                // is null.
                CharacteristicChanged?.Invoke(this, eventArgs);
            }
            catch (Exception ex)
            {
                logger?.Warn(
                    $"[CharacteristicChangedFilter] " +
                    $"{eventArgs.Device?.Address} " +
                    $"CharacteristicValueChanged event handler has thrown an exception: ",
                    ex);
            }
        }

        private void PostNotifyCharacteristicChanged(IBleDevice device, IGattCharacteristic characteristic, byte[] newValue)
        {
            // The args go to the queue instead of raising the event during this call.
            notificationsQueue.Post(new CharacteristicChangedEventArgs(device, characteristic, newValue));
        }
    }
}
