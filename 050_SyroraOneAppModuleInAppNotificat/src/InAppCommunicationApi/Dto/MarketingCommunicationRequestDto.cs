/*
 * Holds the device, app and hearing-instrument values sent to the in-app communication service
 * with each notification request. Refit's AliasAs gives the wire name of each property, and
 * several differ from the C# names. Instances are immutable and compare by value over all twenty
 * properties, so two requests built from the same readings are equal and hash alike.
 */
using System;
using Refit;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Dto;

/// <summary>
/// Request parameters for the In-App Communication Service.
/// </summary>
public sealed class MarketingCommunicationRequestDto : IEquatable<MarketingCommunicationRequestDto>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MarketingCommunicationRequestDto"/> class.
    /// </summary>
    public MarketingCommunicationRequestDto(
        string appBrand,
        string appVersion,
        bool hasAppleWatch,
        string userCountry,
        string userLanguage,
        string runningPlatform,
        string osVersion,
        string deviceModel,
        string deviceManufacturer,
        bool isHfeEnabled,
        bool isIftttEnabled,
        string hearingInstrumentModel,
        bool hasTva,
        string hearingInstrumentFirmware,
        string hearingInstrumentSoftware,
        string hearingInstrumentMarketingStyle,
        int numberOfGenericPrograms,
        int numberOfTsgPrograms,
        bool isMyClinicEnabled,
        string applicationId)
    {
        // All properties are get-only and set only here, so an instance never changes after
        // construction and its hash code stays stable while it sits in a hashed collection.
        AppBrand = appBrand;
        AppVersion = appVersion;
        HasAppleWatch = hasAppleWatch;
        UserCountry = userCountry;
        UserLanguage = userLanguage;
        RunningPlatform = runningPlatform;
        OsVersion = osVersion;
        DeviceModel = deviceModel;
        DeviceManufacturer = deviceManufacturer;
        IsHfeEnabled = isHfeEnabled;
        IsIftttEnabled = isIftttEnabled;
        HearingInstrumentModel = hearingInstrumentModel;
        HasTva = hasTva;
        HearingInstrumentFirmware = hearingInstrumentFirmware;
        HearingInstrumentSoftware = hearingInstrumentSoftware;
        HearingInstrumentMarketingStyle = hearingInstrumentMarketingStyle;
        NumberOfGenericPrograms = numberOfGenericPrograms;
        NumberOfTsgPrograms = numberOfTsgPrograms;
        IsMyClinicEnabled = isMyClinicEnabled;
        ApplicationId = applicationId;
    }

    /// <summary>
    /// Application brand.
    /// </summary>
    [AliasAs("brand")]
    public string AppBrand { get; }

    /// <summary>
    /// AliasAs names the key Refit sends for each property. Several differ from the property names,
    /// for example AppBrand goes out as brand, UserCountry as country, DeviceModel as
    /// internalDeviceModel and HearingInstrumentModel as hiProductModel.
    /// </summary>
    [AliasAs("appVersion")]
    public string AppVersion { get; }

    [AliasAs("hasAppleWatch")]
    public bool HasAppleWatch { get; }

    [AliasAs("country")]
    public string UserCountry { get; }

    [AliasAs("language")]
    public string UserLanguage { get; }

    [AliasAs("platform")]
    public string RunningPlatform { get; }

    [AliasAs("osVersion")]
    public string OsVersion { get; }

    [AliasAs("internalDeviceModel")]
    public string DeviceModel { get; }

    [AliasAs("deviceManufacturer")]
    public string DeviceManufacturer { get; }

    /// <summary>
    /// The wire names use different casing and abbreviations from the properties, for example
    /// isHFEnabled, isIFTTTEnabled, hasTVA and numberOfTSGPrograms. Any rename has to keep the
    /// alias string exactly as shown.
    /// </summary>
    [AliasAs("isHFEnabled")]
    public bool IsHfeEnabled { get; }

    [AliasAs("isIFTTTEnabled")]
    public bool IsIftttEnabled { get; }

    [AliasAs("hiProductModel")]
    public string HearingInstrumentModel { get; }

    [AliasAs("hasTVA")]
    public bool HasTva { get; }

    [AliasAs("hiFirmware")]
    public string HearingInstrumentFirmware { get; }

    [AliasAs("hiSoftware")]
    public string HearingInstrumentSoftware { get; }

    [AliasAs("hiMarketingStyle")]
    public string HearingInstrumentMarketingStyle { get; }

    [AliasAs("numberOfGenericPrograms")]
    public int NumberOfGenericPrograms { get; }

    [AliasAs("numberOfTSGPrograms")]
    public int NumberOfTsgPrograms { get; }

    [AliasAs("isMyClinicEnabled")]
    public bool IsMyClinicEnabled { get; }

    [AliasAs("applicationId")]
    public string ApplicationId { get; }

    /// <summary>
    /// Null gives false, the same reference gives true, and any other object must be this type
    /// before the field-by-field comparison runs.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return obj is MarketingCommunicationRequestDto dto && Equals(dto);
    }

    /// <summary>
    /// Compares all twenty properties with the static object.Equals. Strings compare by value, and
    /// two null strings count as equal. The bools and ints are boxed and compared by value. A null
    /// other gives false.
    /// </summary>
    public bool Equals(MarketingCommunicationRequestDto? other)
    {
        return other != null &&
               Equals(AppBrand, other.AppBrand) &&
               Equals(AppVersion, other.AppVersion) &&
               Equals(HasAppleWatch, other.HasAppleWatch) &&
               Equals(UserCountry, other.UserCountry) &&
               Equals(UserLanguage, other.UserLanguage) &&
               Equals(RunningPlatform, other.RunningPlatform) &&
               Equals(OsVersion, other.OsVersion) &&
               Equals(DeviceModel, other.DeviceModel) &&
               Equals(DeviceManufacturer, other.DeviceManufacturer) &&
               Equals(IsHfeEnabled, other.IsHfeEnabled) &&
               Equals(IsIftttEnabled, other.IsIftttEnabled) &&
               Equals(HearingInstrumentModel, other.HearingInstrumentModel) &&
               Equals(HasTva, other.HasTva) &&
               Equals(HearingInstrumentFirmware, other.HearingInstrumentFirmware) &&
               Equals(HearingInstrumentSoftware, other.HearingInstrumentSoftware) &&
               Equals(HearingInstrumentMarketingStyle, other.HearingInstrumentMarketingStyle) &&
               Equals(NumberOfGenericPrograms, other.NumberOfGenericPrograms) &&
               Equals(NumberOfTsgPrograms, other.NumberOfTsgPrograms) &&
               Equals(IsMyClinicEnabled, other.IsMyClinicEnabled) &&
               Equals(ApplicationId, other.ApplicationId);
    }

    /// <summary>
    /// Adds the same twenty properties that Equals compares, so equal instances hash alike. A new
    /// property must be added to the constructor, Equals and this method together, or equal objects
    /// could hash differently.
    /// </summary>
    public override int GetHashCode()
    {
        HashCode hash = default;
        hash.Add(AppBrand);
        hash.Add(AppVersion);
        hash.Add(HasAppleWatch);
        hash.Add(UserCountry);
        hash.Add(UserLanguage);
        hash.Add(RunningPlatform);
        hash.Add(OsVersion);
        hash.Add(DeviceModel);
        hash.Add(DeviceManufacturer);
        hash.Add(IsHfeEnabled);
        hash.Add(IsIftttEnabled);
        hash.Add(HearingInstrumentModel);
        hash.Add(HasTva);
        hash.Add(HearingInstrumentFirmware);
        hash.Add(HearingInstrumentSoftware);
        hash.Add(HearingInstrumentMarketingStyle);
        hash.Add(NumberOfGenericPrograms);
        hash.Add(NumberOfTsgPrograms);
        hash.Add(IsMyClinicEnabled);
        hash.Add(ApplicationId);
        return hash.ToHashCode();
    }

    /// <summary>
    /// Two nulls are equal, and a null on only one side is not. For a non-null lhs, the reference
    /// check short-cuts before the field comparison in Equals.
    /// </summary>
    public static bool operator ==(MarketingCommunicationRequestDto? lhs, MarketingCommunicationRequestDto? rhs)
    {
        if (lhs is null)
        {
            if (rhs is null)
            {
                return true;
            }

            // Only the left side is null.
            return false;
        }

        // Equals handles the comparison for a non-null lhs.
        return ReferenceEquals(lhs, rhs) || lhs.Equals(rhs);
    }

    /// <summary>
    /// Defined as the negation of ==, so both operators handle null in the same way.
    /// </summary>
    public static bool operator !=(MarketingCommunicationRequestDto? obj1, MarketingCommunicationRequestDto? obj2)
    {
        return !(obj1 == obj2);
    }
}
