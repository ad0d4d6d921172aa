/*
 * Works out, per side of a session's instrument selection, which program templates can go into
 * instrument slots, which fitting rationales are selectable, and how many programs each side
 * holds. GetAvailableConfigurations merges the templates offered on every side into one list with
 * one entry per template name. NotCompatibleWithHI checks a chosen slot setup against that list,
 * and PrepareConfigurationToCopy builds on GetInstrumentUserPrograms.
 * ProgramChangePossibleBinaurally decides both whether shadowable templates may be placed on a
 * side and whether that side gets more than one slot. All instrument data is read through the
 * injected configuration accessor, and the class holds no per-session state.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    /// <summary>
    /// Exported as one shared instance, so every session-specific value has to arrive through the
    /// SessionData arguments rather than being kept in fields.
    /// </summary>
    [Export(typeof(ISessionInterpreter), IsSingleton = true)]
    internal class SessionInterpreter : ISessionInterpreter, ILoggable
    {
        /// <summary>
        /// Supplies program templates, rationales, possible slots, slot counts and gain experience,
        /// each looked up by instrument key.
        /// </summary>
        private readonly IConfigurationAccessor configurationAccessor;

        /// <summary>
        /// Stays null when no logger is supplied, because the import is optional.
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public SessionInterpreter(IConfigurationAccessor configurationAccessor,
            [Instance(IsOptional = true)] ILogging<SessionInterpreter> logging = null)
        {
            this.configurationAccessor = configurationAccessor;
            Logging = logging;
        }

        /// <summary>
        /// Returns true when no available template matches the chosen program and rationale, or
        /// when the match is offered on none of the sides in the configuration. For example, a
        /// left-only setup whose template is offered only on the right gives true.
        /// </summary>
        public bool NotCompatibleWithHI(Sideable<SlotConfiguration> configuration, SessionData data)
        {
            var availableConfigurations = GetAvailableConfigurations(data);
            // The first side that is not a shadow gives the program and rationale; the other side
            // is assumed to hold the same setup or its shadow.
            var slotConfigSide = configuration.AsEnumerable().FirstOrDefault(config => !config.ProgramValue.IsShadow && config.ProgramValue.Name != ProgramManagerConstants.ShadowProgramName)
                ?? configuration.Value(configuration.StrictSides().First());
            // An entry matches when its program name equals the selected one and either no
            // rationale is chosen or it offers the chosen rationale.
            var selectedProgramConfiguration =
                availableConfigurations.FirstOrDefault(
                    config => config.ProgramValue.Name.Equals(slotConfigSide.ProgramValue.Name) && (slotConfigSide.RationaleValue == null
                        || config.Rationales.Any(rationale => rationale.Name.Equals(slotConfigSide.RationaleValue.Name))));
            return selectedProgramConfiguration == null || !configuration.StrictSides().Any(
                side => selectedProgramConfiguration.PossibleSides.Contains(side));
        }

        /// <summary>
        /// Sides are visited in StrictSides order, and the first side that offers a template
        /// creates its entry with that side's rationales, slots and CanBeBasedOnP1. Later sides
        /// only add themselves to PossibleSides. For example, left offering A and B with right
        /// offering B and C yields A{Left}, B{Left, Right} and C{Right}.
        /// </summary>
        public List<ProgramConfig> GetAvailableConfigurations(SessionData data)
        {
            List<ProgramConfig> programConfigurations = new List<ProgramConfig>();
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var instrument = data.InstrumentSelection.Value(side);
                var templates = configurationAccessor.GetUserProgramTemplates(instrument.InstrumentKey);
                // A side whose templates cannot be read contributes nothing, and the remaining
                // sides are still processed.
                if (templates == null)
                {
                    this.Log().LogWarn("Can't get program templates", data.SessionId);
                    continue;
                }
                foreach (var template in templates)
                {
                    if (programConfigurations.Any(item => item.ProgramValue.Name.Equals(template)))
                    {
                        // Single cannot find two matches, because a name that already exists
                        // always takes this branch and never adds a second entry.
                        ProgramConfig alreadyExistingConfig = programConfigurations.Single(item =>
                            item.ProgramValue.Name.Equals(template));
                        if (!alreadyExistingConfig.PossibleSides.Contains(side))
                        {
                            // A shadowable template is not extended to a side that cannot change
                            // programs on its own or through the other side.
                            if (alreadyExistingConfig.IsShadowAble && !ProgramChangePossibleBinaurally(data, side))
                            {
                                continue;
                            }
                            // The PossibleSides array is replaced with a new one instead of being
                            // changed in place.
                            List<StrictSide> updatedPossibleSides = new List<StrictSide>(alreadyExistingConfig.PossibleSides);
                            updatedPossibleSides.Add(side);
                            alreadyExistingConfig.PossibleSides = updatedPossibleSides.ToArray();
                        }
                        continue;
                    }
                    string[] rationales = configurationAccessor.GetRationales(instrument.InstrumentKey, template);
                    string[] possibleSlots = configurationAccessor.GetPossibleSlots(instrument.InstrumentKey, template);
                    // With no slots, the template is skipped for this side only. A later side can
                    // still create the entry, whereas missing rationales are allowed and leave
                    // Rationales null.
                    if (possibleSlots == null)
                    {
                        this.Log().LogWarn("Program template does not have any possible slots", data.SessionId);
                        continue;
                    }
                    // The transducer flag applies to the whole session, while the real-ear angle
                    // is read per side. Either flag disables the rationales that are not exempt.
                    bool hasFreeField90Transducer = data?.ClientData?.ClinicalPatient?.Audiometry?.AudiometryTransducer == AudiometryTransducer.FreeField90Degree;
                    bool hasRealEarMeasurement90Degree = data?.ClientData?.ClinicalPatient?.RealEarData?.Value(side)?.FreeFieldAngle == FreeFieldAngle.FreeField90Degree;
                    ProgramConfig programconfiguration = new ProgramConfig
                    {
                        PossibleSides = new StrictSide[] { side },
                        ProgramValue = new ProgramTemplate { Name = template },
                        Rationales = GetRationales(rationales, hasFreeField90Transducer, hasRealEarMeasurement90Degree),
                        PossibleSlots = possibleSlots.Select(item => item.ConfigurationStringToProgramSlot()).ToArray(),
                        IsShadowAble = ProgramManagerConstants.ShadowablePrograms.Contains(template),
                        CanBeBasedOnP1 = this.CanBeBasedOnP1(instrument.InstrumentKey, template),
                    };
                    // The entry is still added with no sides, so the name is reserved and a later
                    // side that passes the binaural check can add itself.
                    if (programconfiguration.IsShadowAble && !ProgramChangePossibleBinaurally(data, side))
                    {
                        programconfiguration.PossibleSides = System.Array.Empty<StrictSide>();
                    }
                    programConfigurations.Add(programconfiguration);
                }
            }
            return programConfigurations;
        }

        /// <summary>
        /// Returns true when the instrument reports no gain experience for the template, or reports
        /// the None value.
        /// </summary>
        public bool CanBeBasedOnP1(HipcConfiguration instrumentKey, string template)
        {
            string normalizedValue = this.configurationAccessor.GetGainExperience(instrumentKey, template);
            return normalizedValue == null || normalizedValue == "PTM.GainExperience.None";
        }

        private Rationale[] GetRationales(
            string[] rationales,
            bool hasFreeField90Transducer,
            bool hasRealEarMeasurement90Degree)
        {
            // A null rationale list gives null, not an empty array.
            if (rationales == null)
            {
                return null;
            }

            return rationales
                .Select(item => new Rationale
                {
                    Name = item,
                    IsSelectable =
                        IsRationaleSelectable(item, hasFreeField90Transducer, hasRealEarMeasurement90Degree),
                }).ToArray();
        }

        /// <summary>
        /// The two DSL rationales listed below are always selectable. Any other rationale is
        /// disabled with the 90-degree reason when either flag is set. For example, any other name
        /// with only the real-ear flag set gives Value false.
        /// </summary>
        private static IsSelectable IsRationaleSelectable(
            string rationaleName,
            bool hasFreeField90Transducer,
            bool hasRealEarMeasurement90Degree)
        {
            if (rationaleName == "FVM.FittingRationale.DSL50aAdult" || rationaleName == "FVM.FittingRationale.DSL50aPaed")
            {
                return new IsSelectable { Value = true, Reason = RationaleLimitation.None };
            }

            if (hasFreeField90Transducer || hasRealEarMeasurement90Degree)
            {
                return new IsSelectable { Value = false, Reason = RationaleLimitation.DisabledBecauseOf90Degree };
            }

            return new IsSelectable { Value = true, Reason = RationaleLimitation.None };
        }

        /// <summary>
        /// Takes the largest ProgramSetups length across sides rather than the sum, so left 4 and
        /// right 3 give 4. With no sides the result is 0.
        /// </summary>
        public int CountAllPrograms(SessionData data)
        {
            int programCount = 0;
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var instrumentProgram = data.InstrumentSelection.Value(side).Programs;
                if (programCount < instrumentProgram.ProgramSetups.Length)
                {
                    programCount = instrumentProgram.ProgramSetups.Length;
                }
            }
            return programCount;
        }

        /// <summary>
        /// Same maximum-over-sides rule, but counts only the user programs built by
        /// GetInstrumentUserPrograms.
        /// </summary>
        public int CountUserPrograms(SessionData data)
        {
            int programCount = 0;
            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var instrumentProgram = GetInstrumentUserPrograms(data, side);
                if (programCount < instrumentProgram.Programs.Length)
                {
                    programCount = instrumentProgram.Programs.Length;
                }
            }
            return programCount;
        }

        /// <summary>
        /// Reads the setups at indices below ProgramSetups.CountUserPrograms() and turns each one
        /// into a slot configuration.
        /// </summary>
        public InstrumentPrograms GetInstrumentUserPrograms(SessionData data, StrictSide side)
        {
            var instrumentUserPrograms = new InstrumentPrograms();
            var instrument = data.InstrumentSelection.Value(side);
            instrumentUserPrograms.MaxSlotCount = configurationAccessor.GetSlotCount(instrument.InstrumentKey);
            // A side that cannot change programs binaurally is limited to one slot, whatever the
            // instrument reports.
            if (!ProgramChangePossibleBinaurally(data, side))
            {
                instrumentUserPrograms.MaxSlotCount = 1;
            }
            Dictionary<ProgramId, SlotConfiguration> instrumentConfigurationsById = new Dictionary<ProgramId, SlotConfiguration>();
            for (int index = 0; index < instrument.Programs.ProgramSetups.CountUserPrograms(); index++)
            {
                var programSetup = instrument.Programs.ProgramSetups[index];
                var currentSlotConfiguration = new SlotConfiguration
                {
                    ProgramValue = new ProgramTemplate() { Name = programSetup.ProgramTemplate },
                    RationaleValue = programSetup.RationaleName == null ? null : new Rationale() { Name = programSetup.RationaleName },
                };
                // Only general templates keep their rationale.
                if (!currentSlotConfiguration.ProgramValue.Name.IsProgramTemplateGeneral())
                {
                    currentSlotConfiguration.RationaleValue = null;
                }
                // The shadow flag is derived from the template name alone.
                if (currentSlotConfiguration.ProgramValue.Name.Equals("PTM.Template.ShadowCalculated"))
                {
                    currentSlotConfiguration.ProgramValue.IsShadow = true;
                }

                // Dictionary.Add throws if two setups share a ProgramId.
                instrumentConfigurationsById.Add(programSetup.ProgramId, currentSlotConfiguration);
            }
            // The result is ordered by ProgramId, not by setup position.
            instrumentUserPrograms.Programs =
                instrumentConfigurationsById.OrderBy(item => item.Key).Select(item => item.Value).ToArray();
            return instrumentUserPrograms;
        }

        /// <summary>
        /// The destination is turned into a program number and the source into an index. The
        /// returned Sideable holds only the sides that were assigned.
        /// </summary>
        public Sideable<SlotConfiguration> PrepareConfigurationToCopy(SessionData data, ProgramSlot source, ProgramSlot destination)
        {
            Sideable<SlotConfiguration> instrumentPrograms = new Sideable<SlotConfiguration>();
            int destinationIndex = destination.SlotToProgramNumber();
            int sourceIndex = source.SlotToIndex();

            // The bound is checked here only against the first side; the loop below skips a side
            // with fewer user programs.
            if (GetInstrumentUserPrograms(data, data.InstrumentSelection.StrictSides().First()).Programs.Length <= sourceIndex)
            {
                return instrumentPrograms;
            }

            foreach (var side in data.InstrumentSelection.StrictSides())
            {
                var userPrograms = GetInstrumentUserPrograms(data, side).Programs;
                if (userPrograms.Length <= sourceIndex)
                {
                    continue;
                }
                var programToCopy = userPrograms[sourceIndex];
                // Because && binds tighter than ||, a shadow-calculated source is assigned
                // regardless of slot count or binaural ability. For example, with a slot count of
                // 4 and destination number 5, a side is assigned only if the source is
                // shadow-calculated.
                if (configurationAccessor.GetSlotCount(data.InstrumentSelection.Value(side).InstrumentKey) >= destinationIndex
                    && ProgramChangePossibleBinaurally(data, side) || programToCopy.ProgramValue.Name == "PTM.Template.ShadowCalculated")
                {
                    instrumentPrograms.Assign(side, programToCopy);
                }
            }
            return instrumentPrograms;
        }

        /// <summary>
        /// A side can change programs if it has its own push button or wireless link. Failing that,
        /// it can when both sides have a near-link radio and the opposite side has one of those
        /// controls.
        /// </summary>
        public bool ProgramChangePossibleBinaurally(SessionData data, StrictSide side)
        {
            return HasPushButtonOrBLE(data.InstrumentSelection.Value(side)) ||
                (BothSidesHaveNearlink(data) && HasPushButtonOrBLE(data.InstrumentSelection.Value(side.Flip())));
        }

        private static bool HasPushButtonOrBLE(InstrumentSelectionData instrument)
        {
            // Either a push button other than None or wireless RF set to Yes is enough.
            return instrument.InstrumentKey.PushButton() != "HIPC.PushButton.None" ||
                instrument.InstrumentKey.WirelessRF() == "HIPC.WirelessRF.Yes";
        }

        private static bool BothSidesHaveNearlink(SessionData data)
        {
            // With only one side selected this always returns false.
            if (data.InstrumentSelection.HasBoth())
            {
                return data.InstrumentSelection.AsEnumerable().All(
                    instrument => instrument.InstrumentKey.NearLinkRadio() != "HIPC.NearlinkRadio.None");
            }
            return false;
        }
    }
}
