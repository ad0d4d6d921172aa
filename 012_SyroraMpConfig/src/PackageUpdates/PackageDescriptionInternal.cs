using System;

namespace Syrora.MpConfig.PackageUpdates
{
    /// <summary>
    /// Hiid Package Item.
    /// </summary>
    public class PackageDescriptionInternal
    {
        /// <summary>
        /// The package name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The Uid to differentiate between the same named devices that has a unique Uid recorded with version.
        /// </summary>
        public uint Uid { get; set; }

        /// <summary>
        /// The hiid software version number
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// The device type in HIS
        /// </summary>
        public string HearingDeviceType { get; set; }

        /// <summary>
        /// URI reference to the package location.
        /// </summary>
        public Uri PackageUri { get; set; }

        /// <summary>
        /// Returns a string representation of the object.
        /// </summary>
        public override string ToString()
        {
            // Version and Uid are shown together because the same name can occur under several
            // uids.
            return $"'{Name}, version: {Version}', uid: {Uid}, hearing device type: {HearingDeviceType}";
        }

        /// <summary>
        /// Converts to a packageDescription object
        /// </summary>
        /// <returns></returns>
        public PackageDescription ToPackageDescription()
        {
            // Uid and HearingDeviceType are not carried over; the PackageDescription holds only
            // name, version and URI.
            return new PackageDescription { Name = Name, Version = Version, PackageUri = PackageUri };
        }
    }
}
