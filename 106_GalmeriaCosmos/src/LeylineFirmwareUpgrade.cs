/*
 * Upgrades a Leyline device from a firmware package file, doing the work on a BackgroundWorker
 * thread and reporting progress and the outcome through events. ProgramFirmware queues the work.
 * The worker loads and checks the package against the board the device reports, estimates a
 * duration for each firmware item, then runs each item in package order: settings writes, MCU and
 * internal-flash writes through the bootloader, and CSR Bluetooth DFU transfers. A final integrity
 * check follows the items. Every step reports failure through LogError into one shared error
 * string and returns false, which stops the run. The shared section fields turn per-step progress
 * into an overall percentage and time remaining.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Galmeria.Cosmos
{
    [Export("Leyline", typeof(IFirmwareUpgrade))]
    partial class LeylineFirmwareUpgrade : IFirmwareUpgrade
    {

        /// <summary>
        /// Mode values returned by CsrDfuGetStatus. UpgradeCsr waits for IDLE, streams data while
        /// the device is in DOWNLOAD, and fails on ERROR or on DOWNLOAD outlasting its final wait.
        /// </summary>
        const UInt32 ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_OFF = 0x0000;
        const UInt32 ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_IDLE = 0x0001;
        const UInt32 ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_UPLOAD = 0x0002;
        const UInt32 ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD = 0x0003;
        const UInt32 ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR = 0x0004;
        const UInt32 ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_SUCCESS = 0x0005;
        const UInt32 ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_PSKEYREAD = 0x0006;
        const UInt32 ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_PSKEYWRITE = 0x0007;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler<FirmwareProgressEventArgs> ProgressChanged = delegate { };
        public event EventHandler UploadSucceeded = delegate { };
        public event EventHandler<UpgradeFailedEventArgs> UploadFailed = delegate { };
        /// <summary>
        /// Holds the accumulated error text built by LogError. It is cleared at the start of
        /// ValidateFirmware and of each background run, and read by ErrorMessage and by the
        /// completion handler.
        /// </summary>
        string m_ErrorMessage = string.Empty;
        /// <summary>
        /// Raised only by QueryDeviceIntegrity.
        /// </summary>
        public event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity = delegate { };

        private LeylineDevice m_Device;
        private LeylineProtocol m_DeviceProtocol;
        /// <summary>
        /// Assigned in the worker only after the package has loaded and passed ValidatePackage.
        /// </summary>
        private FirmwarePackage m_Package;

        /// <summary>
        /// DoWork runs on a thread-pool thread. ProgressChanged and RunWorkerCompleted are raised
        /// on the synchronization context that called RunWorkerAsync, if there is one, so
        /// subscribers to this class's events get them there.
        /// </summary>
        private System.ComponentModel.BackgroundWorker m_BackgroundUpgrader;

        /// <summary>
        /// Holds one estimated duration per progress section, in the order the items run, plus a
        /// final entry for the integrity check. It is null until the worker fills it, and
        /// ReportSectionProgress reads its Count, so progress must only be reported after that
        /// point.
        /// </summary>
        private List<TimeSpan> m_SectionTimeEstimateList;
        /// <summary>
        /// Passed out as TotalSections in every progress report. It is set to 1 by the constructor
        /// and by each run, and changed only through SetMainSectionCount.
        /// </summary>
        private int m_iProgressSectionCount;
        /// <summary>
        /// Index into m_SectionTimeEstimateList of the item now running. The worker advances it
        /// once per package item.
        /// </summary>
        private int m_iCurrentProgressSection;
        private string m_sCurrentDescription;
        /// <summary>
        /// Sum of all section estimates, used as the denominator for the overall percentage and
        /// time remaining.
        /// </summary>
        private TimeSpan m_EstimatedTotal;

        /// <summary>
        /// Size of the trailer at the end of a CSR DFU file. DfuFileValid parses this trailer, and
        /// UpgradeCsr streams only the bytes before it.
        /// </summary>
        private const int iDFU_SUFFIX_SIZE = 16;
        /// <summary>
        /// Share of the MCU section given to verification: verify progress maps onto 73..100
        /// percent of the section, after the write phase.
        /// </summary>
        private const int VERIFY_PERCENTAGE_MCU = 27;
        /// <summary>
        /// Share of the CSR section given to waiting for the device after the data is sent, mapping
        /// onto 85..100 percent.
        /// </summary>
        private const int WAIT_PERCENTAGE_CSR = 15;
        /// <summary>
        /// Seconds added to an item's estimate when it needs a different device mode from the item
        /// before it.
        /// </summary>
        private const int MCU_RECONNECT_TIME = 4;

        /// <summary>
        /// MEF builds this instance with the protocol and device parts it imports, so both
        /// references are set before any public method runs.
        /// </summary>
        [ImportingConstructor]
        public LeylineFirmwareUpgrade([Import]LeylineProtocol protocol, [Import]LeylineDevice device)
        {

            m_iProgressSectionCount = 1;

            m_iCurrentProgressSection = 0;

            m_sCurrentDescription = string.Empty;

            m_SectionTimeEstimateList = null;

            m_DeviceProtocol = protocol;
            m_Device = device;

            m_BackgroundUpgrader = new BackgroundWorker();

            // ReportProgress throws InvalidOperationException unless WorkerReportsProgress is
            // true, and ReportSectionProgress depends on it.
            m_BackgroundUpgrader.WorkerReportsProgress = true;
            m_BackgroundUpgrader.WorkerSupportsCancellation = true;

            m_BackgroundUpgrader.DoWork += new DoWorkEventHandler(BackgroundUpgrader_DoWork);
            m_BackgroundUpgrader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundUpgrader_RunWorkerCompleted);
            m_BackgroundUpgrader.ProgressChanged += new ProgressChangedEventHandler(BackgroundUpgrader_ProgressChanged);

        }

        /// <summary>
        /// Accepts the package only when its device name is "Leyline" and at least one firmware
        /// entry's hardware name equals the board string the device reports now. Board returns an
        /// empty string when the query fails, so in that case only an entry with an empty hardware
        /// name would match.
        /// </summary>
        bool ValidatePackage(FirmwarePackage package)
        {

            if (package.m_DeviceName != "Leyline")
            {
                LogError("The loaded package is not compatible with Leyline device");
                return false;
            }

            string hardwareName = this.Board;
            FirmwarePackage.Firmware hardwareAssembly = null;

            // Linear search that stops at the first entry whose hardware name matches.
            foreach (FirmwarePackage.Firmware f in package.m_FirmwareList)
            {
                if (f.m_HardwareName == hardwareName)
                {
                    hardwareAssembly = f;
                    break;
                }
            }
            
            if (hardwareAssembly == null)
            {
                LogError("The firmware in this package is not compatible with attached device");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Returns every error logged since the last reset, separated by ';', or an empty string if
        /// none.
        /// </summary>
        public string ErrorMessage()
        {
            return m_ErrorMessage;
        }

        /// <summary>
        /// Reads the whole file into memory. Any exception, such as a missing or locked file, is
        /// written to the console and turns into a false return with buffer left null. Callers log
        /// their own message on top of that.
        /// </summary>
        bool LoadBinaryFile(string sFilename, out byte[] buffer)
        {
            buffer = null;

            try
            {
                BinaryReader br = new BinaryReader(new FileStream(sFilename, FileMode.Open, FileAccess.Read));
                long lLength = new FileInfo(sFilename).Length;
                buffer = br.ReadBytes((int)lLength);
                br.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception caught in process: {0}", ex.ToString());
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Checks a CSR DFU image by its 16-byte trailer. The trailer fields are read with
        /// BitConverter in the machine's byte order, but only the stored CRC decides the result. It
        /// must equal Crc32_CheckSumCsrStyle computed over every byte except the final four, which
        /// hold the CRC itself.
        /// </summary>
        bool DfuFileValid(byte[] image)
        {
            Crc32 crc32 = new Crc32();

            int crcOffset = image.Length - iDFU_SUFFIX_SIZE;

            // Any file of 16 bytes or fewer is rejected. For example, a 16-byte file gives an
            // offset of 0, which fails here before any trailer field is read.
            if (crcOffset <= 0)
            {
                LogError("CSR DFU File too small");
                return false;
            }

            ushort dfu = BitConverter.ToUInt16(image, crcOffset + 0);
            ushort suffixLength = BitConverter.ToUInt16(image, crcOffset + 2);
            ushort version = BitConverter.ToUInt16(image, crcOffset + 4);
            ushort pid = BitConverter.ToUInt16(image, crcOffset + 6);
            byte supportedDevice0 = image[crcOffset + 8];
            byte supportedDevice1 = image[crcOffset + 9];
            byte supportedDevice2 = image[crcOffset + 10];
            byte supportedDevice3 = image[crcOffset + 11];
            uint crc = BitConverter.ToUInt32(image, crcOffset + 12);

            if (crc32.Crc32_CheckSumCsrStyle(image, (uint)image.Length - 4) != crc)
            {
                LogError("CSR DFU File CRC mismatch");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Loads and validates the CSR file so that a bad file fails the whole run before any
        /// device write, then estimates seconds as 3 + length / 3250 + 50. For example, a
        /// 325,000-byte file gives 3 + 100 + 50 = 153 s, and integer division drops any remainder.
        /// </summary>
        bool EstimateCsr(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            byte[] image = null;

            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                time = new TimeSpan(0, 0, 0);
                LogError("Could not find CSR image: \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            if (!DfuFileValid(image))
            {
                time = new TimeSpan(0, 0, 0);
                LogError("CSR DFU file invalid");
                return false;
            }

            int iBytesPerSecond = 3250;
            int iResetTime = 3;
            int iVerifyPhaseTime = 50;

            int iUploadTime = image.Length / iBytesPerSecond;

            time = new TimeSpan(0, 0, iResetTime + iUploadTime + iVerifyPhaseTime);

            return true;
        }

        /// <summary>
        /// Writes a CSR Bluetooth image over DFU in this order: service mode, load and check the
        /// file, close and reopen the DFU session, wait for IDLE, announce the download, stream the
        /// data, send a zero-length write, wait for the device to leave DOWNLOAD, then close.
        /// Section progress runs 0..85 percent for the data and 85..100 percent for the wait.
        /// </summary>
        bool UpgradeCsr(FirmwarePackage.FirmwareImage imageDescriptor)
        {

            SetSectionDescription("Writing Bluetooth Flash");
            ReportSectionProgress(0);

            if (!SwitchDevMode(LeylineProtocol.MODE_SERVICE_MODE))
            {
                return false;
            }

            byte[] image = null;

            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("Could not find CSR image: \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            if (!DfuFileValid(image))
            {
                LogError("CSR DFU file invalid");
                return false;
            }

            byte status;

            // The session is closed before it is opened. For both calls only the call result
            // counts; the returned status byte is not examined.
            if (!m_DeviceProtocol.CsrDfuClose(out status))
            {
                LogError("CsrDfuClose failed");
                return false;
            }

            if (!m_DeviceProtocol.CsrDfuOpen(out status))
            {
                LogError("CsrDfuOpen failed");
                return false;
            }

            uint mode;
            int UploadPipeSize;
            int ConfidencePart1 = 0;

            // Up to 20 polls at 500 ms, about 10 s in all, waiting for IDLE. Reaching IDLE on the
            // twentieth poll still succeeds, because the break comes before the last-attempt test.
            int iCheckNbr = 20;
            for (int i = 0; i < iCheckNbr; i++)
            {
                Thread.Sleep(500);

                if (!m_DeviceProtocol.CsrDfuGetStatus(out mode, out UploadPipeSize, out ConfidencePart1))
                {
                    LogError("CsrDfuGetStatus failed");
                    return false;
                }

                if (ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_IDLE == mode) break;

                if (i == iCheckNbr - 1)
                {
                    LogError("Can't set CSR device into DFU mode. Please reset device first");
                    return false;
                }
            }

            uint dmStatus;
            ushort systemError, newBootRecord, newBootRecordPosn, busBaudrate;
            ushort eraseAdvice, eraseExpected, flashAddress_l;

            // Announces the full file length, trailer included, and requires a dmStatus of 0
            // before any data is sent. The other returned values are not used.
            if (!m_DeviceProtocol.CsrDfuDownload(
                (uint)image.Length, out dmStatus, out systemError, out eraseAdvice,
                out eraseExpected, out newBootRecord, out newBootRecordPosn, out busBaudrate,
                out flashAddress_l))
            {
                LogError("CsrDfuDownload failed");
                return false;
            }

            if (dmStatus != 0)
            {
                LogError("Failed to enter CSR upload mode");
                return false;
            }

            // One 256-byte buffer is reused for every chunk. Only its first sz bytes are sent each
            // time.
            byte[] buffer = new byte[256];

            // limit stops the stream before the 16-byte DFU trailer.
            int pos = 0;
            int limit = image.Length - iDFU_SUFFIX_SIZE;
            uint written;

            while (true)
            {
                // Each pass waits 10 ms and then reads the device status. UploadPipeSize is how
                // much the device will take now, and a value of 0 just means polling again.
                Thread.Sleep(10);

                if (!m_DeviceProtocol.CsrDfuGetStatus(out mode, out UploadPipeSize, out ConfidencePart1))
                {
                    LogError("CsrDfuGetStatus failed");
                    break;
                }

                if (ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD != mode)
                {
                    break;
                }

                // The loop ends when all data is sent or the device leaves DOWNLOAD mode. A failed
                // status read also ends it; a failed write returns false. The zero-length write
                // below runs on every other exit.
                if (pos >= limit) break;

                if (UploadPipeSize > 0)
                {
                    // The chunk is min(pipe size, 256, bytes remaining). For example, a pipe of
                    // 300 with 100 bytes left sends 100.
                    int sz = UploadPipeSize;

                    if (sz > 256)
                    {
                        sz = 256;
                    }

                    int bytesRemaining = limit - pos;

                    if (bytesRemaining < sz)
                    {
                        sz = bytesRemaining;
                    }

                    for (int j = 0; j < sz; j++)
                    {
                        buffer[j] = (byte)image[pos + j];
                    }

                    if (!m_DeviceProtocol.CsrDfuWrite((uint)sz, buffer, out written))
                    {
                        LogError("CsrDfuWrite failed");
                        return false;
                    }

                    // pos advances by the count the device reports as written, not by sz. Any
                    // bytes it did not take are sent again on a later pass.
                    pos += (int)written;
                }

                // Reports progress only while pos is in a window such as 0..99, 1000..1099 or
                // 2000..2099, which limits how often events are raised. The value is 85 * pos /
                // file length, so 1024 of 10240 bytes gives 8.
                if (((pos / 100) % 10) == 0)
                {
                    ReportSectionProgress((85 * pos / image.Length));
                }
            }

            // A zero-length write follows the data on every path out of the loop except a failed
            // data write.
            if (!m_DeviceProtocol.CsrDfuWrite(0, buffer, out written))
            {
                LogError("CsrDfuWrite failed");
                return false;
            }
            
            SetSectionDescription("Wait for Bluetooth Reset");
            ReportSectionProgress(85);

            // 50,000 ms is the wait budget. After 10,000 ms have passed, progress is 85 + 15 *
            // 10000 / 50000 = 88.
            int expWaitTime = 50000;

            int waitTime = expWaitTime;

            // Polls every 500 ms while the device stays in DOWNLOAD mode, for at most 50 s.
            do
            {
                Thread.Sleep(500);

                waitTime -= 500;

                // Clamping keeps the progress value from going past 100 and makes the loop
                // condition end the wait.
                if (waitTime < 0) waitTime = 0;

                ReportSectionProgress((85 + (WAIT_PERCENTAGE_CSR * (expWaitTime - waitTime)) / expWaitTime));

            } while (m_DeviceProtocol.CsrDfuGetStatus(out mode, out UploadPipeSize, out ConfidencePart1) && ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD == mode && waitTime > 0);

            // The ERROR mode, or DOWNLOAD still reported when the wait ran out, is treated as
            // failure here. SUCCESS and any other mode go on to the final close.
            if (ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_SUCCESS != mode)
            {
                if (ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR == mode)
                {
                    LogError("ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR");
                    m_DeviceProtocol.CsrDfuClose(out status);
                    return false;
                }
                if (ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD == mode)
                {
                    LogError("Timed out waiting for CSR DFU transfer to complete");
                    m_DeviceProtocol.CsrDfuClose(out status);
                    return false;
                }
            }

            // A failure of the final close fails the whole CSR step, even after the device
            // reported SUCCESS.
            if (!m_DeviceProtocol.CsrDfuClose(out status))
            {
                LogError("CsrDfuClose failed");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Reads back flash page by page from StartPage and compares it with the image.
        /// FlashPageInfo gives the number of read units in a page (iFlashPageSize) and the bytes of
        /// image each unit holds (iFlashPageSpace). For each unit, the expected 256-byte block is
        /// the next image bytes padded with 0xFF, so any space past the image must read back as
        /// 0xFF. Any mismatched byte fails the check.
        /// </summary>
        private bool VerifyFlashMcu(byte[] image, uint StartPage)
        {
            uint iBytesDone = 0;
            uint iPhysicalPage = StartPage;

            while (iBytesDone < image.Length)
            {
              
                uint iFlashPageStart, iFlashPageSize, iFlashPageSpace;
                if (!m_DeviceProtocol.FlashPageInfo(iPhysicalPage, out iFlashPageStart, out iFlashPageSize, out iFlashPageSpace))
                {
                    LogError("FlashPageInfo failed");
                    return false;
                }

                uint iOffset = 0;

                while ((iBytesDone < image.Length) && (iOffset < iFlashPageSize))
                {
                    uint iBytesRemaining = (uint)image.Length - iBytesDone;

                    // Fresh 0xFF-filled expected block per unit. It holds min(bytes remaining,
                    // unit space) image bytes, so the last partial unit compares the image tail
                    // followed by 0xFF.
                    byte[] buffer = new byte[256];
                    for (int i = 0; i < buffer.Length; i++) buffer[i] = 0xff;
                    Array.Copy(image, iBytesDone, buffer, 0, (iBytesRemaining < iFlashPageSpace) ? iBytesRemaining : iFlashPageSpace);

                    byte[] Data = new byte[256];

                    byte position_status = 0;

                    if (!m_DeviceProtocol.FlashRead(iPhysicalPage, iOffset, out position_status, out Data))
                    {
                        LogError("FlashRead failed");
                        return false;
                    }

                    // A zero position status from the read counts as a failed flash read, even
                    // when the call itself succeeded.
                    if (0 == position_status)
                    {
                        LogError("Error, failed to read internal FLASH");
                        return false;
                    }

                    int iErrors = 0;

                    for (int i = 0; i < Data.Length; i++)
                    {
                        if (Data[i] != buffer[i])
                        {
                            iErrors++;
                        }
                    }

                    if (iErrors > 0)
                    {
                        LogError("Error, verify of written buffer mismatch");
                        return false;
                    }

                    iOffset++;
                    // Advances by a full unit even on the last, shorter chunk, so iBytesDone can
                    // pass the image length, and that ends both loops.
                    iBytesDone += iFlashPageSpace;
                }

                iPhysicalPage++;

                // Reports on every tenth page as 73 + 27 * done / length. For example, half the
                // image verified gives 73 + 13 = 86.
                if (iPhysicalPage % 10 == 0)
                {
                    ReportSectionProgress((int)((VERIFY_PERCENTAGE_MCU * iBytesDone) / image.Length + 100 - VERIFY_PERCENTAGE_MCU));
                }
            }
            
            return true;
        }

        /// <summary>
        /// Writes an MCU executable image. The image must have a valid header. Its board name must
        /// match the device's board up to the header's first '-', and its load address must map to
        /// the start of a physical flash page inside memory. After WriteFlashMcu and
        /// VerifyFlashMcu, the device must accept the address through BootVerifyAddress.
        /// </summary>
        bool UpgradeMcu(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!SwitchDevMode(LeylineProtocol.MODE_BOOTLOADER))
            {
                return false;
            }

            byte[] image = null;

            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            if (!ExecutableHeader.ExecutableHeaderIsValid(image))
            {
                LogError("Mcu file had invalid header: \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            ExecutableHeader.SExecutableHeader header = ExecutableHeader.ReadExecutableHeader(image);

            // Both board strings are cut at the position of the first '-' in the header's name.
            // For example, "ABC-2" and "ABC-7" both become "ABC" and match. If the header name has
            // no '-', or the device board is shorter than that position, Substring throws, and the
            // worker's catch turns this into a failed run with the exception attached.
            if (header.aBoard.Substring(0, header.aBoard.IndexOf('-')) != this.Board.Substring(0, header.aBoard.IndexOf('-')))
            {
                LogError("Board name of image and connected device does not match");
                return false;
            }

            uint PhysicalPage, StartBitIndex, EndBitIndex;
            byte InsideMemory;

            if (!m_DeviceProtocol.FlashAddressInfo(header.iAddress, out PhysicalPage, out StartBitIndex, out EndBitIndex, out InsideMemory))
            {
                LogError("FlashAddressInfo failed");
                return false;
            }

            // Non-zero start or end bit indexes mean the address is not on a page boundary.
            if ((EndBitIndex != 0) || (StartBitIndex != 0))
            {
                LogError("MCU image should start at a page boundary");
                return false;
            }

            if (InsideMemory == 0)
            {
                LogError("MCU image is not destined within physical FLASH");
                return false;
            }

            SetSectionDescription("Writing Controller Flash");
            ReportSectionProgress(0);

            if (!WriteFlashMcu(image, PhysicalPage))
            {
                return false;
            }

            SetSectionDescription("Verifying Controller Flash");

            if (!VerifyFlashMcu(image, PhysicalPage))
            {
                return false;
            }

            // InsideMemory is reused here to hold the boot-verify result, and zero means failure.
            if (!m_DeviceProtocol.BootVerifyAddress(header.iAddress, out InsideMemory))
            {
                LogError("BootVerifyAddress failed");
                return false;
            }

            if (InsideMemory == 0)
            {
                LogError("BootVerifyAddress status failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Estimates seconds from file size only, without checking the header: length / 8100 +
        /// length / 21000. For example, 162,000 bytes gives 20 + 7 = 27 s.
        /// </summary>
        bool EstimateMcu(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            byte[] image = null;

            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                time = new TimeSpan(0, 0, 0);
                LogError("File not found: " + imageDescriptor.m_FileName);
                return false;
            }

            int iAppLength = image.Length;
            int iMsecondWriting = iAppLength / 8100;
            int iMsecondChecking = iAppLength / 21000;

            time = new TimeSpan(0, 0, iMsecondWriting + iMsecondChecking);

            return true;
        }
        
        /// <summary>
        /// Asks the device object to enter the requested mode and returns its success flag, held in
        /// use_retry. On failure the mode-specific text and the device's debug string are logged
        /// together. A mode value outside the three cases is logged and returns false without
        /// contacting the device.
        /// </summary>
        private bool SwitchDevMode(byte mode)
        {
            string debug = "";
            string LogText = "";

            bool use_retry = false;

            switch (mode)
            {
                case LeylineProtocol.MODE_APPLICATION_MODE:
                    LogText = "Failed to enter application mode";
                    use_retry = m_Device.RunApplicationMode(out debug);
                    break;
                case LeylineProtocol.MODE_BOOTLOADER:
                    LogText = "Failed to enter bootloader mode";
                    use_retry = m_Device.RunBootloaderMode(out debug);
                    break;
                case LeylineProtocol.MODE_SERVICE_MODE:
                    LogText = "Failed to enter service mode";
                    use_retry = m_Device.RunServiceMode(out debug);
                    break;
                default:
                    LogError(String.Format("Unknown device mode {0}", mode));
                    return false;
            }

            if (!use_retry)
            {
                LogError(LogText + ". " + debug);
            }

            return use_retry;
        }

        // Attempt to write an image to a region of device hardware internal flash
        bool UpgradeInternalFlash(FirmwarePackage.FirmwareImage imageDescriptor)
        {

            // A "ROOT" image is written from service mode, and only to a device whose reported
            // name is "Rootkit". Every other type is written from bootloader mode. Unlike
            // UpgradeMcu, the target address comes from the package descriptor, and the file has
            // no header or board check.
            if (imageDescriptor.m_TypeName == "ROOT")
            {
                if (!SwitchDevMode(LeylineProtocol.MODE_SERVICE_MODE))
                {
                    return false;
                }

                if (this.Name != "Rootkit")
                {
                    LogError("Not a rootkit image");
                    return false;
                }
            }
            else
            {
                if (!SwitchDevMode(LeylineProtocol.MODE_BOOTLOADER))
                {
                    return false;
                }
            }

            byte[] image = null;
            
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            uint PhysicalPage, StartBitIndex, EndBitIndex;
            byte InsideMemory;

            if (!m_DeviceProtocol.FlashAddressInfo(imageDescriptor.m_Address, out PhysicalPage, out StartBitIndex, out EndBitIndex, out InsideMemory))
            {
                LogError("FlashAddressInfo failed");
                return false;
            }

            if ((EndBitIndex != 0) || (StartBitIndex != 0))
            {
                LogError("MCU image should start at a page boundary");
                return false;
            }

            if (InsideMemory == 0)
            {
                LogError("MCU image is not destined within physical FLASH");
                return false;
            }

            SetSectionDescription("Writing Controller Flash");
            ReportSectionProgress(0);

            if (!WriteFlashMcu(image, PhysicalPage))
            {
                return false;
            }

            SetSectionDescription("Verifying Controller Flash");
            
            if (!VerifyFlashMcu(image, PhysicalPage))
            {
                return false;
            }

            // After a "ROOT" image has been written and verified, the device is switched to
            // bootloader mode, and a failure there fails the step.
            if (imageDescriptor.m_TypeName == "ROOT")
            {
                if (!SwitchDevMode(LeylineProtocol.MODE_BOOTLOADER))
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Queries the board name from the device and returns an empty string if the query fails.
        /// The text is cut at the first NUL only when that NUL is past index 0, so a buffer that
        /// starts with NUL is returned whole.
        /// </summary>
        private string Board
        {
            get
            {
                char[] board;
                if (!m_DeviceProtocol.InfoBoard(out board)) return "";

                string sBoard = new string(board);
                int index = sBoard.IndexOf('\0');
                if (index > 0)
                    sBoard = sBoard.Remove(index);

                return sBoard;
            }
        }

        /// <summary>
        /// Same rules as Board, applied to the device name. UpgradeInternalFlash compares it with
        /// "Rootkit".
        /// </summary>
        private string Name
        {
            get
            {
                char[] name;
                if (!m_DeviceProtocol.InfoName(out name)) return "";

                string sName = new string(name);
                int index = sName.IndexOf('\0');
                if (index > 0)
                    sName = sName.Remove(index);

                return sName;
            }
        }
        
        /// <summary>
        /// Resets the device and waits for it to come back. PrepareForReconnect is called with 10 *
        /// 1000 before the reset command is sent. The step fails if the reset call fails, if it
        /// returns status 0, or if the reconnect wait fails.
        /// </summary>
        bool Reboot()
        {
            m_Device.PrepareForReconnect(10 * 1000);

            byte status;
            if (!m_DeviceProtocol.BootReset(out status))
            {
                LogError("BootReset failed");
                return false;
            }
            if (status == 0)
            {
                LogError("BootReset status failed");
                return false;
            }

            if (!m_Device.WaitForReconnect())
            {
                LogError("WaitForReconnect failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Final section of every run. It reboots the device, then requires the boot flags' current
        /// index to equal the index from InfoVersion. When that index is 1, the application
        /// integrity check (arguments 20 * 1000 and 500) decides the result and any problems it
        /// returns are logged. Any other index passes once the indexes match.
        /// </summary>
        bool CheckDeviceIntegrity()
        {
            SetSectionDescription("Verifying Integrity");
            ReportSectionProgress(0);

            Reboot();

            uint curIndex = 0;
            uint[] bootFlags = null;
            byte status, commandStatus;

            if (!m_DeviceProtocol.BootReadBootFlags(out curIndex, out bootFlags, out status, out commandStatus))
            {
                LogError("BootReadBootFlags failed");
                return false;
            }

            if (commandStatus == 0)
            {
                LogError("BootReadBootFlags status failed");
                return false;
            }

            byte curdevIndex, devApplication, devProtocol, devOption;
            if (!m_DeviceProtocol.InfoVersion(out curdevIndex, out devApplication, out devProtocol, out devOption))
            {
                LogError("InfoVersion failed");
                return false;
            }

            if (curIndex != curdevIndex)
            {
                LogError("Boot to index failed");
                return false;
            }

            if (curdevIndex == 1)
            {
                string things_wrong;
                bool answer = m_Device.CheckApplicationIntegrity(20 * 1000, 500, out things_wrong);
                if (!answer)
                {
                    LogError(things_wrong);
                }

                ReportSectionProgress(100);
                return answer;
            }

            ReportSectionProgress(100);

            return true;
        }

        /// <summary>
        /// Writes a settings file to the device in service mode, one target at a time: open its
        /// interface, write its collections, close it. A failed protocol call aborts at once with
        /// false. A non-OK status on open or on a write is logged, and the method then returns
        /// false after finishing the remaining targets, because writeError holds true for success.
        /// </summary>
        bool WriteSettings(SettingsFile settingsFile)
        {
            if (!SwitchDevMode(LeylineProtocol.MODE_SERVICE_MODE))
            {
                return false;
            }

            bool writeError = true;

            foreach (KeyValuePair<byte, SettingsFile.CTargetInstance> targetInstanceKVP in settingsFile.m_TargetInstanceList)
            {
                SettingsFile.CTargetInstance targetInstance = targetInstanceKVP.Value;

                byte status;

                if (!m_DeviceProtocol.SettingsInterfaceOpen(targetInstance.m_iKey, out status))
                {
                    LogError("Could not open settings interface to target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey]);
                    return false;
                }

                // When the open status is not OK, the target's collections are skipped but its
                // interface is still closed below.
                if (status != LeylineProtocol.SLAVEPROTOCOLSTATUS_OK)
                {
                    LogError("Could not open settings interface to target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey] + " - status: failed");
                    writeError = false;
                }
                else
                {
                    foreach (KeyValuePair<byte, SettingsFile.CCollectionInstance> collectionInstanceKVP in targetInstance.m_CollectionList)
                    {
                        SettingsFile.CCollectionInstance collectionInstance = collectionInstanceKVP.Value;
                        List<UInt16> lsCollectionList = new List<UInt16>();

                        // First pass: only the first setting with a condition triggers the device
                        // query, and the loop breaks after it either way. lsCollectionList gets
                        // the keys, taken from the highest key down, whose defined sizes add up to
                        // the gap between the defined collection size and the size the device
                        // reports.
                        foreach (var instanceKVP in collectionInstance.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance instance = instanceKVP.Value;

                            if (instance.m_eCondition != SettingsFile.CSettingItem.ECondition.None)
                            {
                                uint bCurrentCollectionSize;

                                if (!m_DeviceProtocol.SettingsInterfaceReadCollectionSize(instance.m_iTarget, instance.m_iCollection, out bCurrentCollectionSize, out status))
                                {
                                    LogError("Could not read collection size from target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey]);
                                    return false;
                                }

                                if (status != LeylineProtocol.SLAVEPROTOCOLSTATUS_OK)
                                {
                                    LogError("Could not read collection size from target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey] + " - Protocol status failed");
                                    m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status);
                                    return false;
                                }

                                SettingsDefinitionFile.CSettingsDefinitionCollection definedCollection = settingsFile.m_SettingsDefinition.GetCollection(instance.m_iTarget, instance.m_iCollection);

                                if (definedCollection == null)
                                {
                                    LogError("Undefined collection referenced in target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey]);
                                    return false;
                                }

                                // For example, with defined sizes {1:2, 2:4, 3:4} (total 10) and a
                                // device size of 6, the gap is 4. Key 3 alone sums to 4, so the
                                // list is {3}. With a device size of 7 the gap is 3, key 3 gives
                                // 4, which is not equal to 3, and the method fails.
                                int lostSettingsPerCollection = (int)(definedCollection.GetSize() - bCurrentCollectionSize);

                                // A gap of zero or less leaves the list empty. A device size
                                // larger than the definition also lands here.
                                if (lostSettingsPerCollection <= 0)
                                {
                                    break;
                                }

                                SortedList<ushort, SettingsDefinitionFile.SettingDefinition> currentSettingsList = definedCollection.GetSortedSettingsList();
                                uint iCurrentSum = 0;

                                foreach (KeyValuePair<ushort, SettingsDefinitionFile.SettingDefinition> definedSetting in currentSettingsList.Reverse())
                                {
                                    iCurrentSum += definedSetting.Value.GetSize();
                                    lsCollectionList.Add(definedSetting.Key);

                                    if (iCurrentSum >= lostSettingsPerCollection)
                                    {
                                        break;
                                    }
                                }

                                if (iCurrentSum != lostSettingsPerCollection)
                                {
                                    LogError("Unable to estimate if settings are initialized in Target-collection with keys '" +
                                        targetInstance.m_iKey + " - " + collectionInstance.m_iKey + " '");
                                    m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status);
                                    return false;
                                }

                                break;
                            }

                        }

                        // Second pass: settings without a condition are always written.
                        // OnlyInitIfSet settings are written only if their key is in
                        // lsCollectionList, and OnlyInitIfNotSet settings only if it is not.
                        foreach (var instanceKVP in collectionInstance.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance instance = instanceKVP.Value;

                            bool bShouldInitSetting = true;
                            if (SettingsFile.CSettingItem.ECondition.None != instance.m_eCondition)
                            {
                                bShouldInitSetting = (lsCollectionList.Contains(instance.m_iKey) && SettingsFile.CSettingItem.ECondition.OnlyInitIfSet == instance.m_eCondition) ||
                                    (!lsCollectionList.Contains(instance.m_iKey) && SettingsFile.CSettingItem.ECondition.OnlyInitIfNotSet == instance.m_eCondition);
                            }

                            if ( bShouldInitSetting )
                            {
                                // One value goes through SettingsInterfaceWrite as an int. Any
                                // other count goes through the array write starting at element 0
                                // with the full array length.
                                if (instance.m_aValues.Length == 1)
                                {
                                    int value = (int)instance.m_aValues[0];

                                    if (!m_DeviceProtocol.SettingsInterfaceWrite(instance.m_iTarget, instance.m_iCollection, instance.m_iKey, value, out status))
                                    {
                                        LogError("Could not write settings to target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey]);
                                        return false;
                                    }

                                    if (status != LeylineProtocol.SLAVEPROTOCOLSTATUS_OK)
                                    {
                                        LogError("Could not write settings to target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey] + " - Protocol status failed");
                                        writeError = false;
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (!m_DeviceProtocol.SettingsInterfaceWriteArray(instance.m_iTarget, instance.m_iCollection, instance.m_iKey, 0, (ushort)instance.m_aValues.Length, instance.m_aValues, out status))
                                    {
                                        LogError("Could not write settings to target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey]);
                                        return false;
                                    }

                                    if (status != LeylineProtocol.SLAVEPROTOCOLSTATUS_OK)
                                    {
                                        LogError("Could not write settings to target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey] + " - Protocol status failed");
                                        writeError = false;
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }

                // A failed close aborts the whole write, so later targets are not processed.
                if (!m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status))
                {
                    LogError("Could not close settings interface to target " + settingsFile.m_SettingInstanceList[targetInstance.m_iKey]);
                    return false;
                }
            }

            return writeError;
        }

        /// <summary>
        /// Runs synchronously and only checks the package against the attached device, without
        /// writing anything. The error string is cleared first, so ErrorMessage afterwards
        /// describes only this call.
        /// </summary>
        public bool ValidateFirmware(string sPackagePath)
        {
            FirmwarePackage package = new FirmwarePackage();

            m_ErrorMessage = string.Empty;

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
        /// Returns true once the work is queued, not when it finishes. The outcome arrives later
        /// through UploadSucceeded or UploadFailed. RunWorkerAsync throws InvalidOperationException
        /// if a previous run is still busy.
        /// </summary>
        public bool ProgramFirmware(string sPackagePath)
        {

            UpgradeParameters parameters = new UpgradeParameters();

            parameters.sPackagePath = sPackagePath;

            m_BackgroundUpgrader.RunWorkerAsync(parameters);
            
            return true;
        }

        /// <summary>
        /// Loads the settings definition named by the package item, or
        /// "SettingsDefinitionLeyline.xml" if the name is empty. The definition must be for
        /// "Leyline". The settings file is then parsed against it. Definition errors are joined
        /// with spaces before logging, and nothing is logged when the load fails with an empty
        /// error list.
        /// </summary>
        bool LoadSetting(FirmwarePackage.FirmwareSettings firmwareSettings, out SettingsFile settings)
        {

            settings = null;

            string settingsDefinitionFile = firmwareSettings.m_DefinitionName;

            if (settingsDefinitionFile == string.Empty)
            {
                settingsDefinitionFile = @"SettingsDefinitionLeyline.xml";
            }

            SettingsDefinitionFile definitionFile = new SettingsDefinitionFile();

            if (!definitionFile.LoadSettingsDefFile(settingsDefinitionFile))
            {
                if (definitionFile.GetErrorList().Count != 0)
                {
                    string sErrors = string.Empty;
                    foreach (string sErr in definitionFile.GetErrorList())
                    {
                        sErrors = sErrors + sErr + " ";
                    }

                    LogError(sErrors);
                }

                return false;
            }

            if (definitionFile.GetDevice() != "Leyline")
            {
                LogError("Settings definition file was not intended for this device");
                return false;
            }

            settings = new SettingsFile();

            if (!settings.Load(firmwareSettings.m_FileName, definitionFile))
            {
                LogError(settings.m_ErrorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Carries the package path from ProgramFirmware to DoWork through e.Argument.
        /// </summary>
        class UpgradeParameters
        {
            public string sPackagePath;
        }

        /// <summary>
        /// Passed back through e.Result. bUpgradeSuccess stays false unless every step passes, and
        /// eException is set only when DoWork catches an exception.
        /// </summary>
        class UpgradeResult
        {
            public bool bUpgradeSuccess;
            public Exception eException;
        }

        /// <summary>
        /// Runs the whole upgrade on the worker thread. e.Result is set before any work, so every
        /// early return reaches RunWorkerCompleted as a failure. All exceptions are caught here
        /// instead of escaping to the worker: an uncaught exception would set e.Error, and reading
        /// e.Result in the completion handler would then throw.
        /// </summary>
        void BackgroundUpgrader_DoWork(object sender, DoWorkEventArgs e)
        {
            UpgradeResult result = new UpgradeResult();
            result.bUpgradeSuccess = false;
            e.Result = result;

            try
            {
                m_ErrorMessage = string.Empty;
                m_iProgressSectionCount = 1;
                m_iCurrentProgressSection = 0;
                m_EstimatedTotal = new TimeSpan(0, 0, 0);

                UpgradeParameters parameters = e.Argument as UpgradeParameters;

                FirmwarePackage package = new FirmwarePackage();

                if (!package.LoadPackageFile(parameters.sPackagePath))
                {
                    LogError(package.m_ErrorMessage);
                    return;
                }

                if (!ValidatePackage(package))
                {
                    return;
                }

                m_Package = package;

                // No message is logged when no compatible firmware is found, so the failure report
                // may carry an empty error string.
                FirmwarePackage.Firmware firmware = m_Package.FindCompatibleFirmware("Leyline", Board);

                if (firmware == null)
                {
                    return;
                }

                TimeSpan timeEstimate = new TimeSpan(0, 0, 0);

                // Estimation pass: loads every settings file and every MCU, IFLASH and CSR image
                // before anything is written to the device, so a missing or invalid file stops the
                // run early. It records one estimate per such item.
                m_SectionTimeEstimateList = new List<TimeSpan>();

                // Starts as "Service", so a leading settings or CSR item gets no reconnect time
                // while a leading MCU or IFLASH item gets 4 s. For example, settings, MCU, then
                // CSR gives 1 s, MCU + 4 s, CSR + 4 s, plus the final 5 s.
                string lastTarget = "Service";

                foreach (FirmwarePackage.IFirmwareItem item in firmware.m_FirmwareItemList)
                {
                    if (item is FirmwarePackage.FirmwareSettings)
                    {
                        FirmwarePackage.FirmwareSettings setting = (FirmwarePackage.FirmwareSettings)item;

                        SettingsFile settings = null;
                        if (!LoadSetting(setting, out settings))
                        {
                            return;
                        }

                        TimeSpan t = new TimeSpan(0, 0, 1);

                        if (lastTarget != "Service")
                        {
                            t = t.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                        }

                        lastTarget = "Service";

                        timeEstimate += t;
                        m_SectionTimeEstimateList.Add(t);
                    }
                    if (item is FirmwarePackage.FirmwareImage)
                    {
                        FirmwarePackage.FirmwareImage image = (FirmwarePackage.FirmwareImage)item;

                        if ((image.m_TargetName == "MCU") || (image.m_TargetName == "IFLASH"))
                        {
                            TimeSpan t;

                            if (!EstimateMcu(image, out t))
                            {
                                return;
                            }

                            if (lastTarget != "Bootloader")
                            {
                                t = t.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            }

                            lastTarget = "Bootloader";

                            timeEstimate += t;
                            m_SectionTimeEstimateList.Add(t);
                        }

                        if (image.m_TargetName == "CSR")
                        {
                            TimeSpan t;

                            if (!EstimateCsr(image, out t))
                            {
                                return;
                            }

                            if (lastTarget != "Service")
                            {
                                t = t.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            }

                            lastTarget = "Service";
                            timeEstimate += t;
                            m_SectionTimeEstimateList.Add(t);
                        }
                    }
                }

              
                {
                    // The 5-second entry is the integrity-check section. Its index equals the
                    // number of items, which is the section index once the execution loop has
                    // finished.
                    TimeSpan t = new TimeSpan(0, 0, 5);
                    timeEstimate += t;
                    m_SectionTimeEstimateList.Add(t);
                    m_EstimatedTotal = timeEstimate;

                    m_sCurrentDescription = string.Empty;

                    foreach (FirmwarePackage.IFirmwareItem item in firmware.m_FirmwareItemList)
                    {
                        // Resets section progress to 0 at the start of each item, before the item
                        // sets its description.
                        ReportSectionProgress(0);

                        if (item is FirmwarePackage.FirmwareSettings)
                        {
                            FirmwarePackage.FirmwareSettings setting = (FirmwarePackage.FirmwareSettings)item;

                            SettingsFile settings = null;
                            if (!LoadSetting(setting, out settings))
                            {
                                return;
                            }

                            SetSectionDescription("Writing settings");
                            ReportSectionProgress(0);                          
                            if (!WriteSettings(settings))
                                return;

                        }
                        else if (item is FirmwarePackage.FirmwareImage)
                        {

                            FirmwarePackage.FirmwareImage image = (FirmwarePackage.FirmwareImage)item;

                            if (image.m_TargetName == "MCU")
                            {
                                if (!UpgradeMcu(image))
                                {
                                    return;
                                }
                            }

                            if (image.m_TargetName == "CSR")
                            {
                                if (!UpgradeCsr(image))
                                {
                                    return;
                                }
                            }

                            if (image.m_TargetName == "IFLASH")
                            {
                                if (!UpgradeInternalFlash(image))
                                {
                                    return;
                                }
                            }

                            // Only image items report 100 percent for their section on completion.
                            ReportSectionProgress(100);
                        }
                      
                        // Advances the section after every item, whatever its type, so the next
                        // report draws on the next estimate.
                        m_iCurrentProgressSection++;
                    }

                    // always verify device integrity
                    if (!CheckDeviceIntegrity()) return;

                    result.bUpgradeSuccess = true;
                    e.Result = result;
                }
            }
            catch (Exception ex)
            {
                result.eException = ex;
            }
        }
        
        void BackgroundUpgrader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the context that started the worker. UploadSucceeded is raised with a null
            // sender and null arguments. A failure passes the accumulated error text together with
            // any caught exception.
            UpgradeResult result = e.Result as UpgradeResult;

            if (result.bUpgradeSuccess)
            {
                UploadSucceeded(null, null);
            }
            else
            {
                UpgradeFailedEventArgs args = new UpgradeFailedEventArgs();
                args.sErrorMessage = m_ErrorMessage;
                args.eException = result.eException;
                UploadFailed(this, args);
            }
        }
        
        /// <summary>
        /// Forwards the args built by ReportSectionProgress, which travel in UserState.
        /// </summary>
        void BackgroundUpgrader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressChanged(this, e.UserState as FirmwareProgressEventArgs);
        }
        
        /// <summary>
        /// Overall progress is the sum of the finished sections' estimates plus the current
        /// section's estimate scaled by its percentage, divided by the total. For example,
        /// estimates [10 s, 30 s, 5 s] with section 1 at 50 percent give 10 + 15 = 25 of 45 s,
        /// which is 55 percent with 20 s remaining.
        /// </summary>
        void ReportSectionProgress(int currentSectionProgress)
        {
            FirmwareProgressEventArgs args = new FirmwareProgressEventArgs();

            if (m_SectionTimeEstimateList.Count > 0)
            {
                //  Make sure there is not an overflow in accessing an array out of bounds issues and make sure that the progress made sense
                if (m_iCurrentProgressSection < m_SectionTimeEstimateList.Count)
                {
                    TimeSpan doneTime = new TimeSpan(0);
                    for (int i = 0; i < m_iCurrentProgressSection; i++)
                    {
                        doneTime += m_SectionTimeEstimateList[i];
                    }

                    doneTime += new TimeSpan(m_SectionTimeEstimateList[m_iCurrentProgressSection].Ticks * currentSectionProgress / 100);

                    // A zero total would divide by zero, so it is reported as complete.
                    if (m_EstimatedTotal.Ticks == 0)
                    {
                        args.Percentage = 100;
                        args.TimeRemaining = new TimeSpan(0);
                    }
                    else
                    {
                        args.Percentage = (int)(100 * doneTime.Ticks / m_EstimatedTotal.Ticks);
                        args.TimeRemaining = new TimeSpan(m_EstimatedTotal.Ticks - doneTime.Ticks);
                    }
                  
                }
                else
                {
                    args.Percentage = 100;
                    args.TimeRemaining = new TimeSpan(0);
                }
            }
            else
            {
                args.Percentage = 100;
                args.TimeRemaining = new TimeSpan(0);
            }

            args.CurrentSectionPercentage = currentSectionProgress;
            // The section number is one-based for display.
            args.CurrentSection = m_iCurrentProgressSection + 1;
            args.TotalSections = m_iProgressSectionCount;
            args.CurrentDescription = m_sCurrentDescription;

            // Called on the worker thread. BackgroundWorker posts the report to the handler on the
            // starting context.
            m_BackgroundUpgrader.ReportProgress(args.Percentage, args);
        }
        
        /// <summary>
        /// The description is attached to every later progress report until it is replaced.
        /// </summary>
        void SetSectionDescription(string sDescription)
        {
            m_sCurrentDescription = sDescription;
        }
        
        /// <summary>
        /// Defines how many measurable/physical sections will pass
        /// eg. Write, Reboot, Write = 3
        /// </summary>
        /// <param name="iSections">Number of steps/sections</param>
        void SetMainSectionCount(int iSections)
        {
            m_iProgressSectionCount = iSections;
        }

        /// <summary>
        /// The first error is stored as is, and later ones are appended after ';', giving for
        /// example "A;B".
        /// </summary>
        void LogError(string sError)
        {
            if (m_ErrorMessage.Length == 0)
            {
                m_ErrorMessage = sError;
            }
            else
            {
                m_ErrorMessage = m_ErrorMessage + ";" + sError;
            }
        }

        /// <summary>
        /// Reports RebootedInWrongMode when the version query fails or the current index is
        /// anything but 0, and Pass otherwise.
        /// </summary>
        public void QueryDeviceIntegrity()
        {
            byte curIndex, devApplication, devProtocol, devOption;
            if ((false == m_DeviceProtocol.InfoVersion(out curIndex, out devApplication, out devProtocol, out devOption)) ||
                (curIndex != 0))
            {
                ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.RebootedInWrongMode));
            }
            else
            {
                ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.Pass));
            }
        }

        /// <summary>
        /// Has an empty body, so calling it has no effect.
        /// </summary>
        public void ReconnectNotification()
        {
        }
    }
}
