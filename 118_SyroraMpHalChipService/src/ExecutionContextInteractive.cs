using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Adds no members of its own; everything comes from ExecutionContextGeneral, so the
    /// constructor only forwards its dependencies to the base unchanged and in the same order.
    /// </summary>
    internal class ExecutionContextInteractive : ExecutionContextGeneral, IExecutionContextInteractive
    {
        public ExecutionContextInteractive(AuroraChipControllerState auroraChipControllerState,
                                           IChipChannel chipControllerChipChannel,
                                           ILoggerProvider loggerProvider,
                                           IPrivateTokenProvider privateTokenProvider,
                                           IHICommandEventFactoryProvider commandEventFactoryProvider,
                                           IChipConfigurationArtifacts chipConfigurationArtifacts,
                                           IControlledStateTimeoutProvider controlledStateTimeoutProvider,
                                           IUninitializeController uninitializeController)
            : base(auroraChipControllerState, chipControllerChipChannel, loggerProvider, privateTokenProvider, commandEventFactoryProvider, chipConfigurationArtifacts, controlledStateTimeoutProvider, uninitializeController)
        {

        }
    }
}
