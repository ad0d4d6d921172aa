/*
 * Collects operations per transaction type and drains them as one flat sequence. In that sequence
 * each non-empty group sits between a session.start_transaction and a session.commit_transaction
 * command, and the two commands share an id from the injected getNextTransactionId delegate.
 * Callers may call AddOperation several times per type before one GetOperationList call, which
 * empties the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal class OperationCollection
{
    public const string TransactionTypeCommand = @"COMMAND";
    public const string TransactionTypeReadNvRam = @"READ_NVRAM";
    public const string TransactionTypeReadRam = @"READ_RAM";
    public const string TransactionTypeWriteNvRam = @"WRITE_NVRAM";
    public const string TransactionTypeWriteRam = @"WRITE_RAM";

    private readonly Func<int> getNextTransactionId;
    private readonly IHICommandEventFactory commandEventFactory;

    private readonly Dictionary<string, List<IOperation>> operationLists = new();
    private readonly ILogger logger;

    public OperationCollection(Func<int> getNextTransactionId, IHICommandEventFactory commandEventFactory)
    {
        this.getNextTransactionId = getNextTransactionId;
        this.commandEventFactory = commandEventFactory;

        logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
    }

    /// <summary>
    /// With insertAtStart the new operations go before the existing ones. A type seen for the first
    /// time gets a copy of the sequence as its list, so insertAtStart has no effect then.
    /// </summary>
    public void AddOperation(string transactionType, IEnumerable<IOperation> operations, bool removeDuplicates = false, bool insertAtStart = false)
    {
        if (operationLists.TryGetValue(transactionType, out var operationList))
        {
            logger?.Debug(() => $@"Add operations to existing {transactionType} list");
            if (insertAtStart)
            {
                operationList.InsertRange(0, operations);
            }
            else
            {
                operationList.AddRange(operations);
            }
        }
        else
        {
            logger?.Debug(() => $@"Add operations to new {transactionType} list");
            operationLists.Add(transactionType, operations.ToList());
        }

        // Keeps the first operation per Name in list order, over the whole list and not just the
        // new items. Example: existing [A1, B] plus inserted-at-start [A2] gives [A2, A1, B], then
        // [A2, B].
        if (removeDuplicates)
        {
            logger?.Debug($@"Removing duplicates from operationlist");
            operationLists[transactionType] = operationLists[transactionType]
                                              .GroupBy(o => o.Name)
                                              .Select(c => c.First()).ToList();
        }
    }

    public IEnumerable<IOperation> GetOperationList()
    {
        var result = new List<IOperation>();
        foreach (var operationList in operationLists)
        {
            // Empty lists and lists under an empty type get no transaction id or wrapper, and the
            // Clear below drops them unsent.
            if (operationList.Value.Count <= 0)
            {
                continue;
            }

            var transactionType = operationList.Key;
            if (string.IsNullOrEmpty(transactionType))
            {
                continue;
            }

            logger?.Debug(() => $@"Encapsulating transaction of type {transactionType} around {operationList.Value.Count} operations");

            // Ids are drawn only for groups that are emitted, one per group, because the start and
            // commit commands must carry the same id.
            var transactionId =
                getNextTransactionId
                    .Invoke();

            var startTransactionCommand = commandEventFactory.CreateCommand(@"session.start_transaction");
            startTransactionCommand.SetInput("transaction_type",
                transactionType); //Can be COMMAND, READ_NVRAM, READ_RAM, WRITE_NVRAM, WRITE_RAM
            startTransactionCommand.SetInput("id", transactionId);
            operationList.Value.Insert(0, CustomCommandFactory.Create<IUtlOperation>(startTransactionCommand));

            var commitTransactionCommand = commandEventFactory.CreateCommand(@"session.commit_transaction");
            commitTransactionCommand.SetInput("id", transactionId);
            operationList.Value.Add(CustomCommandFactory.Create<IUtlOperation>(commitTransactionCommand));

            result.AddRange(operationList.Value);
        }

        // Each call is a drain: a second call with no AddOperation in between returns an empty
        // sequence. The wrapper commands inserted into the lists are not carried into later calls.
        operationLists.Clear();
        return result;
    }
}
