/*
 * Gathers the telemetry facts in the constructor, except memory and screen count, which are read
 * again on each get. The user id comes from a SHA-256 hash of user name, "@" and machine name,
 * shaped as a GUID.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Contracts
{
    /// <summary>
    /// Reads the tracking facts of this machine; the user id is an anonymous hash of the user and machine names.
    /// </summary>
    [Component(Lifecycle.Singleton)]
    internal sealed class UserTrackingInfo : IUserTrackingInfo
    {
        public UserTrackingInfo()
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.UserName + "@" + Environment.MachineName));
                // A GUID takes exactly 16 bytes, so only the first half of the 32-byte hash is
                // used; the same user and machine names always give the same id.
                UserId = new Guid(CopyOf(hash, 16)).ToString("D");
            }

            Region = RegionInfo.CurrentRegion.Name;
            System = Environment.OSVersion.ToString();
            // For example "x64, 8 cores"; the bitness is the operating system's, not the
            // process's.
            Processor = (Environment.Is64BitOperatingSystem ? "x64" : "x86") + ", " + Environment.ProcessorCount + " cores";
        }

        private static byte[] CopyOf(byte[] source, int length)
        {
            var copy = new byte[length];
            Array.Copy(source, copy, length);
            return copy;
        }

        public string UserId { get; }

        public string Region { get; }

        public string System { get; }

        public string Processor { get; }

        /// <summary>
        /// Whole megabytes: 17,179,869,184 bytes divided by 1,048,576 gives "16384 MB".
        /// </summary>
        public string Memory => new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory / (1024 * 1024) + " MB";

        public int Screens => global::System.Windows.Forms.Screen.AllScreens.Length;
    }
}
