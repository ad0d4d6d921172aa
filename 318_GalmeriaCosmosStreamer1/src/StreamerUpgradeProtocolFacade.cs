/*
 * Wraps two command sets that share one transport, a streamer protocol for identification,
 * production and USB page programming and a DFU protocol for Bluetooth upgrade and settings. Each
 * public call issues one or more protocol requests and turns a false result, a nonzero device
 * status or an IOException into a Streamer1ProtocolException. Polling and retry loops are added
 * with fixed sleeps. The DFU status checks imply an order for a Bluetooth upgrade: the device must
 * report Idle before StartBluetoothUpgrade and Upgrade while data is written, and
 * WaitForExitBluetoothUpgradeMode waits for it to leave Upgrade.
 */
using System;

namespace Galmeria.Cosmos.Streamer1
{
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;

    public class StreamerUpgradeProtocolFacade 
    {
        /// <summary>
        /// The same constant is passed to UpgradeOpenProgMode and FirmwareApplicationErase, so both
        /// requests carry an identical token.
        /// </summary>
        private const uint AccessToken = 0xEFBEADDE;

        private StreamerProtocol streamerProtocol;

        private DFUProtocol dfuProtocol;

        /// <summary>
        /// Holds the page index only while BluetoothUpgradeWriteFree polls DFU status, and is reset
        /// to null right after that poll returns.
        /// </summary>
        private uint? dfuStatusIndex;

        public StreamerUpgradeProtocolFacade(INautilusTransport transport)
        {
            this.Initialize(transport);
        }

        /// <summary>
        /// The new transport goes to both protocol objects in turn. The result is always true, so a
        /// failed reconnect can surface only as an exception from one of those calls.
        /// </summary>
        public bool Reconnect(ITransport transport)
        {
            this.streamerProtocol.Reconnect(transport);
            this.dfuProtocol.Reconnect(transport);

            return true;
        }

        /// <summary>
        /// The null checks mean repeated calls keep the existing protocol objects. Each protocol
        /// gets its own ProtocolEndpoint, but both sit over the same transport instance.
        /// </summary>
        private void Initialize(INautilusTransport transport)
        {
            if (this.streamerProtocol == null)
            {
                this.streamerProtocol = new StreamerProtocol(new ProtocolEndpoint(transport));
            }

            if (this.dfuProtocol == null)
            {
                this.dfuProtocol = new DFUProtocol(new ProtocolEndpoint(transport));
            }
          
        }

        /// <summary>
        /// A failed InfoProduct call and an unrecognised string both yield Mode.Unknown rather than
        /// an exception. For example, a reply of "Upgrader\0\0" is cut to "Upgrader" and returns
        /// Mode.Upgrader. Only an IOException is wrapped and rethrown.
        /// </summary>
        public Mode GetMode()
        {
            try
            {
                char[] response;
                bool success = this.streamerProtocol.InfoProduct(out response);
                if (success)
                {
                    switch (ConvertToString(response))
                    {
                        case "Bootloader":  return Mode.Bootloader;
                        case "Upgrader":    return Mode.Upgrader;
                        case "Streamer":    return Mode.Application;
                        default:            return Mode.Unknown; 
                    }
                }
                else
                {
                    return Mode.Unknown;
                }
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.GetDeviceType() failed with an exception", e);
            }
        }

        /// <summary>
        /// Cuts the buffer at its first NUL and then trims whitespace at both ends. For example, {'
        /// ','1','.','2','\0','x'} becomes " 1.2" and then "1.2". A buffer with no NUL is only
        /// trimmed.
        /// </summary>
        private static string ConvertToString(char[] charArray)
        {
            string response = new string(charArray);
            int nullIndex = response.IndexOf('\0');
            if (nullIndex >= 0)
            {
                response = response.Remove(nullIndex);
            }

            return response.Trim();
        }

        /// <summary>
        /// The reply is parsed by System.Version, so text such as "2.10.3" gives 2.10.3. A
        /// malformed string throws from the Version constructor, and that exception passes through
        /// unwrapped because only IOException is caught here.
        /// </summary>
        public Version DeviceVersion()
        {
            try
            {
                char[] response;
                bool success = this.streamerProtocol.InfoApplication(out response);
                if (success)
                {
                    return new Version(ConvertToString(response));
                }
                else
                {
                    throw new Streamer1ProtocolException("streamerProtocol.InfoApplication() failed");
                }
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.DeviceVersion() failed with an exception", e);
            }
        }

