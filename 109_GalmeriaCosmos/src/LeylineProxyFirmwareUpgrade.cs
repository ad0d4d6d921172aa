/*
 * Upgrades the firmware of a LeylineProxy device from a package file over USB DFU, running the
 * work on a BackgroundWorker. ProgramFirmware starts the worker; worker_DoWork loads and validates
 * the package, calls EstimateCsr for each "CSR" image of a firmware entry and then UpgradeCsr for
 * each one. UpgradeCsr enters service mode, switches the device into DFU mode, downloads the image
 * block by block, waits out manifestation, resets the device and rewrites its persistent store.
 * Progress runs from FirmwareUpgradeProgress through worker.ReportProgress to ProgressChanged, and
 * the outcome is raised as UploadSucceeded or UploadFailed. Failure text builds up in errorMessage
 * through LogError, and EstimateCsr must add its sections before UpgradeCsr reports any progress.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// MEF exports this class under the contract name "LeylineProxy" as IFirmwareUpgrade; the
    /// importing constructor below receives the device from the container.
    /// </summary>
    [Export("LeylineProxy", typeof(IFirmwareUpgrade))]

    internal class LeylineProxyFirmwareUpgrade : IFirmwareUpgrade
    {

        /// <summary>
        /// Shared by every step: UpgradeCsr replaces its csrbc handle after each reconnect, and
        /// PostUpgradeCsr reopens the device connection.
        /// </summary>
        private LeylineProxyDevice device;
        /// <summary>
        /// A new worker is created on each ProgramFirmware call; SleepWithProgress cancels it when
        /// the device disconnects during manifestation.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Recreated per ProgramFirmware call, so section estimates and the current section never
        /// carry over from an earlier upgrade.
        /// </summary>
        private FirmwareUpgradeProgress firmwareUpgradeProgress;
        /// <summary>
        /// Passed to PrepareForReconnect before each detach or reset that makes the device
        /// re-enumerate.
        /// </summary>
        private const int reconnectTimeout = 60000;

        /// <summary>
        /// Persistent-store keys read and written through Ps in PreUpgradeCsr and PostUpgradeCsr.
        /// </summary>
        const ushort PSKEY_BDADDR = 0x0001;
        const ushort PSKEY_INITIAL_BOOTMODE = 0x03C9;
        const ushort PSKEY_USB_SERIAL_NUMBER = 0x02C3;
        const ushort PSKEY_BOOTMODE1_USB_SERIAL_NUMBER = 0x04F8;

        /// <summary>
        /// With the Conditional attribute, calls to this method and the evaluation of their
        /// arguments are removed when TRACE is not defined.
        /// </summary>
        [Conditional("TRACE")]
        private static void TraceInfo(string format, params object[] args)
        {
            TraceService.Get("Galmeria.Cosmos.LeylineProxyFirmwareUpgrade").Information(TraceOperationCode.None, format, args);
        }

        [Conditional("TRACE")]
        private static void TraceWarn(string message)
        {
            TraceService.Get("Galmeria.Cosmos.LeylineProxyFirmwareUpgrade").Warning(TraceOperationCode.None, message);
        }

        /// <summary>
        /// Unlike the trace methods above, this one is not conditional; its result brackets each
        /// operation in a using block.
        /// </summary>
        private static TraceActivity TraceActivity(string message)
        {
            return new TraceActivity("Galmeria.Cosmos.LeylineProxyFirmwareUpgrade", message);
        }

        private static TraceWaiter TraceWaiter(string message)
        {
            return new TraceWaiter("Galmeria.Cosmos.LeylineProxyFirmwareUpgrade", message);
        }

        class UpgradeParameters
        {
            public string packagePath;
        }

        class UpgradeResult
        {
            public bool upgradeSuccess;
        }

        /// <summary>
        /// Holds failure messages joined by ';'; ValidateFirmware and worker_DoWork reset it to
        /// empty before starting.
        /// </summary>
        private string errorMessage = "";
        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check even
        /// with no subscribers.
        /// </summary>
        public event EventHandler<FirmwareProgressEventArgs> ProgressChanged = delegate { };
        public event EventHandler UploadSucceeded = delegate { };
        public event EventHandler<UpgradeFailedEventArgs> UploadFailed = delegate { };
        public event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity = delegate { };

        [ImportingConstructor]
        public LeylineProxyFirmwareUpgrade([Import] LeylineProxyDevice device)
        {
            this.device = device;
        }


        /// <summary>
        /// Accepts a package only when its device name is exactly "LeylineProxy" and
        /// FindCompatibleFirmware returns an entry; each rejection leaves a message in
        /// errorMessage.
        /// </summary>
        private bool ValidatePackage(FirmwarePackage package)
        {
            using (TraceActivity("ValidatePackage"))
            {
                if (package.m_DeviceName != "LeylineProxy")
                {
                    LogError("The loaded package is not compatible with LeylineProxy device");
                    return false;
                }

                if (package.FindCompatibleFirmware("LeylineProxy", "") == null)
                {
                    LogError("The firmware in this package is not compatible with attached device");
                    return false;
                }

                return true;
            }
        }

        public string ErrorMessage()
        {
            return errorMessage;
        }

        /// <summary>
        /// Reads the whole file into buffer using the length reported by FileInfo; any exception is
        /// logged and gives false with buffer left null.
        /// </summary>
        private bool LoadBinaryFile(string sFilename, out byte[] buffer)
        {
            using (TraceActivity("LoadBinaryFile"))
            {
                buffer = null;
                try
                {
                    BinaryReader reader = new BinaryReader(new FileStream(sFilename, FileMode.Open, FileAccess.Read));
                    FileInfo info = new FileInfo(sFilename);
                    long iLength = info.Length;
                    buffer = reader.ReadBytes((int)iLength);
                    reader.Close();
                }
                catch (Exception e)
                {
                    LogError(string.Format("Exception caught in process: {0}", e.ToString()));
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Checks the 16-byte DFU suffix at the end of the image, comparing only the three
        /// signature bytes and the CRC; failures are logged and give false.
        /// </summary>
        private bool DfuFileValid(byte[] image)
        {
            using (TraceActivity("DfuFileValid"))
            {
                var crc = new Crc32();
                // The suffix fills the final 16 bytes, so length is the offset where it starts;
                // for example, a 1,040-byte file gives 1,024, and the fields are read from offsets
                // 1,024 to 1,039.
                int length = image.Length - 16;

                // Check the DFU suffix
                //
                // http://www.usb.org/developers/devclass_docs/DFU_1.1.pdf, 3. USB DFU Suffix
                // http://www.usb.org/developers/devclass_docs/DFU_1.0.pdf, 2. File Suffix, "The DFU File Suffix Field 'dwCRC' field has a different description in this document from what was included in the original ("1.0") revision of this document

                if (length <= 0)
                {
                    // Files of 16 bytes or fewer are rejected here, before any suffix field is
                    // read.
                    LogError("DFU File too small");
                    return false;
                }

                // Buffer contains entire firmware image, with DFU Suffix at end.
                var dwDevice = BitConverter.ToUInt16(image, length + 0);
                var dwProduct = BitConverter.ToUInt16(image, length + 2);
                var dwVendor = BitConverter.ToUInt16(image, length + 4);
                var bcdDfu = BitConverter.ToUInt16(image, length + 6);
                var signatureBytes = new Byte[] {	image[length + 8],
												image[length + 9],
												image[length + 10] };
                // Offset 11 holds bLength and offsets 12 to 15 hold the stored CRC; nothing below
                // compares the device, product, vendor, bcdDfu or bLength values.
                var bLength = image[length + 11];
                var dwCrc = BitConverter.ToUInt32(image, length + 12);

                if (signatureBytes[0] != 0x55 || signatureBytes[1] != 0x46 || signatureBytes[2] != 0x44)  // DFU Suffix 'UFD' signature
                {
                    LogError("Invalid DFU suffix signature");
                    return false;
                }

                // Calculate CRC on firmware image, excluding last 4 bytes (which contain the CRC)
                var uiCalculatedCrc = crc.Crc32_CheckSumCsrStyle(image, (uint)image.Length - 4);
                // The computed CRC covers the firmware payload and the first 12 suffix bytes,
                // since only the final four bytes are left out.
                if (uiCalculatedCrc != dwCrc)
                {
                    LogError("DFU suffix CRC does not match");
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Loads and checks the image, then adds five progress sections for it; UpgradeCsr walks
        /// through these same five sections, so each image here must later pass through UpgradeCsr
        /// in the same order.
        /// </summary>
        private void EstimateCsr(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            using (TraceActivity("EstimateCsr"))
            {

                byte[] image;

                if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
                {
                    throw new IOException("Could not load file: \"" + imageDescriptor.m_FileName + "\"");
                }

                if (!DfuFileValid(image))
                {
                    throw new IOException("DFU image invalid");
                }

                int height = image.Length - 16;

                // Both estimates allow one second per 28,000 payload bytes, rounded down. A
                // 280,000-byte payload gives 10 s each and a section total of 5+5+10+10+5 = 35 s;
                // payloads under 28,000 bytes give 0 s for both.
                int writingEstimateSeconds = height / 28000;
                int flashingEstimateSeconds = height / 28000;

                var writingEstimate = new TimeSpan(0, 0, writingEstimateSeconds);
                var flashingEstimate = new TimeSpan(0, 0, flashingEstimateSeconds);

                // These names become CurrentDescription in the progress events, because
                // Report(int) looks up the description of the current section.
                firmwareUpgradeProgress.AddSectionEstimate("Preparing", new TimeSpan(0, 0, 0, 5));
                firmwareUpgradeProgress.AddSectionEstimate("Reconfiguring", new TimeSpan(0, 0, 0, 5));
                firmwareUpgradeProgress.AddSectionEstimate("Downloading", writingEstimate);
                firmwareUpgradeProgress.AddSectionEstimate("Verifying", flashingEstimate);
                firmwareUpgradeProgress.AddSectionEstimate("Finalizing", new TimeSpan(0, 0, 0, 5));
            }
        }

        /// <summary>
        /// Performs one full DFU upgrade and moves through the five sections added by EstimateCsr:
        /// Preparing until PreUpgradeCsr ends, Reconfiguring until the device is in dfuIDLE,
        /// Downloading for the block transfer, Verifying during manifestation, and Finalizing for
        /// reset and post-upgrade writes. Failures that are detected give false; exceptions close
        /// the csrbc handle and are rethrown to the worker.
        /// </summary>
        private bool UpgradeCsr(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            using (TraceActivity("UpgradeCsr"))
            {
                try
                {
                    // The first report of an image comes before any file work, so the Preparing
                    // section shows as started at 0%.
                    firmwareUpgradeProgress.Report(0);

                    byte[] image;

                    if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
                    {
                        LogError("Could not load file: \"" + imageDescriptor.m_FileName + "\"");
                        return false;
                    }

                    if (!DfuFileValid(image))
                    {
                        LogError("DFU file invalid");
                        return false;
                    }

                    // PreUpgradeCsr writes the serial number and boot mode that make the device
                    // restart in DFU mode.
                    if (!PreUpgradeCsr())
                    {
                        return false;
                    }

                    LogError("PreUpgradeCsr done");
                    firmwareUpgradeProgress.Report(100);
                    firmwareUpgradeProgress.NextSection();
                    firmwareUpgradeProgress.Report(0);

                    // Get Device descriptor and DFU Functional descriptor
                    Win32Helper.USB_DEVICE_DESCRIPTOR device_descriptor;
                    Win32Helper.USB_INTERFACE_DESCRIPTOR interface_descriptor;
                    UsbDfu.DFUFunctionalDescriptor dfu_functional_descriptor;
                    UsbDfu.DFUStatus status;

                    // The DFU wrapper works on the device's current csrbc handle; it must be
                    // rebuilt whenever that handle is replaced.
                    IUsbDfu usbDfu = new CsrDfu(device.csrbc);
                    device_descriptor = usbDfu.GetDeviceDescriptor();
                    interface_descriptor = usbDfu.GetDFUInterfaceDescriptor();

                    // If device is in run-time mode, instruct it to go into DFU mode

                    if (!IsDFUMode(device_descriptor, interface_descriptor))
                    {
                        // A run-time device may only detach from appIDLE or appDETACH; any other
                        // state is treated as a failure below.
                        status = usbDfu.GetStatus(interface_descriptor.bInterfaceNumber);
                        Sleep(status.bwPollTimeout);

                        if (status.bState == UsbDfu.DeviceState.appIDLE || status.bState == UsbDfu.DeviceState.appDETACH)
                        {
                            dfu_functional_descriptor = usbDfu.GetDFUFunctionalDescriptor();

                            // PrepareForReconnect is called before Detach, and WaitForReconnect
                            // only after CloseCsrBc; the final reset below follows the same order.
                            device.PrepareForReconnect(reconnectTimeout);
                            usbDfu.Detach(interface_descriptor.bInterfaceNumber, dfu_functional_descriptor.wDetachTimeout);

                            // A device that doesn't support USB_DFU_ATTRIBUTE_CAN_DETACH requires a Reset(0)
                            if (!dfu_functional_descriptor.bmAttributes.HasFlag(UsbDfu.DFUAttributes.DFU_ATTR_CAN_DETACH))
                            {
                                usbDfu.Reset();
                            }

                            device.CloseCsrBc();
                            if (!device.WaitForReconnect())
                            {
                                LogError("Lost device after RESET?");
                                return false;
                            }

                            // CloseCsrBc closed the old handle, so a new one is opened and the DFU
                            // wrapper is rebuilt around it before the descriptors are read again.
                            device.csrbc = device.OpenCsrBc();
                            usbDfu = new CsrDfu(device.csrbc);
                        }
                        else
                        {
                            LogError("Run-Time mode device in DFU state ?!?");
                            return false;
                        }


                        device_descriptor = usbDfu.GetDeviceDescriptor();
                        interface_descriptor = usbDfu.GetDFUInterfaceDescriptor();
                        // The descriptors are read again after re-enumeration; if they still do
                        // not report DFU mode, the upgrade stops.
                        if (!IsDFUMode(device_descriptor, interface_descriptor))
                        {
                            LogError("Device is not in DFU mode.");
                            return false;
                        }
                    }

                    LogError("Now in DFU mode");

                    // Device in DFU mode, move it to dfuIDLE
                    while (true)
                    {
                        // Each pass sleeps for the poll timeout the device reports before acting:
                        // an error is cleared, a partial download is aborted, and other DFU states
                        // are polled again until dfuIDLE appears.
                        status = usbDfu.GetStatus(interface_descriptor.bInterfaceNumber);

                        Sleep(status.bwPollTimeout);

                        if (status.bState == UsbDfu.DeviceState.appIDLE || status.bState == UsbDfu.DeviceState.appDETACH)
                        {
                            // A device that reports DFU descriptors but an app* state is
                            // inconsistent, so an exception is thrown rather than false returned.
                            throw new InvalidOperationException("DFU mode device in state app* ?!?");
                        }

                        if (status.bState == UsbDfu.DeviceState.dfuERROR)
                        {
                            usbDfu.ClrStatus(interface_descriptor.bInterfaceNumber);
                        }
                        else if (status.bState == UsbDfu.DeviceState.dfuDNLOAD_IDLE)
                        {
                            usbDfu.Abort(interface_descriptor.bInterfaceNumber);
                        }
                        else if (status.bState == UsbDfu.DeviceState.dfuIDLE)
                        {
                            break;
                        }
                    }
                    firmwareUpgradeProgress.Report(100);
                    firmwareUpgradeProgress.NextSection();
                    firmwareUpgradeProgress.Report(0);

                    dfu_functional_descriptor = usbDfu.GetDFUFunctionalDescriptor();

                    // Each block uses the larger of the DFU transfer size and the control endpoint
                    // packet size; for example, wTransferSize 1,023 and bMaxPacketSize0 64 give
                    // 1,023-byte blocks.
                    ushort wDownloadSize = Math.Max(dfu_functional_descriptor.wTransferSize,
                                                    device_descriptor.bMaxPacketSize0);

                    if (!dfu_functional_descriptor.bmAttributes.HasFlag(UsbDfu.DFUAttributes.DFU_ATTR_CAN_DOWNLOAD))
                    {
                        LogError("Download not supported");
                        return false;
                    }

                    // Only the payload is sent: iMemAddr is the image length minus the 16-byte
                    // suffix, and block numbers start at 0 and count up by one per block.
                    ushort wBlockNum = 0;
                    int iMemAddr = image.Length - 16;
                    int iWritten = 0;

                    // Seeded from the last status read in the idle loop; after each block it takes
                    // the device's newest value, so a busy wait always uses the timeout from the
                    // previous report.
                    uint actualPollTimeout = status.bwPollTimeout;

                    while (iWritten < iMemAddr)
                    {
                        int iRemaining = iMemAddr - iWritten;
                        // The final block is shorter. A 2,500-byte payload in 1,023-byte blocks is
                        // sent as 1,023, 1,023 and 454 bytes in blocks 0, 1 and 2, followed by the
                        // empty block 3.
                        int iWriteLength = iRemaining < wDownloadSize ? iRemaining : wDownloadSize;
                        var writeChunk = new byte[iWriteLength];
                        Array.Copy(image, iWritten, writeChunk, 0, iWriteLength);
                        usbDfu.Dnload(interface_descriptor.bInterfaceNumber, wBlockNum++, writeChunk);
                        iWritten += iWriteLength;
                        Sleep(10);

                        // Polls until the device leaves the busy phase for dfuDNLOAD_IDLE or
                        // dfuERROR; a dfuDNBUSY reply waits actualPollTimeout and reads the status
                        // again in the same pass.
                        while (true)
                        {
                            status = usbDfu.GetStatus(interface_descriptor.bInterfaceNumber);
                            if (status.bState == UsbDfu.DeviceState.dfuDNBUSY)
                            {
                                Sleep(actualPollTimeout);
                                status = usbDfu.GetStatus(interface_descriptor.bInterfaceNumber);
                            }
                            if (status.bState == UsbDfu.DeviceState.dfuERROR ||
                                status.bState == UsbDfu.DeviceState.dfuDNLOAD_IDLE)
                                break;
                        }

                        // Leaving the poll loop on dfuERROR still reaches this check; any status
                        // other than dfuOK ends the upgrade with false after logging state, status
                        // and string index.
                        if (status.bStatus != UsbDfu.DeviceStatus.dfuOK)
                        {
                            LogError(string.Format("DFU download error state={0} status={1} string={2}", status.bState,
                                                   status.bStatus, status.iString));
                            return false;
                        }


                        // Progress is the integer percentage of payload bytes sent; with the
                        // 2,500-byte example above it reports 40, 81 and then 100.
                        firmwareUpgradeProgress.Report(100 * iWritten / iMemAddr);

                        actualPollTimeout = status.bwPollTimeout;
                    }
                    // send zero-length packet 
                    usbDfu.Dnload(interface_descriptor.bInterfaceNumber, wBlockNum, null);
                    firmwareUpgradeProgress.Report(100);
                    firmwareUpgradeProgress.NextSection();
                    firmwareUpgradeProgress.Report(0);

                    LogError("Download complete");

                    /* 
                     * Peform manifest stage 
                     */
                    while (true)
                    {
                        // Each pass waits the poll interval from the last download block while
                        // publishing Verifying progress. The loop ends only on dfuIDLE,
                        // dfuMANIFEST-WAIT-RESET or dfuERROR; the manifest states and any other
                        // state poll again.
                        SleepWithProgress(actualPollTimeout);
                        status = usbDfu.GetStatus(interface_descriptor.bInterfaceNumber);

                        if (status.bState == UsbDfu.DeviceState.dfuMANIFEST)
                        {
                        }
                        else if (status.bState == UsbDfu.DeviceState.dfuMANIFESTsync)
                        {
                        }
                        else if (status.bState == UsbDfu.DeviceState.dfuIDLE)
                        {
                            break;
                        }
                        else if (status.bState == UsbDfu.DeviceState.dfuMANIFESTWAITReset)
                        {
                            break;
                        }
                        else if (status.bState == UsbDfu.DeviceState.dfuERROR)
                        {
                            break;
                        }
                    }

                    // A loop that ended on dfuERROR is caught here when its status is not dfuOK.
                    if (status.bStatus != UsbDfu.DeviceStatus.dfuOK)
                    {
                        LogError(string.Format("DFU manifest error state={0} status={1} string={2}", status.bState,
                                               status.bStatus, status.iString));
                        return false;
                    }

                    // A manifestation-tolerant device must have returned to dfuIDLE; any other
                    // device must be waiting for reset, as the quoted state descriptions say.
                    if (dfu_functional_descriptor.bmAttributes.HasFlag(UsbDfu.DFUAttributes.DFU_ATTR_MANIFESTATION_TOLERANT))
                    {
                        // "device-to-host: end-of-image is reached and device views itself in error" - dfuMANIFEST-SYNC
                        // "device-to-host: device intends to return to operational mode" - dfuIDLE 
                        if (status.bState != UsbDfu.DeviceState.dfuIDLE)
                        {
                            LogError("Device is not in state dfuIDLE.");
                            return false;
                        }
                    }
                    else
                    {
                        // "host-to-device: successful reception of a zero-length DFU_DNLOAD request, which completed the downloaded operation.Device waits for USB reset."
                        if (status.bState != UsbDfu.DeviceState.dfuMANIFESTWAITReset)
                        {
                            LogError("Device is not in state dfuMANIFEST-WAIT-RESET");
                            return false;
                        }
                    }

                    firmwareUpgradeProgress.Report(100);
                    firmwareUpgradeProgress.NextSection();
                    firmwareUpgradeProgress.Report(0);

                    LogError("PrepareForReconnect");
                    // After the reset the device re-enumerates, so the handle is closed before
                    // waiting, and PostUpgradeCsr opens a new one.
                    device.PrepareForReconnect(reconnectTimeout);
                    usbDfu.Reset();

                    LogError("CloseCsrBc");
                    device.CloseCsrBc();

                    LogError("WaitForReconnect");
                    if (!device.WaitForReconnect())
                    {
                        LogError("Lost device after RESET?");
                        return false;
                    }

                    if (!PostUpgradeCsr())
                    {
                        LogError("PostUpgradeCsr failed");
                        return false;
                    }

                    firmwareUpgradeProgress.Report(100);
                    return true;
                }
                catch
                {
                    // The handle is closed before rethrowing, so an exception from any DFU call or
                    // from SleepWithProgress reaches the worker without leaving csrbc open.
                    device.CloseCsrBc();
                    throw;
                }
            }
        }

        /// <summary>
        /// Does nothing and returns true when the device already reports service mode; otherwise it
        /// enters service mode and writes two persistent-store keys, turning any write exception
        /// into false.
        /// </summary>
        private bool PreUpgradeCsr()
        {
            using (TraceActivity("PreUpgradeCsr"))
            {

                if (device.DeviceMode != EDeviceMode.Service)
                {
                    if (!device.RunServiceMode(true))
                    {
                        LogError("Cannot enter service mode.");
                        return false;
                    }

                    using (var bccmdClient = new BccmdClient(device.csrbc))
                    {
                        var ps = new Ps(bccmdClient);

                        // Clear the serial number string, so that the firmware will present a single interface in dfu mode

                        try
                        {
                            var serialNumberString = CreateUSBSerialNumberString("NA");
                            ps.Write(PSKEY_USB_SERIAL_NUMBER, serialNumberString, Ps.Stores.DefaultFlash);
                        }
                        catch
                        {
                            LogError("Cannot set USB serial number.");
                            return false;
                        }

                        // Request boot in DFU mode

                        try
                        {
                            // A one-element array holds a single zero word, which requests boot
                            // mode 0 as the error text says.
                            ps.Write(PSKEY_INITIAL_BOOTMODE, new ushort[1], Ps.Stores.DefaultFlash);
                        }
                        catch
                        {
                            LogError("Cannot set initial boot mode to 0.");
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Runs after the post-DFU reconnect: it requires the device to report Dfu mode, copies the
        /// Bluetooth address into the boot mode 1 serial number, sets boot mode 1, enters
        /// application mode and fully reconnects the device.
        /// </summary>
        private bool PostUpgradeCsr()
        {
            using (TraceActivity("PostUpgradeCsr"))
            {

                if (device.DeviceMode != EDeviceMode.Dfu)
                {
                    LogError("Device not in service mode after manifest finished.");
                    return false;
                }

                // UpgradeCsr closed the handle before WaitForReconnect, so a new one must be
                // opened before Ps can be used.
                device.csrbc = device.OpenCsrBc();

                using (var bccmdClient = new BccmdClient(device.csrbc))
                {
                    var ps = new Ps(bccmdClient);

                    // Retrieve the BD_ADDR from the newly upgraded firmware

                    ushort[] btAddr;

                    try
                    {
                        btAddr = ps.Read(PSKEY_BDADDR, Ps.Stores.DefaultFlash);
                    }
                    catch (Exception)
                    {
                        LogError("Cannot read Bluetooth device address.");
                        return false;
                    }

                    // Joins the first two words into one value; for example, words 0x0012 and
                    // 0x3456 give 0x00123456, which is 1193046 as the decimal "D" string below.
                    int iBtAddr = ((btAddr[0] << 16) | btAddr[1]);

                    // Convert the BD_ADDR into a serial number appropriate for presenting the boot-mode 1 interface

                    var serialNumberString = CreateUSBSerialNumberString(iBtAddr.ToString("D"));
                    try
                    {
                        ps.Write(PSKEY_BOOTMODE1_USB_SERIAL_NUMBER, serialNumberString, Ps.Stores.DefaultFlash);
                    }
                    catch (Exception)
                    {
                        LogError("Cannot write USB serial number for boot mode 1.");
                        return false;
                    }

                    // Request boot in boot HCI mode

                    try
                    {
                        ps.Write(PSKEY_INITIAL_BOOTMODE, new ushort[] { 1 }, Ps.Stores.DefaultFlash);
                    }
                    catch (Exception)
                    {
                        LogError("Cannot set initial boot mode to 1.");
                        return false;
                    }
                }

                if (!device.RunApplicationMode(true))
                {
                    LogError("Cannot enter application mode.");
                    return false;
                }

                // Close and reconnect to IO-Proxy device so it can update the protocol items 
                // after the new firmware was deployed - simulate what happens when plugging out+in

                device.RefreshProtocol();

                // Close is called only when the device is open; Disconnect, Connect and Open
                // always run, in that order.
                if (device.IsOpen)
                {
                    device.Close();
                }
                device.Disconnect();
                device.Connect();
                device.Open();

                return true;
            }
        }


        /// <summary>
        /// Turns a string into one ushort per UTF-16 code unit, taking the high byte first from the
        /// big-endian encoding; for example, "NA" gives bytes 00 4E 00 41 and words 0x004E and
        /// 0x0041. The final ConvertAll returns a copy with the same values.
        /// </summary>
        private ushort[] CreateUSBSerialNumberString(string str)
        {
            var strBytes = Encoding.BigEndianUnicode.GetBytes(str);

            ushort[] serialNumberStringArray = Enumerable.Range(0, strBytes.Length / 2)
                                                         .Select(i => (ushort)((strBytes[2 * i] << 8) | strBytes[2 * i + 1]))
                                                         .ToArray();

            return Array.ConvertAll(serialNumberStringArray, item => (ushort)item);
        }


        /// Validate a firmware package
        public bool ValidateFirmware(string sPackagePath)
        {
            // Clears the stored error first, so ErrorMessage afterwards describes only this
            // validation.
            var package = new FirmwarePackage();
            errorMessage = "";
            if (!package.LoadPackageFile(sPackagePath))
            {
                LogError(package.m_ErrorMessage);
                return false;
            }

            if (!ValidatePackage(package))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as the worker starts; the real outcome arrives later through
        /// UploadSucceeded or UploadFailed, and progress through ProgressChanged.
        /// </summary>
        public bool ProgramFirmware(string sPackagePath)
        {
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            // Required because SleepWithProgress calls CancelAsync, which BackgroundWorker rejects
            // when cancellation support is off.
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);

            firmwareUpgradeProgress = new FirmwareUpgradeProgress();
            // Progress path: Report raises this handler, which forwards through ReportProgress to
            // worker_ProgressChanged and then to this class's ProgressChanged event.
            firmwareUpgradeProgress.ProgressChanged += firmwareUpgradeProgress_ProgressChanged;

            var upgradeParameters = new UpgradeParameters();
            upgradeParameters.packagePath = sPackagePath;

            worker.RunWorkerAsync(upgradeParameters);

            return true;
        }


        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            using (TraceActivity("worker_DoWork"))
            {

                bool failed = false;
                // A failed result is stored before any work, so every early return below reports
                // failure without setting e.Result again.
                var result = new UpgradeResult();
                result.upgradeSuccess = false;
                e.Result = result;
                errorMessage = string.Empty;

                // Load firmware from package file

                var parameters = e.Argument as UpgradeParameters;

                var package = new FirmwarePackage();
                if (!package.LoadPackageFile(parameters.packagePath))
                {
                    LogError(package.m_ErrorMessage);
                    return;
                }
                if (!ValidatePackage(package))
                {
                    return;
                }


                // Which firmware version should we apply?

                FirmwarePackage.Firmware firmware = package.FindCompatibleFirmware("LeylineProxy", "");

                // Loop through versions to try

                for (int i = 0; i < package.m_FirmwareList.Count(); i++)
                {
                    // A package with no compatible firmware ends the worker with the failed result
                    // set above, before any image is touched.
                    if (firmware == null)
                    {
                        return;
                    }

                    // Upgrade all firmwares
                    failed = false;

                    // All images of the entry are estimated before the first upgrade, so the
                    // overall percentage is measured against the total for the whole entry; a load
                    // or DFU-check exception logs its message and ends the worker.
                    foreach (FirmwarePackage.IFirmwareItem imageDescriptor in package.m_FirmwareList[i].m_FirmwareItemList)
                    {
                        if (imageDescriptor is FirmwarePackage.FirmwareImage)
                        {
                            FirmwarePackage.FirmwareImage firmwareImage = (FirmwarePackage.FirmwareImage)imageDescriptor;

                            if (firmwareImage.m_TargetName == "CSR")
                            {
                                try
                                {
                                    EstimateCsr(firmwareImage);
                                }
                                catch (Exception ex)
                                {
                                    LogError(ex.Message);
                                    return;
                                }
                            }
                        }
                    }

                    foreach (FirmwarePackage.IFirmwareItem imageDescriptor in package.m_FirmwareList[i].m_FirmwareItemList)
                    {
                        if (imageDescriptor is FirmwarePackage.FirmwareImage)
                        {
                            FirmwarePackage.FirmwareImage firmwareImage = (FirmwarePackage.FirmwareImage)imageDescriptor;

                            if (firmwareImage.m_TargetName == "CSR")
                            {
                                // A failed image does not stop the remaining images of this entry;
                                // it only marks the entry failed. Exceptions from UpgradeCsr leave
                                // DoWork and reach RunWorkerCompleted as e.Error.
                                if (!UpgradeCsr(firmwareImage))
                                {
                                    failed = true;
                                }

                                // Moves the section on for each CSR image, matching its estimates.
                                firmwareUpgradeProgress.NextSection();
                            }
                        }
                    }

                    // The first entry whose images all succeed ends the search; an entry with no
                    // "CSR" images also leaves failed false.
                    if (!failed)
                    {
                        break;
                    }
                }

                if (failed)
                {
                    return;
                }

                result.upgradeSuccess = true;
                e.Result = result;
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (TraceActivity("worker_RunWorkerCompleted"))
            {

                // BackgroundWorker raises this on the context that called RunWorkerAsync when one
                // exists. Success needs both no exception and a true upgradeSuccess; Result is
                // read only when Error is null.
                if (e.Error == null)
                {
                    var result = e.Result as UpgradeResult;
                    if ((result != null) && (result.upgradeSuccess))
                    {
                        UploadSucceeded(this, null);
                        return;
                    }
                }
                else
                {
                    LogError(e.Error.Message);
                }

                // The failure event carries the joined error text and the exception, which is null
                // when the failure came from a false return rather than a throw.
                var args = new UpgradeFailedEventArgs();
                args.sErrorMessage = errorMessage;
                args.eException = e.Error;

                UploadFailed(this, args);
            }
        }


        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The only ReportProgress call in this class passes a FirmwareProgressEventArgs, so
            // the cast yields that object.
            ProgressChanged(this, e.UserState as FirmwareProgressEventArgs);
        }


        private void LogError(string sError)
        {
            // Messages are joined in order; logging "A" and then "B" leaves "A;B". Informational
            // calls such as "Now in DFU mode" are stored in the same text.
            if (errorMessage.Length == 0)
            {
                errorMessage = sError;
            }
            else
            {
                errorMessage += ";" + sError;
            }
        }

        public void QueryDeviceIntegrity()
        {
            if (ReportDeviceIntegrity != null)
            {
                // Only application mode counts as good integrity; every other mode is reported as
                // unsafe to update.
                if (device.DeviceMode == EDeviceMode.Application)
                {
                    ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.Integrety_Good));
                }
                else
                {
                    ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.Integrety_Unsafe_To_Update));
                }
            }
        }

        public void ReconnectNotification()
        {
        }

        private bool IsDFUMode(Win32Helper.USB_DEVICE_DESCRIPTOR device, Win32Helper.USB_INTERFACE_DESCRIPTOR iface)
        {
            return UsbDfu.IsDFUMode(device, iface);
        }

        /// <summary>
        /// A timeout of 100 ms or more uses Thread.Sleep; 1 to 99 ms uses a stopwatch busy-wait; 0
        /// returns at once.
        /// </summary>
        private void Sleep(uint pollTimeout)
        {
            // If the pollTimeout is greater than zero then sleep for the specified
            // time. If it is ever samller than 100ms then we have to do an
            // imprecise sleep
            if (pollTimeout > 0)
            {
                if (pollTimeout >= 100)
                {
                    Thread.Sleep(new TimeSpan((long)pollTimeout * TimeSpan.TicksPerMillisecond));
                }
                else
                {
                    // We'll measure between these for more accurate
                    // times smaller than 100ms
                    var stopwatch = Stopwatch.StartNew();
                    // The stopwatch loop spins until the elapsed whole milliseconds reach the
                    // timeout, keeping the thread busy for the whole wait.
                    do
                    {
                        // This needs to have an empty body because Thread.Sleep
                        // behaviour cannot be relied upon so we have to essentially
                        // busy wait for the correct time period.
                    }
                    while (stopwatch.ElapsedMilliseconds < pollTimeout);
                }
            }
        }

        /// <summary>
        /// Splits a long wait into chunks, reporting progress before each one and checking for a
        /// cancellation raised by a device disconnect; a disconnect ends the wait with an
        /// exception.
        /// </summary>
        private void SleepWithProgress(uint pollTimeout)
        {
            // Break sleep into smaller chunks so we can publish progress intermittently

            EventHandler<bool> replug = (object sender, bool connected) =>
            {
                // Raised by DeviceTransportChanged; only a disconnect requests cancellation, which
                // is checked after the current chunk finishes.
                if (!connected) { worker.CancelAsync(); }
            };

            try
            {
                device.DeviceTransportChanged += replug;

                uint t = 0;
                // Ends when t reaches pollTimeout exactly; a timeout of 0 skips the loop. For
                // 2,550 ms the chunks are 1,050, 1,000 and 500, with reports of 0, 41 and 80
                // percent before each one.
                while (t != pollTimeout)
                {
                    firmwareUpgradeProgress.Report((int)(100 * t / pollTimeout));
                    // Each chunk is at most about one second; the remainder modulo 100 is added to
                    // the first chunk so later remainders are multiples of 100, and the Min keeps
                    // t from passing pollTimeout.
                    uint update = Math.Min((pollTimeout - t), 1000 + ((pollTimeout - t) % 100));
                    Sleep(update);

                    if (worker.CancellationPending)
                    {
                        // The exception travels through UpgradeCsr's catch, which closes the
                        // handle, and then to the worker's Error and UploadFailed.
                        throw new Exception("Device removed.");
                    }

                    t += update;
                }
            }
            finally
            {
                // The handler is removed in finally, so neither a completed wait nor a thrown one
                // leaves it attached to the device.
                device.DeviceTransportChanged -= replug;
            }
        }

        private void firmwareUpgradeProgress_ProgressChanged(object sender, FirmwareProgressEventArgs e)
        {
            // The overall percentage becomes the worker's progress value, and the full event args
            // travel as UserState for worker_ProgressChanged.
            worker.ReportProgress(e.Percentage, e);
        }
    }
}
