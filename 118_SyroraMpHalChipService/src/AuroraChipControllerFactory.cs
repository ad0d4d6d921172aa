/*
 * Assembles a complete AuroraChipController for one port. For each controller it builds its own
 * command event factory provider, UTL metadata handler switch, chip channel and state record, and
 * joins them with the services held by this factory. The services passed to the constructor are
 * shared by every controller it creates, while those per-controller parts are new on each Create.
 */
using System;
using Syrora.MpHal.ChipService.CommandProcessors;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.ChipService
{
    internal class AuroraChipControllerFactory : IAuroraChipControllerFactory
    {
        /// <summary>
        /// May be null; it is passed on unchanged to each channel and controller, and the
        /// controller then skips all logging.
        /// </summary>
        private readonly ILoggerProvider? loggerProvider;
        private readonly IChipAccessorFactory chipAccessorFactory;
        private readonly IMediumService mediumService;
        private readonly IChipConfigurationArtifacts chipConfigurationArtifacts;
        private readonly IChipCommandProcessorSelector processorSelector;
        private readonly IExecutionContextFactory executionContextFactory;
        private readonly IStateFactory stateFactory;
        private readonly IUtlMetadataHandlerSwitchFactory utlMetadataHandlerSwitchFactory;

        public AuroraChipControllerFactory(
            ILoggerProvider? loggerProvider,
            IChipAccessorFactory chipAccessorFactory,
            IMediumService mediumService,
            IChipConfigurationArtifacts chipConfigurationArtifacts,
            IChipCommandProcessorSelector processorSelector,
            IExecutionContextFactory executionContextFactory,
            IStateFactory stateFactory,
            IUtlMetadataHandlerSwitchFactory utlMetadataHandlerSwitchFactory)
        {
            this.loggerProvider = loggerProvider;
            this.chipAccessorFactory = chipAccessorFactory ?? throw new ArgumentNullException(nameof(chipAccessorFactory));
            this.mediumService = mediumService ?? throw new ArgumentNullException(nameof(mediumService));
            this.chipConfigurationArtifacts = chipConfigurationArtifacts ?? throw new ArgumentNullException(nameof(chipConfigurationArtifacts));
            this.processorSelector = processorSelector ?? throw new ArgumentNullException(nameof(processorSelector));
            this.executionContextFactory = executionContextFactory ?? throw new ArgumentNullException(nameof(executionContextFactory));
            this.stateFactory = stateFactory ?? throw new ArgumentNullException(nameof(stateFactory));
            this.utlMetadataHandlerSwitchFactory = utlMetadataHandlerSwitchFactory ?? throw new ArgumentNullException(nameof(utlMetadataHandlerSwitchFactory));
        }

        public IAuroraChipController Create(IMediumSession mediumSession, ICommunicationQueue communicationQueue, string port)
        {
            // The same provider instance goes to the channel and to the controller built below, so
            // service contracts the controller clears in Uninitialize are cleared on the object
            // its channel holds.
            var commandEventFactoryProvider = new HICommandEventFactoryProvider(this.chipConfigurationArtifacts);
            var utlMetadataHandlerSwitch = utlMetadataHandlerSwitchFactory.Create(mediumSession);
            // Session id, connection string, application id and application version are read from
            // the medium session's data; the port is the same key the container files the
            // controller under.
            var chipChannel = new ChipChannel(this.loggerProvider, this.chipAccessorFactory, this.mediumService, commandEventFactoryProvider, utlMetadataHandlerSwitch, mediumSession.SessionId, mediumSession.SessionData.MediumConnectionString, port, mediumSession.SessionData.ApplicationId, mediumSession.SessionData.ApplicationVersion);

            // A new state record starts for the port with session type NotConnected.
            return new AuroraChipController(this.loggerProvider, chipChannel, this.processorSelector, mediumSession, new AuroraChipControllerState(port), commandEventFactoryProvider, communicationQueue, this.executionContextFactory, this.stateFactory);
        }
    }
}