        /// <summary>
        /// Works like DeviceVersion but queries the bootloader info. A false result throws instead
        /// of returning a default.
        /// </summary>
        public Version BootloaderVersion()
        {
            try
            {
                char[] response;
                bool success = this.streamerProtocol.InfoBootloader(out response);
                if (success)
                {
                    return new Version(ConvertToString(response));
                }
                
                throw new Streamer1ProtocolException("streamerProtocol.InfoBootloader() failed");
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.BootloaderVersion() failed with an exception", e);
            }
        }

        /// <summary>
        /// A failed query returns 0, so a caller cannot tell a failure from a reading of 0. The
        /// argument 10 is passed through unchanged.
        /// </summary>
        public uint GetVoltage()
        {
            try
            {
                uint voltage;
                bool success = this.streamerProtocol.ProductionGetVoltage(10, out voltage);
                if (success)
                {
                    return voltage;
                }

                return 0;
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException("StreamerUpgradeProtocolFacade.GetVoltage() failed with an exception", e);
            }
        }

        /// <summary>
        /// An unreadable vendor or segment is treated as 0xFF, which matches the first product, so
        /// a device that answers neither query is reported as BelmerexStreamer.
        /// </summary>
        public Product GetProduct()
        {
            try
            {
                byte vendor;
                bool success = this.streamerProtocol.NearlinkReadVendorID(out vendor);
                if (!success)
                {
                    vendor = 0xFF; // illegal value
                }

                byte segment;
                success = this.streamerProtocol.NearlinkReadSegmentID(out segment);
                if (!success)
                {
                    segment = 0xFF; // illegal value
                }

                // Worked cases: vendor 0x01 with segment 0x20 gives BelmerexStreamer. Vendor 0x01
                // with segment 0x05 falls out of the inner if and gives Unknown. Vendor 0x03 with
                // segment 0x20 gives BelverioSoundGate, but vendor 0x03 with an unreadable segment
                // (0xFF) gives Unknown.
                if (vendor == 0xFF || vendor == 0x01)
                {
                    if (segment == 0xFF || segment == 0x20)
                    {
                        return Product.BelmerexStreamer;
                    }
                }
                else if (vendor == 0x03 && segment == 0x20)
                {                    
                    return Product.BelverioSoundGate;
                }

                return Product.Unknown;
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException("StreamerUpgradeProtocolFacade.GetProduct() failed with an exception", e);
            }
        }

        /// <summary>
        /// Instructs the client in which mode the Client should operate.
        /// When in manual mode the PC is responsible for all USB communication with the Client.
        /// </summary>
        /// <param name="manualMode">true signals the client to operate in manual mode, and false signals it to operate in automatic mode</param>
        public void SetUSBMode(bool manualMode)
        {
            // Manual mode is sent as 0 and automatic mode as 0xFF. After a successful call, any
            // nonzero result byte from the device becomes an exception that includes the value.
            byte usbMode = manualMode ? (byte)0 : (byte)0xFF;

            try
            {
                byte result;
                bool success = this.streamerProtocol.ProductionSetUSBmode(usbMode, out result);
                if (success)
                {
                    if (result != 0)
                    {
                        throw new Streamer1ProtocolException(string.Format(CultureInfo.InvariantCulture,
                            "streamerProtocol.ProductionSetUSBmode() returned result={0}", result));
                    }
                }
                else
                {
                    throw new Streamer1ProtocolException("streamerProtocol.ProductionSetUSBmode() failed");
                }
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException("StreamerUpgradeProtocolFacade.SetUSBManualMode() failed with an exception", e);
            }
        }

        /// <summary>
        /// Each out argument writes one field of the local struct. Once all three are assigned, C#
        /// treats pageInfo as fully assigned, which is why it can be returned without an
        /// initializer.
        /// </summary>
        public PageInfo GetUpgradePageInfo()
        {
            PageInfo pageInfo;

            try
            {
                bool success = this.streamerProtocol.UpgradeGetPageInfo(out pageInfo.PageCount, out pageInfo.PageSize,
                    out pageInfo.WordSize);
                if (success)
                {
                    return pageInfo; 
                }

                throw new Streamer1ProtocolException("streamerProtocol.UpgradeGetPageInfo() failed");
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.GetUpgradePageInfo() failed with an exception", e);
            }
        }

