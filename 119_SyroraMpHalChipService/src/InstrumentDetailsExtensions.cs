/*
 * Reads typed values out of an instrument's HIID property map by fixed key. Almost every getter
 * goes through one lookup helper, which turns a missing map, a missing key or a wrong value type
 * into InvalidOperationException.
 */
using System;
using System.Linq;

namespace Syrora.MpHal.ChipService
{
    public static class InstrumentDetailsExtensions
    {
        public static string GetSerialNumber(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<string>(instrumentDetails, "HIID.SerialNumbers.serial_number");
        }

        public static Guid GetFittingId(this InstrumentDetails instrumentDetails)
        {
            // The stored value must be an int[] of 16 entries, each from 0 to 255. Convert.ToByte
            // throws OverflowException outside that range, the Guid constructor throws
            // ArgumentException for any other byte count, and a null array makes Select throw.
            return new Guid(GetProperty<int[]>(instrumentDetails, "HIID.ApplicationStagingInfo.FittingID").Select(Convert.ToByte).ToArray());
        }

        public static string GetFittingState(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<string>(instrumentDetails, "HIID.ProductionStagingInfo.FittingState");
        }

        public static string GetFittingLevel(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<string>(instrumentDetails, "HIID.EIMHardwarePlatformConfigurationKey.FittingLevel");
        }

        public static string GetBatterySize(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<string>(instrumentDetails, "HIID.EIMHardwarePlatformConfigurationKey.BatterySize");
        }

        public static Version GetReleasePackageVersion(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<Version>(instrumentDetails, "HIID.PlatformVersionInfo.ReleasePackageVersion");
        }

        public static Version GetRuntimeMemoryMapVersion(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<Version>(instrumentDetails, "HIID.PlatformVersionInfo.RunTimeMemoryMapVersion");
        }

        public static Version GetRuntimeCommandMapVersion(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<Version>(instrumentDetails, "HIID.PlatformVersionInfo.RuntimeCommandMapVersion");
        }

        public static Version GetHiidInterfaceVersion(this InstrumentDetails instrumentDetails)
        {
            // This getter reads HiidData.Version directly instead of through GetProperty, so null
            // HiidData throws NullReferenceException here rather than InvalidOperationException.
            return instrumentDetails.HiidData.Version;
        }

        public static Version GetFittingApplicationVersion(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<Version>(instrumentDetails, "HIID.ApplicationStagingInfo.FittingApplicationVersion");
        }

        public static uint GetHardwarePlatform(this InstrumentDetails instrumentDetails)
        {
            // The value must be boxed as uint. A stored int fails the type check, since the is
            // check does not convert between numeric types.
            return GetProperty<uint>(instrumentDetails,
                "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration");
        }

        public static uint GetGenericModel(this InstrumentDetails instrumentDetails)
        {
            return GetProperty<uint>(instrumentDetails, "HIID.EIMGenericModelKey.GenericModel");
        }




        private static T GetProperty<T>(InstrumentDetails instrumentDetails, string key)
        {
            // The instrumentDetails argument itself is not checked, so a null receiver throws
            // NullReferenceException here.
            var hiid = instrumentDetails.HiidData;
            if (hiid == null)
                throw new InvalidOperationException("hiid is null: hiid");
            if (hiid.Properties == null)
                throw new InvalidOperationException("hiid Properties is null: Properties");
            if (!hiid.Properties.TryGetValue(key, out var value))
                throw new InvalidOperationException($"hiid does not contain " + key);
            // A null value passes this check. Reference types such as string or Version come back
            // as null, while for uint the cast unboxes null and throws NullReferenceException.
            if (value != null && !(value is T))
                throw new InvalidOperationException($"hiid does not contain {key} of type {typeof(T).Name}");
            return (T)value;
        }
    }
}
