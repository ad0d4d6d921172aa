/*
 * Translates fitting data between the business layer and the HAL's FittingManager types. Record
 * types are copied into new objects by assigning the same property values, and enums go through
 * switch expressions that match members by name. The retrieval-option mapper throws on an
 * unmatched value, while the persistence-option mappers return null, so a caller holding a
 * nullable result decides what an unmapped member means. No conversion keeps state, so they can be
 * called in any order.
 */
using Galmeria.Phoenix.BusinessLogic.Fitting;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class AdaptationProgressDataExtensions
{
    /// <summary>
    /// Copies AdaptationProgress and DataStatus into a new business-layer object; only this
    /// HAL-to-business direction exists here.
    /// </summary>
    internal static AdaptationProgressData ToPhoenixType(
        this Syrora.MpHal.FittingManager.AdaptationProgressData adaptationProgressData)
    {
        return new AdaptationProgressData
        {
            AdaptationProgress = adaptationProgressData.AdaptationProgress,
            DataStatus = adaptationProgressData.DataStatus
        };
    }
}

/// <summary>
/// None has no HAL counterpart of its own and widens to All, so a caller that asks for no
/// particular option retrieves everything; the other three members keep their names.
/// </summary>
internal static class DeviceDataRetrievalOptionExtensions
{
    /// <summary>
    /// An integer cast to the enum outside its listed members reaches the discard arm and throws
    /// ArgumentOutOfRangeException instead of returning null.
    /// </summary>
    internal static Syrora.MpHal.FittingManager.DeviceDataRetrievalOption ToHalType(
        this HalDataTypes.DeviceDataRetrievalOption deviceDataRetrievalOption) =>
        deviceDataRetrievalOption switch
        {
            HalDataTypes.DeviceDataRetrievalOption.All or HalDataTypes.DeviceDataRetrievalOption.None =>
                Syrora.MpHal.FittingManager.DeviceDataRetrievalOption.All,
            HalDataTypes.DeviceDataRetrievalOption.EndUserSettingsOnly =>
                Syrora.MpHal.FittingManager.DeviceDataRetrievalOption.EndUserSettingsOnly,
            HalDataTypes.DeviceDataRetrievalOption.Cached =>
                Syrora.MpHal.FittingManager.DeviceDataRetrievalOption.Cached,
            HalDataTypes.DeviceDataRetrievalOption.FromDevice =>
                Syrora.MpHal.FittingManager.DeviceDataRetrievalOption.FromDevice,
            _ => throw new ArgumentOutOfRangeException($"Unknown enum type: {deviceDataRetrievalOption}")
        };
}

/// <summary>
/// No reverse mapper exists here, and because two members share HAL None the mapping could not be
/// inverted one-to-one; reading .Value on a null result throws InvalidOperationException.
/// </summary>
internal static class FlushDeviceDataPersistanceOptionExtensions
{
    /// <summary>
    /// The two image sources and the two audible options keep their names; a flush now or after the
    /// data processing is the HAL's flush with no persistence option; any other member gives null,
    /// which callers must check before passing it on.
    /// </summary>
    internal static Syrora.MpHal.FittingManager.FlushDeviceDataPersistanceOption?
        ToHalType(this FlushDeviceDataPersistanceOption flushDeviceDataPersistanceOption) =>
        flushDeviceDataPersistanceOption switch
        {
            FlushDeviceDataPersistanceOption.Audible => Syrora.MpHal.FittingManager.FlushDeviceDataPersistanceOption.Audible,
            FlushDeviceDataPersistanceOption.AudibleAndPersisted => Syrora.MpHal.FittingManager
                .FlushDeviceDataPersistanceOption.AudibleAndPersisted,
            FlushDeviceDataPersistanceOption.Immediately or FlushDeviceDataPersistanceOption.WaitForDataProcessing =>
                Syrora.MpHal.FittingManager.FlushDeviceDataPersistanceOption.None,
            FlushDeviceDataPersistanceOption.FromCachedImage => Syrora.MpHal.FittingManager
                .FlushDeviceDataPersistanceOption.FromCachedImage,
            FlushDeviceDataPersistanceOption.FromQuickSyncImage => Syrora.MpHal.FittingManager
                .FlushDeviceDataPersistanceOption.FromQuickSyncImage,
            _ => null
        };
}

internal static class LoggedUsageDataExtensions
{
    /// <summary>
    /// Only the HAL-to-business direction exists for usage data, and the three value properties are
    /// assigned with no element conversion, so both types must declare matching property types.
    /// </summary>
    internal static LoggedUsageData ToPhoenixType(this Syrora.MpHal.FittingManager.LoggedUsageData loggedUsageData)
    {
        return new LoggedUsageData
        {
            DoubleValues = loggedUsageData.DoubleValues,
            IntValues = loggedUsageData.IntValues,
            StringValues = loggedUsageData.StringValues
        };
    }
}

