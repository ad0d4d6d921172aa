/*
 * Converts a HIPC configuration into a HIID property dictionary through the transformation model
 * provider. It also reads a typed value out of HIID data, failing on a missing key or a wrong
 * type. Four getters return fixed lists of HIID property keys, grouped by how each group is
 * treated. The engine in this document builds its collected HIID data on GetHiidFromHipc. It uses
 * the allowed-selection list when it restores device data from the fitting system.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ProdRegsTransformationEngine;

public class HiidDataUpdater : IHiidDataUpdater
{
    private readonly ITransformationModelProvider transformationModelProvider;
    private readonly ILogger logger;

    public HiidDataUpdater(ITransformationModelProvider transformationModelProvider, ILogger<HiidDataUpdater> logger)
    {
        this.transformationModelProvider = transformationModelProvider;
        this.logger = logger;
    }

    public IDictionary<string, object> GetHiidFromHipc(Version hiidVersion, IReadOnlyDictionary<string, object> hipcConfiguration)
    {
        // A null version selects the provider overload without a version argument; otherwise the
        // requested HIID version is passed through.
        var hiidData = hiidVersion != null
            ? transformationModelProvider.ConvertHipcConfigurationToHiid(hipcConfiguration, hiidVersion)
            : transformationModelProvider.ConvertHipcConfigurationToHiid(hipcConfiguration);

        // The cast requires DeepCopyHiid to return a Dictionary<string, object> at runtime, and
        // any other dictionary type throws InvalidCastException here. CollectHiidData writes
        // selection values into the returned dictionary.
        return (Dictionary<string, object>)hiidData.DeepCopyHiid();
    }

    public TProperty GetPropertyOrFail<TProperty>(Syrora.MpHal.HearingInstrumentContracts.HiidData hiidData, string key)
    {
        // A missing key throws InvalidOperationException. The doubled braces leave a literal {0}
        // in the interpolated text, so string.Format inserts the key, e.g. "Could not find value
        // for key HIID.Vent in HiidData".
        if (!hiidData.Properties.TryGetValue(key, out var value))
        {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, $"Could not find value for key {{0}} in {nameof(Syrora.MpHal.HearingInstrumentContracts.HiidData)}", key));
        }

        // The pattern match succeeds only when the stored value is a TProperty instance, so no
        // numeric conversion is attempted: a boxed int requested as long throws
        // InvalidCastException.
        if (value is not TProperty v)
        {
            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, $"Cannot cast {nameof(Syrora.MpHal.HearingInstrumentContracts.HiidData)} property of type {{0}} to {{1}}", value.GetType().FullName, typeof(TProperty).FullName));
        }

        return v;
    }

    public List<string> GetFittingIndependentProperties()
    {
        // This getter and the three that follow build a new list on every call, so a caller may
        // change its list without affecting later calls.
        return new List<string>
        {
            "HIID.ProductionStagingInfo.InstrumentSerialNumberSet",
            "HIID.SerialNumbers.serial_number",
            "HIID.ProductionStagingInfo.CustomizationState",
            "HIID.ApplicationStagingInfo.HiCorrelationId",
        };
    }

    public List<string> GetFittableProperties()
    {
        return new List<string>
        {
            "HIID.EIMAcousticalModelKey.FittingLevelAcoustics",
            "HIID.EIMAcousticalModelKey.EarPiece",
            "HIID.EIMAcousticalModelKey.Hook",
            "HIID.EIMAcousticalModelKey.Vent",
            "HIID.EIMAcousticalModelKey.Tubing",
            "HIID.EIMAcousticalModelKey.AttachmentMethod",
        };
    }

    public List<string> GetIgnorableProperties()
    {
        return new List<string>
        {
            "HIID.EIMProductModelKey.Style",
            "HIID.PlatformVersionInfo.ReleasePackageVersion",
        };
    }

    public List<string> GetAllowedHiidSelectionProperties()
    {
        // TransformToDeviceData copies these keys from the detected instrument HIID data, but only
        // when the deserialized selection does not already contain them.
        return new List<string>
        {
            // FITAPPLICATION_8830
            "HIID.ApplicationStagingInfo.FittedSide",

            // FITAPPLICATION_8920
            "HIID.ApplicationStagingInfo.FittingPassword",
            "HIID.ApplicationStagingInfo.FittingPasswordExpiryDate",

            // DRAGON_203
            "HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion",

            // FITAPPLICATION_13703
            "HIID.EIMProductModelKey.GainReduction",

            // WIRELESS_11082
            "HIID.Wireless.gap_device_name",

            // WIRELESS_11084
            "HIID.SerialNumbers.companion_serial_number",
            "HIID.SerialNumbers.this_device_companion_id",
            "HIID.SerialNumbers.other_device_companion_id",
            "HIID.Wireless.set_identity_resolving_key",

            // WIRELESS_11085
            "HIID.Wireless.style_name_string",

            "HIID.Wireless.bluetooth_side",
        };
    }
}
