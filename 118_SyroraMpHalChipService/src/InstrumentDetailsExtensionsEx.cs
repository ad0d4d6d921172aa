using Syrora.MpHal.HearingInstrumentContracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// InstrumentDetails extensions for convenient writing of Fitting ID and Fitting State hiid values to InstrumentDetails that will be sent to a hearing instrument with UpdateInstrument.
/// </summary>
public static class InstrumentDetailsExtensionsEx
{
    /// <summary>
    /// Set Fitting ID in HiidData of instrumentDetails to be used with UpdateInstrument
    /// </summary>
    /// <param name="instrumentDetails">Hiid data to update</param>
    /// <param name="fittingId">FittingID to set</param>
    public static void SetFittingId(this InstrumentDetails instrumentDetails, Guid fittingId)
    {
        // Stored as an int per byte so the round trip through GetFittingId, which converts each
        // int back to a byte, yields the same Guid.
        SetProperty(instrumentDetails, "HIID.ApplicationStagingInfo.FittingID", fittingId.ToByteArray().Select(b => (int)b).ToArray());
    }
    /// <summary>
    /// Set Fitting State in HiidData of instrumentDetails to be used with UpdateInstrument
    /// </summary>
    /// <param name="instrumentDetails">Hiid data to update</param>
    /// <param name="fittingState">FittingState to set</param>
    public static void SetFittingState(this InstrumentDetails instrumentDetails, string fittingState)
    {
        SetProperty(instrumentDetails, "HIID.ProductionStagingInfo.FittingState", fittingState);
    }
    /// <summary>
    /// Overwrite existing values with values provided. Values that do not exist will be added and full HiidVersion will be overwritten if it is provided.
    /// Values that were not provided will remain unchanged.
    /// </summary>
    /// <param name="instrumentDetails">Existing hiid container.</param>
    /// <param name="updatedHiidData">Values to update existing hiid container with.</param>
    public static void UpdateHiidData(this InstrumentDetails instrumentDetails, HiidData updatedHiidData)
    {
        VerifyInstrumentDetails(instrumentDetails);
        ArgumentNullException.ThrowIfNull(updatedHiidData, nameof(updatedHiidData));
        // A null version leaves the existing one in place; properties are merged separately.
        if (updatedHiidData.Version != null)
        {
            instrumentDetails.HiidData.Version = updatedHiidData.Version;
        }

        IDictionary<string, object> hiidValues;
        // Works on a copy so the existing Properties dictionary is replaced rather than mutated in
        // place.
        hiidValues = instrumentDetails.HiidData!.DeepCopyHiid();

        foreach (var pair in updatedHiidData.Properties!)
        {
            // Provided keys overwrite or add; keys absent from the update are kept as they were.
            hiidValues[pair.Key] = HiidData.CopyHiidValue(pair.Value);
        }

        // The cast requires the copied dictionary to also implement the read-only interface,
        // otherwise it throws InvalidCastException.
        instrumentDetails.HiidData.Properties = (IReadOnlyDictionary<string, dynamic>)hiidValues;
    }

    private static void VerifyInstrumentDetails(InstrumentDetails instrumentDetails)
    {
        var hiid = instrumentDetails.HiidData;
        if (hiid is null)
        {
            throw new InvalidOperationException($"HiidData is null: {nameof(hiid)}");
        }
        if (instrumentDetails.HiidData.Properties is null)
        {
            throw new InvalidOperationException($"HiidData Properties are null: {nameof(instrumentDetails.HiidData.Properties)}");
        }
    }
    private static void SetProperty<T>(InstrumentDetails instrumentDetails, string key, T value)
    {
        VerifyInstrumentDetails(instrumentDetails);
        IDictionary<string, object> hiidValues = instrumentDetails.HiidData!.DeepCopyHiid();

        // Adds the key if absent, overwrites it otherwise.
        hiidValues[key] = value!;
        instrumentDetails.HiidData!.Properties = (IReadOnlyDictionary<string, object>)new ReadOnlyDictionary<string, object>(hiidValues);
    }
}
