/*
 * Declares boot commands that each return a bool plus an out status byte, along with device mode
 * and auto power-off settings. Reading and writing the boot flags use the same three values, so
 * the results of a read fit a write.
 */
namespace Galmeria.Cosmos
{
    public interface IDeveloperBoot
    {
        bool BootReset(out byte Status);
        bool BootRunImage(byte Mode, out byte Status);
        bool BootVerifyImage(byte Mode, out byte Status);
        bool BootRunAddress(uint Address, out byte Status);
        bool BootVerifyAddress(uint Address, out byte Status);
        bool BootReadBootFlags(out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status);
        bool BootWriteBootFlags(uint BootIndex, uint[] Executables, byte BackdoorEnabled, out byte Status);
        bool SetDeviceMode(EDeviceMode eMode);
        bool AutoPowerOffSet(bool Enabled);
        bool AutoPowerOffGet(out bool Enabled);
        bool AutoPowerOffSupported();
    }
}
