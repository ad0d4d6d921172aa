/*
 * Manages one BLE link to a slave device on top of a shared CsrBleMaster, offering connect,
 * disconnect, security, connection-parameter, bonding and RSSI operations through IBLEConnection.
 * Each asynchronous request waits on the master's bleSemaphore, queues a completion handler, sends
 * the request through bleMaster.bleConnectionProtocol, and then waits for either the matching
 * confirmation or a timeout derived from the supervision timeout. The internal On... methods take
 * indications and confirmations: they run the handler at the head of the matching queue or raise
 * the public events to subscribers. A connection slot from the master's connectionsSemaphore is
 * held from a successful ConnectAsync until a disconnect, ACL close or failure returns it, and the
 * semaphoreAcquired flag keeps those paths from returning it twice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CosmosInterfaces;

namespace Galmeria.Cosmos
{
    class CsrBleConnection : IBLEConnection, IDisposable
    {
        private const string TraceSourceName = "Galmeria.Cosmos.CsrBleConnection";

        /// <summary>
        /// Address the requests are sent to. ConnectAsync overwrites it with the address that
        /// Refresh finds for the permanent address, so it can change between connections.
        /// </summary>
        private BdAddr slaveCurrentAddress;
        /// <summary>
        /// Identity address learned from pairing; null until OnPairingComplete sets it and cleared
        /// again by DeleteBonding. Whether it is null picks the lookup branch in ConnectAsync.
        /// </summary>
        private BdAddr slavePermanentAddress;
        /// <summary>
        /// Connected state as last reported through OnLinkChanged (or preset by the cid
        /// constructor); it is the value behind IsConnected and the guard checked by every request
        /// method.
        /// </summary>
        private bool linkState;
        /// <summary>
        /// True while this connection holds one slot of bleMaster.connectionsSemaphore; every
        /// release path checks it and clears it so the slot is returned once.
        /// </summary>
        private bool semaphoreAcquired;

        /// <summary>
        /// Tracks whether an ACL is open; set by OnAclOpenedInd, cleared by OnAclClosedInd or a
        /// failed connect. DisconnectAsync waits for an ACL close indication only when it is true.
        /// </summary>
        private bool aclOpened;
        /// <summary>
        /// Supervision timeout in milliseconds: the protocol value is in 10 ms units and is
        /// multiplied by 10 when stored, e.g. 400 becomes 4000. The timeouts of DisconnectAsync,
        /// SecureAsync and ConnectionParametersUpdateAsync are computed from it.
        /// </summary>
        private int supervisionTimeout;

        /// <summary>
        /// Scan settings copied from the ConnectionParams of the latest ConnectAsync and passed to
        /// bleMaster.Refresh when the device is looked up.
        /// </summary>
        private ushort ScanInterval;
        private ushort ScanWindow;

        private CsrGattClient gattClient;
        private CsrBleMaster bleMaster;

        /// <summary>
        /// Guards linkState, aclOpened and the slot release so link events and the end of
        /// ConnectAsync do not interleave; it is always taken before the master's
        /// connectionsSemaphore lock.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// Value passed to every EnableScanning call when scanning is paused around an operation
        /// and resumed afterwards.
        /// </summary>
        private ushort scanCfmTimeOut = 3000;

        /// <summary>
        /// Starts true and turns false on the first OnLinkChanged call; while true, ConnectAsync
        /// skips the Refresh lookup for a device without a permanent address.
        /// </summary>
        private bool NewDevice = true;

        /// <summary>
        /// Creates a connection that is not yet linked; linkState and aclOpened stay false until
        /// link and ACL events arrive. The GATT client's LinkChanged is routed into OnLinkChanged,
        /// which is what keeps linkState current.
        /// </summary>
        public CsrBleConnection(BdAddr slaveCurrentAddress, BdAddr slavePermanentAddress, CsrBleMaster bleMaster)
        {
            this.slaveCurrentAddress = slaveCurrentAddress;
            this.slavePermanentAddress = slavePermanentAddress;
            this.bleMaster = bleMaster;

            this.gattClient = new CsrGattClient(bleMaster, this);

            this.gattClient.LinkChanged += OnLinkChanged;
        }

        /// <summary>
        /// Creates a connection for a link that already exists, identified by cid, so linkState and
        /// aclOpened start true. semaphoreAcquired stays false, so no connection slot is released
        /// later on behalf of this instance.
        /// </summary>
        public CsrBleConnection(BdAddr slaveCurrentAddress, BdAddr slavePermanentAddress, CsrBleMaster bleMaster, ushort cid)
        {
            this.slaveCurrentAddress = slaveCurrentAddress;
            this.slavePermanentAddress = slavePermanentAddress;
            this.bleMaster = bleMaster;

            this.gattClient = new CsrGattClient(bleMaster, this, cid);

            this.gattClient.LinkChanged += OnLinkChanged;

            this.linkState = true;
            this.aclOpened = true;            
        }

        /// <summary>
        /// The finalizer shares Dispose; because Dispose nulls gattClient, a second call does
        /// nothing.
        /// </summary>
        ~CsrBleConnection()
        {
            Dispose();
        }

        /// <summary>
        /// Disposes only the GATT client; the master and its semaphores are shared and are not
        /// touched.
        /// </summary>
        public void Dispose()
        {
            if (gattClient != null)
            {
                gattClient.Dispose();
                gattClient = null;
            }
        }

        /// <summary>
        /// The Conditional attribute removes calls to these trace helpers, arguments included, when
        /// TRACE is not defined, so none of their work happens in such builds.
        /// </summary>
        [Conditional("TRACE")]
        void TraceState()
        {
            // The doubled braces are format escapes that print literal braces around the state
            // list.
            TraceInfo("{{ slaveCurrentAddress={0} slavePermanentAddress={1} linkState={2} semaphoreAcquired={3} aclOpened={4} supervisionTimeout={5} ScanInterval={6} ScanWindow={7} }}",
                                              slaveCurrentAddress,
                                              slavePermanentAddress,
                                              linkState,
                                              semaphoreAcquired,
                                              aclOpened,
                                              supervisionTimeout,
                                              ScanInterval,
                                              ScanWindow);
        }

        [Conditional("TRACE")]
        static void TraceInfo(string format, params object[] args)
        {
            TraceService.Get(TraceSourceName).Information(0, format, args);
        }

        [Conditional("TRACE")]
        static void TraceWarn(string message)
        {
            TraceService.Get(TraceSourceName).Warning(0, message);
        }

        /// <summary>
        /// Unlike the helpers above, these are not conditional; callers wrap them in using blocks
        /// so the activity or wait is closed when the block ends.
        /// </summary>
        static TraceActivity TraceActivity(string message)
        {
            return new TraceActivity(TraceSourceName, message);
        }

        static TraceWaiter TraceWaiter(string message)
        {
            return new TraceWaiter(TraceSourceName, message);
        }

        /// <summary>
        /// Runs when the GATT client reports a link change, and when ConnectAsync reports that no
        /// advertising report arrived. On a disconnect it first fails every pending request, then
        /// updates linkState, notifies subscribers, and finally returns the connection slot.
        /// </summary>
        void OnLinkChanged(Object sender, LinkChangedEventArgs e)
        {
            // Any link change, up or down, marks the device as seen, which turns on the Refresh
            // lookup for later connects without a permanent address.
            NewDevice = false;
            using (TraceActivity("(Delegate) OnLinkChanged, connected = " + e.connected))
            {
                TraceState();
                TraceInfo("sender={0} e={1}",
                          sender,
                          e);

                lock (lockObject)
                {
                    // Pending requests are failed before linkState changes, so their awaiting
                    // callers fail at once instead of waiting for their timeouts.
                    if (!e.connected)
                    {
                        CleanupConnectionTasks();
                    }

                    linkState = e.connected;

                    if (LinkChanged != null)
                    {
                        // Each subscriber is invoked separately and any exception it throws is
                        // caught, so one failing subscriber does not stop the others or this
                        // method; the call is made while lockObject is held.
                        foreach (var d in LinkChanged.GetInvocationList())
                        {
                            try
                            {
                                d.DynamicInvoke(this, e);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }

                    if (linkState == false)
                    {
                        // release the semaphore any way just in case if ACL-CLOSED event lost
                        lock (bleMaster.connectionsSemaphore)
                        {
                            // The CurrentCount check stops the count from rising above
                            // maxConnectionCount if the slot was already returned elsewhere;
                            // semaphoreAcquired is cleared so OnAclClosedInd and the ConnectAsync
                            // failure paths do not release it again.
                            if ((semaphoreAcquired == true) && (bleMaster.connectionsSemaphore.CurrentCount < bleMaster.maxConnectionCount))
                            {
                                TraceInfo("connectionsSemaphore.Release()");

                                bleMaster.connectionsSemaphore.Release();
                                semaphoreAcquired = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invokes every queued handler without dequeuing any; the cleanup continuations of the
        /// waiting methods remove them. The statuses chosen drive each handler into its failure
        /// branch.
        /// </summary>
        private void CleanupConnectionTasks()
        {
            using (TraceActivity("CleanupConnectionTasks"))
            {
                TraceState();

                lock (bleSecurityCfm)
                {
                    foreach (var d in bleSecurityCfm)
                    {
                        // 0xff is neither 2 nor 3, so unless it equals CsrStatus.success or
                        // CsrStatus.inprogress the SecureAsync handler fails with its
                        // link-disconnected IOException.
                        d(0xff);
                    }
                }
                lock (connectionParametersUpdateCfm)
                {
                    foreach (var d in connectionParametersUpdateCfm)
                    {
                        // Both the parameter-update and RSSI handlers treat any nonzero status as
                        // failure, so 1 makes them throw IOException; the RSSI value 0 is then
                        // ignored.
                        d(1);
                    }
                }
                lock (readRssiCfm)
                {
                    foreach (var d in readRssiCfm)
                    {
                        d(1, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Reports the stored value in milliseconds, not the 10 ms protocol units.
        /// </summary>
        public int SupervisionTimeout
        {
            get { return supervisionTimeout; }
        }

        /// <summary>
        /// Acquires a connection slot and the master's bleSemaphore, pauses scanning, locates the
        /// device, applies the connection parameters and connects the GATT client. With wait true
        /// it waits for a free slot; with wait false it fails at once when none is free. On success
        /// the slot stays held until a disconnect or ACL close returns it.
        /// </summary>
        public async Task ConnectAsync(ConnectionParams connectionParams, bool wait = true)
        {
            using (TraceActivity(String.Format("(Task) ConnectAsync @{0}", Task.CurrentId))) 
            {
                TraceState();
                TraceInfo("connectionParams={0} wait={1}",
                          connectionParams,
                          wait);

                // Already connected: nothing is acquired, so the call returns without releasing
                // anything.
                if (linkState)
                {
                    return;
                }

                if (wait)
                {
                    using (TraceWaiter("connectionsSemaphore.WaitAsync()"))
                    {
                        await bleMaster.connectionsSemaphore.WaitAsync();
                    }
                }
                else
                {
                    using (TraceWaiter("connectionsSemaphore.WaitAsync(0)"))
                    {
                        if (await bleMaster.connectionsSemaphore.WaitAsync(0) == false)
                        {
                            TraceWarn("Maximum number of connections exceeded");
                            // WaitAsync(0) returns false immediately when no slot is free, so no
                            // slot is held when this is thrown.
                            throw new InvalidOperationException("Maximum number of connections exceeded");
                        }
                    }
                }

                using (TraceWaiter("bleSemaphore.WaitAsync()"))
                {
                    await bleMaster.bleSemaphore.WaitAsync();
                }

                try
                {
                    // Another caller may have connected while this one waited on bleSemaphore; the
                    // slot taken above is handed back and the finally block still releases
                    // bleSemaphore.
                    if (linkState)
                    {
                        TraceInfo("connectionsSemaphore.Release()");

                        bleMaster.connectionsSemaphore.Release();
                        return;
                    }

                    // Marked only after the connected check, so every release path below knows
                    // that this call owns the slot.
                    semaphoreAcquired = true;

                    bleMaster.WaitDeviceReady();

                    ScanInterval = connectionParams.ScanInterval;
                    ScanWindow = connectionParams.ScanWindow;

                    // Scanning is paused for the connect attempt and resumed in the finally block,
                    // whatever the outcome.
                    if (bleMaster.activeScanningParams != null)
                    {
                        bleMaster.EnableScanning(false, scanCfmTimeOut);
                    }

                    // Without a permanent address the device is looked up by its current address,
                    // but only once it has been seen through a link event; a new device is
                    // connected directly.
                    if (slavePermanentAddress == null)
                    {
                        if (!NewDevice)
                        {
                            // The attempt timeout is scaled by 100 for Refresh; the returned
                            // address is used only to check that the device is still there.
                            BdAddr newAddress = await bleMaster.Refresh(null, slaveCurrentAddress, connectionParams.ConnectionAttemptTimeout * 100,
                                                                                                   ScanWindow, ScanInterval);

                            if (newAddress == null)
                            {
                                // The slot is returned and the flag cleared here, so the outer
                                // catch finds nothing left to release.
                                bleMaster.connectionsSemaphore.Release();
                                semaphoreAcquired = false;
                                throw new IOException("Device is no longer present");
                            }
                        }
                    }
                    else
                    {
                        // With a permanent address the device is looked up by that identity, and
                        // its current address is taken from the result.
                        BdAddr newAddress = await bleMaster.Refresh(slavePermanentAddress, null, connectionParams.ConnectionAttemptTimeout * 100,
                                                                                                 ScanWindow, ScanInterval);

                        if (newAddress == null)
                        {
                            TraceWarn("No advertising report received");

                            // Reporting a disconnect through OnLinkChanged fails pending requests,
                            // tells subscribers the attempt failed with the ADV_REPORT code in the
                            // message, and returns the slot because semaphoreAcquired is still
                            // true at this point.
                            OnLinkChanged(this,
                                          new LinkChangedEventArgs
                                          {
                                              connected = false,
                                              message = CsrGattStatus.failure.ToString() +
                                                        " (code " + (ushort)CsrGattClient.ErrorCode.ADV_REPORT + ")"
                                          });

                            throw new IOException("No advertising report received");
                        }

                        // Later requests go to the address just found.
                        slaveCurrentAddress = newAddress;
                    }

                    // A connect failure is caught and kept so the cleanup can run under lockObject
                    // before the exception is thrown again.
                    Exception ex = null;

                    try
                    {
                        await bleMaster.SetConnectionParams(connectionParams, Task.CurrentId);

                        // Stored before the GATT connect, e.g. 400 becomes 4000 ms, so later
                        // timeouts use the new link's value.
                        supervisionTimeout = connectionParams.SupervisionTimeout * 10;
                        await gattClient.Connect(connectionParams.ConnectionAttemptTimeout, Task.CurrentId);
                    }
                    catch (Exception e)
                    {
                        TraceWarn(e.Message);
                        ex = e;
                    }

                    lock (lockObject)
                    {
                        if (ex != null)
                        {
                            // A failed connect leaves no open ACL, so a later DisconnectAsync will
                            // not wait for a close indication.
                            aclOpened = false;

                            lock (bleMaster.connectionsSemaphore)
                            {
                                if ((semaphoreAcquired == true) && (bleMaster.connectionsSemaphore.CurrentCount < bleMaster.maxConnectionCount))
                                {
                                    TraceInfo("connectionsSemaphore.Release()");

                                    bleMaster.connectionsSemaphore.Release();
                                    semaphoreAcquired = false;
                                }
                            }

                            throw ex;
                        }
                    }
                }
                catch
                {
                    // Catches every failure of the steps above, including the exceptions thrown on
                    // purpose; the flag check skips the release when an earlier path already
                    // returned the slot.
                    lock (lockObject)
                    {
                        lock (bleMaster.connectionsSemaphore)
                        {
                            if ((semaphoreAcquired == true) && (bleMaster.connectionsSemaphore.CurrentCount < bleMaster.maxConnectionCount))
                            {
                                TraceInfo("connectionsSemaphore.Release()");

                                bleMaster.connectionsSemaphore.Release();
                                semaphoreAcquired = false;
                            }
                        }
                    }

                    throw;
                }
                finally
                {
                    // Resumes the scanning paused above and frees bleSemaphore for the next
                    // operation, on success and on every failure path.
                    if (bleMaster.activeScanningParams != null)
                    {
                        bleMaster.EnableScanning(true, scanCfmTimeOut);
                    }

                    TraceInfo("bleSemaphore.Release()");

                    bleMaster.bleSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Handlers waiting for an ACL close indication; OnAclClosedInd runs the head without
        /// removing it, and the DisconnectAsync cleanup removes it.
        /// </summary>
        private delegate void AclClosedIndEvent(byte Status);

        private Queue<AclClosedIndEvent> aclClosedInd = new Queue<AclClosedIndEvent>();

        /// <summary>
        /// Disconnects the GATT client under bleSemaphore and, when an ACL is open, waits for the
        /// ACL close indication or a timeout of 2 × SupervisionTimeout + 3000 ms. linkState is not
        /// changed here; it follows the link events that reach OnLinkChanged.
        /// </summary>
        public async Task DisconnectAsync()
        {
            using (TraceActivity(String.Format("(Task) DisconnectAsync @{0}", Task.CurrentId))) 
            {
                TraceState();

                using (TraceWaiter("bleSemaphore.WaitAsync()"))
                {
                    await bleMaster.bleSemaphore.WaitAsync();
                }

                // Not connected: bleSemaphore is released before returning because the finally
                // block below has not been entered yet.
                if (!linkState)
                {
                    TraceInfo("bleSemaphore.Release()");

                    bleMaster.bleSemaphore.Release();
                    return;
                }

                var tcs = new TaskCompletionSource<byte>();

                // The handler only passes the close status on to tcs; the status value is not
                // checked afterwards.
                var disconnectHandler = new AclClosedIndEvent((Status) =>
                    {
                        using (TraceActivity("(Delegate) DisconnectAsync:handler")) 
                        {
                            TraceInfo("TrySetResult(true) for tcs @" + tcs.Task.Id);

                            tcs.TrySetResult(Status);
                        }
                    });                

                try
                {
                    if (bleMaster.activeScanningParams != null)
                    {
                        bleMaster.EnableScanning(false, scanCfmTimeOut);
                    }

                    bool waitForClose = false;

                    lock (lockObject)
                    {
                        // Read and enqueue under lockObject so an ACL close handled by
                        // OnAclClosedInd cannot fall between the check and the enqueue.
                        waitForClose = aclOpened;

                        if (waitForClose)
                        {
                            TraceInfo("Enqueue ACL_CLOSE_IND event");
                            aclClosedInd.Enqueue(disconnectHandler);
                        }
                    }

                    try
                    {
                        await gattClient.Disconnect();
                    }
                    catch
                    {
                        // The request failed, so no close indication is expected for it; the queue
                        // is rebuilt without this handler, keeping the other handlers in their
                        // order.
                        if (waitForClose)
                        {
                            lock (lockObject)
                            {
                                lock (aclClosedInd)
                                {
                                    var pending = aclClosedInd.ToArray();
                                    aclClosedInd.Clear();
                                    foreach (var h in pending)
                                    {
                                        if (h != disconnectHandler)
                                            aclClosedInd.Enqueue(h);
                                    }
                                }
                            }
                        }

                        throw;
                    }

                    if (waitForClose)
                    {
                        var cts = new CancellationTokenSource();
                        // Timeout example: a supervision timeout of 4000 ms gives 2 × 4000 + 3000
                        // = 11000 ms; with none set yet it is 3000 ms.
                        var Timeout = Task.Delay(2 * SupervisionTimeout + 3000, cts.Token);

                        // Whichever finishes first, the close handler or the delay, the
                        // continuation removes the head handler; if the handler won it cancels the
                        // delay, otherwise it fails tcs with IOException.
                        var cleanupTask = Task.WhenAny(tcs.Task, Timeout)
                                              .ContinueWith((antecedent) =>
                            {
                                using (TraceActivity(String.Format("(Task) DisconnectAsync:cleanup @{0}", Task.CurrentId))) {
                                  lock (aclClosedInd)
                                  {
                                    if (aclClosedInd.Count > 0)
                                    {
                                        TraceInfo("Dequeue ACL_CLOSE_IND event");
                                        aclClosedInd.Dequeue();
                                    }
                                  }

                                  if (antecedent.Result == tcs.Task)
                                  {
                                    cts.Cancel();
                                  }
                                  else
                                  {
                                    TraceWarn("No ACL_CLOSED_IND event received for connection to " + slaveCurrentAddress);
                                    tcs.TrySetException(new IOException("No ACL_CLOSED_IND event received for connection to " + slaveCurrentAddress));
                                  }
                                }
                            });

                        using (TraceWaiter("Waiting for cleanup @" + cleanupTask.Id))
                        {
                            // The cleanup is awaited first so the queue is already trimmed before
                            // the result or exception of tcs is observed.
                            await cleanupTask;
                        }

                        using (TraceWaiter("Waiting for tcs @" + tcs.Task.Id))
                        {
                            await tcs.Task;
                        }
                    }
                }
                finally
                {
                    if (bleMaster.activeScanningParams != null)
                    {
                        bleMaster.EnableScanning(true, scanCfmTimeOut);
                    }

                    TraceInfo("bleSemaphore.Release()");

                    bleMaster.bleSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// The GATT client is null after Dispose.
        /// </summary>
        public IGattClient Gatt
        {
            get { return gattClient; }
        }

        public BdAddr SlaveAddress 
        {
            get { return slaveCurrentAddress; }
        }

        public BdAddr SlavePermanentAddress 
        {
            get { return slavePermanentAddress; }
        }

        public bool IsConnected 
        {
            get { return linkState; }
        }

        /// <summary>
        /// Handlers waiting for a security confirmation; OnBleSecurityCfm runs the head and
        /// SecureAsync's cleanup removes it.
        /// </summary>
        private delegate void BleSecurityCfmEvent(byte Status);

        private Queue<BleSecurityCfmEvent> bleSecurityCfm = new Queue<BleSecurityCfmEvent>();

        /// <summary>
        /// Sends a security (bonding) request for the current address and waits for the
        /// confirmation or a timeout of 2 × SupervisionTimeout + 2000 ms, with scanning paused
        /// meanwhile. Throws InvalidOperationException when not connected.
        /// </summary>
        public async Task SecureAsync(SecurityType security)
        {
            using (TraceActivity(String.Format("(Task) SecureAsync @{0}", Task.CurrentId))) 
            {
                TraceState();
                TraceInfo("security={0}",
                          security);

                if (!linkState)
                {
                    TraceWarn("Not connected");

                    throw new InvalidOperationException("Not connected");
                }

                var tcs = new TaskCompletionSource<bool>();

                // Maps the confirmation status: success completes the task; inprogress, 2 and 3
                // give their own exceptions; any other value, including 0xff from
                // CleanupConnectionTasks unless it equals one of those, is reported as a link
                // disconnect.
                var bleSecurityCfmHandler = new BleSecurityCfmEvent((Status) =>
                    {
                        using (TraceActivity("(Delegate) SecureAsync:handler")) {
                          if (Status == (byte)CsrStatus.success)
                          {
                            TraceInfo("TrySetResult(true) for tcs @" + tcs.Task.Id);

                            tcs.TrySetResult(true);
                          }
                          else if (Status == (byte)CsrStatus.inprogress)
                          {
                            TraceWarn("Pairing is already in progress");
                            tcs.TrySetException(new InvalidOperationException("Pairing is already in progress"));
                          }
                          else if (Status == 2)
                          {
                            TraceWarn("Failed establishing secure connection with BLE slave. (" + SecurityException.SecurityCause.SSP_LOW_IO_CAP + ")");
                            tcs.TrySetException(new SecurityException("Failed establishing secure connection with BLE slave.", SecurityException.SecurityCause.SSP_LOW_IO_CAP));
                          }
                          else if (Status == 3)
                          {
                            TraceWarn("Failed establishing secure connection with BLE slave. (" + SecurityException.SecurityCause.SSP_MITM_ON_WITH_LOW_IO_CAP + ")");
                            tcs.TrySetException(new SecurityException("Failed establishing secure connection with BLE slave.", SecurityException.SecurityCause.SSP_MITM_ON_WITH_LOW_IO_CAP));
                          }
                          else
                          {
                            TraceWarn("Link disconnected while establishing secure connection with BLE slave.");
                            tcs.TrySetException(new IOException("Link disconnected while establishing secure connection with BLE slave."));
                          }
                        }
                    });

                try
                {
                    using (TraceWaiter("bleSemaphore.WaitAsync()"))
                    {
                        await bleMaster.bleSemaphore.WaitAsync();
                    }

                    if (bleMaster.activeScanningParams != null)
                    {
                        bleMaster.EnableScanning(false, scanCfmTimeOut);
                    }

                    // The handler is enqueued and the request sent inside the same lock that
                    // OnBleSecurityCfm takes, so a confirmation cannot arrive before its handler
                    // is queued.
                    lock (bleSecurityCfm)
                    {
                        TraceInfo("Enqueue BleSecurityCfm event");
                        bleSecurityCfm.Enqueue(bleSecurityCfmHandler);

                        // The request's return value is passed with tcs to
                        // CsrBleMaster.CheckNautilusAsync, which can therefore complete tcs
                        // itself.
                        CsrBleMaster.CheckNautilusAsync(
                            bleMaster.bleConnectionProtocol.CsrBleConnectionBleSecurityReq((byte)slaveCurrentAddress.type,
                                                                                        slaveCurrentAddress.bdAddr,
                                                                                        (byte)security,
                                                                                        (byte)BondingData.NEW_BONDING_REQ),
                                tcs,
                            "CsrBleConnectionBleSecurityReq"
                        );
                    }

                    var cts = new CancellationTokenSource();
                    // Example: with a 4000 ms supervision timeout the confirmation is awaited for
                    // 2 × 4000 + 2000 = 10000 ms.
                    var Timeout = Task.Delay(2 * SupervisionTimeout + 2000, cts.Token);

                    // Removes the head handler once the confirmation or the timeout finishes; on
                    // timeout tcs fails with IOException, otherwise the delay is cancelled.
                    var cleanupTask = Task.WhenAny(tcs.Task, Timeout)
                                          .ContinueWith((antecedent) =>
                        {
                            using (TraceActivity(String.Format("(Task) SecureAsync:cleanup @{0}", Task.CurrentId))) {
                                lock (bleSecurityCfm)
                                {
                                    if (bleSecurityCfm.Count > 0)
                                    {
                                        TraceInfo("Dequeue BleSecurityCfm event");
                                        bleSecurityCfm.Dequeue();
                                    }
                                }

                                if (antecedent.Result == tcs.Task)
                                {
                                    cts.Cancel();
                                }
                                else
                                {
                                    TraceWarn("No BleSecurityCfm event received from BLE device");
                                    tcs.TrySetException(new IOException("No BleSecurityCfm event received from BLE device"));
                                }
                            }
                        });

                    using (TraceWaiter("Waiting for cleanup @" + cleanupTask.Id))
                    {
                        await cleanupTask;
                    }

                    using (TraceWaiter("Waiting for tcs @" + tcs.Task.Id))
                    {
                        await tcs.Task;
                    }
                }
                finally
                {
                    if (bleMaster.activeScanningParams != null)
                    {
                        bleMaster.EnableScanning(true, scanCfmTimeOut);
                    }
                    TraceInfo("bleSemaphore.Release()");

                    bleMaster.bleSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Deletes the bonding synchronously, preferring the permanent address and falling back to
        /// the current one. It does not wait on bleSemaphore and does not check linkState.
        /// </summary>
        public void DeleteBonding()
        {
            using (TraceActivity("DeleteBonding"))
            {
                TraceState();

                byte Result;
                BdAddr addr = slavePermanentAddress ?? slaveCurrentAddress;
                CsrBleMaster.CheckNautilus(bleMaster.bleConnectionProtocol.CsrBleConnectionDeleteBonding((byte)addr.type,
                                                                                                     addr.bdAddr,
                                                                                                     out Result),
                                        "CsrBleConnectionDeleteBonding");

                // After the bonding is deleted the master is told to drop this connection's
                // resolution and the permanent address is cleared, so the next ConnectAsync takes
                // the current-address branch.
                if (slavePermanentAddress != null)
                {
                    bleMaster.UnResolve(this);
                    slavePermanentAddress = null;
                }
            }
        }

        /// <summary>
        /// Handlers waiting for a parameter-update confirmation; OnConnectionParametersUpdateCfm
        /// runs the head and the cleanup below removes it.
        /// </summary>
        private delegate void ConnectionParametersUpdateCfmEvent(byte Status);

        private Queue<ConnectionParametersUpdateCfmEvent> connectionParametersUpdateCfm = new Queue<ConnectionParametersUpdateCfmEvent>();

        /// <summary>
        /// Validates the requested parameters, sends an update request and waits for the
        /// confirmation or a timeout of 2 × SupervisionTimeout + 500 ms. On a zero status the new
        /// supervision timeout is stored; scanning is not paused here.
        /// </summary>
        public async Task ConnectionParametersUpdateAsync(ConnectionParamsUpdate connectionParams)
        {
            using (TraceActivity(String.Format("(Task) ConnectionParametersUpdateAsync @{0}", Task.CurrentId))) 
            {
                TraceState();
                TraceInfo("connectionParams={0}",
                          connectionParams);

                if (!linkState)
                {
                    TraceWarn("Not connected");

                    throw new InvalidOperationException("Not connected");
                }

                // Each field is checked against the master's BLE limits through
                // CsrBleMaster.ValidateRange before anything is sent or any semaphore is taken.
                CsrBleMaster.ValidateRange(connectionParams.ConnIntervalMin,
                               (int)CsrBleMaster.BLE_CONNECTION_INTERVAL_MIN,
                               (int)CsrBleMaster.BLE_CONNECTION_INTERVAL_MAX,
                               "ConnIntervalMin");

                CsrBleMaster.ValidateRange(connectionParams.ConnIntervalMax,
                               (int)CsrBleMaster.BLE_CONNECTION_INTERVAL_MIN,
                               (int)CsrBleMaster.BLE_CONNECTION_INTERVAL_MAX,
                               "ConnIntervalMax");

                CsrBleMaster.ValidateRange(connectionParams.ConnLatency,
                               (int)CsrBleMaster.BLE_CONNECTION_LATENCY_MIN,
                               (int)CsrBleMaster.BLE_CONNECTION_LATENCY_MAX,
                               "ConnLatency");

                CsrBleMaster.ValidateRange(connectionParams.SupervisionTimeout,
                               (int)CsrBleMaster.BLE_SUPERVISION_TIMEOUT_MIN,
                               (int)CsrBleMaster.BLE_SUPERVISION_TIMEOUT_MAX,
                               "SupervisionTimeout");

                // The range checks allow the two intervals in either order, so this check also
                // requires min ≤ max; equal values are accepted.
                if (connectionParams.ConnIntervalMin > connectionParams.ConnIntervalMax)
                    throw new ArgumentException("Connection parameter ConnIntervalMin must be less than or equal to ConnIntervalMax");

                var tcs = new TaskCompletionSource<bool>();

                var connectionParametersUpdateCfmHandler = new ConnectionParametersUpdateCfmEvent((Status) =>
                    {
                        using (TraceActivity("(Delegate) ConnectionParametersUpdateAsync:handler")) 
                        {
                          if (Status != 0)
                          {
                            TraceWarn("Failed updating connection parameters. ConnectionParametersUpdateCfm status indicated fail, value = " + Status);
                            tcs.TrySetException(new IOException("Failed updating connection parameters. ConnectionParametersUpdateCfm status indicated fail, value = " + Status));
                          }
                          else
                          {
                            TraceInfo("TrySetResult(true) for tcs @" + tcs.Task.Id);

                            // The supervision timeout is stored only after the device confirms,
                            // e.g. 300 becomes 3000 ms, so a failed update keeps the old value.
                            supervisionTimeout = connectionParams.SupervisionTimeout * 10;
                            tcs.TrySetResult(true);
                          }
                        }
                    });

                try
                {
                    using (TraceWaiter("bleSemaphore.WaitAsync()"))
                    {
                        await bleMaster.bleSemaphore.WaitAsync();
                    }

                    // Enqueue and send share the lock that OnConnectionParametersUpdateCfm takes,
                    // so the confirmation cannot be handled before the handler exists.
                    lock (connectionParametersUpdateCfm)
                    {
                        TraceInfo("Enqueue ConnectionParametersUpdateCfm event");
                        connectionParametersUpdateCfm.Enqueue(connectionParametersUpdateCfmHandler);

                        CsrBleMaster.CheckNautilusAsync(
                            bleMaster.bleConnectionProtocol.CsrBleConnectionConnectionParametersUpdateReq((byte)slaveCurrentAddress.type,
                                                                                                       slaveCurrentAddress.bdAddr,
                                                                                                       connectionParams.ConnIntervalMin,
                                                                                                       connectionParams.ConnIntervalMax,
                                                                                                       connectionParams.ConnLatency,
                                                                                                       connectionParams.SupervisionTimeout,
                                                                                                       connectionParams.ConnEventMin,
                                                                                                       connectionParams.ConnEventMax),
                            tcs,
                            "CsrBleConnectionConnectionParametersUpdateReq"
                        );
                    }

                    var cts = new CancellationTokenSource();
                    // The timeout uses the supervision timeout in force before the update: 4000 ms
                    // gives 2 × 4000 + 500 = 8500 ms.
                    var Timeout = Task.Delay(2 * SupervisionTimeout + 500, cts.Token);

                    var cleanupTask = Task.WhenAny(tcs.Task, Timeout)
                                          .ContinueWith((antecedent) =>
                        {
                            using (TraceActivity(String.Format("(Task) ConnectionParametersUpdateAsync:cleanup @{0}", Task.CurrentId))) {
                                lock (connectionParametersUpdateCfm)
                                {
                                    if (connectionParametersUpdateCfm.Count > 0)
                                    {
                                        TraceInfo("Dequeue ConnectionParametersUpdateCfm event");
                                        connectionParametersUpdateCfm.Dequeue();
                                    }
                                }

                                if (antecedent.Result == tcs.Task)
                                {
                                    cts.Cancel();
                                }
                                else
                                {
                                    TraceWarn("No ConnectionParametersUpdateCfm event received from BLE device");
                                    tcs.TrySetException(new IOException("No ConnectionParametersUpdateCfm event received from BLE device"));
                                }
                            }
                        });

                    using (TraceWaiter("Waiting for cleanup @" + cleanupTask.Id))
                    {
                        await cleanupTask;
                    }

                    using (TraceWaiter("Waiting for tcs @" + tcs.Task.Id))
                    {
                        await tcs.Task;
                    }
                }
                finally
                {
                    TraceInfo("bleSemaphore.Release()");

                    bleMaster.bleSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Handlers waiting for an RSSI confirmation; OnReadRssiCfm runs the head and the cleanup
        /// in ReadRssiAsync removes it.
        /// </summary>
        private delegate void ReadRssiCfmEvent(byte Status, sbyte Rssi);

        private Queue<ReadRssiCfmEvent> readRssiCfm = new Queue<ReadRssiCfmEvent>();

        /// <summary>
        /// Requests the link's RSSI and returns it as an int, failing with IOException on a nonzero
        /// status or after a fixed 3000 ms. It does not wait on bleSemaphore and does not pause
        /// scanning.
        /// </summary>
        public async Task<int> ReadRssiAsync()
        {
            using (TraceActivity(String.Format("(Task) ReadRssiAsync @{0}", Task.CurrentId))) 
            {
                int Rssi;

                TraceState();

                if (!linkState)
                {
                    throw new InvalidOperationException("Not connected");
                }

                var tcs = new TaskCompletionSource<int>();
                var cts = new CancellationTokenSource();
                // The 3000 ms delay starts here, before the request is sent, so the time spent
                // enqueuing and sending counts toward it.
                var Timeout = Task.Delay(3000, cts.Token);

                var handler = new ReadRssiCfmEvent((Status, rssi) =>
                    {
                        using (TraceActivity("(Delegate) ReadRssiAsync:handler")) 
                        {
                          if (Status != 0)
                          {
                            TraceWarn("Failed reading RSSI. ReadRssiCfm status indicated fail, value = " + Status);
                            tcs.TrySetException(new IOException("Failed reading RSSI. ReadRssiCfm status indicated fail, value = " + Status));
                          }
                          else
                          {
                            TraceInfo("TrySetResult(" + rssi + ") for tcs @" + tcs.Task.Id);
                            // The signed byte is widened to int, so a negative reading such as -60
                            // stays -60.
                            tcs.TrySetResult((int)rssi);
                          }
                        }
                    });

                // Set up before the request is sent; once the confirmation or the timeout finishes
                // it removes the head handler and either cancels the delay or fails tcs with
                // IOException.
                var cleanupTask = Task.WhenAny(tcs.Task, Timeout)
                                      .ContinueWith((antecedent) =>
                    {
                        using (TraceActivity(String.Format("(Task) ReadRssiAsync:cleanup @{0}", Task.CurrentId))) 
                        {
                          lock (readRssiCfm)
                          {
                            if (readRssiCfm.Count > 0)
                            {
                              readRssiCfm.Dequeue();
                            }
                          }

                          if (antecedent.Result == tcs.Task)
                          {
                            cts.Cancel();
                          }
                          else
                          {
                            TraceWarn("No ReadRssiCfm event received from BLE device");
                            tcs.TrySetException(new IOException("No ReadRssiCfm event received from BLE device"));
                          }
                        }
                    });

                // The lock is shared with OnReadRssiCfm, so the confirmation cannot be handled
                // before the handler is queued.
                lock (readRssiCfm)
                {
                    readRssiCfm.Enqueue(handler);

                    CsrBleMaster.CheckNautilusAsync(
                        bleMaster.bleConnectionProtocol.CsrBleConnectionConnectionReadRssi((byte)slaveCurrentAddress.type,
                                                                                       slaveCurrentAddress.bdAddr),
                        tcs,
                        "CsrBleConnectionConnectionReadRssi"
                    );
                }

                // This waiter is named with the CsrBleMaster trace source instead of this class's
                // own.
                using (new TraceWaiter("Galmeria.Cosmos.CsrBleMaster", "Waiting for cleanup @" + cleanupTask.Id))
                {
                    await cleanupTask;
                }

                using (TraceWaiter("Waiting for tcs @" + tcs.Task.Id))
                {
                    Rssi = await tcs.Task;
                }

                return Rssi;
            }
        }

        /// <summary>
        /// Subscribers are called through DynamicInvoke, one at a time, with exceptions caught.
        /// ConnectionParamsUpdate and IoCapabilityReq subscribers fill in the event args that
        /// become the reply.
        /// </summary>
        public event EventHandler<PairingCompleteEventArgs> PairingComplete;
        public event EventHandler<LinkChangedEventArgs> LinkChanged;
        public event EventHandler<ConnectionParamsUpdateEventArgs> ConnectionParamsUpdate;
        public event EventHandler<IoCapabilityResponseEventArgs> IoCapabilityReq;
        public event EventHandler<IoCapabilityIndEventArgs> IoCapabilityInd;

        /// <summary>
        /// On success it records that the ACL is open; on failure subscribers are told the link is
        /// down while linkState, pending requests and the slot are left as they are.
        /// </summary>
        internal void OnAclOpenedInd(byte Status)
        {
            using (TraceActivity("(Delegate) OnAclOpenedInd")) 
            {
                TraceState();
                TraceInfo("Status={0}",
                          Status);

                lock (lockObject)
                {
                    if (Status == (byte)CsrStatus.success)
                    {
                        aclOpened = true;
                    }
                    else if (LinkChanged != null)
                    {
                        LinkChangedEventArgs e = new LinkChangedEventArgs();
                        e.connected = false;

                        foreach (var d in LinkChanged.GetInvocationList())
                        {
                            try
                            {
                                d.DynamicInvoke(this, e);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the ACL closed, returns the connection slot if this connection still holds it,
        /// then passes the status to the head DisconnectAsync handler without dequeuing it.
        /// </summary>
        internal void OnAclClosedInd(byte Status)
        {
            using (TraceActivity("(Delegate) OnAclClosedInd")) 
            {
                TraceState();
                TraceInfo("Status={0}",
                          Status);

                lock (lockObject)
                {
                    aclOpened = false;

                    lock (bleMaster.connectionsSemaphore)
                    {
                        // The same guarded release as in OnLinkChanged; whichever of the two runs
                        // first returns the slot and the other finds semaphoreAcquired false.
                        if ((semaphoreAcquired == true) && (bleMaster.connectionsSemaphore.CurrentCount < bleMaster.maxConnectionCount))
                        {
                            TraceInfo("connectionsSemaphore.Release()");

                            bleMaster.connectionsSemaphore.Release();
                            semaphoreAcquired = false;
                        }
                    }

                    lock (aclClosedInd)
                    {
                        if (aclClosedInd.Count > 0)
                        {
                            aclClosedInd.Peek()(Status);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the status to the oldest pending SecureAsync handler; with none queued the
        /// confirmation is dropped.
        /// </summary>
        internal void OnBleSecurityCfm(byte Status)
        {
            using (TraceActivity("(Delegate) OnBleSecurityCfm")) 
            {
                TraceState();
                TraceInfo("Status={0}",
                          Status);

                lock (bleSecurityCfm)
                {
                    if (bleSecurityCfm.Count > 0)
                    {
                        bleSecurityCfm.Peek()(Status);
                    } 
                }
            }
        }

        /// <summary>
        /// Passes the status to the oldest pending parameter-update handler, which stores the new
        /// supervision timeout on success; with none queued it is dropped.
        /// </summary>
        internal void OnConnectionParametersUpdateCfm(byte Status)
        {
            using (TraceActivity("(Delegate) OnConnectionParametersUpdateCfm")) 
            {
                TraceState();
                TraceInfo("Status={0}",
                          Status);

                lock (connectionParametersUpdateCfm)
                {
                    if (connectionParametersUpdateCfm.Count > 0)
                    {
                        connectionParametersUpdateCfm.Peek()(Status);
                    }
                }
            }
        }

        /// <summary>
        /// Passes status and RSSI to the oldest pending ReadRssiAsync handler; with none queued the
        /// reading is dropped.
        /// </summary>
        internal void OnReadRssiCfm(byte Status, sbyte Rssi)
        {
            using (TraceActivity("(Delegate) OnReadRssiCfm")) 
            {
                TraceState();
                TraceInfo("Status={0} Rssi={1}",
                          Status,
                          Rssi);

                lock (readRssiCfm)
                {
                    if (readRssiCfm.Count > 0)
                    {
                        readRssiCfm.Peek()(Status, Rssi);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a parameter-update request from the slave: subscribers may set accept and change
        /// the proposed values, and the reply always echoes Id and sends whatever values the event
        /// args hold afterwards.
        /// </summary>
        internal void OnConnectionParametersUpdateInd(ushort Id,
                                                      ushort ConnIntervalMin,
                                                      ushort ConnIntervalMax,
                                                      ushort ConnLatency,
                                                      ushort SupervisionTimeout)
        {
            using(TraceActivity("(Delegate) OnConnectionParametersUpdateInd")) {
                TraceState();
                TraceInfo("Id={0} ConnIntervalMin={1} ConnIntervalMax={2} ConnLatency={3} SupervisionTimeout={4}",
                          Id,
                          ConnIntervalMin,
                          ConnIntervalMax,
                          ConnLatency,
                          SupervisionTimeout);

                // accept starts false, so with no subscribers, or none that set it, the request is
                // rejected with the slave's own values sent back.
                var connectionParamsUpdate = new ConnectionParamsUpdateEventArgs
                {
                    accept = false,
                    connectionParams = new ConnectionParamsUpdate
                    {
                        ConnIntervalMin = ConnIntervalMin,
                        ConnIntervalMax = ConnIntervalMax,
                        ConnLatency = ConnLatency,
                        SupervisionTimeout = SupervisionTimeout
                    }
                };

                if (ConnectionParamsUpdate != null)
                {
                    foreach (var d in ConnectionParamsUpdate.GetInvocationList())
                    {
                        try
                        {
                            d.DynamicInvoke(this, connectionParamsUpdate);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }

                // The accept flag goes out as 1 or 0; the reply is sent directly, without
                // bleSemaphore or a wait for a confirmation.
                bleMaster.bleConnectionProtocol.CsrBleConnectionConnectionParametersUpdateRsp((byte)(connectionParamsUpdate.accept ? 1 : 0),
                                                                                               (byte)slaveCurrentAddress.type,
                                                                                               slaveCurrentAddress.bdAddr,
                                                                                               Id,
                                                                                               connectionParamsUpdate.connectionParams.ConnIntervalMin,
                                                                                               connectionParamsUpdate.connectionParams.ConnIntervalMax,
                                                                                               connectionParamsUpdate.connectionParams.ConnLatency,
                                                                                               connectionParamsUpdate.connectionParams.SupervisionTimeout);
            }
        }

        /// <summary>
        /// Builds the IO capability reply from subscribers, or from fixed defaults when there are
        /// none, and always sends it to the current address.
        /// </summary>
        internal void OnIoCapabilityReq()
        {
            using(TraceActivity("(Delegate) OnIoCapabilityReq")) {
                TraceState();

                var ioCapabilityResponse = new IoCapabilityResponseEventArgs();

                if (IoCapabilityReq != null)
                {
                    foreach (var d in IoCapabilityReq.GetInvocationList())
                    {
                        try
                        {
                            d.DynamicInvoke(this, ioCapabilityResponse);
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // Subscribers may leave the out-of-band arrays null; empty arrays are put in
                    // instead before the reply is built.
                    if (ioCapabilityResponse.oobHashC == null)
                        ioCapabilityResponse.oobHashC = new byte[0];

                    if (ioCapabilityResponse.oobRandR == null)
                        ioCapabilityResponse.oobRandR = new byte[0];
                }
                else
                {
                    /* if handler is not present, use the default values */
                    ioCapabilityResponse.capability = IoCapability.NO_INPUT_NO_OUTPUT;
                    ioCapabilityResponse.mitm = MitmSetting.MITM_NOT_REQUIRED;
                    ioCapabilityResponse.bonding = false;
                    ioCapabilityResponse.keyDistribution = KeyDistribution.NONE;
                    ioCapabilityResponse.oobData = OobDataSetting.OOB_NOT_PRESENT;

                    // Defaults: no input or output, MITM not required, no bonding, no keys
                    // distributed and no out-of-band data.
                    ioCapabilityResponse.oobHashC = new byte[0];
                    ioCapabilityResponse.oobRandR = new byte[0];
                }

                // Enum fields are narrowed to the byte or ushort widths the protocol call takes,
                // and bonding becomes 1 or 0.
                bleMaster.bleConnectionProtocol.CsrBleConnectionIoCapabilityRsp((byte)slaveCurrentAddress.type,
                                                                        slaveCurrentAddress.bdAddr, (byte)(ioCapabilityResponse.capability),
                                                                        (byte)ioCapabilityResponse.mitm,
                                                                        (byte)(ioCapabilityResponse.bonding ? 1 : 0),
                                                                        (ushort)ioCapabilityResponse.keyDistribution,
                                                                        (byte)ioCapabilityResponse.oobData,
                                                                        ioCapabilityResponse.oobHashC,
                                                                        ioCapabilityResponse.oobRandR);
            }
        }

        /// <summary>
        /// Converts the slave's raw IO capability values into enum values for subscribers; nothing
        /// is built when there are none.
        /// </summary>
        internal void OnIoCapabilityInd(byte AuthRequirements, byte IoCapability, byte OobPresent)
        {
            using(TraceActivity("(Delegate) OnIoCapabilityInd")) {
                TraceState();
                TraceInfo("AuthRequirements={0} IoCapability={1} OobPresent={2}",
                          AuthRequirements,
                          IoCapability,
                          OobPresent);

                if (IoCapabilityInd != null)
                {
                    IoCapabilityIndEventArgs eventArgs = new IoCapabilityIndEventArgs();

                    // A byte that is not a defined AuthRequirements value is reported as
                    // MITM_GENERAL_BONDING instead of being cast unchecked.
                    if (Enum.IsDefined(typeof(AuthRequirements), AuthRequirements))
                        eventArgs.authenticationRequirements = (AuthRequirements)Enum.ToObject(typeof(AuthRequirements), AuthRequirements);
                    else
                        eventArgs.authenticationRequirements = Galmeria.Cosmos.AuthRequirements.MITM_GENERAL_BONDING;

                    // An undefined IoCapability byte is reported as value 5.
                    if (Enum.IsDefined(typeof(IoCapability), IoCapability))
                        eventArgs.ioCapability = (IoCapability)Enum.ToObject(typeof(IoCapability), IoCapability);
                    else
                        eventArgs.ioCapability = (Galmeria.Cosmos.IoCapability)5;

                    // Any byte other than OOB_NOT_PRESENT counts as out-of-band data being
                    // present.
                    eventArgs.oobDataPresent = OobPresent != (byte)OobDataSetting.OOB_NOT_PRESENT;

                    foreach (var d in IoCapabilityInd.GetInvocationList())
                    {
                        try
                        {
                            d.DynamicInvoke(this, eventArgs);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the permanent address whatever the status, then tells subscribers the flags, the
        /// address and, for a nonzero status, an IOException giving that status.
        /// </summary>
        internal void OnPairingComplete(byte Status, ushort Flags, BdAddr permanentBdAddr)
        {
            using(TraceActivity("(Delegate) OnPairingComplete")) {
                TraceState();
                TraceInfo("Status={0} Flags={1} permanentBdAddr={2}",
                          Status,
                          Flags,
                          permanentBdAddr);

                // Set before subscribers run, so they and later ConnectAsync and DeleteBonding
                // calls see this address; it is stored even when pairing failed.
                slavePermanentAddress = permanentBdAddr;

                if (PairingComplete != null)
                {
                    PairingCompleteEventArgs eventArgs = new PairingCompleteEventArgs();
                    eventArgs.flags = Flags;
                    eventArgs.permanentAddress = slavePermanentAddress;
                    eventArgs.error = Status == 0 ? null : new IOException("Pairing failed. SimplePairingComplete status indicated fail, value = " + Status);

                    foreach (var d in PairingComplete.GetInvocationList())
                    {
                        try
                        {
                            d.DynamicInvoke(this, eventArgs);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
        }
    }
}
