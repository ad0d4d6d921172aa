/*
 * Registers the detection services with a DryIoc registrator, mapping each interface to the class
 * the container builds for it. The container fills constructor arguments from these same
 * registrations, so DetectionMonitor gets its generation and brand validators from here.
 */
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Validation;
using DryIoc;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection
{
    public static class Composition
    {
        public static void Register(IRegistrator registrator)
        {
            // The filter provider implements an interface owned by the MpHal connection manager,
            // so that layer receives this wrapper's provider through this registration.
            registrator.Register<MpHal.HIConnectionManager.IInstrumentFilterProvider, InstrumentFilterProvider>();

            registrator.Register<IDetectionMonitor, DetectionMonitor>();

            // Validation
            registrator.Register<IHearingInstrumentGenerationValidator, HearingInstrumentGenerationValidator>();
            registrator.Register<IHearingInstrumentBrandValidator, HearingInstrumentBrandValidator>();
            
            registrator.Register<IDetectionEvents, DetectionEvents>();
            registrator.Register<IDirectDetectCommand, DirectDetectCommand>();
            registrator.Register<IDetectAllCommand, DetectAllCommand>();
            registrator.Register<IDetectCommand, DetectCommand>();
        }
    }
}
