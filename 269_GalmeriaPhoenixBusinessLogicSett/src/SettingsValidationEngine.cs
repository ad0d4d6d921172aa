/*
 * Checks whether the left and right hearing instruments in a session carry compatible settings,
 * and repairs some mismatches. ValidateBinauralSettings runs several checks and returns the
 * categories that fail: program pairing per slot, string, matrix and program-label trimmer
 * mismatches, SSD exclusion and BC audiogram exclusion. Trimmer checks read SettingsValidationData
 * as XML from component configuration on every call and pass it through the modifyValidationData
 * hook. GetProdRegsWrappers then expands it into one tuple per scope, program index, unit wrapper
 * and prodregs wrapper, and each tuple's left and right values are compared.
 * FixIncompatibleBinauralTrimmers walks the same expansion and copies one side's values onto both
 * sides.
 */
using System.Xml.Serialization;
using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Syrora.MpConfig;
using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    [Export(new[] { typeof(IBinauralSettingsValidationEngine), typeof(ISettingsValidationEngine) }, IsSingleton = true)]
    internal partial class SettingsValidationEngine : ISettingsValidationEngine, IBinauralSettingsValidationEngine, ILoggable
    {
        // TrimmerType values that sort each mismatched TrimmerWrapper into the String, Matrix or
        // ProgramLabel category.
        private const string TrimmerTypeString = "String";
        private const string TrimmerTypeMatrix = "Matrix";
        private const string TrimmerTypeProgramLabel = "ProgramLabel";
        // Substring that marks a program template as a shadow program, which follows the program
        // on the opposite side.
        private const string ShadowCalculated = "ShadowCalculated";
        // Templates accepted as the counterpart of a shadow program. GetUserProgramTemplates also
        // appends them, so they always count as user programs.
        private static readonly string[] shadowablePrograms = { "PTM.Template.AuditoriumCoil", "PTM.Template.AuditoriumMicCoil", "PTM.Template.AuditoriumMicCoilIndependent", "PTM.Template.PhoneCoil", "PTM.Template.PhoneMic", "PTM.Template.PhoneMicCoil" };
        // When null or empty, GetSettingsValidationDataFromConfig uses the type name of
        // SettingsValidationData as the file name.
        private readonly string settingsValidationDataFileName;
        private readonly Lazy<ILogging<SettingsValidationEngine>> logging;
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        private readonly Lazy<ITrimmerEngine> trimmerEngine;
        private readonly Lazy<IPrescriptionEngine> prescriptionEngine;
        private readonly Lazy<IQueryHipcModel> hipcModel;
        private readonly Lazy<IQueryVariabilityModel> variabilityModel;
        private readonly Lazy<ITrimmerGridAlignment> trimmerGridAlignment;
        // Null when the container supplied no logger.
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public SettingsValidationEngine(
            Lazy<IQueryComponentConfiguration> componentConfiguration,
            Lazy<ITrimmerEngine> trimmerEngine,
            Lazy<IPrescriptionEngine> prescriptionEngine,
            Lazy<IQueryHipcModel> hipcModel,
            Lazy<IQueryVariabilityModel> variabilityModel,
            Lazy<ITrimmerGridAlignment> trimmerGridAlignment,
            [Instance("SettingsValidationDataFileName", IsOptional = true)] string settingsValidationDataFileName = null,
            [Instance(IsOptional = true)] Lazy<ILogging<SettingsValidationEngine>> logging = null)
        {
            this.componentConfiguration = componentConfiguration;
            this.trimmerEngine = trimmerEngine;
            this.prescriptionEngine = prescriptionEngine;
            this.hipcModel = hipcModel;
            this.variabilityModel = variabilityModel;
            this.trimmerGridAlignment = trimmerGridAlignment;
            this.settingsValidationDataFileName = settingsValidationDataFileName;
            this.logging = logging;
        }

        // Does nothing unless the session is in Adapt mode; a null session or fitting control
        // state also returns early.
        public void PrescribeSessionIfInvalidTrimmersArePresent(SessionData sessionData)
        {
            if (sessionData?.FittingControlState?.FittingMode != FittingMode.Adapt)
            {
                return;
            }
            // The same parameter built from the current session serves both to find invalid
            // locators and as the base that Execute changes.
            var trimmer = new TrimmerParameter(sessionData);
            var invalidTrimmerLocators = trimmerEngine.Value.GetInvalidTrimmerLocators(trimmer);
            if (invalidTrimmerLocators?.Length > 0)
            {
                // Prescribes values from scratch for this patient, instruments and preferences;
                // only the invalid locators take values from this result.
                var systemProdRegs = prescriptionEngine.Value.PrescribeProdRegs(
                    sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                    sessionData.InstrumentSelection,
                    sessionData.HcpPreferences,
                    AdaptationStep.Prescribe);
                // Same session data with the prescribed configuration swapped in, so GetTrimmers
                // reads prescribed values for the invalid locators.
                var trimmerFix = new TrimmerParameter(sessionData)
                {
                    HISystemConfiguration = systemProdRegs
                };
                var trimmerActions = trimmerEngine.Value
                        .GetTrimmers(trimmerFix, invalidTrimmerLocators)
                        .Select(trimmer => new TrimmerAction()
                        {
                            Locator = trimmer.Locator,
                            Value = trimmer.Value
                        })
                        .ToArray();
                // Executed against the unmodified session parameter, so only the listed invalid
                // locators receive new values.
                var trimmerActionResult = trimmerEngine.Value.Execute(trimmer, trimmerActions);
                // Writes back only when a configuration came back and at least one trimmer
                // actually changed; the session is then flagged as not saved.
                if (trimmerActionResult.HISystemConfiguration != null &&
                    trimmerActionResult.ModifiedTrimmers?.Any() == true)
                {
                    sessionData.HISystemConfiguration = trimmerActionResult.HISystemConfiguration;
                    sessionData.IsSaved = false;
                }
            }
        }

        public bool EnforceAlignmentOfTrimmerGridAndGainCurve(SessionData sessionData)
        {
            return trimmerGridAlignment.Value.ConvertGeneration5ToSpeechKneepoints(sessionData);
        }

        // Hook applied to each freshly deserialized SettingsValidationData before it is used.
        private delegate void ModifyValidationDataDelegate(SessionData sessionData, SettingsValidationData data);

        // AddLocalVolumeControl is the only modification currently applied.
        private readonly ModifyValidationDataDelegate modifyValidationData = AddLocalVolumeControl;

        // Returns only the failing categories; an empty array means every check passed or data was
        // null.
        public BinauralSettingsType[] ValidateBinauralSettings(SessionData data)
        {
            if (data == null)
            {
                return Array.Empty<BinauralSettingsType>();
            }

            // Computed once and shared by the StringTrimmer, Matrix and ProgramLabel checks.
            var incompatibleBinauralTrimmerWrappers = GetIncompatibleBinauralTrimmerWrappers(data);
            var settingsTypes = new[]
                    {
                        new { SettingsType = BinauralSettingsType.Program, Valid = IsProgramAssignmentValid(data) },
                        new { SettingsType = BinauralSettingsType.StringTrimmer, Valid = !incompatibleBinauralTrimmerWrappers.Any(p => p.TrimmerType.Equals(TrimmerTypeString)) },
                        new { SettingsType = BinauralSettingsType.Matrix, Valid = !incompatibleBinauralTrimmerWrappers.Any(p => p.TrimmerType.Equals(TrimmerTypeMatrix)) },
                        new { SettingsType = BinauralSettingsType.Exclusion, Valid = IsSSDValid(data) },
                        new { SettingsType = BinauralSettingsType.ProgramLabel, Valid = !incompatibleBinauralTrimmerWrappers.Any(p => p.TrimmerType.Equals(TrimmerTypeProgramLabel)) },
                        new { SettingsType = BinauralSettingsType.BCExclusion, Valid = IsBCExclusionValid(data) }
                    }
                    .Where(p => !p.Valid)
                    .Select(q => q.SettingsType)
                    .ToArray();
            // Records the failing categories as sensor data, including when the array is empty.
            this.Log().Sensor(settingsTypes, "BinauralValidation", "ValidateBinauralSettings");

            return settingsTypes;
        }

        // Paths of String trimmers whose left and right values differ, as found by
        // GetIncompatibleBinauralTrimmerWrappers.
        public string[] GetIncompatibleBinauralTrimmers(SessionData data)
        {
            return GetIncompatibleBinauralTrimmerWrappers(data)
                .Where(p => p.TrimmerType.Equals(TrimmerTypeString))
                .Select(q => q.Path)
                .ToArray();
        }

        // Same as GetIncompatibleBinauralTrimmers, but for Matrix trimmers.
        public string[] GetIncompatibleBinauralMatrixTrimmers(SessionData data)
        {
            return GetIncompatibleBinauralTrimmerWrappers(data)
                .Where(p => p.TrimmerType.Equals(TrimmerTypeMatrix))
                .Select(q => q.Path)
                .ToArray();
        }

        // Makes each selected prodregs entry binaural by copying the value from side onto both
        // sides.
        public void FixIncompatibleBinauralTrimmers(SessionData data, string[] trimmersToFix, StrictSide side)
        {
            var validationData = GetSettingsValidationData(data);
            var prodRegs = data?.HISystemConfiguration?.HIProdRegs;
            var programs = GetPrograms(data);
            var prodRegsWrappers = GetProdRegsWrappers(validationData, prodRegs, programs);
            foreach (var (prodRegsWrapper, prodRegsUnits, prodRegsProgram) in prodRegsWrappers)
            {
                // An entry is selected when a requested string contains one of its trimmer paths,
                // so a request can be longer than the wrapper's path and still match.
                if (trimmersToFix.Any(p => prodRegsWrapper.TrimmerWrappers.Any(q => p.Contains(q.Path))))
                {
                    var prodRegsUnit = prodRegsWrapper.GetProdRegs(prodRegsUnits);
                    // With side Left, both sides receive prodRegsUnit.Left; with side Right, both
                    // receive prodRegsUnit.Right. A missing value on the chosen side becomes a new
                    // default value.
                    var fixedProdRegs = new Sideable<ProdRegsValue>
                    {
                        Left = (side == StrictSide.Left ? prodRegsUnit.Left : prodRegsUnit.Right) ?? new(),
                        Right = (side == StrictSide.Right ? prodRegsUnit.Right : prodRegsUnit.Left) ?? new()
                    };

                    // Both sides take the wrapper's name, whatever name the copied value had.
                    fixedProdRegs.Left.Name = prodRegsWrapper.Name;
                    fixedProdRegs.Right.Name = prodRegsWrapper.Name;

                    prodRegsWrapper.SetProdRegs(prodRegsUnits, fixedProdRegs);
                }
            }
        }

        // With no program setups on either side there is nothing to compare, so it counts as
        // valid; setups on only one side count as invalid.
        private bool IsProgramAssignmentValid(SessionData data)
        {
            var programSetup = new Sideable<ProgramSetup[]>
            {
                Left = data.InstrumentSelection?.Left?.Programs?.ProgramSetups,
                Right = data.InstrumentSelection?.Right?.Programs?.ProgramSetups,
            };

            if (programSetup.Left == null && programSetup.Right == null)
            {
                return true;
            }

            if (programSetup.Left == null || programSetup.Right == null)
            {
                return false;
            }

            return IsProgramAssignmentValid(data, programSetup);
        }

        // Collects trimmer wrappers whose prodregs values differ between left and right for at
        // least one program slot they apply to.
        private TrimmerWrapper[] GetIncompatibleBinauralTrimmerWrappers(SessionData data)
        {
            if (data == null)
            {
                return Array.Empty<TrimmerWrapper>();
            }

            ICollection<TrimmerWrapper> incompatibleTrimmerWrappers = new List<TrimmerWrapper>();
            var validationData = GetSettingsValidationData(data);
            var prodRegs = data.HISystemConfiguration?.HIProdRegs;
            var programs = GetPrograms(data);
            var prodRegsWrappers = GetProdRegsWrappers(validationData, prodRegs, programs);

            foreach (var (prodRegsWrapper, prodRegsUnits, prodRegsProgram) in prodRegsWrappers)
            {
                // Skips program indexes where neither side has a program, and wrappers whose HIPC
                // restrictions differ between the two instruments.
                if (!prodRegsProgram.AsEnumerable().All(e => e == null) && !Restricted(data, prodRegsWrapper))
                {
                    // Takes the program id from the left program when present, otherwise from the
                    // right.
                    var programId = prodRegsProgram.AsEnumerable().First(e => e != null).ProgramId;
                    var prodRegValues = prodRegsWrapper.GetProdRegs(prodRegsUnits);
                    // A missing side becomes an empty value, so Equals compares against defaults
                    // instead of null.
                    prodRegValues.Left = prodRegValues.Left ?? new();
                    prodRegValues.Right = prodRegValues.Right ?? new();
                    // The locator differs between sides, so the right locator is set to the left
                    // one for the comparison and restored afterwards.
                    var originalRight = prodRegValues.Right.Locator;
                    prodRegValues.Right.Locator = prodRegValues.Left.Locator;

                    // For example, HiProg2 gives "ProgramSlot=Program2". An id without a slot name
                    // gives "ProgramSlot=", which every slot-qualified path contains, so all of
                    // its wrappers qualify.
                    var programString = "ProgramSlot=" + ProgramIdToProgramSlot(programId);
                    if (!prodRegValues.Left.Equals(prodRegValues.Right))
                    {
                        foreach (var wrapper in prodRegsWrapper.TrimmerWrappers)
                        {
                            var path = wrapper.Path;
                            // A wrapper applies when its path names no slot, uses the wildcard
                            // slot, or names this program's slot.
                            if (!path.Contains("ProgramSlot=") || path.Contains("ProgramSlot=*") || path.Contains(programString))
                            {
                                // Shadow pairings and Autophone on both sides may legitimately
                                // differ, so they are not reported.
                                if (!IsShadowProgramAssignment(prodRegsProgram, data.InstrumentSelection) && !IsAutophoneProgramAssignment(prodRegsProgram))
                                {
                                    incompatibleTrimmerWrappers.Add(wrapper);
                                }
                            }
                        }
                    }
                    // Restores the right locator, because prodRegValues may be the stored object
                    // and not a copy.
                    prodRegValues.Right.Locator = originalRight;
                }
            }

            // The same wrapper can be added once per program index; Distinct removes the repeats.
            var wrappers = incompatibleTrimmerWrappers.Distinct().ToArray();
            this.Log().Sensor(wrappers, "BinauralValidation", "GetIncompatibleBinauralTrimmerWrappers");
            return wrappers;
        }

        // True when any restriction of type "HIPC." resolves to different values for the two
        // instruments' keys. Other restriction types are ignored. Both instruments must be
        // present.
        private static bool Restricted(SessionData data, ProdRegsWrapper prodRegsWrapper)
        {
            if(prodRegsWrapper.Restrictions != null)
            {
                foreach (var restriction in prodRegsWrapper.Restrictions)
                {
                    if (restriction.Type.StartsWith("HIPC."))
                    {
                        var leftValue = GetHIPCStringProperty(data.InstrumentSelection.Value(StrictSide.Left).InstrumentKey, restriction.Type);
                        var rightValue = GetHIPCStringProperty(data.InstrumentSelection.Value(StrictSide.Right).InstrumentKey, restriction.Type);
                        if (leftValue != rightValue)
                            return true;
                    }
                }
            }
            return false;

        }

        // Program lists of different lengths are invalid. Otherwise slots are checked pairwise and
        // checking stops at the first invalid pair.
        private bool IsProgramAssignmentValid(
            SessionData data,
            Sideable<ProgramSetup[]> programSetup)
        {
            if (programSetup.Left.Length != programSetup.Right.Length)
            {
                return false;
            }

            bool result = true;
            var userProgramTemplates = GetUserProgramTemplates(data);
            for (int idx = 0, size = programSetup.Left.Length; idx < size; ++idx)
            {
                // A null entry becomes a placeholder with empty template and rationale, so the
                // string checks below never see null.
                var program = new Sideable<ProgramSetup>
                {
                    Left = programSetup.Left.ElementAtOrDefault(idx) ?? new ProgramSetup { ProgramTemplate = String.Empty, RationaleName = String.Empty },
                    Right = programSetup.Right.ElementAtOrDefault(idx) ?? new ProgramSetup { ProgramTemplate = String.Empty, RationaleName = String.Empty }
                };
                var programTemplate = new Sideable<string>
                { 
                    Left = program.Left.ProgramTemplate ?? String.Empty,
                    Right = program.Right.ProgramTemplate ?? String.Empty
                };
                var programRationale = new Sideable<string>
                { 
                    Left = program.Left.RationaleName ?? String.Empty,
                    Right = program.Right.RationaleName ?? String.Empty
                };
                var isUserProgram = new Sideable<bool>
                {
                    Left = userProgramTemplates.Contains(programTemplate.Left),
                    Right = userProgramTemplates.Contains(programTemplate.Right)
                };

                // The result is overwritten each iteration, so it holds the last checked pair; the
                // loop breaks as soon as it is false.
                result = IsProgramAssignmentValid(data, programTemplate, programRationale, isUserProgram);
                if (!result)
                {
                    break;
                }
            }

            return result;
        }

        // Selects the rule by how many of the two templates are user programs: none, one or both.
        private static bool IsProgramAssignmentValid(
            SessionData data,
            Sideable<string> programTemplates,
            Sideable<string> rationals,
            Sideable<bool> isUserProgram)
        {
            bool result = true;
            switch (new[] { isUserProgram.Left, isUserProgram.Right }.Count(p => p))
            {
                // Only verify shadow program
                case 0:
                    // With no user program, only a shadow pair matters. The shadow side is left
                    // when its template has the marker, otherwise right.
                    if (programTemplates.AsEnumerable().Any(e => e.Contains(ShadowCalculated)))
                    {
                        var side = programTemplates.Left.Contains(ShadowCalculated) ? StrictSide.Left : StrictSide.Right;
                        // Valid when the opposite template is shadowable or a program change from
                        // the shadow side can reach both instruments.
                        result = IsProgramShadowable(programTemplates.Value(side.Flip()))
                            || ProgramChangePossibleBinaurally(data, side);
                    }
                    break;

                // Verify both templates are valid shadowable templates and program change selector is fitted.
                case 1:
                    // Despite the names, leftSide is the side holding the user program and
                    // rightSide is the other side.
                    var leftSide = isUserProgram.Left ? StrictSide.Left : StrictSide.Right;
                    var rightSide = leftSide.Flip();
                    var shadowableTemplate = programTemplates.Value(leftSide);
                    var shadowTemplate = programTemplates.Value(rightSide);
                    // Valid when the user template is shadowable and the other side is its shadow,
                    // or when the other side cannot change programs binaurally.
                    result = (IsProgramShadowable(shadowableTemplate) && shadowTemplate.Contains(ShadowCalculated))
                        || !ProgramChangePossibleBinaurally(data, rightSide);
                    break;

                // Both programs should be equal, binaural program.
                case 2:
                    // Both user programs must match exactly in template and rationale, compared
                    // with ordinal string equality.
                    result = programTemplates.Left.Equals(programTemplates.Right)
                        && rationals.Left.Equals(rationals.Right);
                    break;
            }

            return result;
        }

        // True when the given side has a push button or wireless RF, or when both sides have
        // Nearlink and the opposite side has a push button or wireless RF.
        public static bool ProgramChangePossibleBinaurally(SessionData data, StrictSide side)
        {
            return HasPushButtonOrBLE(data.InstrumentSelection.Value(side))
                || (BothSidesHaveNearlink(data)
                    && HasPushButtonOrBLE(data.InstrumentSelection.Value(side.Flip())));
        }

        // Any push button variant other than None, or wireless RF set to Yes, counts.
        private static bool HasPushButtonOrBLE(InstrumentSelectionData instrument)
        {
            return instrument.InstrumentKey.PushButton() != "HIPC.PushButton.None"
                || instrument.InstrumentKey.WirelessRF() == "HIPC.WirelessRF.Yes";
        }

        // False when either instrument is missing or any instrument reports no Nearlink radio.
        private static bool BothSidesHaveNearlink(SessionData data)
        {
            if (data.InstrumentSelection.HasBoth())
            {
                return data.InstrumentSelection
                    .AsEnumerable()
                    .All(instrument => instrument.InstrumentKey.NearLinkRadio() != "HIPC.NearlinkRadio.None");
            }
            return false;
        }

        // Missing instruments or program lists become empty arrays, so callers can read Length
        // without null checks.
        private static Sideable<ProgramSetup[]> GetPrograms(SessionData data)
        {
            return new Sideable<ProgramSetup[]>
            {
                Left = data?.InstrumentSelection?.Left?.Programs?.ProgramSetups ?? Array.Empty<ProgramSetup>(),
                Right = data?.InstrumentSelection?.Right?.Programs?.ProgramSetups ?? Array.Empty<ProgramSetup>()
            };
        }

        // Lazily yields every combination of scope, program index, unit wrapper and prodregs
        // wrapper. For example, with 3 left and 2 right programs, indexes 0 to 2 are produced and
        // index 2 has a null right program.
        private static IEnumerable<Tuple<ProdRegsWrapper,Sideable<ProdRegsUnit>,Sideable<ProgramSetup>>> GetProdRegsWrappers(
            SettingsValidationData settingsValidationData,
            Sideable<HIProdRegs> hiProdRegs,
            Sideable<ProgramSetup[]> programs)
        {
            foreach (var scope in settingsValidationData.ProdRegsScopes)
            {
                int maxProg = Math.Max(programs.Left.Length, programs.Right.Length);
                for (int progIdx = 0; progIdx < maxProg; progIdx++)
                {
                    // The first side with a program at this index supplies the id, left preferred.
                    // With both lists empty, maxProg is 0 and nothing is yielded.
                    ProgramId programId = programs.AsEnumerable()
                        .First(e => progIdx < e.Length)[progIdx].ProgramId;

                    // Resolves the left and right prodregs units for this scope and program.
                    var prodRegsUnits = scope.GetProdRegsUnits(hiProdRegs, programId);

                    foreach (var prodRegsUnitWrapper in scope.ProdRegsUnitWrappers)
                    {
                        var prodRegsUnit = prodRegsUnitWrapper.GetProdRegsUnit(prodRegsUnits);
                        foreach (var prodRegsWrapper in prodRegsUnitWrapper.ProdRegsWrappers)
                        {
                            var prodRegsProgram = new Sideable<ProgramSetup>()
                            {
                                Left = progIdx < programs.Left.Length ? programs.Left[progIdx] : null,
                                Right = progIdx < programs.Right.Length ? programs.Right[progIdx] : null
                            };
                            yield return Tuple.Create(prodRegsWrapper, prodRegsUnit, prodRegsProgram);
                        }
                    }
                } 
            }
        }

        // Deserializes fresh on every call, so the hook's additions never pile up across calls.
        private SettingsValidationData GetSettingsValidationData(SessionData data)
        {
            var result = GetSettingsValidationDataFromConfig();
            modifyValidationData(data, result);
            return result;
        }

        private SettingsValidationData GetSettingsValidationDataFromConfig()
        {
            var fileName = string.IsNullOrEmpty(settingsValidationDataFileName) ? nameof(SettingsValidationData) : settingsValidationDataFileName;
            // The document is looked up under the component name
            // "BinauralSettingsValidationEngine".
            var componentConfigurationDocument = componentConfiguration.Value.GetConfigurationDocument("BinauralSettingsValidationEngine", fileName);
            var serializer = new XmlSerializer(typeof(SettingsValidationData));
            return (SettingsValidationData)serializer.Deserialize(componentConfigurationDocument.CreateReader());
        }

        // Applies only when both instruments are present and each has a single push button and no
        // control wheel. It then adds a general scope with one String trimmer for the local volume
        // control on/off setting, so a mismatch there is reported as a string trimmer
        // incompatibility.
        private static void AddLocalVolumeControl(SessionData sessionData, SettingsValidationData data)
        {
            var instrumentSelection = sessionData?.InstrumentSelection;
            if (instrumentSelection != null &&
                instrumentSelection.HasBoth() &&
                instrumentSelection.StrictSides().All(s => SinglePushButtonOnly(instrumentSelection.Value(s).InstrumentKey)))
            {
                var trimmerWrapper = new TrimmerWrapper
                {
                    Path = "SystemPart=HearingInstrument\\Unit=LocalControl\\Name=VolumeControlOnOff",
                    TrimmerType = TrimmerTypeString
                };

                var stringWrapper = new StringProdRegsWrapper
                {
                    Name = "LocalVolumeControlEnable",
                    TrimmerWrappers = new[] { trimmerWrapper }
                };

                var prodRegsUnitWrapper = new ProdRegsUnitWrapper
                {
                    Name = "LocalControl",
                    ProdRegsWrappers = new ProdRegsWrapper[] { stringWrapper }
                };

                // The existing scopes are kept, and the new one is appended as the last entry of a
                // new array.
                var scopeList = data.ProdRegsScopes.ToList();

                scopeList.Add(new GeneralScope
                {
                    ProdRegsUnitWrappers = new[] { prodRegsUnitWrapper }
                });

                data.ProdRegsScopes = scopeList.ToArray();
            }
        }

        // Requires exactly a single push button and no control wheel.
        private static bool SinglePushButtonOnly(HipcConfiguration hipcConfiguration)
        {
            return hipcConfiguration.PushButton() == "HIPC.PushButton.Single" &&
                   hipcConfiguration.ControlWheel() == "HIPC.ControlWheel.None";
        }

        // Decides whether a pair that differs is allowed because one side shadows the other.
        private static bool IsShadowProgramAssignment(
            Sideable<ProgramSetup> programSetup,
            Sideable<InstrumentSelectionData> instruments)
        {
            // Without a shadow-marked template on either side this is not a shadow pair.
            var hasShadow = programSetup.AsEnumerable().FirstOrDefault(e => e?.ProgramTemplate != null && e.ProgramTemplate.Contains(ShadowCalculated));
            if (hasShadow == null)
            {
                return false;
            }

            // A shadowable template on either side makes the pair acceptable.
            var hasShadowable = programSetup.AsEnumerable().FirstOrDefault(e => e?.ProgramTemplate != null && IsProgramShadowable(e.ProgramTemplate));
            if (hasShadowable != null)
            {
                return true;
            }

            // Otherwise, a shadow in program 2, 3 or 4 is accepted only when its instrument has
            // neither push button nor wireless RF.
            var autophoneProgramIds = new[] { ProgramId.HiProg2, ProgramId.HiProg3, ProgramId.HiProg4 };
            // Finds the side holding the shadow-marked template, left first, matching hasShadow.
            var autophoneSide = (from p in programSetup.SidedValuesForSides(programSetup)
                                 where p.Value?.ProgramTemplate != null && p.Value.ProgramTemplate.Contains(ShadowCalculated)
                                 select p.Side).First();
            if (autophoneProgramIds.Contains(hasShadow.ProgramId) && !HasPushButtonOrBLE(instruments.Value(autophoneSide)))
            {
                return true;
            }

            return false;
        }

        // True only when programs exist on both sides and both are Autophone; a null side yields
        // false.
        private static bool IsAutophoneProgramAssignment(Sideable<ProgramSetup> programSetup)
        {
            return programSetup.StrictSides().All(side =>
             {
                 return programSetup.Value(side)?.ProgramId == ProgramId.Autophone;
             });
        }

        // Exact, case-sensitive match against the shadowable template list.
        private static bool IsProgramShadowable(string programTemplate)
        {
            return shadowablePrograms.Contains(programTemplate);
        }

        // Maps a program id to the slot name used in trimmer paths; ids not listed map to an empty
        // string.
        private static string ProgramIdToProgramSlot(ProgramId id)
        {
            switch (id)
            {
                case ProgramId.HiProg1:
                    return "Program1";
                case ProgramId.HiProg2:
                    return "Program2";
                case ProgramId.HiProg3:
                    return "Program3";
                case ProgramId.HiProg4:
                    return "Program4";
                case ProgramId.Autophone:
                    return "Autophone";
                case ProgramId.AutophoneShadow:
                    return "AutophoneShadow";
                case ProgramId.TV:
                    return "TV";
                case ProgramId.RemoteMic1:
                    return "RemoteMic1";
                case ProgramId.DAIAndMic:
                    return "DAIAndMic";
                case ProgramId.DAI:
                    return "DAI";
                case ProgramId.DAIShadow:
                    return "DAIShadow";
                default:
                    return "";
            }
        }

        // Invalid only when both sides have SSD; a null flag counts as false. ClientData and
        // ClinicalPatient must be set.
        private static bool IsSSDValid(SessionData sessionData)
        {
            if (sessionData.ClientData.ClinicalPatient.HasSSD?.Left ?? false)
            {
                if (sessionData.ClientData.ClinicalPatient.HasSSD?.Right ?? false)
                {
                    return false;
                }
            }

            return true;
        }

        // Valid when both flags are equal, including both null; null on one side and false on the
        // other counts as different.
        private static bool IsBCExclusionValid(SessionData sessionData)
        {
            var left = sessionData.ClientData.ClinicalPatient.IsBCAudiogramExcluded?.Left;
            var right = sessionData.ClientData.ClinicalPatient.IsBCAudiogramExcluded?.Right;
            return left == right;
        }

        // Collects user program templates for each instrument that has a key, then adds the
        // shadowable templates and removes duplicates.
        private IEnumerable<string> GetUserProgramTemplates(SessionData data)
        {
            var userProgramTemplates = new List<string>();

            data.InstrumentSelection
                .AsEnumerable()
                .Where(x => x.InstrumentKey != null)
                .ForEach(x => userProgramTemplates.AddRange(variabilityModel.Value.GetUserProgramTemplates(x.InstrumentKey.ToHearingDeviceConfiguration())));

            return userProgramTemplates.Concat(shadowablePrograms).Distinct();
        }
    }
}
