/*
 * Wraps a fitting session for represcription. The constructor validates the session and records
 * which sides carry an instrument. It also reads tinnitus and frequency-lowering support from the
 * variability model, and it keeps the old and new trimmer parameters. Fit frequencies for each
 * side are fetched from the constants model only when first requested, then cached. Tinnitus
 * shaping levels come from running the prescription engine on the session's patient and instrument
 * selection. Temporary data is the same object the session holds, so writes through the wrapper
 * are visible on the session.
 */
using System;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    class SessionDataWrapper : ISessionDataWrapper
    {
        /// <summary>
        /// Variability feature key and the variant value that ProcessInstruments compares against
        /// to decide tinnitus support.
        /// </summary>
        private const string FvmTinnitus = "FVM.TinnitusTreatment";
        private const string TinnitusAvailable = "FVM.TinnitusTreatment.Available";

        /// <summary>
        /// Constant key whose value, looked up per instrument configuration, is the array that
        /// Frequencies returns.
        /// </summary>
        private const string FitFreqKey = "ASTHI.GainMPOInterfaceCenterFrequencies";
        private const string FvmFrequency = "FVM.FrequencyLowering";
        private const string FrequencyNotAvailable = "FVM.FrequencyLowering.NotAvailable";

        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryConstantsModel constantsModel;
        private readonly IPrescriptionEngine prescriptionEngine;
        /// <summary>
        /// Instrument keys for each side, filled by ProcessInstruments; a null side means no
        /// instrument there, which HasSide relies on.
        /// </summary>
        private readonly Sideable<HipcConfiguration> instruments;
        private readonly ClientData client;
        /// <summary>
        /// Cache for Frequencies; it starts empty, and a side is filled on its first request.
        /// </summary>
        private readonly Sideable<double[]> frequencies;
        private readonly SessionData sessionData;

        public SessionDataWrapper(
            SessionData sessionData,
            TrimmerParameter oldTrimmerParameter,
            TrimmerParameter newTrimmerParameter,
            IQueryVariabilityModel variabilityModel,
            IQueryConstantsModel constantsModel,
            IPrescriptionEngine prescriptionEngine)
        {
            // These checks come first so that the later steps can dereference InstrumentSelection,
            // ClientData and TemporaryData without failing.
            if (sessionData == null)
            {
                throw new ArgumentNullException("sessionData");
            }

            if (sessionData.InstrumentSelection == null)
            {
                throw new ArgumentException("SessionData.InstrumentSelection is null");
            }

            if (sessionData.ClientData == null)
            {
                throw new ArgumentException("SessionData.ClientData is null");
            }

            this.sessionData = sessionData;
            this.client = sessionData.ClientData;
            this.frequencies = new Sideable<double[]>();
            this.instruments = new Sideable<HipcConfiguration>();
            this.SystemProdRegs = sessionData.HISystemConfiguration;
            this.InstrumentSelectionData = sessionData.InstrumentSelection;

            // The variability model must be stored before ProcessInstruments runs, because that
            // method queries it.
            this.variabilityModel = variabilityModel;
            this.constantsModel = constantsModel;
            this.prescriptionEngine = prescriptionEngine;

            this.ProcessInstruments(this.InstrumentSelectionData);

            OldTrimmerParameter = oldTrimmerParameter;
            NewTrimmerParameter = newTrimmerParameter;

            // A missing TemporaryData is created and written back into the session, so the wrapper
            // and the session share one object.
            sessionData.TemporaryData = sessionData.TemporaryData ?? new GenericSystemData();
            TemporaryData = sessionData.TemporaryData;
        }

        public bool HasSide(StrictSide side)
        {
            return instruments.Value(side) != null;
        }

        public TrimmerParameter OldTrimmerParameter { get; }
        public TrimmerParameter NewTrimmerParameter { get; }

        public bool InstrumentSupportsTinnitus { get; private set; }
        public bool InstrumentSupportsFrequencyLowering { get; private set; }

        public SystemProdRegs SystemProdRegs { get; }

        public Sideable<InstrumentSelectionData> InstrumentSelectionData { get; }

        public GenericSystemData TemporaryData { get; }

        public ClinicalPatient Patient => client.ClinicalPatient;

        public double[] GetTinnitusPrescriptionVector(StrictSide side, ProgramId program, string noiseType)
        {
            // The noise type is prefixed into a variant name, e.g. a noiseType of "Pink" gives
            // "FVM.TinnitusReliefSounds.Pink".
            var preferenceData = new HcpPreferenceData()
            {
                DefaultTinnitusNoiseType = "FVM.TinnitusReliefSounds." + noiseType,
                PediatricAgeGroup = null,
            };
            // Runs a full Fitting prescription and takes the requested side and program. Single
            // throws unless there is exactly one TinnitusSound unit and exactly one ShapingLevel
            // vector in it. A null VectorDouble makes the method return null.
            return this.prescriptionEngine.PrescribeProdRegs(
                    client.ClinicalPatient.ToClinicalPatientData(),
                    sessionData.InstrumentSelection,
                    preferenceData,
                    AdaptationStep.Fitting,
                    null)
                .HIProdRegs.Value(side)[program]
                .ProgramUnits.Single(p => p.Name == "TinnitusSound")
                .VectorDouble?
                .Single(pr => pr.Name == "ShapingLevel")
                .Value;
        }

        public double[] Frequencies(StrictSide side)
        {
            if (HasSide(side) == false)
            {
                throw new InvalidOperationException("No instrument on this side!");
            }

            var value = frequencies.Value(side);

            // A null cache entry triggers a constants query. A null result is stored as well, so
            // the next call queries again.
            if (value == null)
            {
                value = 
                    constantsModel.GetConstant<double[]>(
                        FitFreqKey,
                        instruments.Value(side).ToHearingDeviceConfiguration());
                frequencies.Assign(side, value);
            }
            return value;
        }

        private void ProcessInstruments(Sideable<InstrumentSelectionData> selection)
        {
            // Each present side's instrument key is copied, and the selection is rejected only
            // when both sides are null.
            bool noInstruments = true;
            if (selection.Left != null)
            {
                this.instruments.Left = selection.Left.InstrumentKey;
                noInstruments = false;
            }

            if (selection.Right != null)
            {
                this.instruments.Right = selection.Right.InstrumentKey;
                noInstruments = false; 
            }

            if (noInstruments)
            {
                throw new ArgumentException("Instrument selection is empty!");
            }

            // Feature support is read from the left instrument when there is one, otherwise from
            // the right, and it applies to the whole wrapper rather than per side.
            var firstAvailableInstrument = selection.Left ?? selection.Right;

            var firstAvailableInstrumentSelectionData =
                firstAvailableInstrument?.InstrumentKey.ToHearingDeviceConfiguration();

            // Single throws unless the variability model returns exactly one tinnitus variant.
            this.InstrumentSupportsTinnitus =
                firstAvailableInstrument != null
                && this.variabilityModel.GetVariants(firstAvailableInstrumentSelectionData, FvmTinnitus).Single() == TinnitusAvailable;

            // Any frequency-lowering variant other than the not-available one counts as support.
            this.InstrumentSupportsFrequencyLowering =
                firstAvailableInstrument != null
                && this.variabilityModel.GetVariant(firstAvailableInstrumentSelectionData, FvmFrequency) != FrequencyNotAvailable;
        }
    }
}
