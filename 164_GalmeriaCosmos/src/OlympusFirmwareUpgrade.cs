/*
 * Upgrades the firmware of a composite device from a package file and reports progress and outcome
 * through events. ValidatePackage checks the package against the device's product name and board.
 * BackgroundUpgrader_DoWork then estimates a duration for each package item and applies the items
 * in package order on the BackgroundWorker thread: settings writes, page-wise controller flash
 * programming with read-back verify, a DFU download to the Bluetooth chip, Aurora RAM or NVRAM
 * loading, and CPLD flashing. A reboot-based integrity check comes last. Progress is derived from
 * the list of section estimates and the current section index, fields that only the worker
 * updates. Every error is appended to m_ErrorMessage and delivered with UploadFailed when the
 * worker completes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
namespace Galmeria.Cosmos
{
    /// <summary>
    /// Implementation of the OlympusFirmwareUpgrade class
    /// </summary>
    [Export("Olympus", typeof(IFirmwareUpgrade))]
    public class OlympusFirmwareUpgrade : IFirmwareUpgrade
    {
        #region pif2
        /// <summary>
        /// Mode values returned by CsrDfuGetStatus. UpgradeCsr waits for IDLE before it starts a
        /// download and streams data only while the mode is DOWNLOAD. After the reset wait it fails
        /// on ERROR or on a DOWNLOAD mode that is still reported.
        /// </summary>
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_OFF = 0x0;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_IDLE = 0x1;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_UPLOAD = 0x2;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD = 0x3;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR = 0x4;
        private const uint ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_SUCCESS = 0x5;

        private const uint ENAUTILUSOUTPUT_CSRPS_GETSTATUS_MODE_PSMODE_OFF = 0x0;
        private const uint ENAUTILUSOUTPUT_CSRPS_GETSTATUS_MODE_PSMODE_BUSY = 0x0;
        private const uint ENAUTILUSOUTPUT_CSRPS_GETSTATUS_MODE_PSMODE_READY = 0x0;
        #endregion

        #region local constants
        /// <summary>
        /// Share, in percent, of an MCU flash section that belongs to the verify pass.
        /// WriteFlashMcu maps its progress onto 0..73 and VerifyFlashMcu maps its progress onto
        /// 73..100.
        /// </summary>
        private const int VERIFY_PERCENTAGE_MCU = 27;
        /// <summary>
        /// Used in several roles: the retry budget for bonding-data reads and writes, the modulus
        /// that throttles progress reports during the DFU transfer, and the width of the 90..100
        /// band for the reset wait.
        /// </summary>
        private const int WAIT_PERCENTAGE_CSR = 10;
        /// <summary>
        /// Seconds added to a section estimate when that item needs the device to switch between
        /// service mode and bootloader mode, as tracked by sCurrentSection in
        /// BackgroundUpgrader_DoWork.
        /// </summary>
        private const int MCU_RECONNECT_TIME = 4;

        /// <summary>
        /// Settings addresses, each made of a target, a collection and a key. Live bonding data
        /// sits on the Aurora target (collection 0x00, key 21). The backup copy sits on the MCU
        /// target in collection 0x08, with key 0x00 holding the data array and key 0x01 holding the
        /// stored byte count.
        /// </summary>
        private const byte KEY_TARGET_AURORA = 0x02;
        private const byte KEY_COLLECTION_AURORA_APPLICATION = 0x00;
        private const byte KEY_SETTING_AURORA_APPLICATION_BONDING_DATA = 21;
        private const byte KEY_TARGET_MCU = 0x00;
        private const byte KEY_COLLECTION_MCU_BONDINGDATA = 0x08;
        private const byte KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUP = 0x00;
        private const byte KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUPSIZE = 0x01;
        /// <summary>
        /// Fixed element count of the MCU backup array, 255. Backup, restore and clearing always
        /// move all 255 elements in chunks of 64, 64, 64 and 63.
        /// </summary>
        private const int KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP = 240 + 15;

        #endregion

        #region Fields
        /// <summary>
        /// Device whose protocol object carries every command in this class; it is set once in the
        /// constructor.
        /// </summary>
        private OlympusDevice m_Device;
        /// <summary>
        /// Package that passed ValidatePackage in the last worker run.
        /// </summary>
        private FirmwarePackage m_Package;
        private BackgroundWorker m_BackgroundUpgrader;
        /// <summary>
        /// One estimate per settings item, per requirement and per image whose target is MCU,
        /// IFLASH, CSR or AURORA, plus a final 5 s entry for the integrity check. It is null until
        /// the worker builds it, and ReportSectionProgress reads it without a null check.
        /// </summary>
        private List<TimeSpan> m_SectionTimeEstimateList;
        /// <summary>
        /// Reported as TotalSections in every progress event; the constructor and the worker set it
        /// to 1, and only SetMainSectionCount changes it otherwise.
        /// </summary>
        private int m_iProgressSectionCount;
        /// <summary>
        /// Zero-based index of the package item being applied. DoWork increments it after each
        /// item, and ReportSectionProgress uses it to index m_SectionTimeEstimateList.
        /// </summary>
        private int m_iCurrentProgressSection;
        /// <summary>
        /// Text sent as CurrentDescription with each progress report. SetSectionDescription sets
        /// it, and DoWork clears it before the execution loop.
        /// </summary>
        private string m_sCurrentDescription;
        /// <summary>
        /// Sum of all section estimates. When it is zero, ReportSectionProgress reports 100 % and
        /// no remaining time.
        /// </summary>
        private TimeSpan m_EstimatedTotal;
        /// <summary>
        /// Product name read from the device, or "virtual". It must equal the package's and the
        /// settings definition's device name, and WriteFlashMcu passes it in lower case to
        /// FlashOpen.
        /// </summary>
        private string m_DeviceName = string.Empty;
        /// <summary>
        /// Errors joined with ';' by LogError. ValidateFirmware and each worker run clear it.
        /// </summary>
        private string m_ErrorMessage = string.Empty;
        #endregion

        #region FirmwareUpgrade events
        /// <summary>
        /// Implementation of the FirmwareUpgradeStarted event in IFirmwareUpgrade.  This event supplies no event arg.
        /// </summary>
        public event EventHandler FirmwareUpgradeStarted = delegate
        {
            //we subscribe an empty delegate by default so we don't have to test to see if there are any listeners 
            //before we raise this event.
        };

        /// <summary>
        /// Implementation of the FirmwareUpgradeStopped event in IFirmwareUpgrade.
        /// </summary>
        public event EventHandler FirmwareUpgradeStopped = delegate
        {
            //we subscribe an empty delegate by default so we don't have to test to see if there are any listeners 
            //before we raise this event.
        };

        /// <summary>
        /// Implementation of the ProgressChanged event in IFirmwareUpgrade.  This event supplies an event arg of type FirmwareProgressEventArgs
        /// </summary>
        public event EventHandler<FirmwareProgressEventArgs> ProgressChanged = delegate
        {
            //we subscribe an empty delegate by default so we don't have to test to see if there are any listeners 
            //before we raise this event.
        };

        /// <summary>
        /// Implementation of the UploadSucceeded event in IFirmwareUpgrade.  This event supplies an event arg of type EventArgs
        /// </summary>
        public event EventHandler UploadSucceeded = delegate
        {
            //we subscribe an empty delegate by default so we don't have to test to see if there are any listeners 
            //before we raise this event.
        };

        /// <summary>
        /// Implementation of the UploadFailed event in IFirmwareUpgrade.  This event supplies an event arg of type UpgradeFailedEventArgs
        /// </summary>
        public event EventHandler<UpgradeFailedEventArgs> UploadFailed = delegate
        {
            //we subscribe an empty delegate by default so we don't have to test to see if there are any listeners 
            //before we raise this event.
        };

        /// <summary>
        /// Implementation of the ReportDeviceIntegrity event in IFirmwareUpgrade.  This event supplies an event arg of type EventArgs&lt;DeviceIntegrity&gt;
        /// </summary>
        public event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity = delegate
        {
            //we subscribe an empty delegate by default so we don't have to test to see if there are any listeners 
            //before we raise this event.
        };
        #endregion

        #region Constructor
        /// <summary>
        /// The class constructor.
        /// </summary>
        /// <param name="device">Device being updated</param>
        [ImportingConstructor]
        public OlympusFirmwareUpgrade([Import] OlympusDevice device)
        {
            // Reading the product name needs an open device. A closed device is opened only for
            // this query and closed again, so the caller's open state is unchanged. Virtual
            // devices skip the query and get the name "virtual".
            bool bResult = false;
            if (!device.IsVirtual)
            {
                if (!device.IsOpen)
                {
                    device.Open(); //Open device to retrieve DeviceName.
                    bResult = device.GetProduct(out m_DeviceName);
                    device.Close();
                }
                else
                {
                    bResult = device.GetProduct(out m_DeviceName);
                }
            }
            else
            {
                bResult = true;
                m_DeviceName = "virtual"; //match "virtual" in firmware package 
            }
            // Without a product name no package can be matched, so construction fails with an
            // IOException instead of returning an instance.
            if (!bResult)
                throw new IOException("OlympusFirmwareUpgrade => Failed to retrieve product name from device");
            TraceInfo("FirmwareUpgrade module loaded for " + m_DeviceName);

            // Progress starts as one section with no estimates. ReportSectionProgress dereferences
            // m_SectionTimeEstimateList, so it can only run after DoWork has built that list.
            m_iProgressSectionCount = 1;
            m_iCurrentProgressSection = 0;
            m_sCurrentDescription = string.Empty;
            m_SectionTimeEstimateList = null;

            m_Device = device;
            // DoWork runs on a thread-pool thread. RunWorkerCompleted and ProgressChanged are
            // posted to the SynchronizationContext captured by RunWorkerAsync, so subscribers to
            // the public events receive them there rather than on the worker thread.
            m_BackgroundUpgrader = new BackgroundWorker();
            m_BackgroundUpgrader.WorkerReportsProgress = true;
            m_BackgroundUpgrader.WorkerSupportsCancellation = true;
            m_BackgroundUpgrader.DoWork += new DoWorkEventHandler(BackgroundUpgrader_DoWork);
            m_BackgroundUpgrader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundUpgrader_RunWorkerCompleted);
            m_BackgroundUpgrader.ProgressChanged += new ProgressChangedEventHandler(BackgroundUpgrader_ProgressChanged);
        }
        #endregion

        #region IFirmwareUpgrade Members
        #region Helpers
        /// <summary>
        /// A package is accepted only when its device name equals m_DeviceName and at least one
        /// firmware entry names the current board. Only the first such entry is examined. Its
        /// VERSION_LOADER requirements need a bootloader version at or above the stated one. If the
        /// bootloader version cannot be read, the device is taken to be in service mode and is
        /// accepted only when its firmware version is below 0.8.2. An unknown requirement type is
        /// logged, which adds to m_ErrorMessage, but does not reject the package.
        /// </summary>
        private bool ValidatePackage(FirmwarePackage package)
        {
            if (package.m_DeviceName != this.m_DeviceName)
            {
                LogError("The loaded package is not compatible with"+package.m_DeviceName+" device");
                return false;
            }
            // Board sends an InfoBoard query each time it is read, so it is read once here before
            // the loop.
            string sBoardName = Board;
            FirmwarePackage.Firmware firmware = null;
            foreach (FirmwarePackage.Firmware swRelease in package.m_FirmwareList)
            {
                if (swRelease.m_HardwareName == sBoardName)
                {
                    firmware = swRelease;
                    // Check including requirements, the current version must be equal or higher 
                    //  than specified.
                    foreach (FirmwarePackage.IFirmwareItem item in swRelease.m_FirmwareItemList)
                    {
                        if (item is FirmwarePackage.FirmwareRequirement)
                        {
                            FirmwarePackage.FirmwareRequirement req = (FirmwarePackage.FirmwareRequirement)item;
                            if (req.m_sType.Equals("VERSION_LOADER"))
                            {
                                Version cver;
                                if (m_Device.GetBootloaderVersion(out cver))
                                {
                                    // Bootloader
                                    if (cver < req.m_Version)
                                    {
                                        LogError("Board does not meet version requirements for upgrade: " + cver.ToString() + " < " + req.m_Version.ToString());
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Service mode
                                    if (m_Device.GetFirmwareVersion(out cver))
                                    {
                                        // Firmware 0.8.2 or later is expected to answer the
                                        // bootloader version query, so failing to get it there is
                                        // an error. Older firmware passes without any version
                                        // comparison.
                                        if (cver >= new Version("0.8.2"))
                                        {
                                            LogError("Unable to get bootloader version from device with version " + cver.ToString());
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        LogError("Communication failed while getting firmware version");
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                LogError("Unsupported REQUIREMENT type:" + req.m_sType);
                            }
                        }
                    }
                    // Stops at the first firmware entry whose hardware name matches, so a later
                    // entry for the same board is never checked.
                    break;
                }
            }
            if (firmware == null)
            {
                LogError("The firmware in this package is not compatible with attached device");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Return the last error message text.
        /// </summary>
        /// <returns>Error text.</returns>
        public string ErrorMessage()
        {
            // After a failed run this holds every logged error joined with ';', in the order they
            // occurred.
            return m_ErrorMessage;
        }
        /// <summary>
        /// Reads the entire file into buffer, using the size from FileInfo. Any exception, such as
        /// a missing file or denied access, is written to the console and returned as false with
        /// buffer left null.
        /// </summary>
        private bool LoadBinaryFile(string sFilename, out byte[] buffer)
        {
            buffer = null;

            try
            {
                BinaryReader reader = new BinaryReader(new FileStream(sFilename, FileMode.Open, FileAccess.Read));
                long length = new FileInfo(sFilename).Length;
                buffer = reader.ReadBytes((int)length);
                reader.Close();
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Exception caught in process: {0}", e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Size of the DFU suffix at the end of a DFU file. UpgradeCsr sends only the bytes before
        /// it.
        /// </summary>
        const int iDFU_SUFFIX_SIZE = 16;

        /// <summary>
        /// Returns true when the CRC stored little-endian in the last four bytes equals
        /// Crc32_CheckSumCsrStyle over all preceding bytes. The other suffix fields are read at
        /// their DFU offsets: vendor, product, bcdDevice, bcdDFU, the three signature bytes and the
        /// suffix length.
        /// </summary>
        private bool DfuFileValid(byte[] image)
        {
            Crc32 crc_csr = new Crc32();

            int iStartOfSuffix = image.Length - iDFU_SUFFIX_SIZE;
            // A file of 16 bytes or fewer leaves no payload in front of the suffix. For example, a
            // length of 16 gives a start of 0 and is rejected.
            if (iStartOfSuffix <= 0)
            {
                LogError("CSR DFU File too small");
                return false;
            }
            // BitConverter reads in host byte order, and the DFU suffix stores these fields
            // little-endian.
            UInt16 DFU_Vendor_ID = BitConverter.ToUInt16(image, iStartOfSuffix + 0);
            UInt16 DFU_Product_ID = BitConverter.ToUInt16(image, iStartOfSuffix + 2);
            UInt16 DFU_Bcd_Version = BitConverter.ToUInt16(image, iStartOfSuffix + 4); ;
            UInt16 DFU_Suffix = BitConverter.ToUInt16(image, iStartOfSuffix + 6);
            byte DFU_Letter_U = image[iStartOfSuffix + 8];// must be U
            byte DFU_Letter_F = image[iStartOfSuffix + 9];// must be F
            byte DFU_Letter_D = image[iStartOfSuffix + 10];// must be D
            byte DFU_Letter_Length = image[iStartOfSuffix + 11];//must be 0x10
            UInt32 DFU_CRC = BitConverter.ToUInt32(image, iStartOfSuffix + 12);
            // The CRC covers everything except its own four bytes. For a 1000-byte file that is
            // bytes 0..995.
            UInt32 crcFileImage = crc_csr.Crc32_CheckSumCsrStyle(image, (UInt32)image.Length - 4);

            if (crcFileImage != DFU_CRC)
            {
                LogError("CSR DFU File CRC mismatch");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads and validates the image here as well, so an unreadable or corrupt Bluetooth image
        /// aborts the run before anything is written. The estimate is 3 s settling, plus length /
        /// 10000 whole seconds, plus 5 s reset and reconnect. For example, 250,000 bytes gives 3 +
        /// 25 + 5 = 33 s.
        /// </summary>
        private bool EstimateCsr(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            byte[] image_csr = null;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image_csr))
            {
                time = new TimeSpan(0, 0, 0);
                LogError("Could not find CSR image: \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }
            if (!DfuFileValid(image_csr))
            {
                time = new TimeSpan(0, 0, 0);
                LogError("CSR DFU file invalid");
                return false;
            }
            const int DOWNLOAD_RATE = 10000; /*10KB/s*/
            int iDownloadTimeSec = image_csr.Length / DOWNLOAD_RATE;
            int iSettlingTimeSec = 3;
            int iResetReconnectTimeSec = 5;
            time = new TimeSpan(0, 0, iSettlingTimeSec + iDownloadTimeSec + iResetReconnectTimeSec);
            return true;
        }

        /// <summary>
        /// Counts the non-zero entries among the first BufferLength elements. BackupBondingData
        /// uses this count to compare how full the live bonding data and the stored copy are. For
        /// example, {5, 0, 9, 0} with length 4 gives 2.
        /// </summary>
        private UInt16 NumberOfNoneZeros(uint[] Buffer, UInt16 BufferLength)
        {
            UInt16 iResult = 0;
            for (int i = 0; i < BufferLength; i++)
            {
                if (Buffer[i] != 0)
                    iResult++;
            }
            return iResult;
        }
        /// <summary>
        /// Copies the Aurora bonding data into the MCU backup area. It switches to service mode,
        /// reads the Aurora size, and reads the data in chunks of up to 64 items, packing four
        /// items per 32-bit word. It then compares this with the stored backup by counting non-zero
        /// words. An existing backup with more non-zero words is kept; otherwise all 255 words and
        /// the size key are written. It returns false on any failure. The caller ignores the
        /// result.
        /// </summary>
        private bool BackupBondingData()
        {
            byte status;

            UInt16 iBondingDataSize = 0;
            UInt16 iBondingDataBufferSize = 0;
            const UInt16 MAX_BACKUP_DATA_SIZE_BYTES = (int)KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP;
            uint[] iBondingData = new uint[MAX_BACKUP_DATA_SIZE_BYTES];
            UInt16 iProcessed = 0;
            UInt16 iProcessedBackup = 0;
            int iTimeOut = WAIT_PERCENTAGE_CSR;
            bool reInitEEPROM = true;
            UInt16 iNumberOfNoneZerosAurora = 0;
            UInt16 iNumberOfNoneZerosMcu = 0;
            bool bCommError = false;

            for (int i = 0; i < MAX_BACKUP_DATA_SIZE_BYTES; i++)
                iBondingData[i] = 0x00U;


            if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_SERVICE))
            {
                return false;
            }

            // The settings interface answers with status 0x01 on success. Any other status is
            // treated like a failed call.
            if (m_Device.GetOlympusProtocol().SettingsInterfaceOpen(KEY_TARGET_AURORA, out status) == false || status != 0x01)
            {
                return false;
            }
            // Up to 21 attempts, 100 ms apart, to read the key size, since the loop test
            // decrements after each try. A positive retryCount afterwards is taken as success.
            int retryCount = 20;
            uint upperlimit, actulsize;
            do
            {
                if (m_Device.GetOlympusProtocol().SettingsInterfaceReadKeySize(KEY_TARGET_AURORA, KEY_COLLECTION_AURORA_APPLICATION, KEY_SETTING_AURORA_APPLICATION_BONDING_DATA, out upperlimit, out actulsize, out status) == false || status != 0x01)
                {
                    Thread.Sleep(100);
                    continue;
                }
                else
                    break;
            } while (retryCount-- > 0);
            if (retryCount > 0)
            {
                // The live size must equal the key's upper limit. A partly filled key is not
                // backed up, and the interface is closed before returning.
                if (upperlimit != actulsize)
                {
                    LogError("Backup: Actual bonding data size " + actulsize + " does not match expected size " + upperlimit);
                    m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_AURORA, out status);
                    return false;
                }
                else
                    iBondingDataSize = (UInt16)upperlimit;

                // Number of 32-bit words that the packed bytes occupy, used only to limit the
                // non-zero comparison. For example, 100 items give 100 / 4 + 1 = 26 words.
                iBondingDataBufferSize = (UInt16)(iBondingDataSize / 4 + 1);
            }
            else
            {
                LogError("Failed to get bonding data size");
                m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_AURORA, out status);
                return false;
            }
            // A failed chunk is retried without advancing iProcessed, because continue in a
            // do-while jumps to the condition.
            do
            {
                int[] value_it;
                UInt16 noOfSettingsItemsToRead = (UInt16)(iBondingDataSize - iProcessed);
                if (noOfSettingsItemsToRead > 64) noOfSettingsItemsToRead = 64;
                if (m_Device.GetOlympusProtocol().SettingsInterfaceReadArray(KEY_TARGET_AURORA, KEY_COLLECTION_AURORA_APPLICATION, KEY_SETTING_AURORA_APPLICATION_BONDING_DATA, iProcessed, noOfSettingsItemsToRead, out value_it, out status) == false || status != 0x01)
                {
                    // The first read failure runs a one-time CPLD address re-initialisation and
                    // retries the same chunk. Later failures get WAIT_PERCENTAGE_CSR further
                    // retries, one second apart, before the read is marked as a communication
                    // error.
                    if (reInitEEPROM)
                    {
                        reInitEEPROM = false;
                        if (m_Device.GetOlympusProtocol().CpldOpen(out status) == true)
                        {
                            m_Device.GetOlympusProtocol().CpldInitializeCpldAddress(out status);
                            m_Device.GetOlympusProtocol().CpldClose();
                        }
                        continue;
                    }
                    else
                    {
                        if (iTimeOut-- > 0)
                        {
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            LogError("Reading bonding data for backup failed");
                            bCommError = true;
                            break;
                        }
                    }
                }
                // Item n goes into byte n % 4 of word n / 4. For example, items 0..3 with values
                // 0x11, 0x22, 0x33 and 0x44 become word 0 = 0x44332211.
                for (int i = 0; i < noOfSettingsItemsToRead; i++)
                {
                    UInt16 index = (UInt16)((iProcessed + i) / 4);//our bonding data buffer is based on bytes for every array element, aurora-side is based on 32bit for every element
                    UInt16 shiftBits = (UInt16)(((iProcessed + i) - index * 4) * 8);
                    iBondingData[index] |= (uint)value_it[i] << shiftBits;
                }
                iProcessed += noOfSettingsItemsToRead;
            } while (iProcessed < iBondingDataSize);
            m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_AURORA, out status);
            iNumberOfNoneZerosAurora = NumberOfNoneZeros(iBondingData, iBondingDataBufferSize);

            // After a read error the method returns before touching the MCU, so an incomplete read
            // never overwrites an existing backup.
            if (!bCommError)
            {
                if (m_Device.GetOlympusProtocol().SettingsInterfaceOpen(KEY_TARGET_MCU, out status) == false || status != 0x01)
                {
                    return false;
                }
                else
                {
                    int iValue;
                    // If the stored size is unreadable or differs from the live size, no
                    // comparison is made. iNumberOfNoneZerosMcu then stays 0 and the backup below
                    // is always written.
                    if ((m_Device.GetOlympusProtocol().SettingsInterfaceRead(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUPSIZE, out iValue, out status) == false) || (status != 0x01) || (iValue != iBondingDataSize))
                    {
                        // MCU does not provide a valid size -> probably never backed up
                        // simple approach to reduce number of NVM write cycles -> no compare
                    }
                    else
                    {
                        // Reads all 255 stored words. If this read fails, the count stays 0 and
                        // the stored copy is overwritten.
                        UInt16 iProcessed_Mcu = 0;
                        bool bCommError_mcu = false;
                        uint[] iMcuData = new uint[MAX_BACKUP_DATA_SIZE_BYTES];
                        //check if we are different...
                        do
                        {
                            int[] value_it;
                            UInt16 noOfSettingsItemsToRead = (UInt16)(MAX_BACKUP_DATA_SIZE_BYTES - iProcessed_Mcu);
                            if (noOfSettingsItemsToRead > 64) noOfSettingsItemsToRead = 64;
                            if (m_Device.GetOlympusProtocol().SettingsInterfaceReadArray(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUP, iProcessed_Mcu, noOfSettingsItemsToRead, out value_it, out status) == false || status != 0x01)
                            {
                                bCommError_mcu = true;
                                break;
                            }
                            for (int i = 0; i < noOfSettingsItemsToRead; i++)
                                iMcuData[iProcessed_Mcu + i] = (uint)value_it[i];
                            iProcessed_Mcu += noOfSettingsItemsToRead;
                        } while (iProcessed_Mcu < MAX_BACKUP_DATA_SIZE_BYTES);
                        if (!bCommError_mcu)
                            iNumberOfNoneZerosMcu = NumberOfNoneZeros(iMcuData, iBondingDataBufferSize);
                    }
                    // The existing backup is kept only when it holds more non-zero words than the
                    // live data. For example, 5 live words against 8 stored returns true without
                    // writing, while equal counts lead to an overwrite.
                    if (iNumberOfNoneZerosAurora < iNumberOfNoneZerosMcu)
                    {
                        //only update for less bond connections
                        m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
                        return true;
                    }
                    // Writes all 255 packed words, cast to int, in chunks of 64, 64, 64 and 63,
                    // starting at offset 0 of the backup key.
                    do
                    {
                        int[] value_it = new int[64];
                        UInt16 noOfSettingsItemsToRead = (UInt16)(MAX_BACKUP_DATA_SIZE_BYTES - iProcessedBackup);
                        if (noOfSettingsItemsToRead > 64) noOfSettingsItemsToRead = 64;
                        for (int i = 0; i < noOfSettingsItemsToRead; i++)
                            value_it[i] = (int)iBondingData[iProcessedBackup + i];

                        if (m_Device.GetOlympusProtocol().SettingsInterfaceWriteArray(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUP, iProcessedBackup, noOfSettingsItemsToRead, value_it, out status) == false || status != 0x01)
                        {
                            m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
                            return false;
                        }
                        iProcessedBackup += noOfSettingsItemsToRead;
                    } while (iProcessedBackup < MAX_BACKUP_DATA_SIZE_BYTES);

                    // The size key is written only after every data chunk succeeded.
                    // RestoreBondingData requires this size to match the live Aurora size.
                    if (m_Device.GetOlympusProtocol().SettingsInterfaceWrite(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUPSIZE, iBondingDataSize, out status) == false || status != 0x01)
                    {
                        LogError("Failed to store mcu bonding backup size");
                        m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
                        return false;
                    }
                    m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the MCU backup back into the Aurora. It waits until the Aurora answers over PIF2,
        /// checks that the stored size equals the Aurora key size, and reads all 255 stored words.
        /// It then unpacks one byte per Aurora item and writes the items in chunks of 64. Finally
        /// it zeroes the backup area and its size key. Any failure is logged and ends the restore;
        /// the upgrade itself continues.
        /// </summary>
        private void RestoreBondingData()
        {
            bool bCommError = false;
            byte status;
            UInt16 iSettingsItemsProcessed = 0;
            int retryCount = 0;
            UInt16 backupSize = (int)KEY_SETTING_TOTAL_SIZE_MCU_BONDINGDATA_BONDINGBACKUP;
            uint[] tempSettings = new uint[backupSize];
            UInt16 backupProcessed = 0;
            UInt16 backupWritten = 0;

            if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_SERVICE))
            {
                return;
            }
            //on a warm reset, Aurora may neet some time to complete its power cycle, so try for a couple of times
            IAurora aurora = m_Device.Aurora;
            if (aurora == null)
            {
                LogError("Aurora not supported");
                return;
            }
            IAuroraPif2 aurora_pif2 = aurora.GetAuroraPif2;
            if (aurora_pif2 == null)
            {
                LogError("Aurora PIF2 not supported");
                return;
            }
            // Up to 41 attempts, 100 ms apart. A caught exception is logged and retried, and each
            // one is appended to m_ErrorMessage even if a later attempt succeeds. A not-ready
            // Aurora ends the restore at once.
            retryCount = 40;
            do
            {
                try
                {
                    aurora_pif2.Open();
                    //After power cycle by service mode, the Aurora is initializing, so wait for max. 5 seconds for getting ready to program...
                    if (!WaitAuroraReady(aurora_pif2))
                    {
                        LogError("Aurora not ready for restore of bonding data");
                        return;
                    }
                    break;
                }
                catch (Exception ex)
                {
                    LogError(ex.Message);
                }
                finally
                {
                    // The PIF2 channel is opened only to check readiness and is closed on every
                    // path before the settings protocol is used.
                    aurora_pif2.Close();
                }
                Thread.Sleep(100);
            } while (retryCount-- > 0);
            if (retryCount <= 0)
            {
                LogError("Unable to access I2C to Aurora");
                return;
            }
            if (m_Device.GetOlympusProtocol().SettingsInterfaceOpen(KEY_TARGET_AURORA, out status) == false || status != 0x01)
            {
                LogError("Failed to open Aurora settings interface");
                return;
            }
            else
            {
                uint upperlimit, actulsize;
                if (m_Device.GetOlympusProtocol().SettingsInterfaceReadKeySize(KEY_TARGET_AURORA, KEY_COLLECTION_AURORA_APPLICATION, KEY_SETTING_AURORA_APPLICATION_BONDING_DATA, out upperlimit, out actulsize, out status) == false || status != 0x01)
                {
                    LogError("Failed to get bonding data size");
                    m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_AURORA, out status);
                    return;
                }
                else
                {
                    if (upperlimit != actulsize)
                    {
                        LogError("Restore: Actual bonding data size " + actulsize + " does not match expected size " + upperlimit);
                        m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_AURORA, out status);
                        return;
                    }
                    // From here iSettingsItemsProcessed holds the Aurora bonding item count, which
                    // is the number of items to write back.
                    iSettingsItemsProcessed = (UInt16)upperlimit;
                }
            }

            if (m_Device.GetOlympusProtocol().SettingsInterfaceOpen(KEY_TARGET_MCU, out status) && status == 0x01)
            {
                int iValue;
                if ((m_Device.GetOlympusProtocol().SettingsInterfaceRead(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUPSIZE, out iValue, out status) == false) || (status != 0x01))
                {
                    LogError("Failed to get mcu bonding data size");
                    m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
                    return;
                }
                else
                {
                    // The stored size must equal the live Aurora size. A backup cleared by an
                    // earlier restore has size 0 and stops the restore here.
                    if (iValue != iSettingsItemsProcessed)
                    {
                        LogError("Restore: Mcu bonding data size " + iValue + " does not match expected size " + iSettingsItemsProcessed);
                        m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
                        return;
                    }
                }
                int[] value_it = new int[64];
                do
                {
                    int noOfSettingsItemsToRead = (int)(backupSize - backupProcessed);
                    if (noOfSettingsItemsToRead > 64) noOfSettingsItemsToRead = 64;
                    if (m_Device.GetOlympusProtocol().SettingsInterfaceReadArray(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUP, backupProcessed, (UInt16)noOfSettingsItemsToRead, out value_it, out status) == false || status != 0x01)
                    {
                        LogError("Reading bonding data back from backup failed");
                        bCommError = true;
                        break;
                    }
                    for (int i = 0; i < noOfSettingsItemsToRead; i++)
                        tempSettings[backupProcessed + i] = (uint)value_it[i];
                    backupProcessed += (UInt16)noOfSettingsItemsToRead;
                } while (backupProcessed < backupSize);
                m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
            }
            else
            {
                LogError("Opening MCU settings for reading bonding data backup failed");
                return;
            }
            if (bCommError)
                return;

            if (m_Device.GetOlympusProtocol().SettingsInterfaceOpen(KEY_TARGET_AURORA, out status) == false || status != 0x01)
            {
                LogError("Opening Aurora settings for writing back bonding data failed");
                return;
            }
            else
            {
                int[] value_it = new int[64];
                retryCount = WAIT_PERCENTAGE_CSR;
                do
                {
                    // This reverses the packing in BackupBondingData. Item n is byte n % 4 of word
                    // n / 4. For example, item 5 is (word 1 >> 8) & 0xFF.
                    int noOfSettingsItemsToGet = (int)(iSettingsItemsProcessed - backupWritten);
                    if (noOfSettingsItemsToGet > 64) noOfSettingsItemsToGet = 64;

                    for (int i = 0; i < noOfSettingsItemsToGet; i++)
                    {
                        UInt16 index = (UInt16)((backupWritten + i) / 4);//our bonding data buffer is based on bytes for every array element, aurora-side is based on 32bit for every element
                        UInt16 shiftBits = (UInt16)(((backupWritten + i) - index * 4) * 8);
                        value_it[i] = (int)((tempSettings[index] >> shiftBits) & 0xFF);
                    }

                    if (m_Device.GetOlympusProtocol().SettingsInterfaceWriteArray(KEY_TARGET_AURORA, KEY_COLLECTION_AURORA_APPLICATION, KEY_SETTING_AURORA_APPLICATION_BONDING_DATA, backupWritten, (UInt16)noOfSettingsItemsToGet, value_it, out status) == false || status != 0x01)
                    {
                        // A failed chunk is rewritten without advancing backupWritten. The budget
                        // of WAIT_PERCENTAGE_CSR retries, one second apart, is shared by all
                        // chunks and is not reset per chunk.
                        if (retryCount-- > 0)
                        {
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            LogError("Writing bonding data back from backup failed");
                            bCommError = true;
                            break;
                        }
                    }
                    backupWritten += (UInt16)noOfSettingsItemsToGet;
                } while (backupWritten < iSettingsItemsProcessed);
                m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_AURORA, out status);
            }
            if (bCommError)
                return;

            // Zeroes all 255 backup words and then the size. A failed chunk stops the zeroing
            // loop, but the size is still written to zero afterwards.
            if (m_Device.GetOlympusProtocol().SettingsInterfaceOpen(KEY_TARGET_MCU, out status) == false || status != 0x01)
            {
                LogError("Opening MCU settings for clearing bonding data backup area failed");
                return;
            }
            else
            {
                int[] value_it = new int[64];
                for (int i = 0; i < 64; i++) value_it[i] = 0x00;
                backupWritten = 0;
                do
                {
                    int noOfSettingsItemsToClear = (int)(backupSize - backupWritten);
                    if (noOfSettingsItemsToClear > 64) noOfSettingsItemsToClear = 64;
                    if (m_Device.GetOlympusProtocol().SettingsInterfaceWriteArray(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUP, backupWritten, (UInt16)noOfSettingsItemsToClear, value_it, out status) == false || status != 0x01)
                    {

                        LogError("Bonding data backup area clearing failed");
                        bCommError = true;
                        break;
                    }
                    backupWritten += (UInt16)noOfSettingsItemsToClear;
                } while (backupWritten < backupSize);
                // Also clear bondinf data size
                int iValue = 0;
                if (m_Device.GetOlympusProtocol().SettingsInterfaceWrite(KEY_TARGET_MCU, KEY_COLLECTION_MCU_BONDINGDATA, KEY_SETTING_MCU_BONDINGDATA_BONDINGBACKUPSIZE, iValue, out status) == false || status != 0x01)
                {

                    LogError("Bonding data size clearing failed");
                    m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
                    return;
                }
                m_Device.GetOlympusProtocol().SettingsInterfaceClose(KEY_TARGET_MCU, out status);
            }

        }
        private bool UpgradeCsr(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            // Progress and description are set before the mode switch, so a failed switch still
            // shows this section. FirmwareUpgradeStarted is raised only after service mode is
            // reached, and the finally block pairs it with FirmwareUpgradeStopped.
            SetSectionDescription("Writing Bluetooth Flash");
            ReportSectionProgress(0);
            if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_SERVICE))
            {
                LogError("Failed to enter service mode");
                return false;
            }
            FirmwareUpgradeStarted(this, new EventArgs());
            try
            {
                // The Bluetooth core is reset before the image is loaded and the DFU interface is
                // opened.
                m_Device.ResetBluecore();

                byte[] image_csr;
                if (!LoadBinaryFile(imageDescriptor.m_FileName, out image_csr))
                {
                    LogError("Could not find CSR image: \"" + imageDescriptor.m_FileName + "\"");
                    return false;
                }
                if (!DfuFileValid(image_csr))
                {
                    LogError("CSR DFU file invalid");
                    return false;
                }
                // A close is issued before the open, and a failure of either call aborts the
                // upgrade.
                byte status = 1;
                if (!m_Device.GetOlympusProtocol().CsrDfuClose(out status))
                {
                    LogError("CsrDfuClose failed");
                    return false;
                }
                if (!m_Device.GetOlympusProtocol().CsrDfuOpen(out status))
                {
                    LogError("CsrDfuOpen failed");
                    return false;
                }

                uint uiCsrDfuMode;
                int iCsrDfuMaxDataTransfer;
                int iCsrDfuBuildStatus;
                int iTryCount = 20;
                // Polls every 500 ms, up to 20 times (about 10 s), until the mode is IDLE. A
                // failed status call aborts at once, and the 20th poll without IDLE is an error.
                for (int i = 0; i < iTryCount; ++i)
                {
                    Thread.Sleep(500);
                    if (!m_Device.GetOlympusProtocol().CsrDfuGetStatus(out uiCsrDfuMode, out iCsrDfuMaxDataTransfer, out iCsrDfuBuildStatus))
                    {
                        LogError("CsrDfuGetStatus failed");
                        return false;
                    }
                    if (uiCsrDfuMode == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_IDLE)
                        break;
                    if (i == iTryCount - 1)
                    {
                        LogError("Can't set CSR device into DFU mode. Please reset device first");
                        return false;
                    }
                }

                UInt32 downloadResult;
                UInt16 bSuggestedTransferSize, bStatusResult, bErrorState, statusString, subStatus, pollingTimeout, statusResult;
                // The download is announced with the full file length, suffix included. A
                // downloadResult other than 0 means the chip did not enter download mode.
                if (!m_Device.GetOlympusProtocol().CsrDfuDownload((uint)image_csr.Length, out downloadResult,
                    out bSuggestedTransferSize, out bStatusResult, out bErrorState,
                    out statusString, out subStatus, out pollingTimeout, out statusResult))
                {
                    LogError("CsrDfuDownload failed");
                    return false;
                }
                if (downloadResult != 0x00)
                {
                    LogError("Failed to enter CSR upload mode");
                    return false;
                }

                byte[] buffer = new byte[256];
                int iHandledLength = 0;
                int iPayload = image_csr.Length - iDFU_SUFFIX_SIZE;
                uint uiDataSent;
                // Each pass polls the status first. The loop ends when the chip leaves DOWNLOAD
                // mode, when every payload byte has been sent, or when a status call fails. A zero
                // max-transfer value means the chip is not ready for data and the loop simply
                // polls again.
                while (true)
                {
                    Thread.Sleep(1);
                    if (!m_Device.GetOlympusProtocol().CsrDfuGetStatus(out uiCsrDfuMode, out iCsrDfuMaxDataTransfer, out iCsrDfuBuildStatus))
                    {
                        LogError("CsrDfuGetStatus failed");
                        break;
                    }

                    if (uiCsrDfuMode != ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD ||
                        iHandledLength >= iPayload)
                        break;

                    if (iCsrDfuMaxDataTransfer > 0)
                    {
                        // Packet size is the smallest of the chip's maximum, 256 and the bytes
                        // remaining. For example, with 600 payload bytes and a 512-byte maximum,
                        // the packets are 256, 256 and 88.
                        int iPacketLength = iCsrDfuMaxDataTransfer;
                        if (iPacketLength > 256) iPacketLength = 256;
                        int iRemaining = iPayload - iHandledLength;
                        if (iRemaining < iPacketLength) iPacketLength = iRemaining;

                        for (int i = 0; i < iPacketLength; i++)
                            buffer[i] = image_csr[i + iHandledLength];

                        if (!m_Device.GetOlympusProtocol().CsrDfuWrite((uint)iPacketLength, buffer, out uiDataSent))
                        {
                            LogError("CsrDfuWrite failed");
                            return false;
                        }
                        // The position advances by the count the chip reports as sent, so a short
                        // write resends the rest on the next pass.
                        iHandledLength += (int)uiDataSent;
                    }
                    // Reports progress only while (handled / 100) is a multiple of 10, that is for
                    // handled counts 0..99, 1000..1099 and so on. The transfer is scaled onto
                    // 0..90. For example, 50,000 of 100,000 bytes reports 45.
                    if (iHandledLength / 100 % WAIT_PERCENTAGE_CSR == 0) ReportSectionProgress((90 * iHandledLength) / image_csr.Length);
                }
                // A zero-length DFU download marks the end of the transfer. It is sent even when
                // the loop ended on a failed status call.
                if (!m_Device.GetOlympusProtocol().CsrDfuWrite(0x00, buffer, out uiDataSent))
                {
                    LogError("CsrDfuWrite failed");
                    return false;
                }
                SetSectionDescription("Wait for Bluetooth Reset");
                ReportSectionProgress(90);
                // Waits up to 50 s in 500 ms steps while mapping the elapsed time onto 90..100.
                // For example, after 25 s the report is 90 + 25000 * 10 / 50000 = 95.
                int iMaxTimeOut = 50000;
                int iTimeOut = iMaxTimeOut; // max 50s
                do
                {
                    Thread.Sleep(500);
                    iTimeOut -= 500;
                    if (iTimeOut < 0)
                        iTimeOut = 0;
                    ReportSectionProgress(90 + ((iMaxTimeOut - iTimeOut) * WAIT_PERCENTAGE_CSR) / iMaxTimeOut);
                }
                // Polling stops when the status call fails, the device leaves download mode or the
                // 50 s have passed. The mode from the last successful call is then checked for an
                // error, or for still downloading, below.
                while ((m_Device.GetOlympusProtocol().CsrDfuGetStatus(out uiCsrDfuMode, out iCsrDfuMaxDataTransfer, out iCsrDfuBuildStatus)) &&
                        (uiCsrDfuMode == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD) && (iTimeOut > 0));

                if (uiCsrDfuMode == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR)
                {
                    LogError("ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_ERROR");
                    m_Device.GetOlympusProtocol().CsrDfuClose(out status);
                    return false;
                }
                else if (uiCsrDfuMode == ENAUTILUSOUTPUT_CSRDFU_GETSTATUS_MODE_DFUMODE_DOWNLOAD)
                {
                    LogError("Timed out waiting for CSR DFU transfer to complete");
                    m_Device.GetOlympusProtocol().CsrDfuClose(out status);
                    return false;
                }

                // A failing final close fails the section, although the data transfer and reset
                // already succeeded.
                if (!m_Device.GetOlympusProtocol().CsrDfuClose(out status))
                {
                    LogError("CsrDfuClose failed");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
                return false;
            }
            finally
            {
                FirmwareUpgradeStopped(this, new EventArgs());
            }
            return true;
        }

        /// <summary>
        /// Reads the flash back in the layout WriteFlashMcu used. For each page, FlashPageInfo
        /// gives the number of blocks (pageSize) and the bytes per block (maxFlashSizeToWrite).
        /// Each block is compared with the matching image slice, padded with 0xFF to 256 bytes. Any
        /// differing byte, a failed read or a zero read status fails the verify.
        /// </summary>
        private bool VerifyFlashMcu(byte[] image, uint StartPage)
        {
            uint uiPage, imageSizePages;
            int iProcessedBytes;
            uint iBytesRemaining;
            int i;
            byte status;
            byte[] buffer1, buffer2;

            iProcessedBytes = 0;
            uiPage = StartPage;
            while (iProcessedBytes < image.Length)
            {
                // For example, with 8 blocks of 256 bytes per page, one page covers 2048 bytes. A
                // 5000-byte image then spans 3 pages, and its last block holds 136 image bytes
                // followed by 0xFF padding.
                uint pageNumber, pageSize, maxFlashSizeToWrite;
                if (!m_Device.GetOlympusProtocol().FlashPageInfo(uiPage, out pageNumber, out pageSize, out maxFlashSizeToWrite))
                {
                    LogError("FlashPageInfo failed");
                    return false;
                }

                imageSizePages = 0;
                while ((iProcessedBytes < image.Length) &&
                        (imageSizePages < pageSize))
                {
                    iBytesRemaining = (uint)(image.Length - iProcessedBytes);

                    buffer1 = new byte[256];
                    for (i = 0; buffer1.Length > i; i++) buffer1[i] = 0xff;
                    // Array.Copy throws if maxFlashSizeToWrite exceeds 256, so the device's block
                    // size has to fit the 256-byte buffer. The 0xFF fill matches the erased state
                    // for the bytes past the end of the image.
                    Array.Copy(image, iProcessedBytes, buffer1, 0, (iBytesRemaining < maxFlashSizeToWrite) ? iBytesRemaining : maxFlashSizeToWrite);

                    buffer2 = new byte[256];
                    if (!m_Device.GetOlympusProtocol().FlashRead(uiPage, imageSizePages, out status, out buffer2))
                    {
                        LogError("FlashRead failed");
                        return false;
                    }
                    if (status == 0)
                    {
                        LogError("Error, failed to read internal FLASH");
                        return false;
                    }
                    int iErrors = 0;
                    // The comparison runs over the length of the buffer returned by FlashRead, so
                    // the read block must not be longer than 256 bytes.
                    for (i = 0; i < buffer2.Length; i++)
                    {
                        if (buffer2[i] != buffer1[i])
                            iErrors += 1;
                    }
                    if (iErrors > 0)
                    {
                        LogError("Error, verify of written buffer mismatch");
                        return false;
                    }
                    imageSizePages += 1;
                    // The position advances by a whole block even for the last, partial block.
                    // This ends the outer loop once the image is covered.
                    iProcessedBytes += (int)maxFlashSizeToWrite;
                }
                uiPage += 1;
                // Reports on every tenth page, mapped onto 73..100. For example, halfway through
                // gives 27 * 0.5 + 73 = 86 (integer arithmetic: 13 + 73).
                if (uiPage % 10 == 0)
                    ReportSectionProgress((int)((long)VERIFY_PERCENTAGE_MCU * iProcessedBytes / image.Length +
                                    (100 - VERIFY_PERCENTAGE_MCU)));
            }
            return true;
        }
        /// <summary>
        /// Opens the flash with the lower-case device name; a zero status means access was refused.
        /// Starting at StartPage, each page is erased and then filled block by block with 256-byte
        /// buffers padded with 0xFF. Writing always starts at block 0 of the start page.
        /// </summary>
        private bool WriteFlashMcu(byte[] image, uint StartPage)
        {
            byte status;
            char[] description = m_DeviceName.ToLower().ToCharArray();
            if (m_Device.GetOlympusProtocol().FlashOpen(description, out status) == false)
            {
                LogError("FlashOpen failed");
                return false;
            }
            if (status == 0)
            {
                LogError("Failed to open FLASH for write access");
                return false;
            }

            int iProcessedBytes = 0;
            uint uiPage = StartPage;
            while (iProcessedBytes < image.Length)
            {
                uint pageNumber, pageSize, maxFlashSizeToWrite;

                if (!m_Device.GetOlympusProtocol().FlashPageInfo(uiPage, out pageNumber, out pageSize, out maxFlashSizeToWrite))
                {
                    LogError("FlashPageInfo failed");
                    return false;
                }

                if (m_Device.GetOlympusProtocol().FlashErasePage(uiPage, out status) == false)
                {
                    LogError("FlashErasePage failed");
                    return false;
                }
                if (status == 0)
                {
                    LogError("FlashErasePage status failed");
                    return false;
                }

                uint imageSizePages = 0;
                while ((iProcessedBytes < image.Length) &&
                        (imageSizePages < pageSize))
                {
                    uint iBytesRemaining = (uint)(image.Length - iProcessedBytes);

                    byte[] buffer1 = new byte[256];
                    for (int i = 0; buffer1.Length > i; i++) buffer1[i] = 0xff;
                    Array.Copy(image, iProcessedBytes, buffer1, 0, (iBytesRemaining < maxFlashSizeToWrite) ? iBytesRemaining : maxFlashSizeToWrite);

                    if (m_Device.GetOlympusProtocol().FlashWrite(uiPage, imageSizePages, buffer1, out status) == false)
                    {
                        LogError("FlashWrite failed");
                        return false;
                    }
                    if (status == 0)
                    {
                        LogError("FlashWrite status failed");
                        return false;
                    }
                    imageSizePages += 1;
                    iProcessedBytes += (int)maxFlashSizeToWrite;
                }
                uiPage += 1;
                if (uiPage % 10 == 0)
                {
                    // Reports on every tenth page, mapped onto 0..73. For example, halfway through
                    // gives 73 * 0.5 = 36.
                    ReportSectionProgress((int)(((uint)(100 - VERIFY_PERCENTAGE_MCU) * (uint)iProcessedBytes) / image.Length));
                }
            }
            return true;
        }

        /// <summary>
        /// Passed as a ProgressDelegate to the CPLD, which hands its percentage straight to
        /// ReportSectionProgress as section progress.
        /// </summary>
        private void ProgressCallBack(int Progress)
        {
            ReportSectionProgress(Progress);
        }
        /// <summary>
        /// Writes a controller image whose embedded header supplies the target board and load
        /// address. It needs bootloader mode, a valid header, a board of "ANY" or the current
        /// board, and a load address at the start of a flash page inside physical flash. It then
        /// writes, verifies and asks the bootloader to confirm the address with BootVerifyAddress.
        /// </summary>
        private bool UpgradeMcu(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_BOOTLOADER))
            {
                return false;
            }

            // Loaded file must been validated already
            byte[] image;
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
            ExecutableHeader.SExecutableHeader mcuheader = ExecutableHeader.ReadExecutableHeader(image);
            if ((mcuheader.aBoard != "ANY") && (mcuheader.aBoard != Board))
            {
                LogError("Board name of image and connected device does not match");
                return false;
            }
            uint pageNumber, pageStart, pageOffs;
            byte inROM;
            if (!m_Device.GetOlympusProtocol().FlashAddressInfo(mcuheader.iAddress, out pageNumber, out pageOffs, out pageStart, out inROM))
            {
                LogError("FlashAddressInfo failed");
                return false;
            }
            // WriteFlashMcu erases whole pages and always writes from block 0 of the start page.
            // An image that did not start exactly at a page boundary would therefore be placed at
            // the wrong offset.
            if ((pageOffs != 0) || (pageStart != 0))
            {
                LogError("MCU image should start at a page boundary");
                return false;
            }
            if (inROM == 0)
            {
                LogError("MCU image is not destined within physical FLASH");
                return false;
            }

            // The section label depends only on the image type name. Types other than SERVICE and
            // APPLICATION use the generic label.
            string sSectionName = "Controller Flash";
            if (imageDescriptor.m_TypeName == "SERVICE")
                sSectionName = "Controller Service Image";
            else if (imageDescriptor.m_TypeName == "APPLICATION")
                sSectionName = "Controller Application Image";

            SetSectionDescription("Writing " + sSectionName);
            ReportSectionProgress(0);
            if (WriteFlashMcu(image, pageNumber) == false)
                return false;

            SetSectionDescription("Verifying " + sSectionName);
            if (VerifyFlashMcu(image, pageNumber) == false)
                return false;

            // A zero result from BootVerifyAddress is treated as a failed check of the written
            // image at its load address.
            if (!m_Device.GetOlympusProtocol().BootVerifyAddress(mcuheader.iAddress, out inROM))
            {
                LogError("BootVerifyAddress failed");
                return false;
            }
            if (inROM == 0)
            {
                LogError("BootVerifyAddress status failed");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Write time at 8100 B/s plus erase time at 21000 B/s, each truncated to whole seconds.
        /// For example, 100,000 bytes gives 12 + 4 = 16 s. A file that cannot be read aborts the
        /// worker before anything is written.
        /// </summary>
        private bool EstimateMcu(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            byte[] image;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                time = new TimeSpan(0, 0, 0);
                LogError("File not found: " + imageDescriptor.m_FileName);
                return false;
            }

            const int WRITEBYTEFULLDUPLEXRATE = 8100;// per second
            const int ERASEBYTEFULLDUPLEXRATE = 21000;// per second
            int imageLength = image.Length;

            int iWriteTimeSeconds = imageLength / WRITEBYTEFULLDUPLEXRATE;
            int iEraseTimeSeconds = imageLength / ERASEBYTEFULLDUPLEXRATE;
            time = new TimeSpan(0, 0, iWriteTimeSeconds + iEraseTimeSeconds);
            return true;
        }
        /// <summary>
        /// Length / 10000 whole seconds, plus 2 s for a BOOT image or 1 s for an APPLICATION image.
        /// For example, a 45,000-byte BOOT image gives 4 + 2 = 6 s. A missing file or an unknown
        /// type returns false, which aborts the worker.
        /// </summary>
        private bool EstimateAurora(FirmwarePackage.FirmwareImage imageDescriptor, out TimeSpan time)
        {
            FileInfo fileInfo = new FileInfo(imageDescriptor.m_FileName);
            if (!fileInfo.Exists)
            {
                LogError("Aurora image file " + imageDescriptor.m_FileName + " does not exist");
                time = new TimeSpan(0, 0, 1);
                return false;
            }
            long iFileLength = fileInfo.Length;
            if (imageDescriptor.m_TypeName.Equals("BOOT"))
            {
                int DOWNLOAD_RATE = 10000; /*10KB/s*/
                int _IMAGE_SIZE_Sec = (int)iFileLength / DOWNLOAD_RATE;
                time = new TimeSpan(0, 0, _IMAGE_SIZE_Sec + 2);
                return true;
            }
            else if (imageDescriptor.m_TypeName.Equals("APPLICATION"))
            {
                int DOWNLOAD_RATE = 10000; /*10KB/s*/
                int _IMAGE_SIZE_Sec = (int)iFileLength / DOWNLOAD_RATE;
                time = new TimeSpan(0, 0, _IMAGE_SIZE_Sec + 1);
                return true;
            }
            LogError("Unknown Aurora image type: " + imageDescriptor.m_TypeName);
            time = new TimeSpan();
            return false;
        }
        /// <summary>
        /// Loads an Aurora image over PIF2 in service mode. A BOOT image is loaded into RAM from
        /// ROM mode and started from RAM. An APPLICATION image is written to NVRAM, followed by a
        /// 4-byte value at NVRAM address 0, and started from NVRAM. After the RAM start, and on the
        /// APPLICATION path whenever the Aurora was not ready, the method waits until the Aurora
        /// reports ready.
        /// </summary>
        private bool UpgradeAurora(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_SERVICE))
            {
                LogError("Aurora RunImageMode failed");
                return false;
            }
            IAurora aurora = m_Device.Aurora;
            if (aurora == null)
            {
                LogError("Aurora not supported");
                return false;
            }
            IAuroraPif2 aurora_pif2 = aurora.GetAuroraPif2;
            if (aurora_pif2 == null)
            {
                LogError("Aurora PIF2 not supported");
                return false;
            }
            FirmwareUpgradeStarted(this, new EventArgs());

            // This worker is never run; it only carries progress. Whatever WriteRam or WriteNvRam
            // reports through it is relayed to ReportSectionProgress as section progress.
            var bgw = new BackgroundWorker();
            bgw.WorkerReportsProgress = true;
            bgw.ProgressChanged += ((_, __) => ReportSectionProgress(__.ProgressPercentage));


            ReportSectionProgress(0);
            try
            {
                aurora_pif2.Open();
                if (imageDescriptor.m_TypeName.Equals("BOOT"))
                {
                    SetSectionDescription("Download bootloader");
                    aurora_pif2.RunFromRom();
                    Thread.Sleep(1000);
                    //After power cycle by service mode, the Aurora is initializing, so wait for max. 5 seconds for getting ready to program...
                    if (!WaitAuroraReady(aurora_pif2))
                    {
                        LogError("Aurora not ready for FW upgrade");
                        return false;
                    }
                    //Read Bootloader Image
                    byte[] image;
                    using (FileStream stream = File.OpenRead(imageDescriptor.m_FileName))
                    {
                        image = new byte[stream.Length];
                        stream.Read(image, 0, image.Length);
                    }
                    // m_Address carries the value passed as length in its low 16 bits and the base
                    // address in its high 16 bits. Leading zero bytes of the base are shifted out,
                    // so that 2, 1 or 0 address bytes remain. For example, 0x12340800 gives length
                    // 0x0800 and bytes {0x12, 0x34}, while 0x00340800 gives {0x34}.
                    ushort length = (ushort)(imageDescriptor.m_Address & 0xFFFF);
                    UInt32 BaseAddress = (imageDescriptor.m_Address & 0xFFFF0000);
                    //Aurora User Address Bytes
                    int _ADDRESS_SIZE_BYTE = 2;
                    while ((BaseAddress & 0xFF000000) == 0 && _ADDRESS_SIZE_BYTE > 0)
                    {
                        BaseAddress <<= 8;
                        _ADDRESS_SIZE_BYTE--;
                    }

                    //from MSB to LSB
                    byte[] address = new byte[_ADDRESS_SIZE_BYTE];
                    // Address bytes are taken from the top byte of the shifted base, most
                    // significant first.
                    for (int i = 0; i < _ADDRESS_SIZE_BYTE; i++)
                    {
                        address[i] = (byte)((BaseAddress >> 24) & 0xFF);
                        BaseAddress <<= 8;
                    }
                    aurora_pif2.WriteRam(address, length, image, bgw);
                    aurora_pif2.RunFromRam();

                    Thread.Sleep(1000);
                    //After power cycle by service mode, the Aurora is initializing, so wait for max. 5 seconds for getting ready to program...
                    if (!WaitAuroraReady(aurora_pif2))
                    {
                        LogError("Aurora not ready for FW upgrade");
                        return false;
                    }

                    return true;
                }
                else if (imageDescriptor.m_TypeName.Equals("APPLICATION"))
                {
                    SetSectionDescription("Updating Aurora FW");
                    //If not already run from Rom (we could be in a 'warm' reset condition), run from Rom
                    if (!IsAuroraReady(aurora_pif2))
                    {
                        aurora_pif2.RunFromRom();//the Dragonfly will Reset/PowerCycle the Aurora, allow sufficient time for this to complete (5 seconds) 

                        //After power cycle by service mode, the Aurora is initializing, so wait for max. 5 seconds for getting ready to program...
                        if (!WaitAuroraReady(aurora_pif2))
                        {
                            LogError("Aurora not ready for FW upgrade");
                            return false;
                        }
                    }
                    //Read Application Image
                    byte[] image;
                    using (FileStream stream = File.OpenRead(imageDescriptor.m_FileName))
                    {
                        image = new byte[stream.Length];
                        stream.Read(image, 0, image.Length);
                    }
                    // The 4-byte value at address 0 is written only after the image write has
                    // returned, so it is the last thing written before RunFromNvRam.
                    aurora_pif2.WriteNvRam(image, imageDescriptor.m_Address, bgw);
                    byte[] processId = { 0xFE, 0xDE, 0xBE, 0xDA };
                    aurora_pif2.WriteNvRam(processId, 0x00000000, null);
                    aurora_pif2.RunFromNvRam();
                    return true;
                }
                else
                {
                    // An unknown image type returns false without logging, so this failure reaches
                    // UploadFailed with no message from here.
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
                return false;
            }
            finally
            {
                // Runs on every path after Open was attempted, including the early returns inside
                // try, so the channel is closed and Started is always paired with Stopped.
                aurora_pif2.Close();
                FirmwareUpgradeStopped(this, new EventArgs());
            }
        }

        /// <summary>
        /// Writes and then verifies a CPLD image in service mode, both with the CPLD's own progress
        /// callbacks. Failure of WriteFlash or VerifyFlash is recognised here only through an
        /// exception. On that path FlashProgramDone is called before the CPLD is closed.
        /// </summary>
        private bool UpgradeCpld(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_SERVICE))
            {
                LogError("Cpld RunImageMode failed");
                return false;
            }
            ICpld cpld = m_Device.Cpld;
            if (cpld == null)
            {
                LogError("CPLD not supported");
                return false;
            }

            FirmwareUpgradeStarted(this, new EventArgs());

            // Progress is reset before the description changes and again after it, so the bar
            // starts at 0 for "Updating CPLD FW".
            ReportSectionProgress(0);
            try
            {
                cpld.Open();

                SetSectionDescription("Updating CPLD FW");
                ReportSectionProgress(0);

                //Read CPLD Image
                byte[] image;

                using (FileStream stream = File.OpenRead(imageDescriptor.m_FileName))
                {
                    image = new byte[stream.Length];
                    stream.Read(image, 0, image.Length);
                    stream.Close();
                }

                // Write FLash layer through CPLD LBI
                cpld.WriteFlash(image, new ProgressDelegate(ProgressCallBack));

                SetSectionDescription("Verifying CPLD FW");
                // The verify pass restarts section progress at 0, so the section bar runs from 0
                // to 100 twice.
                ReportSectionProgress(0);
                cpld.VerifyFlash(image, new ProgressDelegate(ProgressCallBack));
                return true;
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
                // Called only on the failure path, before the finally block closes the CPLD.
                cpld.FlashProgramDone();
                return false;
            }
            finally
            {
                cpld.Close();
                FirmwareUpgradeStopped(this, new EventArgs());
            }
        }

        private bool IsAuroraReady(IAuroraPif2 aurora)
        {
            // The readiness code is byte 10 of the ID, read at index 9. A shorter ID throws
            // IndexOutOfRangeException, which every caller here catches inside its try block.
            byte[] id = aurora.GetId();
            switch (id[9])
            {
                case 0x31://1
                case 0x71://q
                    //Device is properly loaded
                    return true;
                case 0xF1: //"Not Yet Implemnted"
                    return true;
                default:
                    return false;
            }
        }

        private bool WaitAuroraReady(IAuroraPif2 aurora)
        {
            // One initial check, then up to 20 more checks 250 ms apart, about 5 s in total. The
            // last answer is returned.
            int iTimeOut = 5000;
            bool bResult = IsAuroraReady(aurora);
            while ((iTimeOut > 0) && (!bResult))
            {
                System.Threading.Thread.Sleep(250);
                iTimeOut -= 250;
                bResult = IsAuroraReady(aurora);
            }
            return bResult;
        }

        /// <summary>
        /// Writes a raw image, which has no header, at the address in the descriptor. A ROOT image
        /// is written in service mode and only while the running software names itself "Rootkit",
        /// and the device is switched to bootloader mode afterwards. Any other type is written in
        /// bootloader mode. Writing and verification are the same as in UpgradeMcu.
        /// </summary>
        private bool UpgradeInternalFlash(FirmwarePackage.FirmwareImage imageDescriptor)
        {
            if (imageDescriptor.m_TypeName == "ROOT")
            {
                if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_SERVICE))
                {
                    LogError("Root RunImageMode failed");
                    return false;
                }
                if (Name != "Rootkit")
                {
                    LogError("Not a rootkit image");
                    return false;
                }
            }
            else
            {
                // Makes three attempts to enter bootloader mode, with no delay between them. Only
                // the third failure is reported.
                int iTryAttempts = 3; // retry a few times
                do
                {
                    if (m_Device.RunImageMode(EDeviceMode.DEVICEMODE_BOOTLOADER)) break;
                    iTryAttempts--;
                    if (iTryAttempts == 0)
                    {
                        LogError("RunBootloaderMode failed");
                        return false;
                    }
                }
                while (iTryAttempts > 0);
            }
            // Loaded file must been validated already
            byte[] image;
            if (!LoadBinaryFile(imageDescriptor.m_FileName, out image))
            {
                LogError("File could not be loaded \"" + imageDescriptor.m_FileName + "\"");
                return false;
            }
            uint pageNumber, pageStart, pageOffs;
            byte inROM;
            if (!m_Device.GetOlympusProtocol().FlashAddressInfo(imageDescriptor.m_Address, out pageNumber, out pageOffs, out pageStart, out inROM))
            {
                LogError("FlashAddressInfo failed");
                return false;
            }
            // The descriptor address must start a flash page inside physical flash, for the same
            // reason as in UpgradeMcu.
            if ((pageOffs != 0) || (pageStart != 0))
            {
                LogError("MCU image should start at a page boundary");
                return false;
            }
            if (inROM == 0)
            {
                LogError("MCU image is not destined within physical FLASH");
                return false;
            }

            SetSectionDescription("Writing Controller Flash");
            ReportSectionProgress(0);
            if (WriteFlashMcu(image, pageNumber) == false)
                return false;
            SetSectionDescription("Verifying Controller Flash");
            if (VerifyFlashMcu(image, pageNumber) == false)
                return false;

            // A ROOT image ends by switching to bootloader mode. A failure there fails the section
            // even though write and verify succeeded.
            if (imageDescriptor.m_TypeName == "ROOT")
            {
                if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_BOOTLOADER))
                {
                    LogError("RunBootloaderMode failed");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the board number 
        /// </summary>
        protected string Board
        {
            // Queries the device on every read. The reply is cut at the first NUL after position
            // 0, so a reply that begins with NUL is returned unchanged. A failed query gives an
            // empty string.
            get
            {
                char[] board;
                if (!m_Device.GetOlympusProtocol().InfoBoard(out board))
                {
                    return "";
                }

                string value = new string(board);
                int idx = value.IndexOf('\0');
                if (idx > 0) { value = value.Remove(idx); };
                return value;
            }
        }

        /// <summary>
        /// Get the software name 
        /// </summary>
        protected string Name
        {
            // Same query-and-trim rules as Board, using InfoName. UpgradeInternalFlash compares
            // the result with "Rootkit".
            get
            {
                char[] name;
                if (!m_Device.GetOlympusProtocol().InfoName(out name))
                {
                    return "";
                }

                string value = new string(name);
                int idx = value.IndexOf('\0');
                if (idx > 0) { value = value.Remove(idx); };
                return value;
            }
        }

        /// <summary>
        /// After FW upgrade it is necessary to reset the device
        /// </summary>
        /// <returns>True if success, false otherwise</returns>
        private bool Reboot()
        {
            // PrepareForReconnect(10000) is called before BootReset, and WaitForReconnect after
            // it. A failed reset call, a zero reset status or no reconnect logs an error and
            // returns false.
            m_Device.PrepareForReconnect(10000);
            byte status;
            if (!m_Device.GetOlympusProtocol().BootReset(out status))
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
        /// In order to check for the data integrity on the device for regards of the firmware upgrade, it is necessary
        /// to reset the device and check for proper answers
        /// </summary>
        /// <returns>True if success, false otherwise</returns>
        private bool CheckDeviceIntegrity()
        {
            // Reboot's result is not checked. A failed reboot shows up only through the boot-flag
            // and version queries that follow.
            SetSectionDescription("Verifying Integrity");
            ReportSectionProgress(0);
            Reboot();

            uint slot;
            uint[] appVersions = null;
            byte status, appSlot;

            if (!m_Device.GetOlympusProtocol().BootReadBootFlags(out slot, out appVersions, out status, out appSlot))
            {
                LogError("BootReadBootFlags failed");
                return false;
            }
            // A zero appSlot fails the check. The slot reported by the boot flags must also equal
            // the running major version for the device to pass.
            if (appSlot == 0)
            {
                LogError("BootReadBootFlags status failed");
                return false;
            }
            byte MajVer, MinVer, CustomVer, YearVer;
            if (!m_Device.GetOlympusProtocol().InfoVersion(out MajVer, out MinVer, out CustomVer, out YearVer))
            {
                LogError("InfoVersion failed");
                return false;
            }
            if (slot != MajVer)
            {
                LogError("Boot to index failed");
                return false;
            }
            ReportSectionProgress(100);
            return true;
        }
        /// <summary>
        /// Write settings.
        /// </summary>
        /// <param name="settingsFile">The firmware configuration file to process.</param>
        private bool WriteSettings(SettingsFile settingsFile)
        {
            // Applies a settings file target by target, collection by collection, in service mode
            // after the Aurora reports ready. A call that returns false (communication failure)
            // aborts at once. A status other than 0x01 only sets the result to false and
            // continues, and each target interface is closed at the end of its loop.
            if (!m_Device.RunImageMode(EDeviceMode.DEVICEMODE_SERVICE))
            {
                LogError("RunServiceMode failed");
                return false;
            }
            IAurora aurora = m_Device.Aurora;
            if (aurora == null)
            {
                LogError("Aurora not supported");
                return false;
            }
            IAuroraPif2 aurora_pif2 = aurora.GetAuroraPif2;
            if (aurora_pif2 == null)
            {
                LogError("Aurora PIF2 not supported");
                return false;
            }
            try
            {
                aurora_pif2.Open();
                //After power cycle by service mode, the Aurora is initializing, so wait for max. 5 seconds for getting ready to program...
                if (!WaitAuroraReady(aurora_pif2))
                {
                    LogError("Aurora not ready for Settings Write");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message);
                return false;
            }
            finally
            {
                // The PIF2 channel is used only for the readiness wait and is closed on every path
                // before any settings are written.
                aurora_pif2.Close();
            }

            bool bResult = true;

            foreach (var targetItem in settingsFile.m_TargetInstanceList)
            {
                SettingsFile.CTargetInstance ti = targetItem.Value;
                byte status;
                // A failed open ends the whole write and leaves the remaining targets unprocessed.
                if (!m_Device.GetOlympusProtocol().SettingsInterfaceOpen(ti.m_iKey, out status))
                {
                    LogError("Communication failed");
                    return false;
                }
                // A bad open status skips every collection of this target, but the interface is
                // still closed below.
                if (status != 0x01)
                {
                    LogError("SettingsInterfaceOpen status failed");
                    bResult = false;
                }
                else
                {
                    foreach (var collectionItem in ti.m_CollectionList)
                    {
                        SettingsFile.CCollectionInstance ci = collectionItem.Value;
                        List<UInt16> initializedSettingKeys = new List<UInt16>();
                        foreach (var settingItem in ci.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance item = settingItem.Value;
                            if (item.m_eCondition != SettingsFile.CSettingItem.ECondition.AllSettings)//there is relative values in settings file (e.g. SettingItemCondition.RemainingToDefault
                            {
                                // The first setting with a relative condition starts a one-time
                                // calculation per collection. Every path through it ends in break
                                // or return, so later relative settings in the collection reuse
                                // initializedSettingKeys.
                                UInt32 iSize;
                                if (!m_Device.GetOlympusProtocol().SettingsInterfaceReadCollectionSize(item.m_iTarget, item.m_iCollection, out iSize, out status))
                                {
                                    LogError("Communication failed");
                                    return false;
                                }
                                if (status != 0x01)
                                {
                                    LogError("ReadCollectionSize failed - status failed");
                                    m_Device.GetOlympusProtocol().SettingsInterfaceClose(ti.m_iKey, out status);
                                    return false;
                                }

                                SettingsDefinitionFile.CSettingsDefinitionCollection defCollection = settingsFile.m_SettingsDefinition.GetCollection(item.m_iTarget, item.m_iCollection);
                                if (defCollection == null)
                                {
                                    LogError("Undefined collection referenced");
                                    return false;
                                }
                                // The shortfall is the defined collection size minus the size the
                                // device reports. A zero or negative shortfall means the
                                // collection is treated as filled, and no keys are marked as
                                // initialized.
                                int iNeedsImplicitSettingsSize = (int)(defCollection.GetSize() - iSize);
                                if (iNeedsImplicitSettingsSize <= 0)
                                    break; //not empty: no need for implicid initialized settings !
                                var defList = defCollection.GetSortedSettingsList();
                                UInt32 iImplicitSettingsSize = 0;

                                // Walks the definition from its last key backwards, marking keys
                                // as initialized until their sizes cover the shortfall. For
                                // example, a shortfall of 8 with trailing sizes 4 and 4 marks both
                                // keys.
                                foreach (var defItem in defList.Reverse())
                                {
                                    iImplicitSettingsSize += defItem.Value.GetSize();
                                    initializedSettingKeys.Add(defItem.Key);
                                    if (iImplicitSettingsSize >= iNeedsImplicitSettingsSize)
                                        break; //added minimal number of default-initialized Keys - its good !
                                }
                                // The marked sizes must match the shortfall exactly. For example,
                                // a shortfall of 8 with trailing sizes 6 and 4 reaches 10, which
                                // is reported as undecidable and aborts the write.
                                if (iImplicitSettingsSize == iNeedsImplicitSettingsSize)
                                    break; //added exactly as many as needed - its perfect !
                                LogError("Unable to estimate if settings are initialized in Target-collection with keys '" + ti.m_iKey + " - " + ci.m_iKey + " '");
                                m_Device.GetOlympusProtocol().SettingsInterfaceClose(ti.m_iKey, out status);
                                return false;
                            }
                        }
                        foreach (var settingItem in ci.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance item = settingItem.Value;
                            bool bEmpty = true;
                            if (item.m_eCondition != SettingsFile.CSettingItem.ECondition.AllSettings)
                            {
                                /*We write when we need to write having at least 1 empty field, or all entries and the key is not within the written ones
                                 else we do not write having zero or 'all filled' fields when the key is within the written ones*/
                                bEmpty = ((initializedSettingKeys.Contains(item.m_iKey) && (item.m_eCondition == SettingsFile.CSettingItem.ECondition.RemainingToDefault))
                                                   ||
                                              ((!initializedSettingKeys.Contains(item.m_iKey) && (item.m_eCondition == SettingsFile.CSettingItem.ECondition.SelectedSettings))));
                            }
                            // For example, with marked keys {7, 8}: a RemainingToDefault setting
                            // with key 7 is written, a SelectedSettings setting with key 7 is
                            // skipped, and a SelectedSettings setting with key 3 is written.
                            // AllSettings settings are always written.
                            if (bEmpty)
                            {
                                // An empty value list is logged and marks the result false, but
                                // the remaining settings are still written.
                                if (item.m_aValues.Length == 0)
                                {
                                    LogError("A setting with length zero is not allowed.");
                                    bResult = false;
                                }
                                else if (item.m_aValues.Length == 1)
                                {
                                    int value = item.m_aValues[0];
                                    if (!m_Device.GetOlympusProtocol().SettingsInterfaceWrite(item.m_iTarget, item.m_iCollection, item.m_iKey, value, out status))
                                    {
                                        LogError("Communication failed");
                                        return false;
                                    }
                                    if (status != 0x01)
                                    {
                                        LogError("Protocol status failed");
                                        bResult = false;
                                    }
                                }
                                else
                                {
                                    // Chunks of 64 values, each at offset chunk * 64. For example,
                                    // 150 values are written as 64 at 0, 64 at 64 and 22 at 128.
                                    int iNoOfChunks = ((item.m_aValues.Length - 1) / 64) + 1;
                                    int iRemaining = item.m_aValues.Length;
                                    for (UInt16 chunk = 0; chunk < iNoOfChunks; chunk++)
                                    {
                                        UInt16 iProcessed, iCurrentSize;
                                        iProcessed = (ushort)(chunk * 64);
                                        if (iRemaining > /*maxValueLength=*/64)
                                            iCurrentSize = 64;
                                        else
                                            iCurrentSize = (UInt16)iRemaining;
                                        int[] writeData = new int[iCurrentSize];
                                        Array.Copy(item.m_aValues, (int)iProcessed, writeData, 0, iCurrentSize);
                                        if (!m_Device.GetOlympusProtocol().SettingsInterfaceWriteArray(item.m_iTarget, item.m_iCollection, item.m_iKey, iProcessed, iCurrentSize, writeData, out status))
                                        {
                                            LogError("Communication failed");
                                            return false;
                                        }
                                        if (status != 0x01)
                                        {
                                            LogError("Protocol status failed");
                                            bResult = false;
                                        }
                                        iRemaining -= iCurrentSize;
                                    }
                                }
                            }
                        }
                    }
                }
                // A failed close ends the write even though this target's settings were already
                // sent.
                if (!m_Device.GetOlympusProtocol().SettingsInterfaceClose(ti.m_iKey, out status))
                {
                    LogError("Communication failed");
                    return false;
                }
            }
            return bResult;
        }
        #endregion

        #region IFirmwareUpgrade implementation
        /// <summary>
        /// Open the specified package file, validate its contents to ensure it can be processed by the current device
        /// </summary>
        /// <param name="sPackagePath">The path to the packaged file to validate.</param>
        /// <returns>True if success, false otherwise</returns>
        public Boolean ValidateFirmware(string sPackagePath)
        {
            // Runs synchronously on the caller's thread and does not keep the package.
            // BackgroundUpgrader_DoWork loads and validates the package again when programming.
            FirmwarePackage package = new FirmwarePackage();

            m_ErrorMessage = string.Empty;

            if (!package.LoadPackageFile(sPackagePath))
            {
                LogError(package.m_ErrorMessage);
                return false;
            }

            if (!ValidatePackage(package))
                return false;

            return true;
        }
        /// <summary>
        /// Initiate flash programming sequence, it shall then consecutively attempt the following, each of which, if failing, 
        /// should respectively stop the programming sequence and generate a failure notification on the UploadFailed 
        /// event, specifying the error reason: firmware update and subsequent start up, settings upload, post upgrade integrity check.
        /// </summary>
        /// <param name="sPackagePath">The path to the packaged file to use for the firmware upgrade.</param>
        /// <returns>True if programming successfully initiated, false otherwise</returns>
        public Boolean ProgramFirmware(string sPackagePath)
        {
            // Returns true as soon as the worker has started. The outcome arrives later through
            // UploadSucceeded or UploadFailed. RunWorkerAsync throws InvalidOperationException if
            // a previous run is still busy.
            UpgradeParameters upgradeParameters = new UpgradeParameters();
            upgradeParameters.sPackagePath = sPackagePath;

            m_BackgroundUpgrader.RunWorkerAsync(upgradeParameters);

            return true;
        }
        #endregion

        #endregion

        /// <summary>
        /// The definition file defaults to "SettingsDefinition" + device name + ".xml" when the
        /// package names none. It must declare the same device as m_DeviceName before the settings
        /// file is loaded against it. A definition that fails to load without any listed errors
        /// returns false with nothing logged.
        /// </summary>
        private bool LoadSetting(FirmwarePackage.FirmwareSettings firmwareSettings, out SettingsFile settings)
        {
            settings = null;

            // Load setting definition
            string strDefFile = firmwareSettings.m_DefinitionName;
            if (strDefFile == string.Empty)
                strDefFile = "SettingsDefinition" + m_DeviceName + ".xml";

            SettingsDefinitionFile def = new SettingsDefinitionFile();
            if (!def.LoadSettingsDefFile(strDefFile))
            {
                if (def.GetErrorList().Count != 0)
                {
                    string sErrors = string.Empty;
                    foreach (string sErr in def.GetErrorList())
                    {
                        sErrors = sErrors + sErr + " ";
                    }
                    LogError(sErrors);
                }

                return false;
            }

            if (def.GetDevice() != m_DeviceName)
            {
                LogError("Settings definition file was not intended for this device");
                return false;
            }

            settings = new SettingsFile();
            if (!settings.Load(firmwareSettings.m_FileName, def))
            {
                LogError(settings.m_ErrorMessage);
                return false;
            }
            return true;
        }

        private void BackgroundUpgrader_DoWork(object sender, DoWorkEventArgs e)
        {
            // A failing result is stored in e.Result first, so every early return below completes
            // as a failure, with its text already in m_ErrorMessage.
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

                // The package is validated again on the worker thread, independent of any earlier
                // ValidateFirmware call.
                if (!ValidatePackage(package))
                    return;

                m_Package = package;

                FirmwarePackage.Firmware firmware = m_Package.FindCompatibleFirmware(m_DeviceName, Board);
                if (firmware == null)
                    return;

                // Calculate a rough time estimate of the whole update
                TimeSpan total = new TimeSpan(0, 0, 0);
                m_SectionTimeEstimateList = new List<TimeSpan>();
                // Tracks the mode the previous item leaves the device in. A change between
                // "Service" and "Bootloader" adds MCU_RECONNECT_TIME, and since tracking starts at
                // "Service", the first MCU or IFLASH image pays it. For example, [settings, MCU
                // 100,000 B, Bluetooth 250,000 B] gives 1 + 20 + 37 s, plus 5 s integrity, for a
                // total of 63 s.
                string sCurrentSection = "Service";
                foreach (FirmwarePackage.IFirmwareItem item in firmware.m_FirmwareItemList)
                {
                    if (item is FirmwarePackage.FirmwareSettings)
                    {
                        FirmwarePackage.FirmwareSettings fwSetting = (FirmwarePackage.FirmwareSettings)item;
                        SettingsFile sf = null;

                        // Settings files and images are fully loaded during estimation, so a bad
                        // file aborts the run before the device is touched.
                        if (!LoadSetting(fwSetting, out sf))
                            return;

                        TimeSpan settingsWriteEstimate = new TimeSpan(0, 0, 1);
                        if (sCurrentSection != "Service")
                            settingsWriteEstimate = settingsWriteEstimate.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                        sCurrentSection = "Service";

                        total += settingsWriteEstimate;
                        m_SectionTimeEstimateList.Add(settingsWriteEstimate);
                    }
                    else if (item is FirmwarePackage.FirmwareImage)
                    {
                        FirmwarePackage.FirmwareImage fwImage = (FirmwarePackage.FirmwareImage)item;
                        // Only these target names get an estimate entry. Images with target CPLD
                        // or any other name add none.
                        if ((fwImage.m_TargetName == "MCU") || (fwImage.m_TargetName == "IFLASH"))
                        {
                            TimeSpan imageFlashEstimate;
                            if (!EstimateMcu(fwImage, out imageFlashEstimate))
                                return;

                            if (sCurrentSection != "Bootloader")
                                imageFlashEstimate = imageFlashEstimate.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            sCurrentSection = "Bootloader";

                            total += imageFlashEstimate;
                            m_SectionTimeEstimateList.Add(imageFlashEstimate);
                        }
                        else if (fwImage.m_TargetName == "CSR")
                        {
                            TimeSpan imageFlashEstimate;
                            if (!EstimateCsr(fwImage, out imageFlashEstimate))
                                return;

                            if (sCurrentSection != "Service")
                                imageFlashEstimate = imageFlashEstimate.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            sCurrentSection = "Service";

                            total += imageFlashEstimate;
                            m_SectionTimeEstimateList.Add(imageFlashEstimate);
                        }
                        else if (fwImage.m_TargetName == "AURORA")
                        {
                            TimeSpan imageFlashEstimate;
                            if (!EstimateAurora(fwImage, out imageFlashEstimate))
                                return;

                            if (sCurrentSection != "Service")
                                imageFlashEstimate = imageFlashEstimate.Add(new TimeSpan(0, 0, MCU_RECONNECT_TIME));
                            sCurrentSection = "Service";

                            total += imageFlashEstimate;
                            m_SectionTimeEstimateList.Add(imageFlashEstimate);
                        }
                    }
                    else if (item is FirmwarePackage.FirmwareRequirement)
                    {
                        // Each requirement counts as a 1 s section, and its section is reported
                        // complete during execution.
                        TimeSpan imageFlashEstimate = new TimeSpan(0, 0, 1);
                        total += imageFlashEstimate;
                        m_SectionTimeEstimateList.Add(imageFlashEstimate);
                    }
                }

                {
                    TimeSpan integrityEstimate = new TimeSpan(0, 0, 5);

                    total += integrityEstimate;
                    m_SectionTimeEstimateList.Add(integrityEstimate);
                    m_EstimatedTotal = total;
                    // A bonding backup is made only when the package contains an AURORA image and
                    // the device asks for one. The same test is repeated before the restore.
                    bool bBondingNecessary = false;
                    foreach (FirmwarePackage.IFirmwareItem item in firmware.m_FirmwareItemList)
                    {
                        if (item is FirmwarePackage.FirmwareImage && ((FirmwarePackage.FirmwareImage)item).m_TargetName == "AURORA")
                        {
                            bBondingNecessary = true;
                        }
                    }
                    if (bBondingNecessary && m_Device.ShouldBackupBondingData())
                    {
                        // The result is ignored, so the upgrade proceeds even if the backup
                        // failed.
                        BackupBondingData();
                    }
                    m_sCurrentDescription = string.Empty;

                    // Items are applied in package order. The first failing step returns and
                    // leaves bUpgradeSuccess false. An image whose target matches none of the
                    // names below is skipped but still counted as a finished section.
                    foreach (FirmwarePackage.IFirmwareItem item in firmware.m_FirmwareItemList)
                    {

                        // The first report of each item carries the previous item's description
                        // until the item's upgrade method sets its own.
                        ReportSectionProgress(0);

                        if (item is FirmwarePackage.FirmwareSettings)
                        {
                            FirmwarePackage.FirmwareSettings fwSetting = (FirmwarePackage.FirmwareSettings)item;
                            SettingsFile sf = null;

                            if (!LoadSetting(fwSetting, out sf))
                                return;
                            SetSectionDescription("Writing settings");
                            ReportSectionProgress(0);
                            if (!WriteSettings(sf)) return;
                        }
                        else if (item is FirmwarePackage.FirmwareImage)
                        {
                            FirmwarePackage.FirmwareImage fwImage = (FirmwarePackage.FirmwareImage)item;

                            if (fwImage.m_TargetName == "MCU")
                            {
                                if (!UpgradeMcu(fwImage)) return;
                            }
                            else if (fwImage.m_TargetName == "CSR")
                            {
                                if (!UpgradeCsr(fwImage)) return;
                            }
                            else if (fwImage.m_TargetName == "IFLASH")
                            {
                                if (!UpgradeInternalFlash(fwImage)) return;
                            }
                            else if (fwImage.m_TargetName == "AURORA")
                            {
                                if (!UpgradeAurora(fwImage)) return;
                            }
                            else if (fwImage.m_TargetName == "CPLD")
                            {
                                if (!UpgradeCpld(fwImage)) return;
                            }
                            ReportSectionProgress(100);
                        }
                        else if (item is FirmwarePackage.FirmwareRequirement)
                        {
                            ReportSectionProgress(100);
                        }
                        // Advances once per package item. ReportSectionProgress uses it to pick
                        // the estimate of the running section.
                        m_iCurrentProgressSection += 1;
                    }
                    if (bBondingNecessary && m_Device.ShouldBackupBondingData())
                    {
                        // The restore runs after all items and before the integrity check. Its
                        // failures are logged but do not fail the upgrade.
                        RestoreBondingData();
                    }
                    if (!CheckDeviceIntegrity()) return;

                    result.bUpgradeSuccess = true;
                    e.Result = result;
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps e.Error null, so RunWorkerCompleted can read e.Result. That
                // property would throw if the handler had thrown. The exception is passed on
                // inside UpgradeResult instead.
                result.eException = ex;
            }
        }

        private void BackgroundUpgrader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the context that called RunWorkerAsync. Success raises UploadSucceeded with
            // null sender and null arguments. Failure passes the joined error text and any caught
            // exception.
            UpgradeResult result = e.Result as UpgradeResult;
            if (result.bUpgradeSuccess)
                UploadSucceeded(null, null);
            else
            {
                UpgradeFailedEventArgs args = new UpgradeFailedEventArgs();
                args.sErrorMessage = m_ErrorMessage;
                args.eException = result.eException;
                UploadFailed(this, args);
            }

        }

        private void BackgroundUpgrader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is always the FirmwareProgressEventArgs built by ReportSectionProgress.
            ProgressChanged(this, e.UserState as FirmwareProgressEventArgs);
        }

        /// <summary>
        /// Overall percentage = (estimates of finished sections + current estimate × section
        /// percentage / 100) / total, in ticks with integer division. For example, with estimates
        /// [1, 20, 37, 5] s, section index 2 at 50 % gives (1 + 20 + 18.5) / 63 = 62 % with 23.5 s
        /// remaining. An index past the list reports 100 % and no remaining time.
        /// </summary>
        private void ReportSectionProgress(int currentSectionProgress)
        {
            FirmwareProgressEventArgs progress = new FirmwareProgressEventArgs();
            if (m_SectionTimeEstimateList.Count > 0 && m_iCurrentProgressSection < m_SectionTimeEstimateList.Count)
            {
                TimeSpan completed = new TimeSpan(0);

                for (int i = 0; i < m_iCurrentProgressSection; i++)
                {
                    completed += m_SectionTimeEstimateList[i];
                }
                completed += new TimeSpan((m_SectionTimeEstimateList[m_iCurrentProgressSection].Ticks * currentSectionProgress) / 100);
                if (m_EstimatedTotal.Ticks == 0)
                {
                    progress.Percentage = 100;
                    progress.TimeRemaining = new TimeSpan(0);
                }
                else
                {
                    progress.Percentage = (int)((100 * completed.Ticks) / m_EstimatedTotal.Ticks);
                    progress.TimeRemaining = new TimeSpan(m_EstimatedTotal.Ticks - completed.Ticks);
                }
            }
            else
            {
                progress.Percentage = 100;
                progress.TimeRemaining = new TimeSpan(0);
            }
            progress.CurrentSectionPercentage = currentSectionProgress;
            // Sections are reported 1-based, so the first package item shows as section 1.
            progress.CurrentSection = m_iCurrentProgressSection + 1;
            progress.TotalSections = m_iProgressSectionCount;
            progress.CurrentDescription = m_sCurrentDescription;

            // ReportProgress posts the event to the captured context, where
            // BackgroundUpgrader_ProgressChanged raises the public ProgressChanged event.
            m_BackgroundUpgrader.ReportProgress(progress.Percentage, progress);
        }

        /// <summary>
        /// The description is attached to every following progress report until it is set again.
        /// </summary>
        private void SetSectionDescription(string sDescription)
        {
            m_sCurrentDescription = sDescription;
        }

        private void SetMainSectionCount(int iSections)
        {
            m_iProgressSectionCount = iSections;
        }

        protected void LogError(string sError)
        {
            // Errors are appended rather than replaced, so a run that logs "A" and then "B"
            // reports "A;B".
            if (m_ErrorMessage.Length == 0)
                m_ErrorMessage = sError;
            else
                m_ErrorMessage = m_ErrorMessage + ";" + sError;
            TraceError(sError);
        }

        public void QueryDeviceIntegrity()
        {
            byte MajVer, MinVer, CustomVer, YearVer;
            // The device is reported Ok only when the version query succeeds and the major version
            // is 0; anything else is reported Corrupt.
            if (!m_Device.GetOlympusProtocol().InfoVersion(out MajVer, out MinVer, out CustomVer, out YearVer) || (MajVer != 0))
            {
                ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.Corrupt));
            }
            else
            {
                ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.Ok));
            }
            return;
        }

        public void ReconnectNotification()
        {
        }

        /// <summary>
        /// With ConditionalAttribute, calls to these methods, including the evaluation of their
        /// arguments, are left out of builds without the TRACE symbol.
        /// </summary>
        [Conditional("TRACE")]
        private static void TraceInfo(string format, params object[] args)
        {
            TraceService.Get("Galmeria.Cosmos.Olympus").Information(0, format, args);
        }

        [Conditional("TRACE")]
        private static void TraceWarn(string message)
        {
            TraceService.Get("Galmeria.Cosmos.Olympus").Warning(0, message);
        }

        [Conditional("TRACE")]
        private static void TraceError(string message)
        {
            TraceService.Get("Galmeria.Cosmos.Olympus").Error(0, message);
        }

        #region Nested Types
        /// <summary>
        /// Carries the package path from ProgramFirmware through RunWorkerAsync to DoWork.
        /// </summary>
        private class UpgradeParameters
        {
            public String sPackagePath;
        }

        /// <summary>
        /// Stored in e.Result by DoWork and read by RunWorkerCompleted. eException is set only when
        /// DoWork caught an exception.
        /// </summary>
        private class UpgradeResult
        {
            public bool bUpgradeSuccess;
            public Exception eException;
        }
        #endregion
    }
}
