using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Factory for the execution contexts
    /// </summary>
    internal class ExecutionContextFactory : IExecutionContextFactory
    {
        /// <summary>
        /// These dependencies are shared by every context the factory creates. Only the
        /// per-connection state, channel, command factory and controller are supplied on each call.
        /// </summary>
        private readonly ILoggerProvider loggerProvider;
        private readonly IPrivateTokenProvider privateTokenProvider;
        private readonly IChipConfigurationArtifacts chipConfigurationArtifacts;
        private readonly IControlledStateTimeoutProvider controlledStateTimeoutProvider;
        private readonly IConnectivityFactory connectivityFactory;

        /// <summary>
        /// ExecutionContext factory
        /// </summary>
        /// <param name="loggerProvider">Provider of logging functionality</param>
        /// <param name="privateTokenProvider">Private token provider</param>
        /// <param name="chipConfigurationArtifacts">Artefact provider containing information on beeps etc.</param>
        /// <param name="controlledStateTimeoutProvider">Provider for control state timeout</param>
        /// <param name="connectivityFactory">Factory for providing the Bluetooth connection</param>
        public ExecutionContextFactory(ILoggerProvider loggerProvider, IPrivateTokenProvider privateTokenProvider, IChipConfigurationArtifacts chipConfigurationArtifacts, IControlledStateTimeoutProvider controlledStateTimeoutProvider, IConnectivityFactory connectivityFactory)
        {
            this.loggerProvider = loggerProvider;
            this.privateTokenProvider = privateTokenProvider;
            this.chipConfigurationArtifacts = chipConfigurationArtifacts;
            this.controlledStateTimeoutProvider = controlledStateTimeoutProvider;
            this.connectivityFactory = connectivityFactory;
        }

        /// <summary>
        /// Creates a general execution context
        /// </summary>
        /// <param name="chipControllerAuroraChipControllerState">State of the chip controller</param>
        /// <param name="chipControllerChipChannel">ChipChannel to open and close</param>
        /// <param name="commandEventFactoryProvider">Factory to create HiEvents</param>
        /// <param name="uninitializeController">Controller uniting Uninitialize call</param>
        /// <returns>ExecutionContext for general use</returns>
        public IExecutionContextGeneral CreateGeneral(AuroraChipControllerState chipControllerAuroraChipControllerState, IChipChannel chipControllerChipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider, IUninitializeController uninitializeController)
        {
            // The general context gets no connectivity factory and no RAM change detector.
            return new ExecutionContextGeneral(chipControllerAuroraChipControllerState, chipControllerChipChannel, loggerProvider, privateTokenProvider, commandEventFactoryProvider, chipConfigurationArtifacts, controlledStateTimeoutProvider, uninitializeController);
        }

        /// <summary>
        /// Creates a uninitialized execution context
        /// </summary>
        /// <param name="chipControllerAuroraChipControllerState">State of the chip controller</param>
        /// <param name="chipControllerChipChannel">ChipChannel to open and close</param>
        /// <param name="commandEventFactoryProvider">Factory to create HiEvents</param>
        /// <param name="uninitializeController">Controller uniting Uninitialize call</param>
        /// <returns>ExecutionContext for Uninitialize state</returns>
        public IExecutionContextUninitialized CreateUninitialized(AuroraChipControllerState chipControllerAuroraChipControllerState, IChipChannel chipControllerChipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider, IUninitializeController uninitializeController)
        {
            // Only the uninitialized context receives the connectivity factory.
            return new ExecutionContextUninitialized(chipControllerAuroraChipControllerState, chipControllerChipChannel, loggerProvider, privateTokenProvider, commandEventFactoryProvider, chipConfigurationArtifacts, controlledStateTimeoutProvider, connectivityFactory, uninitializeController);
        }

        /// <summary>
        /// Creates a interactive execution context
        /// </summary>
        /// <param name="chipControllerAuroraChipControllerState">State of the chip controller</param>
        /// <param name="chipControllerChipChannel">ChipChannel to open and close</param>
        /// <param name="commandEventFactoryProvider">Factory to create HiEvents</param>
        /// <param name="uninitializeController">Controller uniting Uninitialize call</param>
        /// <returns>ExecutionContext for Interactive use</returns>
        public IExecutionContextInteractive CreateInteractive(AuroraChipControllerState chipControllerAuroraChipControllerState, IChipChannel chipControllerChipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider, IUninitializeController uninitializeController)
        {
            // The interactive context takes the same arguments as the general one, including the
            // uninitialize controller.
            return new ExecutionContextInteractive(chipControllerAuroraChipControllerState, chipControllerChipChannel, loggerProvider, privateTokenProvider, commandEventFactoryProvider, chipConfigurationArtifacts, controlledStateTimeoutProvider, uninitializeController);
        }

        /// <summary>
        /// Creates a exclusive execution context
        /// </summary>
        /// <param name="chipControllerAuroraChipControllerState">State of the chip controller</param>
        /// <param name="chipControllerChipChannel">ChipChannel to open and close</param>
        /// <param name="commandEventFactoryProvider">Factory to create HiEvents</param>
        /// <param name="stateChangedNotifierAndUninitializer">Notifies when a state changed have occurred and forward to uninitialize as well</param>
        /// <returns>ExecutionContext for exclusive use</returns>
        public IExecutionContextExclusive CreateExclusive(AuroraChipControllerState chipControllerAuroraChipControllerState, IChipChannel chipControllerChipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider, IStateChangedNotifierAndUninitializer stateChangedNotifierAndUninitializer)
        {
            // Each exclusive context gets its own new DetectRamChanges instance. The notifier
            // passed in is given to the context both as its uninitializer and as its event source.
            return new ExecutionContextExclusive(chipControllerAuroraChipControllerState, chipControllerChipChannel, loggerProvider, privateTokenProvider, commandEventFactoryProvider, chipConfigurationArtifacts, controlledStateTimeoutProvider, new DetectRamChanges(), stateChangedNotifierAndUninitializer);
        }
    }
}
