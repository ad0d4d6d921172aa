/*
 * Keeps spoken-notification package information in a session's binaural temporary values under one
 * of two keys: a regular slot and a firmware-upgrade slot. The exported handler only forwards to
 * the internal utility, which reads, replaces, copies and clears entries by key. Storing copies
 * the regular entry into the upgrade slot, and restoring copies it back; if the source entry is
 * absent, the target is left as it was. Each write or removal that finds its data sets IsSaved to
 * false.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.SpokenNotifications;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

/// <summary>
/// Registered as one shared instance; it has no fields, so all state lives in the SessionData
/// passed to each call.
/// </summary>
[Export(typeof(ISpokenNotificationFwUpgradeTemporaryDataHandler), IsSingleton = true)]
public sealed class SpokenNotificationFwUpgradeTemporaryDataHandler : ISpokenNotificationFwUpgradeTemporaryDataHandler
{
    /// <summary>
    /// Can yield null when the temporary data, its binaural values or the firmware-upgrade entry is
    /// missing, or when that entry holds another type.
    /// </summary>
    public SpokenNotificationPackages GetLanguagePackageInfoFromFwTemporaryData(SessionData sessionData)
    {
        return SpokenNotificationTemporaryDataHandlingUtility.GetPackageInfoFromTemporaryData(sessionData, SpoNoTemporaryDataLocation.FirmwareUpgrade);
    }

    public void RemoveFwUpgradeTemporaryData(SessionData sessionData)
    {
        // Clears left, then right; the entry itself is dropped only when both sides read null
        // after a call.
        StrictSides.Both.ForEach(side =>
        {
            SpokenNotificationTemporaryDataHandlingUtility.RemoveTemporaryData(sessionData, side, SpoNoTemporaryDataLocation.FirmwareUpgrade);
        });
    }

    public void StoreCurrentDataInFwUpgradeTemporaryData(SessionData sessionData)
    {
        SpokenNotificationTemporaryDataHandlingUtility.CopyTemporaryData(sessionData, SpoNoTemporaryDataLocation.Regular, SpoNoTemporaryDataLocation.FirmwareUpgrade);
    }

    public void RestoreFwUpgradeTemporaryDataToCurrentData(SessionData sessionData)
    {
        SpokenNotificationTemporaryDataHandlingUtility.CopyTemporaryData(sessionData, SpoNoTemporaryDataLocation.FirmwareUpgrade, SpoNoTemporaryDataLocation.Regular);
    }
}

internal static class SpokenNotificationTemporaryDataHandlingUtility
{
    public static SpokenNotificationPackages? GetPackageInfoFromTemporaryData(SessionData sessionData,
                                                                              SpoNoTemporaryDataLocation spoNoTemporaryDataLocation)
    {
        // SingleOrDefault throws if two values share the key, so SetTemporaryData keeps at most
        // one entry per key.
        IGenericDataObject? spokenNotificationPackages = sessionData.TemporaryData?.BinauralValues?.SingleOrDefault(bv => bv.Name == spoNoTemporaryDataLocation.ToTemporaryDataKey())?.Data;
        return spokenNotificationPackages as SpokenNotificationPackages;
    }

    public static void SetTemporaryData(SessionData sessionData,
                                        IGenericDataObject spokenNotificationPackages,
                                        SpoNoTemporaryDataLocation spoNoTemporaryDataLocation)
    {
        var temporaryDataKey = spoNoTemporaryDataLocation.ToTemporaryDataKey();

        var spokenNotificationPackagesInformation = new GenericDataValue
        {
            Data = spokenNotificationPackages, 
            Name = temporaryDataKey
        };
        
        // Filters out any existing entry with the same key before the new one is appended, so two
        // writes to one key still leave a single entry.
        var genericDataValues = sessionData.TemporaryData?.BinauralValues?.Where(genericDataValue => genericDataValue.Name != temporaryDataKey);
        if (genericDataValues is not null)
        {
            sessionData.TemporaryData!.BinauralValues = genericDataValues.Concat(new[] { spokenNotificationPackagesInformation}).ToArray();

            sessionData.IsSaved = false;
        }
        else if (sessionData.TemporaryData is not null && sessionData.TemporaryData.BinauralValues is null)
        {
            // With TemporaryData present but no values yet, a one-element array is created; with
            // no TemporaryData at all, nothing is stored and IsSaved is left unchanged.
            sessionData.TemporaryData.BinauralValues = new [] { spokenNotificationPackagesInformation}.ToArray();
            sessionData.IsSaved = false;
        }
    }

    public static void CopyTemporaryData(SessionData sessionData, SpoNoTemporaryDataLocation sourceLocation, SpoNoTemporaryDataLocation targetLocation)
    {
        SpokenNotificationPackages? spokenNotificationPackages = GetPackageInfoFromTemporaryData(sessionData, sourceLocation);
        if (spokenNotificationPackages is not null)
        {
            SetTemporaryData(sessionData, spokenNotificationPackages, targetLocation);
        }
    }

    public static void RemoveTemporaryData(SessionData sessionData, StrictSide side, SpoNoTemporaryDataLocation spoNoTemporaryDataLocation)
    {
        var temporaryDataKey = spoNoTemporaryDataLocation.ToTemporaryDataKey();

        IGenericDataObject? spokenNotificationPackages = sessionData.TemporaryData?.BinauralValues?.SingleOrDefault(genericDataValue => genericDataValue.Name == temporaryDataKey)?.Data;

        // Clears only the given side, yet IsSaved is set to false even when the other side keeps
        // its package and the entry stays.
        if (spokenNotificationPackages is SpokenNotificationPackages package)
        {
            package.Assign(side, null);

            if (package.Left is null && package.Right is null)
            {
                sessionData.TemporaryData!.BinauralValues = sessionData.TemporaryData.BinauralValues.Where(genericDataValue => genericDataValue.Name != temporaryDataKey).ToArray();
            }

            sessionData.IsSaved = false;
        }
    }
}
