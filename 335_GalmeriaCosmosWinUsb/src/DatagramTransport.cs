/*
 * Moves datagrams over a WinUSB device. Connect opens the device path, initializes WinUSB, finds
 * one bulk IN and one bulk OUT pipe, and starts a background thread that blocks on reads. Each
 * chunk read is appended to the datagram being assembled and, once complete and decoded, is raised
 * through Receive. Send writes a whole encoded datagram to the OUT pipe, serialized by sendLock.
 * The handles are shared under sync, and whichever of Disconnect or the read thread first clears
 * interfaceHandle is the one that closes the device.
 */
namespace Galmeria.Cosmos.WinUsb
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Nautilus datagrams over a WinUSB device: each encoded datagram is written to the bulk OUT
    /// pipe in one transfer, and the bytes read from the bulk IN pipe are assembled into
    /// datagrams made by Factory.
    /// </summary>
    public class DatagramTransport : INautilusTransport, ITransport
    {
        private readonly string devicePath;
        private readonly object sync = new object();
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1);
        /// <summary>
        /// A non-zero interfaceHandle is the connected state; both handles change together, and
        /// only under sync.
        /// </summary>
        private IntPtr deviceHandle = Win32Helper.InvalidHandleValue;
        private IntPtr interfaceHandle = IntPtr.Zero;
        private byte pipeIn;
        private byte pipeOut;
        private ushort maxPacketSize;
        private Thread readThread;
        private DatagramFactory datagramFactory;
        /// <summary>
        /// Datagram assembled from consecutive reads; touched only on the read thread.
        /// </summary>
        private IDatagram recvDatagram;

        public DatagramTransport(string devicePath)
        {
            this.devicePath = devicePath;
        }

        public event ReceiveDelegate Receive;
        public delegate void ConnectionChangedDelegate(bool connected);
        public event ConnectionChangedDelegate ConnectionChanged;

        public bool IsConnected
        {
            get { lock (sync) return interfaceHandle != IntPtr.Zero; }
        }

        public DatagramFactory Factory
        {
            get { return datagramFactory; }
            set { datagramFactory = value; }
        }

        /// <summary>
        /// attempts counts total tries, so 0 or 1 both mean one try.
        /// </summary>
        public bool Connect(byte attempts = 1)
        {
            bool result = Open();
            // With attempts 3: the first Open fails and attempts drops to 2, then to 1, then to 0,
            // giving three tries 25 ms apart.
            while (!result && (attempts = (byte)(attempts - 1)) > 0)
            {
                Thread.Sleep(25);
                result = Open();
            }
            if (result)
            {
                // Also raised when already connected, since Open then returns true at once.
                ConnectionChanged?.Invoke(true);
            }
            return result;
        }

        private bool Open()
        {
            lock (sync)
            {
                if (interfaceHandle != IntPtr.Zero)
                    return true;
                IntPtr handle = Win32Helper.CreateFile(devicePath, Win32Helper.GENERIC_READ | Win32Helper.GENERIC_WRITE, 3, IntPtr.Zero,
                    Win32Helper.OPEN_EXISTING, Win32Helper.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
                if (handle == Win32Helper.InvalidHandleValue)
                    return false;
                // The file handle is closed here because it has not yet been stored in the fields.
                if (!Win32Helper.WinUsb_Initialize(handle, out IntPtr iface) || !FindPipes(iface))
                {
                    Win32Helper.CloseHandle(handle);
                    return false;
                }
                deviceHandle = handle;
                interfaceHandle = iface;
                // The thread gets the interface handle it was started with, so later it can tell
                // whether that connection is still the current one.
                readThread = new Thread(ReadLoop) { IsBackground = true, Name = "WinUsb " + devicePath };
                readThread.Start(iface);
                return true;
            }
        }

        private bool FindPipes(IntPtr iface)
        {
            pipeIn = pipeOut = 0;
            if (!Win32Helper.WinUsb_QueryInterfaceSettings(iface, 0, out Win32Helper.USB_INTERFACE_DESCRIPTOR desc))
                return false;
            for (byte i = 0; i < desc.bNumEndpoints; i++)
            {
                if (!Win32Helper.WinUsb_QueryPipe(iface, 0, i, out Win32Helper.WINUSB_PIPE_INFORMATION pipe) || pipe.PipeType != Win32Helper.UsbdPipeTypeBulk)
                    continue;
                // Bit 0x80 of the endpoint address marks the IN direction; that pipe's packet size
                // later sizes the read buffer.
                if ((pipe.PipeId & 0x80) != 0)
                {
                    pipeIn = pipe.PipeId;
                    maxPacketSize = pipe.MaximumPacketSize;
                }
                else
                {
                    pipeOut = pipe.PipeId;
                }
            }
            // Both bulk directions are required; if several pipes share a direction, the last one
            // listed wins.
            return pipeIn != 0 && pipeOut != 0;
        }

        public void Disconnect()
        {
            Thread reader;
            lock (sync)
            {
                if (interfaceHandle == IntPtr.Zero)
                    return;
                Win32Helper.WinUsb_Free(interfaceHandle);
                Win32Helper.CloseHandle(deviceHandle);
                interfaceHandle = IntPtr.Zero;
                deviceHandle = Win32Helper.InvalidHandleValue;
                reader = readThread;
                readThread = null;
            }
            // A handler running on the reader thread may call Disconnect; a thread cannot wait for
            // its own end, so the join is skipped there.
            if (reader != null && reader != Thread.CurrentThread)
                reader.Join(1000);
        }

        private void ReadLoop(object state)
        {
            IntPtr iface = (IntPtr)state;
            // At least 4096 bytes, e.g. 4096 for a 64-byte pipe, so one read can take several
            // packets.
            byte[] buffer = new byte[Math.Max((int)maxPacketSize, 4096)];
            while (true)
            {
                // A failed or zero-length read ends the loop.
                if (!Win32Helper.WinUsb_ReadPipe(iface, pipeIn, buffer, (uint)buffer.Length, out uint read, IntPtr.Zero) || read == 0)
                    break;
                byte[] data = new byte[read];
                Array.Copy(buffer, data, read);
                DataReceived(data);
            }
            bool lost;
            lock (sync)
            {
                // The link was lost on its own only if this thread's interface is still current;
                // after Disconnect the fields are already cleared, so nothing is closed twice and
                // ConnectionChanged(false) is not raised.
                lost = interfaceHandle == iface;
                if (lost)
                {
                    Win32Helper.CloseHandle(deviceHandle);
                    interfaceHandle = IntPtr.Zero;
                    deviceHandle = Win32Helper.InvalidHandleValue;
                    readThread = null;
                }
            }
            // Receive with null tells listeners that the read stream has ended, whichever side
            // closed it.
            Receive?.Invoke(null);
            if (lost)
                ConnectionChanged?.Invoke(false);
        }

        private void DataReceived(byte[] data)
        {
            if (recvDatagram == null)
            {
                // Without Factory the chunk is dropped, since there is nothing to assemble it
                // into.
                if (datagramFactory == null)
                    return;
                recvDatagram = datagramFactory();
            }
            recvDatagram.AppendEncodedData(data, 0);
            if (recvDatagram.IsComplete)
            {
                if (recvDatagram.Decode())
                    Receive?.Invoke(recvDatagram);
                // Reset even when Decode fails, so the next read starts a fresh datagram.
                recvDatagram = null;
            }
        }

        public void Send(IDatagram datagram)
        {
            if (datagram.EncodedDatagram == null)
                datagram.Encode();
            IntPtr iface;
            lock (sync)
                iface = interfaceHandle;
            // Sending while disconnected is ignored rather than thrown.
            if (iface == IntPtr.Zero)
                return;
            // Keeps concurrent senders, including SendAsync tasks, from interleaving their writes
            // on the OUT pipe.
            sendLock.Wait();
            try
            {
                byte[] bytes = datagram.EncodedDatagram;
                // A short write counts as a failure too.
                if (!Win32Helper.WinUsb_WritePipe(iface, pipeOut, bytes, (uint)bytes.Length, out uint written, IntPtr.Zero) || written != bytes.Length)
                    throw new InvalidOperationException("Not connected");
            }
            finally
            {
                sendLock.Release();
            }
        }

        public Task SendAsync(IDatagram datagram)
        {
            // Runs the blocking Send on the thread pool; its exception surfaces through the task.
            return Task.Run(() => Send(datagram));
        }
    }
}
