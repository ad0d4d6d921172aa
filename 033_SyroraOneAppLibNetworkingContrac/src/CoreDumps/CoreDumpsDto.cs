using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Networking.Contracts.CoreDumps
{
    /// <summary>
    /// CoreDump Data Transfer Object.
    /// </summary>
    /// <remarks>
    /// Beware of the Core File structure.
    /// and check that it conforms with the DTO structure.
    /// </remarks>
    public sealed class CoreDumpsDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CoreDumpsDto"/> class.
        /// </summary>
        /// <param name="hiidVersion">The h iid version.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        /// <param name="esPlatformTargets">The ES Platform UID.</param>
        /// <param name="hiidJsonData">The h iid json data.</param>
        /// <param name="collectionTimeStamp">The collection time stamp.</param>
        /// <param name="items">The collection of items.</param>
        public CoreDumpsDto(Version hiidVersion,
                            string serialNumber,
                            Version releasePackageVersion,
                            int esPlatformTargets,
                            string hiidJsonData,
                            DateTimeOffset collectionTimeStamp,
                            IEnumerable<CoreDumpItem> items)
        {
            this.HiidVersion = hiidVersion;
            this.SerialNumber = serialNumber;
            this.ReleasePackageVersion = releasePackageVersion;
            // The constructor parameter is named esPlatformTargets but is stored as
            // EsPlatformTargetsUid.
            this.EsPlatformTargetsUid = esPlatformTargets;
            this.HiidJsonData = hiidJsonData;
            this.Items = items;
            // Items is stored by reference, so a lazy sequence is evaluated only when enumerated.
            this.CollectionTimeStamp = collectionTimeStamp;
        }

        public Version HiidVersion { get; }

        public string SerialNumber { get; }

        public Version ReleasePackageVersion { get; }

        public int EsPlatformTargetsUid { get; }

        public string HiidJsonData { get; }

        public DateTimeOffset CollectionTimeStamp { get; }

        /// <summary>
        /// Unlike the other members, Items has a public setter and can be replaced after
        /// construction.
        /// </summary>
        public IEnumerable<CoreDumpItem> Items { get; set; }
    }
}
