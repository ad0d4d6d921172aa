using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Connectivity.Models;

/// <summary>
/// Device payload for analytics events, built from the hearing instrument's identification and
/// firmware data. Every property is set once in the constructor and never changes afterwards.
/// </summary>
[GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, ValidFrom = "23H1")]
internal sealed partial class HearingAidDevice : HIDevice
{
    /// <summary>Initializes a new instance of the <see cref="HearingAidDevice"/> class.</summary>
    /// <param name="fittingState">The supplied <paramref name="fittingState"/> is mandatory according to the data dictionary.</param>
    /// <param name="brandedProductModelVersion">The supplied <paramref name="brandedProductModelVersion"/> is mandatory according to the data dictionary.</param>
    /// <param name="genericModel">The supplied <paramref name="genericModel"/> is mandatory according to the data dictionary.</param>
    /// <param name="genericModelVersion">The supplied <paramref name="genericModelVersion"/> is mandatory according to the data dictionary.</param>
    /// <param name="hardwarePlatformConfigurationVersion">The supplied <paramref name="hardwarePlatformConfigurationVersion"/> is mandatory according to the data dictionary.</param>
    /// <param name="fittingApplicationId">The supplied <paramref name="fittingApplicationId"/> is mandatory according to the data dictionary.</param>
    /// <param name="fittingApplicationVersion">The supplied <paramref name="fittingApplicationVersion"/> is mandatory according to the data dictionary.</param>
    /// <param name="telecoil">The supplied <paramref name="telecoil"/> is mandatory according to the data dictionary.</param>
    /// <param name="hearingDeviceGeneration">The supplied <paramref name="hearingDeviceGeneration"/> is mandatory according to the data dictionary.</param>
    /// <param name="primaryAppVersion">The supplied <paramref name="primaryAppVersion"/> is mandatory according to the data dictionary.</param>
    /// <param name="maintenanceAppVersion">The supplied <paramref name="maintenanceAppVersion"/> is mandatory according to the data dictionary.</param>
    /// <param name="updateStatus">The supplied <paramref name="updateStatus"/> is mandatory according to the data dictionary.</param>
    /// <param name="reconnectionDuration">The supplied <paramref name="reconnectionDuration"/> is optional according to the data dictionary.</param>
    public HearingAidDevice(FittingState fittingState, Version brandedProductModelVersion, uint genericModel, Version genericModelVersion, Version hardwarePlatformConfigurationVersion, string fittingApplicationId, Version fittingApplicationVersion, string telecoil, Version hearingDeviceGeneration, Version primaryAppVersion, Version maintenanceAppVersion, string updateStatus, double? reconnectionDuration)
    {
        // Each argument is stored as given, with no null or range checks. The data dictionary
        // marks all but the reconnection duration as mandatory, so callers must supply those
        // values.
        FittingState = fittingState;
        BrandedProductModelVersion = brandedProductModelVersion;
        GenericModel = genericModel;
        GenericModelVersion = genericModelVersion;
        HardwarePlatformConfigurationVersion = hardwarePlatformConfigurationVersion;
        FittingApplicationId = fittingApplicationId;
        FittingApplicationVersion = fittingApplicationVersion;
        Telecoil = telecoil;
        HearingDeviceGeneration = hearingDeviceGeneration;
        PrimaryAppVersion = primaryAppVersion;
        MaintenanceAppVersion = maintenanceAppVersion;
        UpdateStatus = updateStatus;
        // Null means the event did not come from a reconnection. HiConnectedEvent passes seconds
        // rounded to three decimals, for example 5.023.
        ReconnectionDuration = reconnectionDuration;
    }

    /// <summary>Gets FittingState.</summary>
    [GodzillaDataDictionary(Comment = "{ \"Normal\" | \"TechnicalMeassurement\" | \"Rem\" | \"Service\" }", DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.FittingState as read from HAL Detection, possible values as defined by HIID\nDescribed in SD093 Section \"HIID entries with thier properties\"", ValidFrom = "23H1")]
    public FittingState FittingState { get; }

    /// <summary>Gets BrandedProductModelVersion.</summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.BrandedProductModelVersion as read from HIID via MP-HAL detection", ValidFrom = "23H1")]
    public Version BrandedProductModelVersion { get; }

    /// <summary>Gets GenericModel.</summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.GenericModel as read from HIID via MP-HAL detection", ValidFrom = "23H1")]
    public uint GenericModel { get; }

    /// <summary>Gets GenericModelVersion.</summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.GenericModelVersion as read from HIID via MP-HAL detection", ValidFrom = "23H1")]
    public Version GenericModelVersion { get; }

    /// <summary>Gets HardwarePlatformConfigurationVersion.</summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.HardwarePlatformConfigurationVersion as read from HIID via MP-HAL detection", ValidFrom = "23H1")]
    public Version HardwarePlatformConfigurationVersion { get; }

    /// <summary>Gets FittingApplicationId.</summary>
    [GodzillaDataDictionary(Comment = "{ \"Unknown\" | \"FittingSystem\" | \"FwUpdater\" | \"OneApp\" | \"Cathi\" | ... }", DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.FittingApplicationId,\nDescribed in SD093 Section \"HIID entries with thier properties\"", ValidFrom = "23H1")]
    public string FittingApplicationId { get; }

    /// <summary>Gets FittingApplicationVersion.</summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.FittingApplicationId as read from HAL Detection", ValidFrom = "23H1")]
    public Version FittingApplicationVersion { get; }

    /// <summary>Gets Telecoil.</summary>
    [GodzillaDataDictionary(Comment = "{ \"Undefined\" | \"Yes\" | \"No\" }", DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.Telecoil as read from HAL Detection,\nDescribed in SD093 Section \"HIID entries with thier properties\"", ValidFrom = "23H1")]
    public string Telecoil { get; }

    /// <summary>Gets HearingDeviceGeneration.</summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.HdGenerationVersion as read from HAL Detection", ValidFrom = "23H1")]
    public Version HearingDeviceGeneration { get; }

    /// <summary>Gets PrimaryAppVersion.</summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.PrimaryAppVersion as read from HAL Detection", ValidFrom = "23H1")]
    public Version PrimaryAppVersion { get; }

    /// <summary>Gets MaintenanceAppVersion.</summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "HIID.MaintenanceAppVersion as read from HAL Detection", ValidFrom = "23H1")]
    public Version MaintenanceAppVersion { get; }

    /// <summary>Gets UpdateStatus.</summary>
    [GodzillaDataDictionary(Comment = "{ \"None\", \"Initial\" | \"UpdatingMaintenance\" | \"UpdatedMaintenance\" | \"UpdatingPrimary\" | \"UpdatingPrimaryFailed\" }", DataSensitivity = Sensitivity.NonPersonal, Purpose = "As described in SD_009 section \"Detect Info Service\"", ValidFrom = "23H1")]
    public string UpdateStatus { get; }

    /// <summary>Gets ReconnectionDuration.</summary>
    [GodzillaDataDictionary(Comment = "e.g.: 5.023,\nProperty is not empty only for the reconnection process and sets a value when the HA reconnection process is complete. The duration is measured from the moment the watchdog determines that the HA can be reconnected", DataSensitivity = Sensitivity.NonPersonal, Purpose = "Duration of reconnection process", ValidFrom = "23H1+")]
    public double? ReconnectionDuration { get; }
}