        /// <summary>
        /// Works like GetUpgradePageInfo but asks for the application firmware page geometry
        /// through a different request.
        /// </summary>
        public PageInfo GetPageInfo()
        {
            PageInfo pageInfo;

            try
            {
                bool success = this.streamerProtocol.FirmwareApplicationGetPageInfo(out pageInfo.PageCount, out pageInfo.PageSize,
                    out pageInfo.WordSize);
                if (success)
                {
                    return pageInfo; 
                }

                throw new Streamer1ProtocolException("streamerProtocol.FirmwareApplicationGetPageInfo() failed");
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.GetPageInfo() failed with an exception", e);
            }
        }

        /// <summary>
        /// Two separate failures are reported: a false call result, and a nonzero status from a
        /// call that succeeded. The status value is included in the message.
        /// </summary>
        public void OpenUpgradeProgrammingMode()
        {
            try
            {
                uint status;
                bool success = this.streamerProtocol.UpgradeOpenProgMode(AccessToken, out status);
                if (success)
                {
                    if (status != 0)
                    {
                        throw new Streamer1ProtocolException(string.Format(CultureInfo.InvariantCulture,
                            "streamerProtocol.UpgradeOpenProgMode() returned status={0}", status));
                    }
                }
                else
                {
                    throw new Streamer1ProtocolException("streamerProtocol.UpgradeOpenProgMode() failed");
                }
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.OpenUpgradeProgrammingMode() failed with an exception", e);
            }
        }

        /// <summary>
        /// Makes at most 10 attempts (counter 0 to 9). An attempt counts as done only when the call
        /// succeeds and the status is 0. When all attempts fail, counter ends at 10 and that number
        /// appears in the message. An IOException stops at once and reports how many attempts had
        /// already failed.
        /// </summary>
        public void WritePage(int currentPage, byte[] page)
        {
            int counter = 0;
            try
            {
                while (counter <= 9)
                {
                    uint status;
                    bool result = this.streamerProtocol.UpgradeWritePage((uint)currentPage, (uint)page.Length, page, out status);
                    if (result && (status == 0))
                    {
                        return;
                    }

                    // The one-second pause also runs after the tenth failure, so a page that never
                    // writes costs about 10 seconds before the exception.
                    Thread.Sleep(1000);
                    ++counter;
                }
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(string.Format(CultureInfo.InvariantCulture,
                    "StreamerUpgradeProtocolFacade.WritePage() failed with an exception after {0} retries", counter), e);
            }

            // if we got here, the write failed
            throw new Streamer1ProtocolException(string.Format(CultureInfo.InvariantCulture,
                "StreamerUpgradeProtocolFacade.WritePage() - UpgradeWritePage() failed with {0} retry attempts", counter));
        }

        /// <summary>
        /// Makes one attempt with no retry. A false result throws, and a successful call returns
        /// whatever buffer the protocol produced.
        /// </summary>
        public byte[] ReadPage(uint pageIndex)
        {
            try
            {
                byte[] pageData;
                bool success =
                    this.streamerProtocol.FirmwareApplicationReadPage(pageIndex, out pageData);
                if (success)
                {
                    return pageData;
                }

                throw new Streamer1ProtocolException("streamerProtocol.FirmwareApplicationReadPage() failed");
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.ReadPage() failed with an exception", e);
            }
        }

        /// <summary>
        /// Erases the application firmware by calling FirmwareApplicationErase with the access
        /// token. Only an IOException is turned into a Streamer1ProtocolException here.
        /// </summary>
        public void SetBootLoader()
        {
            try
            {
                this.streamerProtocol.FirmwareApplicationErase(AccessToken);
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.FirmwareApplicationErase() failed with an exception", e);
            }
        }

        /// <summary>
        /// Sends UpgradeReset and reports only IOException failures.
        /// </summary>
        public void SetApplication()
        {
            try
            {
                this.streamerProtocol.UpgradeReset();
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.SetApplication() failed with an exception", e);
            }
        }

