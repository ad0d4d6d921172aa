/*
 * Upgrades a connected device from a firmware package and reports progress while it runs.
 * ProgramFirmware starts a BackgroundWorker whose DoWork does the steps in order: load and
 * validate the package, estimate a time for each package item, back up bonding data, then process
 * each item. Each item either writes settings or writes an image to MCU flash, internal flash,
 * external DSP flash or the Aurora. After the items it restores bonding data, reboots and checks
 * the boot index. Progress comes from the per-section time estimates in shared fields, and errors
 * collect in m_ErrorMessage. ReconnectNotification can replace the protocol object between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using Galmeria.Cosmos;
using System.Diagnostics;

namespace Galmeria.Cosmos
{
    [Export("Enlil",typeof(IFirmwareUpgrade))]
    partial class EnlilFirmwareUpgrade : IFirmwareUpgrade
    {
        // Percentages of overall time used in block verification
        private const int VERIFY_PERCENTAGE_DSP = 10;
        // Percentages of overall time used in block verification
        private const int VERIFY_PERCENTAGE_MCU = 27;
        // Time to reconnect when MCU controller soft reset
        private const int MCU_RECONNECT_TIME = 4;
        // Key id defines
        private const byte KEY_TARGET_AURORA = 1;
        /// <summary>
        /// Aurora bonding data location: its 781 one-byte values are packed four per uint during
        /// backup, filling ceil(781/4) = 196 of the 255 backup words.
        /// </summary>
        private const byte KEY_COLLECTION_AURORA_APPLICATION = 0;
        private const byte KEY_SETTING_AURORA_APPLICATION_BONDING_DATA = 21;
        private const int KEY_SETTING_TOTAL_SIZE_AURORA_APPLICATION_BONDING_DATA = 781;
        // Key id defines
        private const byte KEY_TARGET_MCU = 0;
        /// <summary>
        /// MCU-side backup setting; its 255 int entries are written straight from the backup word
        /// buffer, which is why that buffer has exactly this length.
        /// </summary>
        private const byte KEY_COLLECTION_MCU_BONDINGDATA = 6;
        private const byte KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUP = 0;
        private const int KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP = 255;

        /// <summary>
        /// m_Device switches modes and reconnects; m_DeviceProtocol carries every command and is
        /// replaced by ReconnectNotification.
        /// </summary>
        private EnlilDevice m_Device;
        private EnlilProtocol m_DeviceProtocol;
        private String m_ErrorMessage = String.Empty;
        private FirmwarePackage m_Package;
        private BackgroundWorker m_BackgroundUpgrader;
        /// <summary>
        /// Holds one estimate per processed package item plus a final five-second entry, indexed by
        /// m_iCurrentProgressSection. It stays null until DoWork fills it, so ReportSectionProgress
        /// must not run before that.
        /// </summary>
        private List<TimeSpan> m_SectionTimeEstimateList = null;
        /// <summary>
        /// Only reported as TotalSections. DoWork resets it to 1 and SetMainSectionCount overwrites
        /// it.
        /// </summary>
        private int m_iProgressSectionCount = 1;
        private int m_iCurrentProgressSection = 0;
        private String m_sCurrentDescription = String.Empty;
        /// <summary>
        /// Sum of all section estimates. A zero total makes every progress report show 100% with no
        /// time remaining.
        /// </summary>
        private TimeSpan m_EstimatedTotal;

        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check even with no
        /// subscribers.
        /// </summary>
        public event EventHandler<FirmwareProgressEventArgs> ProgressChanged =
            delegate(object o, FirmwareProgressEventArgs e) { };

        public event EventHandler UploadSucceeded =
            delegate(object o, EventArgs e) { };

        public event EventHandler<UpgradeFailedEventArgs> UploadFailed =
            delegate(object o, UpgradeFailedEventArgs e) { };

		public event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity =
			delegate(object _, EventArgs<DeviceIntegrity> __) { };
				

        /// <summary>
        /// Called by MEF with the imported protocol and device. The worker is created once and
        /// reused for every ProgramFirmware call, with its three handlers attached here.
        /// </summary>
        [ImportingConstructor]
        public EnlilFirmwareUpgrade([Import]EnlilProtocol protocol, [Import]EnlilDevice device)
        {
            m_DeviceProtocol = protocol;
            m_Device = device;

            m_BackgroundUpgrader = new BackgroundWorker();
            m_BackgroundUpgrader.WorkerReportsProgress = true;
            m_BackgroundUpgrader.WorkerSupportsCancellation = true;
            m_BackgroundUpgrader.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(BackgroundUpgrader_DoWork);
            m_BackgroundUpgrader.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(BackgroundUpgrader_RunWorkerCompleted);
            m_BackgroundUpgrader.ProgressChanged +=
                new System.ComponentModel.ProgressChangedEventHandler(BackgroundUpgrader_ProgressChanged);
        }

        /// <summary>
        /// Returns true only when the package names "Enlil" and contains a firmware entry for the
        /// connected board. That entry's VERSION_LOADER requirements must all be met by the device
        /// bootloader version. Only the first firmware whose hardware name matches is examined.
        /// Requirement types other than VERSION_LOADER are logged but do not fail validation, so
        /// the error text can be non-empty after a true result.
        /// </summary>
        private bool ValidatePackage(FirmwarePackage package)
        {
            if (package.m_DeviceName != "Enlil")
            {
                LogError("The loaded package is not compatible with Enlil device");
                return false;
            }
            // Read once before the loop, because every Board access is a protocol round trip.
            String deviceBoardName = Board;
            FirmwarePackage.Firmware fwInPackage = null;
            foreach (FirmwarePackage.Firmware fw in package.m_FirmwareList)
            {
                if (fw.m_HardwareName == deviceBoardName)
                {
                    fwInPackage = fw;
                    foreach (FirmwarePackage.IFirmwareItem fwItem in fw.m_FirmwareItemList)
                    {
                        if (fwItem is FirmwarePackage.FirmwareRequirement)
                        {
                            FirmwarePackage.FirmwareRequirement req = (FirmwarePackage.FirmwareRequirement)fwItem;
                            if (req.m_sType.Equals("VERSION_LOADER"))
                            {
                                System.Version bootloaderVersionOnDevice;
                                // The cast requires m_Device to be a CosmosDevice at runtime;
                                // otherwise InvalidCastException is thrown.
                                if (((CosmosDevice)m_Device).GetBootloaderVersion(out bootloaderVersionOnDevice))
                                {
                                    if (bootloaderVersionOnDevice < req.m_Version)
                                    {
                                        LogError("Board does not meet version requirements for upgrade: "
                                            + bootloaderVersionOnDevice.ToString() + " < "
                                            + req.m_Version.ToString());
                                        return false;
                                    }
                                    else
                                    {
                                        // Version requirement is met
                                    }
                                }
                                else
                                {
                                    LogError("Communication failed while getting firmware version");
                                    return false;
                                }
                            }
                            else
                            {
                                // Logging continues the loop, and the package can still validate.
                                LogError("Unsupported REQUIREMENT type:" + req.m_sType);
                            }
                        }
                    }
                    break;
                }
            }
            // Still null only when no firmware entry's hardware name equals the board read from
            // the device.
            if (fwInPackage == null)
            {
                LogError("The firmware in this package is not compatible with attached device");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Every error logged since the last reset, joined with ';'. ValidateFirmware and DoWork
        /// each clear it when they start.
        /// </summary>
        public string ErrorMessage()
        {
            return m_ErrorMessage;
        }

        /// <summary>
        /// Reads the whole file into buffer. Any exception, such as a missing file or denied
        /// access, goes to the console and returns false with buffer null, so callers log their own
        /// message. The length is cast to int, so the file must fit in a single array.
        /// </summary>
        private bool LoadBinaryFile(String sFilename, out byte[] buffer)
        {
            buffer = null;
            try
            {
                FileStream fs = new FileStream(sFilename, FileMode.Open, FileAccess.Read);
                FileInfo fi = new FileInfo(sFilename);
                long size = fi.Length;

                BinaryReader br = new BinaryReader(fs);

                buffer = br.ReadBytes((int)size);

                br.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught in process: {0}", e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads flash back block by block from StartPage and compares each block with the matching
        /// image slice. nCrc is the byte offset reached in the image, and nBlock counts pages from
        /// StartPage. For example, with 256-byte blocks and a 600-byte image, the offsets are 0,
        /// 256 and 512. The third block holds 88 image bytes and must read 0xFF in the rest. Any
        /// mismatch, read failure or zero status fails the whole verify.
        /// </summary>
        private bool VerifyFlashMcu(byte[] image, uint StartPage)
        {
            uint nPage;
            uint nCrc = 0;
            uint nBlock;

            // The loop ends once the offset passes the image length, so a page is visited only if
            // image bytes remain.
            for (nBlock = 0; nCrc < (uint)image.Length; nBlock++)
            {
                //
                // NOTE
                //      Blocks are 256 byte regardless of internal division in pages
                //
                uint nPageSize;
                // The device supplies the block count and size per page, so pages of different
                // sizes are stepped through correctly.
                uint nPageCount;
                uint nBlockSize;

                nPage = StartPage + nBlock;
                if (!m_DeviceProtocol.FlashPageInfo(nPage, out nPageSize, out nPageCount, out nBlockSize))
                {
                    LogError("FlashPageInfo failed");
                    return false;
                }

                for (uint nPageBlock = 0; nCrc < (uint)image.Length && nPageBlock < nPageCount; nPageBlock++)
                {
                    StringBuilder msg = new StringBuilder();
                    uint remaining = (uint)image.Length - nCrc;
                    // The compare covers all of rdBuf, so bytes past nBlockSize must also equal
                    // the 0xFF fill.
                    byte[] wrBuf = new byte[256];
                    byte[] rdBuf;
                    byte status;
                    // Initalize to 0xFF
                    for (int i = 0; i < wrBuf.Length; i++) { wrBuf[i] = 0xFF; }

                    Array.Copy(image,
                               nCrc,
                               wrBuf,
                               0,
                               nBlockSize < remaining ? nBlockSize : remaining);

                    rdBuf = new byte[256];
                    if (!m_DeviceProtocol.FlashRead(nPage, nPageBlock, out status, out rdBuf))
                    {
                        LogError("VerifyFlashMcu.FlashRead failed");
                        return false;
                    }
                    // A zero status is the device reporting that the read failed, even though the
                    // transfer itself succeeded.
                    if (status == 0)
                    {
                        this.LogError("VerifyFlashMcu.Error, failed to read internal FLASH");
                        return false;
                    }

                    // Compare
                    int failcount = 0;
                    for (int i = 0; i < rdBuf.Length; i++)
                    {
                        if (rdBuf[i] != wrBuf[i])
                        {
                            failcount++;
                        }
                    }
                    if (failcount > 0)
                    {
                        this.LogError("VerifyFlashMcu.Error, verify of written buffer mismatch");
                        return false;
                    }

                    // The offset advances by the device's block size, not by the 256-byte buffer
                    // size.
                    nCrc += nBlockSize;

                 
                }


                // Verify fills the last VERIFY_PERCENTAGE_MCU percent of the section, after the
                // write. For example, offset 5120 of 10240 gives 27*5120/10240 = 13, so 13 + 73 =
                // 86%. The multiplication is done in uint before the division.
                if ((nPage + 1) % 10 == 0)
                {
                    // Estimate every 10th page to minimize overhead
                    ReportSectionProgress((int)(VERIFY_PERCENTAGE_MCU * nCrc / image.Length) + 
                        100 - VERIFY_PERCENTAGE_MCU);
                }

            }
            return true;
        }

        /// <summary>
        /// Enters bootloader mode, loads the image and checks its executable header. It requires
        /// the header board name to equal the connected board. The header address must map to the
        /// start of a page inside physical flash. The image is then written, verified on the host,
        /// and checked again by the device with BootVerifyAddress; any failed step stops with
        /// false.
        /// </summary>
        private bool UpgradeMcu(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!m_Device.RunBootloaderMode())
            {
                LogError("UpgradeMcu.RunBootloaderMode failed");
                return false;
            }

            byte[] image = null;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            if (ExecutableHeader.ExecutableHeaderIsValid(image) == false)
            {
                LogError("Mcu file had invalid header: \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            // The header provides both the target board name and the load address used for the
            // flash lookup below.
            ExecutableHeader.SExecutableHeader header = ExecutableHeader.ReadExecutableHeader(image);

            if (header.aBoard != this.Board)
            {
                LogError("Board name of image and connected device does not match");
                return false;
            }

            uint StartPage;
            uint PageOffset;
            uint BlockNumber;
            byte status;
            // Converts the load address into page, offset within the page and block. Status 0
            // means the address lies outside physical flash.
            if (!m_DeviceProtocol.FlashAddressInfo(header.iAddress, out StartPage, out PageOffset, out BlockNumber, out status))
            {
                LogError("FlashAddressInfo failed");
                return false;
            }

            // Write and verify both start at offset 0 of StartPage, so a non-zero offset or block
            // would misplace the image.
            if (BlockNumber != 0 || PageOffset != 0)
            {
                LogError("MCU image should start at a page boundary");
                return false;
            }

            if (status == 0)
            {
                LogError("MCU image is not destined within physical FLASH");
                return false;
            }

            // Only affects the progress text. Type names other than SERVICE and APPLICATION keep
            // "Controller Flash".
            string sMediaType = "Controller Flash";
            if (imageDescriptor.m_TypeName == "SERVICE")
            {
                sMediaType = "Controller Service Image";
            }
            else if (imageDescriptor.m_TypeName == "APPLICATION")
            {
                sMediaType = "Controller Application Image";
            }

            this.SetSectionDescription("Writing " + sMediaType);
            this.ReportSectionProgress(0);
            if (!WriteFlashMcu(image, StartPage))
            {
                this.LogError("UpgradeMcu.WriteFlashMcu failed");
                return false;
            }

            this.SetSectionDescription("Verifying " + sMediaType);
            if (!VerifyFlashMcu(image, StartPage))
            {
                this.LogError("UpgradeMcu.VerifyFlashMcu failed");
                return false;
            }

            // After the host-side compare, the device checks the image at its load address. Both
            // the call and a non-zero status must succeed.
            if (!m_DeviceProtocol.BootVerifyAddress(header.iAddress, out status))
            {
                this.LogError("UpgradeMcu.BootVerifyAddress failed");
                return false;
            }

            if (status == 0)
            {
                this.LogError("UpgradeMcu.BootVerifyAddress status failed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the whole file just to get its length, then estimates seconds as size/8100 +
        /// size/21000, each with integer division. For example, 200000 bytes gives 24 + 9 = 33 s. A
        /// missing file returns false with zero time.
        /// </summary>
        private bool EstimateMcu(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            byte[] image = null;
            int fileSize;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                time = new TimeSpan(0,0,0);
                LogError("File not found: " + imageDescriptor.m_FileName);
                return false;
            }
            fileSize = image.Length;
            int erasePageTimeSec = fileSize / 8100;
            int programmingTimeSec = fileSize / 21000;

            time = new TimeSpan(0, 0, (int)erasePageTimeSec + (int)programmingTimeSec);
            return true;
        }

        /// <summary>
        /// Uses the file length without reading the file. BOOT images take size/3000 + 2 s and
        /// APPLICATION images take size/5300 + 1 s. For example, 60000 bytes gives 22 s for BOOT
        /// and 12 s for APPLICATION. A missing file returns false with 1 s, and an unknown type
        /// returns false with zero.
        /// </summary>
        private bool EstimateAurora(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            String path = imageDescriptor.m_FileName;
            FileInfo fi = new FileInfo(path);
            if (!fi.Exists)
            {
                this.LogError("Aurora image file " + path + " does not exist");
                time = new TimeSpan(0, 0, 1);
                return false;
            }
            long fileSize = fi.Length;

            if (imageDescriptor.m_TypeName.Equals("BOOT"))
            {
                int timeSec = (int)fileSize / (3000);
                time = new TimeSpan(0, 0, (int)timeSec + 2);
                return true;
            }
            else if (imageDescriptor.m_TypeName.Equals("APPLICATION"))
            {
                int timeSec = (int)fileSize / (5300);
                time = new TimeSpan(0, 0, (int)timeSec + 1);
                return true;
            }
            else
            {
                this.LogError("Unknown Aurora image type: " + imageDescriptor.m_TypeName);
                time = new TimeSpan();
                return false;
            }
        }

        /// <summary>
        /// Puts the device in image mode 2 and gets the Aurora PIF2 interface from the device. It
        /// signals an upgrade in progress while the image is sent. BOOT images are loaded into RAM
        /// and run from there; APPLICATION images are written to NV RAM followed by a marker, then
        /// run from NV RAM. The finally block closes the interface and clears the upgrade
        /// indication on every exit, including exceptions.
        /// </summary>
        private bool UpgradeAurora(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!m_Device.RunImageMode(2))
            {
                LogError("UpgradeAurora.RunImageMode failed");
                return false;
            }

            // Needs m_Device to be a CosmosDevice, like the other casts here.
            IAurora aurora = ((CosmosDevice)m_Device).Aurora;
            if (aurora == null)
            {
                LogError("Aurora not supported");
                return false;
            }

            IAuroraPif2 aurorapif = aurora.GetAuroraPif2;

            if (aurorapif == null)
            {
                LogError("Aurora PIF2 not supported");
                return false;
            }

            // PIF2 needs to be inactivated on Aurora on MA7 to connect
            m_DeviceProtocol.ServiceIndicateFirmwareUpgrade(1);
            
            // This worker is never started. It is only handed to WriteRam/WriteNvRam as a progress
            // channel, and its ProgressChanged forwards percentages to this section's progress.
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.ProgressChanged += delegate(object _, ProgressChangedEventArgs __)
            {
                this.ReportSectionProgress(__.ProgressPercentage);
            };

            this.ReportSectionProgress(0);
            // Any exception from Open onward is logged and returns false. Close and clearing the
            // indication still run, even when Open itself threw.
            try
            {
                aurorapif.Open();

                // BOOT path: restart from ROM, wait until ready, load the image into RAM at the
                // descriptor address, start it from RAM, and wait until ready again.
                if (imageDescriptor.m_TypeName.Equals("BOOT"))
                {
                    this.SetSectionDescription("Download bootloader");

                    // Gives the restart one second before WaitAuroraReady starts polling.
                    aurorapif.RunFromRom();
                    System.Threading.Thread.Sleep(1000);
                    if (!WaitAuroraReady(aurorapif))
                    {
                        this.LogError("Aurora not ready for FW upgrade");
                        return false;
                    }

                    // Load binary file

                    byte[] stream;
                    using (FileStream fs = File.OpenRead(imageDescriptor.m_FileName))
                    {
                        stream = new byte[fs.Length];
                        fs.Read(stream, 0, stream.Length);
                    }

                    // Determine num of address bytes to transmit
                    UInt16 lo;
                    UInt32 hi;
                    byte addrlen;
                    // The address is split into a low 16-bit part sent as lo and the high bytes
                    // sent as addr, with leading zero bytes dropped and at most two kept. For
                    // example, 0x00012000 gives lo 0x2000 and addr {0x01}; 0x12340000 gives addr
                    // {0x12, 0x34}; 0x00002000 gives an empty addr.
                    lo = (UInt16)(imageDescriptor.m_Address & 0xffff);
                    hi = (UInt32)(imageDescriptor.m_Address & 0xffff0000);
                    addrlen = 2;
                    // Each shift drops a zero top byte and shortens the address. Stopping at zero
                    // length covers an address whose upper half is all zero.
                    while ((hi & 0xff000000) == 0 && addrlen > 0)
                    {
                        hi = hi << 8;
                        addrlen--;
                    }
                    byte[] addr = new byte[addrlen];
                    // Emits the remaining high bytes, most significant first, from the top of hi.
                    for (int i = 0; i < addrlen; i++)
                    {
                        addr[i] = (byte)((hi >> 24) & 0xff);
                        hi = hi << 8;
                    }

                    aurorapif.WriteRam(addr, lo, stream, bw);

                    // Runs the loaded RAM image, which must report ready within the wait for the
                    // step to succeed.
                    aurorapif.RunFromRam();
                    System.Threading.Thread.Sleep(1000);
                    if (!WaitAuroraReady(aurorapif))
                    {
                        this.LogError("Aurora not ready for FW upgrade");
                        return false;
                    }
                    return true;
                }
                else if (imageDescriptor.m_TypeName.Equals("APPLICATION"))
                {
                    this.SetSectionDescription("Updating Aurora FW");
                    if (!IsAuroraReady(aurorapif))
                    {
                        aurorapif.RunFromRom();
                        if (!WaitAuroraReady(aurorapif))
                        {
                            this.LogError("Aurora not ready for FW upgrade");
                            return false;
                        }
                    }

                    // Load binary file

                    byte[] stream;
                    using (FileStream fs = File.OpenRead(imageDescriptor.m_FileName))
                    {
                        stream = new byte[fs.Length];
                        fs.Read(stream, 0, stream.Length);
                    }

                    aurorapif.WriteNvRam(stream, imageDescriptor.m_Address, bw);

                    // Aurora application validation
                    byte[] bondingData = new byte[] { 0xFE, 0xDE, 0xBE, 0xDA };
                    // Written only after the image write returned without throwing, at NV RAM
                    // address 0, with no progress worker.
                    aurorapif.WriteNvRam(bondingData, 0, null);
                    aurorapif.RunFromNvRam();

                    return true;
                }
                else
                {
                    // Unsupported

                    return false;
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex.Message);
                return false;
            }
            finally
            {
                aurorapif.Close();

                m_DeviceProtocol.ServiceIndicateFirmwareUpgrade(0);
            }
        }

        /// <summary>
        /// Ready when byte 9 of the ID matches one of three values. GetId must return at least ten
        /// bytes; otherwise the index throws, which UpgradeAurora's catch logs.
        /// </summary>
        private Boolean IsAuroraReady(IAuroraPif2 aurora)
        {
            byte id = aurora.GetId()[9];

            if (id == 0x31 || id == 0x71 || id == 0xf1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks once, then polls every 250 ms until ready or until 5000 ms of sleeps have passed.
        /// That makes up to 21 checks over about five seconds.
        /// </summary>
        private Boolean WaitAuroraReady(IAuroraPif2 aurora)
        {
            int timeout = 5000;
            Boolean ready = IsAuroraReady(aurora);

            while (timeout > 0 && !ready)
            {
                System.Threading.Thread.Sleep(250);
                timeout -= 250;
                ready = IsAuroraReady(aurora);
            }

            return ready;
        }

        /// <summary>
        /// Writes an image to controller flash at the descriptor's own address, without an
        /// executable header check. ROOT images need image mode 2 and a running image named
        /// "Rootkit", then switch back to bootloader mode after verifying. Every other type is
        /// written from bootloader mode. The same page-boundary and physical-flash checks as
        /// UpgradeMcu apply.
        /// </summary>
        private bool UpgradeInternalFlash(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (imageDescriptor.m_TypeName == "ROOT")
            {
                if (!m_Device.RunImageMode(2))
                {
                    this.LogError("UpgradeInternalFlash.RunImageMode failed");
                    return false;
                }
                // Name is read after the switch to image mode, so it reports the image then
                // running.
                if (this.Name != "Rootkit")
                {
                    LogError("Not a rootkit image");
                    return false;
                }
            }
            else
            {
                if (!m_Device.RunBootloaderMode())
                {
                    this.LogError("UpgradeInternalFlash.RunBootloaderMode failed");
                    return false;
                }
            }

            byte[] image = null;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            uint StartPage;
            uint PageOffset;
            uint BlockNumber;
            byte status;
            if (!m_DeviceProtocol.FlashAddressInfo(imageDescriptor.m_Address, out StartPage, out PageOffset, out BlockNumber, out status))
            {
                LogError("UpgradeInternalFlash.FlashAddressInfo failed");
                return false;
            }

            if (BlockNumber != 0 || PageOffset != 0)
            {
                LogError("MCU image should start at a page boundary");
                return false;
            }

            if (status == 0)
            {
                LogError("MCU image is not destined within physical FLASH");
                return false;
            }

            this.SetSectionDescription("Writing Controller Flash");
            this.ReportSectionProgress(0);
            if (!WriteFlashMcu(image, StartPage))
            {
                this.LogError("UpgradeInternalFlash.WriteFlashMcu failed");
                return false;
            }

            this.SetSectionDescription("Verifying Controller Flash");
            if (!VerifyFlashMcu(image, StartPage))
            {
                this.LogError("UpgradeInternalFlash.VerifyFlashMcu failed");
                return false;
            }

            // Returns a ROOT upgrade to bootloader mode, like the non-ROOT path, before the next
            // package item.
            if (imageDescriptor.m_TypeName == "ROOT")
            {
                if (!m_Device.RunBootloaderMode())
                {
                    this.LogError("UpgradeInternalFlash.RunBootloaderMode failed");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks external flash page by page from page 0. The device's CRC for each page is
        /// compared with Crc32 over the matching image slice padded with 0xFF to the full page
        /// size. For example, with 4096-byte pages and a 10000-byte image, pages 0–2 are checked
        /// and page 2 holds 1808 image bytes plus 2288 bytes of 0xFF.
        /// </summary>
        private bool VerifyFlashDsp(byte[] image)
        {
            uint nPage;
            uint nCrc = 0;
            uint nBlock;

            for (nBlock = 0; nCrc < (uint)image.Length; nBlock++)
            {
                //
                // NOTE
                //      Blocks are 256 byte regardless of internal division in pages
                //
                uint nPageSize;
                uint nPageCount;
                uint nBlockSize;

                nPage = nBlock;
                if (!m_DeviceProtocol.ExternalFlashPageInfo(nPage, out nPageSize, out nPageCount, out nBlockSize))
                {
                    LogError("VerifyFlashDsp.ExternalFlashPageInfo failed");
                    return false;
                }

                // use page CRC
                {
                    uint nPageCrc;
                    uint nCalculatedCrc;
                    byte status;
                    if (!m_DeviceProtocol.ExternalFlashGetPageCrc(nPage, out nPageCrc, out status))
                    {
                        LogError("VerifyFlashDsp.ExternalFlashGetPageCrc failed");
                        return false;
                    }
                    // Status 0 means the device could not produce the page CRC.
                    if (status == 0)
                    {
                        LogError("VerifyFlashDsp.ExternalFlashGetPageCrc status failed");
                        return false;
                    }

                    byte[] pageBuffer = new byte[nPageSize];
                    uint nPageFill;
                    for (int i = 0; i < pageBuffer.Length; i++)
                    {
                        pageBuffer[i] = 0xFF;
                    }
                    nPageFill = (uint)image.Length - nCrc;
                    Array.Copy(image, 
                               nCrc, 
                               pageBuffer, 
                               0, 
                               nPageSize < nPageFill ? nPageSize : nPageFill);
                    // Advancing by the whole page ends the loop after the page holding the last
                    // image byte.
                    nCrc += nPageSize;

                    Crc32 crc32 = new Crc32();
                    nCalculatedCrc = crc32.Crc32_CheckSum(pageBuffer, nPageSize);
                    if (nPageCrc != nCalculatedCrc)
                    {
                        StringBuilder message = new StringBuilder();
                        message.AppendFormat("Expected and actual Crc of page {0} mismatch", nPage);
                        LogError(message.ToString());

                        return false;
                    }
                }

                // Verify covers the last 10% of the section, after the write's 0–90%. For example,
                // offset 8192 of 10000 gives 8 + 90 = 98%.
                ReportSectionProgress((int)(VERIFY_PERCENTAGE_DSP * nCrc / image.Length) + 100 - VERIFY_PERCENTAGE_DSP);
            }

            return true;
        }

        /// <summary>
        /// For each external flash page from 0, it gets the geometry, erases the page, then writes
        /// its blocks in order. Each block is a nBlockSize buffer filled with image bytes and
        /// padded with 0xFF. Any failed call or zero status stops with false. Progress runs from 0
        /// to 90% of the section.
        /// </summary>
        private bool WriteFlashDsp(byte[] image)
        {
            uint nPage;
            uint nCrc = 0;
            uint nBlock;
            byte status;

            for (nBlock = 0; nCrc < (uint)image.Length; nBlock++)
            {
                //
                // NOTE
                //      Blocks are 256 byte regardless of internal division in pages
                //
                uint nPageSize;
                uint nPageCount;
                uint nBlockSize;

                nPage = nBlock;
                if (!m_DeviceProtocol.ExternalFlashPageInfo(nPage, out nPageSize, out nPageCount, out nBlockSize))
                {
                    LogError("WriteFlashDsp.ExternalFlashPageInfo failed");
                    return false;
                }

                // Each page is erased before any of its blocks are written, and erasing must
                // succeed before writing starts.
                if (!m_DeviceProtocol.ExternalFlashErasePage(nPage, out status))
                {
                    LogError("WriteFlashDsp.ExternalFlashErasePage failed");
                    return false;
                }
                if (status == 0)
                {
                    LogError("WriteFlashDsp.ExternalFlashErasePage status failed");
                    return false;
                }

                // Write page
                for (uint nPageBlock = 0; nCrc < (uint)image.Length && nPageBlock < nPageCount; nPageBlock++)
                {
                    uint nPageFill;
                    byte[] pageWriteBuffer = new byte[nBlockSize];
                    for (int i = 0; i < pageWriteBuffer.Length; i++)
                    {
                        pageWriteBuffer[i] = 0xFF;
                    }
                    nPageFill = (uint)image.Length - nCrc;
                    Array.Copy(image,
                               nCrc,
                               pageWriteBuffer,
                               0,
                               nBlockSize < nPageFill ? nBlockSize : nPageFill);

                    // The full block length is always sent, so the last partial block writes 0xFF
                    // after the image end. This matches the padding VerifyFlashDsp uses in its
                    // CRC.
                    if (!m_DeviceProtocol.ExternalFlashWrite(nPage, nPageBlock, (uint)pageWriteBuffer.Length, pageWriteBuffer, out status))
                    {
                        LogError("WriteFlashDsp.ExternalFlashWrite failed");
                        return false;
                    }
                    if (status == 0)
                    {
                        LogError("WriteFlashDsp.ExternalFlashWrite status failed");
                        return false;
                    }
                    nCrc += nBlockSize;
                }
                // For example, offset 4096 of 10000 gives 90*4096/10000 = 36%.
                ReportSectionProgress((int)(90 * nCrc / image.Length));
            }

            return true;
        }

        /// <summary>
        /// In service mode, writes and then verifies the DSP image in external flash. The upgrade
        /// indication is set before writing and cleared in finally on every exit. Exceptions from
        /// the write or verify are logged and return false.
        /// </summary>
        private bool UpgradeDsp(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!m_Device.RunServiceMode())
            {
                LogError("UpgradeDsp.RunServiceMode failed");
                return false;
            }

            byte[] image = null;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }

            m_DeviceProtocol.ServiceIndicateFirmwareUpgrade(1);
            try
            {
                this.SetSectionDescription("Writing DSP Flash");
                this.ReportSectionProgress(0);
                if (!WriteFlashDsp(image))
                {
                    this.LogError("UpgradeDsp.WriteFlashDsp failed");
                    return false;
                }

                this.SetSectionDescription("Verifying DSP Flash");
                if (!VerifyFlashDsp(image))
                {
                    this.LogError("UpgradeDsp.VerifyFlashDsp failed");
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex.Message);
                return false;
            }
            finally
            {
                m_DeviceProtocol.ServiceIndicateFirmwareUpgrade(0);
            }
            return true;
        }

        /// <summary>
        /// Estimates seconds as size/18000 + size/75000, each with integer division. For example,
        /// 1000000 bytes gives 55 + 13 = 68 s. A file that cannot be loaded returns false with zero
        /// time.
        /// </summary>
        private bool EstimateDsp(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            byte[] image = null;
            int fileSize;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                time = new TimeSpan(0,0,0);
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }
            fileSize = image.Length;

            int erasePageTimeSec = fileSize / 18000;
            int programmingTimeSec = fileSize / 75000;

            time = new TimeSpan(0, 0, (int)erasePageTimeSec + (int)programmingTimeSec);
            return true;
        }

        /// <summary>
        /// Queries the device on every access and returns "" after logging if the query fails.
        /// </summary>
        private String Board
        {
            get
            {
                char[] name;
                if (!m_DeviceProtocol.InfoBoard(out name))
                {
                    LogError("Board.InfoBoard failed");
                    return "";
                }

                string texName = new string(name);

                // Chop at first '\0' if it exists
                int x = texName.IndexOf('\0');
                // Only x > 0 trims, so a NUL at index 0 leaves the full array text.
                if (x > 0)
                {
                    texName = texName.Remove(x);
                }

                return texName;
            }
        }

        /// <summary>
        /// Same pattern as Board, using the device's name query.
        /// </summary>
        private String Name
        {
            get
            {
                char[] name;
                if (!m_DeviceProtocol.InfoName(out name))
                {
                    LogError("Name.InfoName failed");
                    return "";
                }

                string texName = new string(name);

                // Chop at first '\0' if it exists
                int x = texName.IndexOf('\0');
                if (x > 0)
                {
                    texName = texName.Remove(x);
                }

                return texName;
            }
        }

        /// <summary>
        /// Prepares the device object for a reconnect, resets the device, then waits until it
        /// reconnects. A failed call, a zero reset status or a failed wait returns false with the
        /// step logged.
        /// </summary>
        private bool Reboot()
        {
            ((CosmosDevice)m_Device).PrepareForReconnect(10*1000);

            byte result;
            if (!m_DeviceProtocol.BootReset(out result))
            {
                this.LogError("Reboot.BootReset failed");
                return false;
            }
            if (result == 0)
            {
                this.LogError("Reboot.BootReset status failed");
                return false;
            }

            if (!((CosmosDevice)m_Device).WaitForReconnect())
            {
                this.LogError("Reboot.WaitForReconnect failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reboots, reads the boot flags, and compares the expected boot index with the major
        /// version the device reports. A mismatch fails the check. The section goes from 0 to 100%
        /// only on success.
        /// </summary>
        private bool CheckDeviceIntegrity()
        {
            this.SetSectionDescription("Verifying Integrity");
            this.ReportSectionProgress(0);

            // A failed reboot is logged but does not stop the check; the later queries decide the
            // result.
            if (!Reboot())
            {
                this.LogError("CheckDeviceIntegrity.Reboot failed");
            }

            uint expected_bootindex;
            uint[] infra_version = null;
            byte infra_version_size;
            byte status;
            if (!m_DeviceProtocol.BootReadBootFlags(out expected_bootindex, out infra_version, out infra_version_size, out status))
            {
                this.LogError("CheckDeviceIntegrity.BootReadBootFlags failed");
                return false;
            }
            if (status == 0)
            {
                this.LogError("CheckDeviceIntegrity.BootReadBootFlags status failed");
                return false;
            }

            // Boot to new firmware
            byte major, minor, build, revision;
            if(!m_DeviceProtocol.InfoVersion(out major, out minor, out build, out revision))
            {
                this.LogError("CheckDeviceIntegrity.InfoVersion failed");
                return false;
            }

            // The expected boot index from the flags must equal the major version now running.
            if (expected_bootindex != major)
            {
                this.LogError("Boot to index failed");
                return false;
            }

            // We could possibly examine the version strings of the upgraded items
            this.ReportSectionProgress(100);

            return true;
        }

        /// <summary>
        /// Writes each target's settings through the settings interface. Protocol or communication
        /// failures return false at once. A bad status on a single write clears bSuccess, and the
        /// remaining writes still go ahead. Each target is opened and closed around its
        /// collections. Conditional settings depend on which keys the probe below treats as already
        /// present.
        /// </summary>
        private bool WriteSettings(SettingsFile settingsFile)
        {
            if (!m_Device.RunServiceMode())
            {
                LogError("WriteSettings.RunServiceMode failed");
                return false;
            }

            bool bSuccess = true;
            foreach (KeyValuePair<byte, SettingsFile.CTargetInstance> targetInstancePair in settingsFile.m_TargetInstanceList)
            {
                SettingsFile.CTargetInstance targetInstance = targetInstancePair.Value;
                byte status;
                if (!m_DeviceProtocol.SettingsInterfaceOpen(targetInstance.m_iKey, out status))
                {
                    LogError("WriteSettings.SettingsInterfaceOpen failed");
                    return false;
                }
                // A failed open status skips this target's collections, but the target is still
                // closed below.
                if (status != 1)
                {
                    LogError("WriteSettings.SettingsInterfaceOpen status failed");
                    bSuccess = false;
                }
                else
                {
                    foreach (KeyValuePair<byte, SettingsFile.CCollectionInstance> collectionInstancePair in targetInstance.m_CollectionList)
                    {
                        SettingsFile.CCollectionInstance collectionInstance = collectionInstancePair.Value;

                        List<ushort> settingsInContainer = new List<ushort>();

                        // Go through all settings and
                        // - Determine if there are any conditionals for the target/collection
                        foreach (KeyValuePair<ushort, SettingsFile.CSettingsInstance> settingsPair in collectionInstance.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance settingInstance = settingsPair.Value;
                            // The probe runs for the first conditional setting it meets. Every
                            // outcome that is not an error leaves the loop at once.
                            if (settingInstance.m_eCondition != SettingsFile.CSettingItem.ECondition.AlwaysSet)
                            {
                                uint size;
                                if (!m_DeviceProtocol.SettingsInterfaceReadCollectionSize(settingInstance.m_iTarget, settingInstance.m_iCollection, out size, out status))
                                {
                                    LogError("Settings Write:Collection:Communication failed: Target=" + settingInstance.m_iTarget + " Collection=" + settingInstance.m_iCollection + " ");
                                    return false;
                                }
                                if (status != 1)
                                {
                                    LogError("Settings Write:Collection:ReadCollectionSize failed - status failed. Target=" + settingInstance.m_iTarget + " Collection=" + settingInstance.m_iCollection + " ");
                                    m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status);
                                    return false;
                                }
                                SettingsDefinitionFile.CSettingsDefinitionCollection collectionDef
                                    = settingsFile.m_SettingsDefinition.GetCollection(settingInstance.m_iTarget, settingInstance.m_iCollection);
                                if (collectionDef == null)
                                {
                                    LogError("Undefined collection referenced");
                                    return false;
                                }

                                // Container not empty
                                int remainingSettings = (int)collectionDef.GetSize() - (int)size;

                                // Empty container, all done
                                if (remainingSettings <= 0)
                                {
                                    // Nothing is outstanding, so settingsInContainer stays empty.
                                    break;
                                }

                                // Sort all settings in decreasing order
                                SortedList<ushort, SettingsDefinitionFile.SettingDefinition> sortedSettings
                                    = collectionDef.GetSortedSettingsList();

                                // Start empty
                                uint accumulatedSize = 0;
                                // Erase settings, in reverse order, until enough space has been accumulated 
                                foreach (KeyValuePair<ushort, SettingsDefinitionFile.SettingDefinition> pair in sortedSettings.Reverse())
                                {
                                    // Takes settings in reverse key order until their sizes reach
                                    // the gap. For example, sizes 4 then 8 reach 12 exactly, and
                                    // both keys are added.
                                    accumulatedSize += pair.Value.GetSize();
                                    settingsInContainer.Add(pair.Key);
                                    if (accumulatedSize >= remainingSettings)
                                    {
                                        break;
                                    }
                                }
                                // Has enough space been accumulated
                                if (accumulatedSize == remainingSettings)
                                {
                                    // Only an exact match is accepted. For example, sizes 8 and 8
                                    // give 16 against a gap of 12, which logs an error and closes
                                    // the target.
                                    break;
                                }
                                else
                                {
                                    LogError("Unable to estimate if settings are initialized in Target-collection with keys '" + targetInstance.m_iKey + " - " + collectionInstance.m_iKey + " '");
                                    m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status);
                                    return false;
                                }
                            }
                        }

                        foreach (KeyValuePair<ushort, SettingsFile.CSettingsInstance> settingsPair in collectionInstance.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance settingInst = settingsPair.Value;

                            bool bMatchesConditional = true;
                            if (settingInst.m_eCondition != SettingsFile.CSettingItem.ECondition.AlwaysSet)
                            {
                                // IfSet writes only keys found in settingsInContainer, and
                                // IfNotSet writes only keys not found. With an empty list, every
                                // IfNotSet setting is written and no IfSet setting is.
                                bMatchesConditional =
                                    ( settingsInContainer.Contains(settingInst.m_iKey) && settingInst.m_eCondition==SettingsFile.CSettingItem.ECondition.IfSet ) ||
                                    (!settingsInContainer.Contains(settingInst.m_iKey) && settingInst.m_eCondition==SettingsFile.CSettingItem.ECondition.IfNotSet );
                            }
                            if (bMatchesConditional)
                            {
                                // An empty value list is rejected and marks failure, and the loop
                                // moves on to the next setting.
                                if (settingInst.m_aValues.Length == 0)
                                {
                                    LogError("Settings Write:A setting with length zero is not allowed: Target=" + settingInst.m_iTarget + " Collection=" + settingInst.m_iCollection + " Key=" + settingInst.m_iKey + " ");
                                    bSuccess = false;
                                    continue;
                                }
                                else if (settingInst.m_aValues.Length == 1)
                                {
                                    int newValue = settingInst.m_aValues[0];

                                    if (!m_DeviceProtocol.SettingsInterfaceWrite(settingInst.m_iTarget, settingInst.m_iCollection, settingInst.m_iKey, newValue, out status))
                                    {
                                        LogError("Settings Write:Communication failed:Target=" + settingInst.m_iTarget + " Collection=" + settingInst.m_iCollection + " Key=" + settingInst.m_iKey + " NewValue=" + newValue + " ");
                                        return false;
                                    }
                                    if (status != 1)
                                    {
                                        LogError("Settings Write:Protocol status failed:Target=" + settingInst.m_iTarget + " Collection=" + settingInst.m_iCollection + " Key=" + settingInst.m_iKey + " NewValue=" + newValue + " ");
                                        bSuccess = false;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Arrays go out in chunks of at most 64 values, each with its
                                    // starting offset. For example, 150 values give (149/64)+1 = 3
                                    // chunks at offsets 0, 64 and 128 with counts 64, 64 and 22.
                                    int countBlocks = ((settingInst.m_aValues.Length - 1) / 64) + 1;
                                    int ValueBytesLeft = settingInst.m_aValues.Length;

                                    for (ushort block = 0; block < countBlocks; block++)
                                    {
                                        ushort provisionOffset = (ushort)(block * 64);
                                        ushort nCount;
                                        if (ValueBytesLeft > 64)
                                        {
                                            nCount = 64;
                                        }
                                        else
                                        {
                                            nCount = (ushort)ValueBytesLeft;
                                        }
                                        int[] setValue = new int[nCount];
                                        System.Array.Copy(settingInst.m_aValues, provisionOffset, setValue, 0, nCount);


                                        if (!m_DeviceProtocol.SettingsInterfaceWriteArray(settingInst.m_iTarget, settingInst.m_iCollection, settingInst.m_iKey, provisionOffset, nCount, setValue, out status))
                                        {
                                            LogError("Settings Array Write:Communication failed:Target=" + settingInst.m_iTarget + " Collection=" + settingInst.m_iCollection + " Key=" + settingInst.m_iKey + " ");
                                            return false;
                                        }
                                        // A bad status on one chunk marks failure, but the
                                        // remaining chunks are still sent.
                                        if (status != 1)
                                        {
                                            LogError("Settings Array Write:Protocol status failed:Target=" + settingInst.m_iTarget + " Collection=" + settingInst.m_iCollection + " Key=" + settingInst.m_iKey + " ");
                                            bSuccess = false;
                                        }

                                        ValueBytesLeft -= nCount;
                                    }
                                }
                            }
                        }
                    }
                }
                // Every target opened above, including one whose open status failed, is closed
                // here. A communication failure on close aborts the whole write.
                if (!m_DeviceProtocol.SettingsInterfaceClose(targetInstance.m_iKey, out status))
                {
                    LogError("WriteSettings.SettingsInterfaceClose failed");
                    return false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Checks a package against the connected device without upgrading anything. It clears
        /// earlier errors, then loads and validates the package; validation queries the device's
        /// board and bootloader version.
        /// </summary>
        public bool ValidateFirmware(String sPackagePath)
        {
            FirmwarePackage package = new FirmwarePackage();
            m_ErrorMessage = String.Empty;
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
        /// Returns as soon as the worker starts. The outcome arrives later through UploadSucceeded
        /// or UploadFailed. RunWorkerAsync throws InvalidOperationException if an upgrade is
        /// already running.
        /// </summary>
        public bool ProgramFirmware(string sPackagePath)
        {
            UpgradeParameters param = new UpgradeParameters();
            param.sPackagePath = sPackagePath;
            m_BackgroundUpgrader.RunWorkerAsync(param);
            return true;
        }

        /// <summary>
        /// Loads the settings definition and then the settings file. An empty definition name falls
        /// back to the default file name. The definition is tagged with the package version, so
        /// m_Package must be set first. Definition errors are joined with spaces into one logged
        /// message, and a definition for another device is rejected.
        /// </summary>
        private bool LoadSetting(FirmwarePackage.FirmwareSettings firmwareSettings, out SettingsFile settings)
        {
            settings = null;
            String definitionFilename = firmwareSettings.m_DefinitionName;
            if (definitionFilename == String.Empty)
            {
                // Assume default definition name
                definitionFilename = "SettingsDefinitionEnlil.xml";
            }

            // Load settings definition xml file
            SettingsDefinitionFile settingsDefinition = new SettingsDefinitionFile();
            settingsDefinition.SetVersion(this.m_Package.m_VersionName);
            if (!settingsDefinition.LoadSettingsDefFile(definitionFilename))
            {
                if (settingsDefinition.GetErrorList().Count > 0)
                {
                    String error = String.Empty;
                    foreach (String err in settingsDefinition.GetErrorList())
                    {
                        error = error + err + " ";
                    }
                    LogError(error);
                }
                return false;
            }

            // Validate against device
            if (settingsDefinition.GetDevice() != "Enlil")
            {
                LogError("Settings definition file was not intended for this device");
                return false;
            }

            // Create settings file object
            settings = new SettingsFile();
            if (!settings.Load(firmwareSettings.m_FileName, settingsDefinition))
            {
                LogError(settings.m_ErrorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// In service mode, reads the Aurora bonding data in chunks of 64 values and packs each
        /// value's low byte into backup_buffer, four per uint. If the read completed and the flag
        /// byte is non-zero, it copies all 255 words into the MCU backup setting. Failures are only
        /// logged; the upgrade continues whatever happens here.
        /// </summary>
        private void BackupBondingData()
        {
            const ushort key_bonding_size = KEY_SETTING_TOTAL_SIZE_AURORA_APPLICATION_BONDING_DATA;
            const ushort key_bonding_backup_size = KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP;
            byte status;
            uint[] backup_buffer = new uint[KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP];
            ushort offset_src = 0;
            ushort offset_dst = 0;
            // Allows up to ten retries, counted across all chunks, since VERIFY_PERCENTAGE_DSP is
            // 10.
            int retries = VERIFY_PERCENTAGE_DSP;
            Boolean failed;

            // Zeroing matters because the packing below ORs bytes into the words.
            for (int i = 0; i < KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP; i++)
            {
                backup_buffer[i] = 0;
            }

            failed = false;

            if (m_Device.RunServiceMode())
            {
                if (m_DeviceProtocol.SettingsInterfaceOpen(KEY_TARGET_AURORA, out status) && status == 1)
                {
                    do
                    {
                        int[] data;
                        // 781 values are read as twelve chunks of 64 and a final chunk of 13.
                        ushort size = (ushort)(key_bonding_size - offset_src);

                        if (size > 64)
                        {
                            size = 64;
                        }

                        if (!m_DeviceProtocol.SettingsInterfaceReadArray(KEY_TARGET_AURORA, KEY_COLLECTION_AURORA_APPLICATION, KEY_SETTING_AURORA_APPLICATION_BONDING_DATA, offset_src, size, out data, out status))
                        {
                            LogError("BackupBondingData.SettingsInterfaceReadArray failed");
                        }
                        if (status != 1)
                        {
                            if (retries-- > 0)
                            {
                                // Wait and try again
                                System.Threading.Thread.Sleep(1000);
                                // In a do-while, continue jumps to the loop condition. The offset
                                // is unchanged, so the same chunk is read again after the
                                // one-second wait.
                                continue; // No update of offset_src and retry in while() below
                            }
                            failed = true;
                            break;
                        }

                        for (int i = 0; i < size; i++)
                        {
                            // Little-endian packing: value n goes to word n/4 at bit shift
                            // (n%4)*8. For example, value 5 goes to word 1, shift 8, and value 780
                            // goes to word 195, shift 0.
                            ushort index = (ushort)((offset_src + i) / 4);
                            ushort shift = (ushort)((((offset_src + i) - (ushort)(index * 4))) * 8);
                            backup_buffer[index] |= (uint)((data[i]) << shift);
                        }

                        offset_src += size;
                    } while (offset_src < key_bonding_size);

                    if (!m_DeviceProtocol.SettingsInterfaceClose(KEY_TARGET_AURORA, out status))
                    {
                        LogError("BackupBondingData.SettingsInterfaceClose failed");
                    }

                    //
                    // LEDA-359, Backup of bonding data to avoid lost of bonding if update is interupted
                    //

                    const int bondingOffset = KEY_SETTING_TOTAL_SIZE_AURORA_APPLICATION_BONDING_DATA - 1;
                    // The flag is the last bonding value, 780, which sits in the low byte of
                    // backup_buffer[195].
                    ushort bondingIndex = (ushort)(bondingOffset / 4);
                    ushort bondingShift = (ushort)(((bondingOffset - (ushort)(bondingIndex * 4))) * 8);
                    int bondingBackupFlag = 0xff & (int)(backup_buffer[bondingIndex] >> bondingShift);

                    // The MCU backup is written only when every chunk was read and the flag byte
                    // is non-zero.
                    if (!failed && bondingBackupFlag!=0)
                    {
                        // Target 0 collection 6 key 0
                        if (m_DeviceProtocol.SettingsInterfaceOpen(KEY_TARGET_MCU, out status) && status == 1)
                        {
                            int[] data = new int[64];
                            do
                            {
                                // 255 words go out as chunks of 64, 64, 64 and 63. data is reused,
                                // and the size argument tells the device how many entries to take.
                                ushort size = (ushort)(key_bonding_backup_size - offset_dst);

                                if (size > 64)
                                {
                                    size = 64;
                                }

                                for (int i = 0; i < size; i++)
                                {
                                    data[i] = (int)backup_buffer[offset_dst + i];
                                }

                                if (!m_DeviceProtocol.SettingsInterfaceWriteArray(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUP, offset_dst, size, data, out status) || status != 1)
                                {
                                    LogError("BackupBondingData.SettingsInterfaceWriteArray failed");
                                    failed = true;
                                    break;
                                }

                                offset_dst += size;
                            } while (offset_dst < key_bonding_backup_size);

                            if (!m_DeviceProtocol.SettingsInterfaceClose(KEY_TARGET_MCU, out status))
                            {
                                LogError("BackupBondingData.SettingsInterfaceClose failed");
                                return;
                            }
                        }
                        else
                        {
                            LogError("BackupBondingData.SettingsInterfaceOpen failed");
                            return;
                        }
                    }

                    // Backup storage done

                }
                else
                {
                    LogError("BackupBondingData.SettingsInterfaceOpen failed");
                }
            }
        }

        /// <summary>
        /// In service mode, reads all 255 words of the MCU backup. If the read succeeded and the
        /// same flag byte is non-zero, it unpacks the 781 bytes and writes them back to the Aurora
        /// bonding setting in 64-value chunks, with up to ten retries. If the backup cannot be
        /// opened, backup_buffer stays zero, so the flag is 0 and nothing is restored.
        /// </summary>
        private void RestoreBondingData()
        {
            Boolean failed = false;
            const ushort key_bonding_size = KEY_SETTING_TOTAL_SIZE_AURORA_APPLICATION_BONDING_DATA;
            const ushort key_bonding_backup_size = KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP;
            uint[] backup_buffer = new uint[KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP];
            ushort offset_src = 0;
            ushort offset_dst = 0;
            int retries = VERIFY_PERCENTAGE_DSP;
            byte status;

            if (!m_Device.RunServiceMode())
            {
                LogError("RestoreBondingData.RunServiceMode failed");
                return;
            }

            // Do any backup exist
            if (m_DeviceProtocol.SettingsInterfaceOpen(KEY_TARGET_MCU, out status) && status == 1)
            {
                int[] data = new int[64];
                do
                {
                    ushort size = (ushort)(key_bonding_backup_size - offset_src);

                    if (size > 64)
                    {
                        size = 64;
                    }

                    // A failed read sets failed, which prevents a restore from a partly filled
                    // buffer.
                    if (!m_DeviceProtocol.SettingsInterfaceReadArray(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUP, offset_src, size, out data, out status) || status != 1)
                    {
                        LogError("RestoreBondingData.SettingsInterfaceReadArray failed");
                        failed = true;
                        break;
                    }

                    for (int i = 0; i < size; i++)
                    {
                        backup_buffer[offset_src + i] = (uint)data[i];
                    }
                    offset_src += size;
                } while (offset_src < key_bonding_backup_size);

                if (!m_DeviceProtocol.SettingsInterfaceClose(KEY_TARGET_MCU, out status))
                {
                    LogError("RestoreBondingData.SettingsInterfaceClose failed");
                }
            }
            else
            {
                LogError("RestoreBondingData.SettingsInterfaceOpen failed");
            }

            //
            // LEDA-359, Restore of bonding data if the update  was interupted
            //

            const int bondingOffset = KEY_SETTING_TOTAL_SIZE_AURORA_APPLICATION_BONDING_DATA - 1;
            ushort bondingIndex = (ushort)(bondingOffset / 4);
            ushort bondingShift = (ushort)(((bondingOffset - (ushort)(bondingIndex * 4))) * 8);
            // Same location as in the backup: the low byte of word 195.
            int bondingBackupFlag = 0xff & (int)(backup_buffer[bondingIndex] >> bondingShift);

            if (!failed && bondingBackupFlag!=0)
            {
                if (m_DeviceProtocol.SettingsInterfaceOpen(KEY_TARGET_AURORA, out status) && status == 1)
                {
                    int[] dataToWrite = new int[64];
                    do
                    {
                        ushort size = (ushort)(key_bonding_size - offset_dst);

                        if (size > 64)
                        {
                            size = 64;
                        }

                        for (int i = 0; i < size; i++)
                        {
                            ushort index = (ushort)((offset_dst + i) / 4);
                            ushort shift = (ushort)((((offset_dst + i) - (ushort)(index * 4))) * 8);
                            // Reverses the backup packing. For example, value 6 is taken from word
                            // 1, bits 16–23.
                            dataToWrite[i] = ((0xff) & (int)(backup_buffer[index] >> shift));
                        }

                        if (!m_DeviceProtocol.SettingsInterfaceWriteArray(KEY_TARGET_AURORA, KEY_COLLECTION_AURORA_APPLICATION, KEY_SETTING_AURORA_APPLICATION_BONDING_DATA, offset_dst, size, dataToWrite, out status) || status != 1)
                        {
                            if (retries-- > 0)
                            {
                                // Wait and try again
                                System.Threading.Thread.Sleep(1000);
                                // As in the backup, continue jumps to the condition with the
                                // offset unchanged, so the same chunk is written again.
                                continue; // No update of offset_dst and retry in while() below
                            }

                            LogError("RestoreBondingData.SettingsInterfaceWriteArray failed");
                            break;
                        }

                        offset_dst += size;
                    } while (offset_dst < key_bonding_size);

                    if (!m_DeviceProtocol.SettingsInterfaceClose(KEY_TARGET_AURORA, out status))
                    {
                        LogError("RestoreBondingData.SettingsInterfaceClose failed");
                        return;
                    }
                    // Restore storage done
                }
                else
                {
                    LogError("RestoreBondingData.SettingsInterfaceOpen failed");
                    return;
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. It validates the package and builds one time estimate per
        /// item, loading each settings file to check it. It then backs up bonding data and
        /// processes the items in the same order, so each item's section index matches its
        /// estimate. Afterwards it restores bonding data and checks device integrity. The result
        /// starts as failure, so any early return or caught exception reports failure.
        /// </summary>
        private void BackgroundUpgrader_DoWork(object sender, DoWorkEventArgs e)
        {
            UpgradeResult result = new UpgradeResult();
            result.bUpgradeSuccess = false;
            e.Result = result;
            try
            {
                m_ErrorMessage = String.Empty;

                // Start with one for Wake device to settings interface
                m_iProgressSectionCount = 1;
                m_iCurrentProgressSection = 0;
                m_EstimatedTotal = new TimeSpan(0, 0, 0);

                // Carries the path from ProgramFirmware; the argument is cast with as and used
                // directly.
                UpgradeParameters param = e.Argument as UpgradeParameters;

                FirmwarePackage package = new FirmwarePackage();
                if (!package.LoadPackageFile(param.sPackagePath))
                {
                    LogError(package.m_ErrorMessage);
                    return;
                }

                if (!ValidatePackage(package))
                {
                    return;
                }

                m_Package = package;

                FirmwarePackage.Firmware fw = m_Package.FindCompatibleFirmware("Enlil", Board);
                if (fw == null)
                {
                    return;
                }

                TimeSpan estimatedTotalTime = new TimeSpan(0, 0, 0);
                m_SectionTimeEstimateList = new List<TimeSpan>();

                // previousMode tracks the device mode the previous item needed. A change adds
                // MCU_RECONNECT_TIME. For example, settings then MCU then DSP give 1 s, the MCU
                // estimate + 4 s, and the DSP estimate + 4 s.
                String previousMode = "Service";
                // Calculate duration
                foreach (FirmwarePackage.IFirmwareItem fwItem in fw.m_FirmwareItemList)
                {
                    if (fwItem is FirmwarePackage.FirmwareSettings)
                    {
                        FirmwarePackage.FirmwareSettings settings = (FirmwarePackage.FirmwareSettings)fwItem;
                        SettingsFile settingsFile = null;
                        if (!LoadSetting(settings, out settingsFile))
                        {
                            return;
                        }

                        // #LEDAXDMPROD-347
                        TimeSpan estimatedDuration = new TimeSpan(0, 0, 1);
                        if (previousMode != "Service")
                        {
                            // Service mode might be activated
                            estimatedDuration = estimatedDuration.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                        }
                        previousMode = "Service";

                        estimatedTotalTime += estimatedDuration;
                        m_SectionTimeEstimateList.Add(estimatedDuration);
                    }
                    else if (fwItem is FirmwarePackage.FirmwareImage)
                    {
                        FirmwarePackage.FirmwareImage image = (FirmwarePackage.FirmwareImage)fwItem;
                        // IFLASH images are estimated like MCU images and count as bootloader
                        // mode, whatever their type.
                        if (image.m_TargetName == "MCU" || image.m_TargetName == "IFLASH" )
                        {
                            TimeSpan estimatedDuration;
                            if (!EstimateMcu(image, out estimatedDuration))
                            {
                                return;
                            }
                            if (previousMode != "Bootloader")
                            {
                                // Soft boot mode might be activated
                                estimatedDuration = estimatedDuration.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            }
                            previousMode = "Bootloader";

                            estimatedTotalTime += estimatedDuration;
                            m_SectionTimeEstimateList.Add(estimatedDuration);
                        }
                        else if (image.m_TargetName == "AURORA")
                        {
                            TimeSpan estimatedDuration;
                            if (!EstimateAurora(image, out estimatedDuration))
                            {
                                return;
                            }
                            if (previousMode != "Service")
                            {
                                estimatedDuration = estimatedDuration.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            }
                            previousMode = "Service";

                            estimatedTotalTime += estimatedDuration;
                            m_SectionTimeEstimateList.Add(estimatedDuration);
                        }
                        else if (image.m_TargetName == "DSP")
                        {
                            TimeSpan estimatedDuration;
                            if (!EstimateDsp(image, out estimatedDuration))
                            {
                                return;
                            }
                            if (previousMode != "Service")
                            {
                                estimatedDuration = estimatedDuration.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            }
                            previousMode = "Service";

                            estimatedTotalTime += estimatedDuration;
                            m_SectionTimeEstimateList.Add(estimatedDuration);
                        }
                    }
                    else if (fwItem is FirmwarePackage.FirmwareRequirement)
                    {
                        // Just report progress done. No time estimate available
                        TimeSpan estimatedDuration = new TimeSpan(0, 0, 1);
                        estimatedTotalTime += estimatedDuration;
                        m_SectionTimeEstimateList.Add(estimatedDuration);
                    }
                }

                // Add five seconds for data checking
                {
                    // When every item added one entry, the section index after the item loop
                    // points at this entry. That lets CheckDeviceIntegrity's progress fall inside
                    // these five seconds.
                    TimeSpan estimatedDuration = new TimeSpan(0, 0, 5);
                    estimatedTotalTime += estimatedDuration;
                    m_SectionTimeEstimateList.Add(estimatedDuration);
                }

                this.m_EstimatedTotal = estimatedTotalTime;

                // #LEDAXDMPROD-347
                BackupBondingData();

                // Cleared so the first section's report does not show text left over from an
                // earlier run.
                m_sCurrentDescription = String.Empty;
                foreach (FirmwarePackage.IFirmwareItem fwItem in fw.m_FirmwareItemList)
                {
                    this.ReportSectionProgress(0);

                    // Do the dirty work
                    if (fwItem is FirmwarePackage.FirmwareSettings)
                    {
                        FirmwarePackage.FirmwareSettings settings = (FirmwarePackage.FirmwareSettings)fwItem;
                        SettingsFile settingsFile = null;
                        if (!LoadSetting(settings, out settingsFile))
                        {
                            return;
                        }

                        this.SetSectionDescription("Writing settings");
                        this.ReportSectionProgress(0);
                        if (!WriteSettings(settingsFile))
                        {
                            return;
                        }
                    }
                    else if (fwItem is FirmwarePackage.FirmwareImage)
                    {
                        FirmwarePackage.FirmwareImage image = (FirmwarePackage.FirmwareImage)fwItem;
                        if (image.m_TargetName == "MCU")
                        {
                            // Write and verify MCU image
                            // NOTE 
                            //      There are two types of verify. 
                            //      As long as our version was too old 
                            //      we might not have had the needed type of verify.
                            //      The protocol will be updated - probably the verify will be removed 
                            //      because our bootloader verifies itself after upgrade.
                            if (!UpgradeMcu(image))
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
                        else if (image.m_TargetName == "AURORA")
                        {
                            if (!UpgradeAurora(image))
                            {
                                return;
                            }
                        }
                        else if (image.m_TargetName == "DSP")
                        {
                            if (!UpgradeDsp(image))
                            {
                                return;
                            }
                        }
                        // Image sections end at 100%. A settings section goes straight on to the
                        // next index.
                        this.ReportSectionProgress(100);
                    }
                    else if (fwItem is FirmwarePackage.FirmwareRequirement)
                    {
                        // Requirement has already been validated
                        this.ReportSectionProgress(100);
                    }

                    // Advances only after an item succeeded, since every failure returns before
                    // this point.
                    m_iCurrentProgressSection++;
                }

                RestoreBondingData();

                if (!CheckDeviceIntegrity())
                {
                    return;
                }

                result.bUpgradeSuccess = true;
                // e.Result is reassigned here, although the object was already stored at the
                // start.
                e.Result = result;
            }
            catch (Exception ex)
            {
                // bUpgradeSuccess stays false, and the exception goes to UploadFailed along with
                // the error text.
                result.eException = ex;
            }
        }

        /// <summary>
        /// Called by BackgroundWorker when DoWork ends. A success raises UploadSucceeded with null
        /// sender and arguments; otherwise UploadFailed carries the accumulated error text and any
        /// exception caught.
        /// </summary>
        private void BackgroundUpgrader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UpgradeResult result = e.Result as UpgradeResult;
            if (result.bUpgradeSuccess)
            {
                this.UploadSucceeded(null, null);
            }
            else
            {
                UpgradeFailedEventArgs failed = new UpgradeFailedEventArgs();
                failed.sErrorMessage = m_ErrorMessage;
                failed.eException = result.eException;
                this.UploadFailed(this, failed);
            }
        }

        private void BackgroundUpgrader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Turns the worker's progress back into the FirmwareProgressEventArgs built by
            // ReportSectionProgress.
            this.ProgressChanged(this, e.UserState as FirmwareProgressEventArgs);
        }

        /// <summary>
        /// Overall percentage = (estimates of finished sections + current estimate × section
        /// percent / 100) / total estimate. For example, estimates 1 s, 33 s and 5 s give a 39 s
        /// total. In section two at 50%, that is 1 + 16.5 = 17.5 s, or 44%, with 21.5 s remaining.
        /// An index past the list reports 100% with nothing remaining.
        /// </summary>
        private void ReportSectionProgress(int currentSectionProgress)
        {
            FirmwareProgressEventArgs progress = new FirmwareProgressEventArgs();
            if (m_SectionTimeEstimateList.Count > 0 && m_iCurrentProgressSection < m_SectionTimeEstimateList.Count)
            {
                // the total time is divided with the estimated times of all elapsed sections plus the current section
                TimeSpan totalProgress = new TimeSpan(0);
                for (int i = 0; i < m_iCurrentProgressSection; i++)
                {
                    totalProgress += m_SectionTimeEstimateList[i];
                }
                totalProgress += new TimeSpan((m_SectionTimeEstimateList[m_iCurrentProgressSection].Ticks * currentSectionProgress / 100));

                if (m_EstimatedTotal.Ticks == 0)
                {
                    progress.Percentage = 100;
                    progress.TimeRemaining = new TimeSpan(0);
                }
                else
                {
                    progress.Percentage = (int)((100 * totalProgress.Ticks) / (m_EstimatedTotal.Ticks));
                    progress.TimeRemaining = new TimeSpan(m_EstimatedTotal.Ticks - totalProgress.Ticks);
                }
            }
            else
            {
                progress.Percentage = 100;
                progress.TimeRemaining = new TimeSpan(0);
            }
            progress.CurrentSectionPercentage = currentSectionProgress;
            progress.CurrentSection = m_iCurrentProgressSection + 1; // human indexing
            progress.TotalSections = m_iProgressSectionCount;
            progress.CurrentDescription = m_sCurrentDescription;
            // Called from the worker thread. BackgroundWorker passes the progress object to
            // BackgroundUpgrader_ProgressChanged as UserState.
            m_BackgroundUpgrader.ReportProgress(progress.Percentage, progress);
        }

        private void SetSectionDescription(String sDescription)
        {
            m_sCurrentDescription = sDescription;
        }

        private void SetMainSectionCount(int iSections)
        {
            m_iProgressSectionCount = iSections;
        }

        /// <summary>
        /// Appends with ';' so several failures along one path all appear in the final message,
        /// most general last. Each message is also sent to tracing.
        /// </summary>
        private void LogError(String sError)
        {
            if (m_ErrorMessage.Length == 0)
            {
                m_ErrorMessage = sError;
            }
            else
            {
                m_ErrorMessage = m_ErrorMessage + ";" + sError;
            }

            // #LEDAXDMPROD-221
            TraceError(sError);
        }

        /// <summary>
        /// Reports Available only when the version query succeeds and the major version is 0. A
        /// failed query or any other major version reports NotAvailable. The event is raised
        /// synchronously on the caller's thread.
        /// </summary>
        public void QueryDeviceIntegrity()
        {
            byte major, minor, build, revision;
            if (!m_DeviceProtocol.InfoVersion(out major, out minor, out build, out revision) || (major != 0))
            {
                ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.NotAvailable));
            }
            else
            {
                ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.Available));
            }
        }

        public void ReconnectNotification()
        {
            // Later protocol calls, including those from a running upgrade, use the object
            // returned after the reconnect.
            m_DeviceProtocol = m_Device.GetProtocol();
        }

        // #LEDAXDMPROD-221
        [Conditional("TRACE")]
        private static void TraceInfo(string format, params object[] args)
        {
            // Calls to these three tracing methods are left out of the build unless TRACE is
            // defined. All of them write to the same named trace source.
            TraceService.Get("Galmeria.Cosmos.Enlil").Information(0, format, args);
        }

        // #LEDAXDMPROD-221
        [Conditional("TRACE")]
        private static void TraceWarn(string message)
        {
            TraceService.Get("Galmeria.Cosmos.Enlil").Warning(0, message);
        }

        // #LEDAXDMPROD-221
        [Conditional("TRACE")]
        private static void TraceError(string message)
        {
            TraceService.Get("Galmeria.Cosmos.Enlil").Error(0, message);
        }

        /// <summary>
        /// Passed as the worker argument from ProgramFirmware to DoWork.
        /// </summary>
        class UpgradeParameters
        {
            public String sPackagePath;
        }

        /// <summary>
        /// Stored in e.Result by DoWork and read in RunWorkerCompleted to pick which event is
        /// raised.
        /// </summary>
        class UpgradeResult
        {
            public bool bUpgradeSuccess;
            public Exception eException;
        }
    }
}
