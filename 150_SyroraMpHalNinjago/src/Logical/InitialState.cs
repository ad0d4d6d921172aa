/*
 * Handles reads and writes before the accessor has been set up, and throws NinjagoException for
 * every other instrument operation. Each read or write first runs PrepareAsync. PrepareAsync
 * identifies the instrument, opens an NVRAM-backed HIID accessor on the reported file number,
 * checks the HIID version against the factory and resolves the variables' entries. Only after that
 * does the protocol call run, with no transaction-id provider.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Logical.Hiid;
using Syrora.MpHal.Ninjago.Protocol;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal sealed class InitialState : AccessorState
    {
        private readonly IHiidFactory hiidFactory;

        public InitialState(ProgrammingProtocol programmingProtocol, IHiidFactory hiidFactory)
            : base(programmingProtocol)
        {
            this.hiidFactory = hiidFactory;
        }

        public override async Task ReadAsync(IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
        {
            // Reads use the prepared accessor's command event factory, and pass null where the
            // initialized state passes its transaction-id generator.
            IHiidAccessor accessor = await PrepareAsync(variables).ConfigureAwait(false);
            await ProgrammingProtocol.ReadAsync(variables, accessor.CommandEventFactory, endUserSettings, null).ConfigureAwait(false);
        }

        public override async Task WriteAsync(CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
        {
            // Preparation is awaited for its checks and entry resolution; if any of them fails, it
            // throws before anything is written.
            await PrepareAsync(variables).ConfigureAwait(false);
            await ProgrammingProtocol.WriteAsync(variables.TransferLogicalToPhysical(true), null, CancellationToken.None, endUserSettings, null).ConfigureAwait(false);
        }

        private async Task<IHiidAccessor> PrepareAsync(IVariable[] variables)
        {
            Dictionary<string, int> identify = await IdentifyAsync().ConfigureAwait(false);
            // A missing NvramFileNumber key is reported as lost communication, with retry false.
            if (!identify.TryGetValue("NvramFileNumber", out int fileId))
            {
                throw new NinjagoException(ErrorId.InstrumentCommunicationLost, false, "Unable to identify Nvram when reading Hiid information.");
            }

            IHiidAccessor hiidAccessor = new NvramHiidAccessor(ProgrammingProtocol, fileId);
            Version version = await hiidAccessor.GetHiidVersionAsync().ConfigureAwait(false);
            // An incompatible version stops here, before any entries are resolved; the version
            // passed out by the check is discarded.
            if (!hiidFactory.IsCompatible(version, out Version _))
            {
                throw new NinjagoException(ErrorId.Undefined, false, "The detected HiidVersion is incompatible");
            }

            // Runs last, once the file number and version are known, for the same variables that
            // the caller then reads or writes.
            await hiidAccessor.ResolveDietEntriesAsync(variables).ConfigureAwait(false);
            return hiidAccessor;
        }

        public override Task ExecuteHiCommandsAsync(params IHICommand[] commands)
        {
            // This and the operations below need the initialized state, so here they throw
            // NinjagoException instead.
            throw new NinjagoException("Attempt to execute HI Command in uninitialized state");
        }

        public override Task VerifyInstrumentAsync(int serialFormat, int serialNumber, bool isSessionRequired)
        {
            throw new NinjagoException("Attempt to execute verify instrument in uninitialized state");
        }

        public override Task ChangeProgramAsync(int program, ProgramChangeOptions options)
        {
            throw new NinjagoException("Attempt to execute ChangeProgramAsync in uninitialized state");
        }

        public override Task SoftResetAsync(SoftResetOptions options)
        {
            throw new NinjagoException("Attempt to execute Soft Reset in uninitialized state");
        }

        public override Task InitializeCommunicationParametersAsync()
        {
            throw new NinjagoException("Attempt to initialize communicationParameters in uninitialized state");
        }
    }
}
