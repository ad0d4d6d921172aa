/*
 * Brings a binaural fitting session into a consistent left/right state and reports what still
 * conflicts. LegalizeDataInSession runs a fixed chain of repair steps that each edit the shared
 * SessionData in place and return whether they changed it, and it ORs those flags into one result.
 * The broadband and DAIFM steps share one lazily built pair of prescribed product registers
 * through a ref parameter. Only these two steps call GetPrescribedProdRegs, which combines
 * single-side and binaural prescriptions. The binaural validation engine then lists the remaining
 * conflicts, and a tinnitus conflict is appended when the tinnitus check flagged one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// Registered as a singleton, so one instance serves every call; the fields hold only injected
    /// services, and all per-session state travels through parameters.
    /// </summary>
    [Export(new[] { typeof(IValidateBinauralSettings) }, IsSingleton = true)]
    internal class ValidateBinauralSettings : IValidateBinauralSettings, ILoggable
    {
        private readonly IProgramEngine programEngine;
        private readonly IPrescriptionEngine prescriptionEngine;
        private readonly IBinauralSettingsValidationEngine binauralSettingsValidationEngine;
        private readonly IQueryVariabilityModel queryVariabilityModel;
        private readonly IValidateLocalControls localControlValidation;
        // Program template name that marks a shadow-calculated program;
        // RemoveIllegalShadowProgramsInBinauralFitting compares it with exact, case-sensitive
        // equality.
        private const string PtmShadowCalculatedTemplate = "PTM.Template.ShadowCalculated";
        // Variability feature that is queried per instrument; GetVariants must yield exactly one
        // variant for it, or Single throws.
        private const string FvmTinnitus = "FVM.TinnitusTreatment";
        private const string FvmTinnitusAvailable = "FVM.TinnitusTreatment.Available";
        // Register name that is matched case-insensitively in GetSensorFusedAudiologyProdRegs,
        // unlike the other names here, which use ==.
        private const string SensorFusedAudiologyControl = "SensorFusedAudiologyControl";
        // Value written to both sides of a program whose sensor-fused audiology values disagree.
        private const string SensorFusedAudiologyControlOff = "Off";
        // Unit and register names and values that HandleCROSSettings forces on every session to
        // switch CROS streaming off.
        private const string BinauralStreamingUnit = "BinauralStreaming";
        private const string BinauralStreamingModeProperty = "Mode";
        private const string InputSourceUnit = "InputSource";
        private const string CrosSourceMixingProperty = "CrosSourceMixing";
        private const string MicOnlyValue = "MicOnly";
        private const string CrosStreamBalanceProperty = "CrosStreamBalance";
        private const string CrosDisableValue = "Off";

        // Stays null when no logger is injected, because the constructor import is optional.
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public ValidateBinauralSettings(IProgramEngine programEngine,
            IPrescriptionEngine prescriptionEngine,
            IBinauralSettingsValidationEngine binauralSettingsValidationEngine,
            IQueryVariabilityModel queryVariabilityModel,
            IValidateLocalControls localControlValidation,
            [Instance(IsOptional = true)] ILogging<ValidateBinauralSettings> logging = null)
        {
            Logging = logging;
            this.programEngine = programEngine;
            this.prescriptionEngine = prescriptionEngine;
            this.binauralSettingsValidationEngine = binauralSettingsValidationEngine;
            this.queryVariabilityModel = queryVariabilityModel;
            this.localControlValidation = localControlValidation;
        }

        public SessionSettingsValidationResult LegalizeDataInSession(SessionData sessionData)
        {
            // Bool |= does not short-circuit, so every step below runs even after an earlier step
            // has already reported a change.
            bool hasChanged = false;

            // Null means the prescription has not been computed yet; the broadband step fills it
            // on demand, and the DAIFM step recomputes and replaces it whenever it acts.
            Sideable<HIProdRegs> prescribedProdRegs = null;

            hasChanged |= RemoveIllegalShadowProgramsInBinauralFitting(sessionData);

            hasChanged |= AutophoneShadow.AddAutophoneShadow(sessionData, prescriptionEngine);

            // This step never edits the session and always returns false; its only effect is the
            // out flag, which adds a conflict entry further down.
            hasChanged |= HandleIncompatibleTinnitusAvailability(sessionData, out var tinnitusForcedOff);

            hasChanged |= HandleIncompatibleBinauralBroadBandSettings(sessionData, ref prescribedProdRegs);

            hasChanged |= HandleIncompatibleDAIFMSettings(sessionData, ref prescribedProdRegs);

            hasChanged |= HandleIncompatibleReugMeasurementSetup(sessionData);

            hasChanged |= localControlValidation.Validate(sessionData);

            hasChanged |= HandleCROSSettings(sessionData);

            hasChanged |= InfoMicPathValidator.ValidateInfoMicPathSettings(sessionData);

            hasChanged |= InfoProgramTemplateValidator.ValidateProgramTemplateSettings(sessionData);

            hasChanged |= SynchronizeSensorFusedAudiologyValues(sessionData);

            // The engine's result may be null, so the list stays null unless the tinnitus flag
            // forces a list to exist.
            var incompatibilities = binauralSettingsValidationEngine.ValidateBinauralSettings(sessionData)?.ToList();

            if (tinnitusForcedOff)
            {
                incompatibilities = incompatibilities ?? new List<BinauralSettingsType>();
                incompatibilities.Add(BinauralSettingsType.TinnitusAvailabilityConflict);
            }

            return new SessionSettingsValidationResult(incompatibilities, hasChanged);
        }

        // Pairs each left SensorFusedAudiologyControl register with the right register for the
        // same program. Where the two values differ, both are set to Off. For example, if left P2
        // and right P2 hold different values, both become Off and true is returned, while agreeing
        // programs are left untouched.
        internal static bool SynchronizeSensorFusedAudiologyValues(SessionData sessionData)
        {
            bool hasChanged = false;

            var sfaProdregsValues = new Sideable<IEnumerable<StringProdRegs>>
            {
                Left = GetSensorFusedAudiologyProdRegs(sessionData, StrictSide.Left),
                Right = GetSensorFusedAudiologyProdRegs(sessionData, StrictSide.Right)
            };

            // Nothing to synchronise unless both sides exist and each has at least one such
            // register.
            if (!sfaProdregsValues.HasBoth() || !sfaProdregsValues.Left.Any() || !sfaProdregsValues.Right.Any())
            {
                return false;
            }

            // SingleOrDefault throws if the right side has two registers for one program, and left
            // registers with no right partner are skipped. The left value is cast so that the
            // ProdRegsValue.ValueEquals comparison is used.
            foreach (var binauralValue in sfaProdregsValues.Left
                         .Select(left => new { left, right = sfaProdregsValues.Right.SingleOrDefault(rightValue => rightValue.Locator.ProgramId == left.Locator.ProgramId) })
                         .Where(a => !(a.right is null) && !((ProdRegsValue)(a.left)).ValueEquals(a.right))
                         .Select(a => (a.left, a.right)))
            {
                binauralValue.Item1.Value = SensorFusedAudiologyControlOff;
                binauralValue.Item2.Value = SensorFusedAudiologyControlOff;
                hasChanged = true;
            }

            return hasChanged;
        }

        // Filters the side's registers by name; the as-cast yields null for a register of that
        // name that is not a StringProdRegs.
        private static IEnumerable<StringProdRegs> GetSensorFusedAudiologyProdRegs(SessionData sessionData, StrictSide side)
        {
            return sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProdRegs()
                .Where(prodRegsValue =>
                    prodRegsValue.Name.Equals(SensorFusedAudiologyControl,
                        StringComparison.InvariantCultureIgnoreCase)).Select(prodRegsValue => prodRegsValue as StringProdRegs);
        }

        // Deletes user programs P4 to P2 when every side that has the slot uses the
        // shadow-calculated template. For example, if left P3 is shadow-calculated and right P3 is
        // a normal template, P3 is kept.
        internal bool RemoveIllegalShadowProgramsInBinauralFitting(SessionData sessionData)
        {
            var hasChanged = false;
            // Slots are visited from P4 down to P2 so that deleting a lower slot
            // cannot shift a higher slot that is still to be checked.
            foreach (var programId in new[] { ProgramId.P4, ProgramId.P3, ProgramId.P2 })
            {
                var programSetups = new Sideable<ProgramSetup>
                {
                    Left = sessionData.InstrumentSelection.Left.Programs[programId],
                    Right = sessionData.InstrumentSelection.Right.Programs[programId]
                };
                // Despite its name, this is true when at least one side has a setup in this slot,
                // and it guards All against an empty sequence.
                bool bothProgramsExist = programSetups.HasBoth() || programSetups.HasOne();
                if (bothProgramsExist && programSetups.AsEnumerable().All(pr => pr.ProgramTemplate == PtmShadowCalculatedTemplate))
                {
                    // The slot is deleted through the program engine, and its reported change is
                    // ORed into the result.
                    hasChanged |= programEngine.Delete(sessionData, programId.ToProgramSlot());
                }
            }

            return hasChanged;
        }

        // Compares tinnitus-treatment availability between the two instruments. When exactly one
        // side offers it and tinnitus is on in any program there, the out flag is set and a
        // message is logged. The session is not edited, so the method always returns false.
        private bool HandleIncompatibleTinnitusAvailability(SessionData sessionData, out bool tinnitusForcedOff)
        {
            tinnitusForcedOff = false;

            var instrumentSelections = sessionData?.InstrumentSelection;
            // A one-sided fitting has no binaural conflict, so the out flag stays false.
            if (instrumentSelections == null || !instrumentSelections.HasBoth())
            {
                return false;
            }

            var hasTinnitusAvTreatment = new Sideable<bool>
            {
                Left = queryVariabilityModel.GetVariants(instrumentSelections.Left.InstrumentKey.ToHearingDeviceConfiguration(), FvmTinnitus).Single() == FvmTinnitusAvailable,
                Right = queryVariabilityModel.GetVariants(instrumentSelections.Right.InstrumentKey.ToHearingDeviceConfiguration(), FvmTinnitus).Single() == FvmTinnitusAvailable
            };

            // No incompatibility
            if (hasTinnitusAvTreatment.Left == hasTinnitusAvTreatment.Right)
            {
                return false;
            }

            // The side that does support tinnitus is the one checked. For example, with left
            // available and right not, Left is checked and the log text names Right through Flip.
            StrictSide incompatibleSide = hasTinnitusAvTreatment.Left ? StrictSide.Left : StrictSide.Right;

            tinnitusForcedOff = ValidateSettingsHelper.IsTinnitusOnInAnyProgram(sessionData, incompatibleSide);
            if (tinnitusForcedOff)
            {
                string message = FormattableString.Invariant($"Tinnitus is Forced Off on {incompatibleSide.Flip().ToString()} side. The instrument on the other side does not support Tinnitus.");
                this.Log().Info(message);
            }

            return false;
        }

        // Resolves differing BinauralMasterControl values between the sides by writing the left
        // prescribed value through ValidateSettingsHelper, logging only when that reports a
        // change.
        private bool HandleIncompatibleBinauralBroadBandSettings(
            SessionData sessionData,
            ref Sideable<HIProdRegs> prescribedProdRegs)
        {
            var instrumentSelections = sessionData?.InstrumentSelection;
            if (instrumentSelections == null || !instrumentSelections.HasBoth())
            {
                return false;
            }

            var broadBandMode = ValidateSettingsHelper.GetGeneralStringProdRegs(
                sessionData,
                "BinauralCoordination",
                "BinauralMasterControl");

            bool isBinauralBroadBandEqual = broadBandMode.Left == broadBandMode.Right;

            if (isBinauralBroadBandEqual)
            {
                return false;
            }

            // The prescription is computed once and handed back to the caller through ref, so a
            // later step can reuse it.
            if (prescribedProdRegs == null)
            {
                prescribedProdRegs = GetPrescribedProdRegs(sessionData);
            }

            // Only the left prescribed value is used; it is null when the unit or register is
            // absent, and the method then leaves the session unchanged.
            string prodRegsBinauralBroadBand =
                prescribedProdRegs.Left.GeneralUnits
                    .FirstOrDefault(p => p.Name == "BinauralCoordination")
                    ?.StringValue
                    .FirstOrDefault(v => v.Name == "BinauralMasterControl")
                    ?.Value;
            if (prodRegsBinauralBroadBand == null)
            {
                return false;
            }

            bool hasChanged = false;

            hasChanged |= ValidateSettingsHelper.SetGeneralStringProdRegs(
                sessionData,
                "BinauralCoordination",
                "BinauralMasterControl",
                prodRegsBinauralBroadBand);

            if (hasChanged)
            {
                string message = FormattableString.Invariant($"Binaural Broadband conflict. Binaural Broadband have been reset to prescribed value: {prodRegsBinauralBroadBand}");
                this.Log().Info(message);
            }

            return hasChanged;
        }

        // When both sides have a ProgramControlRestrictions unit and the units differ, each side's
        // unit is replaced by a forced copy of its own prescribed unit.
        internal bool HandleIncompatibleDAIFMSettings(
            SessionData sessionData,
            ref Sideable<HIProdRegs> prescribedProdRegs)
        {
            var instrumentSelections = sessionData?.InstrumentSelection;

            if (instrumentSelections == null || !instrumentSelections.HasBoth())
            {
                return false;
            }

            // Copies are compared, so the equality check below works on snapshots and not on the
            // live units that are later overwritten.
            var daifmSettings =
                sessionData.HISystemConfiguration.HIProdRegs.Select(
                    hiProdRegs => hiProdRegs.GeneralUnits?.SingleOrDefault(p => p.Name == "ProgramControlRestrictions")
                        ?.Copy());

            // If either side lacks the unit, nothing is reset.
            if (!daifmSettings.HasBoth() ||
                (daifmSettings.HasBoth() && AreProdRegsUnitsEqual(daifmSettings.Left, daifmSettings.Right)))
            {
                return false;
            }

            // Always recomputed here, even when the broadband step already filled it; the fresh
            // value also flows back to the caller through ref.
            prescribedProdRegs = GetPrescribedProdRegs(sessionData);

            foreach (var strictSide in instrumentSelections.StrictSides())
            {
                var sourceProdRegs = prescribedProdRegs.Value(strictSide).GeneralUnits;
                var destinationProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(strictSide).GeneralUnits;
                CopyUnit(sourceProdRegs, destinationProdRegs, "ProgramControlRestrictions", forceCopy: true);
            }

            string message = FormattableString.Invariant($"Incompatible binaural DAIFM settings. DAIFM settings have been reset to prescribed values");
            this.Log().Info(message);

            return true;
        }

        // Two units are equal when they are the same reference or both null, have the same number
        // of string registers, and every register of A has a same-named register in B with an
        // equal value. Single throws if B lacks that name or has it twice.
        internal static bool AreProdRegsUnitsEqual(ProdRegsUnit prodRegsUnitA, ProdRegsUnit prodRegsUnitB)
        {
            if (prodRegsUnitA == prodRegsUnitB)
            {
                return true;
            }

            if (prodRegsUnitA == null || prodRegsUnitB == null)
            {
                return false;
            }

            if (prodRegsUnitA.StringValue.Length != prodRegsUnitB.StringValue.Length)
            {
                return false;
            }

            return prodRegsUnitA.
                ProdRegs().
                All(prodRegsValue => prodRegsUnitB.ProdRegs().Single(pB => pB.Name == prodRegsValue.Name).ValueEquals(prodRegsValue));
        }

        // When the sides' free-field angles differ, the angle from the more recently modified REUG
        // data wins. If left is older, it takes the right angle; if the dates are equal or left is
        // newer, right takes the left angle.
        private static bool HandleIncompatibleReugMeasurementSetup(SessionData sessionData)
        {
            if (sessionData.ClientData.ClinicalPatient.RealEarData.Value(StrictSide.Left).FreeFieldAngle ==
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(StrictSide.Right).FreeFieldAngle)
            {
                return false;
            }

            if (DateTime.Compare(sessionData.ClientData.ClinicalPatient.RealEarData.Value(StrictSide.Left).ModificationDateREUG, 
                    sessionData.ClientData.ClinicalPatient.RealEarData.Value(StrictSide.Right).ModificationDateREUG) < 0)
            {
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(StrictSide.Left).FreeFieldAngle =
                    sessionData.ClientData.ClinicalPatient.RealEarData.Value(StrictSide.Right).FreeFieldAngle;
            }
            else
            {
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(StrictSide.Right).FreeFieldAngle =
                    sessionData.ClientData.ClinicalPatient.RealEarData.Value(StrictSide.Left).FreeFieldAngle;
            }

            return true;
        }

        // On each selected side, sets BinauralStreaming Mode to Off. On user programs P1 to P4, it
        // also sets CrosSourceMixing to MicOnly and CrosStreamBalance to 0. True is returned if
        // any register had to change, and missing units or registers are skipped.
        internal static bool HandleCROSSettings(SessionData sessionData)
        {
            var hasChanged = false;
            // The stream balance is compared with 0 through this DoubleComparer instead of ==.
            var valueComparer = new DoubleComparer(0);

            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                ProdRegsUnit binauralStreamingUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                    .FirstOrDefault(u => u.Name == BinauralStreamingUnit);

                StringProdRegs modeProp = binauralStreamingUnit?.StringValue.FirstOrDefault(sv => sv.Name == BinauralStreamingModeProperty);
                if (modeProp != null && modeProp.Value != CrosDisableValue)
                {
                    modeProp.Value = CrosDisableValue;
                    hasChanged = true;
                }

                // Program units outside P1 to P4 keep their InputSource settings.
                var userPrograms = new[] { ProgramId.P1, ProgramId.P2, ProgramId.P3, ProgramId.P4 };

                foreach (ProgramProdRegs program in sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.Where(p => userPrograms.Contains(p.ProgramId)))
                {
                    ProdRegsUnit inputSourceUnit = program.ProgramUnits.FirstOrDefault(u => u.Name == InputSourceUnit);

                    if (inputSourceUnit != null)
                    {
                        StringProdRegs sourceMixProp = inputSourceUnit.StringValue?.FirstOrDefault(sv => sv.Name == CrosSourceMixingProperty);
                        if (sourceMixProp != null && sourceMixProp.Value != MicOnlyValue)
                        {
                            sourceMixProp.Value = MicOnlyValue;
                            hasChanged = true;
                        }

                        DoubleProdRegs streamBalanceProp = inputSourceUnit.DoubleValue?.FirstOrDefault(sv => sv.Name == CrosStreamBalanceProperty);
                        if (streamBalanceProp != null)
                        {
                            double thisGain = 0;
                            // Zero is written only when the comparer reports a difference, so an
                            // already-zero balance does not count as a change.
                            if (valueComparer.Compare(thisGain, streamBalanceProp.Value) != 0)
                            {
                                streamBalanceProp.Value = thisGain;
                                hasChanged = true;
                            }
                        }
                    }
                }
            }

            return hasChanged;
        }

        // Builds per-side prescribed registers. Each side is first prescribed on its own, and then
        // the BinauralCoordination and LocalControl units are replaced with units from a binaural
        // prescription that uses a P1-based program layout.
        private Sideable<HIProdRegs> GetPrescribedProdRegs(SessionData sessionData)
        {
            var prescribedProdRegs = new Sideable<HIProdRegs>();
            foreach (var strictSide in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Only this side is assigned, so the prescription engine receives a selection
                // holding just this instrument.
                var onlyThisSide = new Sideable<InstrumentSelectionData>();
                onlyThisSide.Assign(strictSide, sessionData.InstrumentSelection.Value(strictSide));

                var ret = prescriptionEngine.
                    PrescribeProdRegs(sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(), 
                        onlyThisSide, sessionData.HcpPreferences, PrescriptionEngine.AdaptationStep.Initial).HIProdRegs.
                    Value(strictSide);
                // Only the prescribed side's registers are kept from each single-side run.
                prescribedProdRegs.Assign(strictSide, ret);
            }

            // The program set is built from the left side's P1 only; First() below throws if
            // the left side has no P1.
            List<ProgramSetup> programSetups = sessionData.InstrumentSelection.Left.Programs.ProgramSetups.
                Where(ps => ps.ProgramId == ProgramId.P1).
                ToList();

            // P2 is added when either side has it, so both sides are prescribed with the
            // same program layout.
            if (sessionData.InstrumentSelection.AsEnumerable().Any(i => i.Programs.ProgramSetups.Any(ps => ps.ProgramId == ProgramId.P2)))
            {
                // Add program 1 setup if there is a program 1, as it is not possible to have program 1 on a single side.
                var p0 = programSetups.First().Copy();
                // The copy is relabeled so the prescription engine sees a P2 built from the
                // P1 setup.
                p0.ProgramId = ProgramId.P2;
                programSetups.Add(p0);
            }

            var instrumentSelectionProgram0Only = new Sideable<InstrumentSelectionData>();
            foreach (var strictSide in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Copies are prescribed so that the session's own program setups stay unchanged.
                var prog0Only = sessionData.InstrumentSelection.Value(strictSide).Copy();
                // Both sides get new arrays that hold the same ProgramSetup objects, giving them
                // an identical program layout.
                prog0Only.Programs.ProgramSetups = programSetups.ToArray();
                instrumentSelectionProgram0Only.Assign(strictSide, prog0Only);
            }

            var prodRegsForProgram0Only = prescriptionEngine.
                PrescribeProdRegs(sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                instrumentSelectionProgram0Only, sessionData.HcpPreferences, PrescriptionEngine.AdaptationStep.Initial);

            foreach (var strictSide in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Forced copies replace the single-side binaural units with those from the joint
                // prescription, whether or not they already match.
                CopyUnit(prodRegsForProgram0Only.HIProdRegs.Value(strictSide).GeneralUnits, prescribedProdRegs.Value(strictSide).GeneralUnits, "BinauralCoordination", true);
                CopyUnit(prodRegsForProgram0Only.HIProdRegs.Value(strictSide).GeneralUnits, prescribedProdRegs.Value(strictSide).GeneralUnits, "LocalControl", true);
            }

            return prescribedProdRegs;
        }

        // Replaces the destination's named unit with a copy of the source's, in the same array
        // slot. It returns silently when either array is null or either lacks the unit, and it
        // never appends, so the destination length is unchanged.
        private static void CopyUnit(ProdRegsUnit[] source, ProdRegsUnit[] destination,
            string unitName, bool forceCopy = false)
        {
            if (source == null)
            {
                return;
            }

            if (destination == null)
            {
                return;
            }

            var sourceIndex = Array.FindIndex(source, unit => unit.Name == unitName);
            if (sourceIndex == -1)
            {
                return;
            }

            var destinationIndex = Array.FindIndex(destination, unit => unit.Name == unitName);
            if (destinationIndex == -1)
            {
                return;
            }

            // Without forceCopy, an equal unit is left in place; the comparison uses Equals on
            // copies of both units.
            if (!forceCopy)
            {
                var sourceUnit = source[sourceIndex].Copy();
                var destinationUnit = destination[destinationIndex].Copy();
                if (sourceUnit.Equals(destinationUnit))
                {
                    return;
                }
            }

            // A copy is stored, so the destination does not share the unit object with the source.
            destination[destinationIndex] = source[sourceIndex].Copy();
        }
    }
}
