/*
 * Version pair returned by IHalVersionsProvider.GetVersions; unlike the serialized data types
 * here, it has no DataContract attribute.
 */
using System;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    public class HalRemotingVersions
    {
        public Version CurrentVersion { get; set; }

        public Version MinimumSupportedRemoteVersion { get; set; }
    }
}
