/*
 * Runs a firmware upgrade of the attached device from a package file on a BackgroundWorker, and
 * reports progress, success or failure through events. ProgramFirmware hands the package path to
 * BackgroundUpgrader_DoWork. DoWork loads and checks the package and picks the firmware whose
 * hardware name matches the board the device reports. It then estimates a time for each firmware
 * item, runs the items in package order (settings, DSP, MCU, CSR or IFLASH images), switching the
 * device between its modes as each needs, and ends with a reboot and integrity check. Every step
 * records failures through LogError into m_ErrorMessage, which the completion handler passes to
 * UploadFailed. ReportSectionProgress turns each step's 0-100 progress into an overall percentage
 * and time remaining, using the per-section estimates built in DoWork.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Galmeria.Cosmos
{
    [Export("Orbis", typeof(IFirmwareUpgrade))]
    partial class OrbisFirmwareUpgrade : IFirmwareUpgrade
    {
        #region Constants
        /// <summary>
        /// Status codes returned by CsrDfuGetStatus. UpgradeCsr compares only IDLE, DOWNLOAD, ERROR
        /// and SUCCESS; it waits for IDLE before streaming, streams while DOWNLOAD holds, and
        /// decides the outcome from ERROR or SUCCESS.
        /// </summary>
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_OFF = 0x00000000;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_IDLE = 0x00000001;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_UPLOAD = 0x00000002;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD = 0x00000003;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR = 0x00000004;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_SUCCESS = 0x00000005;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_PSKEYREAD = 0x00000006;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_PSKEYWRITE = 0x00000007;
        /// <summary>
        /// Mode byte returned by InfoVersion. Only the APPLICATION value is compared:
        /// CheckDeviceIntegrity uses it to gate the application check, and QueryDeviceIntegrity
        /// uses it to decide whether a check can run at all.
        /// </summary>
        private const byte ENAUTILUSOUTPUT_INFO_VERSION_MODE_LOADER = 0x00;
        private const byte ENAUTILUSOUTPUT_INFO_VERSION_MODE_APPLICATION = 0x01;
        private const byte ENAUTILUSOUTPUT_INFO_VERSION_MODE_SERVICE = 0x02;

        /// <summary>
        /// Progress shares within one section's 0-100 range. DSP writing reports up to 90 and DSP
        /// verifying fills the last 10. VERIFY_PERCENTAGE_DSP also serves as the modulus that thins
        /// CSR progress reports.
        /// </summary>
        private const int VERIFY_PERCENTAGE_DSP = 10;
        private const int VERIFY_PERCENTAGE_MCU = 27;
        /// <summary>
        /// CSR writing reports up to 85, and the wait for the transfer to finish adds up to these
        /// 15 points, so that phase spans 85 to 100.
        /// </summary>
        private const int WAIT_PERCENTAGE_CSR = 15;

        /// <summary>
        /// Seconds added to an item's estimate when it needs a different device mode (Service or
        /// Bootloader) from the item before it.
        /// </summary>
        private const int MCU_RECONNECT_TIME = 4;
        /// <summary>
        /// Length of the suffix at the end of a CSR DFU file. DfuFileValid reads its fields, and
        /// UpgradeCsr leaves it out of the bytes it streams.
        /// </summary>
        const int iDFU_SUFFIX_SIZE = 16;
        #endregion // Constants

        #region Member variables
        /// <summary>
        /// Device wrapper that switches modes (service, bootloader, image), handles reconnects and
        /// runs the application integrity check.
        /// </summary>
        private OrbisDevice m_Device;
        /// <summary>
        /// Command channel used for every device query and every flash, DFU and settings operation.
        /// </summary>
        private OrbisProtocol m_DeviceProtocol;
        /// <summary>
        /// Package loaded by the current upgrade run. It is set only after the package has loaded
        /// and passed ValidatePackage.
        /// </summary>
        private FirmwarePackage m_Package;
        /// <summary>
        /// Accumulated error text. LogError appends to it, ValidateFirmware and each upgrade run
        /// clear it, and the completion handler passes it to UploadFailed.
        /// </summary>
        private string m_ErrorMessage = string.Empty;
        /// <summary>
        /// Runs DoWork off the caller's thread. The handlers are wired once, in the constructor.
        /// </summary>
        private BackgroundWorker m_BackgroundUpgrader;
        /// <summary>
        /// One estimated duration per firmware item with a recognised target, plus a final 5-second
        /// entry for the integrity check. It stays null until DoWork builds it, and
        /// ReportSectionProgress reads it, so no step may report progress before the estimation
        /// pass has run.
        /// </summary>
        private System.Collections.Generic.List<System.TimeSpan> m_SectionTimeEstimateList;


        /// <summary>
        /// Value reported as TotalSections. The constructor and DoWork set it to 1, and only
        /// SetMainSectionCount changes it.
        /// </summary>
        private int m_iProgressSectionCount;
        /// <summary>
        /// Index into m_SectionTimeEstimateList of the item being worked on. DoWork increments it
        /// after each firmware item, and progress reports show it plus one.
        /// </summary>
        private int m_iCurrentProgressSection;
        /// <summary>
        /// Text copied into every progress report until SetSectionDescription replaces it.
        /// </summary>
        private string m_sCurrentDescription;
        /// <summary>
        /// Sum of all section estimates. ReportSectionProgress divides by it, and treats a zero
        /// total as 100 percent.
        /// </summary>
        private System.TimeSpan m_EstimatedTotal;
        #endregion // Member variables

        #region Constructor
        /// <summary>
        /// The composition container builds this instance with the protocol and device it supplies.
        /// The class is exported under the contract name "Orbis" as an IFirmwareUpgrade.
        /// </summary>
        [ImportingConstructor]
        public OrbisFirmwareUpgrade([Import] OrbisProtocol protocol, [Import] OrbisDevice device)
        {
            m_iProgressSectionCount = 1;
            m_iCurrentProgressSection = 0;
            m_sCurrentDescription = string.Empty;
            m_SectionTimeEstimateList = null;

            m_DeviceProtocol = protocol;
            m_Device = device;

            // Progress reporting must stay enabled, because ReportSectionProgress calls
            // ReportProgress on every step.
            m_BackgroundUpgrader = new System.ComponentModel.BackgroundWorker();
            m_BackgroundUpgrader.WorkerReportsProgress = true;
            m_BackgroundUpgrader.WorkerSupportsCancellation = true;
            m_BackgroundUpgrader.DoWork += new System.ComponentModel.DoWorkEventHandler(BackgroundUpgrader_DoWork);
            m_BackgroundUpgrader.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BackgroundUpgrader_RunWorkerCompleted);
            m_BackgroundUpgrader.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(BackgroundUpgrader_ProgressChanged);
        }
        #endregion // Constructor


        #region Class methods

        #region File checking


        /// <summary>
        /// Asks the device for its board name on every read and keeps the text before the first
        /// NUL. For example, the chars "AB\0\0" give "AB". A NUL at index 0 is not trimmed, because
        /// the test is greater than zero. A failed query returns an empty string.
        /// </summary>
        private string Board
        {
            get
            {
                char[] acName;
                if (!m_DeviceProtocol.InfoBoard(out acName))
                {
                    return "";
                }

                string sReturnString = new string(acName);
                int iTerminatorIndex = sReturnString.IndexOf('\0');
                if (iTerminatorIndex > 0)
                {
                    sReturnString = sReturnString.Remove(iTerminatorIndex);
                }

                return sReturnString;

            }
        }

        /// <summary>
        /// Same reading and trimming as Board, but through InfoName. UpgradeInternalFlash compares
        /// the result after switching to image mode.
        /// </summary>
        private string Name
        {
            get
            {
                char[] acName;
                if (!m_DeviceProtocol.InfoName(out acName))
                {
                    return "";
                }

                string sReturnString = new string(acName);
                int iTerminatorIndex = sReturnString.IndexOf('\0');
                if (iTerminatorIndex > 0)
                {
                    sReturnString = sReturnString.Remove(iTerminatorIndex);
                }

                return sReturnString;

            }
        }
        #endregion // File checking

        /// <summary>
        /// Each event starts with an empty handler, so raising it directly, as this class does,
        /// cannot hit a null delegate when nobody has subscribed.
        /// </summary>
        public event EventHandler<FirmwareProgressEventArgs> ProgressChanged = new EventHandler<FirmwareProgressEventArgs>((o, e) => { });
        public event EventHandler UploadSucceeded = new EventHandler((o, e) => { });
        public event EventHandler<UpgradeFailedEventArgs> UploadFailed = new EventHandler<UpgradeFailedEventArgs>((o, e) => { });
        public event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity = new EventHandler<EventArgs<DeviceIntegrity>>((_, __) => { });

        #endregion // Class methods


        #region File check methods
        /// <summary>
        /// Accepts a package only if its device name is "Orbis" and at least one firmware entry's
        /// hardware name equals the board name read from the device now. When the board query
        /// fails, Board is empty, so only an entry with an empty hardware name would match. Each
        /// rejection is logged.
        /// </summary>
        private bool ValidatePackage(FirmwarePackage package)
        {
            if (package.m_DeviceName != "Orbis")
            {
                LogError("The loaded package is not compatible with Orbis device");
                return false;
            }

            var sBoard = Board;
            FirmwarePackage.Firmware compatibleFirm = null;
            foreach (var firm in package.m_FirmwareList)
            {
                if (firm.m_HardwareName == sBoard)
                {
                    compatibleFirm = firm;
                    break;
                }
            }

            if (compatibleFirm == null)
            {
                LogError("The firmware in this package is not compatible with attached device");
                return false;
            }
            return true;
        }
        #endregion // File check methods


        #region Upgrade Firmware
        /// <summary>
        /// Runs synchronously on the caller's thread and talks to the device, but writes nothing.
        /// It clears the error text first, so ErrorMessage afterwards describes only this check.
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
        /// Returns true as soon as the worker is queued; the real outcome arrives later through
        /// UploadSucceeded or UploadFailed. BackgroundWorker throws InvalidOperationException if
        /// RunWorkerAsync is called while a previous run is still busy.
        /// </summary>
        public bool ProgramFirmware(string sPackagePath)
        {
            UpgradeParameters programParams = new UpgradeParameters();
            programParams.sPackagePath = sPackagePath;
            m_BackgroundUpgrader.RunWorkerAsync(programParams);
            return true;
        }




        /// <summary>
        /// Returns the semicolon-joined messages of the last validation or upgrade run.
        /// </summary>
        public string ErrorMessage()
        {
            return m_ErrorMessage;
        }


        /// <summary>
        /// Reads the whole file into buffer, using the length FileInfo reports, cast to int. Any
        /// exception is written to the console and turned into false, with buffer left null.
        /// </summary>
        bool LoadBinaryFile(string sFilename, out byte[] buffer)
        {

            buffer = null;
            try
            {

                // Open file
                System.IO.BinaryReader fileReader = new System.IO.BinaryReader(new System.IO.FileStream(sFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read));

                // Read entire file to buffer
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(sFilename);
                long fileLength = fileInfo.Length;
                buffer = fileReader.ReadBytes((int)fileLength);

                fileReader.Close();
            }
            catch (Exception exc)
            {
                Console.WriteLine("Exception caught in process: {0}", exc.ToString());
                return false;
            }
            return true;
        }

        #region MCU Programming
        /// <summary>
        /// Checks the CSR DFU file by its trailing 16-byte suffix. Only the CRC comparison decides
        /// the result; the other suffix fields are read but never tested.
        /// </summary>
        private bool DfuFileValid(byte[] image)
        {
            Crc32 crcObject = new Crc32();

            int startPos = image.Length - iDFU_SUFFIX_SIZE;

            // A file of 16 bytes or fewer has no room for data in front of the suffix, so it is
            // rejected before any suffix field is read.
            if (startPos <= 0)
            {
                LogError("CSR DFU File too small");
                return false;
            }

            // BitConverter reads these fields in the machine's byte order, from fixed offsets
            // within the suffix: vendor at 0, product at 2, major at 4 and minor at 6.
            ushort minorVersion = BitConverter.ToUInt16(image, startPos + 6);

            ushort majorVersion = BitConverter.ToUInt16(image, startPos + 4);

            ushort productId = BitConverter.ToUInt16(image, startPos + 2);

            ushort vendorId = BitConverter.ToUInt16(image, startPos + 0);

            byte dfuMarker1 = image[startPos + 11];
            byte dfuMarker2 = image[startPos + 10];
            byte dfuMarker3 = image[startPos + 9];
            byte dfuMarker4 = image[startPos + 8];
            // The stored CRC sits at suffix offset 12, which is the file's last 4 bytes. It is
            // compared with Crc32_CheckSumCsrStyle over everything before it. For example, a
            // 1000-byte file has startPos 984, its CRC at bytes 996-999, and a checksum over the
            // first 996 bytes.
            uint crc = BitConverter.ToUInt32(image, startPos + 0 + 12);

            if (crc != crcObject.Crc32_CheckSumCsrStyle(image, (uint)(image.Length - 4)))
            {
                LogError("CSR DFU File CRC mismatch");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Loads and validates the CSR image only to size it; UpgradeCsr loads and validates it
        /// again. For example, a 325,000-byte image gives 325000 / 3250 = 100, plus 3 and 50, so
        /// 153 seconds.
        /// </summary>
        private bool EstimateCsr(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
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


            int packCount = image.Length / 3250;
            int deviceResetEstimate = 3; // sec
            int deviceInitEstimate = 50;  // sec
            time = new TimeSpan(0, 0, deviceResetEstimate + packCount + deviceInitEstimate);

            return true;
        }

        /// <summary>
        /// Streams a CSR DFU image in service mode. It reopens the DFU interface, waits for IDLE,
        /// announces the length with CsrDfuDownload, and writes chunks as the device asks for them.
        /// Then it sends a zero-length write and waits up to 50 seconds for the device to leave
        /// DOWNLOAD. Progress runs 0-85 while writing and 85-100 while waiting.
        /// </summary>
        private bool UpgradeCsr(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            SetSectionDescription("Writing Bluetooth Flash");
            ReportSectionProgress(0);
            // The DFU commands below are sent only after the device has entered service mode.
            if (!m_Device.RunServiceMode())
            {
                LogError("Failed to enter service mode");
                return false;
            }


            uint status;
            int numBytes, mode;
            byte[] image = null;

            // Initialize loading of CSR DFU image

            // Load the CSR DFU image file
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


            // Close DFU interface, just in case it's already open
            byte csrDfuCloseStatus;
            if (!m_DeviceProtocol.CsrDfuClose(out csrDfuCloseStatus))
            {
                LogError("CsrDfuClose failed");
                return false;
            }
            // Open DFU interface
            byte csrDfuOpenStatus;
            // Any failure from here on returns false with the interface possibly still open; only
            // the ERROR and timeout outcomes at the end close it explicitly.
            if (!m_DeviceProtocol.CsrDfuOpen(out csrDfuOpenStatus))
            {
                LogError("CsrDfuOpen failed");
                return false;
            }


            // Wait for DFU idle mode
            int dfuTimeoutMs = 10000;
            // Polls every 500 ms, at most 10000 / 500 = 20 times. If the device is still not IDLE
            // on the 20th poll (i == 19), the upgrade fails.
            for (int i = 0; i < dfuTimeoutMs / 500; i++)
            {
                System.Threading.Thread.Sleep(500);
                if (!m_DeviceProtocol.CsrDfuGetStatus(out status, out numBytes, out mode))
                {
                    LogError("CsrDfuGetStatus failed");
                    return false;
                }

                if (status == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_IDLE)
                {
                    break;
                }
                else if (i == (dfuTimeoutMs / 500) - 1)
                {   // Last time through loop, and not in idle, fail
                    LogError("Can't set CSR device into DFU mode. Please reset device first");
                    return false;
                }

            }

            // Start loading the image file
            UInt32 dfuReturnValue;
            UInt16 vendorId, productId, minorVer, majVer, buildId, destType, dfuSize;
            // The length sent is the whole file, suffix included, and a non-zero return value
            // counts as a refusal.
            if (!m_DeviceProtocol.CsrDfuDownload((uint)image.Length, out dfuReturnValue, out vendorId, out productId, out minorVer, out majVer, out buildId, out destType, out dfuSize))
            {
                LogError("CsrDfuDownload failed");
                return false;
            }

            if (dfuReturnValue != 0)
            {
                LogError("Failed to enter CSR upload mode");
                return false;
            }

            // Start writing to CSR flash
            UInt32 writtenBytes;

            // Chunks are staged in this fixed 256-byte buffer, so no single write is longer than
            // 256 bytes.
            byte[] bufferToProtocol = new byte[256];
            // Streaming stops at imageSize, so the 16-byte suffix is never written to the device.
            int imagePos = 0, imageSize = image.Length - iDFU_SUFFIX_SIZE;
            // Loop until not waiting for CSR device
            while (true)
            {
                // Each pass polls the status. numBytes is how many bytes the device will take now,
                // and the loop ends once the status leaves DOWNLOAD or the whole image has been
                // sent.
                System.Threading.Thread.Sleep(10);
                if (!m_DeviceProtocol.CsrDfuGetStatus(out status, out numBytes, out mode))
                {
                    LogError("CsrDfuGetStatus failed");
                    break;
                }
                StringBuilder statusBuilder = new StringBuilder();

                if (status != ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD || imagePos >= imageSize)
                {
                    break;
                }

                // copyLength is the smallest of numBytes, 256 and the bytes left. For example, a
                // request for 1000 with 100 bytes left sends 100.
                if (numBytes > 0)
                {
                    int copyLength = numBytes;
                    if (copyLength > 256)
                    {
                        copyLength = 256;
                    }
                    int remainingInImage = imageSize - imagePos;
                    if (remainingInImage < copyLength)
                    {
                        copyLength = remainingInImage;
                    }


                    for (int i = 0; i < copyLength; i++)
                    {
                        bufferToProtocol[i] = image[i + imagePos];
                    }

                    // Write numBytes to csr device
                    if (!m_DeviceProtocol.CsrDfuWrite((UInt32)copyLength, bufferToProtocol, out writtenBytes))
                    {
                        LogError("CsrDfuWrite failed");
                        return false;
                    }

                    // The position advances by the count the device reports as written, not by
                    // copyLength, so a short write makes the next pass resend from where the
                    // device stopped.
                    imagePos += (int)writtenBytes;
                }

                // Reports only while imagePos lies in 0-99, 1000-1099, 2000-2099 and so on, which
                // thins the reports. The value scales to 85. For example, imagePos 1024 of a
                // 10240-byte file gives 85 * 1024 / 10240 = 8.
                if ((imagePos / 100) % VERIFY_PERCENTAGE_DSP == 0)
                {
                    ReportSectionProgress((85 * imagePos) / image.Length);
                }
            }
            // Finished. Close dfu part of csr device
            if (!m_DeviceProtocol.CsrDfuWrite((UInt32)0, bufferToProtocol, out writtenBytes))
            {
                LogError("CsrDfuWrite failed");
                return false;
            }

            SetSectionDescription("Wait for Bluetooth Reset");
            ReportSectionProgress(85);

            // Wait for dfu transfer ended
            int dfuTransferTimeoutMs = 50000;
            // Counts down from 50000 ms in 500 ms steps while reporting 85 + 15 * elapsed / 50000.
            // For example, after 10 s it reports 85 + 15 * 10000 / 50000 = 88. The loop ends when
            // a status query fails, the status leaves DOWNLOAD, or the time is used up, so it
            // polls at most 100 times.
            int numMsToWaitForDfuTransferComplete = dfuTransferTimeoutMs;
            do
            {
                System.Threading.Thread.Sleep(500);
                numMsToWaitForDfuTransferComplete -= 500;
                if (numMsToWaitForDfuTransferComplete < 0)
                {
                    numMsToWaitForDfuTransferComplete = 0;
                }
                ReportSectionProgress(85 + ((WAIT_PERCENTAGE_CSR * (dfuTransferTimeoutMs - numMsToWaitForDfuTransferComplete)) / dfuTransferTimeoutMs));

            } while (m_DeviceProtocol.CsrDfuGetStatus(out status, out numBytes, out mode)
                && status == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD
                && numMsToWaitForDfuTransferComplete > 0);

            // An explicit error status, or still downloading when the wait ran out, aborts here.
            // Any other final status falls through to the closing step.
            if (status == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_SUCCESS)
            {
                ;// Success
            }
            else if (status == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR)
            {
                LogError("ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR");
                // Closes the interface on this path, and ignores the close result, before
                // reporting the failure.
                m_DeviceProtocol.CsrDfuClose(out csrDfuCloseStatus);
                return false;
            }
            else if (status == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD)
            {
                LogError("Timed out waiting for CSR DFU transfer to complete");
                m_DeviceProtocol.CsrDfuClose(out csrDfuCloseStatus);
                return false;
            }

            // Reached on SUCCESS and on any other final status apart from ERROR and DOWNLOAD. The
            // closing call's own result is the last check.
            if (!m_DeviceProtocol.CsrDfuClose(out csrDfuCloseStatus))
            {
                LogError("CsrDfuClose failed");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads back flash in program-sized units, starting at page StartPage and taking pages one
        /// by one. Each unit is compared with the image padded with 0xFF. Each page's unit count
        /// and size come from FlashPageInfo, so pages may differ. Any read failure, zero status or
        /// byte mismatch stops the check.
        /// </summary>
        private bool VerifyFlashMcu(byte[] image, uint StartPage)
        {
            uint image_pos = 0;
            uint block_idx = StartPage;
            while (image_pos < image.Length)
            {
                uint bytesPerPage, programsPerPage, bytesPerProgram;
                if (!m_DeviceProtocol.FlashPageInfo(block_idx, out bytesPerPage, out programsPerPage, out bytesPerProgram))
                {
                    LogError("FlashPageInfo failed");
                    return false;
                }

                uint page_pos = 0;
                while (image_pos < image.Length && page_pos < programsPerPage)
                {
                    StringBuilder stBuilder = new StringBuilder();
                    uint bytesRemainingInImageFile = (uint)image.Length - image_pos;

                    // The expected unit starts as 256 bytes of 0xFF, so a final short unit is
                    // compared as if the rest of it were erased flash.
                    byte[] dataBuffer = new byte[256];
                    for (int i = 0; i < dataBuffer.Length; i++)
                    {
                        dataBuffer[i] = 0xff;
                    }
                    System.Array.Copy(image, image_pos, dataBuffer, 0, bytesRemainingInImageFile >= bytesPerProgram ? bytesPerProgram : bytesRemainingInImageFile);

                    byte[] dataReadBuffer = new byte[256];
                    byte status;
                    if (!m_DeviceProtocol.FlashRead(block_idx, page_pos, out status, out dataReadBuffer))
                    {
                        LogError("FlashRead failed");
                        return false;
                    }

                    // A zero status from FlashRead counts as a failed read, even when the call
                    // itself succeeded.
                    if (status == 0)
                    {
                        LogError("Error, failed to read internal FLASH");
                        return false;
                    }


                    int errorCount = 0;
                    // Counts differing bytes over the read buffer's length. Any nonzero count
                    // fails the verify; the count itself is not reported.
                    for (int i = 0; i < dataReadBuffer.Length; i++)
                    {
                        if (dataReadBuffer[i] != dataBuffer[i])
                        {
                            errorCount++;
                        }
                    }

                    if (errorCount > 0)
                    {
                        LogError("Error, verify of written buffer mismatch");
                        return false;
                    }

                    page_pos++;
                    // Advances by the full unit size, even for a final short unit, so image_pos
                    // can end past the image length, which also ends both loops.
                    image_pos = image_pos + bytesPerProgram;
                }

                block_idx++;

                // Reports only after every tenth page index, as 73 plus a 27-point share. For
                // example, halfway through it reports 73 + 13 = 86.
                if (block_idx % 10 == 0)
                {
                    ReportSectionProgress((int)(((27 * image_pos) / image.Length) + 100 - 27));
                }
            }

            return true;
        }
        /// <summary>
        /// Programs the MCU image from bootloader mode. The flash placement is taken from the load
        /// address in the image's executable header, and the image must start on a page boundary in
        /// physical flash. The writes are checked twice: by reading back with VerifyFlashMcu, then
        /// by the device's own BootVerifyAddress.
        /// </summary>
        private bool UpgradeMcu(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!m_Device.RunBootloaderMode())
            {
                return false;
            }

            // Loaded FLASH image
            byte[] image = null;
            // Load the FLASH image file
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }


            // Validate FLASH image
            if (!ExecutableHeader.ExecutableHeaderIsValid(image))
            {
                LogError("Mcu file had invalid header: \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            // The header is read only after ExecutableHeaderIsValid has accepted the image, and
            // its iAddress is used both for placement and for the final device-side check.
            ExecutableHeader.SExecutableHeader header = ExecutableHeader.ReadExecutableHeader(image);

            // Retrieve and determine inital flash page from FLASH image load address and flash properties
            UInt32 bytesPerPage, flashStartAddress, odd;
            byte type;
            if (!m_DeviceProtocol.FlashAddressInfo(header.iAddress, out bytesPerPage, out flashStartAddress, out odd, out type))
            {
                LogError("FlashAddressInfo failed");
                return false;
            }


            // Force initial FLASH page restrictions - cannot start mid-page.
            // There is no restriction for internal FLASH but does not incur any issued
            if (odd != 0 || flashStartAddress != 0)
            {
                LogError("MCU image should start at a page boundary");
                return false;
            }

            // FLASH type check
            if (type == 0)
            {
                LogError("MCU image is not destined within physical FLASH");
                return false;
            }

            SetSectionDescription("Writing Controller Flash");
            ReportSectionProgress(0);
            // WriteFlashMcu and VerifyFlashMcu receive the same value returned by
            // FlashAddressInfo, so both address the same pages.
            if (!WriteFlashMcu(image, bytesPerPage))
            {
                return false;
            }
            SetSectionDescription("Verifying Controller Flash");
            // Verify FLASH
            if (!VerifyFlashMcu(image, bytesPerPage))
            {
                return false;
            }

            // Ask device to verify FLASH integrity - once more
            if (!m_DeviceProtocol.BootVerifyAddress(header.iAddress, out type))
            {
                LogError("BootVerifyAddress failed");
                return false;
            }

            if (type == 0)
            {
                // Verification failed
                LogError("BootVerifyAddress status failed");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Used for both MCU and IFLASH items. Integer division floors each part. For example,
        /// 81,000 bytes gives 81000 / 8100 = 10 plus 81000 / 21000 = 3, so 13 seconds; files under
        /// 8100 bytes give a write estimate of 0.
        /// </summary>
        private bool EstimateMcu(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            byte[] image = null;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                time = new TimeSpan(0, 0, 0);
                LogError("File not found: " + imageDescriptor.m_FileName);
                return false;
            }

            int filesize = image.Length;
            int writeEstimate = filesize / 8100;
            int verifyEstimate = filesize / 21000;
            time = new TimeSpan(0, 0, writeEstimate + verifyEstimate);
            return true;
        }

        #endregion // Upgrade MCU


        #region Upgrade Internal Flash
        /// <summary>
        /// Writes an image to internal flash at the address given in the package entry, with no
        /// executable header check. A "ROOT" entry is written from image mode 2 and needs the
        /// device to report the name "Rootkit" there. Any other entry is written from bootloader
        /// mode. The page-boundary and flash-type rules are the same as for the MCU.
        /// </summary>
        private bool UpgradeInternalFlash(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (imageDescriptor.m_TypeName == "ROOT")
            {
                //change from boot mode to image mode
                if (!m_Device.RunImageMode(2))
                {
                    LogError("RunImageMode failed");
                    return false;
                }

                // Name is read after the mode switch, so the check applies to the image now
                // running, not to the one running before.
                if (Name != "Rootkit")
                {
                    LogError("Not a rootkit image");
                    return false;
                }
            }
            else
            {
                if (!m_Device.RunBootloaderMode())
                {
                    LogError("RunBootloaderMode failed");
                    return false;
                }
            }

            // Loadedimage
            byte[] image = null;
            // Load the FLASH image file
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            // Retrieve and determine inital flash page from FLASH image load address and flash properties
            UInt32 bytesPerPage, flashStartAddress, odd;
            byte type;
            if (!m_DeviceProtocol.FlashAddressInfo(imageDescriptor.m_Address, out bytesPerPage, out flashStartAddress, out odd, out type))
            {
                LogError("FlashAddressInfo failed");
                return false;
            }


            // Force initial FLASH page restrictions - cannot start mid-page.
            // There is no restriction for internal FLASH but does not incur any issued
            if (odd != 0 || flashStartAddress != 0)
            {
                LogError("MCU image should start at a page boundary");
                return false;
            }

            // FLASH type check
            if (type == 0)
            {
                LogError("MCU image is not destined within physical FLASH");
                return false;
            }
            SetSectionDescription("Writing Controller Flash");
            ReportSectionProgress(0);
            // Write FLASH
            if (!WriteFlashMcu(image, bytesPerPage))
            {
                return false;
            }
            SetSectionDescription("Verifying Controller Flash");
            // Verify FLASH
            if (!VerifyFlashMcu(image, bytesPerPage))
            {
                return false;
            }

            if (imageDescriptor.m_TypeName == "ROOT")//we want to be a bootloader when we have then rootfs
            {
                if (!m_Device.RunBootloaderMode())
                {
                    LogError("RunBootloaderMode failed");
                    return false;
                }
            }


            return true;
        }
        #endregion // Upgrade Internal Flash

        #region Upgrade DSP
        /// <summary>
        /// Verifies external flash page by page, from page 0, by comparing the device's CRC of each
        /// page with a local CRC of the same image slice padded with 0xFF to the full page size.
        /// Only bytesPerPage of the page info is used here. A mismatch names the failing page
        /// index. Progress runs from 90 to 100.
        /// </summary>
        private bool VerifyFlashDsp(byte[] image)
        {
            uint block_idx = 0;
            uint image_pos = 0;
            Crc32 crcObject = new Crc32();
            while (image_pos < image.Length)
            {
                uint bytesPerPage, flashStartAddress, sizeOfData;
                if (!m_DeviceProtocol.ExternalFlashPageInfo(block_idx, out bytesPerPage, out flashStartAddress, out sizeOfData))
                {
                    LogError("ExternalFlashPageInfo failed");
                    return false;
                }

                uint deviceSideCrc;
                byte status;
                if (!m_DeviceProtocol.ExternalFlashGetPageCrc(block_idx, out deviceSideCrc, out status))
                {
                    LogError("ExternalFlashGetPageCrc failed");
                    return false;
                }

                if (status == 0)
                {
                    LogError("ExternalFlashGetPageCrc status failed");
                    return false;
                }

                byte[] imageBuffer = new byte[bytesPerPage];
                for (int i = 0; i < imageBuffer.Length; i++)
                {
                    imageBuffer[i] = 0xff;
                }

                uint bytesRemainingInImageFile = (uint)image.Length - image_pos;
                System.Array.Copy(image, image_pos, imageBuffer, 0, bytesRemainingInImageFile >= bytesPerPage ? bytesPerPage : bytesRemainingInImageFile);

                // The CRC covers all bytesPerPage bytes, padding included, so the last page
                // matches only if the device left the unwritten bytes as 0xFF.
                uint localCrc = crcObject.Crc32_CheckSum(imageBuffer, bytesPerPage);
                if (deviceSideCrc != localCrc)
                {
                    StringBuilder bldr = new StringBuilder();
                    bldr.AppendFormat("Expected and actual Crc of page {0} mismatch", block_idx);
                    LogError(bldr.ToString());
                    return false;
                }
                image_pos += bytesPerPage;
                block_idx++;

                // For example, after half the image it reports 10 * 0.5 + 90 = 95.
                ReportSectionProgress((int)(((10 * image_pos) / image.Length) + 100 - VERIFY_PERCENTAGE_DSP));
            }

            return true;
        }
        /// <summary>
        /// Erases each external page before writing it, then writes it as programsPerPage units of
        /// bytesPerProgram bytes. A short final unit is padded with 0xFF and still sent at full
        /// length. For example, 4096-byte pages with 256-byte units take 16 writes per page. A
        /// failed call or a zero status at any step stops the write.
        /// </summary>
        private bool WriteFlashDsp(byte[] image)
        {
            uint block_idx = 0;
            uint image_pos = 0;
            byte status;
            while (image_pos < image.Length)
            {
                uint bytesPerPage, programsPerPage, bytesPerProgram;
                if (!m_DeviceProtocol.ExternalFlashPageInfo(block_idx, out bytesPerPage, out programsPerPage, out bytesPerProgram))
                {
                    LogError("ExternalFlashPageInfo failed");
                    return false;
                }
                else if (!m_DeviceProtocol.ExternalFlashErasePage(block_idx, out status))
                {
                    LogError("ExternalFlashErasePage failed");
                    return false;
                }
                else if (status == 0)
                {
                    LogError("ExternalFlashErasePage status failed");
                    return false;
                }

                uint page_pos = 0;
                while (image_pos < image.Length && page_pos < programsPerPage)
                {
                    uint bytesRemainingInImageFile = (uint)image.Length - image_pos;
                    byte[] dataBuffer = new byte[bytesPerProgram];
                    for (int i = 0; i < dataBuffer.Length; i++)
                    {
                        dataBuffer[i] = 0xff;
                    }
                    System.Array.Copy(image, image_pos, dataBuffer, 0, bytesRemainingInImageFile >= bytesPerProgram ? bytesPerProgram : bytesRemainingInImageFile);
                    if (!m_DeviceProtocol.ExternalFlashWrite(block_idx, page_pos, (uint)dataBuffer.Length, dataBuffer, out status))
                    {
                        LogError("ExternalFlashWrite failed");
                        return false;
                    }
                    else if (status == 0)
                    {
                        LogError("ExternalFlashWrite status failed");
                        return false;
                    }
                    page_pos++;
                    image_pos += bytesPerProgram;
                }

                block_idx++;
                // Reported after each page, from 0 up to 90, which leaves the last 10 points for
                // VerifyFlashDsp.
                ReportSectionProgress((int)(((90 * image_pos) / image.Length)));
            }
            return true;
        }
        /// <summary>
        /// Writes and then verifies the DSP image in service mode. It stops at the first step that
        /// fails; the step that failed has already logged its reason.
        /// </summary>
        private bool UpgradeDsp(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!m_Device.RunServiceMode())
            {
                LogError("RunServiceMode failed");
                return false;
            }

            byte[] image = null;
            // Load the FLASH image file
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }
            SetSectionDescription("Writing DSP Flash");
            ReportSectionProgress(0);
            // Write external FLASH
            if (!WriteFlashDsp(image))
            {
                return false;
            }
            SetSectionDescription("Verifying DSP Flash");
            // Verify external FLASH
            if (!VerifyFlashDsp(image))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For example, 950,000 bytes gives 950000 / 9500 = 100 plus 950000 / 90000 = 10, so 110
        /// seconds.
        /// </summary>
        private bool EstimateDsp(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            byte[] image = null;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                time = new TimeSpan(0, 0, 0);
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            int filesize = image.Length;
            int writeEstimate = filesize / 9500;
            int verifyEstimate = filesize / 90000;
            time = new TimeSpan(0, 0, writeEstimate + verifyEstimate);
            return true;
        }

        #endregion // Upgrade DSP

        #region device reboot
        /// <summary>
        /// Tells the device wrapper to expect the link to drop before sending BootReset, then waits
        /// for the device to come back. A zero reset status counts as failure.
        /// </summary>
        private bool Reboot()
        {
            // Reboot device
            m_Device.PrepareForReconnect(5000);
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
        #endregion

        #region Integrity check
        /// <summary>
        /// Reboots the device, then checks that it started the boot image its flags select. If the
        /// device is in application mode with version word 0x0904 or higher, it also runs the
        /// application integrity check. Otherwise it reports 100 and succeeds.
        /// </summary>
        private bool CheckDeviceIntegrity()
        {
            SetSectionDescription("Verifying Integrity");
            ReportSectionProgress(0);

            Reboot();
            UInt32 selectedImageInput;
            uint[] flagArrayOutput = null;
            byte mode, status;
            if (!m_DeviceProtocol.BootReadBootFlags(out selectedImageInput, out flagArrayOutput, out mode, out status))
            {
                LogError("BootReadBootFlags failed");
                return false;
            }
            if (status == 0)
            {
                LogError("BootReadBootFlags status failed");
                return false;
            }

            // query firmware version and boot state of the device
            byte major, minor, build, modeVersion;
            if (!m_DeviceProtocol.InfoVersion(out modeVersion, out major, out minor, out build))
            {
                LogError("InfoVersion failed");
                return false;
            }

            // The image index selected in the boot flags must equal the mode InfoVersion reports
            // after the reboot.
            if (selectedImageInput != modeVersion)
            {
                LogError("Boot to index failed");
                return false;
            }

            // Packs the version as major, minor and build bytes. For example, version 0.9.4 gives
            // 0x000904, which passes the test below, and any major of 1 or more exceeds it.
            uint boardVersionWord = (uint)(major << 16 | minor << 8 | build);
            // This version will work with platformgui
            if (modeVersion == ENAUTILUSOUTPUT_INFO_VERSION_MODE_APPLICATION && boardVersionWord >= 0x0904)
            {
                string acReportMsg;
                // The check's own report text becomes the logged error when it fails, and its
                // result is this method's result.
                bool bReturnStatus = m_Device.CheckApplicationIntegrity(20000, 500, out acReportMsg);

                if (!bReturnStatus)
                {
                    LogError(acReportMsg);
                }
                ReportSectionProgress(100);
                return bReturnStatus;
            }
            ReportSectionProgress(100);

            return true;
        }
        #endregion

        #region Write settings
        /// <summary>
        /// Writes each target's settings in service mode. For every target it opens the settings
        /// interface, makes one pass per collection to work out which keys already exist, then a
        /// write pass, and closes the interface again. A failed call returns false at once. A
        /// status other than 1 is logged and makes the result false, but work continues.
        /// </summary>
        private bool WriteSettings(SettingsFile settingsFile)
        {
            if (!m_Device.RunServiceMode())
            {
                LogError("RunServiceMode failed");
                return false;
            }
            bool result = true;
            //Go through all targets
            foreach (var target in settingsFile.m_TargetInstanceList)
            {
                SettingsFile.CTargetInstance targetInstance = target.Value;
                byte status;
                if (!m_DeviceProtocol.SettingsInterfaceOpen(targetInstance.m_iKey, out status))
                {
                    LogError("Communication failed");
                    return false;
                }
                // When opening reports a bad status, no collections are written, but the close
                // below is still sent for this target.
                if (status != 1)
                {
                    LogError("SettingsInterfaceOpen status failed");
                    result = false;
                }
                else
                {
                    //Go through all collections
                    foreach (var collection in targetInstance.m_CollectionList)
                    {
                        SettingsFile.CCollectionInstance collInst = collection.Value;

                        // Filled only from the first conditional setting in the collection. That
                        // setting's branch always ends with break or return, so the device size is
                        // read at most once per collection.
                        List<ushort> existingKeys = new List<ushort>();
                        // Go through all settings in list
                        foreach (var setting in collInst.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance settingInst = setting.Value;
                            if (settingInst.m_eCondition != SettingsFile.CSettingItem.ECondition.Normal)
                            {
                                uint currentSize;
                                if (!m_DeviceProtocol.SettingsInterfaceReadCollectionSize(settingInst.m_iTarget, settingInst.m_iCollection, out currentSize, out status))
                                {
                                    LogError("Communication failed");
                                    return false;
                                }

                                if (status != 1)
                                {
                                    LogError("ReadCollectionSize failed - status failed");
                                    m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status);
                                    return false;
                                }

                                var settingsCollection = settingsFile.m_SettingsDefinition.GetCollection(settingInst.m_iTarget, settingInst.m_iCollection);
                                if (settingsCollection == null)
                                {
                                    LogError("Undefined collection referenced");
                                    return false;
                                }
                                // Bytes the collection defines beyond what the device holds now.
                                // For example, a defined size of 40 with 28 present leaves 12;
                                // zero or less leaves existingKeys empty.
                                int remainingBytes = (int)(settingsCollection.GetSize() - currentSize);

                                // if no remaining bytes break
                                if (remainingBytes <= 0)
                                {
                                    break;
                                }


                                var allSettingsSortedByKeyDescending = settingsCollection.GetSortedSettingsList();

                                uint totalSize = 0;
                                // Walks the sorted list in reverse, adding sizes and keys until
                                // the total reaches remainingBytes. For example, with 12 remaining
                                // and sizes 4, 4, 4 it stops at 12 with three keys recorded. Sizes
                                // 8 and 8 overshoot to 16, which fails below.
                                foreach (var settingItem in allSettingsSortedByKeyDescending.Reverse())
                                {
                                    totalSize += settingItem.Value.GetSize();
                                    existingKeys.Add(settingItem.Key);
                                    if (totalSize >= remainingBytes)
                                    {
                                        break;
                                    }
                                }
                                // if it fits, great.
                                if (totalSize == remainingBytes)
                                {
                                    break;
                                }
                                else if (totalSize != remainingBytes)
                                {
                                    LogError("Unable to estimate if settings are initialized in " +
                                        "Target-collection with keys '" + targetInstance.m_iKey + " - " + collInst.m_iKey + " '");
                                    m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status);
                                    return false;
                                }


                            }
                        }

                        // Go through all settings in list
                        foreach (var setting in collInst.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance settingInst = setting.Value;

                            // Condition check
                            bool writeSetting = true;
                            if (settingInst.m_eCondition != SettingsFile.CSettingItem.ECondition.Normal)
                            {
                                // Normal settings are always written. An IfExisting setting is
                                // written only when its key was recorded above, and an
                                // IfNotExisting setting only when it was not.
                                writeSetting = (existingKeys.Contains(settingInst.m_iKey) && settingInst.m_eCondition == SettingsFile.CSettingItem.ECondition.IfExisting);
                                writeSetting |= (!existingKeys.Contains(settingInst.m_iKey) && settingInst.m_eCondition == SettingsFile.CSettingItem.ECondition.IfNotExisting);
                            }

                            if (writeSetting)
                            {
                                // A single value goes through SettingsInterfaceWrite. Longer
                                // arrays go through SettingsInterfaceWriteArray starting at index
                                // 0 with the array's full length.
                                if (settingInst.m_aValues.Length == 1)
                                {
                                    int value = settingInst.m_aValues[0];

                                    if (!m_DeviceProtocol.SettingsInterfaceWrite(settingInst.m_iTarget, settingInst.m_iCollection, settingInst.m_iKey, value, out status))
                                    {
                                        LogError("Communication failed");
                                        return false;
                                    }

                                    if (status != 1)
                                    {
                                        LogError("Protocol status failed");
                                        result = false;

                                    }
                                }
                                else
                                {
                                    if (!m_DeviceProtocol.SettingsInterfaceWriteArray(settingInst.m_iTarget, settingInst.m_iCollection, settingInst.m_iKey,
                                                                                     0, (ushort)settingInst.m_aValues.Length, settingInst.m_aValues, out status))
                                    {
                                        LogError("Communication failed");
                                        return false;
                                    }
                                    if (status != 1)
                                    {
                                        LogError("Protocol status failed");
                                        result = false;
                                    }
                                }
                            }

                        }

                    }
                }


                // Sent for every target that got this far, including targets whose open status was
                // rejected.
                if (!m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status))
                {
                    LogError("Communication failed");
                    return false;
                }
            }

            return result;
        }

        #endregion // Write settings


        #region BackgroundWorker
        /// <summary>
        /// Carries the package path from ProgramFirmware to DoWork through the worker's argument.
        /// </summary>
        private class UpgradeParameters
        {
            public string sPackagePath;
        }

        /// <summary>
        /// DoWork's result. It starts as a failure, is set to success only at the very end, and
        /// holds any exception DoWork caught.
        /// </summary>
        private class UpgradeResult
        {
            public bool bUpgradeSuccess = false;
            public Exception eException = null;
        }

        /// <summary>
        /// Loads a settings file against its definition file, falling back to
        /// "SettingsDefinitionOrbis.xml" when the package names none. The definition must be for
        /// "Orbis". Definition errors are joined with spaces into one log entry. DoWork calls this
        /// twice for each settings item, once to estimate and once to write.
        /// </summary>
        private bool LoadSetting(FirmwarePackage.FirmwareSettings firmwareSettings, out SettingsFile settings)
        {
            settings = null;
            var definitionName = firmwareSettings.m_DefinitionName;
            if (definitionName == string.Empty)
            {
                definitionName = "SettingsDefinitionOrbis.xml";
            }
            SettingsDefinitionFile settingsDefinitionFile = new SettingsDefinitionFile();
            if (!settingsDefinitionFile.LoadSettingsDefFile(definitionName))
            {


                if (settingsDefinitionFile.GetErrorList().Count != 0)
                {
                    string accErrorString = string.Empty;
                    foreach (var error in settingsDefinitionFile.GetErrorList())
                    {
                        accErrorString += error + " ";
                    }
                    LogError(accErrorString);
                }
                return false;
            }


            if (settingsDefinitionFile.GetDevice() != "Orbis")
            {
                LogError("Settings definition file was not intended for this device");
                return false;
            }

            settings = new SettingsFile();

            if (!settings.Load(firmwareSettings.m_FileName, settingsDefinitionFile))
            {
                LogError(settings.m_ErrorMessage);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Runs on the worker thread. Any early return leaves the failure result already stored,
        /// and the completion handler reports it with the accumulated error text.
        /// </summary>
        void BackgroundUpgrader_DoWork(object sender, DoWorkEventArgs e)
        {
            UpgradeResult upgradeResult = new UpgradeResult();
            upgradeResult.bUpgradeSuccess = false;
            // The result is assigned before anything can fail, so every return path and the catch
            // hand the completion handler a non-null result.
            e.Result = upgradeResult;

            try
            {
                // Reset 
                m_ErrorMessage = string.Empty;
                // Clears the state left by a previous run, so the error text and progress begin
                // fresh each time.
                m_iProgressSectionCount = 1;
                m_iCurrentProgressSection = 0;
                m_EstimatedTotal = new TimeSpan(0, 0, 0);
                // Upgrade file argument
                UpgradeParameters upgradeParams = e.Argument as UpgradeParameters;

                // Package file
                FirmwarePackage package = new FirmwarePackage();
                if (!package.LoadPackageFile(upgradeParams.sPackagePath))
                {
                    LogError(package.m_ErrorMessage);
                    return;
                }

                if (!ValidatePackage(package))
                {
                    return;
                }
                this.m_Package = package;

                // Find compatible firmware
                FirmwarePackage.Firmware compatibleFirm = m_Package.FindCompatibleFirmware("Orbis", Board);
                if (compatibleFirm == null)
                {
                    return;
                }

                #region Progress estimation
                TimeSpan sectionEstimate = new TimeSpan(0, 0, 0);
                m_SectionTimeEstimateList = new List<TimeSpan>();
                // Tracks the mode the previous item left the device in, starting from
                // "Application". For example, items MCU, DSP, DSP get +4 s (to Bootloader), +4 s
                // (to Service) and nothing for the third.
                string devMode = "Application";
                foreach (var firmItem in compatibleFirm.m_FirmwareItemList)
                {
                    if (firmItem is FirmwarePackage.FirmwareSettings)
                    {
                        FirmwarePackage.FirmwareSettings settings = (FirmwarePackage.FirmwareSettings)firmItem;
                        SettingsFile settingsFile = null;
                        if (!LoadSetting(settings, out settingsFile))
                        {
                            return;
                        }
                        // Settings items count as a flat 1 second, plus the reconnect time when
                        // switching to service mode.
                        var estimate = new TimeSpan(0, 0, 1);
                        if (devMode != "Service")
                        {
                            estimate = estimate.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                        }
                        devMode = "Service";
                        sectionEstimate += estimate;
                        m_SectionTimeEstimateList.Add(estimate);
                    }
                    else if (firmItem is FirmwarePackage.FirmwareImage)
                    {
                        FirmwarePackage.FirmwareImage image = (FirmwarePackage.FirmwareImage)firmItem;
                        if (image.m_TargetName == "DSP")
                        {
                            TimeSpan estimate;
                            if (!EstimateDsp(image, out estimate))
                            {
                                return;
                            }
                            if (devMode != "Service")
                            {
                                estimate = estimate.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            }
                            devMode = "Service";
                            sectionEstimate += estimate;
                            m_SectionTimeEstimateList.Add(estimate);
                        }
                        else if (image.m_TargetName == "MCU" || image.m_TargetName == "IFLASH")
                        {
                            // Estimate Mcu programming time
                            TimeSpan estimate;
                            if (!EstimateMcu(image, out estimate))
                            {
                                return;
                            }
                            if (devMode != "Bootloader")
                            {
                                estimate = estimate.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            }
                            devMode = "Bootloader";
                            sectionEstimate += estimate;
                            m_SectionTimeEstimateList.Add(estimate);
                        }
                        else if (image.m_TargetName == "CSR")
                        {
                            // Number of seconds required to reset CSR device
                            // Number of seconds required to initialize remote CSR kalimba DSP
                            TimeSpan estimate;
                            if (!EstimateCsr(image, out estimate))
                            {
                                return;
                            }
                            if (devMode != "Service")
                            {
                                estimate = estimate.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            }
                            devMode = "Service";
                            sectionEstimate += estimate;
                            m_SectionTimeEstimateList.Add(estimate);
                        }
                    }
                }
                // Device integrity check
                {
                    // The integrity check always gets a fixed 5-second section as the last entry.
                    var devCheckSequence = new TimeSpan(0, 0, 5);
                    sectionEstimate += devCheckSequence;
                    m_SectionTimeEstimateList.Add(devCheckSequence);
                }

                m_EstimatedTotal = sectionEstimate;
                #endregion

                m_sCurrentDescription = string.Empty;
                foreach (var firmItem in compatibleFirm.m_FirmwareItemList)
                {
                    // Resets the current section's display to 0 before each item, using the
                    // description left by the previous step.
                    ReportSectionProgress(0);
                    if (firmItem is FirmwarePackage.FirmwareSettings)
                    {
                        FirmwarePackage.FirmwareSettings settings = (FirmwarePackage.FirmwareSettings)firmItem;
                        SettingsFile settingsFile = null;
                        if (!LoadSetting(settings, out settingsFile))
                        {
                            return;
                        }

                        SetSectionDescription("Writing settings");
                        ReportSectionProgress(0);
                        if (!WriteSettings(settingsFile))
                        {
                            return;
                        }
                    }
                    else if (firmItem is FirmwarePackage.FirmwareImage)
                    {
                        FirmwarePackage.FirmwareImage image = (FirmwarePackage.FirmwareImage)firmItem;
                        if (image.m_TargetName == "DSP")
                        {
                            if (!UpgradeDsp(image))
                            {
                                return;
                            }
                        }
                        else if (image.m_TargetName == "MCU")
                        {
                            if (!UpgradeMcu(image))
                            {
                                return;
                            }
                        }
                        else if (image.m_TargetName == "CSR")
                        {
                            if (!UpgradeCsr(image))
                            {
                                return;
                            }
                        }
                        else if (image.m_TargetName == "IFLASH")
                        {
                            if (!UpgradeInternalFlash(image))
                            {
                                return;
                            }
                        }

                        // Sent only after image items. Settings items end at whatever the settings
                        // step last reported.
                        ReportSectionProgress(100);
                    }
                    // Section completed
                    m_iCurrentProgressSection++;
                }

                // Device integrity
                if (!CheckDeviceIntegrity())
                {
                    return;
                }

                // Upgrade and device check successfully completed
                upgradeResult.bUpgradeSuccess = true;
                e.Result = upgradeResult;
            }
            catch (Exception excpt)
            {
                // Catching here keeps e.Error null, so the completion handler can read e.Result
                // and send the exception through UploadFailed.
                upgradeResult.eException = excpt;
            }
        }

        /// <summary>
        /// Raises exactly one of the two outcome events. UploadSucceeded is raised with a null
        /// sender and null arguments.
        /// </summary>
        void BackgroundUpgrader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UpgradeResult upgradeResult = e.Result as UpgradeResult;
            // Reading e.Result is allowed here because DoWork catches its own exceptions and never
            // reports cancellation.
            if (upgradeResult.bUpgradeSuccess)
            {
                UploadSucceeded(null, null);
            }
            else
            {
                UpgradeFailedEventArgs args = new UpgradeFailedEventArgs();
                args.sErrorMessage = m_ErrorMessage;
                args.eException = upgradeResult.eException;
                UploadFailed(this, args);
            }
        }

        void BackgroundUpgrader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Forwards the FirmwareProgressEventArgs that ReportSectionProgress stored as the user
            // state.
            ProgressChanged(this, e.UserState as FirmwareProgressEventArgs);
        }

        #region ReportSectionProgress
        /// <summary>
        /// Overall progress is the sum of the finished sections' estimates plus the current
        /// section's estimate scaled by currentSectionProgress, divided by the total. For example,
        /// estimates of 13, 110 and 5 seconds with section 1 at 50 percent give 13 + 55 = 68 of 128
        /// seconds, so 53 percent and 60 seconds left.
        /// </summary>
        private void ReportSectionProgress(int currentSectionProgress)
        {
            FirmwareProgressEventArgs args = new FirmwareProgressEventArgs();

            // Past the end of the list, and with an empty list, the report shows 100 percent with
            // nothing left.
            if (m_SectionTimeEstimateList.Count > 0 && m_iCurrentProgressSection < m_SectionTimeEstimateList.Count)
            {
                TimeSpan currentTime = new TimeSpan(0); ;
                for (int i = 0; i < m_iCurrentProgressSection; i++)
                {
                    currentTime += m_SectionTimeEstimateList[i];
                }
                currentTime += new TimeSpan(m_SectionTimeEstimateList[m_iCurrentProgressSection].Ticks * currentSectionProgress / 100);
                if (m_EstimatedTotal.Ticks == 0)
                {
                    args.Percentage = 100;
                    args.TimeRemaining = new TimeSpan(0);
                }
                else
                {
                    args.Percentage = (int)(100 * currentTime.Ticks / m_EstimatedTotal.Ticks);
                    args.TimeRemaining = new TimeSpan(m_EstimatedTotal.Ticks - currentTime.Ticks);
                }
            }
            else
            {
                args.Percentage = 100;
                args.TimeRemaining = new TimeSpan(0);
            }

            args.CurrentSectionPercentage = currentSectionProgress;
            args.CurrentSection = m_iCurrentProgressSection + 1;
            args.TotalSections = m_iProgressSectionCount;
            args.CurrentDescription = m_sCurrentDescription;
            // The overall percentage goes both as ReportProgress's value and inside the args
            // object, which BackgroundUpgrader_ProgressChanged forwards.
            m_BackgroundUpgrader.ReportProgress(args.Percentage, args);
        }

        /// <summary>
        /// Only stores the text; it shows up when the next ReportSectionProgress call is made.
        /// </summary>
        private void SetSectionDescription(string sDescription)
        {
            m_sCurrentDescription = sDescription;
        }
        #endregion

        /// <summary>
        /// Sets the TotalSections value of later reports until DoWork resets it to 1.
        /// </summary>
        private void SetMainSectionCount(int iSections)
        {
            m_iProgressSectionCount = iSections;
        }

        /// <summary>
        /// Keeps every message in order: the first is stored as it is, and each later one is
        /// appended after a semicolon. For example, "A" then "B" gives "A;B".
        /// </summary>
        private void LogError(string sError)
        {
            if( m_ErrorMessage.Length == 0 )
            {
                m_ErrorMessage = sError;
            }
            else
            {
                m_ErrorMessage += ";" + sError;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Raises ReportDeviceIntegrity with BootOsOk or MustBoot. In application mode the check
        /// runs on a task and the event comes from its continuation, after this method has
        /// returned. When the version query fails, or the device is in any other mode, MustBoot is
        /// raised at once on the caller's thread.
        /// </summary>
        public void QueryDeviceIntegrity()
        {
            // Check if it is application mode
            byte major, minor, build, modeVersion;
            if (m_DeviceProtocol.InfoVersion(out modeVersion, out major, out minor, out build))
            {
                if (modeVersion == ENAUTILUSOUTPUT_INFO_VERSION_MODE_APPLICATION)
                {
                    Task.Factory.StartNew(() =>
                    {
                        string msg;
                        return m_Device.CheckApplicationIntegrity(20000, 100, out msg);
                    }).ContinueWith(integrityCheck =>
                    {
                        if (integrityCheck.Result)
                        {
                            ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.BootOsOk));
                        }
                        else
                        {
                            ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.MustBoot));
                        }
                    });

                    return;
                }
            }

            // Not application mode
            ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.MustBoot));
        }

        /// <summary>
        /// The body is empty, so a call has no effect.
        /// </summary>
        public void ReconnectNotification()
        {
        }
    }
}
