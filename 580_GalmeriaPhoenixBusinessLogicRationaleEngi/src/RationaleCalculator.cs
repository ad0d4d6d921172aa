// Own code: IRationaleCalculator, which the prescription (248) and response (259) engines call and nothing
// implemented, written from its callers over the native rationale API (251/253).
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;
using Galmeria.Phoenix.Composition;
using Syrora.AudiologyService;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine
{
    /// <summary>
    /// Targets of a program: insertion gain and kneepoint (band input) levels for soft, medium, loud and very loud
    /// speech on the instrument's gain/MPO bands, and the MPO there. NAL-NL2 and DSL (air conduction) are calculated by
    /// the native rationale library, both on input levels from 30 dB in 5 dB steps; the audiograms are the processed
    /// ones of the rationale.
    /// </summary>
    [Export(typeof(IRationaleCalculator), IsSingleton = true)]
    public class RationaleCalculator : IRationaleCalculator
    {
        /// <summary>
        /// The nine audiometric frequencies each NAL-NL2 audiogram (this ear's air and bone
        /// conduction and the other ear's air conduction) is resampled onto before it goes to the
        /// native library.
        /// </summary>
        private static readonly double[] AudiometricFrequencies = { 250, 500, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };
        /// <summary>
        /// Nineteen third-octave frequencies from 125 Hz to 8 kHz; the flat speech spectrum and the
        /// zero-filled last array of the NAL-NL2 parameters both take this length.
        /// </summary>
        private static readonly double[] RationaleFrequencies = { 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

        /// <summary>Speech input levels of the four kneepoints (soft, medium, loud, very loud).</summary>
        private static readonly double[] KneepointSpeechLevels = { 50, 65, 80, 95 };

        /// <summary>The input levels the DSL targets are calculated on (30 to 145 dB, every dB) and DSL's own speech levels.</summary>
        private static readonly double[] DslInputLevels = Enumerable.Range(30, 116).Select(level => (double)level).ToArray();
        /// <summary>
        /// Range(40, 45) gives the 45 whole levels 40 to 84 dB, passed to the DSL library as its
        /// speech levels.
        /// </summary>
        private static readonly int[] DslSpeechLevels = Enumerable.Range(40, 45).ToArray();

        /// <summary>
        /// Rationale ids sent to DSL; any other id must end in "NALNL2", or CalculatePlatformTarget
        /// throws NotSupportedException.
        /// </summary>
        private static readonly string[] DslRationales = { "FVM.FittingRationale.DSL50aAdult", "FVM.FittingRationale.DSL50aPaed" };

        private const double SpeechLevel = 65;
        private const double FirstRationaleInputLevel = 30;
        private const double RationaleInputLevelStep = 5;

        /// <summary>
        /// Set once by the constructor; because the export is a singleton, these collaborators are
        /// shared by every caller of the calculator.
        /// </summary>
        private readonly INativeRationaleApi nativeRationaleApi;
        private readonly IAudiogramProcessingEngineService audiogramProcessing;
        private readonly IQueryConstantsModel constantsModel;

        /// <summary>
        /// The composition picks this constructor by its attribute; no parameter is optional, so an
        /// unregistered collaborator makes the resolve throw.
        /// </summary>
        [ImportingConstructor]
        public RationaleCalculator(INativeRationaleApi nativeRationaleApi, IAudiogramProcessingEngineService audiogramProcessing, IQueryConstantsModel constantsModel)
        {
            this.nativeRationaleApi = nativeRationaleApi;
            this.audiogramProcessing = audiogramProcessing;
            this.constantsModel = constantsModel;
        }

        /// <summary>
        /// Gives one target per program setup of each side, in setup order; a side with no programs
        /// gets an empty array, and one unsupported rationale on any program aborts the whole call.
        /// </summary>
        public Sideable<Target[]> CalculateClientTarget(ClinicalPatientData clinicalPatient, Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            var targets = new Sideable<Target[]>();
            foreach (var side in instrumentSelectionData.StrictSides())
            {
                var programs = instrumentSelectionData.Value(side).Programs?.ProgramSetups ?? Array.Empty<ProgramSetup>();
                targets.Assign(side, programs.Select(program => CalculatePlatformTarget(clinicalPatient, instrumentSelectionData, side, program.ProgramId)).ToArray());
            }

            return targets;
        }

        public Target CalculatePlatformTarget(ClinicalPatientData clinicalPatient, Sideable<InstrumentSelectionData> instrumentSelectionData, StrictSide side, ProgramId programId)
        {
            var instrument = instrumentSelectionData.Value(side);
            // A program id missing from the setups leaves program null, so the patient's fitting
            // rationale is used.
            var program = instrument.Programs?.ProgramSetups?.FirstOrDefault(setup => setup.ProgramId == programId);
            var rationale = program?.RationaleName ?? clinicalPatient.FittingRationaleId;
            var isDsl = DslRationales.Contains(rationale);
            if (!isDsl && (rationale == null || !rationale.EndsWith("NALNL2", StringComparison.Ordinal)))
            {
                throw new NotSupportedException($"No target calculation for the rationale '{rationale}'.");
            }

            var instrumentKey = instrument.InstrumentKey;
            // The gain/MPO band centres are read per instrument configuration; targets are
            // returned on exactly these bands.
            var bands = constantsModel.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies", instrumentKey.ToHearingDeviceConfiguration());
            // Each crossover is the geometric mean of two neighbouring band centres, so n bands
            // give n − 1 crossovers; for example, 1000 and 2000 Hz give √2,000,000 ≈ 1414 Hz.
            var crossovers = bands.Skip(1).Select((frequency, index) => Math.Sqrt(frequency * bands[index])).ToArray();
            var result = isDsl
                ? CalculateDslTarget(clinicalPatient, instrumentSelectionData, side, rationale, crossovers)
                : CalculateNalNl2Target(clinicalPatient, instrumentSelectionData, side, rationale, bands, crossovers);
            // Maps each kneepoint speech level to a result row, assuming rows start at 30 dB in 5
            // dB steps: 50 → 4, 65 → 7, 80 → 10, 95 → 13.
            var rows = KneepointSpeechLevels.Select(level => (int)((level - FirstRationaleInputLevel) / RationaleInputLevelStep)).ToArray();
            // The four selected rows, and the single MPO curve, are resampled from the result's
            // own frequencies onto the instrument bands, so Gain and KneePointLevels each hold
            // four rows in soft-to-very-loud order.
            return new Target
            {
                Frequencies = bands,
                Gain = rows.Select(row => OnBands(result.Frequencies, result.Gain[row], bands)).ToArray(),
                KneePointLevels = rows.Select(row => OnBands(result.Frequencies, result.KneePointLevels[row], bands)).ToArray(),
                Mpo = OnBands(result.Frequencies, result.Mpo, bands),
            };
        }

        private RationaleTargetResult CalculateNalNl2Target(ClinicalPatientData clinicalPatient, Sideable<InstrumentSelectionData> instrumentSelectionData, StrictSide side, string rationale, double[] bands, double[] crossovers)
        {
            var instrumentKey = instrumentSelectionData.Value(side).InstrumentKey;
            var ac = AtAudiometricFrequencies(audiogramProcessing.GetAC(instrumentKey, clinicalPatient, rationale, side));
            // When bone conduction is missing or empty, the air-conduction thresholds are passed
            // in its place, so the library receives identical air and bone values.
            var bc = AtAudiometricFrequencies(audiogramProcessing.GetBC(instrumentKey, clinicalPatient, rationale, side)) ?? ac;
            var otherSide = side == StrictSide.Left ? StrictSide.Right : StrictSide.Left;
            // The other ear's air conduction is included only when the patient has a measured AC
            // audiogram on that side; otherwise the library gets null.
            var acOtherSide = clinicalPatient.MeasuredAudiograms?.Value(otherSide)?.ACAudiogram == null
                ? null
                : AtAudiometricFrequencies(audiogramProcessing.GetAC(instrumentKey, clinicalPatient, rationale, otherSide));
            // Spreads the 65 dB overall speech level evenly over the 19 frequencies: 65 −
            // 10·log10(19) ≈ 52.2 dB each, and the powers sum back to 65 dB.
            var speechSpectrum = Enumerable.Repeat(SpeechLevel - 10 * Math.Log10(RationaleFrequencies.Length), RationaleFrequencies.Length).ToArray();
            var constants = new RationaleConstantsSelection(0, crossovers, 0, 0, 0, 0, 0, 0, RationaleFrequencies, speechSpectrum, SpeechLevel);
            // The side count passed is the number of sides in the selection, one or two.
            var parameters = new NalNl2RationaleTargetParams(bands, clinicalPatient.AgeInMonths, LanguageType.NonTonal, ToNative(clinicalPatient.Gender),
                ac, acOtherSide, bc, false, bands.Length, constants, instrumentSelectionData.StrictSides().Count(), new double[RationaleFrequencies.Length]);
            return nativeRationaleApi.CalculateNalNl2RationaleTarget(parameters);
        }

        /// <summary>
        /// DSL's air-conduction targets of the processed audiograms (given as pure-tone headphone thresholds in dB HL),
        /// without measured real-ear data: the library predicts the transforms from the age. The rationale names the
        /// client type (adult or paediatric), the instrument's style the hearing-aid style.
        /// </summary>
        private RationaleTargetResult CalculateDslTarget(ClinicalPatientData clinicalPatient, Sideable<InstrumentSelectionData> instrumentSelectionData, StrictSide side, string rationale, double[] crossovers)
        {
            var instrumentKey = instrumentSelectionData.Value(side).InstrumentKey;
            // The binaural flag is true only when both sides are selected; each audiogram goes as
            // a two-row table, which is empty when the processing returns none.
            var parameters = new DslRationaleTargetParams(rationale, (false, false, null, null, null, null), (false, null),
                AsTable(audiogramProcessing.GetAC(instrumentKey, clinicalPatient, rationale, side)),
                AsTable(audiogramProcessing.GetBC(instrumentKey, clinicalPatient, rationale, side)),
                AsTable(audiogramProcessing.GetUCL(instrumentKey, clinicalPatient, rationale, side)),
                clinicalPatient.AgeInMonths, ("PureToneAudiometry", "Headphones", "HL"), (false, null), rationale,
                instrumentSelectionData.StrictSides().Count() == 2, instrumentKey.Style(), DslSpeechLevels, crossovers, DslInputLevels);
            return nativeRationaleApi.CalculateDslAcRationaleTarget(parameters);
        }

        public Target CalculateVentPrescriptionTarget(ClinicalPatientData clinicalPatient, Sideable<InstrumentSelectionData> instrumentSelectionData, StrictSide side)
        {
            // The vent target is the target of the first program setup, or of P1 when the side has
            // no setups; an unsupported rationale still throws.
            var firstProgram = instrumentSelectionData.Value(side).Programs?.ProgramSetups?.FirstOrDefault();
            return CalculatePlatformTarget(clinicalPatient, instrumentSelectionData, side, firstProgram?.ProgramId ?? ProgramId.P1);
        }

        /// <summary>
        /// Any gender other than Male or Female maps to the native Unknown.
        /// </summary>
        private static Native.GenderId ToNative(BusinessLogic.GenderId gender) =>
            gender == BusinessLogic.GenderId.Male ? Native.GenderId.Male : gender == BusinessLogic.GenderId.Female ? Native.GenderId.Female : Native.GenderId.Unknown;

        /// <summary>
        /// A null audiogram, or one without frequencies, yields null; the bone-conduction fallback
        /// and the null other-ear audiogram depend on this.
        /// </summary>
        private static double[] AtAudiometricFrequencies(Audiogram audiogram) =>
            audiogram?.Frequencies == null || audiogram.Frequencies.Length == 0 ? null : audiogram.ToFrequencies(AudiometricFrequencies).Values;

        /// <summary>An audiogram as the DSL library's table: frequencies, then values; empty where there is none.</summary>
        private static double[][] AsTable(Audiogram audiogram) =>
            new[] { audiogram?.Frequencies ?? Array.Empty<double>(), audiogram?.Values ?? Array.Empty<double>() };

        /// <summary>
        /// Wraps the result curve as a spectrum so that ToFrequencies can resample it onto the band
        /// centres.
        /// </summary>
        private static double[] OnBands(double[] frequencies, double[] values, double[] bands) =>
            new Spectrum { Frequencies = frequencies, Values = values }.ToFrequencies(bands).Values;
    }
}
