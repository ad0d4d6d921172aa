/*
 * Provides a base for a BLE peripheral that exposes service discovery, characteristic discovery,
 * value updates, notification-state changes, writes and signal-strength readings as events. It
 * calls abstract Subscribe and UnSubscribe hooks as each handler list goes from empty to non-empty
 * and back. Each public event stores its delegates in a protected backing event, with add and
 * remove accessors guarded by one shared lock. Derived classes implement the hooks, state,
 * services and BLE operations, and raise events through the protected On methods.
 */
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;
using ErrorEventArgs = Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers.ErrorEventArgs;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Entities;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions
{
    /// <summary>
    /// Implements IPeripheral. Name and Identifier read protected fields that only a derived class
    /// can assign, while state, services and every operation are abstract.
    /// </summary>
    public abstract class PeripheralBase : IPeripheral
    {
        protected string name;
        protected string identifier;
        /// <summary>
        /// A single lock guards the add and remove accessors of all six events, keeping each empty
        /// check, delegate change and hook call together. Handlers are invoked outside it.
        /// </summary>
        private readonly object connectionLock = new object();
        /// <summary>
        /// The backing events are protected, so a derived class can also invoke or change them
        /// directly, bypassing the accessors and their hook calls. Service discovery reports only
        /// an error (ErrorEventArgs), while characteristic discovery reports the searched service
        /// together with its error (ServiceEventArgs).
        /// </summary>
        protected event EventHandler<ServiceEventArgs> discoveredCharacteristicHandler;
        protected event EventHandler<ErrorEventArgs> discoveredServiceHandler;
        protected event EventHandler<CharacteristicEventArgs> updatedNotificationStateHandler;
        protected event EventHandler<CharacteristicEventArgs> updatedCharacterteristicValueHandler;
        protected event EventHandler<ErrorEventArgs> onWroteCharacteristicValue;
        protected event EventHandler<RssiEventArgs> onRssiRead;

        public string Name => this.name;

        public string Identifier => this.identifier;

        public event EventHandler<ErrorEventArgs> WroteCharacteristicValue
        {
            // A first handler finds wasNull true and calls SubscribeWroteCharacteristicValue. A
            // second finds it false and adds no further hook call.
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.onWroteCharacteristicValue == null;
                    this.onWroteCharacteristicValue += value;
                    if (wasNull)
                        this.SubscribeWroteCharacteristicValue();
                }
            }
            // A null list after removal means no handler remains, so
            // UnSubscribeWroteCharacteristicValue runs. It also runs again if a delegate is
            // removed while the list is already empty.
            remove
            {
                lock (connectionLock)
                {
                    this.onWroteCharacteristicValue -= value;
                    if (this.onWroteCharacteristicValue == null)
                        this.UnSubscribeWroteCharacteristicValue();
                }
            }
        }

        /// <summary>
        /// RssiUpdated is backed by onRssiRead and toggles the SubscribeUpdatedRssi and
        /// UnSubscribeUpdatedRssi hooks under the same scheme.
        /// </summary>
        public event EventHandler<RssiEventArgs> RssiUpdated
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.onRssiRead == null;
                    this.onRssiRead += value;
                    if (wasNull)
                        this.SubscribeUpdatedRssi();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.onRssiRead -= value;
                    if (this.onRssiRead == null)
                        this.UnSubscribeUpdatedRssi();
                }
            }
        }

        public event EventHandler<CharacteristicEventArgs> UpdatedCharacterteristicValue
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.updatedCharacterteristicValueHandler == null;
                    this.updatedCharacterteristicValueHandler += value;
                    if (wasNull)
                        this.SubscribeUpdatedCharacterteristicValue();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.updatedCharacterteristicValueHandler -= value;
                    if (this.updatedCharacterteristicValueHandler == null)
                        this.UnSubscribeUpdatedCharacterteristicValue();
                }
            }
        }

        /// <summary>
        /// Raises the value event synchronously on the calling thread. Reading the delegate once
        /// through ?. means a handler removed concurrently may still get this call, and nothing
        /// happens when no handler is attached.
        /// </summary>
        protected void OnUpdatedCharacterteristicValue(CharacteristicEventArgs args)
        {
            this.updatedCharacterteristicValueHandler?.Invoke(this, args);
        }

        public event EventHandler<CharacteristicEventArgs> UpdatedNotificationState
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.updatedNotificationStateHandler == null;
                    this.updatedNotificationStateHandler += value;
                    if (wasNull)
                        this.SubscribeUpdatedNotificationState();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.updatedNotificationStateHandler -= value;
                    if (this.updatedNotificationStateHandler == null)
                        this.UnSubscribeUpdatedNotificationState();
                }
            }
        }

        /// <summary>
        /// Raised the same way as OnUpdatedCharacterteristicValue, for changes to a
        /// characteristic's notification state.
        /// </summary>
        protected void OnUpdatedNotificationState(CharacteristicEventArgs args)
        {
            this.updatedNotificationStateHandler?.Invoke(this, args);
        }

        /// <summary>
        /// Hooks are invoked only from the accessors, inside the lock, so an override runs while
        /// other threads wait to add or remove any of these events.
        /// </summary>
        protected abstract void SubscribeUpdatedCharacterteristicValue();
        protected abstract void UnSubscribeUpdatedCharacterteristicValue();

        protected abstract void SubscribeUpdatedNotificationState();
        protected abstract void UnSubscribeUpdatedNotificationState();

        protected abstract void SubscribeDiscoveredService();
        protected abstract void UnSubscribeDiscoveredService();

        protected abstract void SubscribeDiscoveredCharacteristic();
        protected abstract void UnSubscribeDiscoveredCharacteristic();

        protected abstract void SubscribeWroteCharacteristicValue();
        protected abstract void UnSubscribeWroteCharacteristicValue();

        protected abstract void SubscribeUpdatedRssi();
        protected abstract void UnSubscribeUpdatedRssi();


        /// <summary>
        /// Subscribing here triggers SubscribeDiscoveredService; the payload delivered to handlers
        /// holds only an error.
        /// </summary>
        public event EventHandler<ErrorEventArgs> DiscoveredService
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.discoveredServiceHandler == null;
                    this.discoveredServiceHandler += value;
                    if (wasNull)
                        this.SubscribeDiscoveredService();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.discoveredServiceHandler -= value;
                    if (this.discoveredServiceHandler == null)
                        this.UnSubscribeDiscoveredService();
                }
            }
        }

        protected void OnDiscoveredService(ErrorEventArgs args)
        {
            this.discoveredServiceHandler?.Invoke(this, args);
        }

        public event EventHandler<ServiceEventArgs> DiscoveredCharacteristic
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.discoveredCharacteristicHandler == null;
                    this.discoveredCharacteristicHandler += value;
                    if (wasNull)
                        this.SubscribeDiscoveredCharacteristic();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.discoveredCharacteristicHandler -= value;
                    if (this.discoveredCharacteristicHandler == null)
                        this.UnSubscribeDiscoveredCharacteristic();
                }
            }
        }

        protected void OnDiscoveredCharacteristic(ServiceEventArgs args)
        {
            this.discoveredCharacteristicHandler?.Invoke(this, args);
        }

        /// <summary>
        /// OnWroteCharacteristicValue and OnRssiRead raise their events the same way as the other
        /// On methods.
        /// </summary>
        protected void OnWroteCharacteristicValue(ErrorEventArgs errorEventArgs)
        {
            this.onWroteCharacteristicValue?.Invoke(this, errorEventArgs);
        }

        protected void OnRssiRead(RssiEventArgs rssiEventArgs)
        {
            this.onRssiRead?.Invoke(this, rssiEventArgs);
        }

        public abstract PeripheralState State { get; }

        public abstract IEnumerable<ICBService> Services { get; }

        /// <summary>
        /// Both return void, so any outcome comes back through other members, such as the discovery
        /// events raised by OnDiscoveredCharacteristic and OnDiscoveredService.
        /// </summary>
        public abstract void DiscoverCharacteristics(string[] characteristics, ICBService service);
        public abstract void DiscoverServices(IEnumerable<string> serviceIdentifications);
        /// <summary>
        /// The limit is requested per CharacteristicWriteType, so callers ask separately for each
        /// write type they use.
        /// </summary>
        public abstract int GetMaximumWriteValueLength(CharacteristicWriteType characteristicWriteType);
        public abstract void GetRssi();
        public abstract void ReadValue(ICBCharacterteristic characterteristic);
        public abstract void SetNotifyValue(bool doNotify, ICBCharacterteristic characteristic);
        public abstract void WriteValue(byte[] value, ICBCharacterteristic characterteristic, CharacteristicWriteType characteristicWriteType);
    }
}
