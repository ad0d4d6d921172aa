/*
 * Serves prescription requests for whole prod-regs, single prod-regs units, acoustics and programs
 * by forwarding each one to one of three injected prescribers. Only whole prod-regs results go
 * through a cache. PrescribeProdRegs packs its five arguments into a PrescriptionCachingKey and
 * hands the key to the cache, whose factory RunPrescription asks the prod-regs prescriber and
 * generates locators before wrapping the result. Unit, acoustics and program requests go straight
 * to their prescribers, and the shorter overloads pass null for the partial acoustics or the
 * rationale.
 */
using System;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Cache;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.GenericCache;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Class that performs acoustical adjustment of hearing instrument
    /// and determines the words of the prodRegUnits which are based on a clients needs.
    /// </summary>
    [Export(typeof(IPrescriptionEngine), IsSingleton = true)]
    public class PrescriptionService : IPrescriptionEngine
    {
        /// <summary>
        /// Used both by the cache factory for whole prescriptions and directly for single-unit
        /// requests.
        /// </summary>
        private readonly IProdRegsPrescriber prodRegsPrescriber;
        private readonly IAcousticsPrescriber acousticsPrescriber;
        private readonly IProgramsPrescriber programsPrescriber;
        /// <summary>
        /// Holds whole prescriptions keyed by the PrescribeProdRegs arguments. It is filled only
        /// through RunPrescription and lives as long as this instance, which the Export attribute
        /// registers with IsSingleton set.
        /// </summary>
        private readonly GenericCache<PrescriptionCachingKey, PrescriptionCachingValue, DateTime> prodRegsCache;

        /// <summary>
        /// Constructor of Prescription
        /// </summary>
        /// <param name="prodRegsPrescriber">Prescribes the prodRegs and single prodRegs units.</param>
        /// <param name="acousticsPrescriber">Prescribes the acoustics configuration.</param>
        /// <param name="programsPrescriber">Prescribes the program configuration.</param>
        [ImportingConstructor]
        public PrescriptionService(IProdRegsPrescriber prodRegsPrescriber, IAcousticsPrescriber acousticsPrescriber, IProgramsPrescriber programsPrescriber)
        {
            this.prodRegsPrescriber = prodRegsPrescriber;
            this.acousticsPrescriber = acousticsPrescriber;
            this.programsPrescriber = programsPrescriber;
            // RunPrescription is handed to the cache as its factory and EvictOldest as the policy
            // that comes with it. The cache must be built here because PrescribeProdRegs has no
            // other path to a result.
            prodRegsCache = GenericCacheFactory.MakeSafe<PrescriptionCachingKey, PrescriptionCachingValue, DateTime>(RunPrescription,
                new EvictOldest(10, 9));
        }

        /// <summary>
        /// Produces the value stored for a key: it prescribes from the key's five fields and
        /// generates locators before wrapping the result, so the stored value already carries them.
        /// </summary>
        private PrescriptionCachingValue RunPrescription(PrescriptionCachingKey key)
        {
            var prodRegs = prodRegsPrescriber.PrescribeProdRegs(key.ClientData, key.InstrumentSelection, key.Preferences, key.AdaptationStep, key.ExternalInfo);
            prodRegs.GenerateLocators();
            return new PrescriptionCachingValue(prodRegs);
        }

        /// <inheritdoc />
        public SystemProdRegs PrescribeProdRegs(
            ClinicalPatientData clientData,
            Sideable<InstrumentSelectionData> instrumentSelection,
            PreferenceData preferences,
            AdaptationStep adaptationStep = AdaptationStep.FirstStep,
            Sideable<PrescriptionExternalInfo>? externalInfo = default)
        {
            // Every argument, including the optional adaptation step and external info, goes into
            // the key, so the cache lookup is made on all five values.
            var key = new PrescriptionCachingKey(clientData, instrumentSelection, preferences, adaptationStep, externalInfo);
            // The cached value's payload is unwrapped with RetrievePayload, and only its ProdRegs
            // is returned.
            return prodRegsCache.GetOrAdd(key).RetrievePayload().ProdRegs;
        }

        /// <inheritdoc />
        public Sideable<ProdRegsUnit> PrescribeProdRegsUnit(
            ClinicalPatientData clientData,
            Sideable<InstrumentSelectionData> instrumentSelection,
            PreferenceData preferences,
            string prodRegsUnitName,
            ProgramId? programId,
            AdaptationStep adaptationStep = AdaptationStep.FirstStep,
            Sideable<PrescriptionExternalInfo>? externalInfo = default)
            => prodRegsPrescriber.PrescribeProdRegsUnit(clientData, instrumentSelection, preferences, prodRegsUnitName, programId, adaptationStep, externalInfo);

        /// <inheritdoc />
        public Sideable<AcousticsConfiguration> PrescribeAcoustics(ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections
            , Sideable<AcousticsConfiguration>? partialAcoustics, PreferenceData hcpPreferenceData)
            => acousticsPrescriber.Prescribe(hcpPreferenceData, clientData, instrumentSelections, partialAcoustics);

        /// <inheritdoc />
        public Sideable<AcousticsConfiguration> PrescribeAcoustics(ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections
            , PreferenceData hcpPreferenceData) => PrescribeAcoustics(clientData, instrumentSelections, null, hcpPreferenceData);

        /// <inheritdoc />
        public Sideable<ProgramConfiguration> PrescribePrograms(ClinicalPatientData clientData, PreferenceData hcpPreferences
            , Sideable<HipcConfiguration> instruments) => PrescribePrograms(clientData, hcpPreferences, instruments, null);

        /// <inheritdoc />
        public Sideable<ProgramConfiguration> PrescribePrograms(ClinicalPatientData clientData, PreferenceData hcpPreferences
            , Sideable<HipcConfiguration> instruments, string? rationale) => programsPrescriber.PrescribePrograms(clientData, hcpPreferences, instruments,rationale);
    }
}
