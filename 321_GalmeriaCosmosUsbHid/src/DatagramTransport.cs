/*
 * Carries datagrams over a HID device. Outgoing datagrams are encoded and split across fixed-size
 * output reports. Incoming reports are appended to a datagram made by Factory until it is
 * complete; it is then decoded and raised through Receive. Send and SendAsync share one semaphore
 * so the chunks of two datagrams are not interleaved. Reception runs on the device's read thread
 * through ReportReceived, with recvDatagram carrying a partial datagram between reports.
 */
namespace Galmeria.Cosmos.UsbHid
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class DatagramTransport : INautilusTransport, ITransport
    {
        private HidDevice device = null;
        private HidDevice Device
        {
            get
            {
                return this.device;
            }
        }

        private object sendLock = new object();
        /// <summary>
        /// SemaphoreSlim rather than lock because SendAsync awaits while holding it, which a lock
        /// block cannot contain.
        /// </summary>
        private SemaphoreSlim ss = new SemaphoreSlim(1);
        private DatagramFactory datagramFactory = null;
        /// <summary>
        /// Partly assembled incoming datagram; it is touched only from ReportReceived on the device
        /// read thread.
        /// </summary>
        private IDatagram recvDatagram = null;

        public DatagramTransport(string devicePath)
        {
            this.device = new HidDevice(devicePath);

            // The handler runs on HidDevice's background read thread, not on the caller's thread.
            this.device.OnReportReceived += new HidReportDelegate(ReportReceived);
        }

        public event ReceiveDelegate Receive;
        public delegate void ConnectionChangedDelegate(bool connected);
        public event ConnectionChangedDelegate ConnectionChanged;
        
        public void Send(IDatagram datagram)
        {
            if (datagram.EncodedDatagram == null)
            {
                datagram.Encode();
            }

            // While disconnected the datagram is encoded but silently dropped.
            if (!device.Connected)
            {
                return;
            }

            var report = device.CreateOutputReport();
            if (report == null)
            {
                throw new System.InvalidOperationException("Not connected");
            }

            // Payload starts at index 1 because byte 0 of every report is the report ID, left as
            // 0.
            int put = 1;

            ss.Wait();
            try
            {
                for (int sent = 0; sent < datagram.EncodedDatagram.Length; sent++)
                {
                    report.Buffer[put++] = datagram.EncodedDatagram[sent];

                    // With a 65-byte output report, 64 payload bytes fit per report, so a 100-byte
                    // datagram goes out as one full report and a second holding 36 bytes plus zero
                    // padding.
                    if (put == report.Buffer.Length)
                    {
                        device.SendReport(report);

                        //create another report and continue
                        report = device.CreateOutputReport();
                        put = 1;
                    }
                }

                // put still at 1 means the last chunk was exactly full or the datagram was empty,
                // so no extra report is sent.
                if (put != 1)
                {
                    //there is un sent data left, do so
                    device.SendReport(report);
                }
            }
            finally
            {
                ss.Release();
            }
        }

        public async Task SendAsync(IDatagram datagram)
        {
            if (datagram.EncodedDatagram == null)
            {
                datagram.Encode();
            }

            if (!device.Connected)
            {
                return;
            }

            var report = device.CreateOutputReport();
            if (report == null)
            {
                throw new System.InvalidOperationException("Not connected");
            }

            int put = 1;

            await ss.WaitAsync();
            try
            {
                for (int sent = 0; sent < datagram.EncodedDatagram.Length; sent++)
                {
                    report.Buffer[put++] = datagram.EncodedDatagram[sent];

                    if (put == report.Buffer.Length)
                    {
                        await device.SendReportAsync(report);

                        //create another report and continue
                        report = device.CreateOutputReport();
                        put = 1;
                    }
                }

                if (put != 1)
                {
                    //there is un sent data left, do so
                    await device.SendReportAsync(report);
                }
            }
            finally
            {
                ss.Release();
            }
        }

        private void ReportReceived(HidReport report)
        {
            if (report == null)
            {
                // A null report signals a read failure or end of stream from the read thread, and
                // it is forwarded as a null datagram.
                if (this.Receive != null)
                {
                    Receive(null);
                }

                if (!device.Connected)
                {
                    if (this.ConnectionChanged != null)
                    {
                        this.ConnectionChanged(false);
                    }
                }
                return;                
            }

            if (this.recvDatagram == null)
            {
                // Without a Factory, incoming reports are discarded.
                if (this.datagramFactory == null)
                    return;
                this.recvDatagram = this.datagramFactory();
            }

            // Offset 1 skips the report ID byte, mirroring how Send fills reports.
            this.recvDatagram.AppendEncodedData(report.Buffer, 1);
            if (this.recvDatagram.IsComplete)
            {
                if (this.recvDatagram.Decode())
                {
                    if (Receive != null)
                    {
                        Receive(this.recvDatagram);
                    }
                }
                // Cleared whether or not Decode succeeded, so the next report starts a fresh
                // datagram.
                this.recvDatagram = null;
            }
        }

        public bool Connect(byte attempts = 1)
        {
            bool result = false;
            Random rand = new Random((int)DateTime.UtcNow.Ticks);
            result = device.TryToConnect();

            // attempts counts total tries: 1 means a single try, 3 means up to three. Because the
            // byte is decremented before the test, 0 wraps to 255 and allows up to 256 tries. Each
            // TryToConnect can itself retry CreateFile for about 2 s.
            while ((!result) && (((attempts = (byte)(attempts - 1)) > 0)))
            {
                // Sleeps 25 to 39 ms between tries, since rand.Next(15) returns 0 to 14.
                Thread.Sleep(25 + rand.Next(15));
                result = device.TryToConnect();
            }

            if (result)
            {
                if (this.ConnectionChanged != null)
                {
                    this.ConnectionChanged(true);
                }
            }
            return result;
        }

        public void Disconnect()
        {
            // Blocks until the device's read thread has closed the stream.
            Device.TryToDisconnect();
        }

        public bool IsConnected
        {
            get { return Device.Connected; }
        }

        public DatagramFactory Factory
        {
            get
            {
                return this.datagramFactory;
            }

            set
            {
                this.datagramFactory = value;
            }
        }
    }
}
