/*
 * Read-only accessors over the property bag of a HearingDeviceConfiguration. Each accessor asks
 * TryGetPropertyValue for one fixed key and expected type, and returns the value or null when the
 * lookup fails. Most keys carry the "HIPC." prefix, but the release package version is read under
 * the bare key "ReleasePackageVersion" as a Version. IsCrosDevice is the one check that compares a
 * value: it tests the device-type property against a single fixed entry and also accepts a null
 * configuration.
 */
using Syrora.MpConfig.Core;
using System.Xml.Linq;

namespace Syrora.MpConfig.Extensions;

internal static class HearingDeviceConfigurationExtensions 
{
    public static string? GenericModel(this HearingDeviceConfiguration instrument)
    {
        // The key matches the one PhoenixAccessSupport.ConvertModelProperties writes, so
        // configurations built there answer this directly.
        return instrument.TryGetPropertyValue<string>("HIPC.GenericModel", out var value) ? value : null;
    }

    public static string InternalInstrumentModel(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.InternalInstrumentModel", out var value) ? value : null;
    }

    /// <summary>
    /// Typed as Version, not string, because the builder stores a parsed Version object under this
    /// key.
    /// </summary>
    public static Version? ReleasePackageVersion(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<Version>("ReleasePackageVersion", out var value) ? value : null;
    }

    public static string? Style(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.Style", out var value) ? value : null;
    }

    public static string? StyleCategory(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.StyleCategory", out var value) ? value : null;
    }

    public static string? AudiologicalStyle(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.AudiologicalStyle", out var value) ? value : null;
    }

    public static string? FittingLevel(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.FittingLevel", out var value) ? value : null;
    }

    public static string? RemovableSpeaker(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.RemovableSpeaker", out var value) ? value : null;
    }

    public static string? Earpiece(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.Earpiece", out var value) ? value : null;
    }

    public static string? Hook(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.Hook", out var value) ? value : null;
    }

    public static string? Vent(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.Vent", out var value) ? value : null;
    }

    public static string? Tubing(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.Tubing", out var value) ? value : null;
    }

    public static string? HardwarePlatform(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.HardwarePlatform", out var value) ? value : null;
    }

    /// <summary>
    /// Like the other accessors, absence of the key and a failed typed lookup both come back as the
    /// same null, so callers cannot tell them apart.
    /// </summary>
    public static string? AttachmentMethod(this HearingDeviceConfiguration instrument)
    {
        return instrument.TryGetPropertyValue<string>("HIPC.AttachmentMethod", out var value) ? value : null;
    }

    public static bool IsCrosDevice(this HearingDeviceConfiguration hearingDeviceConfig)
    {
        // Yields false for a null configuration, a missing device-type property or any other
        // device type. The string comparison is ordinal and case-sensitive.
        return hearingDeviceConfig is not null
            && hearingDeviceConfig.TryGetPropertyValue<string>("HIPC.HearingDeviceType", out var value)
            && value == "HIPC.HearingDeviceType.CrosTransmitter";
    }
}
