/*
 * Builds the ordered list of device command operations for one read or one write transaction over
 * a set of physical memory blocks and end-user settings. GetOperations picks a read or write
 * Scheduler through SchedulerFactory. It sends each block to the Collect method that matches its
 * locator kind, then appends end-user setting commands, noting whether RAM or NVRAM was touched. A
 * transaction that mixes RAM and NVRAM throws. The list is wrapped in a start-transaction command
 * carrying the type and id and a commit command with the same id. Reads split byte ranges into
 * requests of at most 950 bytes, while writes send only runs of fully valid cells and skip
 * unmarked ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

// ReSharper disable once IdentifierTypo NOSONAR
internal class UtlOperationScheduler(
    PhysicalMemoryCollection memoryBlocks,
    IHICommandEventFactory commandEventFactory,
    IEnumerable<EndUserSettings> endUserSettings,
    int transactionId,
    bool isRead) : IOperationScheduler
{
    /// <summary>
    /// The same id is sent in both the start and the commit command, so the two commands of one
    /// transaction always match.
    /// </summary>
    private readonly int transactionId = transactionId;
    private readonly ILogger? logger = LoggerProvider.Instance?.GetLogger<UtlOperationScheduler>();

    /// <summary>
    /// Each call builds a fresh scheduler and list, so repeated calls produce independent arrays.
    /// Exceptions from locator casts or cell checks surface here, because AddRange runs the lazy
    /// Collect iterators at once.
    /// </summary>
    public IOperation[] GetOperations()
    {
        List<IOperation> operations = [];
        // These flags record which memory class the transaction touches. They are set per block
        // kind and per end-user setting, and then drive both the mixing check and the transaction
        // type string.
        bool isRam = false;
        bool isNvRam = false;

        // The sensor's using scope covers only the collection of operations; the mixing check and
        // the start/commit wrapping run after it has been disposed.
        using (logger?.CreatePerformanceSensor("Ninjago", "GetOperations" + (isRead ? "Read" : "Write")))
        {
            SchedulerFactory schedulerFactory = new(isRead, commandEventFactory);
            Scheduler scheduler = schedulerFactory.Create();

            foreach (PhysicalMemoryBlock memoryBlock in memoryBlocks)
            {
                IEnumerable<IUtlOperation> blockOperations;
                // The Kind must agree with the concrete locator type, because every Collect method
                // casts block.Locator. For example, a block of kind EffectContentRam must carry an
                // EffectContentRamLocator, or the cast throws InvalidCastException while the
                // operations are collected.
                switch (memoryBlock.Locator.Kind)
                {
                    case LocatorType.ScopeRecordSelectionNvram:
                        blockOperations = scheduler.CollectScopeRecordSelectionNvram(memoryBlock);
                        isNvRam = true;
                        break;
                    case LocatorType.EffectStateSelectionNvram:
                        blockOperations = scheduler.CollectEffectStateSelectionNvram(memoryBlock);
                        isNvRam = true;
                        break;
                    case LocatorType.EffectContentNvram:
                        blockOperations = scheduler.CollectEffectContentNvram(memoryBlock);
                        isNvRam = true;
                        break;
                    case LocatorType.ActionAudiogramNvram:
                        blockOperations = scheduler.CollectActionNvram(memoryBlock);
                        isNvRam = true;
                        break;
                    case LocatorType.Hiid:
                        blockOperations = scheduler.CollectHiid(memoryBlock);
                        isNvRam = true;
                        break;
                    case LocatorType.ScopeRecordSelectionRam:
                        blockOperations = scheduler.CollectScopeRecordSelectionRam(memoryBlock);
                        isRam = true;
                        break;
                    case LocatorType.EffectStateSelectionRam:
                        blockOperations = scheduler.CollectEffectStateSelectionRam(memoryBlock);
                        isRam = true;
                        break;
                    case LocatorType.EffectContentRam:
                        blockOperations = scheduler.CollectEffectContentRam(memoryBlock);
                        isRam = true;
                        break;
                    case LocatorType.ActionAudiogramRam:
                        blockOperations = scheduler.CollectActionRam(memoryBlock);
                        isRam = true;
                        break;
                    // Any locator kind not listed above aborts the whole transaction, and no
                    // partial list is returned.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // AddRange enumerates the yield-based iterator right away, so every command for
                // this block is created before the next block is read.
                operations.AddRange(blockOperations);
            }

            // End-user settings come after all memory blocks, so their commands always sit at the
            // end of the list, just ahead of the commit that is added later.
            CollectEndUserSettingOperations(scheduler, operations, ref isRam, ref isNvRam);
        }

        // The operator order is (!isNvRam) ^ isRam. Tracing the cases: NVRAM only gives
        // false^false, which passes; RAM only gives true^true, which passes; both flags set give
        // false^true, which throws. With no operations, Count > 0 is false and nothing throws.
        if (!isNvRam ^ isRam && operations.Count > 0)
        {
            throw new InvalidOperationException("A single transaction should either contain ram or nvram variables.");
        }

        // Examples: a read over RAM blocks gives "READ_RAM", and a write that touched NVRAM gives
        // "WRITE_NVRAM". With no operations isNvRam stays false, so an empty transaction is typed
        // as RAM.
        string preAndTrailer = (isRead ? "READ" : "WRITE") + "_" + (isNvRam ? "NV" : "") + "RAM";

        // The type string is built from non-empty literals, so this branch runs on every call, and
        // even an empty transaction gets a start and a commit command.
        if (string.IsNullOrEmpty(preAndTrailer) == false)
        {
            IHICommand startTransactionCommand = commandEventFactory.CreateCommand("session.start_transaction");
            startTransactionCommand.SetInput("transaction_type", preAndTrailer);
            startTransactionCommand.SetInput("id", transactionId);
            // The start command is inserted at index 0, after all collection, so it comes before
            // every block and setting command.
            operations.Insert(0, CustomCommandFactory.Create<IUtlOperation>(startTransactionCommand));
            IHICommand commitTransactionCommand = commandEventFactory.CreateCommand("session.commit_transaction");
            commitTransactionCommand.SetInput("id", transactionId);
            // The commit command is appended last, so the result is always start, then the
            // collected commands in block order, then commit.
            operations.Add(CustomCommandFactory.Create<IUtlOperation>(commitTransactionCommand));
        }

        return operations.ToArray();
    }

    /// <summary>
    /// Mutates the caller's list and flags through ref, and so must run after the memory blocks are
    /// collected for the RAM/NVRAM check to see every setting.
    /// </summary>
    private void CollectEndUserSettingOperations(Scheduler scheduler, List<IOperation> operations, ref bool isRam, ref bool isNvRam)
    {
        // A null settings sequence simply adds nothing and leaves both flags unchanged.
        if (endUserSettings is not null)
        {
            foreach (EndUserSettings endUserSetting in endUserSettings)
            {
                // Buffered settings count as NVRAM for the transaction type and the mixing check,
                // even though the write path sends them with the RAM command.
                if (endUserSetting.RamLocation == RamLocation.NvRam || endUserSetting.RamLocation == RamLocation.Buffered)
                {
                    isNvRam = true;
                }
                else
                {
                    isRam = true;
                }

                operations.AddRange(scheduler.CollectEndUserSettings(endUserSetting));
            }
        }
    }

    /// <summary>
    /// Base for the read and write strategies. It has one Collect method per locator kind plus one
    /// for end-user settings, and each returns a lazy sequence of operations for a single block or
    /// setting.
    /// </summary>
    private abstract class Scheduler(IHICommandEventFactory commandEventFactory)
    {
        public abstract IEnumerable<IUtlOperation> CollectActionNvram(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectActionRam(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectEffectContentNvram(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectEffectContentRam(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectEffectStateSelectionNvram(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectEffectStateSelectionRam(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectHiid(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectScopeRecordSelectionNvram(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectScopeRecordSelectionRam(PhysicalMemoryBlock block);

        public abstract IEnumerable<IUtlOperation> CollectEndUserSettings(EndUserSettings endUserSettings);

        protected IHICommandEventFactory CommandEventFactory { get; } = commandEventFactory;

        /// <summary>
        /// Caps one request at 950 bytes. Examples: 2000 remaining gives 950, and 100 remaining
        /// gives 100.
        /// </summary>
        protected int CalculateMaxMessageSize(int remainingBytes)
        {
            return Math.Min(remainingBytes, 950);
        }
    }

    /// <summary>
    /// Builds get commands. Byte-range kinds are split into 950-byte chunks, while selection kinds
    /// are single requests. Each block command sets Context to the source block, tying that command
    /// to it.
    /// </summary>
    private class ReadScheduler(IHICommandEventFactory commandEventFactory) : Scheduler(commandEventFactory)
    {
        public override IEnumerable<IUtlOperation> CollectEffectStateSelectionRam(PhysicalMemoryBlock block)
        {
            IHICommand getEffectStateSelectionRamCommand = CommandEventFactory.CreateCommand("effects.get_effect_state_selection_ram");
            getEffectStateSelectionRamCommand.Context = block;
            getEffectStateSelectionRamCommand.SetInput("effect_key", ((EffectStateSelectionRamLocator)block.Locator).EffectKey);

            yield return CustomCommandFactory.Create<IUtlOperation>(getEffectStateSelectionRamCommand);
        }

        /// <summary>
        /// Walks the block in chunks. A block of length 2000 at Address A yields three requests:
        /// offset A with length 950, A+950 with length 950, and A+1900 with length 100. Length 0
        /// yields none.
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectActionNvram(PhysicalMemoryBlock block)
        {
            int offset = 0;
            while (offset < block.Length)
            {
                int length = CalculateMaxMessageSize(block.Length - offset);
                IHICommand setActionAudiogramNvramCommand = CommandEventFactory.CreateCommand("action_data.get_action_data_nvram");
                setActionAudiogramNvramCommand.Context = block;
                setActionAudiogramNvramCommand.SetInput("action_key", ((ActionContentNvramLocator)block.Locator).ActionKey);
                setActionAudiogramNvramCommand.SetInput("offset", block.Address + offset);
                setActionAudiogramNvramCommand.SetInput("length", length);

                yield return CustomCommandFactory.Create<IUtlOperation>(setActionAudiogramNvramCommand);

                offset += length;
            }
        }

        public override IEnumerable<IUtlOperation> CollectActionRam(PhysicalMemoryBlock block)
        {
            int offset = 0;
            while (offset < block.Length)
            {
                int length = CalculateMaxMessageSize(block.Length - offset);
                IHICommand setActionAudiogramCommand = CommandEventFactory.CreateCommand("action_data.get_action_data_ram");
                setActionAudiogramCommand.Context = block;
                setActionAudiogramCommand.SetInput("action_key", ((ActionContentRamLocator)block.Locator).ActionKey);
                setActionAudiogramCommand.SetInput("offset", block.Address + offset);
                setActionAudiogramCommand.SetInput("length", length);

                yield return CustomCommandFactory.Create<IUtlOperation>(setActionAudiogramCommand);

                offset += length;
            }
        }

        /// <summary>
        /// Uses the same chunking as the action reads. The key is passed under the input name
        /// "diet_entry_key".
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectHiid(PhysicalMemoryBlock block)
        {
            int offset = 0;
            while (offset < block.Length)
            {
                int length = CalculateMaxMessageSize(block.Length - offset);
                IHICommand setHiidCommand = CommandEventFactory.CreateCommand("hiid.get_hiid_data_nvram");
                setHiidCommand.Context = block;
                setHiidCommand.SetInput("diet_entry_key", ((HiidNvramLocator)block.Locator).HiidKey);
                setHiidCommand.SetInput("offset", block.Address + offset);
                setHiidCommand.SetInput("length", length);

                yield return CustomCommandFactory.Create<IUtlOperation>(setHiidCommand);

                offset += length;
            }
        }

        /// <summary>
        /// A single request addressed by both scope and target record; block length and address are
        /// not used.
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectScopeRecordSelectionNvram(PhysicalMemoryBlock block)
        {
            ScopeRecordSelectionNvramLocator locator = (ScopeRecordSelectionNvramLocator)block.Locator;

            IHICommand setScopeRecordSelectionNvramCommand = CommandEventFactory.CreateCommand("effects.get_scope_record_selection_nvram");
            setScopeRecordSelectionNvramCommand.Context = block;
            setScopeRecordSelectionNvramCommand.SetInput("scope_key", locator.ScopeKey);
            setScopeRecordSelectionNvramCommand.SetInput("target_record_key", locator.RecordKey);

            yield return CustomCommandFactory.Create<IUtlOperation>(setScopeRecordSelectionNvramCommand);
        }

        public override IEnumerable<IUtlOperation> CollectScopeRecordSelectionRam(PhysicalMemoryBlock block)
        {
            IHICommand setScopeRecordSelectionRamCommand = CommandEventFactory.CreateCommand("effects.get_scope_record_selection_ram");
            setScopeRecordSelectionRamCommand.Context = block;
            setScopeRecordSelectionRamCommand.SetInput("scope_key", ((ScopeRecordSelectionRamLocator)block.Locator).ScopeKey);

            yield return CustomCommandFactory.Create<IUtlOperation>(setScopeRecordSelectionRamCommand);
        }

        public override IEnumerable<IUtlOperation> CollectEffectContentNvram(PhysicalMemoryBlock block)
        {
            EffectContentNvramLocator locator = (EffectContentNvramLocator)block.Locator;

            int offset = 0;
            while (offset < block.Length)
            {
                int length = CalculateMaxMessageSize(block.Length - offset);
                IHICommand setEffectContentNvramCommand = CommandEventFactory.CreateCommand("effects.get_effect_content_nvram");
                setEffectContentNvramCommand.Context = block;
                setEffectContentNvramCommand.SetInput("effect_key", locator.EffectKey);
                setEffectContentNvramCommand.SetInput("state_key", locator.StateKey);
                setEffectContentNvramCommand.SetInput("offset", block.Address + offset);
                setEffectContentNvramCommand.SetInput("length", length);

                yield return CustomCommandFactory.Create<IUtlOperation>(setEffectContentNvramCommand);

                offset += length;
            }
        }

        /// <summary>
        /// Uses the same 950-byte chunking; only the effect key identifies the content.
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectEffectContentRam(PhysicalMemoryBlock block)
        {
            int offset = 0;
            while (offset < block.Length)
            {
                int length = CalculateMaxMessageSize(block.Length - offset);
                IHICommand getEffectContentRamCommand = CommandEventFactory.CreateCommand("effects.get_effect_content_ram");
                getEffectContentRamCommand.Context = block;
                getEffectContentRamCommand.SetInput("effect_key", ((EffectContentRamLocator)block.Locator).EffectKey);
                getEffectContentRamCommand.SetInput("offset", block.Address + offset);
                getEffectContentRamCommand.SetInput("length", length);

                yield return CustomCommandFactory.Create<IUtlOperation>(getEffectContentRamCommand);

                offset += length;
            }
        }

        public override IEnumerable<IUtlOperation> CollectEffectStateSelectionNvram(PhysicalMemoryBlock block)
        {
            EffectStateSelectionNvramLocator locator = (EffectStateSelectionNvramLocator)block.Locator;

            IHICommand getEffectStateSelectionNvramCommand = CommandEventFactory.CreateCommand("effects.get_effect_state_selection_nvram");
            getEffectStateSelectionNvramCommand.Context = block;
            getEffectStateSelectionNvramCommand.SetInput("effect_key", locator.EffectKey);
            getEffectStateSelectionNvramCommand.SetInput("target_record_key", locator.RecordKey);

            yield return CustomCommandFactory.Create<IUtlOperation>(getEffectStateSelectionNvramCommand);
        }

        /// <summary>
        /// Reads always use the NVRAM get command with scope and id, whatever the setting's
        /// RamLocation is, and no Context is set.
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectEndUserSettings(EndUserSettings endUserSettings)
        {
            IHICommand getEndUserSettingsNvramCommand = CommandEventFactory.CreateCommand("end_user_settings.get_eus_nvram");
            getEndUserSettingsNvramCommand.SetInput("scope", endUserSettings.Scope);
            getEndUserSettingsNvramCommand.SetInput("id", endUserSettings.Id);

            yield return CustomCommandFactory.Create<IUtlOperation>(getEndUserSettingsNvramCommand);
        }
    }

    /// <summary>
    /// Builds set commands from the block's cells. Unlike the reads, these commands get no Context.
    /// Byte-range kinds send one command per contiguous run of fully valid cells, and selection
    /// kinds send a 16-bit value read from the first two cells.
    /// </summary>
    private class WriteScheduler(IHICommandEventFactory commandEventFactory) : Scheduler(commandEventFactory)
    {
        private readonly ILogger? logger = LoggerProvider.Instance?.GetLogger<WriteScheduler>();

        public override IEnumerable<IUtlOperation> CollectActionNvram(PhysicalMemoryBlock block)
        {
            int offset = 0;
            while (offset < block.Length)
            {
                // A false result means a run was collected; true means one unmarked cell was
                // skipped and no command is made. Either way offset has advanced, so the loop
                // ends.
                if (!GetOffsetAndData(block, ref offset, out int currentStartOffset, out List<byte> contentData))
                {
                    IHICommand setActionAudiogramCommand = CommandEventFactory.CreateCommand("action_data.set_action_data_nvram");
                    setActionAudiogramCommand.SetInput("action_key", ((ActionContentNvramLocator)block.Locator).ActionKey);
                    // currentStartOffset is the run's start within the block. The device offset
                    // adds the block's Address, for example Address 100 and run start 950 give
                    // 1050.
                    setActionAudiogramCommand.SetInput("offset", block.Address + currentStartOffset);
                    setActionAudiogramCommand.SetInput("length", contentData.Count);
                    setActionAudiogramCommand.SetInput("content_data", contentData.ToArray());

                    yield return CustomCommandFactory.Create<IUtlOperation>(setActionAudiogramCommand);
                }
            }
        }

        public override IEnumerable<IUtlOperation> CollectActionRam(PhysicalMemoryBlock block)
        {
            int offset = 0;
            while (offset < block.Length)
            {
                if (!GetOffsetAndData(block, ref offset, out int currentStartOffset, out List<byte> contentData))
                {
                    IHICommand setActionAudiogramCommand = CommandEventFactory.CreateCommand("action_data.set_action_data_ram");
                    setActionAudiogramCommand.SetInput("action_key", ((ActionContentRamLocator)block.Locator).ActionKey);
                    setActionAudiogramCommand.SetInput("offset", block.Address + currentStartOffset);
                    setActionAudiogramCommand.SetInput("length", contentData.Count);
                    setActionAudiogramCommand.SetInput("content_data", contentData.ToArray());

                    yield return CustomCommandFactory.Create<IUtlOperation>(setActionAudiogramCommand);
                }
            }
        }

        /// <summary>
        /// Uses the same run-splitting as the action writes, with the key sent as "diet_entry_key".
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectHiid(PhysicalMemoryBlock block)
        {
            int offset = 0;
            while (offset < block.Length)
            {
                if (!GetOffsetAndData(block, ref offset, out int currentStartOffset, out List<byte> contentData))
                {
                    IHICommand setHiidCommand = CommandEventFactory.CreateCommand("hiid.set_hiid_data_nvram");
                    setHiidCommand.SetInput("diet_entry_key", ((HiidNvramLocator)block.Locator).HiidKey);
                    setHiidCommand.SetInput("offset", block.Address + currentStartOffset);
                    setHiidCommand.SetInput("length", contentData.Count);
                    setHiidCommand.SetInput("content_data", contentData.ToArray());

                    yield return CustomCommandFactory.Create<IUtlOperation>(setHiidCommand);
                }
            }
        }

        /// <summary>
        /// A single command whose "record_key" is the big-endian value of cells 0 and 1, so the
        /// block must hold at least two fully valid cells.
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectScopeRecordSelectionNvram(PhysicalMemoryBlock block)
        {
            ScopeRecordSelectionNvramLocator locator = (ScopeRecordSelectionNvramLocator)block.Locator;

            IHICommand setScopeRecordSelectionNvramCommand = CommandEventFactory.CreateCommand("effects.set_scope_record_selection_nvram");
            setScopeRecordSelectionNvramCommand.SetInput("target_record_key", locator.RecordKey);
            setScopeRecordSelectionNvramCommand.SetInput("scope_key", locator.ScopeKey);
            setScopeRecordSelectionNvramCommand.SetInput("record_key", GetUint16(block));

            yield return CustomCommandFactory.Create<IUtlOperation>(setScopeRecordSelectionNvramCommand);
        }

        public override IEnumerable<IUtlOperation> CollectScopeRecordSelectionRam(PhysicalMemoryBlock block)
        {
            IHICommand setScopeRecordSelectionRamCommand = CommandEventFactory.CreateCommand("effects.set_scope_record_selection_ram");
            setScopeRecordSelectionRamCommand.SetInput("record_key", GetUint16(block));
            setScopeRecordSelectionRamCommand.SetInput("scope_key", ((ScopeRecordSelectionRamLocator)block.Locator).ScopeKey);

            yield return CustomCommandFactory.Create<IUtlOperation>(setScopeRecordSelectionRamCommand);
        }

        /// <summary>
        /// Uses the same run-splitting; each run becomes its own command carrying effect and state
        /// keys.
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectEffectContentNvram(PhysicalMemoryBlock block)
        {
            EffectContentNvramLocator locator = (EffectContentNvramLocator)block.Locator;

            int offset = 0;
            while (offset < block.Length)
            {
                if (!GetOffsetAndData(block, ref offset, out int currentStartOffset, out List<byte> contentData))
                {
                    IHICommand setEffectContentNvramCommand = CommandEventFactory.CreateCommand("effects.set_effect_content_nvram");
                    setEffectContentNvramCommand.SetInput("effect_key", locator.EffectKey);
                    setEffectContentNvramCommand.SetInput("state_key", locator.StateKey);
                    setEffectContentNvramCommand.SetInput("offset", block.Address + currentStartOffset);
                    setEffectContentNvramCommand.SetInput("length", contentData.Count);
                    setEffectContentNvramCommand.SetInput("content_data", contentData.ToArray());

                    yield return CustomCommandFactory.Create<IUtlOperation>(setEffectContentNvramCommand);
                }
            }
        }

        public override IEnumerable<IUtlOperation> CollectEffectContentRam(PhysicalMemoryBlock block)
        {
            int offset = 0;
            while (offset < block.Length)
            {
                if (!GetOffsetAndData(block, ref offset, out int currentStartOffset, out List<byte> contentData))
                {
                    IHICommand setEffectContentRamCommand = CommandEventFactory.CreateCommand("effects.set_effect_content_ram");
                    setEffectContentRamCommand.SetInput("effect_key", ((EffectContentRamLocator)block.Locator).EffectKey);
                    setEffectContentRamCommand.SetInput("offset", block.Address + currentStartOffset);
                    setEffectContentRamCommand.SetInput("length", contentData.Count);
                    setEffectContentRamCommand.SetInput("content_data", contentData.ToArray());

                    yield return CustomCommandFactory.Create<IUtlOperation>(setEffectContentRamCommand);
                }
            }
        }

        /// <summary>
        /// The new state key comes from the first two cells via GetUint16, addressed by effect and
        /// target record.
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectEffectStateSelectionNvram(PhysicalMemoryBlock block)
        {
            EffectStateSelectionNvramLocator locator = (EffectStateSelectionNvramLocator)block.Locator;

            IHICommand setEffectStateSelectionNvramCommand = CommandEventFactory.CreateCommand("effects.set_effect_state_selection_nvram");
            setEffectStateSelectionNvramCommand.SetInput("state_key", GetUint16(block));
            setEffectStateSelectionNvramCommand.SetInput("effect_key", locator.EffectKey);
            setEffectStateSelectionNvramCommand.SetInput("target_record_key", locator.RecordKey);

            yield return CustomCommandFactory.Create<IUtlOperation>(setEffectStateSelectionNvramCommand);
        }

        public override IEnumerable<IUtlOperation> CollectEffectStateSelectionRam(PhysicalMemoryBlock block)
        {
            IHICommand setEffectStateSelectionRamCommand = CommandEventFactory.CreateCommand("effects.set_effect_state_selection_ram");
            setEffectStateSelectionRamCommand.SetInput("state_key", GetUint16(block));
            setEffectStateSelectionRamCommand.SetInput("effect_key", ((EffectStateSelectionRamLocator)block.Locator).EffectKey);

            yield return CustomCommandFactory.Create<IUtlOperation>(setEffectStateSelectionRamCommand);
        }

        /// <summary>
        /// Only RamLocation.NvRam selects the NVRAM command. Buffered and every other location use
        /// the RAM command, which carries just the data.
        /// </summary>
        public override IEnumerable<IUtlOperation> CollectEndUserSettings(EndUserSettings endUserSettings)
        {
            bool isNvRam = endUserSettings.RamLocation == RamLocation.NvRam;

            IHICommand setEndUserSettingsCommand = CommandEventFactory.CreateCommand(isNvRam ? "end_user_settings.set_eus_nvram" : "end_user_settings.set_eus_ram");

            // Scope and id are sent only for the NVRAM variant; the RAM variant sends eus_data
            // alone.
            if (isNvRam)
            {
                setEndUserSettingsCommand.SetInput("scope", endUserSettings.Scope);
                setEndUserSettingsCommand.SetInput("id", endUserSettings.Id);
            }

            setEndUserSettingsCommand.SetInput("eus_data", endUserSettings.Values);

            yield return CustomCommandFactory.Create<IUtlOperation>(setEndUserSettingsCommand);
        }

        /// <summary>
        /// Consumes one step of the block from offset. An unmarked cell (Valid 0) is skipped by one
        /// position and reported as true. Otherwise it gathers consecutive cells with Valid 0xFF,
        /// up to the 950-byte cap, returns false, and leaves offset on the first cell not taken.
        /// </summary>
        private bool GetOffsetAndData(PhysicalMemoryBlock block, ref int offset, out int currentStartOffset, out List<byte> contentData)
        {
            currentStartOffset = offset;
            contentData = [];

            // Unmarked cells are skipped one per call. Example: cells [FF, FF, 00, FF] give run
            // {0,1}, then this skip at 2, then run {3}, which makes two commands.
            if (block.Cells[offset].Valid == 0)
            {
                offset++;
                return true;
            }

            // Any Valid value other than 0 or 0xFF counts as a partly written byte and aborts the
            // whole collection.
            if (block.Cells[offset].Valid != 0xFF &&
                block.Cells[offset].Valid != 0)
            {
                throw new InvalidOperationException($"RMW operation detected, although not support. Data may get overriden: {block}");
            }

            // The cap is measured from the run start. With 2000 fully valid cells, the runs cover
            // 0–949, 950–1899 and 1900–1999.
            int messageSize = CalculateMaxMessageSize(block.Length - offset);
            // On the first pass the cell is already known to be 0xFF, so every run returned with
            // false holds at least one byte.
            while (offset - currentStartOffset < messageSize)
            {
                // Inside a run, a partially marked byte is rejected in the same way as at the
                // start of a run.
                if (block.Cells[offset].Valid != 0xFF &&
                    block.Cells[offset].Valid != 0)
                {
                    throw new InvalidOperationException($"RMW operation detected, although not support. Data may get overriden: {block}");
                }

                // The run ends before an unmarked cell without consuming it, so the next call
                // starts on that cell and skips it.
                if (block.Cells[offset].Valid == 0)
                {
                    break;
                }

                // Only cell values are copied; the run's position is carried separately in
                // currentStartOffset.
                contentData.Add(block.Cells[offset].Value);

                offset++;
            }

            // False signals a collected run, which callers negate to decide that a command is
            // emitted.
            return false;
        }

        /// <summary>
        /// Reads a big-endian 16-bit value from the first two cells, and both must have Valid 0xFF.
        /// </summary>
        private int GetUint16(PhysicalMemoryBlock memoryBlock)
        {
            // A block with only one of the two bytes marked is rejected rather than combined with
            // an unknown byte.
            if (memoryBlock.Cells[0].Valid != 0xFF || memoryBlock.Cells[1].Valid != 0xFF)
            {
                throw new InvalidOperationException("Attempt to write incomplete data!");
            }

            // Example: values 0x12 and 0x34 give (0x12 << 8) | 0x34 = 0x1234, which is 4660.
            return (memoryBlock.Cells[0].Value << 8) | memoryBlock.Cells[1].Value;
        }
    }

    /// <summary>
    /// Chooses the strategy once per GetOperations call from the isRead flag.
    /// </summary>
    private class SchedulerFactory(bool isRead, IHICommandEventFactory commandEventFactory)
    {
        public Scheduler Create()
        {
            // False gives the write scheduler, and true gives the read scheduler.
            return isRead == false ? new WriteScheduler(commandEventFactory) : new ReadScheduler(commandEventFactory);
        }
    }
}
