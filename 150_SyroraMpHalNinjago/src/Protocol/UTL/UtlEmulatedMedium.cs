/*
 * Implements IUtlMedium with no transport: data passed to SendAsync is handed straight back to the
 * registered PDU receiver and DataReceived is then raised, while connect, disconnect,
 * authentication and keep-alive succeed at once. ConnectAsync must run before SendAsync, since it
 * stores the receiver and decodes the version bytes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal class UtlEmulatedMedium : IUtlMedium
    {
        /// <summary>
        /// Upper bound on a single send, taken from the constructor (128 by default); larger arrays
        /// are rejected.
        /// </summary>
        private readonly int mediumAdaptationMtu;
        public IUtlPduReceiver<byte[]> UtlPduReceiver { get; set;}
        public Task<int> MediumAdaptationMtuAsync(int minimum = 0)
        {
            return Task.FromResult(128);
        }

#pragma warning disable IDE1006 // Naming Styles // Need to be called DataReceived to match IUtlMedium interface
        public event EventHandler DataReceived;
#pragma warning restore IDE1006 // Naming Styles
        public UtlVersion Version { get; private set; } = new(new byte[4]);

        public UtlEmulatedMedium(int defaultMtu = 128)
        {
            this.mediumAdaptationMtu = defaultMtu;
        }

        private volatile int lastThreadId;

        public Task SendAsync(byte[] data, bool isFinal)
        {
            ArgumentNullException.ThrowIfNull(data, nameof(data));
            // Example: with the default limit, a 129-byte array throws InvalidOperationException
            // before anything reaches the receiver.
            if (data.Length > mediumAdaptationMtu)
            {
                throw new InvalidOperationException($"Data size exceeded. Upper limit: {mediumAdaptationMtu}, actual: {data.Length}");
            }
            // Delivery is synchronous on the caller's thread, and DataReceived is raised only
            // after the receiver has taken the data.
            UtlPduReceiver.PduReceived(data);
            Interlocked.Exchange(ref lastThreadId, Environment.CurrentManagedThreadId);
            OnDataReceived();
            return Task.CompletedTask;
        }

        public Task<bool> AuthenticateAsync()
        {
            return Task.FromResult(true);
        }

        public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
        {
            return Task.CompletedTask;
        }

        public Task<bool> ConnectAsync(IUtlPduReceiver<byte[]> utlPduReceiver, byte[] versionNumbers)
        {
            // The version is rebuilt from the given bytes and then decoded from a fresh buffer
            // over the same array.
            Version = new UtlVersion(versionNumbers);
            Version.Decode(new ByteBuffer(versionNumbers));
            UtlPduReceiver = utlPduReceiver;
            return Task.FromResult(true);
        }

        public Task<bool> DisconnectAsync()
        {
            return Task.FromResult(true);
        }

        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void OnDataReceived()
        {
            DataReceived?.Invoke(this, EventArgs.Empty);
        }
    }
}
