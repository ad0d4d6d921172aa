/*
 * Resolves trimmer locators and trimmer definitions by combining a spec repository with session
 * data taken from the trimmer parameter at construction. GetTrimmerLocators asks ConfigFacadeUtils
 * for candidate locators. For each one it builds a definition and restriction arguments, and it
 * yields only the locators that VerifyLocator accepts. GetTrimmerDefinition finds the spec by unit
 * and name, then fills in the type-specific config through a selector chosen by name, falling back
 * to "DefaultValuesSelector". GetRelatedTrimmers finds specs touched by changed ProdRegs, scopes
 * new locators to the triggering locator, and runs them through the same expansion and
 * verification. The fields are readonly, but the verification steps overwrite the Locator property
 * of the RestrictionArguments objects they are handed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
// using Generated.Config.AcousticalTransformation;
// using Generated.Config.FrequencyPlan;
// using Generated.Config.HardwarePlatform;
// using Generated.Config.LegalizationPlan;
// using Generated.Config.OptimizationLogic;
// using Generated.Config.PartsMaster;
// using Generated.Config.ProgramBasis;
// using Generated.Config.ProtocolLoader;
// using Generated.Config.TimingDispatcher;
// using Generated.Config.Trimmers;
// using Generated.Config.Other;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.InstrumentSelection;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config
{
    internal class ConfigurationFacade : IConfigurationFacade
    {
        /// <summary>
        /// Both query models are only passed on, into the RestrictionArguments that
        /// GetTrimmerLocators builds for each candidate locator.
        /// </summary>
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryHipcModel hipcModel;

        /// <summary>
        /// Source for every spec and config lookup here. The lookups use Single, so a missing or
        /// duplicated match throws InvalidOperationException.
        /// </summary>
        private readonly TrimmerSpecRepository trimmerSpecRepository;
        /// <summary>
        /// Searched by LinkingType. The fallback in GetProgramLinkingConfiguration needs exactly
        /// one entry of type "FVM.ProgramLinking.StandardProgramCycle".
        /// </summary>
        private readonly ProgramLinkingConfiguration[] programLinkingConfiguration;
        /// <summary>
        /// May be null; GetReadOnlyTrimmerRules replaces null with an empty rule set.
        /// </summary>
        private readonly ReadOnlyTrimmerRules readOnlyTrimmerRules;

        /// <summary>
        /// Shared with every definition built here. If it is null or has no strict sides,
        /// VerifyLocator rejects every locator.
        /// </summary>
        private readonly Sideable<InstrumentSelectionData> selectionData;
        private readonly ClientData clientData;
        private readonly Sideable<GainsBlockedData> gainsBlockedData;
        private readonly GenericSystemData temporaryData;

        /// <summary>
        /// Each selector array is matched by Name. When a config's ValueSelectorName has no match,
        /// the array must contain exactly one "DefaultValuesSelector", or the lookup throws.
        /// </summary>
        private readonly IPossibleMatrixValuesSelector[] matrixValuesSelectors;
        private readonly IPossibleStringValuesSelector[] stringValuesSelectors;
        private readonly IPossibleRangeValuesSelector[] rangeValuesSelectors;

        /// <summary>
        /// Optional. Every log call uses the null-conditional operator, so a null logger just turns
        /// logging off.
        /// </summary>
        private ILogging Logging { get; }

        /// <summary>
        /// Stores references only and validates nothing. A null selector array or repository fails
        /// later, at the first lookup that uses it.
        /// </summary>
        internal ConfigurationFacade(TrimmerParameter trimmerParameter,
            IQueryVariabilityModel variabilityModel, IQueryHipcModel hipcModel,
            IPossibleMatrixValuesSelector[] matrixValuesSelector, IPossibleStringValuesSelector[] stringValuesSelector,
            IPossibleRangeValuesSelector[] rangeValuesSelectors,
            TrimmerSpecRepository trimmerSpecRepository,
            ProgramLinkingConfiguration[] programLinkingConfiguration,
            ReadOnlyTrimmerRules readOnlyTrimmerRules,
            ILogging logging = null)
        {
            selectionData = trimmerParameter.InstrumentSelection;
            clientData = trimmerParameter.ClientData;
            gainsBlockedData = trimmerParameter.GainsBlockedData;
            this.variabilityModel = variabilityModel;
            this.hipcModel = hipcModel;
            temporaryData = trimmerParameter.TemporaryData;
            matrixValuesSelectors = matrixValuesSelector;
            stringValuesSelectors = stringValuesSelector;
            this.rangeValuesSelectors = rangeValuesSelectors;
            this.trimmerSpecRepository = trimmerSpecRepository;
            this.programLinkingConfiguration = programLinkingConfiguration;
            this.readOnlyTrimmerRules = readOnlyTrimmerRules;
            Logging = logging;
        }

        public string GetProgramLinkingMechanism(HipcConfiguration hiKey)
        {
            // The hiKey argument is ignored, so every caller gets the standard program cycle
            // mechanism.
            return "FVM.ProgramLinking.StandardProgramCycle";
        }

        public ProgramLinkingConfiguration GetProgramLinkingConfiguration(string linkingMechanism)
        {
            // SingleOrDefault returns null when nothing matches, but throws if two configurations
            // share the same LinkingType.
            var configuration =
                programLinkingConfiguration.SingleOrDefault(configuration =>
                    configuration.LinkingType.Equals(linkingMechanism));
            if (configuration == null)
            {
                Logging?.Warn(
                    "{0}: {1} is not found. {2} is used instead", nameof(GetProgramLinkingConfiguration),
                    linkingMechanism, "FVM.ProgramLinking.StandardProgramCycle");
                // This fallback throws if the array holds no standard program cycle entry, or
                // holds more than one.
                configuration = programLinkingConfiguration.Single(configuration =>
                    configuration.LinkingType.Equals("FVM.ProgramLinking.StandardProgramCycle"));
            }

            return configuration;
        }

        public ReadOnlyTrimmerRules GetReadOnlyTrimmerRules()
        {
            // Substitutes a fresh empty rule set on each call, so callers can enumerate
            // AffectedTemplates without a null check.
            var readOnly = readOnlyTrimmerRules ?? new ReadOnlyTrimmerRules
            {
                AffectedTemplates = Array.Empty<AffectedTemplates>()
            };
            return readOnly;
        }

        public IEnumerable<TrimmerLocator> GetTrimmerLocators(string trimmerQueryPath, SystemProdRegs systemProdRegs)
        {
            // This is an iterator method, so none of this runs until the caller enumerates the
            // result. Filtering happens lazily, one locator at a time.
            IEnumerable<TrimmerLocator> all =
                ConfigFacadeUtils.GetAllLocators(trimmerQueryPath, systemProdRegs, trimmerSpecRepository.Trimmers);
            foreach (var locator in all)
            {
                // Throws if the locator's unit and name do not resolve to exactly one spec.
                TrimmerDefinition trimmer = GetTrimmerDefinition(locator);
                // A new arguments object per locator keeps one candidate's state out of the next.
                // VerifyLocator still overwrites Locator before restrictions are evaluated.
                var restrictionArguments = new RestrictionArguments
                {
                    QueryVariabilityModel = variabilityModel,
                    QueryHipcModel = hipcModel,
                    HIKey = trimmer.HiKey,
                    ProgramCount = ConfigFacadeUtils.GetProgramCount(trimmer),
                    InstrumentSelection = trimmer.InstrumentSelectionData,
                    ProdRegs = systemProdRegs,
                    Locator = locator,
                    PossibleValues = trimmer.StringConfig?.PossibleValues,
                    NonShadowCalculatedSides = trimmer.NonShadowCalculatedSides,
                };

                // Rejected locators are skipped silently here; the reason only goes to the debug
                // log inside VerifyLocator.
                if (VerifyLocator(locator, systemProdRegs, trimmer, restrictionArguments))
                {
                    yield return locator;
                }
            }
        }

        public IEnumerable<TrimmerLocator> GetTrimmerLocatorsWithoutRestrictions(string trimmerQueryPath,
            SystemProdRegs systemProdRegs)
        {
            // Returns the same candidates as GetTrimmerLocators, with no selection, restriction or
            // ProdReg checks.
            return
                ConfigFacadeUtils.GetAllLocators(trimmerQueryPath, systemProdRegs, trimmerSpecRepository.Trimmers);
        }

        public IEnumerable<TrimmerLocator> GetExpandedLocators(TrimmerLocator generalLocator,
            SystemProdRegs systemProdRegs, TrimmerSpec trimmerSpec, RestrictionArguments restrictionArguments)
        {
            // Every expanded locator is verified against the same restrictionArguments instance.
            // Because VerifyLocator overwrites its Locator, after enumeration that instance holds
            // whichever locator was checked last.
            return ConfigFacadeUtils.ExpandLocator(generalLocator, systemProdRegs, trimmerSpec)
                .Where(l => VerifyLocator(l, systemProdRegs, GetTrimmerDefinition(l, trimmerSpec), restrictionArguments));
        }

        public bool IsReadOnly(TrimmerDefinition trimmerDefinition, RestrictionArguments arguments)
        {
            // Returns false when the definition has no spec or the spec has no restrictions list;
            // otherwise true as soon as any single restriction reports read-only.
            return trimmerDefinition.Trimmer?.Restrictions != null &&
                   trimmerDefinition.Trimmer.Restrictions.Any(item => item.IsReadOnly(arguments));
        }

        public bool IsEmpty(TrimmerDefinition trimmerDefinition, RestrictionArguments arguments)
        {
            // Same shape as IsReadOnly: any one restriction reporting empty is enough, and a
            // missing spec or restrictions list gives false.
            return trimmerDefinition.Trimmer?.Restrictions != null &&
                   trimmerDefinition.Trimmer.Restrictions.Any(item => item.IsEmpty(arguments));
        }

        public bool RestrictionApplicable(TrimmerDefinition trimmerDefinition, RestrictionArguments arguments)
        {
            // VerifyLocator uses this to drop a locator when any restriction applies.
            return trimmerDefinition.Trimmer?.Restrictions != null &&
                   trimmerDefinition.Trimmer.Restrictions.Any(item => item.Applicable(arguments));
        }

        public TrimmerDefinition GetTrimmerDefinition(TrimmerLocator trimmerLocator)
        {
            // Filtering by unit first and then requiring a single name match means specs may
            // repeat a name across units. A duplicate unit-and-name pair throws.
            var trimmerSpec = trimmerSpecRepository.Trimmers
                .Where(r => r.TrimmerUnit == trimmerLocator.Unit)
                .Single(r => r.TrimmerName == trimmerLocator.Name);
            return GetTrimmerDefinition(trimmerLocator, trimmerSpec);
        }

        private TrimmerDefinition GetTrimmerDefinition(TrimmerLocator trimmerLocator, TrimmerSpec trimmerSpec)
        {
            // The session data is shared by reference across all definitions. Side and program
            // slot come from the locator.
            var definition = new TrimmerDefinition
            {
                Trimmer = trimmerSpec,
                ClientData = clientData,
                Side = trimmerLocator.Side,
                InstrumentSelectionData = selectionData,
                ProgramSlot = trimmerLocator.ProgramSlot,
                TemporaryData = temporaryData,
                GainsBlockedData = gainsBlockedData
            };

            switch (trimmerSpec.TrimmerType)
            {
                case TrimmerType.Matrix:
                {
                    var matrixConfig = trimmerSpecRepository.MatrixConfig.Single(r => r.ConfigName == trimmerSpec.ConfigName);
                    // The named selector wins; for example, a config naming a selector that is not
                    // registered falls back to the default one.
                    var selector = matrixValuesSelectors.SingleOrDefault(item => item.Name.Equals(matrixConfig.ValueSelectorName)) ??
                        matrixValuesSelectors.Single(item => item.Name.Equals("DefaultValuesSelector"));
                    // Matrix and range selectors get null for the ProdReg argument. Only the
                    // string branch passes the spec's ProdReg.
                    var selectorArguments = new PossibleValuesSelectorArguments(selectionData, trimmerLocator, null);
                    definition.MatrixConfig = selector.GetValues(matrixConfig, selectorArguments);
                    break;
                }
                case TrimmerType.String:
                {
                    StringTrimmerConfig trimmerConfig =
                        trimmerSpecRepository.StringConfig.Single(r => r.ConfigName == trimmerSpec.ConfigName);
                    IPossibleStringValuesSelector valuesSelector =
                        stringValuesSelectors.SingleOrDefault(item => item.Name.Equals(trimmerConfig.ValueSelectorName)) ??
                        stringValuesSelectors.Single(item => item.Name.Equals("DefaultValuesSelector"));
                    var selectorArgument = new PossibleValuesSelectorArguments(selectionData, trimmerLocator,
                        trimmerSpec.ProdReg);
                    definition.StringConfig = valuesSelector.GetValues(trimmerConfig, selectorArgument);
                    // Stays null when the config has no metadata mappings. Otherwise there is one
                    // entry per mapping key, each tied to this locator, with the value cloned and
                    // cast to double[].
                    definition.Metadata = trimmerConfig.MetaDataMappings?
                        .Select(m => new TrimmerMetaData
                        {
                            Locator = trimmerLocator,
                            PossibleValue = m.Key,
                            Metadata = m.Value.Clone() as double[]
                        })
                        .ToArray();
                    break;
                }
                case TrimmerType.Range:
                {
                    RangeTrimmerConfig trimmerConfig =
                        trimmerSpecRepository.RangeConfig.Single(r => r.ConfigName == trimmerSpec.ConfigName);
                    IPossibleRangeValuesSelector valuesSelector =
                        rangeValuesSelectors.SingleOrDefault(item => item.Name.Equals(trimmerConfig.ValueSelectorName)) ??
                        rangeValuesSelectors.Single(item => item.Name.Equals("DefaultValuesSelector"));
                    var selectorArgument = new PossibleValuesSelectorArguments(selectionData, trimmerLocator, null);
                    definition.RangeConfig = valuesSelector.GetValues(trimmerConfig, selectorArgument);
                    break;
                }
                default:
                    // A spec whose TrimmerType is not Matrix, String or Range cannot produce a
                    // definition.
                    throw new InvalidOperationException("Unknown trimmer type");
            }

            return definition;
        }

        /// <summary>
        /// Yields nothing when the locator is null or invalid, or when the changed trimmer's spec
        /// has no ProdReg. The overlap tests compare other specs against
        /// changedTrimmerProdRegsLocators, not against the changed trimmer's own ProdReg
        /// definitions.
        /// </summary>
        public IEnumerable<TrimmerLocator> GetRelatedTrimmers(TrimmerLocator locator, TrimmerDefinition trimmerDefinition, HiProdRegsLocator[] changedTrimmerProdRegsLocators, RestrictionArguments restrictionArguments)
        {
            ProdRegDefinition[] prodRegDefinitions = trimmerDefinition.Trimmer.ProdReg;

            if (locator != null && locator.IsValid())
            {
                if (prodRegDefinitions == null)
                {
                    yield break;
                }

                foreach (TrimmerSpec otherTrimmerSpec in trimmerSpecRepository.Trimmers)
                {
                    // Specs with neither normal nor read-only ProdRegs are skipped entirely, even
                    // if their restrictions list InvalidateWhenProdRegsChanges entries.
                    if (otherTrimmerSpec.ProdReg != null || otherTrimmerSpec.ReadOnlyProdReg != null)
                    {
                        // A spec is related if its normal ProdRegs or its read-only ProdRegs
                        // overlap the changed locators; either one suffices.
                        var hasCommonNormalProdRegsLocators =
                            ConfigFacadeUtils.HasCommonElements(otherTrimmerSpec.ProdReg, changedTrimmerProdRegsLocators);
                        var hasCommonReadOnlyProdRegsLocators =
                            ConfigFacadeUtils.HasCommonElements(otherTrimmerSpec.ReadOnlyProdReg, changedTrimmerProdRegsLocators);
                        if (!hasCommonNormalProdRegsLocators && !hasCommonReadOnlyProdRegsLocators)
                        {
                            // A trimmer sharing no ProdReg with the change still counts as related
                            // if any of its restrictions lists one of the changed ProdRegs under
                            // InvalidateWhenProdRegsChanges. Wrapping that list in a
                            // ProdRegDefinition reuses the same overlap check. A spec without a
                            // restrictions list is not related this way.
                            if (otherTrimmerSpec.Restrictions == null ||
                                !otherTrimmerSpec.Restrictions.Any(restriction =>
                                    restriction?.InvalidateWhenProdRegsChanges != null &&
                                    restriction.InvalidateWhenProdRegsChanges.Any() &&
                                    ConfigFacadeUtils.HasCommonElements(new[]
                                        {
                                            new ProdRegDefinition
                                            {
                                                ProdRegsLocators =
                                                    restriction.InvalidateWhenProdRegsChanges
                                            }
                                        },
                                        changedTrimmerProdRegsLocators)))
                            {
                                continue;
                            }
                        }
                        
                        // The related spec's locators are scoped to the triggering locator, taking
                        // its side and program slot where the spec's scope calls for them.
                        var trimmerLocators = CreateTrimmerLocatorsFromSpec(locator, otherTrimmerSpec, restrictionArguments);
                        foreach (var trimmerLocator in trimmerLocators)
                        {
                            yield return trimmerLocator;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs its checks in a fixed order: non-empty selection, no applicable restriction, all
        /// normal ProdRegs present, all read-only ProdRegs present. The first check that fails logs
        /// a debug message and returns false.
        /// </summary>
        private bool VerifyLocator(TrimmerLocator trimmerLocator, SystemProdRegs systemProdRegs,
            TrimmerDefinition trimmer, RestrictionArguments restrictionArguments)
        {
            if (selectionData == null || !selectionData.StrictSides().Any())
            {
                Logging?.Debug($"Trimmer {trimmerLocator} not available - empty selection");
                return false;
            }

            // Restrictions read the locator from the arguments, so it must be set before they are
            // evaluated. The change stays visible to the caller's object.
            restrictionArguments.Locator = trimmerLocator;
            if (RestrictionApplicable(trimmer, restrictionArguments))
            {
                Logging?.Debug($"Trimmer {trimmerLocator} not available - restricted");
                return false;
            }

            // ProdReg locators are resolved per locator against the system, so one spec can pass
            // for one side or slot and fail for another.
            IEnumerable<HiProdRegsLocator> trimmerProdRegs =
                trimmer.GetProdRegsLocators(trimmerLocator, systemProdRegs);
            IReadOnlyList<HiProdRegsLocator> missingProdRegsLocators =
                ProdRegsUtil.GetMissingProdRegs(systemProdRegs, trimmerProdRegs);
            if (missingProdRegsLocators.Any())
            {
                // All missing locators are joined into a single message, so one log line lists
                // every absent ProdReg.
                var missingProdRegs = string.Join(", ", missingProdRegsLocators);
                Logging?.Debug(
                    $"Trimmer {trimmerLocator} not available - the following ProdRegs cannot be found: {missingProdRegs}");
                return false;
            }

            // Read-only ProdRegs are checked separately and only after the normal ones, so when
            // both are missing only the normal ones are reported.
            IEnumerable<HiProdRegsLocator> trimmerReadOnlyProdRegs =
                trimmer.GetReadOnlyProdRegsLocators(trimmerLocator, systemProdRegs);
            IReadOnlyList<HiProdRegsLocator> missingReadOnlyProdRegsLocators =
                ProdRegsUtil.GetMissingProdRegs(systemProdRegs, trimmerReadOnlyProdRegs);
            if (missingReadOnlyProdRegsLocators.Any())
            {
                var missingReadOnlyProdRegs = string.Join(", ", missingReadOnlyProdRegsLocators);
                Logging?.Debug(
                    $"Trimmer {trimmerLocator} not available - the following ProdRegs (read only access) cannot be found: {missingReadOnlyProdRegs}");
                return false;
            }

            return true;
        }

        private IEnumerable<TrimmerLocator> CreateTrimmerLocatorsFromSpec(TrimmerLocator locator, TrimmerSpec trimmerSpec, RestrictionArguments restrictionArguments)
        {
            // Enum.Parse is case-sensitive here and throws if SystemPartScope is not the name of a
            // SystemPart value.
            var systemPart = (SystemPart)Enum.Parse(typeof(SystemPart), trimmerSpec.SystemPartScope);
            SystemPart? locatorSystemPart = systemPart;

            // Side is carried over only for BinauralSystem specs. For example, a locator with a
            // side plus a spec of any other system part gives a locator with a null side.
            StrictSide? locatorSide = systemPart == SystemPart.BinauralSystem ? locator.Side : null;
            // Program slot is carried over only when TrimmerScope is exactly "Program"; any other
            // scope gives a slot-independent locator.
            ProgramSlot? locatorProgramSlot = "Program".Equals(trimmerSpec.TrimmerScope) ? locator.ProgramSlot : null;

            var trimmerLocator =
                new TrimmerLocator(locatorSystemPart, locatorSide, locatorProgramSlot, trimmerSpec.TrimmerUnit, trimmerSpec.TrimmerName);
            // Expansion already verifies each locator through VerifyLocator, using
            // restrictionArguments.ProdRegs as the system ProdRegs.
            IEnumerable<TrimmerLocator> expanded =
                GetExpandedLocators(trimmerLocator, restrictionArguments.ProdRegs, trimmerSpec, restrictionArguments);

            foreach (var trimmerLocator1 in expanded)
            {
                // A spec with restrictions yields an expanded locator only when none of its
                // restrictions apply with Locator set to that locator; without restrictions every
                // expanded locator is yielded.
                if (trimmerSpec.Restrictions != null)
                {
                    restrictionArguments.Locator = trimmerLocator1;
                    if (!trimmerSpec.Restrictions.Any(restriction => restriction.Applicable(restrictionArguments)))
                    {
                        yield return trimmerLocator1;
                    }
                }
                else
                {
                    yield return trimmerLocator1;
                }
            }
        }
    }
}