        /// <summary>
        ///  Checks if Bluetooth upgrading is permitted on the device i.e. checks if Bluetooth transport is available.
        ///  Before calling this method the Streamer need to be in Manual USB mode see <see cref="SetUSBMode(bool)"/>
        /// </summary>
        public void CheckBluetoothUpgradeReady()
        {
            // verify that the Bluetooth transport is available by verifying that the Streamer is in idle mode.
            DfuMode dfuMode;
            int writeFree;
            int readAvailable;
            // Passing 10 retries allows up to 11 status requests, with one second between failed
            // ones.
            if (!DfuStatusWithRetry(out dfuMode, out writeFree, out readAvailable, 10))
            {
                throw new Streamer1ProtocolException("DfuStatus failed");
            }

            // Any mode other than Idle is rejected here, including Success and Error left over
            // from an earlier operation.
            if (dfuMode != DfuMode.Idle)
            {
                throw new Streamer1ProtocolException("Not ready to switch to upgrade mode");
            }
        }

        /// <summary>
        /// Start an upgrade over Bluetooth.
        /// </summary>
        /// <param name="dfuSize">The upgrade size in number of bytes</param>
        /// <exception cref="Streamer1ProtocolException">Thrown if failure. </exception>
        public void StartBluetoothUpgrade(uint dfuSize)
        {
                     // The numeric response is cast to DfuUpgradeError. A response of 0 returns
                     // normally, and Busy, NoLocal and LowBattery each throw with their own
                     // message.
                     try
            {
                uint response;
                if (!dfuProtocol.DfuUpgrade(dfuSize, out response))
                {
                    throw new Streamer1ProtocolException("DfuUpgrade failed");
                }

                var error = (DfuUpgradeError)response;
                switch (error)
                {
                    case DfuUpgradeError.Ok:
                        return;
                    case DfuUpgradeError.Busy:
                        throw new Streamer1ProtocolException("Busy upgrading");
                    case DfuUpgradeError.NoLocal:throw new Streamer1ProtocolException("Firmware upgrade not supported");
                    case DfuUpgradeError.LowBattery:
                        throw new Streamer1ProtocolException("Battery low");                        
                }
            }
            catch (IOException ex)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.StartBluetoothUpgrade() failed with an exception", ex);
            }
        }

      
        /// <summary>
        /// Waits 20 ms, polls DFU status with up to 11 attempts, and returns the free write space
        /// the device reports. The index is exposed through dfuStatusIndex only while that poll
        /// runs.
        /// </summary>
        public int BluetoothUpgradeWriteFree(uint index)
        {
            Thread.Sleep(20);
            dfuStatusIndex = index;
            DfuMode mode;
            int writeFree, readAvailable;
            var dfuStatusSuccess = this.DfuStatusWithRetry(out mode, out writeFree, out readAvailable, 10);
            dfuStatusIndex = null;

            if (!dfuStatusSuccess)
            {
                throw new Streamer1ProtocolException("DfuStatus failed");
            }

            // The device must still be in Upgrade mode. Reporting Idle, Success or Error here
            // means the transfer is no longer accepted, and the mode name goes into the message.
            if (mode != DfuMode.Upgrade)
            {
                throw new Streamer1ProtocolException(string.Format(CultureInfo.InvariantCulture,
                    "Not in upgrade mode, mode = {0}", mode));
            }

            return writeFree;
        }

        /// <summary>
        /// A failed DfuWrite is retried with a 10-second pause after each failure. The loop runs
        /// while counter is at most 10, so there are up to 11 attempts and about 110 seconds of
        /// waiting in the worst case.
        /// </summary>
        public void BluetoothWrite(uint index, uint count, byte[] data)
        {
            var success = false;
            var counter = 0;
            uint wbytes = 0;
            try
            {
                do
                {
                    success = dfuProtocol.DfuWrite(index, count, data, out wbytes);
                    if (!success)
                    {
                        counter++;
                        Thread.Sleep(10000); // Wait 10 seconds in case the GHX client is halted on a flash op
                    }
                }
                while (!success && counter <= 10);
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.BluetoothWrite() failed with an exception", e);
            }

            // Even a successful call fails the write unless the device reports that it accepted
            // exactly count bytes. For example, 60 accepted bytes out of 64 requested throws.
            if (!success || wbytes != count)
            {
                throw new Streamer1ProtocolException("BluetoothWrite failed");
            }
        }

