/*
 * Composition-exported factory that gives each update session its own HalHermetizationWrapper.
 * Every wrapper it creates shares the imported device update manager and core dump reader. Session
 * identity, token and outer callbacks come from each Create call.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    [Export(typeof(IHalHermetizationWrapperFactory))]
    internal class HalHermetizationWrapperFactory : IHalHermetizationWrapperFactory, ILoggable
    {
        private readonly IDeviceUpdateManager halManager;
        private readonly ICoreDumpLoggingReader coreDumpLoggingReader;
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public HalHermetizationWrapperFactory(
            [Instance("ServiceWrapper")] IDeviceUpdateManager halManager,
            ICoreDumpLoggingReader coreDumpLoggingReader,
            [Instance(IsOptional = true)] ILogging<HalHermetizationWrapperFactory> logging = null)
        {
            this.halManager = halManager;
            this.coreDumpLoggingReader = coreDumpLoggingReader;
            Logging = logging;
        }

        /// <summary>
        /// Each call returns a new wrapper, so the pending-operation state is never shared between
        /// sessions.
        /// </summary>
        public IHalHermetizationWrapper Create(string mediumSessionId, string port, string serialNumber, Guid token, IDeviceUpdateCallbacks callbacks)
        {
            return new HalHermetizationWrapper(
                mediumSessionId,
                port,
                serialNumber,
                token,
                callbacks,
                halManager,
                coreDumpLoggingReader,
                this.Log().CreateLogging<HalHermetizationWrapper>());
        }
    }
}
