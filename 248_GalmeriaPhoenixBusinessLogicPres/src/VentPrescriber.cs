/*
 * Prescribes the vent for one side of an instrument of the HI device type. Dome earpieces skip the
 * calculation and take the single vent the model offers for the instrument. Otherwise the
 * rationale of the initial program picks a size calculator, and the modified soft insertion gain
 * feeds it. A retriever chosen for the instrument maps the resulting size to a vent name, and the
 * kids limiter then caps that vent by the client's age. Each result goes to the vent prescription
 * sensor when that sensor is enabled.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(Implements = new [] { typeof(IVentPrescriber)}, IsSingleton = true)]
    internal class VentPrescriber : IVentPrescriber, ILoggable
    {
        private readonly IKidsVentSizeCalculator kidsVentSizeCalculator;
        private readonly IQueryHipcModel hipcModelService;
        private readonly IVentSizeCalculatorFactory ventSizeCalculatorFactory;
        private readonly VentRetrieverFactory ventRetrieverFactory;
        private readonly IVentSoftGainCalculator softGainCalculator;

        public string HearingDeviceType => "HIPC.HearingDeviceType.HI";

        [ImportingConstructor]
        public VentPrescriber(IKidsVentSizeCalculator kidsVentSizeCalculator,
            IQueryHipcModel hipcModelService,
            VentRetrieverFactory ventRetrieverFactory,
            IVentSizeCalculatorFactory ventSizeCalculatorFactory,
            IVentSoftGainCalculator softGainCalculator, 
            [Instance(IsOptional = true)] ILogging<VentPrescriber> logging = null)
        {
            Logging = logging;
            this.kidsVentSizeCalculator = kidsVentSizeCalculator;
            this.hipcModelService = hipcModelService;
            this.ventSizeCalculatorFactory = ventSizeCalculatorFactory;
            this.ventRetrieverFactory = ventRetrieverFactory;
            this.softGainCalculator = softGainCalculator;
        }

        public ILogging Logging { get; }

        public AcousticOption Prescribe(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side)
        {
            var instrument = instrumentSelections.Value(side).InstrumentKey;
            var earpiece = new AcousticOption() { AcousticType = AcousticType.Earpiece, Value = instrument.Earpiece() };

            if (earpiece.IsDome(hipcModelService, instrument))
            {
                var allVents = hipcModelService.GetAvailableVents(instrument.ToHearingDeviceConfiguration());
                // An empty list yields None; Single throws if the model offers more than one vent
                // for a dome configuration.
                var dome = new AcousticOption() { AcousticType = AcousticType.Vent, Value = allVents.Length == 0 ? HipcValues.Vent.None : allVents.Single() };

                if (this.Log().IsSensorEnabled(Sensors.VentPrescription))
                    this.Log().Sensor(dome.Value, Sensors.VentPrescription, $"PrescribedVentDome - Side: {side}");

                return dome;
            }

            // Single throws unless exactly one program setup has the initial program id. Its
            // rationale name selects the calculator and is also passed to it.
            var ventRationaleName = instrumentSelections.Value(side).Programs.ProgramSetups.Single(p => p.ProgramId == ProgramId.InitialProgram).RationaleName;

            var ventSizeCalculator = ventSizeCalculatorFactory.GetVentSizeCalculator(ventRationaleName);
            // Takes the whole selection set together with the side; its result is the gain input
            // for the size calculation below.
            var ventSoftGain = softGainCalculator.GetModifiedSoftIg(prescribeContext, clientData, instrumentSelections, side);
            var ventSize = ventSizeCalculator.CalculateVentSize(ventSoftGain, clientData, ventRationaleName, side, instrument);
            var ventName = FindVent(instrumentSelections.Value(side), ventSize);

            var vent = new AcousticOption() { AcousticType = AcousticType.Vent, Value = ventName };

            // The age limit runs last, so it can override the vent chosen from the size with a
            // closed vent or an earpiece-specific one.
            var limitedKidsVent = kidsVentSizeCalculator.LimitVentForKids(vent, earpiece.Value, clientData, instrument);

            if (this.Log().IsSensorEnabled(Sensors.VentPrescription))
                this.Log().Sensor(limitedKidsVent.Value, Sensors.VentPrescription, $"PrescribedVent - Side: {side}");

            return limitedKidsVent;
        }

        // Maps a calculated size to a vent name. The retriever is fetched on each call because the
        // factory decides, per instrument, by whether a tolerance constant exists.
        private string FindVent(InstrumentSelectionData instrument, double ventSize)
        {
            var earpiece = instrument.InstrumentKey.Earpiece();

            var ventRetriever = ventRetrieverFactory.GetVentRetriever(instrument.InstrumentKey);
            return ventRetriever.GetVent(ventSize, earpiece, instrument.InstrumentKey);
        }
    }
}
