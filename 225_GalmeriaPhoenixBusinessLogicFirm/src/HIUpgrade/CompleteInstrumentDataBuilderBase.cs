/*
 * Collects the detection data shown for a fully detected hearing instrument before a firmware
 * upgrade. CreateDetectionData reads battery, version, style and demo values from the instrument
 * and its HIPC configuration. It asks the constants model for the battery fitting threshold and
 * the HIPC model for the generation and available fitting levels. It then passes the configuration
 * through ToHipcConfigurationWithEvaluatedFittingLevel so that a usable fitting level is filled
 * in. The communication medium held from construction feeds only the monaural and binaural update
 * time estimates. Derived builders call the protected virtual CreateDetectionData and add the
 * side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using ConfigurationExtension = Galmeria.Phoenix.HipcConfigurationExtension;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class CompleteInstrumentDataBuilderBase
{
    private readonly IQueryHipcModel queryHipcModel;
    private readonly IQueryConstantsModel queryConstantsModel;
    private readonly UpgradeCommunicationMedium medium;

    /// <summary>
    /// Shared with derived builders, which read its port and pass it on as the HAL-detected
    /// instrument.
    /// </summary>
    protected readonly PhoenixCompleteInstrument CompleteInstrument;

    protected CompleteInstrumentDataBuilderBase(UpgradeCommunicationMedium upgradeCommunicationMedium,
                                                PhoenixCompleteInstrument phoenixCompleteInstrument,
                                                IQueryHipcModel queryHipcModel,
                                                IQueryConstantsModel queryConstantsModel)
    {
        this.medium = upgradeCommunicationMedium;
        CompleteInstrument = phoenixCompleteInstrument;
        this.queryHipcModel = queryHipcModel;
        this.queryConstantsModel = queryConstantsModel;
    }

    protected virtual HiDetectionData CreateDetectionData()
    {
        // This one integer value is both reported as BatteryLevel and compared against the fitting
        // threshold.
        var acquiredBatteryLevel = (int)CompleteInstrument.BatteryLevel;
        // Charging is reported as false unless the instrument supports reading the charging state
        // during detection.
        var isBatteryCharging = false;

        if (CompleteInstrument.IsBatteryChargingStateSupportedDuringDetection)
        {
            isBatteryCharging = CompleteInstrument.IsBatteryCharging;
        }

        var configuration = CompleteInstrument.HipcConfiguration;
        var hearingDeviceConfiguration = configuration.ToHearingDeviceConfiguration();

        var isBatteryTooLow = false;

        // The threshold is looked up for this device configuration, and when the constant is not
        // found isBatteryTooLow stays false. The comparison is strict: with a threshold of 30, a
        // level of 29 is too low but a level of 30 is not.
        if (queryConstantsModel.TryGetConstant<int>("HWIP.BatteryLevelFittingThreshold",
                                                    hearingDeviceConfiguration,
                                                    out var batteryLevelFittingThreshold))
        {
            isBatteryTooLow = acquiredBatteryLevel < batteryLevelFittingThreshold;
        }

        var versionInformation = queryHipcModel.GetVersionInformation(hearingDeviceConfiguration);
        var generation = versionInformation.Generation;
        var availableFittingLevels = queryHipcModel.GetAvailableFittingLevels(hearingDeviceConfiguration);
        // The current level comes from the same configuration that is later copied, and it is
        // offered as the preferred level when evaluating.
        var currentFittingLevel = configuration.FittingLevel();

        return new HiDetectionData
               {
                   HipcConfiguration =
                       ToHipcConfigurationWithEvaluatedFittingLevel(CompleteInstrument, availableFittingLevels,
                                                                    currentFittingLevel, false),
                   Serial =
                       StringFormatter.HandleNullSerial(
                           CompleteInstrument.Serial),
                   FirmwareCurrentVersionForUser = CompleteInstrument.SoftwareRevisionString,
                   EstimatedTimeMonaural =
                       HiEstimatedUpdateTime.MonauralUpdateTime(medium, generation, configuration.Style(),
                                                                CompleteInstrument.SupportsWirelessUpgrade),
                   EstimatedTimeBinaural =
                       HiEstimatedUpdateTime.BinauralUpdateTime(medium, generation, configuration.Style(),
                                                                CompleteInstrument.SupportsWirelessUpgrade),
                   SupportsWirelessUpgrade = CompleteInstrument.SupportsWirelessUpgrade,
                   Generation = generation,
                   IsRechargeable = configuration.IsRechargeable(),
                   Style = configuration.Style(),
                   InternalInstrumentModel =
                       GetStringProperty(configuration, "HIPC.InternalInstrumentModel"),
                   IsDemoFlexInstrument = CompleteInstrument.IsDemoFlexInstrument,
                   DemoFlexCounter = CompleteInstrument.DemoFlexCounter,
                   BatteryLevel = acquiredBatteryLevel,
                   IsBatteryLevelSupportedDuringDetection = CompleteInstrument.IsBatteryLevelSupportedDuringDetection,
                   IsBatteryLevelTooLowForFitting = isBatteryTooLow,
                   BatteryLevelFittingThreshold = batteryLevelFittingThreshold,
                   IsBatteryCharging = isBatteryCharging,
                   IsPasswordProtected =
                       IsPasswordProtected(CompleteInstrument.PinCode, CompleteInstrument.PinExpiryDate),
                   SmartSpeakerModuleData = CompleteInstrument.SmartSpeakerModuleData
               };
    }

    /// <summary>
    /// Matches names case-insensitively and takes the first match only. It returns null for a null
    /// configuration, for no match, or when the match is not a StringProperty.
    /// </summary>
    private static string? GetStringProperty(HipcConfiguration? configuration, string propertyName)
    {
        var property = configuration?.Properties.FirstOrDefault(p =>
                                                                    string.Equals(
                                                                        p.Name,
                                                                        propertyName,
                                                                        StringComparison.OrdinalIgnoreCase))
                       as StringProperty;

        return property?.Value;
    }

    /// <summary>
    /// A function to determine whether the PIN code information indicates whether the instrument is password protected or not.
    /// Will return false if the PIN code supplied is the default code "0000" or if the PIN code is expired.
    /// </summary>
    /// <param name="pinCodeValues">PIN code values</param>
    /// <param name="pinExpiryDate">Expiry date of the pin code.</param>
    private static bool IsPasswordProtected(IEnumerable<int>? pinCodeValues, DateTime pinExpiryDate)
    {
        // A missing PIN is never treated as protection.
        if (pinCodeValues == null)
        {
            return false;
        }
        
        // Each value is written out in full with the invariant culture and appended, so {1,2,3,4}
        // gives "1234" and {12,3} gives "123". An empty sequence gives an empty string.
        string pinCode = pinCodeValues.Aggregate(string.Empty,
                                                 (current, pinChar) =>
                                                     current +
                                                     pinChar.ToString(
                                                         System.Globalization.CultureInfo.InvariantCulture));

        var pinCodeStoredStatus = string.Empty;

        // Parsing fails for an empty string or a value beyond the int range, which leaves the
        // status empty and the result false.
        if (int.TryParse(pinCode, out var pinInteger))
        {
            var isDefaultCode = pinInteger == 0;
            var isExpired = pinExpiryDate.Date >= DateTime.Today;

            // The PIN is kept only when its number is not zero and the expiry date is today or
            // later, comparing dates only. For example, "1234" expiring tomorrow gives true, while
            // "0000" or any PIN dated yesterday gives false.
            if (!(isDefaultCode || !isExpired))
            {
                pinCodeStoredStatus = pinCode;
            }
        }

        return !string.IsNullOrEmpty(pinCodeStoredStatus);
    }

    /// <summary>
    /// Returns a configuration whose fitting level is resolved against the available levels. With
    /// preferCurrentFittingLevel false, currentFittingLevel replaces only an empty, unknown or
    /// undefined level.
    /// </summary>
    public static HipcConfiguration ToHipcConfigurationWithEvaluatedFittingLevel(PhoenixCompleteInstrument instrument,
                                                                                 string[] availableFittingLevels,
                                                                                 string currentFittingLevel,
                                                                                 bool preferCurrentFittingLevel = false)
    {
        // A null instrument or a null configuration yields a new, empty configuration that is
        // returned without any fitting level set.
        var originalConfiguration = instrument?.HipcConfiguration;
        HipcConfiguration copiedConfiguration =
            originalConfiguration == null ? new HipcConfiguration() : originalConfiguration.Copy();

        if (originalConfiguration != null)
        {
            // Any of these three values counts as having no usable fitting level.
            var isFittingLevelUndefinedOrUnknown = string.IsNullOrEmpty(copiedConfiguration.FittingLevel())
                                                   || copiedConfiguration.FittingLevel() == "HIPC.Unknown"
                                                   || copiedConfiguration.FittingLevel() == "HIPC.FittingLevel.Undefined";

            // The supplied level wins only if it is non-empty and offered by the instrument, and
            // only if the existing level is unusable or the caller asked to prefer it.
            if (!string.IsNullOrEmpty(currentFittingLevel) && availableFittingLevels.Contains(currentFittingLevel) &&
                (isFittingLevelUndefinedOrUnknown || preferCurrentFittingLevel))
            {
                copiedConfiguration.SetProperty(new StringProperty("HIPC.FittingLevel", currentFittingLevel));
            }
            else if (isFittingLevelUndefinedOrUnknown)
            {
                // The candidate is the prefix joined with the smart speaker module's fitting
                // level. The as string cast applies to the whole concatenation.
                var levelFromMm = "HIPC.FittingLevel." + instrument.SmartSpeakerModuleData?.FittingLevel as string;

                // If the module's level is not offered, Level85 becomes the preferred fallback.
                var preferedFittingLevel = availableFittingLevels.Contains(levelFromMm) ? levelFromMm : "HIPC.FittingLevel.Level85";

                // If even the preferred level is absent, the first available level is used. With
                // an empty array this is null, and null is what gets stored.
                var newFittingLevel = availableFittingLevels.FirstOrDefault(e => e == preferedFittingLevel) ??
                                      availableFittingLevels.FirstOrDefault();

                copiedConfiguration.SetProperty(new StringProperty("HIPC.FittingLevel",
                                                                   newFittingLevel));
            }
        }

        return copiedConfiguration;
    }
}