        /// <summary>
        /// Polls every 500 ms for as long as the mode stays Upgrade, with no upper limit on the
        /// number of polls. Each poll can itself retry up to 11 times before throwing.
        /// </summary>
        public void WaitForExitBluetoothUpgradeMode()
        {
            DfuMode mode;
            do
            {
                Thread.Sleep(500);
                int writeFree, readAvailable;
                bool dfuStatusSuccess = this.DfuStatusWithRetry(out mode, out writeFree, out readAvailable, 10);
                if (!dfuStatusSuccess)
                {
                    throw new Streamer1ProtocolException("DfuStatus failed");
                }
            } while (mode == DfuMode.Upgrade);

            // Only Error counts as a failure once the device leaves Upgrade. Idle, Archive and
            // Success all return normally.
            if (mode == DfuMode.Error)
            {
                throw new Streamer1ProtocolException("Upgrade failed - DfuMode.Error");
            }
        }

        /// <summary>
        /// Makes up to 10 tries and sleeps 500 ms after each failed or empty reply, including the
        /// last one, so giving up takes about 5 seconds. An IOException is not retried and is
        /// wrapped at once.
        /// </summary>
        public Version GetBluetoothVersion(ProtocolMode protocolMode)
        {
            int tries = 10;
            for (int index = 0; index < tries; index++)
            {
                char[] response;
                var success = false;
                switch (protocolMode)
                {
                    case ProtocolMode.Streamer:
                        try
                        {
                            success = this.streamerProtocol.ProductionGetCsrVersion(out response);
                        }
                        catch (IOException e)
                        {
                            throw new Streamer1ProtocolException(
                                "streamerProtocol.ProductionGetCsrVersion() failed with an exception",e);
                        }
                       
                        break;
                    case ProtocolMode.Dfu:
                        try
                        {
                            success = this.dfuProtocol.DfuGetCsrVersion(out response);
                        }
                        catch (IOException e)
                        {
                            throw new Streamer1ProtocolException(
                                "dfuProtocol.DfuGetCsrVersion() failed with an exception", e);
                        }
                        break;
                    default:
                        // An undefined enum value throws on the first iteration, before any
                        // request is sent.
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unknown mode - value: {0}", protocolMode), "protocolMode");
                }

                if (success)
                {
                    var bluetoothVersion = ConvertToString(response);
                    // An empty string after NUL-cutting and trimming is treated like a failure and
                    // retried. A non-empty string that is not a valid version makes the Version
                    // constructor throw, and that exception is not caught.
                    if (!string.IsNullOrEmpty(bluetoothVersion))
                    {
                        return new Version(bluetoothVersion);
                    }
                }
                Thread.Sleep(500);
            }
            throw new Streamer1ProtocolException("Unable to retrieve Bluetooth version");   
        }

        /// <summary>
        /// Each setting value is narrowed to ushort, and the address and the value count are
        /// converted to 16 bits before the loop. Only a nonzero device status is retried, up to
        /// maxRetries + 1 requests with one second between them. For example, maxRetries 0 means a
        /// single request.
        /// </summary>
        public void WriteBluetoothSetting(BluetoothSetting bluetoothSetting, int maxRetries)
        {
            var count = 0;
            var values = bluetoothSetting.Values.Select(val => (ushort) val).ToArray();
            byte status;
            ushort address = Convert.ToUInt16(bluetoothSetting.Address);
            var length = Convert.ToUInt16(values.Length);
            try
            {
                do
                {
                    // A false transport result is not retried; it throws on the spot.
                    if (!dfuProtocol.DfuRequestPsKeyWrite(address, length, values, out status))
                    {
                        throw new Streamer1ProtocolException("dfuProtocol.DfuRequestPsKeyWrite() failed");
                    }

                    if (status != 0)
                    {
                        count++;
                        Thread.Sleep(1000);
                    }
                } while (status != 0 && count <= maxRetries);
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.WriteBluetoothSetting() failed with an exception", e);
            }

            // The status still being nonzero after the loop means every allowed attempt was
            // rejected.
            if (status != 0)
            {
                throw new Streamer1ProtocolException("Failed to write PSKey - timeout");
            }
        }

        /// <summary>
        /// Up to 21 status polls one second apart, each with its own inner retries, waiting for
        /// DfuMode.Success.
        /// </summary>
        public void WaitForWriteBluetoothSettingSuccess()
        {
            this.WaitForDfuMode(DfuMode.Success, 20, "WaitForWriteBluetoothSettingSuccess timeout");
        }

