/*
 * Holds the version numbers that GetVersionInformation returns for an instrument or model.
 */
using System;

namespace Syrora.MpConfig
{
    public class HipcVersionInformation
    {
        public int GenericModelVersion;
        public int HardwarePlatformConfigurationVersion;
        public Version Generation;
    }
}
