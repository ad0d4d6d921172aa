/*
 * Reads microphone band gains from the hearing instruments over UTL, querying each activated
 * instrument's equalizer service in parallel and returning the gains of one side. ExecuteAsync
 * fans out DispatchData, which acts only on EqualiserServiceV1V1 and yields a null array for any
 * other service. GetInstrumentData builds a one-operation package through the service manager,
 * executes it, then turns the raw uint output into an eight-entry int array tagged with the
 * instrument's side. The left side wins when both sides answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser.Microphone.Utl
{
    /// <summary>
    /// UTL implementation of the Get MicrophoneBandGains Command for execution with the <see cref="IHiCommandExecutor" />.
    /// Requires the manager of type <see cref="IMfDServiceManager" /> injected.
    /// </summary>
    public sealed class GetMicrophoneBandGainsUtlCommand : IGetMicrophoneBandGainsCommand
    {
        /// <summary>
        /// Used for declaration lookup, package building and execution, each keyed by session id
        /// and instrument port.
        /// </summary>
        private IMfDServiceManager serviceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetMicrophoneBandGainsUtlCommand" /> class.
        /// </summary>
        /// <param name="serviceManager">the UTL specific service manager</param>
        public GetMicrophoneBandGainsUtlCommand(
            IMfDServiceManager serviceManager)
        {
            this.serviceManager = serviceManager;
        }

        /// <inheritdoc/>
        public CommandPriority Priority => CommandPriority.Standard;

        /// <inheritdoc/>
        public bool CanBeBundled => true;

        /// <inheritdoc/>
        public async Task<int[]> ExecuteAsync(ISessionState? currentSessionState, Unit parameter, CancellationToken token)
        {
            // Each per-instrument call returns a (side, gains) tuple, and the tuples are gathered
            // into hiData.
            var hiData = await currentSessionState.ExecuteParallelOnActivatedUtlAsync(
                "equalizer",
                DispatchData);

            // Return the left result, else the right one, else an empty array
            var leftData = hiData.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2;
            // SingleOrDefault expects at most one tuple per side; an absent side gives the default
            // tuple, whose Item2 is null.
            var rigthData = hiData.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2;

            // Example: left null because its service was not V1V1, right holding eight gains, so
            // the right array is returned; both null gives an empty array.
            return leftData ?? rigthData ?? Array.Empty<int>();
        }

        private async Task<(Side, int[]?)> DispatchData(string sessionId, IHearingInstrument hi, UtlService service)
        {
             // Non-V1V1 services still report their side with null, so that side is skipped by the
             // fallback in ExecuteAsync.
             return service switch
            {
                EqualiserServiceV1V1 utlService => await GetInstrumentData(sessionId, hi, utlService),
                _ => (hi.Side, null),
            };
        }

        private async Task<(Side, int[]?)> GetInstrumentData(string sessionId, IHearingInstrument hi, EqualiserServiceV1V1 service)
        {
            // The declaration is looked up first, then added to a fresh builder with no input
            // parameters; AddOperation hands back the output holder that is read only after
            // ExecuteAsync completes.
            var declaration = serviceManager.GetOperationDeclaration(service.GetMicrophoneBandGains, sessionId, hi.Port);
            var packageBuilder = this.serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
            packageBuilder.AddOperation(declaration, new Dictionary<string, object?>(), out var outputInfoOperation);
            var package = packageBuilder.Build();

            await this.serviceManager.ExecuteAsync(sessionId, hi.Port, package);

            // Takes the output whose key is service.Level; a missing key or a value that is not
            // uint[] falls back to eight zeros.
            var bandGains = (outputInfoOperation.Output.FirstOrDefault(d => d.Key == service.Level).Value as uint[]) ?? new uint[8];

            // Fixed at eight entries; slots past the source length stay zero.
            var gains = new int[8];
            for (int i = 0; i < bandGains.Length; i++)
            {
                // In the default unchecked context the cast keeps the low 8 bits as a signed byte,
                // e.g. 0xFE becomes -2, before ToByte is applied.
                gains[i] = ((sbyte)bandGains[i]).ToByte();
            }

            // The side travels with the gains so ExecuteAsync can pick left before right.
            return (hi.Side, gains);
        }
    }
}