        /// <summary>
        /// Polls DFU status until it equals expectedMode. Every mismatch adds one to count and
        /// waits a second, so maxRetries 20 allows up to 21 polls. When the mode never matches, the
        /// caller's message becomes the exception text.
        /// </summary>
        private void WaitForDfuMode(DfuMode expectedMode, int maxRetries, string timeoutLogMessage)
        {
            DfuMode mode;
            try
            {
                var count = 0;
                do
                {
                    int writeFree, readAvailable;
                    if (!DfuStatusWithRetry(out mode, out writeFree, out readAvailable, 10))
                    {
                        throw new Streamer1ProtocolException("DfuStatus failed");
                    }

                    if (mode != expectedMode)
                    {
                        count++;
                        Thread.Sleep(1000);
                    }
                } while (mode != expectedMode && count <= maxRetries);
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.WaitForDfuMode() failed with an exception", e);
            }

            if (mode != expectedMode)
            {
                throw new Streamer1ProtocolException(timeoutLogMessage);
            }
        }

        /// <summary>
        /// Sends DfuClose once, and a false result throws.
        /// </summary>
        public void FinishBluetoothMode()
        {
            try
            {
                if (!dfuProtocol.DfuClose())
                {
                    throw new Streamer1ProtocolException("dfuProtocol.DfuClose() failed");
                }
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException("dfuProtocol.DfuClose() failed with an exception", e);
            }
        }

        /// <summary>
        /// Uses the same wait as the other DFU helpers, but the target is Idle.
        /// </summary>
        public void WaitForBluetoothIdle()
        {
            this.WaitForDfuMode(DfuMode.Idle, 20, "WaitForBluetoothIdle timeout");
        }

        /// <summary>
        /// Repeats DfuStatus until it succeeds. Each failure adds one to count and sleeps one
        /// second, and the loop stops once count passes maxRetries, giving up to maxRetries + 1
        /// calls. The out values come from the last call, and the caller must check the returned
        /// flag before using them.
        /// </summary>
        private bool DfuStatusWithRetry(out DfuMode mode, out int writeFree, out int readAvailable, int maxRetries)
        {
            var success = false;
            var count = 0;
            try
            {
                do
                {
                    uint dfuMode;
                    success = dfuProtocol.DfuStatus(out dfuMode, out writeFree, out readAvailable);
                    // The mode is cast on every pass, failed ones included. The value seen after a
                    // failed final attempt is whatever that call wrote.
                    mode = (DfuMode) dfuMode;
                    if (!success)
                    {
                        count++;
                        Thread.Sleep(1000);
                    }
                } while (!success && count <= maxRetries);
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.DfuStatusWithRetry() failed with an exception", e);
            }

            return success;
        }

        /// <summary>
        /// Waits for the same DfuMode.Success that WaitForWriteBluetoothSettingSuccess waits for,
        /// with the same 20 retries but its own timeout message.
        /// </summary>
        internal void WaitForBluetoothSettingReadFinished()
        {
            this.WaitForDfuMode(DfuMode.Success, 20, "WaitForBluetoothSettingReadFinished timeout");
        }

        /// <summary>
        /// Makes one attempt. A false result throws instead of returning a default serial.
        /// </summary>
        internal uint GetNearlinkSerialNumber()
        {
            try
            {
                uint serial;
            bool success = this.streamerProtocol.NearlinkReadSerialID(out serial);
            if (success)
            {
                return serial;
            }

            throw new Streamer1ProtocolException("GetNearlinkSerialNumber() - failed to retrieve serial");
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.GetNearlinkSerialNumber() failed with an exception", e);
            }
        }

        /// <summary>
        /// Returns the ping result directly, so an unanswered ping yields false while a transport
        /// IOException is wrapped and thrown.
        /// </summary>
        public bool IsConnected()
        {
            try
            {
                return
                this.streamerProtocol.InfoPing()
                    ? true
                    : false;
            }
            catch (IOException e)
            {
                throw new Streamer1ProtocolException(
                    "StreamerUpgradeProtocolFacade.IsConnected() failed with an exception", e);
            }
        }
    }

    /// <summary>
    /// Page geometry filled field by field through out arguments by GetUpgradePageInfo and
    /// GetPageInfo.
    /// </summary>
    public struct PageInfo
    {
        public uint PageCount;

        public uint PageSize;

        /// <summary>
        /// Declared as a byte, unlike the two uint fields, to match the type of the protocol's out
        /// parameter.
        /// </summary>
        public byte WordSize;
    }
}
