/*
 * Reads, writes and compares the named entries in a HipcConfiguration's Properties array, where
 * each entry is found by exact, case-sensitive name. Most read accessors go through
 * GetStringProperty, which returns the value of the first StringProperty with the given name, or
 * null when the configuration, the array or the entry is missing. SetProperty and SetProperties
 * overwrite a matching entry in the existing array in place and otherwise swap in a longer copy;
 * both first check any ReleasePackageVersion they are given. Each equality method first asks
 * BasicConfigurationEquals to settle the null cases and then compares a fixed set of keys. The two
 * hash methods read only part of what their matching equality methods compare, so configurations
 * those methods call equal get equal hashes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// Every method tolerates a null configuration except the two checksum readers, the setters and
/// SetAcousticOptions.
/// </summary>
public static class HipcConfigurationExtensions
{
    [Pure]
    public static bool IsEIE(this HipcConfiguration configuration)
    {
        // IsStyle compares against HIPC.StyleCategory and ignores case, so a category stored in
        // any letter case still matches.
        return IsStyle(configuration, "HIPC.StyleCategory.EIE");
    }

    [Pure]
    public static bool IsRite(this HipcConfiguration configuration)
    {
        return IsStyle(configuration, "HIPC.StyleCategory.RITE");
    }

    [Pure]
    public static bool IsBTE(this HipcConfiguration configuration)
    {
        return IsStyle(configuration, "HIPC.StyleCategory.BTE");
    }

    [Pure]
    public static bool IsCustom(this HipcConfiguration configuration)
    {
        return IsStyle(configuration, "HIPC.StyleCategory.Custom");
    }

    [Pure]
    public static string BatterySize(this HipcConfiguration configuration)
    {
        var value = GetStringProperty(configuration, "HIPC.BatterySize");
        return value;
    }
    
    [Pure]
    public static string BatteryType(this HipcConfiguration configuration)
    {
        var value = GetStringProperty(configuration, "HIPC.BatteryType");
        return value;
    }

    [Pure]
    public static bool IsRechargeable(this HipcConfiguration configuration)
    {
        // This comparison is ordinal and case-sensitive, unlike the style and earpiece checks, and
        // a missing battery type gives false.
        return BatteryType(configuration) == "HIPC.BatteryType.LiIon";
    }
    
    [Pure]
    public static string VolumeControl(this HipcConfiguration configuration)
    {
        // The wheel is checked before the push button, so a configuration with both a digital
        // wheel and a single push button returns the wheel value; values outside the listed ones
        // are ignored.
        var digital = GetStringProperty(configuration, "HIPC.ControlWheel");
        if (digital is "HIPC.ControlWheel.Digital" or "HIPC.ControlWheel.DigitalWithStopPoints")
            return digital;

        var pushbutton = GetStringProperty(configuration, "HIPC.PushButton");
        if (pushbutton is "HIPC.PushButton.Single" or "HIPC.PushButton.Double")
            return pushbutton;
        
        // Null means neither a recognised wheel nor a recognised push button is present.
        return null;
    }

    [Pure]
    public static string[] VolumeControls(this HipcConfiguration configuration)
    {
        // Unlike VolumeControl this gathers both kinds, wheel first, and gives an empty array
        // rather than null when neither applies.
        List<string> volumeControl = [];
        
        var digital = GetStringProperty(configuration, "HIPC.ControlWheel");
        if (digital is "HIPC.ControlWheel.Digital" or "HIPC.ControlWheel.DigitalWithStopPoints")
            volumeControl.Add(digital);

        var pushbutton = GetStringProperty(configuration, "HIPC.PushButton");
        if (pushbutton is "HIPC.PushButton.Single" or "HIPC.PushButton.Double")
            volumeControl.Add(pushbutton);

        return volumeControl.ToArray();
    }
    
    [Pure]
    public static string FittingLevel(this HipcConfiguration configuration)
    {
        var value = GetStringProperty(configuration, "HIPC.FittingLevel");
        return value;
    }

    [Pure]
    public static string FittingLevelValue(this HipcConfiguration configuration)
    {
        var value = FittingLevel(configuration);
        // Keeps the text after the last dot, so "A.B.C" yields "C"; a value with no dot comes back
        // whole, and a missing level stays null.
        return value?.Split('.').Last();
    }
    
    [Pure]
    public static string ProductModel(this HipcConfiguration configuration)
    {
        var value = GetStringProperty(configuration, "HIPC.InternalInstrumentModel");
        return value;
    }

    [Pure]
    public static Version ReleasePackageVersionFull(this HipcConfiguration configuration)
    {
        // FirstOrDefault takes the first entry with this name, and a same-named entry of another
        // property type gives null through the as cast.
        var value = configuration?.Properties?.FirstOrDefault(p => p.Name == "ReleasePackageVersion") as
            VersionProperty;
        return value?.Value;
    }

    [Pure]
    public static Version ReleasePackageVersion(this HipcConfiguration configuration)
    {
        var releasePackageVersion = ReleasePackageVersionFull(configuration);
        return releasePackageVersion == null ? null : new Version(releasePackageVersion.Major, releasePackageVersion.Minor);
    }

    [Pure]
    public static string Style(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.Style");
    }

    [Pure]
    public static string Brand(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.InternalInstrumentBrand");
    }
    
    [Pure]
    public static string GenericModel(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.GenericModel");
    }

    [Pure]
    public static string AudiologicalStyle(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.AudiologicalStyle");
    }

    [Pure]
    public static string StyleCategory(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.StyleCategory");
    }
    
    [Pure]
    public static string HardwarePlatform(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.HardwarePlatform");
    }

    [Pure]
    public static string Chipset(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.Chipset");
    }
    
    [Pure]
    public static string EarSidePhysical(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.EarSidePhysical");
    }
    
    [Pure]
    public static StrictSide? TryGetPhysicalSide(this HipcConfiguration configuration)
    {
        // Any other value, including a missing property, maps to null rather than to a default
        // side.
        return EarSidePhysical(configuration) switch
        {
            "HIPC.EarSidePhysical.Right" => StrictSide.Right,
            "HIPC.EarSidePhysical.Left" => StrictSide.Left,
            _ => null,
        };
    }
    
    [Pure]
    public static string AccelerationDetection(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.AccelerationDetection");
    }

    [Pure]
    public static string MotionSensor(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.MotionSensor");
    }

    [Pure]
    public static string ControlWheel(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.ControlWheel");
    }

    [Pure]
    public static string DaiFMConnector(this HipcConfiguration configuration)
    {
        // A missing connector reads as the explicit "No" value, while HardwareCapabilitiesEquals
        // treats a missing entry and an explicit "No" entry as different.
        return GetStringProperty(configuration, "HIPC.DAIFMConnector") ?? "HIPC.DAIFMConnector.No";
    }

    [Pure]
    public static string Microphone(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.Microphone");
    }

    [Pure]
    public static string Led(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.LED");
    }

    [Pure]
    public static string MagnetDetector(this HipcConfiguration configuration)
    {
        // Falls back to the "No" value when the entry is absent, like DaiFMConnector and
        // PhoneCoil; the other capability accessors return null instead.
        return GetStringProperty(configuration, "HIPC.MagnetDetector") ?? "HIPC.MagnetDetector.No";
    }

    [Pure]
    public static string PhoneCoil(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.PhoneCoil") ?? "HIPC.PhoneCoil.No";
    }

    [Pure]
    public static string PushButton(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.PushButton");
    }

    [Pure]
    public static string RemovableSpeaker(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.RemovableSpeaker");
    }

    [Pure]
    public static string Telecoil(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.Telecoil");
    }

    [Pure]
    public static string NearLinkRadio(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.NearlinkRadio");
    }
    
    [Pure]
    public static string WirelessRF(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.WirelessRF");
    }

    [Pure]
    public static string HearingDeviceType(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.HearingDeviceType");
    }
    
    [Pure]
    public static string HIInterfaceType(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.HIInterface");
    }

    [Pure]
    public static uint? ConfigurationPackageChecksum(this HipcConfiguration configuration)
    {
        // Properties is read without a null check, and SingleOrDefault throws when more than one
        // entry has this name; an entry of another type gives null.
        return configuration.Properties.SingleOrDefault(p => p.Name == "ConfigurationPackageChecksum") is
            UIntProperty value ? value.Value : null;
    }

    [Pure]
    public static uint? ESPlatformChecksum(this HipcConfiguration configuration)
    {
        // Behaves like ConfigurationPackageChecksum: the array must be present and hold at most
        // one entry with this name.
        return configuration.Properties.SingleOrDefault(p => p.Name == "ESPlatformChecksum") is
            UIntProperty value ? value.Value : null;
    }

    public static void SetProperty(this HipcConfiguration configuration, PropertyBase property)
    {
        // The configuration must exist, but a null property is quietly ignored.
        if (configuration == null) throw new ArgumentNullException(nameof(configuration));

        if (property == null)
            return;

        // The explicit cast throws InvalidCastException if an entry named ReleasePackageVersion is
        // not a VersionProperty.
        if (property.Name == "ReleasePackageVersion")
            ThrowOnInvalidReleasePackageVersion((VersionProperty)property);

        var propertiesArray = configuration.Properties;
        if (propertiesArray == null)
        {
            // With no array yet, a one-element array is created.
            configuration.Properties = [property];
            return;
        }

        // Only the first entry with the same name is replaced. This writes into the array the
        // configuration already holds, so any caller sharing that array sees the change.
        var index = Array.FindIndex(propertiesArray, p => p.Name == property.Name);
        if (index >= 0)
        {
            propertiesArray[index] = property;
            return;
        }

        var propertiesArrayLength = propertiesArray.Length;
        // Adding a new name needs a fresh array one slot longer with the property at the end;
        // existing entries keep their order.
        var newPropertiesArray = new PropertyBase[propertiesArrayLength + 1];

        Array.Copy(propertiesArray, newPropertiesArray, propertiesArrayLength);
        newPropertiesArray[propertiesArrayLength] = property;

        configuration.Properties = newPropertiesArray;
    }
    
    public static void SetProperties(this HipcConfiguration configuration, params PropertyBase[] propertiesToSet)
    {
        if (configuration == null) throw new ArgumentNullException(nameof(configuration));
        
        if (propertiesToSet.IsNullOrEmpty())
            return;
        
        // Only the first ReleasePackageVersion entry in the input is validated, and its cast
        // throws if it is not a VersionProperty.
        var releasePackageVersionProperty = Array.Find(propertiesToSet, p => p.Name == "ReleasePackageVersion");
        if(releasePackageVersionProperty != null)
            ThrowOnInvalidReleasePackageVersion((VersionProperty)releasePackageVersionProperty);

        var existingPropertiesArray = configuration.Properties;
        var propertiesToSetLength = propertiesToSet.Length;
        if (existingPropertiesArray.IsNullOrEmpty())
        {
            // With no existing entries the input is copied as is, duplicate names included, so the
            // caller's array is not shared with the configuration.
            var newPropertiesArray = new PropertyBase[propertiesToSetLength];
            Array.Copy(propertiesToSet, newPropertiesArray, propertiesToSetLength);
            configuration.Properties = newPropertiesArray;
            return;
        }

        var newProperties = new List<PropertyBase>();
        for (var i = 0; i < propertiesToSetLength; i++)
        {
            var propertyName = propertiesToSet[i].Name;
            // Names already present are overwritten in place, so when the input repeats such a
            // name the last one wins. Names not yet present all go to newProperties, repeats
            // included.
            var index = Array.FindIndex(existingPropertiesArray, p => p.Name == propertyName);
            if (index >= 0)
            {
                existingPropertiesArray[index] = propertiesToSet[i];
            }
            else
            {
                newProperties.Add(propertiesToSet[i]);
            }
        }

        if (newProperties.Count > 0)
        {
            var existingPropertiesArrayLength = existingPropertiesArray.Length;
            // New names are appended in input order after the existing entries; when every name
            // was already present the array is kept and only its slots were changed.
            var resultPropertiesArray = new PropertyBase[existingPropertiesArrayLength + newProperties.Count];
            Array.Copy(existingPropertiesArray, resultPropertiesArray, existingPropertiesArrayLength);
            
            var resultIndex = existingPropertiesArrayLength;
            foreach (var property in newProperties)
            {
                resultPropertiesArray[resultIndex++]= property;
            }
            configuration.Properties = resultPropertiesArray;
        }        
    }
    
    /// <summary>
    /// Calculates the hash code for a HipcConfiguration object
    /// </summary>
    /// <param name="configuration">The object</param>
    /// <returns>Hash code</returns>
    public static int HipcKeyHashCode(this HipcConfiguration configuration)
    {
        // A null configuration or property array hashes to 0.
        var properties = configuration?.Properties;

        if (properties == null)
            return 0;

        var model = (Array.Find(properties, p => p.Name == "HIPC.InternalInstrumentModel") as StringProperty)?.Value;
        var releasePackageVersion = ReleasePackageVersion(configuration);
        var style = (Array.Find(properties, p => p.Name == "HIPC.Style") as StringProperty)?.Value;

        // Mixes model, the Major.Minor release version and style with the 397 multiply-and-xor
        // pattern, using 0 for a missing part; with only a style present the result is that
        // style's own hash. String hash codes may differ between process runs, so the value suits
        // in-memory lookups only.
        var hash = ((model == null ? 0 : model.GetHashCode()) * 397 ^
                   (releasePackageVersion == null ? 0 : releasePackageVersion.GetHashCode())) * 397 ^
                   (style == null ? 0 : style.GetHashCode());

        return hash;
    }

    public static int AcousticsHashCode(this HipcConfiguration configuration)
    {
        var properties = configuration?.Properties;

        if (properties == null)
            return 0;

        var earpiece = (Array.Find(properties, p => p.Name == "HIPC.Earpiece") as StringProperty)?.Value;
        var hook = (Array.Find(properties, p => p.Name == "HIPC.Hook") as StringProperty)?.Value;
        var vent = (Array.Find(properties, p => p.Name == "HIPC.Vent") as StringProperty)?.Value;
        var tubing = (Array.Find(properties, p => p.Name == "HIPC.Tubing") as StringProperty)?.Value;
        var attachmentMethod = (Array.Find(properties, p => p.Name == "HIPC.AttachmentMethod") as StringProperty)?.Value;

        // Counts the defined acoustic options on top of a base of 1, giving 1 to 6. With an
        // earpiece set, the vent set to a ".None" value and the rest missing, the result is 2.
        // Equal values in AcousticsEquals always give equal counts.
        var hash = 1;

        if (IsDefined(earpiece))
            hash++;

        if (IsDefined(hook))
            hash++;

        if (IsDefined(vent))
            hash++;

        if (IsDefined(tubing))
            hash++;

        if (IsDefined(attachmentMethod))
            hash++;

        return hash;
    }

    /// <summary>
    /// Checks if two HipcConfiguration objects are "HIPC key" compatible, that is, if they have the HIPC key matching
    /// </summary>
    /// <param name="configuration">HipcConfiguration object</param>
    /// <param name="other">Another HipcConfiguration object</param>
    /// <param name="policy">The <see cref="ReleasePackageCheckPolicy"/> to use when checking release package version.</param>
    /// <returns>True if compatible, false otherwise</returns>
    public static bool HipcKeyCompatibleEquals(this HipcConfiguration configuration, HipcConfiguration other, ReleasePackageCheckPolicy policy = ReleasePackageCheckPolicy.Equal)
    {
        // A non-null answer settles the comparison; null means both sides have property arrays
        // that need comparing key by key.
        var areEqualBasically = BasicConfigurationEquals(configuration, other);
        if (areEqualBasically.HasValue)
            return areEqualBasically.Value;

        var properties1 = configuration.Properties;
        var properties2 = other.Properties;

        // The && chain stops at the first mismatch. Model, style, battery size and fitting level
        // are compared ordinally, and the release version is compared according to policy.
        return StringEquals(properties1, properties2, "HIPC.InternalInstrumentModel")
               && VerifyReleasePackageMatch(properties1, properties2, policy)
               && StringEquals(properties1, properties2, "HIPC.Style")
               && StringEquals(properties1, properties2, "HIPC.BatterySize")
               && StringEquals(properties1, properties2, "HIPC.FittingLevel")
               && HardwareCapabilitiesEquals(properties1, properties2);
    }

    /// <summary>
    /// Checks if two HipcConfiguration objects are "HIPC key" compatible - including RemovableSpeaker, that is, if they have the HIPC key matching
    /// </summary>
    /// <param name="configuration">HipcConfiguration object</param>
    /// <param name="other">Another HipcConfiguration object</param>
    /// <param name="policy">The <see cref="ReleasePackageCheckPolicy"/> to use when checking release package version.</param>
    /// <returns>True if compatible, false otherwise</returns>
    public static bool HipcKeyCompatibleEqualsConsideringRemovableSpeaker(this HipcConfiguration configuration, HipcConfiguration other, ReleasePackageCheckPolicy policy = ReleasePackageCheckPolicy.Equal)
    {
        var areEqualBasically = BasicConfigurationEquals(configuration, other);
        if (areEqualBasically.HasValue)
            return areEqualBasically.Value;

        var properties1 = configuration.Properties;
        var properties2 = other.Properties;

        // Same key as HipcKeyCompatibleEquals, but fitting level is left out here and decided
        // below.
        var result = StringEquals(properties1, properties2, "HIPC.InternalInstrumentModel")
               && VerifyReleasePackageMatch(properties1, properties2, policy)
               && StringEquals(properties1, properties2, "HIPC.Style")
               && StringEquals(properties1, properties2, "HIPC.BatterySize")
               && HardwareCapabilitiesEquals(properties1, properties2);

        // HardwareCapabilitiesEquals has already required equal RemovableSpeaker entries, so
        // checking this side alone covers both. Fitting level must then match only when the
        // speaker is explicitly "No"; when the entry is missing, RemovableSpeaker returns null and
        // fitting level is not compared.
        if (result && RemovableSpeaker(configuration) == "HIPC.RemovableSpeaker.No")
        {
            result = StringEquals(properties1, properties2, "HIPC.FittingLevel");
        }
        
        return result;
    }

    /// <summary>
    /// Checks if the properties of the HIPC configuration object have a version number that is higher or equal to the passed configuration
    /// </summary>
    public static bool HasHigherOrEqualReleasePackageVersion(this HipcConfiguration thisObj, HipcConfiguration thanObj)
    {
        if (thisObj is null && thanObj is null)
            return true;

        // Reached when at least one argument exists. A null argument, or an argument with a null
        // Properties array, gives false, even when both arrays are null.
        if (thisObj?.Properties is null || thanObj?.Properties is null)
            return false;

        var properties1 = thisObj.Properties;
        var properties2 = thanObj.Properties;

        return HasHigherOrEqualVersion(properties1, properties2, "ReleasePackageVersion");
    }

    private static bool VerifyReleasePackageMatch(PropertyBase[] properties1, PropertyBase[] properties2, ReleasePackageCheckPolicy policy)
    {
        // Equal compares Major.Minor; Ignore always passes; OnlyMajor compares majors, so 2.1
        // against 2.9 passes and two missing versions also pass as null equals null; the last
        // option requires the other side to be at least this side's version, so 2.3 here against
        // 2.5 there passes but not the reverse.
        return policy switch
        {
            ReleasePackageCheckPolicy.Equal => VersionEquals(properties1, properties2,
                "ReleasePackageVersion"),
            ReleasePackageCheckPolicy.Ignore => true,
            ReleasePackageCheckPolicy.OnlyMajor => (Array.Find(properties1, p => p.Name == "ReleasePackageVersion") as VersionProperty)?.Value.Major
                == (Array.Find(properties2, p => p.Name == "ReleasePackageVersion") as VersionProperty)?.Value.Major,
            ReleasePackageCheckPolicy.AllowHigherVersionInOtherSelection => HasHigherOrEqualVersion(properties2,
                properties1, "ReleasePackageVersion"),
            _ => throw new ArgumentOutOfRangeException(nameof(policy),
                policy, null)
        };
    }

    /// <summary>
    /// The capability names that must agree for a configuration to count as the same hardware.
    /// Iteration order does not matter because every name must match.
    /// </summary>
    private static readonly HashSet<string> AllCapabilities = [
        "HIPC.AccelerationDetection",
        "HIPC.ControlWheel",
        "HIPC.DAIFMConnector",
        "HIPC.Microphone",
        "HIPC.LED",
        "HIPC.MagnetDetector",
        "HIPC.PhoneCoil",
        "HIPC.PushButton",
        "HIPC.RemovableSpeaker",
        "HIPC.Telecoil",
        "HIPC.NearlinkRadio",
        "HIPC.WirelessRF"
        ];
    

    public static bool CompareHardwareCapabilities(this HipcConfiguration configuration, HipcConfiguration other)
    {
        var properties1 = configuration?.Properties;
        var properties2 = other?.Properties;

        // Two missing property arrays count as equal; one missing array does not.
        if (properties1 == null)
            return properties2 == null;

        if (properties2 == null)
            return false;

        return HardwareCapabilitiesEquals(properties1, properties2);
    }

    public static bool AcousticsEquals(this HipcConfiguration configuration, HipcConfiguration other)
    {
        // After the null cases, the five acoustic values are compared pairwise in a fixed order.
        var areEqualBasically = BasicConfigurationEquals(configuration, other);
        if(areEqualBasically.HasValue)
            return areEqualBasically.Value;

        var properties1 = configuration.Properties;
        var properties2 = other.Properties;

        var names = new[]
        {
            "HIPC.Earpiece",
            "HIPC.Hook",
            "HIPC.Vent",
            "HIPC.Tubing",
            "HIPC.AttachmentMethod"
        };
        // Raw values are compared, so a missing entry and a ".None" value differ here even though
        // AcousticsHashCode counts both as undefined. The direct cast throws if a same-named entry
        // is not a StringProperty.
        var values1 = names.Select(name => ((StringProperty)Array.Find(properties1, p => p.Name == name))?.Value);
        var values2 = names.Select(name => ((StringProperty)Array.Find(properties2, p => p.Name == name))?.Value);

        // SequenceEqual compares the strings with default equality, which is ordinal and
        // case-sensitive.
        return values1.SequenceEqual(values2);
    }

    public static AcousticOption[] GetAcousticOptions(this HipcConfiguration configuration)
    {
        // Gives null for a missing configuration or array, and an empty array when no option is
        // defined.
        var properties = configuration?.Properties;
        if (properties == null)
            return null;

        var items = new Dictionary<string, AcousticType>
        {
            { "HIPC.Earpiece", AcousticType.Earpiece },
            { "HIPC.Hook", AcousticType.Hook },
            { "HIPC.Vent", AcousticType.Vent },
            { "HIPC.Tubing", AcousticType.Tubing },
            { "HIPC.AttachmentMethod", AcousticType.AttachmentMethod }
        };

        var pairs = items.Select(pair => new
        {
            pair,
            option = ((StringProperty)Array.Find(properties, p => p.Name == pair.Key))?.Value
        });
        

        // IsDefined drops missing entries and any value ending in ".None", so only real choices
        // come back, at most one per acoustic type.
        var result = pairs.Where(a => IsDefined(a.option)).Select(a => new AcousticOption
        {
            AcousticType = a.pair.Value,
            Value = a.option
        });

        return result.ToArray();
    }

    public static AcousticOption[] GetAllAcousticOptions(this HipcConfiguration configuration)
    {
        var properties = configuration?.Properties;
        if (properties == null)
            return null;

        var items = new Dictionary<string, AcousticType>
        {
            { "HIPC.Earpiece", AcousticType.Earpiece },
            { "HIPC.Hook", AcousticType.Hook },
            { "HIPC.Vent", AcousticType.Vent },
            { "HIPC.Tubing", AcousticType.Tubing },
            { "HIPC.AttachmentMethod", AcousticType.AttachmentMethod }
        };

        var pairs = items.Select(pair => new
        {
            pair,
            option = ((StringProperty)Array.Find(properties, p => p.Name == pair.Key))?.Value
        });
        

        // Unlike GetAcousticOptions, only missing entries are dropped here, so explicit ".None"
        // values are returned too.
        var result = pairs.Where(a=>a.option!=null).Select(a => new AcousticOption
        {
            AcousticType = a.pair.Value,
            Value = a.option
        });

        return result.ToArray();
    }

    public static void SetAcousticOptions(this HipcConfiguration configuration, params AcousticOption[] acoustics)
    {
        // A null argument is a no-op, checked before the configuration, so a null configuration
        // with null options does not throw.
        if (acoustics == null)
            return;
        
        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        var properties = configuration.Properties;

        var items = new Dictionary<AcousticType, string>
        {
            { AcousticType.Earpiece, "HIPC.Earpiece"},
            { AcousticType.Hook, "HIPC.Hook" },
            { AcousticType.Tubing, "HIPC.Tubing" },
            { AcousticType.Vent, "HIPC.Vent" },
            { AcousticType.AttachmentMethod, "HIPC.AttachmentMethod"}
        };

        // For each of the five types the first supplied option of that type is used, and any later
        // duplicates are ignored.
        var pairs = items.Select(item => new
        {
            item,
            option = Array.Find(acoustics, a => a.AcousticType == item.Key)
        });

        // An existing entry with the same name that is not a StringProperty counts as absent and
        // will be overwritten below.
        var propertyPairs = pairs.Select(a => new
        {
            a,
            originalProperty = (properties != null ? Array.Find(properties, p => p.Name == a.item.Value) : null) as StringProperty
        });

        // A supplied option is always written. An unsupplied type is written only when the
        // configuration lacks it, and then gets the ".None" placeholder. For example, supplying
        // only a hook value on a configuration holding just an earpiece sets the hook, adds
        // ".None" vent, tubing and attachment entries, and leaves the earpiece alone.
        var filteredPairs = propertyPairs.Where(a => a.a.option!= null || a.originalProperty == null);

        var newProperties = filteredPairs.Select(a => new StringProperty
        {
            Name = a.a.item.Value,
            Value = a.a.option != null ? a.a.option.Value : a.a.item.Value+".None"
        });

        // ToArray runs the lazy queries against the array read before this call, and SetProperties
        // then replaces or appends the entries.
        configuration.SetProperties(newProperties.ToArray());
    }

    public static string Hook(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.Hook");
    }

    public static string Earpiece(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.Earpiece");
    }

    public static string Tubing(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.Tubing");
    }

    public static string Vent(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.Vent");
    }
    
    /// <summary>
    /// Check if this configuration have open dome acoustics
    /// </summary>
    /// <returns>True if has open dome acoustics</returns>
    public static bool HasOpenDome(this HipcConfiguration configuration)
    {
        // EarpieceEquals ignores case using invariant-culture rules.
        return EarpieceEquals(configuration, "HIPC.Earpiece.OpenDome" );
    }

    /// <summary>
    /// Check if this configuration have perceived open dome acoustics
    /// </summary>
    /// <returns>True if has perceived open dome acoustics</returns>
    public static bool HasPerceivedOpenDome(this HipcConfiguration configuration)
    {
        return EarpieceEquals(configuration, "HIPC.Earpiece.PerceivedOpenDome");
    }

    /// <summary>
    /// Check if this configuration have open dome or perceived open dome acoustics
    /// </summary>
    /// <returns>True if has open dome or perceived open dome acoustics</returns>
    public static bool HasOpenDomeAcoustics(this HipcConfiguration configuration)
    {
        // True when either earpiece form matches; a missing earpiece gives false.
        return EarpieceEquals(configuration, "HIPC.Earpiece.OpenDome") ||
               EarpieceEquals(configuration, "HIPC.Earpiece.PerceivedOpenDome");
    }

    public static string AttachmentMethod(this HipcConfiguration configuration)
    {
        return GetStringProperty(configuration, "HIPC.AttachmentMethod");
    }

    private static string GetStringProperty(HipcConfiguration configuration, string propertyName)
    {
        var properties = configuration?.Properties;
        // The as cast turns a same-named entry of another property type into null, so such entries
        // read as missing.
        var value = properties != null ? Array.Find(properties, p => p.Name == propertyName) as StringProperty : null;

        if (value == null)
            return null;

        return value.Value;
    }

    private static bool IsStyle(HipcConfiguration configuration, string style)
    {
        // The argument is first in string.Equals, so a null category compares unequal rather than
        // throwing.
        return string.Equals(style, GetStringProperty(configuration, "HIPC.StyleCategory"), StringComparison.OrdinalIgnoreCase);
    }

    private static void ThrowOnInvalidReleasePackageVersion(VersionProperty versionProperty)
    {
        var version = versionProperty.Value;
        // System.Version reports -1 for parts that were never given, so a two-part version such as
        // 2.3 is rejected while 2.3.0 passes; Revision is not checked.
        if (version.Major == -1 || version.Minor == -1 || version.Build == -1)
        {
            throw new ArgumentException(
                FormattableString.Invariant($"An attempt was made to set an invalid release package version number {version}"));
        }
    }
    
    private static bool IsDefined(string acousticsOption)
    {
        // A value counts as defined when it exists and does not end in the ".None" placeholder
        // that SetAcousticOptions writes; the suffix check is case-sensitive.
        return acousticsOption != null && !acousticsOption.EndsWith(".None", StringComparison.Ordinal);
    }

    private static bool? BasicConfigurationEquals(HipcConfiguration first, HipcConfiguration second)
    {
        // Answers when both arguments compare equal under ==, or when either lacks a property
        // array.
        if (first == second)
            return true;

        var firstNull = first?.Properties is null;
        var secondNull = second?.Properties is null;

        if (firstNull && secondNull)
            return true;

        if (firstNull != secondNull)
            return false;

        // Null tells the caller both arrays exist and a field comparison is still needed.
        return null;
    }
    
    private static bool EarpieceEquals(HipcConfiguration configuration, string earpiece)
    {
        return string.Equals(Earpiece(configuration), earpiece, StringComparison.InvariantCultureIgnoreCase);
    }

    private static bool StringEquals(PropertyBase[] properties1, PropertyBase[] properties2, string key)
    {
        var value1 = Array.Find(properties1, p => p.Name == key) as StringProperty;
        var value2 = Array.Find(properties2, p => p.Name == key) as StringProperty;

        return string.Equals(value1?.Value, value2?.Value, StringComparison.Ordinal);
    }

    private static bool VersionEquals(PropertyBase[] properties1, PropertyBase[] properties2, string key)
    {
        var value1 = Array.Find(properties1, p => p.Name == key) as VersionProperty;
        var value2 = Array.Find(properties2, p => p.Name == key) as VersionProperty;

        // Only Major.Minor takes part, so 2.3.1 and 2.3.7 are equal; two missing versions are
        // equal through object.Equals, but one missing is not.
        var version1 = value1 == null ? null : new Version(value1.Value.Major, value1.Value.Minor);
        var version2 = value2 == null ? null : new Version(value2.Value.Major, value2.Value.Minor);

        return object.Equals(version1, version2);
    }

    private static bool HasHigherOrEqualVersion(this PropertyBase[] thisObj, PropertyBase[] thanObj,
        string key)
    {
        var value1 = Array.Find(thisObj, p => p.Name == key) as VersionProperty;
        var value2 = Array.Find(thanObj, p => p.Name == key) as VersionProperty;

        var version1 = value1 == null ? null : new Version(value1.Value.Major, value1.Value.Minor);
        var version2 = value2 == null ? null : new Version(value2.Value.Major, value2.Value.Minor);

        // Version overloads ==, so this is true both for equal Major.Minor values and for two
        // missing versions.
        if (version1 == version2)
            return true;

        // One missing version never counts as higher or equal.
        if (version1 == null || version2 == null)
            return false;

        return version1 >= version2;
    }

    private static bool HardwareCapabilitiesEquals(PropertyBase[] properties1, PropertyBase[] properties2)
    {
        foreach (var name in AllCapabilities)
        {
            var prop1 = Array.Find(properties1, p => p.Name == name) as StringProperty;
            var prop2 = Array.Find(properties2, p => p.Name == name) as StringProperty;

            // A capability missing from both sides counts as matching; present on only one side,
            // or with different ordinal values, it does not.
            if (prop1 is not null || prop2 is not null)
            {
                if (prop1 is null || prop2 is null)
                    return false; 

                if(!string.Equals(prop1.Value, prop2.Value, StringComparison.Ordinal))
                    return false;
            }
        }

        return true;
    }
}
