/*
 * Provides a base for a BLE central manager that turns public event subscriptions into calls to
 * abstract Subscribe and UnSubscribe hooks, so a derived class need only wire an underlying
 * callback while someone is listening. Each public event keeps its delegates in a private backing
 * event. Its add accessor calls the Subscribe hook when the first handler arrives, and its remove
 * accessor calls UnSubscribe once none remain. Derived classes raise events through the protected
 * On methods and supply scanning, connection, state and disposal.
 */
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Entities;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions
{
    public abstract class CentralManagerBase : ICentralManager, IDisposable
    {
        /// <summary>
        /// One lock serializes every add and remove across all six events, so each empty check,
        /// delegate change and hook call happen as one step. C# locks are reentrant, so a hook that
        /// adds or removes one of these events on the same thread does not deadlock.
        /// </summary>
        private readonly object connectionLock = new object();
        /// <summary>
        /// These private field-like events hold the real handler lists behind the public events
        /// below. Null means no listener, and that is what decides when the hooks run.
        /// </summary>
        event EventHandler<UpdatedStateEventArgs> UpdatedStateHandler;
        event EventHandler<PeripheralEventArgs> ConnectedPeripheralHandler;
        event EventHandler<PeripheralErrorEventArgs> DisconnectedPeripheralHandler;
        event EventHandler<DiscoveredPeripheralEventArgs> DiscoveredPeripheralHandler;
        event EventHandler<PeripheralErrorEventArgs> FailedToConnectPeripheralHandler;
        event EventHandler<ConnectionEventArgs> ConnectionEventDidOccurHandler;

        /// <summary>
        /// Calls Dispose(true) so the subclass does its cleanup, then tells the runtime to skip
        /// finalization of this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each On method raises its event synchronously on the caller's thread without taking the
        /// lock. The null-conditional reads the backing delegate once, so a handler removed at that
        /// moment may still get this call. With no handlers, nothing happens.
        /// </summary>
        protected void OnDiscoveredPeripheral(DiscoveredPeripheralEventArgs args)
        {
            this.DiscoveredPeripheralHandler?.Invoke(this, args);
        }

        protected void OnConnectedPeripheral(PeripheralEventArgs args)
        {
            this.ConnectedPeripheralHandler?.Invoke(this, args);
        }

        protected void OnDisconnectedPeripheral(PeripheralErrorEventArgs args)
        {
            this.DisconnectedPeripheralHandler?.Invoke(this, args);
        }

        protected void OnUpdatedState(UpdatedStateEventArgs args)
        {
            this.UpdatedStateHandler?.Invoke(this, args);
        }

        protected void OnFailedToConnectPeripheral(PeripheralErrorEventArgs args)
        {
            this.FailedToConnectPeripheralHandler?.Invoke(this, args);
        }

        protected void OnConnectionEventDidOccur(ConnectionEventArgs args)
        {
            this.ConnectionEventDidOccurHandler?.Invoke(this, args);
        }

        /// <summary>
        /// These hook pairs are called only from the event accessors below, while the lock is held:
        /// Subscribe when a backing event goes from empty to non-empty, UnSubscribe when it becomes
        /// empty.
        /// </summary>
        protected abstract void SubscribeDiscoveredPeripheral();
        protected abstract void UnSubscribeDiscoveredPeripheral();

        protected abstract void SubscribeConnectedPeripheral();
        protected abstract void UnSubscribeConnectedPeripheral();

        protected abstract void SubscribeDisconnectedPeripheral();

        protected abstract void SubscribeConnectionEventDidOccur();
        protected abstract void UnSubscribeConnectionEventDidOccur();

        protected abstract void UnSubscribeDisconnectedPeripheral();
        protected abstract void SubscribeUpdatedState();
        protected abstract void UnSubscribeUpdatedState();
        protected abstract void SubscribeFailedToConnectPeripheral();
        protected abstract void UnSubscribeFailedToConnectPeripheral();
        
        // Events
        public event EventHandler<DiscoveredPeripheralEventArgs> DiscoveredPeripheral
        {
            // Records whether the list was empty before adding, so only the first handler triggers
            // SubscribeDiscoveredPeripheral. For example, a second subscriber finds wasNull false
            // and the hook is not called again. Adding a null delegate leaves the list null but
            // still calls the hook.
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.DiscoveredPeripheralHandler == null;
                    this.DiscoveredPeripheralHandler += value;
                    if (wasNull)
                        this.SubscribeDiscoveredPeripheral();
                }
            }
            // Unsubscribes only after the last handler leaves: with two handlers, removing one
            // keeps the list non-null and the hook is not called. Removing a delegate while the
            // list is already empty leaves it null, so UnSubscribeDiscoveredPeripheral runs again.
            remove
            {
                lock (connectionLock)
                {
                    this.DiscoveredPeripheralHandler -= value;
                    if (this.DiscoveredPeripheralHandler == null)
                        this.UnSubscribeDiscoveredPeripheral();
                }
            }
        }

        /// <summary>
        /// ConnectedPeripheral and the four events after it repeat the same first-add Subscribe,
        /// last-remove UnSubscribe scheme, each with its own backing event and hook pair.
        /// </summary>
        public event EventHandler<PeripheralEventArgs> ConnectedPeripheral
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.ConnectedPeripheralHandler == null;
                    this.ConnectedPeripheralHandler += value;
                    if (wasNull)
                        this.SubscribeConnectedPeripheral();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.ConnectedPeripheralHandler -= value;
                    if (this.ConnectedPeripheralHandler == null)
                        this.UnSubscribeConnectedPeripheral();
                }
            }
        }
        
        public event EventHandler<PeripheralErrorEventArgs> DisconnectedPeripheral
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.DisconnectedPeripheralHandler == null;
                    this.DisconnectedPeripheralHandler += value;
                    if (wasNull)
                        this.SubscribeDisconnectedPeripheral();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.DisconnectedPeripheralHandler -= value;
                    if (this.DisconnectedPeripheralHandler == null)
                        this.UnSubscribeDisconnectedPeripheral();
                }
            }
        }
        
        public event EventHandler<UpdatedStateEventArgs> UpdatedState
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.UpdatedStateHandler == null;
                    this.UpdatedStateHandler += value;
                    if (wasNull)
                        this.SubscribeUpdatedState();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.UpdatedStateHandler -= value;
                    if (this.UpdatedStateHandler == null)
                        this.UnSubscribeUpdatedState();
                }
            }
        }
        
        public event EventHandler<ConnectionEventArgs> ConnectionEventDidOccur
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.ConnectionEventDidOccurHandler == null;
                    this.ConnectionEventDidOccurHandler += value;
                    if (wasNull)
                        this.SubscribeConnectionEventDidOccur();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.ConnectionEventDidOccurHandler -= value;
                    if (this.ConnectionEventDidOccurHandler == null)
                        this.UnSubscribeConnectionEventDidOccur();
                }
            }
        }
        
        public event EventHandler<PeripheralErrorEventArgs> FailedToConnectPeripheral
        {
            add
            {
                lock (connectionLock)
                {
                    var wasNull = this.FailedToConnectPeripheralHandler == null;
                    this.FailedToConnectPeripheralHandler += value;
                    if (wasNull)
                        this.SubscribeFailedToConnectPeripheral();
                }
            }
            remove
            {
                lock (connectionLock)
                {
                    this.FailedToConnectPeripheralHandler -= value;
                    if (this.FailedToConnectPeripheralHandler == null)
                        this.UnSubscribeFailedToConnectPeripheral();
                }
            }
        }

        public abstract void CancelPeripheralConnection(IPeripheral currentPeripheral);
        public abstract void ConnectPeripheral(IPeripheral currentPeripheral);
        public abstract IEnumerable<IPeripheral> RetrieveConnectedPeripherals(string serviceName);
        public abstract IEnumerable<IPeripheral> RetrievePeripheralsWithIdentifiers(string[] identifiers);
        public abstract IEnumerable<string> GetMediumBondedPortsAsync();
        public abstract void ScanForPeripherals(IEnumerable<string> primaryServices);
        public abstract void StopScan();
        public abstract Task<CentralManagerState> GetStateAsync();
        /// <summary>
        /// Overridden by the subclass; the public Dispose always passes true.
        /// </summary>
        protected abstract void Dispose(bool disposing);
    }
}
