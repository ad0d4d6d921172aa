/*
 * Bonded device known to a medium, identified only by its port string.
 */
namespace Syrora.MpHal.HIConnectionManager
{
    public class MediumBondedDeviceInfo
    {
        public string Port { get; set; }
    }
}
