/*
 * Builds populated effect value providers, either for the full device data or for one program. It
 * holds the six shared services and hands them to each new provider. It then runs Populate on the
 * calling thread, so a returned provider already holds its transformation results. The program
 * path first trims the device registers to the first program and the requested one, and afterwards
 * sets the scope selection for that program, which effect-scoped lookups require.
 */
namespace Syrora.MpHal.DeviceSimulationManager
{
    using System.Collections.Generic;
    using System.Linq;
    using Syrora.MpHal.EffectsTransformationEngine;
    using Syrora.MpHal.HardwareAbstractionInterfaces;
    using Syrora.MpHal.HearingInstrumentContracts;
    using Syrora.MpHal.LoggingInterface;
    using Syrora.MpHal.ProdRegsTransformationEngine;

    internal class SimulationEffectValueProviderFactory : ISimulationEffectValueProviderFactory
    {
        private readonly IProdRegsTransformationEngine prodRegsTransformationEngine;
        private readonly IEffectsTransformationEngine effectsTransformationEngine;
        private readonly IRuntimeModelProvider runtimeModelProvider;
        private readonly ITransformationModelProvider transformationModelProvider;
        private readonly IHiidDataUpdater hiidDataUpdater;
        private readonly ILoggerProvider loggerProvider;

        public SimulationEffectValueProviderFactory(
            IProdRegsTransformationEngine prodRegsTransformationEngine,
            IEffectsTransformationEngine effectsTransformationEngine,
            IRuntimeModelProvider runtimeModelProvider,
            ITransformationModelProvider transformationModelProvider,
            IHiidDataUpdater hiidDataUpdater,
            ILoggerProvider loggerProvider)
        {
            this.prodRegsTransformationEngine = prodRegsTransformationEngine;
            this.effectsTransformationEngine = effectsTransformationEngine;
            this.runtimeModelProvider = runtimeModelProvider;
            this.transformationModelProvider = transformationModelProvider;
            this.hiidDataUpdater = hiidDataUpdater;
            this.loggerProvider = loggerProvider;
        }

        /// <summary>
        /// The scope selection is set after Populate; both are needed before GetParameter or
        /// TryGetParameter can succeed.
        /// </summary>
        public ISimulationEffectValueProvider CreateForSpecificProgram(DeviceData deviceDataIn, string program)
        {
            var result = new SimulationEffectValueProvider(
                this.prodRegsTransformationEngine,
                this.effectsTransformationEngine,
                this.runtimeModelProvider,
                this.transformationModelProvider,
                this.hiidDataUpdater,
                this.loggerProvider);

            var deviceData = TrimPrograms(deviceDataIn, program);

            result.Populate(deviceData);
            result.SetScopeSelection(program);

            return result;
        }

        /// <summary>
        /// No program trimming and no scope selection happen here, so effect-scoped lookups on this
        /// provider need a later SetScopeSelection call.
        /// </summary>
        public ISimulationEffectValueProvider Create(DeviceData deviceData)
        {
            var result = new SimulationEffectValueProvider(
                this.prodRegsTransformationEngine,
                this.effectsTransformationEngine,
                this.runtimeModelProvider,
                this.transformationModelProvider,
                this.hiidDataUpdater,
                this.loggerProvider);

            result.Populate(deviceData);

            return result;
        }

        /// <summary>
        /// Keeps the first program and the requested one, in that order. For example, slots [A, B,
        /// C] with "C" give [A, C], "A" gives [A], and an unknown slot gives an empty list.
        /// SingleOrDefault throws if two programs share the requested slot.
        /// </summary>
        private static DeviceData TrimPrograms(DeviceData deviceDataIn, string programName)
        {
            var trimmedPrograms = new List<Program>();
            var targetProgram = deviceDataIn.ProdRegs.Programs.SingleOrDefault(
                p => p.ProgramSlot.Equals(programName));

            if (targetProgram != null)
            {
                var programPriority1 = deviceDataIn.ProdRegs.Programs.First();
                if (programName != programPriority1.ProgramSlot)
                {
                    trimmedPrograms.Add(programPriority1);
                }

                trimmedPrograms.Add(targetProgram);
            }

            // Every member except the program list is assigned directly from the input.
            DeviceData trimmedDataOut = new DeviceData
            {
                BusinessData = deviceDataIn.BusinessData,
                HipcConfiguration = deviceDataIn.HipcConfiguration,
                HiidSelection = deviceDataIn.HiidSelection,
                FittingId = deviceDataIn.FittingId,
                ProdRegs = new ProdRegs()
                {
                    Programs = trimmedPrograms,
                    Units = deviceDataIn.ProdRegs.Units,
                    Version = deviceDataIn.ProdRegs.Version,
                }
            };

            return trimmedDataOut;
        }
    }
}
