/*
 * Runs request/response and event traffic for one protocol over a ProtocolEndpoint. Receive,
 * subscribed to the endpoint, sorts each datagram. A response goes to a command registered by
 * Send(ByteStream, out handle), or to a non-V2 command held in slot 0, or to the single
 * SendAndReceive caller waiting on transactionLock. Events are queued to a background thread that
 * calls OnNautilusEvent and sends any reply. SendAndReceive callers are serialized by threadLock
 * and wait at most TimeoutPeriod. Stop ends the dispatcher, which then unsubscribes from the
 * endpoint.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Galmeria.Cosmos
{
    public abstract class NautilusProtocol
    {
        /// <summary>
        /// Upper bound in milliseconds for TimeoutPeriod; the setter clamps larger values to it.
        /// </summary>
        private const uint MaxTimeOut = 5000;
        /// <summary>
        /// Static, so one timeout governs every NautilusProtocol instance in the process.
        /// </summary>
        private static uint TimeoutPeriod_ms = MaxTimeOut;

        protected ProtocolEndpoint endpoint;
        private AutoResetEvent dispatcherStopped = new AutoResetEvent(false);

        /// <summary>
        /// Starts at zero and is waited on by SendAndReceive. Receive releases it once for each
        /// reply handed to a waiter, and once whenever a null or non-Datagram delivery signals a
        /// lost connection.
        /// </summary>
        private SemaphoreSlim transactionLock = new SemaphoreSlim(0);
        /// <summary>
        /// Admits one SendAndReceive caller at a time per instance, because recvDatagram and
        /// waiting describe only one transaction.
        /// </summary>
        private SemaphoreSlim threadLock = new SemaphoreSlim(1);
        private Thread eventDispatcherThread;
        private ConcurrentQueue<DatagramV2> eventQueue;
        /// <summary>
        /// Receive adds events here, and eventDispatcher takes them in arrival order, blocking in
        /// Take while the collection is empty.
        /// </summary>
        private BlockingCollection<DatagramV2> eventCollection;
        /// <summary>
        /// The reply that Receive hands to the current SendAndReceive. It is cleared before each
        /// send.
        /// </summary>
        private IDatagram recvDatagram;
        /// <summary>
        /// Set while SendAndReceive waits for its reply. Every protocol on an endpoint sees every
        /// reply; the first one waiting takes it and marks it answered, so a protocol that sends
        /// next cannot take the same reply for its own while it is still being handed round.
        /// </summary>
        private volatile bool waiting;
        /// <summary>
        /// Static, so a claim made by one instance is visible to all of them. TryAdd fails for a
        /// datagram already present, and the weak keys let entries vanish once the datagram is
        /// collected.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IDatagram, object> answered = new System.Runtime.CompilerServices.ConditionalWeakTable<IDatagram, object>();

        /// <summary>
        /// One slot per byte Id. A V2 command registers at its Id, and a non-V2 command registers
        /// at slot 0. An entry stays until its response arrives or Flush clears it.
        /// </summary>
        private IDatagram[] outstandingIds = new IDatagram[256];

        public NautilusProtocol( ProtocolEndpoint endpoint)
        {
            // The dispatcher thread starts before the endpoint is stored, but it blocks in Take
            // until Receive, subscribed last, queues an event. As a background thread it does not
            // keep the process alive.
            eventQueue = new ConcurrentQueue<DatagramV2>();
            eventCollection = new BlockingCollection<DatagramV2>(eventQueue);
            eventDispatcherThread = new Thread(eventDispatcher);
            eventDispatcherThread.Priority = ThreadPriority.AboveNormal;
            eventDispatcherThread.IsBackground = true;
            eventDispatcherThread.Start();
            this.endpoint = endpoint;
            endpoint.Receive += new ReceiveDelegate(Receive);
        }

        public void Stop()
        {
            // The abort raises ThreadAbortException in the dispatcher, whose finally block
            // unsubscribes Receive and sets dispatcherStopped. The wait gives up after 2000 ms.
            eventDispatcherThread.Abort();
            dispatcherStopped.WaitOne(2000);
        }

        void LogError(String sError)
        {
            // TraceError is conditional on TRACE, so when that symbol is not defined, LogError
            // records nothing.
            TraceError(sError);
        }

        void eventDispatcher()
        {
            try
            {
                while(true)
                {
                    DatagramV2 datagram = eventCollection.Take();
                    try
                    {
                        // OnNautilusEvent runs on this single thread, so a slow handler delays
                        // every later event. A null result sends no reply.
                        ByteStream replyData = OnNautilusEvent(new ByteStream(datagram.DecodedDatagram));
                        if(replyData != null)
                        {
                            // The cast means event replies need a ProtocolV2Endpoint; any other
                            // endpoint type throws here and that event gets no reply.
                            DatagramV2 evtReply = ((UsbHid.ProtocolV2Endpoint)endpoint).Create(datagram.Id, DatagramV2.DatagramType.evtresponse);
                            evtReply.DecodedDatagram = replyData.Buffer;
                            endpoint.Send(evtReply);
                        }
                    }
                    catch(Exception e)
                    {
                        // Rethrowing the abort leaves the loop. Any other failure is logged, and
                        // the next event is taken.
                        if(e is ThreadAbortException) throw;
                        LogError("Nautilus eventDispatcher: Unexpected exception occurred:" + Environment.NewLine + e.ToString());
                    }
                }
            }
            catch(Exception e)
            {
                // Any other exception that escapes the loop is logged, and it still ends
                // dispatching.
                if(!(e is ThreadAbortException))
                {
                    LogError("Nautilus eventDispatcher: Unexpected exception occurred:" + Environment.NewLine + e.ToString());
                }
            }
            finally
            {
                // Runs on every exit path, so responses and events stop reaching a protocol whose
                // dispatcher is gone.
                endpoint.Receive -= Receive;
                dispatcherStopped.Set();
            }
        }

        public static uint TimeoutPeriod
        {
            get { return TimeoutPeriod_ms; }
            // Setting 8000 stores 5000, and setting 1200 stores 1200. A value of 0 makes each
            // reply wait give up at once unless the release has already happened.
            set { TimeoutPeriod_ms = (value < MaxTimeOut) ? value : MaxTimeOut; }
        }

        public virtual async Task<IDatagram> SendAndReceiveAsync(IDatagram sendDatagram)
        {
            // Reports a down transport by returning null, as it does for time-outs and IO
            // failures.
            if (!endpoint.Transport.IsConnected)
            {
                LogError("Nautilus Task<IDatagram> SendAndReceive(IDatagram sendDatagram): Not connected");
                return null;
            }
            await threadLock.WaitAsync();
            try
            {
                lock (transactionLock)
                {
                    // Drains releases left from earlier transactions, so the wait below counts
                    // only this transaction's reply. Such a release can be a lost-connection
                    // signal made while nobody waited, or a reply that arrived just as the last
                    // wait timed out.
                    while (transactionLock.CurrentCount > 0)
                        transactionLock.Wait();
                }
                recvDatagram = null;
                // Set before the send, so a reply arriving before the wait starts is still
                // accepted; the semaphore keeps that release until the wait consumes it.
                waiting = true;
                await endpoint.SendAsync(sendDatagram);
                // Returns null if no reply arrives within TimeoutPeriod. A reply that arrives
                // later, while nothing waits, is passed over.
                if(! await transactionLock.WaitAsync((int)TimeoutPeriod_ms))
                {
                    LogError("Nautilus Task<IDatagram> SendAndReceive(IDatagram sendDatagram): Receive time-out: No response received");
                    return null;
                }
                // Receive releases without a reply when the connection looks lost, which leaves
                // recvDatagram null here.
                if (recvDatagram == null)
                {
                    LogError("Nautilus Task<IDatagram> SendAndReceive(IDatagram sendDatagram): recvDatagram is null");
                    return null;
                }
                // Callers receive either a decoded reply or null.
                if(recvDatagram.Decode())
                {
                    return recvDatagram;
                }
                LogError("Nautilus Task<IDatagram> SendAndReceive(IDatagram sendDatagram): Unable to decode datagram");
            }
            catch (Exception e)
            {
                LogError("Nautilus Task<IDatagram> SendAndReceive(IDatagram sendDatagram): Exception occurred:" + Environment.NewLine + e.ToString());
                // IO failures, thrown directly or wrapped, give null like a time-out. Any other
                // exception is rethrown, unwrapped to its inner exception when it has one.
                if (e is IOException || e.InnerException is IOException)
                {
                    return null;
                }
                if (e.InnerException == null) throw;
                throw e.InnerException;
            }
            finally
            {
                // Cleared on every exit, so Receive stops handing replies to this instance once no
                // caller waits.
                waiting = false;
                threadLock.Release();
            }
            return null;
        }

        public virtual IDatagram SendAndReceive(IDatagram sendDatagram)
        {
            // Follows the same sequence as SendAndReceiveAsync, but blocks. Here only a directly
            // thrown IOException becomes null; other exceptions are rethrown unchanged.
            if (!endpoint.Transport.IsConnected)
            {
                LogError("Nautilus SendAndReceive(IDatagram sendDatagram): Not connected");
                return null;
            }
            threadLock.Wait();
            try
            {
                lock (transactionLock)
                {
                    while (transactionLock.CurrentCount > 0)
                        transactionLock.Wait();
                }
                recvDatagram = null;
                waiting = true;
                endpoint.Send(sendDatagram);

                if (!transactionLock.Wait((int)TimeoutPeriod_ms))
                {
                    LogError("Nautilus SendAndReceive(IDatagram sendDatagram): Receive time-out: No response received");
                    return null;
                }
                if (recvDatagram == null)
                {
                    LogError("Nautilus SendAndReceive(IDatagram sendDatagram): recvDatagram is null");
                    return null;
                }
                if (recvDatagram.Decode())
                {
                    return recvDatagram;
                }
                LogError("Nautilus SendAndReceive(IDatagram sendDatagram): Unable to decode datagram");
            }
            catch (Exception e)
            {
                LogError("Nautilus SendAndReceive(IDatagram sendDatagram): Exception occurred:" + Environment.NewLine + e.ToString());
                if (e is IOException)
                {
                    return null;
                }
                throw;
            }
            finally
            {
                waiting = false;
                threadLock.Release();
            }
            return null;
        }

        /// <summary>
        /// Sends without waiting for a reply or registering the command. Returns false when not
        /// connected or on an IO failure.
        /// </summary>
        private async Task<bool> SendAsync(IDatagram sendDatagram)
        {
            if (!endpoint.Transport.IsConnected)
            {
                LogError("Nautilus SendAsync(IDatagram sendDatagram): Not connected");
                return false;
            }
            try
            {
                await endpoint.SendAsync(sendDatagram);
            }
            catch (Exception e)
            {
                LogError("Nautilus SendAsync(IDatagram sendDatagram): Exception occurred:" + Environment.NewLine + e.ToString());
                if (e is IOException || e.InnerException is IOException)
                {
                    return false;
                }
                if (e.InnerException == null) throw;
                throw e.InnerException;
            }
            return true;
        }

        /// <summary>
        /// Blocking counterpart of SendAsync. An IO failure counts only when thrown directly; other
        /// exceptions propagate unchanged.
        /// </summary>
        private bool Send(IDatagram sendDatagram)
        {
            if (!endpoint.Transport.IsConnected)
            {
                LogError("Nautilus bool Send(IDatagram sendDatagram): Not connected");
                return false;
            }
            try
            {
                endpoint.Send(sendDatagram);
            }
            catch (Exception e)
            {
                LogError("Nautilus bool Send(IDatagram sendDatagram): Exception occurred:" + Environment.NewLine + e.ToString());
                if (e is IOException)
                {
                    return false;
                }
                throw;
            }
            return true;
        }

        void Receive(IDatagram datagram)
        {
            try
            {
                // After this release, SendAndReceive finds recvDatagram null and returns null. If
                // no one is waiting, the release stays in the count until the next SendAndReceive
                // drains it.
                if (datagram == null || !(datagram is Datagram))
                {
                    // release any thread waiting on it, the connection is probably closed
                    transactionLock.Release();
                    TraceWarn("Probably lost connection");
                    return;
                }
                Datagram dgram = datagram as Datagram;
                if (dgram.IsResponse)
                {
                    IDatagram fred = null;
                    // Routing order: a V2 response whose Id has a registered command goes to that
                    // command, then any response goes to a non-V2 command in slot 0, then to a
                    // waiting SendAndReceive; otherwise it is dropped. This lock pairs with the
                    // one Send(ByteStream, out handle) holds, so no response is routed before its
                    // command is registered.
                    lock (outstandingIds)
                    {
                        if (dgram is DatagramV2 && outstandingIds[((DatagramV2)dgram).Id] != null)
                        {
                            fred = outstandingIds[((DatagramV2)dgram).Id];
                            outstandingIds[((DatagramV2)dgram).Id] = null;
                        }
                        else if (outstandingIds[0] != null && !(outstandingIds[0] is DatagramV2))
                        {
                            // The non-V2 test keeps a V2 command that used Id 0 out of this
                            // branch, which otherwise takes a response of any Id.
                            fred = outstandingIds[0];
                            outstandingIds[0] = null;
                        }
                        else if (waiting && answered.TryAdd(datagram, null))
                        {
                            // Reached only when waiting is set and this instance is the first to
                            // add the datagram to answered. With several protocols on one
                            // endpoint, a reply therefore reaches at most one waiter.
                            recvDatagram = datagram;
                            transactionLock.Release();
                        }
                    }
                    // Runs outside the lock, on the thread that called Receive. It passes the
                    // registered command datagram, which is the handle that Send returned.
                    if (fred != null) OnNautilusResponse(new ByteStream(datagram.DecodedDatagram), fred);
                }
                // Tested separately from IsResponse, so a datagram flagged as both is routed and
                // also queued.
                if (dgram.IsEvent)
                {
                    eventCollection.Add(datagram as DatagramV2);
                }
            }
            catch (Exception e)
            {
                // Exceptions end here and are not passed back to the endpoint or transport.
                Console.WriteLine(e.Message);
                LogError("Nautilus void Receive(IDatagram datagram): Exception occurred:" + Environment.NewLine + e.ToString());
            }
        }

        /// <summary>
        /// The command is built by the endpoint, so a V2 endpoint stamps the next Id. The reply
        /// length must lie between expectedOpcodes.Length and expectedOpcodes.Length +
        /// maxParamsLength. With 2 opcodes and maxParamsLength 4, replies of 2 to 6 bytes pass,
        /// while 1 or 7 bytes fail.
        /// </summary>
        protected bool SendAndReceive(ByteStream sendBytes, out ByteStream recvBytes, byte[] expectedOpcodes, int maxParamsLength)
        {
            IDatagram sendDatagram = endpoint.CreateCmd();
            sendDatagram.DecodedDatagram = sendBytes.Buffer;
            IDatagram recvDatagram = SendAndReceive(sendDatagram);

            // Assigned before any check, so the out value is never null, even when false is
            // returned.
            recvBytes = new ByteStream();

            if (recvDatagram == null)
            {
                LogError("Nautilus SendAndReceive: recvDatagram is null");
                return false;
            }
            if (recvDatagram.DecodedDatagram.Length < expectedOpcodes.Length)
            {
                LogError(string.Format("Nautilus SendAndReceive: recvDatagram.DecodedDatagram.Length ({0}) is less than expectedOpcodes.Length ({1})", recvDatagram.DecodedDatagram.Length, expectedOpcodes.Length));
                return false;
            }
            if (recvDatagram.DecodedDatagram.Length > expectedOpcodes.Length + maxParamsLength)
            {
                LogError(string.Format("Nautilus SendAndReceive: recvDatagram.DecodedDatagram.Length ({0}) is larger than expectedOpcodes.Length + maxParamsLength ({1})", recvDatagram.DecodedDatagram.Length, expectedOpcodes.Length + maxParamsLength));
                return false;
            }

            recvBytes.Put(recvDatagram.DecodedDatagram, recvDatagram.DecodedDatagram.Length);
            // Reads one byte for each expected opcode from the front of the reply, in order; a
            // mismatch at any position rejects the reply.
            for (int i = 0; i < expectedOpcodes.Length; i++)
            {
                byte recvByte = recvBytes.GetByte();
                if (recvByte != expectedOpcodes[i])
                {
                    LogError(string.Format("Nautilus SendAndReceive: recvBytes.GetByte() ({0}) is not equal to expectedOpcodes[i] ({1})", recvByte, expectedOpcodes[i]));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the same checks as the synchronous overload, but signals failure by returning null
        /// instead of false.
        /// </summary>
        protected async Task<ByteStream> SendAndReceiveAsync(ByteStream sendBytes, byte[] expectedOpcodes, int maxParamsLength)
        {
            IDatagram sendDatagram = endpoint.CreateCmd();
            sendDatagram.DecodedDatagram = sendBytes.Buffer;
            IDatagram recvDatagram = await SendAndReceiveAsync(sendDatagram);

            if (recvDatagram == null)
            {
                LogError("Nautilus Task<ByteStream> SendAndReceiveAsync: recvDatagram is null");
                return null;
            }
            if (recvDatagram.DecodedDatagram.Length < expectedOpcodes.Length)
            {
                LogError(string.Format("Nautilus Task<ByteStream> SendAndReceiveAsync: recvDatagram.DecodedDatagram.Length ({0}) is less than expectedOpcodes.Length ({1})", recvDatagram.DecodedDatagram.Length, expectedOpcodes.Length));
                return null;
            }
            if (recvDatagram.DecodedDatagram.Length > expectedOpcodes.Length + maxParamsLength)
            {
                LogError(string.Format("Nautilus Task<ByteStream> SendAndReceiveAsync: recvDatagram.DecodedDatagram.Length ({0}) is larger than expectedOpcodes.Length + maxParamsLength ({1})", recvDatagram.DecodedDatagram.Length, expectedOpcodes.Length + maxParamsLength));
                return null;
            }

            ByteStream recvBytes = new ByteStream();
            recvBytes.Put(recvDatagram.DecodedDatagram, recvDatagram.DecodedDatagram.Length);
            for (int i = 0; i < expectedOpcodes.Length; i++)
            {
                byte recvByte = recvBytes.GetByte();
                if (recvByte != expectedOpcodes[i])
                {
                    LogError(string.Format("Nautilus Task<ByteStream> SendAndReceiveAsync: recvBytes.GetByte() ({0}) is not equal to expectedOpcodes[i] ({1})", recvByte, expectedOpcodes[i]));
                    return null;
                }
            }
            return recvBytes;
        }

        protected async Task<bool> SendAsync(ByteStream sendBytes)
        {
            IDatagram sendDatagram = endpoint.CreateCmd();
            sendDatagram.DecodedDatagram = sendBytes.Buffer;
            return await SendAsync(sendDatagram);
        }

        protected bool Send(ByteStream sendBytes)
        {
            IDatagram sendDatagram = endpoint.CreateCmd();
            sendDatagram.DecodedDatagram = sendBytes.Buffer;

            return Send(sendDatagram);
        }

        /// <summary>
        /// Registers the sent command, so Receive routes its response to OnNautilusResponse with
        /// this handle instead of to a SendAndReceive waiter.
        /// </summary>
        protected bool Send(ByteStream sendBytes, out Object handle)
        {
            IDatagram sendDatagram = endpoint.CreateCmd();
            sendDatagram.DecodedDatagram = sendBytes.Buffer;
            // Holding the lock across the send keeps Receive, which takes the same lock, from
            // routing a fast response before the command is registered.
            lock (outstandingIds)
            {
                if (!Send(sendDatagram))
                {
                    handle = null;
                    return false;
                }
                if (sendDatagram is DatagramV2)
                {
                    // Ids repeat after 255 commands, so a new command whose Id still has an
                    // unanswered predecessor throws here.
                    if (outstandingIds[((DatagramV2)sendDatagram).Id] == null)
                        outstandingIds[((DatagramV2)sendDatagram).Id] = sendDatagram;
                    else
                        throw new InvalidOperationException("Id already in use");
                }
                else
                {
                    // Non-V2 commands all share slot 0, so only one of them can be outstanding.
                    if (outstandingIds[0] == null)
                        outstandingIds[0] = sendDatagram;
                    else
                        throw new InvalidOperationException("More than one outstanding command not supported on Nautilus 1 connections.");
                }
                // Set before the lock is released: the caller's handle (often a field its
                // response handler compares with) must be in place when the response is delivered.
                handle = sendDatagram;
            }
            return true;
        }

        public bool Reconnect(ITransport transport)
        {
            // The endpoint's Transport setter carries the old factory and the receive subscription
            // over to the new transport.
            endpoint.Transport = transport as INautilusTransport;
            return transport is INautilusTransport;
        }
        public ITransport Transport
        {
            get
            {
                if (endpoint != null) return endpoint.Transport;
                return null;
            }
        }

        public void Flush()
        {
            // Forgets every registered command. Later responses to those commands fall through to
            // a SendAndReceive waiter or are dropped.
            Array.Clear(outstandingIds, 0, outstandingIds.Length);
        }

        /// <summary>
        /// Overrides return the payload to send back as an evtresponse, or null for no reply. They
        /// run on the dispatcher thread.
        /// </summary>
        protected virtual ByteStream OnNautilusEvent(ByteStream message) { return null; }
        /// <summary>
        /// Receives each routed response with the handle from Send(ByteStream, out handle); the
        /// base version ignores it.
        /// </summary>
        protected virtual void OnNautilusResponse(ByteStream message, object handle) { }

        /// <summary>
        /// Calls to these methods are removed when TRACE is not defined. Each one writes to the
        /// Galmeria.Cosmos.Nautilus trace source.
        /// </summary>
        [Conditional("TRACE")]
        static void TraceInfo(string format, params object[] args)
        {
            TraceService.Get("Galmeria.Cosmos.Nautilus").Information(0, format, args);
        }

        [Conditional("TRACE")]
        static void TraceWarn(string message)
        {
            TraceService.Get("Galmeria.Cosmos.Nautilus").Warning(0, message);
        }

        [Conditional("TRACE")]
        static void TraceError(string message)
        {
            TraceService.Get("Galmeria.Cosmos.Nautilus").Error(0, message);
        }
    }
}
