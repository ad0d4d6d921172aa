/*
 * Reads and writes microphone band gains by passing get and set requests to the HAL command
 * executor, keyed by command interface, and answers IsSupported from the UTL support controller.
 * The two calls and the support check share no state beyond the two injected collaborators.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equaliser.Microphone;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser.Microphone
{
    /// <summary>
    /// Microphone band gain manager. <br/>
    /// Supports UTL protocol.
    /// </summary>
    public sealed class MicrophoneBandGainsManager : IMicrophoneBandGainsManager
    {
        private readonly IHiCommandExecutor commandExecutor;
        private readonly IUtlSupportController utlSupportController;

        /// <summary>
        /// Initializes an instance of <see cref="MicrophoneBandGainsManager"/>.
        /// </summary>
        /// <param name="commandExecutor">The HAL commands executor.</param>
        /// <param name="utlSupportController">The UTL support controller.</param>
        public MicrophoneBandGainsManager(IHiCommandExecutor commandExecutor, IUtlSupportController utlSupportController)
        {
            this.commandExecutor = commandExecutor;
            this.utlSupportController = utlSupportController;
        }

        /// <inheritdoc/>
        public async Task<bool> SetBandGainsAsync(int[] bandGains)
        {
            // Runs with CancellationToken.None, so callers cannot cancel the write; a null result
            // counts as failure, as does any result type other than Success.
            var result = await commandExecutor.ExecuteAsync<ISetMicrophoneBandGainsCommand, int[]>(
                bandGains,
                CancellationToken.None);
            return result?.ResultType == ResultType.Success;
        }

        /// <inheritdoc/>
        public async Task<int[]> GetBandGainsAsync()
        {
            var result = await this.commandExecutor.ExecuteAsync<IGetMicrophoneBandGainsCommand, Unit, int[]>(
                Unit.Default,
                CancellationToken.None);

            // An empty array is the fallback handed to GetResultOrDefault, so a failed read can
            // still be checked through Length.
            return result.GetResultOrDefault(Array.Empty<int>());
        }

        /// <inheritdoc/>
        public bool IsSupported()
        {
            // Support needs the "equalizer" service at version 1.1, matching the
            // EqualiserServiceV1V1 type that the UTL commands switch on to reach the microphone
            // operations.
            return utlSupportController.ServiceSupported(
                "equalizer",
                new Version(1, 1));
        }
    }
}
