/*
 * Maps preference paths onto fields of the inherited Cache and RationaleSet, for both reading and
 * writing, and builds the flat table of factory defaults. The path picks the route: rationale and
 * language defaults go by element name, pediatric settings by category plus a numeric instance
 * that indexes Cache.PediatricAgeGroup, and a fixed set of settings by their full dotted path. For
 * pediatric categories, the shared age-group fields are tried first, then the directionality and
 * noise-reduction fields of the Dnn or Osn sub-record. Some values are stored in one type and
 * exposed in another through paired converters, so the load, save and factory-default code must
 * agree on the exposed type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic.PreferenceManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.Composition;
using IPreferenceManager = Galmeria.Phoenix.BusinessLogic.PreferenceManager.IPreferenceManager;

namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// The class is exported under both IPreferenceStorage and IPreferenceFactoryDefaultsProvider with
/// IsSingleton set, so the same class serves value storage and the factory-default table.
/// </summary>
[Export(typeof(IPreferenceStorage), typeof(IPreferenceFactoryDefaultsProvider), IsSingleton = true)]
public class HCPPreferenceStorage : HCPPreferenceStorageBase
{
    [ImportingConstructor]
    public HCPPreferenceStorage(
        Lazy<IFittingSupport> fittingSupport,
        Lazy<IPreferenceManager> preferenceManager,
        Lazy<ISessionManager> sessionManager,
        Lazy<ITemporarySessionManager> temporarySessionManager)
    : base(fittingSupport, preferenceManager, sessionManager, temporarySessionManager)
    {
        // This matches the "DefaultRationale." prefix of the language and rationale keys written
        // in LoadUniqueDefaultPreferences, which TryLoadDefaults and SaveDefaults then resolve by
        // element name alone.
        DefaultsCategoryName = "DefaultRationale";
    }

    protected override bool TryLoadDefaults<T>(PreferencePath path, [SuppressMessage(
        "Microsoft.Usage",
        "CA2208:InstantiateArgumentExceptionsCorrectly",
        Justification =
            "String values are generated automatically (based on the preferences in the file). Phoenix isn't frontend for all preferences. "
            + "That is why argument ex with element is justified and preferred.")]
    out T value)
    {
        // Every case either returns true or throws, so this method never reports false. The
        // (T)(object) cast only succeeds when T is the exact stored type; any other T throws
        // InvalidCastException.
        switch (path.Element)
        {
            case "Language":
                value = (T)(object)Cache.DefaultLanguage;
                return true;
            case "Adult":
                value = (T)(object)RationaleSet.AdultDefaultRationale;
                return true;
            case "AdultSPUP":
                value = (T)(object)RationaleSet.AdultDefaultSPUPRationale;
                return true;
            case "Child":
                value = (T)(object)RationaleSet.ChildDefaultRationale;
                return true;
            default:
                // An unknown element is treated as an error, not as a miss, which differs from
                // TryLoadUniqueFullPathValues.
                throw new ArgumentException(string.Format(
                                                CultureInfo.InvariantCulture,
                                                "Attempt to read unknown preference \"{0}\" from HCP preference storage",
                                                path),
                                            nameof(path));
        }
    }

    // ReSharper disable once MethodTooLong
    protected override bool TryLoadPediatricValue<T>(PreferencePath path, [SuppressMessage(
        "Microsoft.Usage",
        "CA2208:InstantiateArgumentExceptionsCorrectly",
        Justification =
            "String values are generated automatically (based on the preferences in the file). Phoenix isn't frontend for all preferences. "
            + "That is why argument ex with element is justified and preferred.")]
    out T value)
    {
        // The fitting-mode settings are not indexed by age group, so they skip the instance
        // parsing below.
        if (path.Category == "PediatricFittingMode")
        {
            return TryLoadPediatricFittingModeValue(path, out value);
        }

        // All three categories address the same Cache.PediatricAgeGroup array; they differ only in
        // which fields the element names reach.
        if (path.Category == "ConfigurePediatrics" || path.Category == "ConfigureOsnPediatrics" || path.Category == "ConfigureDnnPediatrics")
        {
            // Instance holds the age-group position as invariant-culture digits; a non-numeric
            // instance makes int.Parse throw FormatException before any lookup.
            int index = int.Parse(path.Instance, CultureInfo.InvariantCulture);
            // With a null array, ?.Length yields null and the lifted comparison is false. With
            // Length 3, Instance "2" reads entry 2, while "3" skips the switch; the
            // generation-dependent lookup then fails the same check and the method throws.
            if (Cache.PediatricAgeGroup?.Length > index)
            {
                var pediatricData = Cache.PediatricAgeGroup[index];
                // The element is matched whatever the category is, so for example a Beeps element
                // under ConfigureOsnPediatrics still reads the shared age-group field.
                switch (path.Element)
                {
                    case "LowerAgeBoundaryInMonths":
                        value = (T)(object)pediatricData.LowerAgeBoundaryInMonths;
                        return true;
                    case "UpperAgeBoundaryInMonths":
                        value = (T)(object)pediatricData.UpperAgeBoundaryInMonths;
                        return true;
                    case "Beeps":
                        // Beeps is kept as a rule state and handed out as BeepsType;
                        // SavePediatricValue applies ToBeepsRuleState to reverse it.
                        value = (T)(object)BeepsTypeConverter.ToBeepsType(pediatricData.Beeps);
                        return true;
                    case "MuteFunction":
                        value = (T)(object)pediatricData.MuteFunction;
                        return true;
                    case "ProgramSwitch":
                        value = (T)(object)pediatricData.ProgramSwitch;
                        return true;
                    case "SpatialNoiseReduction":
                        value = (T)(object)pediatricData.SpatialNoiseReduction;
                        return true;
                    case "VolumeControl":
                        value = (T)(object)pediatricData.VolumeControl;
                        return true;
                    case "VisualIndicators":
                        value = (T)(object)pediatricData.VisualIndicators;
                        return true;
                }
            }

            // Elements outside the shared list, and out-of-range indexes, reach the Dnn/Osn lookup
            // next.
            if (TryLoadGenerationDependentPediatricValue(path, out value))
            {
                return true;
            }

            // This is reached when neither lookup recognised the element or the index was out of
            // range, so inside these categories a miss always throws.
            throw new ArgumentException(string.Format(
                                            CultureInfo.InvariantCulture,
                                            "Attempt to read unknown preference \"{0}\" from HCP preference storage",
                                            path),
                                        nameof(path));
        }

        // Only paths outside the pediatric categories get here: they report false with a default
        // value instead of throwing.
        value = default;
        return false;
    }

    protected override bool TryLoadUniqueFullPathValues<T>(PreferencePath path, out T value)
    {
        // FullPath is compared as one whole string. These are the same literals used as keys in
        // LoadUniqueDefaultPreferences, so loaded values and factory defaults line up.
        switch (path.FullPath)
        {
            case "Acoustics.Standard.DefaultTubing":
                value = (T)(object)Cache.DefaultTubing;
                return true;
            case "DataLogging.Standard.DataLog":
                value = (T)(object)Cache.DataLoggingEnabled;
                return true;
            case "ActivityLogging.Standard.InstrumentErrorLog":
                value = (T)(object)Cache.InstrumentErrorLoggingEnabled;
                return true;
            case "Telecoil.Standard.TelecoilEnable":
                value = (T)(object)Cache.AssignTelecoilProgramAsP2;
                return true;
            case "Graph.Standard.ShowClassicFeedbackLimits":
                value = (T)(object)Cache.ShowClassicFeedbackLimits;
                return true;
            case "MeasurementModules.Standard.RemSoftInputLevel":
                value = (T)(object)Cache.RemSoftInputLevel;
                return true;
            case "MeasurementModules.Standard.RemLoudInputLevel":
                value = (T)(object)Cache.RemLoudInputLevel;
                return true;
            case "MeasurementModules.Standard.KeepMinimizedProbeGuide":
                value = (T)(object)Cache.KeepMinimizedProbeGuide;
                return true;
            // An unmatched path is an ordinary miss here: false with default(T), not an exception.
            default:
                value = default(T);
                return false;
        }
    }

    protected override bool TrySaveUniqueFullPathValues<T>(PreferencePath path, T value)
    {
        // The casts fix the T each path must be saved with. For example, RemSoftInputLevel must
        // arrive as a boxed int; a long value throws InvalidCastException, and a string is
        // required for DefaultTubing.
        switch (path.FullPath)
        {
            case "Acoustics.Standard.DefaultTubing":
                Cache.DefaultTubing = (string)(object)value;
                return true;
            case "DataLogging.Standard.DataLog":
                Cache.DataLoggingEnabled = (bool)(object)value;
                return true;
            case "ActivityLogging.Standard.InstrumentErrorLog":
                Cache.InstrumentErrorLoggingEnabled = (bool)(object)value;
                return true;
            case "Telecoil.Standard.TelecoilEnable":
                Cache.AssignTelecoilProgramAsP2 = (bool)(object)value;
                return true;
            case "Graph.Standard.ShowClassicFeedbackLimits":
                Cache.ShowClassicFeedbackLimits = (bool)(object)value;
                return true;
            case "MeasurementModules.Standard.RemSoftInputLevel":
                Cache.RemSoftInputLevel = (int)(object)value;
                return true;
            case "MeasurementModules.Standard.RemLoudInputLevel":
                Cache.RemLoudInputLevel = (int)(object)value;
                return true;
            case "MeasurementModules.Standard.KeepMinimizedProbeGuide":
                Cache.KeepMinimizedProbeGuide = (bool)(object)value;
                return true;
            // Unmatched paths leave Cache untouched.
            default:
                return false;
        }
    }

    protected override void SaveDefaults<T>(PreferencePath path, [SuppressMessage(
        "Microsoft.Usage",
        "CA2208:InstantiateArgumentExceptionsCorrectly",
        Justification =
            "String values are generated automatically (based on the preferences in the file). Phoenix isn't frontend for all preferences. "
            + "That is why argument ex with element is justified and preferred.")]
    T value)
    {
        // The as-cast turns any non-string value into null, and that null is then stored instead
        // of raising an error.
        string convertedValue = value as string;
        switch (path.Element)
        {
            case "Language":
                Cache.DefaultLanguage = convertedValue;
                return;
            case "Adult":
                RationaleSet.AdultDefaultRationale = convertedValue;
                return;
            case "AdultSPUP":
                RationaleSet.AdultDefaultSPUPRationale = convertedValue;
                return;
            case "Child":
                RationaleSet.ChildDefaultRationale = convertedValue;
                return;
            default:
                // Unknown elements throw, matching TryLoadDefaults.
                throw new ArgumentException(string.Format(
                                                CultureInfo.InvariantCulture,
                                                "Attempt to read unknown preference \"{0}\" from HCP preference storage",
                                                path),
                    nameof(path));
        }
    }

    /// <summary>
    /// For pediatric categories, true is only reached after a write, because both helper methods
    /// throw on an unknown element or an unusable index.
    /// </summary>
    protected override bool TrySavePediatricValue<T>(PreferencePath path, T value)
    {
        if (path.Category == "PediatricFittingMode")
        {
            SavePediatricFittingModeValue(path, value);
            return true;
        }

        if (path.Category == "ConfigurePediatrics" || path.Category == "ConfigureOsnPediatrics" || path.Category == "ConfigureDnnPediatrics")
        {
            SavePediatricValue(path, value);
            return true;
        }

        // Other categories are left unhandled and report false.
        return false;
    }

    /// <summary>
    /// Copies the business-logic defaults into a flat dictionary keyed by
    /// "Category.Context.Element", with an instance suffix for age groups. Keys are set through the
    /// indexer, so entries already present are overwritten rather than rejected.
    /// </summary>
    protected override void LoadUniqueDefaultPreferences(IDictionary<string, object> factoryDefaults, IList<Type> extraTypes, PreferenceData blFactoryDefaults)
    {
        factoryDefaults["DataLogging.Standard.DataLog"] = blFactoryDefaults.DataLoggingEnabled;
        factoryDefaults["Acoustics.Standard.DefaultTubing"] = blFactoryDefaults.DefaultTubing;
        factoryDefaults["DefaultRationale.Standard.Language"] = blFactoryDefaults.DefaultLanguage;
        factoryDefaults["DefaultRationale.Standard.LanguageCategory"] = blFactoryDefaults.DefaultLanguageCategory;
        factoryDefaults["ActivityLogging.Standard.InstrumentErrorLog"] = blFactoryDefaults.InstrumentErrorLoggingEnabled;
        factoryDefaults["DefaultRationale.Standard.Adult"] = blFactoryDefaults.DefaultRationaleSet.AdultDefaultRationale;
        factoryDefaults["DefaultRationale.Standard.AdultSPUP"] = blFactoryDefaults.DefaultRationaleSet.AdultDefaultSPUPRationale;
        factoryDefaults["DefaultRationale.Standard.Child"] = blFactoryDefaults.DefaultRationaleSet.ChildDefaultRationale;
        factoryDefaults["PediatricFittingMode.Standard.IsPediatricFittingModeAllowed"] = blFactoryDefaults.IsPediatricFittingModeAllowed;
        factoryDefaults["PediatricFittingMode.Standard.ShowPediatricPanelAtLeastOnce"] = blFactoryDefaults.ShowPediatricPanelAtLeastOnce;
        factoryDefaults["MeasurementModules.Standard.RemSoftInputLevel"] = blFactoryDefaults.RemSoftInputLevel;
        factoryDefaults["MeasurementModules.Standard.RemLoudInputLevel"] = blFactoryDefaults.RemLoudInputLevel;
        factoryDefaults["MeasurementModules.Standard.KeepMinimizedProbeGuide"] = blFactoryDefaults.KeepMinimizedProbeGuide;

        // With no age groups, only the fixed keys above are written. Each group's keys end in its
        // AgeGroupIndex; for example, index 1 gives "ConfigurePediatrics.Standard.Beeps.1". If two
        // groups share an index, the later one wins.
        if (blFactoryDefaults.PediatricAgeGroup != null)
        {
            foreach (var ageGroup in blFactoryDefaults.PediatricAgeGroup)
            {
                factoryDefaults["ConfigurePediatrics.Standard.LowerAgeBoundaryInMonths." + ageGroup.AgeGroupIndex] = ageGroup.LowerAgeBoundaryInMonths;
                factoryDefaults["ConfigurePediatrics.Standard.UpperAgeBoundaryInMonths." + ageGroup.AgeGroupIndex] = ageGroup.UpperAgeBoundaryInMonths;
                factoryDefaults["ConfigurePediatrics.Standard.SpatialNoiseReduction." + ageGroup.AgeGroupIndex] = ageGroup.SpatialNoiseReduction;
                factoryDefaults["ConfigurePediatrics.Standard.VolumeControl." + ageGroup.AgeGroupIndex] = ageGroup.VolumeControl;
                factoryDefaults["ConfigurePediatrics.Standard.ProgramSwitch." + ageGroup.AgeGroupIndex] = ageGroup.ProgramSwitch;
                factoryDefaults["ConfigurePediatrics.Standard.MuteFunction." + ageGroup.AgeGroupIndex] = ageGroup.MuteFunction;
                // The default uses the same conversions as the load path (BeepsType,
                // DirectionalityLevel, DirectionalityType), so defaults and loaded values have
                // matching types.
                factoryDefaults["ConfigurePediatrics.Standard.Beeps." + ageGroup.AgeGroupIndex] = BeepsTypeConverter.ToBeepsType(ageGroup.Beeps);
                factoryDefaults["ConfigurePediatrics.Standard.VisualIndicators." + ageGroup.AgeGroupIndex] = ageGroup.VisualIndicators;
                // The Osn keys are written for every age group.
                factoryDefaults["ConfigureOsnPediatrics.Osn.Directionality." + ageGroup.AgeGroupIndex] = ageGroup.OsnPreferences.Directionality;
                factoryDefaults["ConfigureOsnPediatrics.Osn.DirectionalityLevel." + ageGroup.AgeGroupIndex] =
                    DirectionalityLevelConverter.ToDirectionalityLevel(ageGroup.OsnPreferences.DirectionalityLevel);
                factoryDefaults["ConfigureOsnPediatrics.Osn.DirectionalityOpenSoundNavigator." + ageGroup.AgeGroupIndex] =
                    ageGroup.OsnPreferences.DirectionalityOpenSoundNavigator.ToDirectionalityType();
                factoryDefaults["ConfigureOsnPediatrics.Osn.NoiseReduction." + ageGroup.AgeGroupIndex] = ageGroup.OsnPreferences.NoiseReduction;
                factoryDefaults["ConfigureOsnPediatrics.Osn.NoiseReductionAtLowExternalSoundLevel." + ageGroup.AgeGroupIndex] = ageGroup.OsnPreferences.NoiseReductionAtLowExternalSoundLevel;
                factoryDefaults["ConfigureOsnPediatrics.Osn.NoiseReductionAtHighExternalSoundLevel." + ageGroup.AgeGroupIndex] = ageGroup.OsnPreferences.NoiseReductionAtHighExternalSoundLevel;

                // The Dnn keys exist only for groups that have DnnPreferences; otherwise there is
                // no Dnn default for that index.
                if (ageGroup.DnnPreferences != null)
                {
                    factoryDefaults["ConfigureDnnPediatrics.Dnn.Directionality." + ageGroup.AgeGroupIndex] = ageGroup.DnnPreferences.Directionality;
                    factoryDefaults["ConfigureDnnPediatrics.Dnn.DirectionalityLevel." + ageGroup.AgeGroupIndex] =
                        DirectionalityLevelConverter.ToDirectionalityLevel(ageGroup.DnnPreferences.DirectionalityLevel);
                    factoryDefaults["ConfigureDnnPediatrics.Dnn.DirectionalityOpenSoundNavigator." + ageGroup.AgeGroupIndex] =
                        ageGroup.DnnPreferences.DirectionalityOpenSoundNavigator.ToDirectionalityType();
                    factoryDefaults["ConfigureDnnPediatrics.Dnn.NoiseReduction." + ageGroup.AgeGroupIndex] = ageGroup.DnnPreferences.NoiseReduction;
                    factoryDefaults["ConfigureDnnPediatrics.Dnn.NoiseReductionAtLowExternalSoundLevel." + ageGroup.AgeGroupIndex] = ageGroup.DnnPreferences.NoiseReductionAtLowExternalSoundLevel;
                    factoryDefaults["ConfigureDnnPediatrics.Dnn.NoiseReductionAtHighExternalSoundLevel." + ageGroup.AgeGroupIndex] = ageGroup.DnnPreferences.NoiseReductionAtHighExternalSoundLevel;
                }
            }
        }
    }

    // ReSharper disable once MethodTooLong
    private bool TryLoadGenerationDependentPediatricValue<T>(PreferencePath path, [SuppressMessage(
        "Microsoft.Usage",
        "CA2208:InstantiateArgumentExceptionsCorrectly",
        Justification =
            "String values are generated automatically (based on the preferences in the file). Phoenix isn't frontend for all preferences. "
            + "That is why argument ex with element is justified and preferred.")]
    out T value)
    {
        // This repeats the caller's parse and bounds check, so an out-of-range instance returns
        // false here instead of indexing past the array.
        int index = int.Parse(path.Instance, CultureInfo.InvariantCulture);
        if (Cache.PediatricAgeGroup?.Length > index)
        {
            var pediatricData = Cache.PediatricAgeGroup[index];
            // A context of exactly "Dnn" selects the Dnn record; any other context, "Osn"
            // included, selects the Osn record. Both records expose the same member names, so a
            // single switch serves both.
            var genDependentData = path.Context == "Dnn"
                ? pediatricData.DnnPreferences
                : pediatricData.OsnPreferences;
            switch (path.Element)
            {
                case "Directionality":
                    value = (T)(object)genDependentData.Directionality;
                    return true;
                case "DirectionalityLevel":
                    // The stored level is converted to DirectionalityLevel;
                    // TrySaveGenerationDependentPediatricValue reverses this with ToHelpRuleState.
                    value = (T)(object)DirectionalityLevelConverter.ToDirectionalityLevel(genDependentData.DirectionalityLevel);
                    return true;
                case "DirectionalityOpenSoundNavigator":
                    // Handed out as DirectionalityType, the same type that the factory default
                    // holds; the save path applies the reverse conversion.
                    value = (T)(object)genDependentData.DirectionalityOpenSoundNavigator.ToDirectionalityType();
                    return true;
                case "NoiseReduction":
                    value = (T)(object)genDependentData.NoiseReduction;
                    return true;
                case "NoiseReductionAtLowExternalSoundLevel":
                    value = (T)(object)genDependentData.NoiseReductionAtLowExternalSoundLevel;
                    return true;
                case "NoiseReductionAtHighExternalSoundLevel":
                    value = (T)(object)genDependentData.NoiseReductionAtHighExternalSoundLevel;
                    return true;
            }
        }

        // A false result here makes TryLoadPediatricValue throw.
        value = default;
        return false;
    }

    private bool TryLoadPediatricFittingModeValue<T>(PreferencePath path, [SuppressMessage(
        "Microsoft.Usage",
        "CA2208:InstantiateArgumentExceptionsCorrectly",
        Justification =
            "String values are generated automatically (based on the preferences in the file). Phoenix isn't frontend for all preferences. "
            + "That is why argument ex with element is justified and preferred.")]
    out T value)
    {
        // Only two elements exist in this category; anything else throws instead of returning
        // false.
        switch (path.Element)
        {
            case "IsPediatricFittingModeAllowed":
                value = (T)(object)Cache.IsPediatricFittingModeAllowed;
                return true;
            case "ShowPediatricPanelAtLeastOnce":
                value = (T)(object)Cache.ShowPediatricPanelAtLeastOnce;
                return true;
            default:
                throw new ArgumentException(string.Format(
                                                CultureInfo.InvariantCulture,
                                                "Attempt to read unknown preference \"{0}\" from HCP preference storage",
                                                path),
                                            nameof(path));
        }
    }

    private bool TrySaveGenerationDependentPediatricValue<T>(PreferencePath path, T value)
    {
        // This mirrors TryLoadGenerationDependentPediatricValue: the same index parsing, bounds
        // check and Dnn/Osn selection, with each conversion reversed.
        int index = int.Parse(path.Instance, CultureInfo.InvariantCulture);
        if (Cache.PediatricAgeGroup?.Length > index)
        {
            var pediatricData = Cache.PediatricAgeGroup[index];
            // The selection rule is the same as on the load side, so a value saved under a context
            // is read back from the same record.
            var genDependentData = path.Context == "Dnn"
                ? pediatricData.DnnPreferences
                : pediatricData.OsnPreferences;
            switch (path.Element)
            {
                case "Directionality":
                    genDependentData.Directionality = (bool)(object)value;
                    return true;
                case "DirectionalityLevel":
                    // ToHelpRuleState reverses the ToDirectionalityLevel conversion used when
                    // loading.
                    genDependentData.DirectionalityLevel = DirectionalityLevelConverter.ToHelpRuleState((DirectionalityLevel)(object)value);
                    return true;
                case "DirectionalityOpenSoundNavigator":
                    // ToDirectionalityRuleState reverses ToDirectionalityType, so a value read
                    // through the load path can be saved back unchanged.
                    genDependentData.DirectionalityOpenSoundNavigator = ((DirectionalityType)(object)value).ToDirectionalityRuleState();
                    return true;
                case "NoiseReduction":
                    genDependentData.NoiseReduction = (bool)(object)value;
                    return true;
                case "NoiseReductionAtLowExternalSoundLevel":
                    // The value must be a boxed double; an int such as 5 throws
                    // InvalidCastException instead of widening.
                    genDependentData.NoiseReductionAtLowExternalSoundLevel = (double)(object)value;
                    return true;
                case "NoiseReductionAtHighExternalSoundLevel":
                    genDependentData.NoiseReductionAtHighExternalSoundLevel = (double)(object)value;
                    return true;
            }
        }

        // A false result here makes SavePediatricValue throw.
        return false;
    }

    private void SavePediatricValue<T>(PreferencePath path, T value)
    {
        // A non-numeric instance throws FormatException; an index at or past the array length
        // skips straight to the Dnn/Osn attempt.
        int index = int.Parse(path.Instance, CultureInfo.InvariantCulture);
        if (Cache.PediatricAgeGroup?.Length > index)
        {
            var pediatricData = Cache.PediatricAgeGroup[index];
            switch (path.Element)
            {
                case "LowerAgeBoundaryInMonths":
                    pediatricData.LowerAgeBoundaryInMonths = (int)(object)value;
                    return;
                case "UpperAgeBoundaryInMonths":
                    pediatricData.UpperAgeBoundaryInMonths = (int)(object)value;
                    return;
                case "Beeps":
                    // The exposed BeepsType is turned back into the stored rule state, reversing
                    // the load-side conversion.
                    pediatricData.Beeps = BeepsTypeConverter.ToBeepsRuleState((BeepsType)(object)value);
                    return;
                case "MuteFunction":
                    pediatricData.MuteFunction = (bool)(object)value;
                    return;
                case "ProgramSwitch":
                    pediatricData.ProgramSwitch = (bool)(object)value;
                    return;
                case "SpatialNoiseReduction":
                    pediatricData.SpatialNoiseReduction = (bool)(object)value;
                    return;
                case "VolumeControl":
                    pediatricData.VolumeControl = (bool)(object)value;
                    return;
                case "VisualIndicators":
                    pediatricData.VisualIndicators = (bool)(object)value;
                    return;
            }
        }

        // This is reached for unknown shared elements and for out-of-range indexes; if the Dnn/Osn
        // save also fails, the method throws.
        if (!TrySaveGenerationDependentPediatricValue(path, value))
        {
            throw new ArgumentException(string.Format(
                                            CultureInfo.InvariantCulture,
                                            "Attempt to read unknown preference \"{0}\" from HCP preference storage",
                                            path),
                                        nameof(path));
        }
    }

    private void SavePediatricFittingModeValue<T>(PreferencePath path, [SuppressMessage(
        "Microsoft.Usage",
        "CA2208:InstantiateArgumentExceptionsCorrectly",
        Justification =
            "String values are generated automatically (based on the preferences in the file). Phoenix isn't frontend for all preferences. "
            + "That is why argument ex with element is justified and preferred.")]
    T value)
    {
        // There are exactly two writable elements; values must be boxed bools, and any other
        // element throws.
        switch (path.Element)
        {
            case "IsPediatricFittingModeAllowed":
                Cache.IsPediatricFittingModeAllowed = (bool)(object)value;
                return;
            case "ShowPediatricPanelAtLeastOnce":
                Cache.ShowPediatricPanelAtLeastOnce = (bool)(object)value;
                return;
            default:
                throw new ArgumentException(string.Format(
                                                CultureInfo.InvariantCulture,
                                                "Attempt to read unknown preference \"{0}\" from HCP preference storage",
                                                path),
                                            nameof(path));
        }
    }
}
