/*
 * Represents a session/port pair that has not been activated. It holds the dependencies an
 * ActivatedState needs and passes them on when activation is requested. ActivateAsync builds the
 * active state, waits for its service discovery, and only then raises Activated; the caller must
 * keep the returned state. Deactivating in this state only logs a message and returns the same
 * instance.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MfDServiceManager.Processor;

namespace Syrora.MpHal.MfDServiceManager.MfdServiceState
{
    public class UninitializedState : MfdServiceState
    {
        private readonly IChipService chipService;
        private readonly IUtlServiceContractProvider contractProvider;
        private readonly IOperationResultProcessor operationResultProcessor;
        private readonly ILogger? logger;
        private readonly MfdEventChipCallbacks mfdEventChipCallbacks;
        private readonly IRemoteNegotiatedVersionProvider versionProvider;

        /// <summary>
        /// Initialize a new instance of <see cref="UninitializedState"/>
        /// </summary>
        /// <param name="mfdEventChipCallbacks"></param>
        /// <param name="chipService"></param>
        /// <param name="contractProvider"></param>
        /// <param name="operationResultProcessor"></param>
        /// <param name="versionProvider"></param>
        /// <param name="logger"></param>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        internal UninitializedState(MfdEventChipCallbacks mfdEventChipCallbacks, IChipService chipService,
            IUtlServiceContractProvider contractProvider, IOperationResultProcessor operationResultProcessor,
            IRemoteNegotiatedVersionProvider versionProvider, ILogger? logger, string sessionId, string port) :
            base(sessionId, port)
        {
            this.mfdEventChipCallbacks = mfdEventChipCallbacks;
            this.chipService = chipService;
            this.contractProvider = contractProvider;
            this.operationResultProcessor = operationResultProcessor;
            this.logger = logger;
            this.versionProvider = versionProvider;
        }

        /// <inheritdoc />
        public override bool IsActivated()
        {
            return false;
        }

        /// <inheritdoc />
        public override async Task<MfdServiceState> ActivateAsync()
        {
            // The ActivatedState constructor has already subscribed the callback object with the
            // chip service. If InitializeAsync then throws, the exception propagates, no Activated
            // event is raised and no new state is returned.
            var activatedState = new ActivatedState(mfdEventChipCallbacks, chipService, contractProvider, operationResultProcessor,
                versionProvider, logger, sessionId, port);
            await activatedState.InitializeAsync().ConfigureAwait(false);
            // This event is raised by the uninitialized instance, so only handlers attached to it
            // receive it; the returned state starts with no handlers of its own.
            OnActivationStateChanged(new ActivationStateChangedEventArgs(sessionId, port, ActivationState.Activated));

            return activatedState;
        }

        /// <inheritdoc />
        public override MfdServiceState Deactivate()
        {
            logger?.Info("The MfDServiceManager was deactivated in UninitializedState without prior activation", nameof(Deactivate));
            return this;
        }
    }
}
