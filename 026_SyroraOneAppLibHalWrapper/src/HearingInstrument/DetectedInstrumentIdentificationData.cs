/*
 * Immutable IIdentificationData value holding the identification fields of one hearing instrument.
 * FromInterface copies any IIdentificationData implementation field by field into this concrete
 * type through the single positional constructor. Many neighboring parameters share a type, such
 * as runs of strings, uints and Versions. The compiler therefore cannot catch two swapped
 * arguments in the constructor or in FromInterface. When adding or removing a field, keep both
 * argument lists in exactly the parameter order.
 */
using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;


namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

internal sealed class DetectedInstrumentIdentificationData : IIdentificationData
{
    /// <summary>
    /// Every value is stored as given, with no validation or null checks. The assignments run in a
    /// different order from the parameters: batterySize is assigned after finalImageVersion. This
    /// is harmless because each line sets a distinct property.
    /// </summary>
    public DetectedInstrumentIdentificationData(string serialNumber,
        Version releasePackageVersion, 
        uint genericModel,
        Version genericModelVersion,
        string fittingApplicationId,
        Version fittingApplicationVersion,
        DateTime lastFittingDate,
        uint internalInstrumentBrand,
        uint internalInstrumentModel,
        uint hardwarePlatformConfiguration,
        Version hardwarePlatformConfigurationVersion,
        Version brandedProductModelVersion,
        string batteryType,
        string batterySize,
        string companionSerialNumber,
        string thisDeviceCompanionId,
        string otherDeviceCompanionId,
        string audiologicalStyle,
        string manufacturerNameString,
        string modelNumberString,
        string softwareRevisionString,
        string telecoil,
        Version finalImageVersion,
        uint? style,
        uint? pairingTimer,
        Guid? fittingId)
    {
        SerialNumber = serialNumber;
        ReleasePackageVersion = releasePackageVersion;
        GenericModel = genericModel;
        GenericModelVersion = genericModelVersion;
        FittingApplicationId = fittingApplicationId;
        FittingApplicationVersion = fittingApplicationVersion;
        LastFittingDate = lastFittingDate;
        InternalInstrumentBrand = internalInstrumentBrand;
        InternalInstrumentModel = internalInstrumentModel;
        HardwarePlatformConfiguration = hardwarePlatformConfiguration;
        HardwarePlatformConfigurationVersion = hardwarePlatformConfigurationVersion;
        BrandedProductModelVersion = brandedProductModelVersion;
        BatteryType = batteryType;
        CompanionSerialNumber = companionSerialNumber;
        ThisDeviceCompanionId = thisDeviceCompanionId;
        OtherDeviceCompanionId = otherDeviceCompanionId;
        AudiologicalStyle = audiologicalStyle;
        ManufacturerNameString = manufacturerNameString;
        ModelNumberString = modelNumberString;
        SoftwareRevisionString = softwareRevisionString;
        Telecoil = telecoil;
        FinalImageVersion = finalImageVersion;
        BatterySize = batterySize;
        Style = style;
        PairingTimer = pairingTimer;
        FittingId = fittingId;
    }
    
    public string SerialNumber { get; }
    
    public Version ReleasePackageVersion { get; }

    public uint GenericModel { get; }

    public Version GenericModelVersion { get; }
    
    public string FittingApplicationId { get; }

    public Version FittingApplicationVersion { get; }

    /// <summary>
    /// LastFittingDate is a non-nullable DateTime, so the source must always supply some value, and
    /// it is copied unchanged.
    /// </summary>
    public DateTime LastFittingDate { get; }
    
    /// <summary>
    /// The uint fields here and around them are non-nullable, so an absent value cannot be told
    /// apart from whatever number, zero included, the source reports.
    /// </summary>
    public uint InternalInstrumentBrand { get; }
    
    public uint InternalInstrumentModel { get; }

    public uint HardwarePlatformConfiguration { get; }

    public Version HardwarePlatformConfigurationVersion { get; }

    public Version BrandedProductModelVersion { get; }

    public string BatteryType { get; }

    public string BatterySize { get; }

    public string CompanionSerialNumber { get; }
    
    public string ThisDeviceCompanionId { get; }

    public string OtherDeviceCompanionId { get; }

    public string AudiologicalStyle { get; }

    public string ManufacturerNameString { get; }

    public string ModelNumberString { get; }

    public string SoftwareRevisionString { get; }

    public string Telecoil { get; }
    
    /// <summary>
    /// FinalImageVersion, like the other Version properties, keeps the same reference the caller
    /// passed. Version instances are immutable, so sharing them is harmless.
    /// </summary>
    public Version FinalImageVersion { get; }
    
    /// <summary>
    /// Style, PairingTimer and FittingId are the only nullable value-type fields. A source that
    /// lacks them copies through as null rather than as a default number or empty Guid.
    /// </summary>
    public uint? Style { get; }
    
    public uint? PairingTimer { get; }

    public Guid? FittingId { get; }

    /// <summary>
    /// Positional copy in which each argument must come from the property named like the matching
    /// constructor parameter. For example, BatterySize sits between BatteryType and
    /// CompanionSerialNumber, exactly as in the parameter list. Strings, Versions and the Guid are
    /// shared with the source, and nothing is deep-copied.
    /// </summary>
    public static DetectedInstrumentIdentificationData FromInterface(IIdentificationData interfaceIdentificationData)
    {
        return new DetectedInstrumentIdentificationData(
            interfaceIdentificationData.SerialNumber,
            interfaceIdentificationData.ReleasePackageVersion,
            interfaceIdentificationData.GenericModel,
            interfaceIdentificationData.GenericModelVersion,
            interfaceIdentificationData.FittingApplicationId,
            interfaceIdentificationData.FittingApplicationVersion,
            interfaceIdentificationData.LastFittingDate,
            interfaceIdentificationData.InternalInstrumentBrand,
            interfaceIdentificationData.InternalInstrumentModel,
            interfaceIdentificationData.HardwarePlatformConfiguration,
            interfaceIdentificationData.HardwarePlatformConfigurationVersion,
            interfaceIdentificationData.BrandedProductModelVersion,
            interfaceIdentificationData.BatteryType,
            interfaceIdentificationData.BatterySize,
            interfaceIdentificationData.CompanionSerialNumber,
            interfaceIdentificationData.ThisDeviceCompanionId,
            interfaceIdentificationData.OtherDeviceCompanionId,
            interfaceIdentificationData.AudiologicalStyle,
            interfaceIdentificationData.ManufacturerNameString,
            interfaceIdentificationData.ModelNumberString,
            interfaceIdentificationData.SoftwareRevisionString,
            interfaceIdentificationData.Telecoil,
            interfaceIdentificationData.FinalImageVersion,
            interfaceIdentificationData.Style,
            interfaceIdentificationData.PairingTimer,
            interfaceIdentificationData.FittingId);
    }
}
