/*
 * Moves shared end-user setting values into the General-scope ProdRegs units of a session. In the
 * other direction, it resets binaural end-user settings whose left and right values differ to
 * prescribed values. Both paths begin the same way: check that the instrument key supports shared
 * settings, deserialize its SharedEndUserSettingsMap from XML, and walk only the units whose scope
 * is General. The merge path creates missing units and values on the session as it goes and yields
 * an item per existing string value it changed. The validation path asks the prescription engine
 * for a unit and writes its values into both sides' settings. Setting names in the map are
 * '/'-separated paths into the end-user settings, and dictionary-wrapped values are unwrapped
 * through their "value" entry.
 */
using Syrora.AudiologyService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
using Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// Exported as one shared instance under both interfaces. The class keeps only its injected
    /// services in fields, so each call works solely on the SessionData it is given.
    /// </summary>
    [Export(new[] { typeof(ISharedEndUserSettingsUtility), typeof(ISharedEndUserSettingsValidator) }, IsSingleton = true)]
    internal sealed class SharedEndUserSettingsUtility : ILoggable, ISharedEndUserSettingsUtility, ISharedEndUserSettingsValidator
    {
        // Units with any other scope are skipped by both the merge and the validation, so only
        // general units are touched.
        private const string SEUS_SCOPE_GENERAL = "General";
        // Separator of the end-user setting names in the map; a name such as "A/B" becomes the
        // path ["A", "B"] for TryGetGlobalPropertyValue.
        private const char PROPERTY_SPLIT_CHAR = '/';
        // Exact casing written into string ProdRegs and required of prescribed values when an
        // intBool setting is reset. An int of 1 maps to this string and any other int to the
        // disable string.
        private const string ENABLE_STRING = "Enable";
        private const string DISABLE_STRING = "Disable";
        // Key of the inner entry that wraps a setting value inside a DictionaryProperty.
        private const string VALUE_NAME = "value";
        // Compared against the map's ProdRegs type after ToUpperInvariant, so the map may spell
        // types in any case, e.g. "VectorDouble".
        private const string ProdRegsTypeString = "STRING";
        private const string ProdRegsTypeDouble = "DOUBLE";
        private const string ProdRegsTypeVectorDouble = "VECTORDOUBLE";
        private const string ProdRegsTypeMatrixDouble = "MATRIXDOUBLE";

        // Answers whether an instrument key supports shared settings and supplies its XML map.
        private readonly IQueryEndUserSettings queryEndUserSettings;
        // Used only by the validation path, to prescribe the unit whose values replace differing
        // settings.
        private readonly IPrescriptionEngine prescriptionEngine;

        public ILogging Logging { get; }

        [ImportingConstructor]
        public SharedEndUserSettingsUtility(IQueryEndUserSettings queryEndUserSettings,
            IPrescriptionEngine prescriptionEngine,
            [Instance(IsOptional = true)] ILogging<SharedEndUserSettingsUtility> logging = null)
        {
            this.queryEndUserSettings = queryEndUserSettings;
            this.prescriptionEngine = prescriptionEngine;
            // Optional import, so this may stay null.
            Logging = logging;
        }

        // This is an iterator: none of the checks, the map read or the writes into sessionData
        // happen until the result is enumerated, and each enumeration repeats them. Values are
        // read from the end-user settings of the source side (the other side when
        // useSettingsFromOtherSide is set) and written into the ProdRegs of side. Only changes to
        // string values that already existed are yielded. New units and values, and double, vector
        // and matrix values, are written without an item.
        public IEnumerable<ChangedEndUserSetting> MergeSharedEndUserSettingsWithProdRegs(SessionData sessionData, StrictSide side, Sideable<bool> isHiFactoryNew, bool useSettingsFromOtherSide)
        {
            // A factory-new source side stops the merge before anything is read or written.
            if (isHiFactoryNew.Value(useSettingsFromOtherSide ? side.Flip() : side))
            {
                yield break;
            }

            // The key of side's instrument decides support and map, even when the values come from
            // the other side.
            var key = sessionData.InstrumentSelection.Value(side).InstrumentKey;
            if (!queryEndUserSettings.IsAnySharedEndUserSettingsSupported(key))
            {
                yield break;
            }

            var loopSide = useSettingsFromOtherSide ? side.Flip() : side;
            // Null-conditional: a session without end-user settings, or with none for the source
            // side, yields nothing.
            var sharedEndUserSettings = sessionData.EndUserSettings?.Value(loopSide);
            if (sharedEndUserSettings == null)
            {
                yield break;
            }

            var seusMap = queryEndUserSettings.GetSharedEndUserSettingsMap(key);
            SharedEndUserSettingsMap readMap;
            using (var reader = seusMap.CreateReader())
            {
                // The map arrives as XML and is deserialized afresh on every call.
                var serializer = new XmlSerializer(typeof(SharedEndUserSettingsMap));
                readMap = (SharedEndUserSettingsMap)serializer.Deserialize(reader);
            }

            var units = readMap.Units;
            if (units == null || !units.Any())
            {
                yield break;
            }

            foreach (var unit in units)
            {
                if (unit.SEUSScope != SEUS_SCOPE_GENERAL)
                {
                    continue;
                }

                var unitName = unit.ProdRegsUnitName;
                // Read again for each unit because a recovered unit replaces the GeneralUnits
                // array below.
                var generalUnits = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits;
                // SingleOrDefault throws if two general units share the name.
                var sessionDataUnit = generalUnits.SingleOrDefault(generalUnit => generalUnit.Name == unitName);
                var isRecoveringProdRegsUnit = sessionDataUnit == null;
                // A unit missing from the session is recreated empty and appended as a new array;
                // all its values then count as added.
                if (isRecoveringProdRegsUnit)
                {
                    sessionDataUnit = new ProdRegsUnit { Name = unitName };
                    sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits = generalUnits.Append(sessionDataUnit).ToArray();
                }

                var properties = unit.Properties;
                foreach (var seusProp in properties)
                {
                    // When copying from the other side, properties not marked binaural are left
                    // alone.
                    if (useSettingsFromOtherSide && !seusProp.IsBinauralValue)
                    {
                        continue;
                    }

                    var prodRegsPropertyName = seusProp.ProdRegsName;
                    var prodRegsType = seusProp.ProdRegsType;
                    var endUserSettingName = seusProp.EndUserSettingName;
                    var endUserSettingType = seusProp.EndUserSettingType;

                    // Returns true when the value had to be created, despite the variable name, so
                    // a new value is treated as added just like one in a recovered unit.
                    var prodRegsExisted = GetOrCreateProdRegsValue(sessionDataUnit, prodRegsType, prodRegsPropertyName, out var hiSystemProdRegsValue);
                    var isValueChanged = isRecoveringProdRegsUnit || prodRegsExisted;
                    // With isValueChanged true, the value is written unconditionally but reported
                    // as not changed, so nothing is yielded for it.
                    var addOrUpdateProdRegsValue = AddOrUpdateProdRegsValue(hiSystemProdRegsValue, sharedEndUserSettings, endUserSettingName, endUserSettingType, isValueChanged, out string newValue);
                    if (!addOrUpdateProdRegsValue)
                    {
                        continue;
                    }

                    // The item names the target side, the ProdRegs name, the new string and the
                    // unit.
                    yield return new ChangedEndUserSetting(side, prodRegsPropertyName, newValue, unitName);
                }
            }
        }

        /// <summary>
        /// The settings validation's form of <see cref="ValidateSharedEndUserSettings"/>: a session without end-user
        /// settings shares none.
        /// </summary>
        public void EnforceValidationOfSharedEndUserSettings(SessionData sessionData)
        {
            if (sessionData.EndUserSettings != null)
            {
                // The returned flag telling whether anything was reset is discarded here.
                ValidateSharedEndUserSettings(sessionData);
            }
        }

        /// <summary>
        /// The units of the shared end-user settings map of the session's instrument (the left one first, as
        /// <see cref="ValidateSharedEndUserSettings"/> reads it); null without an instrument that shares settings.
        /// </summary>
        public SEUSUnit[] GetSharedEndUserSettingsUnits(SessionData sessionData)
        {
            // Takes the first non-null instrument, so a session with only a right instrument still
            // finds a key. No selection or no instruments gives null.
            var key = sessionData.InstrumentSelection?.AsEnumerable().FirstOrDefault(instrument => instrument != null)?.InstrumentKey;
            if (key == null || !queryEndUserSettings.IsAnySharedEndUserSettingsSupported(key))
            {
                return null;
            }

            using (var reader = queryEndUserSettings.GetSharedEndUserSettingsMap(key).CreateReader())
            {
                // Units itself may also be null when the map has none.
                return ((SharedEndUserSettingsMap)new XmlSerializer(typeof(SharedEndUserSettingsMap)).Deserialize(reader))?.Units;
            }
        }

        // Makes binaural shared settings agree across sides: for each General-scope binaural
        // property whose left and right values differ, both sides are overwritten with the
        // prescription engine's values for that unit. Returns true if at least one property was
        // reset. It returns false when nothing differed or when either side's settings, support or
        // map units are missing. Settings are changed in place in sessionData, and this method
        // writes no ProdRegs.
        public bool ValidateSharedEndUserSettings(SessionData sessionData)
        {
            const StrictSide left = StrictSide.Left;
            var endUserSettings = sessionData.EndUserSettings;

            // Both sides' settings are needed to compare them.
            if (!endUserSettings.HasBoth())
            {
                return false;
            }

            // Only the left instrument's key is consulted, and the map it yields is then used for
            // both sides.
            var key = sessionData.InstrumentSelection.Value(left).InstrumentKey;
            if (!queryEndUserSettings.IsAnySharedEndUserSettingsSupported(key))
            {
                return false;
            }

            SharedEndUserSettingsMap readMap;
            using (var reader = queryEndUserSettings.GetSharedEndUserSettingsMap(key).CreateReader())
            {
                readMap = (SharedEndUserSettingsMap)new XmlSerializer(typeof(SharedEndUserSettingsMap)).Deserialize(reader);
            }

            var units = readMap?.Units;
            if (units == null || !units.Any())
            {
                return false;
            }

            var isSettingsReset = false;

            foreach (var unit in units)
            {
                if (unit.SEUSScope != SEUS_SCOPE_GENERAL)
                {
                    continue;
                }

                var unitName = unit.ProdRegsUnitName;

                foreach (var seusProp in unit.Properties.Where(prop => prop.IsBinauralValue))
                {
                    var prodRegsPropertyName = seusProp.ProdRegsName;
                    var endUserSettingName = seusProp.EndUserSettingName;
                    var endUserSettingType = seusProp.EndUserSettingType;
                    // A property present on only one side, or on neither, is skipped rather than
                    // reset.
                    if (!endUserSettings.Left.TryGetGlobalPropertyValue(endUserSettingName.Split(PROPERTY_SPLIT_CHAR), out var leftValue) ||
                        !endUserSettings.Right.TryGetGlobalPropertyValue(endUserSettingName.Split(PROPERTY_SPLIT_CHAR), out var rightValue))
                    {
                        continue;
                    }

                    // InnerValue returns the objects held in the settings, so the reset below
                    // assigns into the session's own settings.
                    var valueForSides = new Sideable<PropertyBase>
                    {
                        Left = InnerValue(leftValue),
                        Right = InnerValue(rightValue)
                    };
                    // Example: left int 1 and right int 1 are equal and kept; left 1 and right 0
                    // lead to a reset of both sides.
                    if (AreSidesEqual(valueForSides))
                    {
                        continue;
                    }

                    // The prescription is requested once per differing property, even when several
                    // properties of one unit differ. A null ClientData passes null patient data.
                    var prescribedUnitForSides = prescriptionEngine.PrescribeProdRegsUnit(
                                                       sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                                                       sessionData.InstrumentSelection,
                                                       sessionData.HcpPreferences,
                                                       unitName,
                                                       programId: null);
                    ResetEndUserSetting(valueForSides, prescribedUnitForSides, prodRegsPropertyName, endUserSettingType);
                    isSettingsReset = true;
                }
            }

            return isSettingsReset;
        }

        // Writes the prescribed ProdRegs value named prodRegsPropertyName into each side's setting
        // object according to its type. Single throws when the prescribed unit has no value of
        // that name, or more than one. An IntProperty whose setting type is not intBool matches no
        // case and is left unchanged, as is any unlisted property type.
        private static void ResetEndUserSetting(Sideable<PropertyBase> endUserSettings, Sideable<ProdRegsUnit> prescribedUnitForSides, string prodRegsPropertyName, string endUserSettingType)
        {
            foreach (var side in endUserSettings.StrictSides())
            {
                var prescribedUnit = prescribedUnitForSides.Value(side);

                switch (endUserSettings.Value(side))
                {
                    // The intBool check is case-insensitive, but the prescribed string must be
                    // exactly Enable (giving 1) or Disable (giving 0); anything else throws.
                    case IntProperty intProperty when endUserSettingType.Equals("intBool", StringComparison.InvariantCultureIgnoreCase):
                        var prescribedValue = prescribedUnit.StringValue.Single(stringProdRegs => stringProdRegs.Name == prodRegsPropertyName).Value;
                        if (prescribedValue != ENABLE_STRING && prescribedValue != DISABLE_STRING)
                        {
                            throw new ArgumentOutOfRangeException($"Cannot process boolean type with prescribe value: {prescribedValue}");
                        }

                        intProperty.Value = prescribedValue == ENABLE_STRING ? 1 : 0;
                        break;
                    case StringProperty stringProperty:
                        stringProperty.Value = prescribedUnit.StringValue.Single(stringProdRegs => stringProdRegs.Name == prodRegsPropertyName).Value;
                        break;
                    case DoubleProperty doubleProperty:
                        doubleProperty.Value = prescribedUnit.DoubleValue.Single(doubleProdRegs => doubleProdRegs.Name == prodRegsPropertyName).Value;
                        break;
                    case VectorDoubleProperty vectorDoubleProperty:
                        vectorDoubleProperty.Value = prescribedUnit.VectorDouble.Single(vectorDoubleProdRegs => vectorDoubleProdRegs.Name == prodRegsPropertyName).Value;
                        break;
                    case MatrixDoubleProperty matrixDoubleProperty:
                        matrixDoubleProperty.Value = prescribedUnit.MatrixDouble.Single(matrixDoubleProdRegs => matrixDoubleProdRegs.Name == prodRegsPropertyName).Value;
                        break;
                }
            }
        }

        // Decides whether the two sides hold the same value; true means no reset. A missing side
        // counts as equal, and a left type not listed below counts as unequal. For int, string and
        // double, a right side of another type yields a null Value and so compares unequal.
        private static bool AreSidesEqual(Sideable<PropertyBase> valueForSides)
        {
            if (valueForSides?.Left == null || valueForSides.Right == null)
            {
                return true;
            }

            switch (valueForSides.Left)
            {
                case IntProperty integerProperty:
                    return integerProperty.Value.Equals((valueForSides.Right as IntProperty)?.Value);
                case StringProperty stringProperty:
                    return stringProperty.Value.Equals((valueForSides.Right as StringProperty)?.Value);
                case DoubleProperty doubleProperty:
                    return doubleProperty.Value.Equals((valueForSides.Right as DoubleProperty)?.Value);
                case VectorDoubleProperty vectorDoubleProperty:
                    var arrayRight = (valueForSides.Right as VectorDoubleProperty)?.Value;
                    // A right side that is not a vector, or has no values, is unequal; otherwise
                    // elements are compared in order, e.g. [1, 2] against [1, 2, 3] is unequal.
                    return arrayRight != null && vectorDoubleProperty.Value.SequenceEqual(arrayRight);
                case MatrixDoubleProperty matrixDoubleProperty:
                    var doubleArray = (valueForSides.Right as MatrixDoubleProperty)?.Value;
                    // Unlike the vector case, a right side that is not a matrix or has no value
                    // counts as equal.
                    if (doubleArray == null)
                    {
                        return true;
                    }

                    // Matrices with different row counts are unequal. Otherwise the rows are
                    // compared in order.
                    if (matrixDoubleProperty.Value.Length != doubleArray.Length)
                    {
                        return false;
                    }

                    for (int i = 0; i < matrixDoubleProperty.Value.Length; i++)
                    {
                        if (!matrixDoubleProperty.Value[i].SequenceEqual(doubleArray[i]))
                        {
                            return false;
                        }
                    }

                    return true;
                default:
                    // Any other left type, such as a DictionaryProperty, counts as unequal and so
                    // gets reset.
                    return false;
            }
        }

        /// <summary>
        /// Gets the prodRegs value from the ProdRegsUnit, or if it doesn't exist creates it.
        /// </summary>
        /// <param name="prodRegsUnit">The prod regs unit containing the value.</param>
        /// <param name="propertyType">The prop type</param>
        /// <param name="propertyName">The property name</param>
        /// <param name="prodRegsValue">Out parameter holding the retrieved value.</param>
        /// <returns>If the prodRegs was created.</returns>
        private static bool GetOrCreateProdRegsValue(ProdRegsUnit prodRegsUnit, string propertyType, string propertyName, out ProdRegsValue prodRegsValue)
        {
            var isValueCreated = false;

            // Upper-casing lets "String", "string" and "STRING" all match; an unknown type throws
            // NotSupportedException.
            switch (propertyType.ToUpperInvariant())
            {
                case ProdRegsTypeString:
                    var stringProdRegses = prodRegsUnit.StringValue;
                    // A null array is handled as empty; SingleOrDefault throws if two values share
                    // the name.
                    var stringSharedEndUserSettingValue = stringProdRegses?.SingleOrDefault(sv => sv.Name == propertyName);
                    if (stringSharedEndUserSettingValue == null)
                    {
                        stringSharedEndUserSettingValue = new StringProdRegs { Name = propertyName };
                        // The array is replaced, not grown, so the new value is reachable only
                        // through the unit's property; references to the old array keep the old
                        // contents.
                        prodRegsUnit.StringValue = prodRegsUnit.StringValue == null
                                                       ? new[] { stringSharedEndUserSettingValue }
                                                       : prodRegsUnit.StringValue.Append(stringSharedEndUserSettingValue).ToArray();
                        isValueCreated = true;
                    }

                    prodRegsValue = stringSharedEndUserSettingValue;
                    break;
                case ProdRegsTypeDouble:
                    var doubleProdRegses = prodRegsUnit.DoubleValue;
                    var doubleSharedEndUserSettingValue = doubleProdRegses?.SingleOrDefault(dv => dv.Name == propertyName);
                    if (doubleSharedEndUserSettingValue == null)
                    {
                        doubleSharedEndUserSettingValue = new DoubleProdRegs { Name = propertyName };
                        prodRegsUnit.DoubleValue = prodRegsUnit.DoubleValue == null
                                                       ? new[] { doubleSharedEndUserSettingValue }
                                                       : prodRegsUnit.DoubleValue.Append(doubleSharedEndUserSettingValue).ToArray();
                        isValueCreated = true;
                    }

                    prodRegsValue = doubleSharedEndUserSettingValue;
                    break;

                case ProdRegsTypeVectorDouble:
                    var vectorDoubleProdRegses = prodRegsUnit.VectorDouble;
                    var vectorDoubleSharedEndUserSettingValue = vectorDoubleProdRegses?.SingleOrDefault(dv => dv.Name == propertyName);
                    if (vectorDoubleSharedEndUserSettingValue == null)
                    {
                        vectorDoubleSharedEndUserSettingValue = new VectorDoubleProdRegs { Name = propertyName };
                        prodRegsUnit.VectorDouble = prodRegsUnit.VectorDouble == null
                                                        ? new[] { vectorDoubleSharedEndUserSettingValue }
                                                        : prodRegsUnit.VectorDouble.Append(vectorDoubleSharedEndUserSettingValue)
                                                                      .ToArray();
                        isValueCreated = true;
                    }

                    prodRegsValue = vectorDoubleSharedEndUserSettingValue;
                    break;

                case ProdRegsTypeMatrixDouble:
                    var matrixDoubleProdRegses = prodRegsUnit.MatrixDouble;
                    var matrixDoubleSharedEndUserSettingValue = matrixDoubleProdRegses?.SingleOrDefault(dv => dv.Name == propertyName);
                    if (matrixDoubleSharedEndUserSettingValue == null)
                    {
                        matrixDoubleSharedEndUserSettingValue = new MatrixDoubleProdRegs { Name = propertyName };
                        prodRegsUnit.MatrixDouble = prodRegsUnit.MatrixDouble == null
                                                        ? new[] { matrixDoubleSharedEndUserSettingValue }
                                                        : prodRegsUnit.MatrixDouble.Append(matrixDoubleSharedEndUserSettingValue).ToArray();
                        isValueCreated = true;
                    }

                    prodRegsValue = matrixDoubleSharedEndUserSettingValue;
                    break;
                default:
                    throw new NotSupportedException("*EndUserSettings*: PropertyType: " + propertyType + " is currently not supported.");
            }

            return isValueCreated;
        }

        /// <summary>
        /// Attempts to add or update an existing ProdRegs parameter.
        /// </summary>
        /// <returns>True if an existing string value is changed.</returns>
        private bool AddOrUpdateProdRegsValue(
            ProdRegsValue prodRegsValue,
            DictionaryProperty sharedEndUserSettings,
            string sharedEndUserSettingName,
            string endUserSettingType,
            bool isAddingUnitOrProperty,
            out string newValue)
        {
            // Stays null unless a string value is written, which is how the return value tells
            // string changes apart.
            newValue = null;
            // The setting name is a '/'-path into the dictionary; if no value is found, the
            // ProdRegs value is left as it is and false is returned.
            if (sharedEndUserSettings.TryGetGlobalPropertyValue(sharedEndUserSettingName.Split(PROPERTY_SPLIT_CHAR), out var eusValue))
            {
                switch (prodRegsValue)
                {
                    case StringProdRegs stringProdRegs:
                        // An intBool setting is an int turned into Enable for 1 and Disable for
                        // any other number; other string settings are read from their inner
                        // StringProperty.
                        var value = endUserSettingType.Equals("intBool", StringComparison.InvariantCultureIgnoreCase)
                                                ? GetAsStringValue(InnerValue<IntProperty>(eusValue))
                                                : InnerValue<StringProperty>(eusValue).Value;

                        // Normalizes casing, so a setting of "ENABLE" or "enable" is stored as
                        // Enable and compares equal to an existing Enable.
                        switch (value.ToUpperInvariant())
                        {
                            case "ENABLE":
                                value = "Enable";
                                break;
                            case "DISABLE":
                                value = "Disable";
                                break;
                        }

                        // Ordinal compare after the case fix: an existing Disable and a new Enable
                        // differ, so newValue becomes Enable.
                        if (isAddingUnitOrProperty || !value.Equals(stringProdRegs.Value, StringComparison.Ordinal))
                        {
                            newValue = stringProdRegs.Value = value;
                        }

                        break;

                    case DoubleProdRegs doubleProdRegs:
                        var doubleValue = InnerValue<DoubleProperty>(eusValue).Value;

                        // The adding flag is checked first, so a freshly created entry is written
                        // without being compared.
                        if (isAddingUnitOrProperty || !doubleProdRegs.Value.Equals(doubleValue))
                        {
                            // Numeric writes leave newValue null, so they never report a change.
                            doubleProdRegs.Value = doubleValue;
                        }

                        break;
                    case VectorDoubleProdRegs vectorDoubleProdRegs:
                        var vectorValue = InnerValue<VectorDoubleProperty>(eusValue).Value;
                        if (isAddingUnitOrProperty || !vectorValue.SequenceEqual(vectorDoubleProdRegs.Value))
                        {
                            vectorDoubleProdRegs.Value = vectorValue;
                        }

                        break;
                    case MatrixDoubleProdRegs matrixDoubleProdRegs:
                        var matrixValue = InnerValue<MatrixDoubleProperty>(eusValue).Value;
                        if (isAddingUnitOrProperty || !matrixDoubleProdRegs.Value.SequenceEqual(matrixValue))
                        {
                            matrixDoubleProdRegs.Value = matrixValue;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException($"Unknown ProdRegs type: {prodRegsValue.GetType()}");
                }

                // Added values return false even though newValue was set; only a changed string
                // that already existed returns true.
                return newValue != null && !isAddingUnitOrProperty;
            }

            return false;
        }

        // Null in, null out; only the exact value 1 means enabled, e.g. 0 or 2 give Disable.
        private static string GetAsStringValue(IntProperty eusValue)
        {
            if (eusValue == null)
            {
                return null;
            }

            return eusValue.Value != 1 ? DISABLE_STRING : ENABLE_STRING;
        }

        // Unwraps a setting to type T: a dictionary gives its "value" entry, and anything else
        // goes through Convert.ChangeType, which returns an object that already is exactly T
        // unchanged. A dictionary without a matching entry falls through to the ArgumentException.
        private static T InnerValue<T>(PropertyBase property) where T : PropertyBase
        {
            switch (property)
            {
                case DictionaryProperty dictionaryProperty:
                    if (dictionaryProperty.TryGetValue("value", out T innerValue))
                    {
                        return innerValue;
                    }

                    break;
                default:
                    return (T)Convert.ChangeType(property, typeof(T));
            }

            throw new ArgumentException("Dictionary must contain an item named 'value' for property", nameof(property));
        }

        // Non-generic form used for comparison and reset: a dictionary gives its "value" entry,
        // and anything else, null included, is returned as it is, so a null reaches AreSidesEqual
        // and counts as equal.
        private static PropertyBase InnerValue(PropertyBase property)
        {
            switch (property)
            {
                case DictionaryProperty dictionaryProperty:
                    return dictionaryProperty[VALUE_NAME];
                default:
                    return property;
            }
        }
    }
}
