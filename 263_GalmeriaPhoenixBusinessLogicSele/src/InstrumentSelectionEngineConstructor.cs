// Own code: the selection engine's importing constructor, which the sources lack (its readonly fields were never
// set), written from the fields and their uses.
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine;
using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    public partial class InstrumentSelectionEngineImplementation
    {
        /// <summary>
        /// The user programs after the first, which an instrument may hold as a shadow of the other side's program
        /// (the programs RemoveP2P3P4 removes); the shadowable templates are the program engine's.
        /// </summary>
        [ImportingConstructor]
        public InstrumentSelectionEngineImplementation(IPartialFittingPrescriber partialFittingPrescriber,
            Lazy<IPrescriptionEngine> prescriptionEngine,
            IAutoFitEngine autoFitEngine,
            IInstrumentPropertiesReader instrumentPropertiesReader,
            Lazy<IInSituAudiometryEngine> inSituAudiometryEngine,
            IQueryVariabilityModel variabilityModel,
            IQueryHipcModel queryHipcModel,
            Lazy<IPersonalizationEngine> personalizationEngine,
            [Instance(IsOptional = true)] Lazy<ILogging<InstrumentSelectionEngineImplementation>> logging = null)
        {
            this.partialFittingPrescriber = partialFittingPrescriber;
            this.prescriptionEngine = prescriptionEngine;
            this.autoFitEngine = autoFitEngine;
            this.instrumentPropertiesReader = instrumentPropertiesReader;
            this.inSituAudiometryEngine = inSituAudiometryEngine;
            this.variabilityModel = variabilityModel;
            this.queryHipcModel = queryHipcModel;
            this.personalizationEngine = personalizationEngine;
            this.logging = logging;
            this.extraPrograms = new[] { ProgramId.Program2, ProgramId.Program3, ProgramId.Program4 };
            this.shadowablePrograms = new[]
            {
                "PTM.Template.PhoneMic", "PTM.Template.AuditoriumMicCoil", "PTM.Template.PhoneCoil",
                "PTM.Template.PhoneMicCoil", "PTM.Template.AuditoriumCoil", "PTM.Template.AuditoriumMicCoilIndependent",
            };
        }
    }
}
