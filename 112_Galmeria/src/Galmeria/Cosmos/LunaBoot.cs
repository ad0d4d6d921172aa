using System;
using System.Linq;

namespace Galmeria.Cosmos
{
    #region Boot Classes
    public partial class LunaDeveloper
    {
        /// <summary>
        /// Boot image control and boot flags. GetBoot returns this helper in every device mode, so
        /// SetDeviceMode stays reachable whatever mode the device is in.
        /// </summary>
        public class LunaBoot:IDeveloperBoot
        {
            #region Member Variables
            private LunaDevice m_Device = null;
            #endregion
            #region Public Methods
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="device"></param>
            public LunaBoot(LunaDevice device)
            {
                m_Device = device;
            }
            /// <summary>
            /// Reboots the OBE
            /// </summary>
            /// <param name="Status">State of the OBE
            /// 0: BOOT_HINT_SECONDARY: The secondary image is inactive
            /// 1: BOOT_HINT_PRIMARY: The primary image is inactive
            /// 7: BOOT_HINT_NO_HINT: No hint is available because the boot manager cannot load and read the SL_BOOTLOADER tag</param>
            /// <returns>true is successfull, otherwise false</returns>
            public bool BootReset(out byte Status)
            {
                // The call result and the Status byte are separate outputs. Status carries a boot
                // hint, not a success code, so callers must look at both.
                return m_Device.GetProtocol().BootReset(out Status);
            }
            /// <summary>
            /// Request to run the specified image
            /// </summary>
            /// <param name="Mode">0: Dance mode / 1: HID mode / 2: Service mode</param>
            /// <param name="Status">State of the OBE => first array element
            /// 0: BOOT_HINT_SECONDARY: The secondary image is inactive
            /// 1: BOOT_HINT_PRIMARY: The primary image is inactive
            /// 7: BOOT_HINT_NO_HINT: No hint is available because the boot manager cannot load and read the SL_BOOTLOADER tag</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool BootRunImage(byte Mode, out byte Status)
            {
                // Modes 0, 1 and 2 select the images listed above. SetDeviceMode relies on this
                // numbering.
                return m_Device.GetProtocol().BootRunImage(Mode, out Status);
            }
            /// <summary>
            /// Gets the verified state of the image
            /// </summary>
            /// <param name="Mode">0: Dance mode / 1: HID mode / 2: Service mode</param>
            /// <param name="Status">Status of the OBE
            /// 0: False / 1: True</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool BootVerifyImage(byte Mode, out byte Status)
            {
                // Here Status is 0 or 1, meaning false or true, and not a boot hint.
                return m_Device.GetProtocol().BootVerifyImage(Mode, out Status);
            }
            /// <summary>
            /// Request to run the specified image by passing the address
            /// </summary>
            /// <param name="Address">Address of execution</param>
            /// <param name="Status">status of the UBE
            /// 0: BOOT_HINT_SECONDARY: The secondary image is inactive
            /// 1: BOOT_HINT_PRIMARY: The primary image is inactive
            /// 7: BOOT_HINT_NO_HINT: No hint is available because the boot manager cannot load</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool BootRunAddress(uint Address, out byte Status)
            {
                return m_Device.GetProtocol().BootRunAddress(Address, out Status);
            }
            /// <summary>
            /// Gets the verified state of the image
            /// </summary>
            /// <param name="Address">Address of execution</param>
            /// <param name="Status">Status of the OBE
            /// 0: False / 1: True</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool BootVerifyAddress(uint Address, out byte Status)
            {
                return m_Device.GetProtocol().BootVerifyAddress(Address, out Status);
            }
            /// <summary>
            /// Gets the Boot Flags
            /// </summary>
            /// <param name="BootIndex">==Executables[0]. The selector for UBL/ SBL takeover. Normal/ service Boot-Image can be started 
            /// from 2 locations called Primary and Secondary. This index determines which one to use. Typical UBL will always use Primary.
            /// SBL Selection use to be in the "ok to program" mode. Please used RefuranShark to write another value to the indices'
            /// Executables. BOOT_INDEX_INVALID (0) Boot boot index is invalid and boot manager halts. BOOT_INDEX_USE_SECONDARY (1) 
            /// Boot manager loads the secondary bootloader is active. BOOT_INDEX_USE_PRIMARY (2) Boot manager loads the primary bootloader if active. BOOT_INDEX_USE_ANY (3) Boot manager loads any bootloader that is active.</param>
            /// <param name="Executables">==Executables[1]. Bits [2..0] indicate the type of executable; Bit [3] requests the use of low power 
            /// xtal; Bit [4] indicates whether bonding is retained; Bit [5] indicates this is an SFI boot image.
            /// IMAGE_CPU_NONE (0x00), no image of this type
            /// IMAGE_CPU_UCPU (0x01), app cpu executable (UBL)
            /// IMAGE_CPU_ACPU (0x02), sensory cpu dsp executable (SBL)
            /// IMAGE_CPU_PATCH (0x03), codec tuning patch for SBL
            /// IMAGE_CPU_APP (0x04), DSP application for SBL (SYNC)
            /// IMAGE_CPU_FW (0x05), DSP firmware for SBL
            /// IMAGE_CPU_CTRL (0x06), SBL
            /// IMAGE_CPU_CFG1 (0x07), Configuration#1 data for SBL
            /// IMAGE_CPU_CFG2 (0x08), Configuration#2 data for SBL
            /// IMAGE_CPU_CFG3 (0x09), Configuration#3 data for SBL
            /// IMAGE_CPU_CFG4 (0x0a), Configuration#4 data for SBL
            /// IMAGE_CPU_OTATAR (0x0b), OTA update image for SBL(or SPI Flash loader)
            /// IMAGE_USING_XTAL (0x08): The device will reboot using low power xtal
            /// IMAGE_RETAIN_BONDINGS (0x10): The device will not erase all bonding information when rebooting
            /// IMAGE_SFI_REBOOT (0x20) ,The device indicates the SFI boot will take place</param>
            /// <param name="BackdoorEnabled">indicate to SBL whether or not to turn on uCPU's 
            /// Backdoor (JTAG enabled).0: disable, 1: enable</param>
            /// <param name="Status">Status Byte
            /// 0x00:  SUCCESS
            /// 0x01:  FAILURE
            /// 0xD9:  INVALID_ARG_8   Boot_Index parameter out of range (valid range 0 to 3)
            /// 0xFB:  INVALID_STATE_7  Device is in wrong state
            /// 0xFC:  INVALID_STATE_8   Not valid image
            /// 0xFE:  INVALID_STATE_10   Image not running in recovery mode
            /// 0xFF:  INVALID_STATE_11   Request not expected</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool BootReadBootFlags(out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status)
            {
                // Executables is produced by the protocol. This wrapper checks neither its length
                // nor the boot index range.
                return m_Device.GetProtocol().BootReadBootFlags(out BootIndex, out Executables, out BackdoorEnabled, out Status);
            }
            /// <summary>
            /// Writes the Boot Flags
            /// </summary>
            /// <param name="BootIndex">==Executables[0]. The selector for UBL/ SBL takeover. Normal/ service Boot-Image can be started 
            /// from 2 locations called Primary and Secondary. This index determines which one to use. Typical UBL will always use Primary.
            /// SBL Selection use to be in the "ok to program" mode. Please used RefuranShark to write another value to the indices'
            /// Executables. BOOT_INDEX_INVALID (0) Boot boot index is invalid and boot manager halts. BOOT_INDEX_USE_SECONDARY (1) 
            /// Boot manager loads the secondary bootloader is active. BOOT_INDEX_USE_PRIMARY (2) Boot manager loads the primary bootloader if active. BOOT_INDEX_USE_ANY (3) Boot manager loads any bootloader that is active.</param>
            /// <param name="Executables">==Executables[1]. Bits [2..0] indicate the type of executable; Bit [3] requests the use of low power 
            /// xtal; Bit [4] indicates whether bonding is retained; Bit [5] indicates this is an SFI boot image.
            /// IMAGE_CPU_NONE (0x00), no image of this type
            /// IMAGE_CPU_UCPU (0x01), app cpu executable (UBL)
            /// IMAGE_CPU_ACPU (0x02), sensory cpu dsp executable (SBL)
            /// IMAGE_CPU_PATCH (0x03), codec tuning patch for SBL
            /// IMAGE_CPU_APP (0x04), DSP application for SBL (SYNC)
            /// IMAGE_CPU_FW (0x05), DSP firmware for SBL
            /// IMAGE_CPU_CTRL (0x06), SBL
            /// IMAGE_CPU_CFG1 (0x07), Configuration#1 data for SBL
            /// IMAGE_CPU_CFG2 (0x08), Configuration#2 data for SBL
            /// IMAGE_CPU_CFG3 (0x09), Configuration#3 data for SBL
            /// IMAGE_CPU_CFG4 (0x0a), Configuration#4 data for SBL
            /// IMAGE_CPU_OTATAR (0x0b), OTA update image for SBL(or SPI Flash loader)
            /// IMAGE_USING_XTAL (0x08): The device will reboot using low power xtal
            /// IMAGE_RETAIN_BONDINGS (0x10): The device will not erase all bonding information when rebooting
            /// IMAGE_SFI_REBOOT (0x20) ,The device indicates the SFI boot will take place</param>
            /// <param name="BackdoorEnabled">indicate to SBL whether or not to turn on uCPU's 
            /// Backdoor (JTAG enabled).0: disable, 1: enable</param>
            /// <param name="Status">Status Byte
            /// 0x00:  SUCCESS
            /// 0x01:  FAILURE
            /// 0xD9:  INVALID_ARG_8   Boot_Index parameter out of range (valid range 0 to 3)
            /// 0xFB:  INVALID_STATE_7  Device is in wrong state
            /// 0xFC:  INVALID_STATE_8   Not valid image
            /// 0xFE:  INVALID_STATE_10   Image not running in recovery mode
            /// 0xFF:  INVALID_STATE_11   Request not expected</param>
            /// <returns>true if successfull, otherwise false</returns>
            public bool BootWriteBootFlags(uint BootIndex, uint[] Executables, byte BackdoorEnabled, out byte Status)
            {
                // A BootIndex outside 0..3 is rejected by the device with 0xD9, not here.
                // Executables is passed on unchanged.
                return m_Device.GetProtocol().BootWriteBootFlags(BootIndex, Executables, BackdoorEnabled, out Status);
            }
            /// <summary>
            /// Set device mode
            /// </summary>
            /// <param name="eMode">device mode</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool SetDeviceMode(EDeviceMode eMode)
            {
                // DancePad maps to image mode 0, Button to 1 and ueBridge to 2. Success needs both
                // a true result and a status of exactly 1. Any other mode returns false without
                // contacting the device.
                if (eMode == EDeviceMode.DancePad)
                {
                    byte stat;
                    bool bRes = BootRunImage(0, out stat);
                    if ((stat != 1) || (!bRes))
                    {
                        return false;
                    }
                }
                else if (eMode == EDeviceMode.Button)
                {
                    byte stat;
                    bool bRes = BootRunImage(1, out stat);
                    if ((stat != 1) || (!bRes))
                    {
                        return false;
                    }
                }
                else if (eMode == EDeviceMode.ueBridge)
                {
                    byte stat;
                    bool bRes = BootRunImage(2, out stat);
                    if ((stat != 1) || (!bRes))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Set Auto Power Off functionality
            /// </summary>
            /// <param name="Enabled">0/ false: disable / 1/ true:enable AutoPowerOff functionality</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool AutoPowerOffSet(bool Enabled)
            {
                // The bool is sent as a single byte, 1 for true and 0 for false.
                if (m_Device.GetProtocol().ServiceSetAutoPowerOff(Enabled ? (byte)1 : (byte)0))
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Get Auto Power Off state
            /// </summary>
            /// <param name="Enabled">0: AutoPowerOff functionality disabled, 1: AutoPowerOff functionality enabled</param>
            /// <returns>true if successful, otherwise false</returns>
            public bool AutoPowerOffGet(out bool Enabled)
            {
                byte state;
                bool bRes = m_Device.GetProtocol().ServiceGetAutoPowerOff(out state);
                // Enabled is derived from state even when the call fails, and any nonzero byte
                // counts as enabled. Check the return value before trusting Enabled.
                Enabled = (state > 0) ? true : false;
                return bRes;
            }
            /// <summary>
            /// Is AutoPowerOff functionality supported
            /// </summary>
            /// <returns>true if supported, otherwise false</returns>
            public bool AutoPowerOffSupported()
            {
                // Supported only while the device is in ueBridge mode. The mode is read again on
                // every call.
                if (m_Device.DeviceMode == EDeviceMode.ueBridge)
                    return true;
                else
                    return false;

            }
            #endregion
        }
        #endregion
    }
}
