using Syrora.MpHal.HearingInstrumentContracts;
using System;
using System.Linq;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// HiidData extensions for convenient reading of typed values from a HiidData.
/// </summary>
public static class HiidDataExtensions
{
    /// <summary>
    /// Get value from HiidData using key HIID.SerialNumbers.serial_number
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static string GetSerialNumber(this HiidData hiidData)
    {
        return GetProperty<string>(hiidData, "HIID.SerialNumbers.serial_number");
    }

    /// <summary>
    /// Get value from HiidData using key HIID.ApplicationStagingInfo.FittingID
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static Guid GetFittingId(this HiidData hiidData)
    {
        int[] fittingIdPropertyValue = GetProperty<int[]>(hiidData, "HIID.ApplicationStagingInfo.FittingID");
        // The stored value is an int array of byte values; Convert.ToByte throws if any element is
        // outside 0..255, and Guid requires exactly 16 elements.
        return new Guid(fittingIdPropertyValue.Select(Convert.ToByte).ToArray());
    }

    /// <summary>
    /// Get value from HiidData using key HIID.ProductionStagingInfo.FittingState
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static string GetFittingState(this HiidData hiidData)
    {
        return GetProperty<string>(hiidData, "HIID.ProductionStagingInfo.FittingState");
    }

    /// <summary>
    /// Get value from HiidData using key HIID.PlatformVersionInfo.RunTimeMemoryMapVersion
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static Version GetRuntimeMemoryMapVersion(this HiidData hiidData)
    {
        return GetProperty<Version>(hiidData, "HIID.PlatformVersionInfo.RunTimeMemoryMapVersion");
    }

    /// <summary>
    /// Get value from HiidData using key HIID.PlatformVersionInfo.RuntimeCommandMapVersion
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static Version GetRuntimeCommandMapVersion(this HiidData hiidData)
    {
        return GetProperty<Version>(hiidData, "HIID.PlatformVersionInfo.RuntimeCommandMapVersion");
    }

    /// <summary>
    /// Get value from HiidData using key HIID.PlatformVersionInfo.ReleasePackageVersion
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static Version GetReleasePackageVersion(this HiidData hiidData)
    {
        return GetProperty<Version>(hiidData, "HIID.PlatformVersionInfo.ReleasePackageVersion");
    }

    /// <summary>
    /// Get value from HiidData using key HIID.EIMGenericModelKey.GenericModel
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static UInt32 GetGenericModel(this HiidData hiidData)
    {
        return GetProperty<UInt32>(hiidData, "HIID.EIMGenericModelKey.GenericModel");
    }

    /// <summary>
    /// Get value from HiidData using key HIID.EIMProductModelKey.InternalInstrumentModel
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static UInt32 GetInternalInstrumentModel(this HiidData hiidData)
    {
        return GetProperty<UInt32>(hiidData, "HIID.EIMProductModelKey.InternalInstrumentModel");
    }

    /// <summary>
    /// Get value from HiidData using key HIID.EIMProductModelKey.InternalInstrumentBrand
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static UInt32 GetInternalInstrumentBrand(this HiidData hiidData)
    {
        return GetProperty<UInt32>(hiidData, "HIID.EIMProductModelKey.InternalInstrumentBrand");
    }

    /// <summary>
    /// Get value from HiidData using key HIID.EIMProductModelKey.BrandedProductModelVersion
    /// </summary>
    /// <param name="hiidData">Hiid data from ChipService.ContinuityCheck</param>
    /// <returns>Value from HiidData</returns>
    public static Version GetBrandedProductModelVersion(this HiidData hiidData)
    {
        return GetProperty<Version>(hiidData, "HIID.EIMProductModelKey.BrandedProductModelVersion");
    }

    /// <summary>
    /// Attempts to fetch value from HiidData using provided key
    /// </summary>
    /// <typeparam name="T">The expected return type</typeparam>
    /// <param name="hiidData">HiidData from ChipService.Diagnostics</param>
    /// <param name="key">The Hiid key to fetch</param>
    /// <returns>The value associated with the provided key</returns>
    /// <exception cref="ArgumentNullException">If hiid data is null</exception>
    /// <exception cref="InvalidOperationException">If the properties of hiid data are null or the key is absent or value is not of the expected type</exception>
    private static T GetProperty<T>(HiidData hiidData, string key)
    {
        if (hiidData is null)
        {
            throw new ArgumentNullException(nameof(hiidData), "hiidData is null");
        }
        if (hiidData.Properties is null)
        {
            throw new InvalidOperationException($"hiidData Properties is null: {nameof(hiidData.Properties)}");
        }
        if (!hiidData.Properties.TryGetValue(key, out object? value))
        {
            throw new InvalidOperationException($"hiidData does not contain {key}");
        }

        // A null stored value passes this check, so reference-type getters can return null and
        // value-type getters throw on the unboxing cast below.
        if (value is not null and not T)
        {
            throw new InvalidOperationException($"{nameof(hiidData)} does not contain {key} of type {typeof(T).Name}");
        }

        // The pattern check above guarantees the cast succeeds for any non-null value, so only a
        // stored null reaches here unchecked.
        return (T)value!;
    }
}
