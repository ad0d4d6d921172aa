/*
 * Defines an abstract base for instrument access states, where subclasses supply reading, writing,
 * command execution, verification, program change and reset. Identification is shared and
 * delegated to the current ProgrammingProtocol, which stays settable after construction.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Logical
{
    public abstract class AccessorState
    {
        private protected readonly ILogger Logger;

        public ProgrammingProtocol ProgrammingProtocol
        {
            get;
            set;
        }

        public async Task<Dictionary<string, int>> IdentifyAsync()
        {
            var identificationResult = await this.ProgrammingProtocol.IdentifyAsync().ConfigureAwait(false);
            // Building the message inside a lambda defers the join until the logger invokes it; a
            // null logger skips logging entirely.
            this.Logger?.Debug(() => "Received identification:\r\n" + string.Join("\r\n", identificationResult.Select(ir => $"{ir.Key} = {ir.Value}")) + ".");

            return identificationResult;
        }

        public abstract Task ReadAsync(IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables);

        public abstract Task WriteAsync(CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables);

        public abstract Task ExecuteHiCommandsAsync(params IHICommand[] commands);

        public abstract Task VerifyInstrumentAsync(int serialFormat, int serialNumber, bool isSessionRequired);

        public abstract Task ChangeProgramAsync(int program, ProgramChangeOptions options);

        public abstract Task SoftResetAsync(SoftResetOptions options);

        public abstract Task InitializeCommunicationParametersAsync();

        /// <summary>
        /// Being internal, this constructor lets only types in this assembly derive from the class.
        /// </summary>
        internal AccessorState(ProgrammingProtocol programmingProtocol)
        {
            this.ProgrammingProtocol = programmingProtocol;
            // GetType() names the logger after the concrete subclass; a missing provider leaves
            // Logger null, hence the null-conditional calls.
            this.Logger = LoggerProvider.Instance?.GetLogger(this.GetType().FullName);
        }
    }
}
