/*
 * Turns business-logic instrument selections and product settings into the hardware abstraction
 * layer's data types. ConvertToHiidData builds a version-dependent set of HIID properties.
 * CreateDeviceProdRegs converts general and per-program units into ProdRegs, leaving out units
 * that HalConfig reports as shared end-user setting units. CreateEndUserSettings writes values
 * from general units into an end-user settings tree, creating missing entries under the "global"
 * scope. Every property conversion asks HalConfig for the target PropertyType first, then
 * dispatches on the runtime type of the source value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    #pragma warning disable 436

    /// <summary>
    /// Exported with IsSingleton false, so each import through the composition container gets its
    /// own transformer instance.
    /// </summary>
    [Export(typeof(ForwardTransformer), IsSingleton = false)]
    internal class ForwardTransformer : TransformerBase
    {

        /// <summary>
        /// The logger is optional and defaults to null; both arguments go straight to
        /// TransformerBase, which provides the HalConfig used throughout this class.
        /// </summary>
        [ImportingConstructor]
        public ForwardTransformer(HardwareAbstractionModelFacade halConfig
                                , [Instance(IsOptional = true)] ILogging<ForwardTransformer> logging = null)
            : base(halConfig, logging)
        {
        }

        /// <summary>
        /// Properties are added in a fixed base set, then gated by hiidInterfaceVersion. For
        /// example, version 4.2 skips the companion serial number and gain reduction (not below
        /// 3.1), adds both companion ids (at least 1.11) and the resolving key (at least 4.0), adds
        /// the style name only if it is non-empty, and leaves out bluetooth_side (below 4.3).
        /// </summary>
        public HiidData ConvertToHiidData(InstrumentSelectionData selection, StrictSide side, Version hiidInterfaceVersion)
        {
            var hiidData = new HiidData
            {
                Properties = new Dictionary<string, PropertyBase>()
            };

            // The side is stored by its enum name, while bluetooth_side further down stores it as
            // a number.
            BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.ApplicationStagingInfo.FittedSide", side.ToString());
            // A null PIN code is written as an empty string, so the property is always present.
            BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.ApplicationStagingInfo.FittingPassword", selection.PinCode ?? String.Empty);
            BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.ApplicationStagingInfo.FittingPasswordExpiryDate", selection.PinExpiryDate);
            BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.Wireless.gap_device_name", CreateGapDeviceName(selection.GapDeviceName));
            // The minimum application version is always written as 0.0.0 and does not depend on
            // the selection.
            BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion", new Version(0, 0, 0));

            // System.Version comparison counts an unset build as lower than a set one, so 3.1.0 is
            // not less than 3.1 and these two properties are left out for it.
            if (hiidInterfaceVersion < new Version(3, 1))
            {
                BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.SerialNumbers.companion_serial_number", selection.CompanionSerialNumber ?? String.Empty);
                BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.EIMProductModelKey.GainReduction", selection.GainReduction);
            }

            if (hiidInterfaceVersion >= new Version(1, 11))
            {
                BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.SerialNumbers.this_device_companion_id", selection.ThisCompanionId ?? String.Empty);
                BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.SerialNumbers.other_device_companion_id", selection.OtherCompanionId ?? String.Empty);
            }

            if (hiidInterfaceVersion >= new Version(4, 0))
            {
                // Each byte of the key is widened to Int32. A null key becomes an empty array, so
                // the property is still written.
                BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.Wireless.set_identity_resolving_key", selection.SetIdentityResolvingKey?.Select(byteValue => (Int32)byteValue).ToArray() ?? Array.Empty<int>());
            }

            if (hiidInterfaceVersion >= new Version(4, 2) && !String.IsNullOrEmpty(selection.BrandedInstrumentStyleName))
            {
                BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.Wireless.style_name_string", selection.BrandedInstrumentStyleName);
            }

            if (hiidInterfaceVersion >= new Version(4, 3))
            {
                // This throws for any side other than Left or Right, which aborts the whole
                // conversion for interface versions from 4.3 on.
                BusinessLogicDataConverter.AddProperty(hiidData.Properties, "HIID.Wireless.bluetooth_side", SideToBluetoothSide(side));
            }

            // The version is set last, on the same object whose properties were filled according
            // to it.
            hiidData.Version = hiidInterfaceVersion;

            return hiidData;
        }

        /// <summary>
        /// A null name becomes an empty string. The result is whatever Validate returns for a
        /// PropertyType limited to 22 bytes.
        /// </summary>
        private String CreateGapDeviceName(String blGapDeviceName)
        {
            var gapValue = blGapDeviceName ?? String.Empty;

            var gapDeviceNameProperty = new PropertyType { MaxBytes = 22 };
            
            this.Log().Warn("Convert: RemoteSelection are not converted yet");

            return gapDeviceNameProperty.Validate(gapValue);
        }

        /// <summary>
        /// The ProdRegs version comes from HalConfig's property map for the selection's instrument
        /// key. Units and Programs are always set to lists, so they are empty rather than null when
        /// blProdRegs or its parts are null.
        /// </summary>
        public ProdRegs CreateDeviceProdRegs(InstrumentSelectionData blSelection, HIProdRegs blProdRegs)
        {
            var hipcKey = blSelection.InstrumentKey;

            var halProdRegs = new ProdRegs();
            halProdRegs.Version = HalConfig.GetPropertyMapVersion(hipcKey);

            var halUnits = new List<Unit>();
            halProdRegs.Units = halUnits;
            // General units are converted with a null program template. AddRange runs the lazy
            // iterator right away, so skipped or invalid units are logged here.
            halUnits.AddRange(Convert(hipcKey, blProdRegs?.GeneralUnits));

            var halPrograms = new List<HalDataTypes.Program>();
            halProdRegs.Programs = halPrograms;
            if (blProdRegs?.ProgramUnits != null) //can be null if user did not set program units in PhoenixConfig
            {
                foreach (var blProgram in blProdRegs.ProgramUnits)
                {
                    // Each program is looked up in the selection by its ProgramId, so a program id
                    // that the selection does not hold fails inside Convert.
                    var halProgram = Convert(blSelection, blProgram);
                    halPrograms.Add(halProgram);
                }
            }

            return halProdRegs;
        }

        /// <summary>
        /// Returns null when HalConfig reports no shared end-user settings for the configuration.
        /// Otherwise each shared setting copies one value from the matching general unit into the
        /// tree. Settings whose unit, value or tree entry cannot be found are logged and skipped,
        /// and a null currentEndUserSettings starts from an empty "global" scope.
        /// </summary>
        public DictionaryProperty CreateEndUserSettings(HipcConfiguration hipcConfiguration, DictionaryProperty currentEndUserSettings, ProdRegsUnit[]? generalUnits)
        {
            var endUserSettings = HalConfig.GetSharedEndUserSettings(hipcConfiguration);

            if (endUserSettings == null || !endUserSettings.Any())
            {
                return null;
            }

            if (currentEndUserSettings is null)
            {
                currentEndUserSettings = new DictionaryProperty("EndUserSettings",
                    new List<EusEntry>{ new("global", new DictionaryProperty("global", new List<EusEntry>()))
                });
            }

            foreach (var endUserSetting in endUserSettings)
            {
                // SingleOrDefault throws if two general units share the name, and a null
                // generalUnits array leads to the not-found branch.
                var generalUnit = generalUnits?.SingleOrDefault(generalUnit => generalUnit.Name == endUserSetting.ProdRegsUnitName);
                if (generalUnit is null)
                {
                    this.Log().Error($"*EndUserSettings*: ProdRegsUnit with name {endUserSetting.ProdRegsUnitName} was not found!");
                    continue;
                }
                
                // Throws NotSupportedException for an unknown ProdRegs property type. That
                // exception is not caught here, so the whole call fails instead of skipping the
                // setting.
                object valueToWrite = GetValueToWrite(endUserSetting, generalUnit);
                if (valueToWrite is null)
                {
                    this.Log().Error($"*EndUserSettings*: ProdRegsUnit with name {endUserSetting.ProdRegsUnitName} and Property name {endUserSetting.ProdRegsPropertyName} was not found!");
                    continue;
                }

                // When the setting is missing from the tree, this inserts it with a default value
                // and still returns true. The later write then fills in the new entry.
                var currentEndUserSetting = TryGetGlobalPropertyValue(currentEndUserSettings, endUserSetting.EndUserSettingName, endUserSetting.EndUserSettingType, out PropertyBase currentResult);
                if (!currentEndUserSetting)
                {
                    this.Log().Error($"*EndUserSettings*: EndUserSetting with name {endUserSetting.EndUserSettingName} was not found!");
                    continue;
                }

                var scopeProperty = currentResult as DictionaryProperty;
                // A top-level setting comes back as a dictionary holding "value" and "scope"
                // entries, so the value is taken from its "value" entry. A nested setting comes
                // back as the leaf property itself.
                var valueByScope = scopeProperty is not null ? scopeProperty["value"] : currentResult;               

                switch (valueByScope)
                {
                    case IntProperty intProperty:
                        if (endUserSetting.EndUserSettingType.Equals("IntBool", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // IntBool maps only the exact string "Enable" to 1. Any other value,
                            // including "enable" or a non-string, gives 0.
                            intProperty.Value = (valueToWrite as string == "Enable") ? 1 : 0;
                        }
                        else
                        {
                            // The boxed value must be a double, since it comes from a DOUBLE unit
                            // property. The cast truncates toward zero, so 2.7 becomes 2.
                            intProperty.Value = (int)(double)valueToWrite;
                        }
                        break;
                    case StringProperty stringProperty:
                        var valueToWriteAsString = valueToWrite as string;                        
                        var upperCaseString = valueToWriteAsString?.ToUpperInvariant();
                        // Only "enable" and "disable" in any casing are normalised to lower case.
                        // For example, "ENABLE" becomes "enable", while "On" is kept as given.
                        if (upperCaseString == "ENABLE" || upperCaseString == "DISABLE")
                        {
                            valueToWriteAsString = valueToWriteAsString.ToLowerInvariant();
                        }
                        stringProperty.Value = valueToWriteAsString;                        
                        break;
                    case DoubleProperty doubleProperty:
                        doubleProperty.Value = (double)valueToWrite;
                        break;
                    case VectorDoubleProperty vectorDoubleProperty:
                        vectorDoubleProperty.Value = (double[])valueToWrite;
                        break;
                    case MatrixDoubleProperty matrixDoubleProperty:
                        matrixDoubleProperty.Value = (double[][])valueToWrite;
                        break;
                }
            }

            // The result wraps the same entry list as currentEndUserSettings, so entries inserted
            // during this call are in both.
            return new DictionaryProperty("EndUserSettings", currentEndUserSettings.Value);
        }

        #pragma warning disable CA1822 // Mark members as static

        /// <summary>
        /// Requires the tree to hold a "global" entry that is itself a DictionaryProperty.
        /// Otherwise it throws ArgumentOutOfRangeException.
        /// </summary>
        private static DictionaryProperty GetGlobalScopeDictionary(DictionaryProperty dictionary)
        {
            if (!dictionary.TryGetValue<DictionaryProperty>("global", out var globalProperty))
            {
                throw new ArgumentOutOfRangeException(nameof(dictionary), "The scope for settings must have global scope as DictionaryProperty.");
            }

            return globalProperty;
        }

        /// <summary>
        /// settingPath is split on '/'. An existing global value is returned as is. Otherwise the
        /// path is created under the global scope with a default value of settingType, and the
        /// method returns true with the new node.
        /// </summary>
        private bool TryGetGlobalPropertyValue(DictionaryProperty dictionary, string settingPath, string settingType, out PropertyBase result)
        {
            var keys = settingPath.Split('/');
            if (dictionary.TryGetGlobalPropertyValue(keys, out var globalValue))
            {
                result = globalValue;
                return true;
            }

            // If there is no value, the setting should be inserted. The value is inserted if there is no (global) value available.
            var globalParameters = GetGlobalScopeDictionary(dictionary);
            // For a path of one segment, such as "Volume", the default value is named "value". For
            // a longer path, such as "Tone/value/Bass", the leaf takes the last segment's name,
            // "Bass".
            var settingNameOfParent = keys[^1];
            var isSubSetting = keys.Length > 1;
            var settingNameOfValue = isSubSetting ? settingNameOfParent : "value";
            var settingValue = CreateDefaultValueProperty(settingType, settingNameOfValue);

            var parentSetting = keys[0];
            var currentEndUserSetting = globalParameters;
            DictionaryProperty parameters = null;

            if (isSubSetting)
            {
                // Tracing "Tone/value/Bass": "Tone" is found or created and remembered as
                // parameters. At "value", a "scope" of "global" is added to Tone if it lacks one,
                // then the "value" child is found or created. At "Bass", the default leaf is added
                // and the loop stops.
                foreach (var settingName in keys)
                {
                    if (currentEndUserSetting is null)
                    {
                        result = null;
                        this.Log().Error("End user setting element is missing!");
                        return false;
                    }

                    if (settingName == settingNameOfParent)
                    {
                        // The leaf is appended without checking for an existing entry of the same
                        // name. This runs only because the lookup above found no value.
                        currentEndUserSetting.Value.Add(new(settingNameOfParent, settingValue));
                        break;
                    }

                    if (settingName == "value" &&
                        !currentEndUserSetting.TryGetValue<StringProperty>("scope", out _))
                    {
                        currentEndUserSetting.Value.Add(new("scope", new StringProperty("scope", "global")));
                    }

                    if (currentEndUserSetting.TryGetValue<DictionaryProperty>(settingName, out var existingChild))
                    {
                        currentEndUserSetting = existingChild;       
                    }  
                    else
                    {
                        var newChild = new DictionaryProperty(settingName, new List<EusEntry>());
                        currentEndUserSetting.Value.Add(new(settingName, newChild));
                        currentEndUserSetting = newChild;
                    }

                    // The first segment's dictionary is kept so that it can be stored back into
                    // the global scope after the walk.
                    if (settingName == parentSetting)
                    {
                        parameters = currentEndUserSetting;
                    }
                }
            }
            
            // A single-segment setting gets a fresh dictionary holding the default "value" and a
            // "global" scope. For a nested setting, the first segment's dictionary is reused.
            var valueOfRoot = isSubSetting ? parameters : new DictionaryProperty(parentSetting, new List<EusEntry> { new EusEntry("value", settingValue), new EusEntry("scope", new StringProperty("scope", "global")) });
            // Assigning through the indexer stores the root under its name in the global scope,
            // including a root that the walk above already added.
            globalParameters[parentSetting] = valueOfRoot;
            result = isSubSetting ? settingValue : valueOfRoot;
            return true;
        }
    
        /// <summary>
        /// Matching ignores case, so "intbool" and "IntBool" both give an IntProperty of 0. The
        /// vector and matrix defaults hold null arrays. An unknown type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static PropertyBase? CreateDefaultValueProperty(string settingType, string settingName) => settingType.ToUpperInvariant() switch
             {
                "INT" => new IntProperty(settingName, default(int)),
                "INTBOOL" => new IntProperty(settingName, default(int)),
                "STRING" => new StringProperty(settingName, string.Empty),
                "DOUBLE" => new DoubleProperty(settingName, default(double)),
                "VECTORDOUBLE" => new VectorDoubleProperty(settingName, null),
                "MATRIXDOUBLE" => new MatrixDoubleProperty(settingName, null),
                _ => throw new ArgumentOutOfRangeException(nameof(settingType), "Unknown type for creating device data."),
             };

        /// <summary>
        /// Unlike the default-value factory, this switch matches upper-case type names exactly. A
        /// matching property with a duplicate name makes SingleOrDefault throw, and a missing name
        /// yields null. The matrix case searches all of the unit's ProdRegs values for the
        /// MatrixDoubleProdRegs type.
        /// </summary>
        private static object? GetValueToWrite(EndUserSetting endUserSetting, ProdRegsUnit unit) => endUserSetting.ProdRegsPropertyType switch 
            {
                "STRING" => unit.StringValue.SingleOrDefault(stringValue => stringValue.Name == endUserSetting.ProdRegsPropertyName)?.Value,
                "DOUBLE" => unit.DoubleValue.SingleOrDefault(doubleValue => doubleValue.Name == endUserSetting.ProdRegsPropertyName)?.Value,
                "VECTORDOUBLE" => unit.VectorDouble.SingleOrDefault(vectorDouble => vectorDouble.Name == endUserSetting.ProdRegsPropertyName)?.Value,
                "MATRIXDOUBLE" => unit.ProdRegs().OfType<MatrixDoubleProdRegs>().SingleOrDefault(matrixDouble => matrixDouble.Name == endUserSetting.ProdRegsPropertyName)?.Value,
                _ => throw new NotSupportedException($"*EndUserSettings*: Property type {endUserSetting.ProdRegsPropertyType} not supported"),
            };
        
        internal PropertyBase Convert(HipcConfiguration hiKey, String unitName, ProdRegsValue baseProdReg)
        {
            // The target type is looked up by configuration, unit name and property name before
            // dispatch, so every overload below gets the HAL type it must produce.
            var halPropertyType = HalConfig.GetPropertyType(hiKey, unitName, baseProdReg.Name);

            switch (baseProdReg)
            {
                case DoubleProdRegs doubleProdRegs:
                    return CreateProperty(doubleProdRegs, halPropertyType);
                case VectorDoubleProdRegs vectorProdRegs:
                    return CreateProperty(vectorProdRegs, halPropertyType);
                case MatrixDoubleProdRegs matrixProdRegs:
                    return CreateProperty(matrixProdRegs, halPropertyType);
                case StringProdRegs stringProdRegs:
                    return CreateProperty(stringProdRegs, halPropertyType);
            }

            // Reached only for a value of none of the four handled types. It is logged before the
            // exception is thrown.
            this.Log().Error("Unexpected type of the baseProdReg:{0}", baseProdReg.GetType());

            throw new ArgumentOutOfRangeException("baseProdReg", "Unexpected type");
        }

        /// <summary>
        /// This is an iterator, so nothing runs until it is enumerated. A null unit sequence gives
        /// no units. programTemplate is null for general units and the program's template for
        /// program units, and HalConfig judges each unit's validity against it.
        /// </summary>
        private IEnumerable<Unit> Convert(HipcConfiguration hiKey, IEnumerable<ProdRegsUnit>? units, String programTemplate  = null)
        {
            if (units == null)
            {
                yield break;
            }

            foreach (var unit in units)
            {
                //Check if this unit is shared via enduser settings
                if (HalConfig.IsSharedEndUserSettingUnit(hiKey, unit.Name))
                {
                    // Shared end-user setting units are left out of the converted units.
                    // CreateEndUserSettings writes values taken from general units by name
                    // instead.
                    continue;
                }
              
                //Check if this unit is valid in program 
                if (!HalConfig.IsUnitValid(hiKey, programTemplate, unit.Name))
                {
                    this.Log().Error("Invalid unit {0} in {1}", unit.Name, programTemplate);
                    continue;
                }

                // The properties are converted eagerly with ToArray, so a conversion exception
                // surfaces when this unit is yielded.
                var halUnit = new Unit(unit.Name)
                {
                    Properties = unit.ProdRegs().Select(e => Convert(hiKey, unit.Name, e)).ToArray()
                };

                yield return halUnit;
            }
        }

        private Program Convert(InstrumentSelectionData selectionData, ProgramProdRegs blProgram)
        {
            //get program
            var blProgramSetup = selectionData.Programs[blProgram.ProgramId];

            //only TVBOX needs empty programsetup (always program #7) because it is always there
            var programTemplate = blProgramSetup != null ? blProgramSetup.ProgramTemplate : string.Empty;
            // The units are converted with the same template that is stored on the program, and an
            // empty template stands for a missing program setup.
            return new Program
            {
                ProgramTemplate = programTemplate,
                ProgramSlot = ToHalProgramId(blProgram.ProgramId),
                Units = Convert(selectionData.InstrumentKey, blProgram.ProgramUnits,programTemplate).ToArray()
            };
        }

        /// <summary>
        /// Parses the text form according to the HAL target type. For example, "12" becomes an
        /// IntProperty of 12 after ValidateInt, and an empty or null value becomes 0 or 0.0. Text
        /// that does not parse throws FormatException, since the parse uses the invariant culture.
        /// </summary>
        private PropertyBase CreateProperty(StringProdRegs prodReg, PropertyType halPropertyType)
        {
            if (halPropertyType.ValueType == typeof(IntProperty))
            {
                return new IntProperty(prodReg.Name, halPropertyType.ValidateInt(String.IsNullOrEmpty(prodReg.Value) ? 0 : int.Parse(prodReg.Value, CultureInfo.InvariantCulture)));
            }

            if (halPropertyType.ValueType == typeof(DoubleProperty))
            {
                return new DoubleProperty(prodReg.Name, halPropertyType.Validate(String.IsNullOrEmpty(prodReg.Value) ? 0d : double.Parse(prodReg.Value, CultureInfo.InvariantCulture)));
            }

            if (halPropertyType.ValueType == typeof(StringProperty))
            {
                // A null string stays null and does not go through Validate.
                return new StringProperty(prodReg.Name, prodReg.Value == null ? null : halPropertyType.Validate(prodReg.Value));
            }

            if (halPropertyType.ValueType == typeof(BooleanProperty))
            {
                // Empty text is false. Otherwise Boolean.Parse accepts "true" or "false" in any
                // casing and throws for anything else.
                return new BooleanProperty(prodReg.Name, !String.IsNullOrEmpty(prodReg.Value) && Boolean.Parse(prodReg.Value));
            }

            this.Log().Error("Unsupported conversion:{0}->{1}", prodReg.GetType(), halPropertyType);

            throw new ArgumentOutOfRangeException("halPropertyType", "Unexpected type");
        }

        /// <summary>
        /// A matrix becomes an int or double matrix after validation, or a spectrum that needs
        /// exactly two rows of equal length.
        /// </summary>
        private PropertyBase CreateProperty(MatrixDoubleProdRegs prodReg, PropertyType halPropertyType)
        {
            if (halPropertyType.ValueType == typeof(MatrixIntProperty))
            {
                return new MatrixIntProperty(prodReg.Name, halPropertyType.ValidateInt(prodReg.Value));

            }

            if (halPropertyType.ValueType == typeof(MatrixDoubleProperty))
            {
                return new MatrixDoubleProperty(prodReg.Name, halPropertyType.Validate(prodReg.Value));
            }

            if (halPropertyType.ValueType == typeof(SpectrumProperty))
            {
                if (prodReg.Value.Length != 2)
                {
                    this.Log().Error("Wrong dimensions while converting :{0}->{1}", prodReg.GetType(), halPropertyType);
                    throw new ArgumentOutOfRangeException("prodReg", "Wrong dimensions");
                }

                // Row 0 holds the frequencies and row 1 the values. For example, [[250, 500], [10,
                // 12]] gives frequencies {250, 500} and values {10, 12}.
                var frequencies = prodReg.Value[0];
                var values = prodReg.Value[1];

                if (frequencies.Length != values.Length)
                {
                    this.Log().Error("Wrong dimensions while converting :{0}->{1}", prodReg.GetType(), halPropertyType);
                    throw new ArgumentOutOfRangeException("prodReg", "Wrong dimensions");
                }

                // Both rows are cloned, so later changes to the ProdRegs arrays do not reach the
                // spectrum.
                return new SpectrumProperty(prodReg.Name, new Spectrum { Frequencies = frequencies.Clone() as double[], Values = values.Clone() as double[] });
            }

            this.Log().Error("Unsupported conversion:{0}->{1}", prodReg.GetType(), halPropertyType);

            throw new ArgumentOutOfRangeException("halPropertyType", "Unexpected type");
        }

        /// <summary>
        /// A vector becomes either an int vector or a double vector, each passed through the
        /// PropertyType's validation.
        /// </summary>
        private PropertyBase CreateProperty(VectorDoubleProdRegs prodReg, PropertyType halPropertyType)
        {
            if (halPropertyType.ValueType == typeof(VectorIntProperty))
            {
                return new VectorIntProperty(prodReg.Name, halPropertyType.ValidateInt(prodReg.Value));

            }

            if (halPropertyType.ValueType == typeof(VectorDoubleProperty))
            {
                return new VectorDoubleProperty(prodReg.Name, halPropertyType.Validate(prodReg.Value));
            }

            this.Log().Error("Unsupported conversion:{0}->{1}", prodReg.GetType(), halPropertyType);

            throw new ArgumentOutOfRangeException("halPropertyType", "Unexpected type");
        }

        /// <summary>
        /// A single double can become an int, a double, an invariant-culture string or a boolean,
        /// depending on the HAL type.
        /// </summary>
        private PropertyBase CreateProperty(DoubleProdRegs prodReg, PropertyType halPropertyType)
        {
            if (halPropertyType.ValueType == typeof(IntProperty))
            {
                return new IntProperty(prodReg.Name, halPropertyType.ValidateInt(prodReg.Value));
            }

            if (halPropertyType.ValueType == typeof(DoubleProperty))
            {
                return new DoubleProperty(prodReg.Name, halPropertyType.Validate(prodReg.Value));
            }

            if (halPropertyType.ValueType == typeof(StringProperty))
            {
                // The invariant culture keeps '.' as the decimal separator, so 1.5 is written as
                // "1.5" on any machine locale.
                return new StringProperty(prodReg.Name, prodReg.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (halPropertyType.ValueType == typeof(BooleanProperty))
            {
                // The cast truncates before the comparison, so 0.5 gives false and 1.0 gives true.
                return new BooleanProperty(prodReg.Name, ((int)prodReg.Value) != 0);
            }

            this.Log().Error("Unsupported conversion:{0}->{1}", prodReg.GetType(), halPropertyType);

            throw new ArgumentOutOfRangeException("halPropertyType", "Unexpected type");
        }

        /// <summary>
        /// TVBox gets a fixed slot name. Every other id uses the name returned by ToProgramName.
        /// </summary>
        private static String ToHalProgramId(ProgramId programId)
        {
            if (programId == ProgramId.TVBox)
            {
                return "TVBox1"; //HAL uses TVBox1
            }

            return programId.ToProgramName();
        }

        /// <summary>
        /// Only Left and Right are mapped. Any other StrictSide value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static Int32 SideToBluetoothSide(StrictSide side)
        {
            switch (side)
            {
                case StrictSide.Left:
                    return 0; //The value is set to 0 if StrictSide == LEFT
                case StrictSide.Right:
                    return 1; //The value is set to 1 if StrictSide == RIGHT
                default:
                    throw new ArgumentOutOfRangeException("side", "Unexpected value");
            }
        }
       #pragma warning restore
    #pragma warning restore
    }
}
