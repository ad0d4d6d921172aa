/*
 * Reads the chip's identity on a port and chooses which registered branch flow runs next. Branches
 * are added through AddFlowBranch, keyed by flow type, and NextFlow is not stored but looked up
 * from them by the kind chosen in the last ExecuteAsync. Chip family 9 goes to Phoenix, family 15
 * to PhoenixPartial or Phoenix depending on the firmware state, a missing family to Legacy, and
 * any other family throws ChipServiceException.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.HIConnectionManager.Identification
{
    internal class PreInstrumentIdentificationFlow : IInstrumentIdentificationFlow
    {
        /// <summary>
        /// Holds the branch kind chosen by the most recent ExecuteAsync; NextFlow reads it to pick
        /// the branch.
        /// </summary>
        private InstrumentDetectionFlowType nextFlowKind;
        private readonly string sessionId;
        private readonly CancellationToken cancellationToken;
        private readonly IChipService chipService;

        public bool InstrumentDetected { get; set; }

        /// <summary>
        /// Registered branch flows, one per flow type.
        /// </summary>
        private readonly Dictionary<InstrumentDetectionFlowType, IInstrumentIdentificationFlow> branches = new Dictionary<InstrumentDetectionFlowType, IInstrumentIdentificationFlow>();

        public PreInstrumentIdentificationFlow(
            string sessionId,
            CancellationToken cancellationToken,
            IChipService chipService)
        {
            this.sessionId = sessionId;
            this.cancellationToken = cancellationToken;
            this.chipService = chipService;
            // This starting value is replaced at the start of every ExecuteAsync before NextFlow
            // is read.
            this.nextFlowKind = InstrumentDetectionFlowType.Phoenix;
        }

        public async Task ExecuteAsync(string port)
        {
            // Legacy is the fallback used when the identify result carries no chip family.
            this.nextFlowKind = InstrumentDetectionFlowType.Legacy;

            var response = await this.chipService.ExecuteChipCommandAsync(sessionId, port, new IdentifyChipCommand()).ConfigureAwait(false);
            var identifyResult = (IdentifyChipCommand)response;

            // Without parameters or a ChipFamily entry the Legacy branch runs, through the else
            // path below.
            if (identifyResult.Parameters != null && identifyResult.Parameters.TryGetValue("ChipFamily", out int chipFamily))
            {
                switch (chipFamily)
                {
                    case 9:
                        {
                            this.nextFlowKind = InstrumentDetectionFlowType.Phoenix;
                            break;
                        }
                    case 15:
                        {
                            // Family 15 goes to PhoenixPartial only when both firmware states
                            // match; for example FwState0 225 with FwState1 212 picks
                            // PhoenixPartial, while a missing FwState1 reads as 0 and picks
                            // Phoenix.
                            this.nextFlowKind = this.IsInstrumentInCharger(identifyResult.Parameters)
                                ? InstrumentDetectionFlowType.PhoenixPartial
                                : InstrumentDetectionFlowType.Phoenix;
                            break;
                        }

                    default:
                        // An unsupported family ends detection with an exception before any branch
                        // runs.
                        throw new ChipServiceException(ChipService.ErrorId.Undefined, false, $"The ChipFamily '{chipFamily}' of the connected instrument is not supported in this version.");
                }
                // Cancellation is checked only on this path, after a branch has been chosen.
                cancellationToken.ThrowIfCancellationRequested();

                if (this.NextFlow != null)
                {
                    await this.NextFlow.ExecuteAsync(port).ConfigureAwait(false);
                }
            }
            else
            {
                if (this.NextFlow != null)
                {
                    await this.NextFlow.ExecuteAsync(port).ConfigureAwait(false);
                }
            }
        }

        private bool IsInstrumentInCharger(Dictionary<string, int> parameters)
        {
            // A missing key leaves the value at 0, which never matches.
            parameters.TryGetValue("FwState0", out int fwState0);
            parameters.TryGetValue("FwState1", out int fwState1);

            return fwState0 == 225 && fwState1 == 212;
        }

        public IInstrumentIdentificationFlow NextFlow
        {
            // A kind with no registered branch yields null, and detection then ends quietly.
            get => branches.TryGetValue(this.nextFlowKind, out var flow) ? flow : null;
            // Assignments are discarded; branches come only from AddFlowBranch.
            set { }
        }

        internal void AddFlowBranch(InstrumentDetectionFlowType kind, IInstrumentIdentificationFlow identificationFlow)
        {
            // Dictionary.Add throws if a branch for the same kind is already registered.
            this.branches.Add(kind, identificationFlow);
        }
    }
}
