/*
 * Picks one earpiece identifier for one side of a hearing-instrument fitting and wraps it in an
 * AcousticOption. Prescribe sends children and adults into separate decision trees that branch on
 * hook, instrument style and the power category of the instrument's fitting level. Where a dome
 * could fit, the choice between open and bass dome comes from the audiogram plus a vent size
 * computed for a hypothetical fitting. For that fitting, the side's selection is copied with a
 * mocked earpiece and hook, passed to the soft-gain calculator, and sized by a calculator picked
 * by rationale name. Several branches ask the model service which earpieces the configuration
 * supports and fall back to a fixed identifier when the preferred one is absent.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
using System;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Registered as a single shared instance, so the injected services in the fields below serve
    /// every call on it.
    /// </summary>
    [Export(typeof(IEarPiecePrescriber), IsSingleton = true)]
    internal class EarPiecePrescriber : IEarPiecePrescriber, ILoggable
    {
        private readonly IAudiogramProcessingEngineService audiogramProcessing;
        private readonly IQueryHipcModel hipcModelService;
        private readonly IVentSoftGainCalculator ventSoftGainCalculator;
        private readonly IVentSizeCalculatorFactory ventSizeCalculatorFactory;
        private readonly IPowerCategoryProvider powerCategoryProvider;

        [ImportingConstructor]
        public EarPiecePrescriber(IAudiogramProcessingEngineService audiogramProcessing, IQueryHipcModel hipcModelService, IVentSoftGainCalculator ventSoftGainCalculator, IVentSizeCalculatorFactory ventSizeCalculatorFactory, IPowerCategoryProvider powerCategoryProvider,
            [Instance(IsOptional = true)] ILogging<EarPiecePrescriber> logging = null)
        {
            // The logger parameter defaults to null, so Logging can be null when none is supplied.
            this.Logging = logging;
            this.audiogramProcessing = audiogramProcessing;
            this.hipcModelService = hipcModelService;
            this.ventSoftGainCalculator = ventSoftGainCalculator;
            this.ventSizeCalculatorFactory = ventSizeCalculatorFactory;
            this.powerCategoryProvider = powerCategoryProvider;
        }

        public string HearingDeviceType => "HIPC.HearingDeviceType.HI";
        public ILogging Logging { get; }

        public AcousticOption Prescribe(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, AcousticOption hook, StrictSide side)
        {
            // Children go through PrescribeChildEarpiece, which settles RITE and Corda-hooked BTE
            // itself and otherwise falls through to the adult rules.
            string earpiece = clientData.IsChild() ? PrescribeChildEarpiece(prescribeContext, clientData, instrumentSelections, hook, side) : PrescribeAdultEarpiece(prescribeContext, clientData, instrumentSelections, hook, side);

            var acousticOption = new AcousticOption()
            {
                AcousticType = AcousticType.Earpiece,
                Value = earpiece
            };

            // The sensor write happens only when the EarpiecePrescription sensor is enabled; the
            // option is returned either way.
            if (this.Log().IsSensorEnabled("EarpiecePrescription"))
            {
                this.Log().Sensor(earpiece, "EarpiecePrescription", "Prescribed earpiece - Side:" + side.ToString());
            }

            return acousticOption;
        }

        private string GetOpenEarpiece(HipcConfiguration hipcConfiguration)
        {
            var supportedEarpieces = this.hipcModelService.GetAvailableEarpieces(hipcConfiguration.ToHearingDeviceConfiguration());

            // Prefers the perceived-open dome when the configuration supports it; the plain open
            // dome is the fallback and its availability is not checked.
            if (supportedEarpieces.Contains("HIPC.Earpiece.PerceivedOpenDome"))
            {
                return "HIPC.Earpiece.PerceivedOpenDome";
            }

            return "HIPC.Earpiece.OpenDome";
        }

        private string PrescribeChildEarpiece(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, AcousticOption hook, StrictSide side)
        {
            var config = instrumentSelections.Value(side).InstrumentKey;

            if (config.IsRite())
            {
                PowerCategory powerCategory = this.powerCategoryProvider.GetPowerCategory(config.GetLevel(this.hipcModelService));
                // For a child's RITE, any category above 70 dB gets a power earpiece; at or below
                // 70 dB the short micro mould is used and no dome is considered.
                if (powerCategory != PowerCategory.LessOrEqual70dB)
                {
                    return this.PrescribeRitePowerEarpiece(instrumentSelections.Value(side), powerCategory);
                }

                return "HIPC.Earpiece.MicroMouldShort";
            }

            // A child's BTE with a Corda hook gets the short micro mould; other child BTE cases
            // and every other style use the adult rules.
            if (config.IsBTE() && hook.IsCordaHook())
            {
                return "HIPC.Earpiece.MicroMouldShort";
            }

            return this.PrescribeAdultEarpiece(prescribeContext, clientData, instrumentSelections, hook, side);
        }

        private string PrescribeAdultEarpiece(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, AcousticOption hook, StrictSide side)
        {
            // The Corda hook check comes before the style checks, so a Corda hook decides the path
            // whatever the style.
            if (hook.IsCordaHook())
            {
                return this.PrescribeCordaHookEarpiece(prescribeContext, clientData, instrumentSelections, side);
            }

            var config = instrumentSelections.Value(side).InstrumentKey;
            if (config.IsRite())
            {
                return this.PrescribeRITEEarpiece(prescribeContext, clientData, instrumentSelections, side);
            }

            if (config.IsEIE())
            {
                return PrescribeEIEEarpiece();
            }

            if (config.IsCustom())
            {
                return this.PrescribeCustomEarpiece(instrumentSelections.Value(side));
            }

            // Any style not matched above, and not Corda-hooked, gets a standard mould.
            return "HIPC.Earpiece.Mould";
        }

        private string PrescribeCordaHookEarpiece(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side)
        {
            // Only the 70–85 dB category forces the short micro mould here; other categories,
            // including above 85 dB, go on to the open-dome test and then the bass dome.
            if (this.powerCategoryProvider.IsPowerCategory(instrumentSelections.Value(side).InstrumentKey.GetLevel(this.hipcModelService), PowerCategory.GreaterThan70dB_UpTo85dB))
            {
                return "HIPC.Earpiece.MicroMouldShort";
            }
            else if (this.PrescribeOpenDome(prescribeContext, clientData, instrumentSelections, side))
            {
                return this.GetOpenEarpiece(instrumentSelections.Value(side).InstrumentKey);
            }

            return this.PrescribeBassDome(prescribeContext, clientData, instrumentSelections, side);
        }

        private string PrescribeRITEEarpiece(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side)
        {
            var powerCategory = this.powerCategoryProvider.GetPowerCategory(instrumentSelections.Value(side).InstrumentKey.GetLevel(this.hipcModelService));

            // Above 70 dB a RITE gets a power earpiece and skips the open-dome vent calculation.
            if (powerCategory != PowerCategory.LessOrEqual70dB)
            {
                return this.PrescribeRitePowerEarpiece(instrumentSelections.Value(side), powerCategory);
            }

            if (this.PrescribeOpenDome(prescribeContext, clientData, instrumentSelections, side))
            {
                return this.GetOpenEarpiece(instrumentSelections.Value(side).InstrumentKey);
            }

            return this.PrescribeBassDome(prescribeContext, clientData, instrumentSelections, side);
        }

        private string PrescribeRitePowerEarpiece(InstrumentSelectionData instrumentSelection, PowerCategory powerCategory)
        {
            var instrumentId = instrumentSelection.InstrumentKey;
            var supportedEarpieces = this.hipcModelService.GetAvailableEarpieces(instrumentId.ToHearingDeviceConfiguration());
            switch (powerCategory)
            {
                // In the 70–85 dB band the preference is power micro shell long, then power mould,
                // then power dome as an unchecked fallback.
                case PowerCategory.GreaterThan70dB_UpTo85dB:
                    if (supportedEarpieces.Contains("HIPC.Earpiece.PowerMicroShellLong"))
                    {
                        return "HIPC.Earpiece.PowerMicroShellLong";
                    }

                    return supportedEarpieces.Contains("HIPC.Earpiece.PowerMould") ? "HIPC.Earpiece.PowerMould" : "HIPC.Earpiece.PowerDome";

                case PowerCategory.GreaterThan85dB:
                    // Above 85 dB the power-plus micro shell long is used when supported,
                    // otherwise the power-plus mould.
                    return supportedEarpieces.Contains("HIPC.Earpiece.PowerPlusMicroShellLong") ? "HIPC.Earpiece.PowerPlusMicroShellLong" : "HIPC.Earpiece.PowerPlusMould";

                default:
                    // Callers filter out LessOrEqual70dB before calling, so this throw is reached
                    // for any category other than the two handled above.
                    throw new PrescriptionException(FormattableString.Invariant($"Unknown Power Category {powerCategory}"));
            }
        }

        /// <summary>
        /// Recommends open dome for cases where fitting with open earpiece is feasible.
        /// Evaluates hearing loss and level to calculate the maximum open vent size and use that as decision engine for fitting with open earpiece.
        /// </summary>
        private bool PrescribeOpenDome(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side)
        {
            // Without client data or measured audiograms there is nothing to judge, so no open
            // dome is recommended.
            if (clientData?.MeasuredAudiograms == null)
            {
                return false;
            }

            // The rationale comes from the first program setup, and First throws when there are
            // none; the vent-size path below instead needs exactly one normal program.
            string fittingRationaleName = instrumentSelections.Value(side).Programs.ProgramSetups.First().RationaleName;
            var instrumentId = instrumentSelections.Value(side).InstrumentKey;
            AudiogramProcessingConfiguration ag_config = new AudiogramProcessingConfiguration() { ProcessingFlags = ProcessingFlags.FittingLimitsApplied };
            // Thresholds are requested with fitting limits applied.
            var ac = audiogramProcessing.GetAC(instrumentId, clientData, fittingRationaleName, side, ag_config);
            var fittingLevel = instrumentSelections.Value(side).InstrumentKey.GetLevel(this.hipcModelService);

            // Vent size is passed as a delegate so the mocked-earpiece calculation runs only if
            // the audiogram checks pass.
            return RecommendOpenDome(ac, fittingLevel, () => this.CalculateVentSizeWithMockedEarpiece(prescribeContext, clientData, instrumentSelections, side, this.GetOpenEarpiece(instrumentId)));
        }

        private static bool RecommendOpenDome(Audiogram ac, double fittingLevel, Func<double> calculateOpenVentSize)
        {
            double[] frequencies = new double[] { 125, 250, 500, 750, 1000 };
            double[] frequencies2k_3k4k = new double[] { 2000, 3000, 4000, 6000, 8000 };
            double[] frequencies2k_3k4k_6k8k = new double[] { 1500, 2000, 3000, 4000, 6000, 8000 };

            // When input level is normal speech (65dB), open vent size of 3.8 is enough and it leads to more open earpiece options due to better AIE and feedback margin
            double ventSize = 7d;
            // A fitting level below 85 lowers the required open vent size from 7 to 3.8; a level
            // of 80 needs at least 3.8, while 85 needs 7.
            if (fittingLevel < 85)
            {
                ventSize = 3.8;
            }

            // All four conditions must hold: no threshold of 40 or more from 125 to 1000 Hz, a
            // mean below 60 over 2000–8000 Hz, no threshold of 75 or more from 1500 to 8000 Hz,
            // and a computed open vent of at least ventSize. For example, 40, 50, 55, 60 and 65 at
            // 2000–8000 Hz average 54 and pass. The && chain stops at the first failure, so the
            // vent delegate runs last and only when needed.
            return ((Spectrum)ac).GetValues(frequencies).Any(v => v >= 40) == false
                && ((Spectrum)ac).GetValues(frequencies2k_3k4k).Average() < 60
                && ((Spectrum)ac).GetValues(frequencies2k_3k4k_6k8k).Any(v => v >= 75) == false
                && calculateOpenVentSize() >= ventSize;
        }

        private string PrescribeBassDome(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side)
        {
            var supportedEarpieces = this.hipcModelService.GetAvailableEarpieces(instrumentSelections.Value(side).InstrumentKey.ToHearingDeviceConfiguration());

            if (supportedEarpieces.Contains("HIPC.Earpiece.BassDomeSingleVented"))
            {
                // A vent size of 2.2 or more, computed with a mocked short micro mould, selects
                // the double-vented bass dome and anything smaller the single-vented one; 2.5
                // gives double, 1.9 single.
                return this.CalculateVentSizeWithMockedEarpiece(prescribeContext, clientData, instrumentSelections, side, "HIPC.Earpiece.MicroMouldShort") >= 2.2 ? "HIPC.Earpiece.BassDomeDoubleVented" : "HIPC.Earpiece.BassDomeSingleVented";
            }

            // Without single-vented support the double-vented dome is returned with no vent
            // calculation.
            return "HIPC.Earpiece.BassDomeDoubleVented";
        }

        private double CalculateVentSizeWithMockedEarpiece(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side, string mockedEarpiece)
        {
            var earpiece = new AcousticOption() { AcousticType = AcousticType.Earpiece, Value = mockedEarpiece };
            // The mocked hook is chosen from the instrument's own style and level by
            // GetMockedHook.
            var hook = new AcousticOption() { AcousticType = AcousticType.Hook, Value = this.GetMockedHook(instrumentSelections.Value(side).InstrumentKey) };
            var mockedInstrumentSelections = new Sideable<InstrumentSelectionData>();

            mockedInstrumentSelections.Assign(side, GetInstrumentWithReassignedAcousticSelection(instrumentSelections.Value(side), earpiece, hook));
            // The opposite side is copied across (null if it has no selection), so the soft-gain
            // calculation sees both sides while only this side carries the mocked acoustics.
            mockedInstrumentSelections.Assign(side.Flip(), instrumentSelections?.Value(side.Flip())?.Copy());
            var softGainInfo = this.ventSoftGainCalculator.GetModifiedSoftIg(prescribeContext, clientData, mockedInstrumentSelections, side);
            // Single throws unless exactly one program setup has the normal program id; its
            // rationale name selects the vent size calculator.
            string fittingram = instrumentSelections.Value(side).Programs.ProgramSetups.Single(p => p.ProgramId == ProgramId.NormalProgram).RationaleName;
            var ventSizeCalculator = this.ventSizeCalculatorFactory.GetVentSizeCalculator(fittingram);
            var ventSize = ventSizeCalculator.CalculateVentSize(softGainInfo, clientData, fittingram, side, mockedInstrumentSelections.Value(side).InstrumentKey);

            if (this.Log().IsSensorEnabled("EarpiecePrescription"))
            {
                this.Log().Sensor(ventSize, "EarpiecePrescription", $"Calculated Vent size with {mockedEarpiece} - Side:{side}");
            }

            return ventSize;
        }

        private string GetMockedHook(HipcConfiguration instrumentKey)
        {
            if (instrumentKey.IsBTE())
            {
                // BTEs above 85 dB get the power Corda mini-fit hook, other BTEs the standard one;
                // non-BTE styles are mocked with no hook.
                if (this.powerCategoryProvider.IsPowerCategory(instrumentKey.GetLevel(this.hipcModelService), PowerCategory.GreaterThan85dB))
                {
                    return "HIPC.Hook.CordaPMiniFitHook";
                }

                return "HIPC.Hook.CordaMiniFitHook";
            }

            return "HIPC.Hook.None";
        }

        internal static string PrescribeEIEEarpiece()
        {
            return "HIPC.Earpiece.MicroMouldShort";
        }

        private string PrescribeCustomEarpiece(InstrumentSelectionData instrumentSelection)
        {
            var supportedEarpieces = this.hipcModelService.GetAvailableEarpieces(instrumentSelection.InstrumentKey.ToHearingDeviceConfiguration());
            // Single requires the model to report exactly one supported earpiece for a custom
            // style, otherwise this throws.
            return supportedEarpieces.Single();
        }

        private static InstrumentSelectionData GetInstrumentWithReassignedAcousticSelection(InstrumentSelectionData instrumentSelection, AcousticOption mockedEarpiece, AcousticOption hook)
        {
            var instrumentCopy = instrumentSelection.Copy();
            // The copy is marked as not acoustics-verified and its earpiece, hook, tubing and
            // attachment properties are overwritten, with tubing and attachment set to none.
            instrumentCopy.AcousticsVerified = false;
            var instrumentKey = instrumentCopy.InstrumentKey;
            var properties = new PropertyBase[]
            {
                new StringProperty("HIPC.Earpiece", mockedEarpiece.Value),
                new StringProperty("HIPC.Hook", hook.Value),
                new StringProperty("HIPC.Tubing", "HIPC.Tubing.None"),
                new StringProperty("HIPC.AttachmentMethod", "HIPC.AttachmentMethod.None")
            };
            instrumentKey.SetProperties(properties);
            return instrumentCopy;
        }
    }
}