/// <summary>
/// LoggedVCData converts both ways over the same three properties, so ToPhoenixType(ToHalType(x))
/// yields a new object that holds the same three values as x.
/// </summary>
internal static class LoggedVCDataExtensions
{
    /// <summary>
    /// A null argument throws NullReferenceException when its first property is read; this method
    /// never returns null.
    /// </summary>
    internal static Syrora.MpHal.FittingManager.LoggedVCData ToHalType(
        this BusinessLogic.Fitting.LoggedVCData loggedVCData)
    {
        return new Syrora.MpHal.FittingManager.LoggedVCData
        {
            DoubleValues = loggedVCData.DoubleValues,
            IntValues = loggedVCData.IntValues,
            StringValues = loggedVCData.StringValues
        };
    }

    /// <summary>
    /// This mirrors ToHalType above; any property added to one side must be added to both
    /// initializers to survive a round trip.
    /// </summary>
    internal static BusinessLogic.Fitting.LoggedVCData ToPhoenixType(
        this Syrora.MpHal.FittingManager.LoggedVCData loggedVCData)
    {
        return new BusinessLogic.Fitting.LoggedVCData
        {
            DoubleValues = loggedVCData.DoubleValues,
            IntValues = loggedVCData.IntValues,
            StringValues = loggedVCData.StringValues
        };
    }
}

/// <summary>
/// Worked trace: WithDeviceDataCacheSave goes to HAL AudibleAndInstantlyPersist, and ToPhoenixType
/// turns that back into AudibleAndInstantlyPersist, not into WithDeviceDataCacheSave; every other
/// listed member returns as itself. A member added to one switch and not the other converts one way
/// and comes back as null.
/// </summary>
internal static class SetDeviceDataPersistanceOptionExtensions
{
    /// <summary>
    /// Four persistence targets, the four audible options and None are mapped one-to-one; an
    /// unmatched value gives null.
    /// </summary>
    internal static SetDeviceDataPersistanceOption? ToPhoenixType(
        this Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption setDeviceDataPersistanceOption) =>
        setDeviceDataPersistanceOption switch
        {
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.ToCachedAndQuickSyncImage =>
                SetDeviceDataPersistanceOption.ToCachedAndQuickSyncImage,
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.ToCachedImage => SetDeviceDataPersistanceOption
                .ToCachedImage,
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.ToHi => SetDeviceDataPersistanceOption.ToHi,
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.ToQuickSyncImage =>
                SetDeviceDataPersistanceOption.ToQuickSyncImage,
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.AudibleAndBackgroundPersist =>
                SetDeviceDataPersistanceOption.AudibleAndBackgroundPersist,
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.AudibleAndInstantlyPersist =>
                SetDeviceDataPersistanceOption.AudibleAndInstantlyPersist,
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.AudibleOnly => SetDeviceDataPersistanceOption.AudibleOnly,
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.PersistOnly => SetDeviceDataPersistanceOption.PersistOnly,
            Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.None => SetDeviceDataPersistanceOption.None,
            _ => null
        };

    /// <summary>
    /// Must list the same members as ToPhoenixType above so a value converted both ways comes back
    /// unchanged; only WithDeviceDataCacheSave, a write the instrument persists at once, has no way
    /// back.
    /// </summary>
    internal static Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption? ToHalType(
        this SetDeviceDataPersistanceOption setDeviceDataPersistanceOption) =>
        setDeviceDataPersistanceOption switch
        {
            SetDeviceDataPersistanceOption.ToCachedAndQuickSyncImage => Syrora.MpHal.FittingManager
                .SetDeviceDataPersistanceOption.ToCachedAndQuickSyncImage,
            SetDeviceDataPersistanceOption.ToCachedImage =>
                Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.ToCachedImage,
            SetDeviceDataPersistanceOption.ToHi => Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.ToHi,
            SetDeviceDataPersistanceOption.ToQuickSyncImage =>
                Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.ToQuickSyncImage,
            SetDeviceDataPersistanceOption.AudibleAndBackgroundPersist =>
                Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.AudibleAndBackgroundPersist,
            SetDeviceDataPersistanceOption.AudibleAndInstantlyPersist or SetDeviceDataPersistanceOption.WithDeviceDataCacheSave =>
                Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.AudibleAndInstantlyPersist,
            SetDeviceDataPersistanceOption.AudibleOnly => Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.AudibleOnly,
            SetDeviceDataPersistanceOption.PersistOnly => Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.PersistOnly,
            SetDeviceDataPersistanceOption.None => Syrora.MpHal.FittingManager.SetDeviceDataPersistanceOption.None,
            _ => null
        };
}
