/*
 * Converts device data read from the hardware abstraction layer back into an instrument selection
 * message and into prodregs units for delivery. CreateSelection starts from a copy of the client's
 * selection and overlays values read from HIID property keys. It also adds program setups built
 * from the prodregs programs and five acoustic options derived from the copied HIPC key.
 * CreateInstrumentSpecificProdregs sends each general unit and each program's units through
 * Convert. Convert sends every property to CreateProdRegs, which picks a typed overload by the
 * property's runtime type and the target type HalConfig reports. Empty collections become null
 * rather than empty arrays, and unsupported type pairs or unknown program slots are logged and
 * thrown as ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    /// <summary>
    /// Transform HalData to InstrumentSelectionData
    /// </summary>
    [Export(typeof(BackwardTransformer), IsSingleton = false)]
    internal class BackwardTransformer : TransformerBase
    {
        /// <summary>
        /// The logger is optional and defaults to null; both arguments are handed unchanged to
        /// TransformerBase.
        /// </summary>
        [ImportingConstructor]
        public BackwardTransformer(HardwareAbstractionModelFacade halConfig,
            [Instance(IsOptional = true)] ILogging<BackwardTransformer> logging = null)
            : base(halConfig, logging)
        {
        }

        /// <summary>
        /// Build instrument selection message from HipcConfiguration
        /// </summary>
        /// <param name="originalSelection">Original WebSelection message received from the client, this will always be provided and can be enriched by adding specified companion subject or size...</param>
        /// <param name="halDeviceData">Data live on HAL</param>
        public InstrumentSelectionData CreateSelection(InstrumentSelectionData originalSelection, DeviceData halDeviceData)
        {
            // The keys read with the indexer below are required: a missing key throws
            // KeyNotFoundException, and a property of another type fails the cast with
            // InvalidCastException.
            IDictionary<string, PropertyBase> properties = halDeviceData.HiidSelection.Properties;

            // Fields not overwritten below keep the values from the original selection.
            InstrumentSelectionData selection = originalSelection.Copy();

            // SetAcousticOptions at the end of the method acts on this copied key rather than on
            // halDeviceData.HipcConfiguration.
            selection.InstrumentKey = halDeviceData.HipcConfiguration.Copy();
            selection.PinCode = ((StringProperty)properties["HIID.ApplicationStagingInfo.FittingPassword"]).Value;
            selection.PinExpiryDate = ((DateTimeProperty)properties["HIID.ApplicationStagingInfo.FittingPasswordExpiryDate"]).Value;
            selection.Programs = CreateProgramConfiguration(halDeviceData);

            selection.GapDeviceName = ((StringProperty)properties["HIID.Wireless.gap_device_name"]).Value;
            // A null or empty device name gives a length of 0 instead of a NullReferenceException.
            selection.GapDeviceNameLength = !string.IsNullOrEmpty(selection.GapDeviceName)
                ? selection.GapDeviceName.Length
                : 0;

            // GainReduction is optional: when the key is absent, the copy keeps the value from the
            // original selection.
            if (properties.TryGetValue("HIID.EIMProductModelKey.GainReduction", out var gainReductionProperty))
            {
                selection.GainReduction = ((IntProperty)gainReductionProperty).Value;
            }

            // Unlike GainReduction, the three companion fields fall back to an empty string when
            // their key is absent, so any value from the original selection is cleared.
            selection.CompanionSerialNumber = properties.TryGetValue("HIID.SerialNumbers.companion_serial_number", out var value)
                ? ((StringProperty)value).Value
                : string.Empty;

            selection.ThisCompanionId = properties.TryGetValue("HIID.SerialNumbers.this_device_companion_id", out var value2)
                ? ((StringProperty)value2).Value
                : string.Empty;

            selection.OtherCompanionId = properties.TryGetValue("HIID.SerialNumbers.other_device_companion_id", out var value3)
                ? ((StringProperty)value3).Value
                : string.Empty;

            // The style name is only overwritten by a non-null, non-empty string property; a
            // missing key, another property type or an empty value leaves the original's name in
            // place.
            if (properties.TryGetValue("HIID.Wireless.style_name_string", out var value4) &&
                value4 is StringProperty { Value: not (null or "") } stringProperty)
            {
                selection.BrandedInstrumentStyleName = stringProperty.Value;
            }

            // Convert throws ArgumentException if any acoustic part of the key is in
            // Constants.NonAcousticsValues, which aborts the whole CreateSelection call.
            selection.InstrumentKey.SetAcousticOptions(Convert(selection.InstrumentKey));

            return selection;
        }

        /// <summary>
        /// Create ProdRegsForDelivery including GeneralUnits and ProgramUnits
        /// </summary>
        public HIProdRegs CreateInstrumentSpecificProdregs(DeviceData deviceData)
        {
            var instrumentRegs = new HIProdRegs();

            var hiidProdRegs = deviceData.ProdRegs;

            // The method group binds to the private Convert(Unit) overload, turning each HAL unit
            // into a ProdRegsUnit.
            instrumentRegs.GeneralUnits = hiidProdRegs.Units.Select(Convert).ToArray();
            if (!instrumentRegs.GeneralUnits.Any())
            {
                // An empty list is sent as null, not as an empty array; for example, a device with
                // no general units yields GeneralUnits == null.
                instrumentRegs.GeneralUnits = null;
            }

            var programUnitsList = new List<ProgramProdRegs>();
            foreach (var program in hiidProdRegs.Programs)
            {
                // ToProgramId throws for a slot name it cannot map, so one unknown program stops
                // the whole conversion.
                var unit = new ProgramProdRegs
                {
                    ProgramId = ToProgramId(program.ProgramSlot),
                    ProgramUnits = program.Units.Select(Convert).ToArray()
                };

                if (!unit.ProgramUnits.Any())
                {
                    unit.ProgramUnits = null;
                }

                programUnitsList.Add(unit);
            }

            // With no programs, ProgramUnits is left as the new HIProdRegs instance set it,
            // instead of being given an empty array.
            if (programUnitsList.Any())
            {
                instrumentRegs.ProgramUnits = programUnitsList.ToArray();
            }

            return instrumentRegs;
        }

        /// <summary>
        /// Only these program ids get a label; the value is the property name looked up inside the
        /// "ProgramLabels" unit.
        /// </summary>
        private static readonly Dictionary<ProgramId, string> ProgramIdToHalProgramName = new()
        {
            { ProgramId.P1, "LabelP1" },
            { ProgramId.P2, "LabelP2" },
            { ProgramId.P3, "LabelP3" },
            { ProgramId.P4, "LabelP4" },
            { ProgramId.RemoteMic, "LabelRemoteMic" },
            { ProgramId.Tv, "LabelTv" }
        };

        private ProgramConfiguration CreateProgramConfiguration(DeviceData halDeviceData)
        {
            var programs = new List<ProgramSetup>();
            foreach (var program in halDeviceData.ProdRegs.Programs)
            {
                // Programs are kept in the order the device reports them, one setup per prodregs
                // program.
                var setup = new ProgramSetup
                {
                    ProgramId = ToProgramId(program.ProgramSlot),
                    ProgramTemplate = program.ProgramTemplate
                };

                // Programs without an entry in the map keep ProgramLabel unset.
                if (ProgramIdToHalProgramName.ContainsKey(setup.ProgramId))
                {
                    // For P2, this finds the first unit named "ProgramLabels" and, in it, the
                    // first property named "LabelP2". A missing unit makes the ?. chain null, so
                    // the pattern fails and the label stays unset, as it does for a missing or
                    // non-string property.
                    if (halDeviceData.ProdRegs.Units
                        .FirstOrDefault(u => u.Name.Equals("ProgramLabels"))?
                        .Properties
                        .FirstOrDefault(e => e.Name.Equals(ProgramIdToHalProgramName[setup.ProgramId]))
                        is StringProperty stringProperty)
                    {
                        setup.ProgramLabel = stringProperty.Value;
                    }
                }

                programs.Add(setup);
            }

            var result = new ProgramConfiguration
            {
                ProgramSetups = programs.ToArray()
            };

            return result;
        }

        /// <summary>
        /// Always returns five options in the order Hook, Tubing, Earpiece, Vent, AttachmentMethod.
        /// Each empty or null part is replaced by its "None" value; for example, Hook() returning
        /// "" gives "HIPC.Hook.None".
        /// </summary>
        private static AcousticOption[] Convert(HipcConfiguration initialKey)
        {
            var hook = initialKey.Hook();
            var tubing = initialKey.Tubing();
            var earpiece = initialKey.Earpiece();
            var vent = initialKey.Vent();
            var attachMethod = initialKey.AttachmentMethod();
            var result = new[]
            {
                new AcousticOption
                {
                    AcousticType = AcousticType.Hook,
                    Value = IsDefinedAcoustics(hook) ? hook : "HIPC.Hook.None"
                },
                new AcousticOption
                {
                    AcousticType = AcousticType.Tubing,
                    Value = IsDefinedAcoustics(tubing) ? tubing : "HIPC.Tubing.None"
                },
                new AcousticOption
                {
                    AcousticType = AcousticType.Earpiece,
                    Value = IsDefinedAcoustics(earpiece) ? earpiece : "HIPC.Earpiece.None"
                },
                new AcousticOption
                {
                    AcousticType = AcousticType.Vent,
                    Value = IsDefinedAcoustics(vent) ? vent : "HIPC.Vent.None"
                },
                new AcousticOption
                {
                    AcousticType = AcousticType.AttachmentMethod,
                    Value = IsDefinedAcoustics(attachMethod) ? attachMethod : "HIPC.AttachmentMethod.None"
                }
            };

            return result;
        }

        /// <summary>
        /// Returns false for null or empty values so the caller substitutes the "None" value;
        /// values listed in NonAcousticsValues throw instead of returning.
        /// </summary>
        private static bool IsDefinedAcoustics(string value)
        {
            if (Constants.NonAcousticsValues.Contains(value))
            {
                throw new ArgumentException("Undefined acoustics can't be found here");
            }

            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Properties are bucketed by the runtime type CreateProdRegs returns. Each list left empty
        /// becomes null in the result, so a unit with only string properties has null DoubleValue,
        /// VectorDouble and MatrixDouble.
        /// </summary>
        private ProdRegsUnit Convert(Unit halUnit)
        {
            var doubleProdRegsList = new List<DoubleProdRegs>();
            var stringProdRegsList = new List<StringProdRegs>();
            var vectorDoubleProdRegsList = new List<VectorDoubleProdRegs>();
            var matrixDoubleProdRegsList = new List<MatrixDoubleProdRegs>();

            foreach (var halUnitProperty in halUnit.Properties)
            {
                var prodRegs = CreateProdRegs(halUnitProperty);
                // The four checks are independent ifs; every typed overload below returns exactly
                // one of these four types, so each property lands in one list.
                if (prodRegs is StringProdRegs stringProreg)
                {
                    stringProdRegsList.Add(stringProreg);
                }

                if (prodRegs is DoubleProdRegs doubleProdRegs)
                {
                    doubleProdRegsList.Add(doubleProdRegs);
                }

                if (prodRegs is VectorDoubleProdRegs vectorDoubleProdRegs)
                {
                    vectorDoubleProdRegsList.Add(vectorDoubleProdRegs);
                }

                if (prodRegs is MatrixDoubleProdRegs matrixDoubleProdRegs)
                {
                    matrixDoubleProdRegsList.Add(matrixDoubleProdRegs);
                }
            }

            return new ProdRegsUnit
            {
                Name = halUnit.Name,
                StringValue = stringProdRegsList.Any() ? stringProdRegsList.ToArray() : null,
                DoubleValue = doubleProdRegsList.Any() ? doubleProdRegsList.ToArray() : null,
                VectorDouble = vectorDoubleProdRegsList.Any() ? vectorDoubleProdRegsList.ToArray() : null,
                MatrixDouble = matrixDoubleProdRegsList.Any() ? matrixDoubleProdRegsList.ToArray() : null
            };
        }

        public ProdRegsValue CreateProdRegs(PropertyBase baseProperty)
        {
            // The target type comes from the HAL configuration and decides the output format. For
            // example, an IntProperty whose target is DoubleProdRegs becomes a double; any other
            // target throws.
            var prodRegsType = HalConfig.GetProdRegsType(baseProperty);
            // Each case calls the overload whose parameter matches the pattern variable's static
            // type, so adding a property type needs both a case here and a new overload.
            switch (baseProperty)
            {
                case BooleanProperty property:
                    return CreateProdRegs(property, prodRegsType);
                case StringProperty property:
                    return CreateProdRegs(property, prodRegsType);
                case SpectrumProperty property:
                    return CreateProdRegs(property, prodRegsType);
                case DoubleProperty property:
                    return CreateProdRegs(property, prodRegsType);
                case VectorDoubleProperty property:
                    return CreateProdRegs(property, prodRegsType);
                case MatrixDoubleProperty property:
                    return CreateProdRegs(property, prodRegsType);
                case IntProperty property:
                    return CreateProdRegs(property, prodRegsType);
                case VectorIntProperty property:
                    return CreateProdRegs(property, prodRegsType);
                case MatrixIntProperty property:
                    return CreateProdRegs(property, prodRegsType);
                default:
                    // The error is logged before throwing so the unsupported runtime type is
                    // recorded even if the exception is caught higher up.
                    this.Log().Error($"Unsupported type:{baseProperty.GetType()}");
                    throw new ArgumentOutOfRangeException(nameof(baseProperty), "Unexpected type");
            }
        }

        private ProdRegsValue CreateProdRegs(MatrixIntProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(MatrixDoubleProdRegs))
            {
                // The int matrix is widened to a double matrix by the base class helper.
                var matrixDoubleProdRegs = new MatrixDoubleProdRegs { Name = property.Name, Value = TransformerBase.CloneAsDoubleMatrix(property.Value) };
                return matrixDoubleProdRegs;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProdRegsValue CreateProdRegs(VectorIntProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(VectorDoubleProdRegs))
            {
                // Each element is widened to double, e.g. [3, 7] becomes [3.0, 7.0].
                var vectorDoubleProdRegs = new VectorDoubleProdRegs { Name = property.Name, Value = property.Value.Select((e) => (double)e).ToArray() };
                return vectorDoubleProdRegs;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProdRegsValue CreateProdRegs(IntProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(DoubleProdRegs))
            {
                // The only accepted target for a single int is DoubleProdRegs; 42 becomes 42.0.
                var doubleProdRegs = new DoubleProdRegs() { Name = property.Name, Value = (double)property.Value };
                return doubleProdRegs;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProdRegsValue CreateProdRegs(MatrixDoubleProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(MatrixDoubleProdRegs))
            {
                var matrixDoubleProdRegs = new MatrixDoubleProdRegs { Name = property.Name, Value = TransformerBase.CloneAsDoubleMatrix(property.Value) };
                return matrixDoubleProdRegs;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProdRegsValue CreateProdRegs(VectorDoubleProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(VectorDoubleProdRegs))
            {
                // Array.Clone produces a new array, so the prodregs value does not share its array
                // with the HAL property.
                var prodRegsValue = new VectorDoubleProdRegs { Name = property.Name, Value = property.Value.Clone() as double[] };
                return prodRegsValue;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProdRegsValue CreateProdRegs(DoubleProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(StringProdRegs))
            {
                // InvariantCulture fixes the decimal separator, so 1.5 is always written as "1.5"
                // regardless of the machine's locale.
                var stringProdRegs = new StringProdRegs { Name = property.Name, Value = property.Value.ToString(CultureInfo.InvariantCulture) };
                return stringProdRegs;
            }

            if (prodRegsType == typeof(DoubleProdRegs))
            {
                var doubleProdRegs = new DoubleProdRegs { Name = property.Name, Value = property.Value };
                return doubleProdRegs;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProdRegsValue CreateProdRegs(SpectrumProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(MatrixDoubleProdRegs))
            {
                // The spectrum becomes a two-row matrix: row 0 holds the frequencies and row 1 the
                // values, each copied into a new array.
                var matrixDoubleProdRegs = new MatrixDoubleProdRegs { Name = property.Name, Value = new double[][] { property.Value.Frequencies.Clone() as double[], property.Value.Values.Clone() as double[] } };
                return matrixDoubleProdRegs;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProdRegsValue CreateProdRegs(BooleanProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(StringProdRegs))
            {
                // bool.ToString gives "True" or "False", which is lowercased to "true" or "false".
                var stringProdRegs = new StringProdRegs { Name = property.Name, Value = property.Value.ToString().ToLower(CultureInfo.InvariantCulture) };
                return stringProdRegs;
            }

            if (prodRegsType == typeof(DoubleProdRegs))
            {
                // True maps to 1.0 and false to 0.0.
                var doubleProdRegs = new DoubleProdRegs { Name = property.Name, Value = property.Value ? 1 : 0 };
                return doubleProdRegs;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProdRegsValue CreateProdRegs(StringProperty property, Type prodRegsType)
        {
            if (prodRegsType == typeof(StringProdRegs))
            {
                var stringProdRegs = new StringProdRegs { Name = property.Name, Value = property.Value };
                return stringProdRegs;
            }

            if (prodRegsType == typeof(DoubleProdRegs))
            {
                // Parsing uses InvariantCulture, so "2.5" parses to 2.5. A non-numeric string
                // throws FormatException and a null value throws ArgumentNullException.
                var doubleProdRegs = new DoubleProdRegs { Name = property.Name, Value = double.Parse(property.Value, CultureInfo.InvariantCulture) };
                return doubleProdRegs;
            }

            this.Log().Error($"Unsupported conversion:{property.GetType()}->{prodRegsType}");
            throw new ArgumentOutOfRangeException(nameof(prodRegsType), "Unexpected type");
        }

        private ProgramId ToProgramId(string halProgramId)
        {
            // "TVBOX1" is matched case-insensitively and maps to Tv before the general enum parse,
            // since it is not an enum member name.
            if (halProgramId.ToUpperInvariant() == "TVBOX1")
            {
                return ProgramId.Tv;
            }

            // Enum.TryParse without ignoreCase is case-sensitive: "P1" gives ProgramId.P1 but "p1"
            // fails. A numeric string such as "5" also parses, even if no member has that value.
            if (Enum.TryParse<ProgramId>(halProgramId, out var hiid))
            {
                return hiid;
            }

            // Unmapped slot names are logged and then rejected, and the exception propagates to
            // CreateSelection or CreateInstrumentSpecificProdregs.
            this.Log().Error($"Unknown halProgramId {halProgramId}");
            throw new ArgumentOutOfRangeException(nameof(halProgramId));
        }
    }
}
