/*
 * Immutable holder for a hearing instrument's identity: its serial number, interface and release
 * package versions, a platform target number and a JSON property object.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface
{

    public class HearingInstrumentInformation
    {
        /// <summary>
        /// Every reference argument is checked, and a null one throws ArgumentNullException with
        /// that parameter's name, so no getter returns null. The int target uid is stored as given,
        /// zero included.
        /// </summary>
        public HearingInstrumentInformation(Version hiidInterfaceVersion, string serialNumber, Version releasePackageVersion, int esPlatformTargetUid, JObject hiidProperties)
        {
            HiidInterfaceVersion = hiidInterfaceVersion ?? throw new ArgumentNullException(nameof(hiidInterfaceVersion));
            EsPlatformTargetUid = esPlatformTargetUid;
            SerialNumber = serialNumber ?? throw new ArgumentNullException(nameof(serialNumber));
            ReleasePackageVersion = releasePackageVersion ?? throw new ArgumentNullException(nameof(releasePackageVersion));
            HIIDProperties = hiidProperties ?? throw new ArgumentNullException(nameof(hiidProperties));
        }

        public Version HiidInterfaceVersion { get; }

        public int EsPlatformTargetUid { get; }

        public string SerialNumber { get; }

        public Version ReleasePackageVersion { get; }

        /// <summary>
        /// This holds the same JObject instance the caller passed, so later changes to that object
        /// show through here.
        /// </summary>
        public JObject HIIDProperties { get; }
    }
}
