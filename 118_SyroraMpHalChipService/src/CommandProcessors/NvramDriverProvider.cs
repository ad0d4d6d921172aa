/*
 * Loads an embedded NVRAM driver image, chosen by driver name, and pads it with zero bytes to a
 * multiple of four bytes.
 */
using System.Reflection;

#nullable enable
namespace Syrora.MpHal.ChipService.CommandProcessors
{
    class NvramDriverProvider : INvramDriverProvider
    {
        public byte[] GetDriverBytes(string driver)
        {
            return AlignWithDataWidth(GetFileContentBytes(driver), 4);
        }

        private static byte[] AlignWithDataWidth(byte[] driverBytes, int width)
        {
            // For example, a 10-byte driver leaves a remainder of 2, so a 12-byte array is
            // returned with two trailing zero bytes; a 12-byte driver is returned as it is.
            var padding = driverBytes.Length % width;
            if (padding == 0)
            {
                return driverBytes;
            }

            var alignedBytes = new byte[driverBytes.Length + (width - padding)];
            driverBytes.CopyTo(alignedBytes, 0);
            return alignedBytes;
        }

        private static byte[] GetFileContentBytes(string driver)
        {
            const string resourceName = "Syrora.MpHal.ChipService.Resources.";
            var assembly = typeof(NvramDriverProvider).GetTypeInfo().Assembly;
            const string defaultDriver = "nvram_driver_ramboot.bin";
            var manifestResource = defaultDriver;
            // Only the three listed names map to a resource; any other name throws
            // ChipServiceException.
            switch (driver)
            {
                case "au2cs3":
                    manifestResource = "nvram_driver_ramboot.bin";
                    break;
                case "au2cs4":
                    manifestResource = "nvram_driver_fe3_ramboot.bin";
                    break;
                case "au3cs3":
                    manifestResource = "nvram_driver_fe4_ramboot.bin";
                    break;

                default:
                    throw new ChipServiceException($"Unknown driver: {driver}");
            }

            // The resource name is the namespace prefix followed by the chosen file name; the
            // whole stream length is read into one array.
            using var stream = assembly.GetManifestResourceStream(resourceName + manifestResource);
            var length = (int) stream.Length;
            var bytes = new byte[length];
            stream.Read(bytes, 0, length);
            return bytes;
        }
    }
}
