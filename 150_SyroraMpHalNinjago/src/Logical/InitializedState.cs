/*
 * Drives an instrument that is ready and whose command factory is already set up. Reads, writes,
 * instrument verification, program changes, soft and hard resets and raw HI command batches all go
 * through ProgrammingProtocol. One interlocked counter supplies transaction ids: it is handed to
 * the protocol as a delegate, and it is also used here when commands that need a transaction are
 * wrapped in start and commit commands. Several operations try one command name first and fall
 * back to another when the factory does not offer it. A hard reset snapshots the firmware state
 * values beforehand and, if the send reports no failure, polls until they change or a timeout
 * passes.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Protocol;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// State in which the instrument is ready, and the accessor is programmed with HIID information.
    /// </summary>
    internal sealed class InitializedState : AccessorState
    {
        /// <summary>
        /// Upper bound for polling after a hard reset. It is checked only between polls, so the
        /// last Identify call may finish after it has passed.
        /// </summary>
        private static readonly TimeSpan ReadyToShutdownTimeout = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Pause between consecutive identify polls while waiting for the reset.
        /// </summary>
        private static readonly TimeSpan IdentifyAntiSpamCheckStatusInterval = TimeSpan.FromMilliseconds(100);

        private readonly IHICommandEventFactory commandEventFactory;

        private const string IdentifyFwState0 = "FwState0";

        private const string IdentifyFwState1 = "FwState1";

        /// <summary>
        /// If FwState1 is 0 before the reset, no polling is done afterwards.
        /// </summary>
        private const int IdentifyFwState1DeviceNotReady = 0;

        /// <summary>
        /// Snapshot of the two firmware state values from an identify response, compared before and
        /// after a hard reset. A missing key counts as 0, so an absent key and a zero value compare
        /// equal.
        /// </summary>
        private class DeviceState
        {
            private readonly int fwState0;
            private readonly int fwState1;

            public DeviceState(IDictionary<string, int> identify)
            {
                fwState0 = identify.TryGetValue(IdentifyFwState0, out int state0) ? state0 : 0;
                fwState1 = identify.TryGetValue(IdentifyFwState1, out int state1) ? state1 : 0;
            }

            public int FwState1 => fwState1;

            public bool Equals(DeviceState other)
            {
                return other != null &&
                       fwState0 == other.fwState0 &&
                       fwState1 == other.fwState1;
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as DeviceState);
            }

            public override int GetHashCode()
            {
                // Equal states give equal hashes: FwState0 65 and FwState1 3 give 256*65+3 =
                // 16643.
                return (256 * fwState0) + fwState1;
            }
        }

        public InitializedState(IHICommandEventFactory commandEventFactory, ProgrammingProtocol programmingProtocol)
            : base(programmingProtocol)
        {
            this.commandEventFactory = commandEventFactory;
        }

        public override async Task InitializeCommunicationParametersAsync()
        {
            try
            {
                // The protocol is initialized before its communication parameters are. An
                // exception from either is logged when a logger is set and then swallowed, so the
                // caller sees no failure.
                await ProgrammingProtocol.InitializeAsync().ConfigureAwait(false);
                await ProgrammingProtocol.InitializeCommunicationParametersAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger?.Error("InitializeCommunicationParametersAsync failed.", e);
            }
        }

        public override Task ReadAsync(IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
        {
            // Passing the counter as a delegate makes the protocol draw ids from the same sequence
            // that InsertTransactionCommandsIfNeeded uses.
            return ProgrammingProtocol.ReadAsync(variables, commandEventFactory, endUserSettings, GetNextTransactionId);
        }

        public override Task WriteAsync(CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
        {
            return ProgrammingProtocol.WriteAsync(variables.TransferLogicalToPhysical(true), commandEventFactory, cancellationToken, endUserSettings, GetNextTransactionId);
        }

        public override Task VerifyInstrumentAsync(int serialFormat, int serialNumber, bool isSessionRequired)
        {
            IHICommand commands;
            // The session command takes one combined serial value plus require_controlled_state.
            // The fallback command takes format and number separately, and names its session input
            // require_session.
            if (commandEventFactory.TryCreateCommand("session.verify_instrument", out commands))
            {
                commands.SetInput("require_controlled_state", isSessionRequired);
                commands.SetInput("serial_number", SerialNumberHelper.Combine(serialFormat, serialNumber));
            }
            else
            {
                commands = commandEventFactory.CreateCommand("app_commands.fitting_support.verify_instrument");
                commands.SetInput("require_session", isSessionRequired);
                commands.SetInput("serial_format", serialFormat);
                commands.SetInput("serial_number", serialNumber);
            }

            return ExecuteHiCommandsAsync(commands);
        }

        public override Task ChangeProgramAsync(int program, ProgramChangeOptions options)
        {
            IHICommand commands;
            if (!commandEventFactory.TryCreateCommand("session.change_program", out commands))
            {
                commands = commandEventFactory.CreateCommand("app_commands.fitting_support.change_program");
            }

            // The slot input is one above the program argument, so program 0 is sent as slot 1.
            // Both command names are given the same two inputs.
            commands.SetInput("program_slot_number", program + 1);
            commands.SetInput("skip_play_beeps", options.HasFlag(ProgramChangeOptions.SkipPlayBeeps));

            return ExecuteHiCommandsAsync(commands);
        }

        public override async Task SoftResetAsync(SoftResetOptions options)
        {
            bool doHardResetFlag = options.HasFlag(SoftResetOptions.HardReset);
            bool skipStartJingleFlag = options.HasFlag(SoftResetOptions.SkipStartJingle);

            // Captured before the reset command is sent, because the wait afterwards detects the
            // reset by comparing against it. It stays null without the hard reset flag, and in
            // that case it is never read.
            DeviceState deviceStateBeforeHardReset = doHardResetFlag
                ? await Identify().ConfigureAwait(false)
                : null;

            IHICommand commands;
            // When the fitting_support reset command exists, it carries both flags. Otherwise hard
            // and plain resets use separate session commands, and the hard one gets no
            // skip_play_beeps input.
            if (commandEventFactory.TryCreateCommand("app_commands.fitting_support.soft_reset", out commands))
            {
                commands.SetInput("skip_play_beeps", skipStartJingleFlag);
                commands.SetInput("do_hard_reset", doHardResetFlag);
            }
            else if (doHardResetFlag)
            {
                commands = commandEventFactory.CreateCommand("session.soft_hard_reset");
            }
            else
            {
                commands = commandEventFactory.CreateCommand("session.soft_reset");
                commands.SetInput("skip_play_beeps", skipStartJingleFlag);
            }

            if (doHardResetFlag)
            {
                // Hard resets bypass ExecuteHiCommandsAsync so that each operation result can be
                // inspected. The wait runs only when no operation reported a failure.
                if (await ExecuteSoftResetWithHardResetFlagOnCommandsAsync(commands).ConfigureAwait(false))
                {
                    await WaitForInstrumentResetAsync(deviceStateBeforeHardReset).ConfigureAwait(false);
                }
            }
            else
            {
                await ExecuteHiCommandsAsync(commands).ConfigureAwait(false);
            }
        }

        private async Task WaitForInstrumentResetAsync(DeviceState deviceStateBeforeHardReset)
        {
            if (deviceStateBeforeHardReset.FwState1 == IdentifyFwState1DeviceNotReady)
            {
                return;
            }

            // The loop ends on the first identify result that differs in either state value, or
            // once five seconds have passed. A timeout raises nothing, so both endings look the
            // same to the caller.
            Task deviceReadyToShutdownTimeout = Task.Delay(ReadyToShutdownTimeout);

            while (deviceReadyToShutdownTimeout.IsCompleted == false)
            {
                DeviceState deviceState = await Identify().ConfigureAwait(false);
                if (!deviceStateBeforeHardReset.Equals(deviceState))
                {
                    break;
                }

                await Task.Delay(IdentifyAntiSpamCheckStatusInterval).ConfigureAwait(false);
            }
        }

        private async Task<bool> ExecuteSoftResetWithHardResetFlagOnCommandsAsync(IHICommand commands)
        {
            // The commands are wrapped into one operation and sent through ExecuteAsync, which
            // returns the operations with their results.
            var operation = CustomCommandFactory.Create<IOperation>(commands);

            IOperation[] operations = await ProgrammingProtocol.ExecuteAsync(CancellationToken.None, operation).ConfigureAwait(false);
            // Only the first failed operation is examined. When all succeed, this is null and the
            // method returns true.
            var failedOperation = operations.FirstOrDefault(o => !o.Result.Success) as IOperationAurora;
            if (failedOperation != null)
            {
                // Two failure patterns on operation code 137 are accepted as the device having
                // taken the reset request. The first is lost communication with status 1 at medium
                // layer, plus a check operation reporting status 1 at command layer. The second is
                // a medium error with status 2 in both places. Either pattern returns false, which
                // skips the post-reset wait.
                if (137 == failedOperation.OperationCode
                    && ErrorId.InstrumentCommunicationLost == failedOperation.Result.ErrorId
                    && 1 == failedOperation.Result.OperationStatusCode
                    && LayerCode.Medium == failedOperation.Result.LayerCode
                    && 1 == failedOperation.CheckOperation?.Result?.OperationStatusCode
                    && LayerCode.Command == failedOperation.CheckOperation?.Result?.LayerCode)
                {
                    Logger?.Debug("ExecuteResetCommandsAsync communication error ignored. Device received reset request.");
                    return false;
                }

                if (137 == failedOperation.OperationCode
                    && ErrorId.MediumError == failedOperation.Result.ErrorId
                    && 2 == failedOperation.Result.OperationStatusCode
                    && LayerCode.Medium == failedOperation.Result.LayerCode
                    && 2 == failedOperation.CheckOperation?.Result?.OperationStatusCode
                    && LayerCode.Command == failedOperation.CheckOperation?.Result?.LayerCode)
                {
                    Logger?.Debug("ExecuteResetCommandsAsync medium error ignored. Device received reset request.");
                    return false;
                }

                // Any other failure is rethrown with the operation's error id, retry flag and
                // message.
                throw new NinjagoException(
                    failedOperation.Result.ErrorId,
                    failedOperation.Result.Retry,
                    failedOperation.Result.Message);
            }

            return true;
        }

        public override async Task ExecuteHiCommandsAsync(params IHICommand[] commands)
        {
            // Commands that require a transaction are wrapped before they are sent.
            commands = InsertTransactionCommandsIfNeeded(commands);
            await ProgrammingProtocol
                .ExecuteHiCommandsAsync(
                    commandEventFactory,
                    GetNextTransactionId,
                    commands).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps one contiguous run of commands whose RequireTransaction is set in a
        /// start_transaction and commit_transaction pair that share a fresh id; all other commands
        /// keep their place and order. For [A, T1, T2, B], where T1 and T2 require a transaction,
        /// the result is [A, start, T1, T2, commit, B]. A second run, as in [T1, B, T2], throws
        /// InvalidOperationException. Entries that are not IInternalHICommand, including null, are
        /// copied unchanged, and an empty array gives an empty array.
        /// </summary>
        internal IHICommand[] InsertTransactionCommandsIfNeeded(IHICommand[] commands)
        {
            int spansCount = 0;
            (IHICommand txStartCommand, IHICommand txCommitCommand, List<IHICommand> commandList) transaction = (null, null, new List<IHICommand>());

            for (int i = 0; i < commands.Length; i++)
            {
                var ic = commands[i] as IInternalHICommand;
                if (ic != null && ic.RequireTransaction)
                {
                    if (transaction.txStartCommand == null)
                    {
                        if (spansCount != 0)
                        {
                            throw new InvalidOperationException("Multiple spans of operations that require transaction are not supported.");
                        }

                        // Drawn from the shared counter; the start and commit commands carry the
                        // same id.
                        int nextTxId = GetNextTransactionId();

                        transaction.txStartCommand = commandEventFactory.CreateCommand("session.start_transaction");
                        transaction.txStartCommand.SetInput("id", nextTxId);
                        transaction.txStartCommand.SetInput("transaction_type", "COMMAND");

                        transaction.txCommitCommand = commandEventFactory.CreateCommand("session.commit_transaction");
                        transaction.txCommitCommand.SetInput("id", nextTxId);

                        transaction.commandList.Add(transaction.txStartCommand);
                        spansCount++;
                    }

                    transaction.commandList.Add(commands[i]);
                }
                else
                {
                    // A non-transactional command closes an open run by appending the commit
                    // first. Clearing both slots means a later transactional command would start a
                    // new run, and the spansCount check rejects that.
                    if (transaction.txCommitCommand != null)
                    {
                        transaction.commandList.Add(transaction.txCommitCommand);
                        transaction.txStartCommand = transaction.txCommitCommand = null;
                    }

                    transaction.commandList.Add(commands[i]);
                }
            }

            // Closes a run that reaches the end of the array.
            if (transaction.txCommitCommand != null)
            {
                transaction.commandList.Add(transaction.txCommitCommand);
                transaction.txStartCommand = transaction.txCommitCommand = null;
            }

            commands = transaction.commandList.ToArray();
            return commands;
        }

        /// <summary>
        /// Backs every transaction id this instance hands out. It starts at 0, so the first id is
        /// 1.
        /// </summary>
        private int localTransactionId;

        private int GetNextTransactionId()
        {
            // Interlocked keeps concurrent callers from receiving the same id; past int.MaxValue
            // the value wraps to int.MinValue.
            return Interlocked.Increment(ref localTransactionId);
        }

        private async Task<DeviceState> Identify()
        {
            IDictionary<string, int> deviceState = await IdentifyAsync().ConfigureAwait(false);
            return new DeviceState(deviceState);
        }
    }
}
