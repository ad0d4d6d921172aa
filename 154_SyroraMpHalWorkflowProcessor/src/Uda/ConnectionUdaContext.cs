/*
 * Bridges workflow UDA calls to a chip controller: ExecuteActionAsync maps each method name to a
 * typed read, write, reset, raw-binary, identify or item-path helper, and results go back through
 * the caller's handleAction callback. Parameter reads and writes are built as single-parameter
 * ChipParameterChipCommand objects and sent through ExecuteChipCommandAsync. Outside a transaction
 * that method sends them at once. Between prepareTransaction and executeTransaction it instead
 * merges deep copies of them into one pending command and parks the read callbacks by path.
 * ExecuteTransactionAsync sends that merged command once, hands each parked callback the value
 * returned for its path, and clears the transaction state whether or not it succeeds. Raw binary
 * access is refused while a transaction is open, while protocol tasks, workflow tasks and reset
 * commands go straight to the provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.Dfi;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.WorkflowProcessor.Uda;

/// <summary>
/// This class implements the UDA functions that rely on a <see cref="IChipControllerProvider"/> instance.
/// </summary>
internal class ConnectionUdaContext : UdaContext, IDisposable
{
    /// <summary>
    /// Sampled once in the constructor, so a logger level changed later has no effect here; false
    /// when no logger could be obtained.
    /// </summary>
    private readonly bool isDebugLoggingEnabled;
    private readonly IChipControllerProvider chipControllerProvider;
    /// <summary>
    /// Used only inside debug log messages.
    /// </summary>
    private readonly string port;
    /// <summary>
    /// The merged command of the open transaction; null until the first get or set is queued after
    /// prepareTransaction, and set back to null when executeTransaction finishes.
    /// </summary>
    private ChipParameterChipCommand transactionChipCommand;
    /// <summary>
    /// Result callbacks of reads queued in the open transaction, keyed by parameter path; because
    /// Dictionary.Add is used, reading the same path twice in one transaction throws
    /// ArgumentException.
    /// </summary>
    private readonly IDictionary<string, Action<object>> resultActions;
    private readonly ILogger logger;
    /// <summary>
    /// Set by PrepareTransaction and cleared only in the finally block of ExecuteTransactionAsync.
    /// </summary>
    private bool inTransaction;
    private bool disposed;

    public ConnectionUdaContext(IChipControllerProvider chipControllerProvider, string port, ILoggerProvider loggerProvider, string actionName)
        : base(actionName, loggerProvider)
    {
        // Only the provider is required; port and loggerProvider may be null, and with no
        // loggerProvider the logger stays null and debug logging stays off.
        this.chipControllerProvider = chipControllerProvider ?? throw new ArgumentNullException(nameof(chipControllerProvider));
        this.port = port;
        this.resultActions = new Dictionary<string, Action<object>>();
        // GetType() gives the runtime type, so a subclass logs under its own type name.
        this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
        this.isDebugLoggingEnabled = this.logger?.IsDebugEnabled ?? false;
    }

    /// <summary>
    /// Arguments are positional and cast directly, so their count and boxed types must match each
    /// case exactly: setPrimInt needs a string in arguments[0] and a boxed int in arguments[1], and
    /// a boxed long there throws InvalidCastException. Scalar getters wrap handleAction in a typed
    /// lambda, while vector and matrix getters pass it as is, because Action&lt;object&gt; converts
    /// to Action&lt;int[]&gt; and the like by contravariance, which does not apply to value types
    /// such as int.
    /// </summary>
    public override async Task ExecuteActionAsync(string methodName, object[] arguments, Action<object> handleAction, string stepName)
    {
        switch (methodName)
        {
            // Only sets the transaction flag; nothing reaches the chip until executeTransaction.
            case "prepareTransaction":
                PrepareTransaction();
                break;
            case "executeTransaction":
                await ExecuteTransactionAsync().ConfigureAwait(false);
                break;
            case "getPrimInt":
                await GetPrimIntAsync((string)arguments[0], (int o) => handleAction(o)).ConfigureAwait(false);
                break;
            case "setPrimInt":
                await SetPrimIntAsync((string)arguments[0], (int)arguments[1]).ConfigureAwait(false);
                break;
            case "getPrimUInt":
                await GetPrimUIntAsync((string)arguments[0], (uint o) => handleAction(o)).ConfigureAwait(false);
                break;
            case "setPrimUInt":
                await SetPrimUIntAsync((string)arguments[0], (uint)arguments[1]).ConfigureAwait(false);
                break;
            case "getPrimVectorInt":
                await GetPrimVectorIntAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setPrimVectorInt":
                await SetPrimVectorIntAsync((string)arguments[0], (int[])arguments[1]).ConfigureAwait(false);
                break;
            case "getPrimMatrixInt":
                await GetPrimMatrixIntAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setPrimMatrixInt":
                await SetPrimMatrixIntAsync((string)arguments[0], (int[][])arguments[1]).ConfigureAwait(false);
                break;
            case "getPrimDouble":
                await GetPrimDoubleAsync((string)arguments[0], (double o) => handleAction(o)).ConfigureAwait(false);
                break;
            case "setPrimDouble":
                await SetPrimDoubleAsync((string)arguments[0], (double)arguments[1]).ConfigureAwait(false);
                break;
            case "getPrimVectorDouble":
                await GetPrimVectorDoubleAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setPrimVectorDouble":
                await SetPrimVectorDoubleAsync((string)arguments[0], (double[])arguments[1]).ConfigureAwait(false);
                break;
            case "getPrimMatrixDouble":
                await GetPrimMatrixDoubleAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setPrimMatrixDouble":
                await SetPrimMatrixDoubleAsync((string)arguments[0], (double[][])arguments[1]).ConfigureAwait(false);
                break;
            // The getConv and setConv cases mirror the getPrim and setPrim cases and differ only
            // in the ValueFormat.Decimal placed on the chip parameter.
            case "getConvInt":
                await GetConvertToIntegerAsync((string)arguments[0], (int o) => handleAction(o)).ConfigureAwait(false);
                break;
            case "setConvInt":
                await SetConvertToIntAsync((string)arguments[0], (int)arguments[1]).ConfigureAwait(false);
                break;
            case "getConvVectorInt":
                await GetConvertToVectorIntAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setConvVectorInt":
                await SetConvertToVectorIntAsync((string)arguments[0], (int[])arguments[1]).ConfigureAwait(false);
                break;
            case "getConvMatrixInt":
                await GetConvertToMatrixIntAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setConvMatrixInt":
                await SetConvertToMatrixIntAsync((string)arguments[0], (int[][])arguments[1]).ConfigureAwait(false);
                break;
            case "getConvDouble":
                await GetConvertToDoubleAsync((string)arguments[0], (double o) => handleAction(o)).ConfigureAwait(false);
                break;
            case "setConvDouble":
                await SetConvertToDoubleAsync((string)arguments[0], (double)arguments[1]).ConfigureAwait(false);
                break;
            case "getConvVectorDouble":
                await GetConvertToVectorDoubleAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setConvVectorDouble":
                await SetConvertToVectorDoubleAsync((string)arguments[0], (double[])arguments[1]).ConfigureAwait(false);
                break;
            case "getConvMatrixDouble":
                await GetConvertToMatrixDoubleAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setConvMatrixDouble":
                await SetConvertToMatrixDoubleAsync((string)arguments[0], (double[][])arguments[1]).ConfigureAwait(false);
                break;
            // Enum strings travel with ValueFormat.Enum on the parameter.
            case "getEnumString":
                await GetEnumStringAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            case "setEnumString":
                await SetEnumStringAsync((string)arguments[0], (string)arguments[1]).ConfigureAwait(false);
                break;
            // The four item cases only build path strings and call handleAction synchronously;
            // they touch neither the chip nor the transaction.
            case "findItem":
                FindItem((string)arguments[0], handleAction);
                break;
            case "findSubItem":
                FindSubItem((string)arguments[0], (string)arguments[1], handleAction);
                break;
            case "chooseItem":
                ChooseItem((bool)arguments[0], (string)arguments[1], (string)arguments[2], handleAction);
                break;
            case "chooseSubItem":
                ChooseSubItem((string)arguments[0], (int)arguments[1], handleAction);
                break;
            case "sleepMilliseconds":
                await SleepMillisecondsAsync((int)arguments[0]).ConfigureAwait(false);
                break;
            // Both raw binary cases throw if a transaction is open.
            case "readRawBinary":
                await ReadRawBinaryAsync((int)arguments[0], (int)arguments[1], handleAction).ConfigureAwait(false);
                break;
            case "writeRawBinary":
                await WriteRawBinaryAsync((int)arguments[0], (byte[])arguments[1]).ConfigureAwait(false);
                break;
            case "deviceIdentify":
                await ExecuteIdentifyChipCommandAsync((string)arguments[0], handleAction).ConfigureAwait(false);
                break;
            // Reset commands go straight to the provider, even inside an open transaction, and
            // give handleAction nothing.
            case "deviceResetBootNVRAM":
                await this.chipControllerProvider.ExecuteChipCommandAsync(new ResetInternalChipCommand { ResetOption = ResetInternalOption.LoadNvram }).ConfigureAwait(false);
                break;
            case "deviceResetBootRAM":
                await this.chipControllerProvider.ExecuteChipCommandAsync(new ResetInternalChipCommand { ResetOption = ResetInternalOption.BootRam }).ConfigureAwait(false);
                break;
            case "deviceResetBootProgrammingMode":
                await this.chipControllerProvider.ExecuteChipCommandAsync(new ResetInternalChipCommand { ResetOption = ResetInternalOption.BootProgrammingMode }).ConfigureAwait(false);
                break;
            case "deviceOpenBackdoor":
                // The provider's returned command is cast back to ResetInternalChipCommand, and
                // the entry stored under result in its Output is what handleAction receives.
                var resetInternalChipCommand = (ResetInternalChipCommand)await this.chipControllerProvider.ExecuteChipCommandAsync(new ResetInternalChipCommand { ResetOption = ResetInternalOption.OpenBackdoor }).ConfigureAwait(false);
                handleAction(resetInternalChipCommand.Output["result"]);
                break;
            case "writeNoc16BitRAM":
                await this.chipControllerProvider.ExecuteChipCommandAsync(new WriteNocChipCommand() { Route = (byte[])arguments[0], Offset = (int)arguments[1], Data = (byte[])arguments[2] }).ConfigureAwait(false);
                break;
            case "writeImageDataFlash":
                // The fifth argument must be a boxed byte; a boxed int in that position fails the
                // unboxing cast.
                await this.chipControllerProvider.ExecuteChipCommandAsync(new WriteImageDataFlashChipCommand() { Data = (byte[])arguments[0], ModuleCount = (int)arguments[1], ModuleSize = (int)arguments[2], FilterErasedBlocks = (bool)arguments[3], FilterByteValue = (byte)arguments[4] }).ConfigureAwait(false);
                break;
            default:
                // All other methods are handled by the base class.
                base.ExecuteAction(methodName, arguments, handleAction, stepName);
                break;
        }
    }

    /// <inheritdoc />
    public override async Task<IDictionary<string, object>> ExecuteProtocolTaskAsync(string name, IReadOnlyDictionary<string, object> parameters, string stepName)
    {
        // Copies every entry of parameters into Input one at a time through its ICollection
        // interface and returns the provider's Output. No transaction check is made, so the
        // command is sent at once even while a transaction is open.
        var command = new HIChipCommand(false, false)
        {
            CommandName = name,
        };
        foreach (var parameter in parameters)
        {
            ((ICollection<KeyValuePair<string, object>>)command.Input).Add(parameter);
        }

        LogDebug(() => string.Format(CultureInfo.InvariantCulture, "ExecuteProtocolCommandAsync - {0} (Port: {1})", name, port));
        return ((HIChipCommand)await this.chipControllerProvider.ExecuteChipCommandAsync(command).ConfigureAwait(false)).Output;
    }

    /// <inheritdoc />
    public override async Task<IDictionary<string, object>> ExecuteWorkflowTaskAsync(string name, IReadOnlyDictionary<string, object> input, string stepName)
    {
        // Copies input into a new Dictionary so the command owns its own map; the returned Output
        // must be a Dictionary<string, object>, or the cast throws InvalidCastException.
        var command = new ActionChipCommand
        {
            Input = input.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
            ActionName = name,
        };
        return (Dictionary<string, object>)((ActionChipCommand)await this.chipControllerProvider.ExecuteChipCommandAsync(command).ConfigureAwait(false)).Output;
    }

    private void PrepareTransaction()
    {
        // A second prepareTransaction before executeTransaction is rejected rather than merged.
        if (this.inTransaction)
        {
            throw new InvalidOperationException("Transaction already in progress. Nested transactions are not supported.");
        }

        this.inTransaction = true;
    }

    /// <summary>
    /// Sends the merged command once and gives each parked read callback the value returned for its
    /// path. For example, prepareTransaction, then getPrimInt(A) and getPrimDouble(B), then
    /// executeTransaction sends one command with parameters A and B, and the two callbacks receive
    /// the values returned under A and B.
    /// </summary>
    private async Task ExecuteTransactionAsync()
    {
        if (!this.inTransaction)
        {
            throw new InvalidOperationException("Not in transaction mode.");
        }

        // The finally block resets all transaction state even when an exception escapes, so the
        // next prepareTransaction starts clean.
        try
        {
            // Reached when executeTransaction directly follows prepareTransaction with no get or
            // set in between; the finally block still ends the transaction.
            if (this.transactionChipCommand == null)
            {
                throw new InvalidOperationException("Attempt to execute an empty transaction");
            }

            var command = (ChipParameterChipCommand)await this.chipControllerProvider.ExecuteChipCommandAsync(this.transactionChipCommand).ConfigureAwait(false);

            // The element count comes from the pending command and the listed paths from the
            // returned one.
            LogDebug(() => string.Format(CultureInfo.InvariantCulture, "ExecuteTransactionAsync of {0} elements.\r\nPath: {1}", this.transactionChipCommand.ChipParameters.Count(), string.Join("\r\nPath: ", command.ChipParameters.Select(cp => cp.Path))));

            // ToDictionary throws ArgumentException if the returned command repeats a path.
            var results = command.ChipParameters.ToDictionary(cp => cp.Path, cp => cp.Value);

            // A write-only transaction has no entries here. A path missing from the results throws
            // midway, after the callbacks already visited in this loop have run.
            foreach (var resultAction in this.resultActions)
            {
                if (!results.TryGetValue(resultAction.Key, out var result))
                {
                    throw new InvalidOperationException();
                }

                resultAction.Value(result);
            }
        }
        finally
        {
            this.inTransaction = false;
            this.transactionChipCommand = null;
            this.resultActions.Clear();
        }
    }

    /// <summary>
    /// Every getter and setter below builds a single-parameter read or write command and lets
    /// ExecuteChipCommandAsync send or queue it. Convert.ToInt32 on a double rounds to the nearest
    /// integer with ties to even, so 2.5 gives 2 and 3.5 gives 4, and values outside the int range
    /// throw OverflowException.
    /// </summary>
    private Task GetPrimIntAsync(string item, Action<int> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction(Convert.ToInt32(result, CultureInfo.InvariantCulture)));
    }

    private Task SetPrimIntAsync(string item, int value)
    {
        var chipCommand = CreateWriteChipCommand(item, value);
        return ExecuteChipCommandAsync(chipCommand);
    }

    private Task GetPrimUIntAsync(string item, Action<uint> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction(Convert.ToUInt32(result, CultureInfo.InvariantCulture)));
    }

    private Task SetPrimUIntAsync(string item, uint value)
    {
        var chipCommand = CreateWriteChipCommand(item, value);
        return ExecuteChipCommandAsync(chipCommand);
    }

    /// <summary>
    /// The raw value must be a double[], and each element is rounded to int, so {1.4, 2.5, 2.6}
    /// becomes {1, 2, 3}.
    /// </summary>
    private Task GetPrimVectorIntAsync(string item, Action<int[]> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item);
        return ExecuteChipCommandAsync(chipCommand, result =>
        {
            var doubles = (double[])result;
            handleAction(doubles.Select(s => Convert.ToInt32(s, CultureInfo.InvariantCulture)).ToArray());
        });
    }

    private Task SetPrimVectorIntAsync(string item, int[] value)
    {
        var chipCommand = CreateWriteChipCommand(item, value);
        return ExecuteChipCommandAsync(chipCommand);
    }

    /// <summary>
    /// The raw value must be a double[][], which ConvertToIntegerMatrix converts row by row.
    /// </summary>
    private Task GetPrimMatrixIntAsync(string item, Action<int[][]> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item);
        return ExecuteChipCommandAsync(chipCommand, result =>
        {
            var doubles = (double[][])result;
            handleAction(ConvertToIntegerMatrix(doubles));
        });
    }

    private Task SetPrimMatrixIntAsync(string item, int[][] value)
    {
        var chipCommand = CreateWriteChipCommand(item, value);
        return ExecuteChipCommandAsync(chipCommand);
    }

    /// <summary>
    /// The direct (double) unboxing requires a boxed double; a boxed int or float throws
    /// InvalidCastException.
    /// </summary>
    private Task GetPrimDoubleAsync(string item, Action<double> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction((double)result));
    }

    private Task SetPrimDoubleAsync(string item, double value)
    {
        var chipCommand = CreateWriteChipCommand(item, value);
        return ExecuteChipCommandAsync(chipCommand);
    }

    private Task GetPrimVectorDoubleAsync(string item, Action<double[]> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction((double[])result));
    }

    private async Task SetPrimVectorDoubleAsync(string item, double[] value)
    {
        var chipCommand = CreateWriteChipCommand(item, value);
        await ExecuteChipCommandAsync(chipCommand).ConfigureAwait(false);
    }

    private Task GetPrimMatrixDoubleAsync(string item, Action<double[][]> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction((double[][])result));
    }

    private async Task SetPrimMatrixDoubleAsync(string item, double[][] value)
    {
        var chipCommand = CreateWriteChipCommand(item, value);
        await ExecuteChipCommandAsync(chipCommand).ConfigureAwait(false);
    }

    /// <summary>
    /// Same as GetPrimIntAsync apart from ValueFormat.Decimal on the read parameter.
    /// </summary>
    private Task GetConvertToIntegerAsync(string item, Action<int> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction(Convert.ToInt32(result, CultureInfo.InvariantCulture)));
    }

    private Task SetConvertToIntAsync(string item, int value)
    {
        var chipCommand = CreateWriteChipCommand(item, value, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand);
    }

    private Task GetConvertToVectorIntAsync(string item, Action<int[]> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand, result =>
        {
            var doubles = (double[])result;
            handleAction(doubles.Select(s => Convert.ToInt32(s, CultureInfo.InvariantCulture)).ToArray());
        });
    }

    private Task SetConvertToVectorIntAsync(string item, int[] value)
    {
        var chipCommand = CreateWriteChipCommand(item, value, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand);
    }

    private Task GetConvertToMatrixIntAsync(string item, Action<int[][]> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand, result =>
        {
            var doubles = (double[][])result;
            handleAction(ConvertToIntegerMatrix(doubles));
        });
    }

    private Task SetConvertToMatrixIntAsync(string item, int[][] value)
    {
        var chipCommand = CreateWriteChipCommand(item, value, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand);
    }

    private Task GetConvertToDoubleAsync(string item, Action<double> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction((double)result));
    }

    private Task SetConvertToDoubleAsync(string item, double value)
    {
        var chipCommand = CreateWriteChipCommand(item, value, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand);
    }

    private Task GetConvertToVectorDoubleAsync(string item, Action<double[]> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction((double[])result));
    }

    private Task SetConvertToVectorDoubleAsync(string item, double[] value)
    {
        var chipCommand = CreateWriteChipCommand(item, value, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand);
    }

    private Task GetConvertToMatrixDoubleAsync(string item, Action<double[][]> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction((double[][])result));
    }

    public Task SetConvertToMatrixDoubleAsync(string item, double[][] value)
    {
        var chipCommand = CreateWriteChipCommand(item, value, ValueFormat.Decimal);
        return ExecuteChipCommandAsync(chipCommand);
    }

    /// <summary>
    /// The value returned for the path must be a string or null for the cast to succeed.
    /// </summary>
    public Task GetEnumStringAsync(string item, Action<string> handleAction)
    {
        var chipCommand = CreateReadChipCommand(item, ValueFormat.Enum);
        return ExecuteChipCommandAsync(chipCommand, result => handleAction((string)result));
    }

    private Task SetEnumStringAsync(string item, string value)
    {
        var chipCommand = CreateWriteChipCommand(item, value, ValueFormat.Enum);
        return ExecuteChipCommandAsync(chipCommand);
    }

    /// <summary>
    /// Waits asynchronously instead of blocking a thread; Task.Delay throws
    /// ArgumentOutOfRangeException for values below -1, and -1 waits indefinitely.
    /// </summary>
    private static Task SleepMillisecondsAsync(int milliseconds) => Task.Delay(milliseconds);

    /// <summary>
    /// This method is meant to support statistics collecting UDA methods that are
    /// not explicitly supporting a transaction.
    /// For example Ranking statistics getter methods where we don't know the names
    /// of code parts that we really want to fetch at any point in time.
    /// In this case a pattern of first finding those code parts names
    /// then reading them one by one can be used.
    /// In this method a reference name is returned to the code part
    /// that you really want to get. The corresponding UDA methods can then be called.
    /// Example:
    /// t0 = findItem(RINGING.INTERNAL_RESULT)
    /// t1 = findItem(RINGING.STATS.NUM_FINISHED)
    /// t2 = get(t0)
    /// t3 = eval(bitwise_and(t2,t1))
    /// t4 = get(t1)
    /// t5 = eval((t3=t1))
    /// </summary>
    /// <param name="path">
    /// A path to a possibly non-static variable (parameter)
    /// whose name is possibly different between different HI Dll build
    /// For example:
    /// RINGING.STATS.INTERNAL_RESULT
    /// </param>
    /// <param name="handleAction">Is called with the passed path.</param>
    private static void FindItem(string path, Action<string> handleAction) => handleAction(path);

    /// <summary>
    /// find the address of the variable (parameter) or Data entry
    /// which is result of xpath traversal through subPath.
    /// the result is passed on to handleAction
    /// so it can be used as a path in a later HI function call.
    /// for example feedforward 4k EqRefAllTransition
    /// </summary>
    /// <param name="refString">
    /// a path to a non-atomic (possibly hierarchical) variable object
    /// for example structure or list
    /// for example: feedforward
    /// this variable is the result of a previous FindItem command
    /// it must be hierarchical because because:
    /// it does not make sense to write a subindex to an atomic variable
    /// and Data entries do not have any direct subitems
    /// (they can consist of subitems like bits or nibbles forming a record)
    /// </param>
    /// <param name="subPath">
    /// a xpath snippet relative to the object identified by refString
    /// for example eq4k/EqRefAllTransition
    /// where: eq4k is a parameters of the structure feedforward
    /// </param>
    /// <param name="handleAction">
    /// is called with the result of appending subPath to refString
    /// in the example it returns:
    /// feedforward.eq4k/EqRefAllTransition
    /// which then can be used as input to a UDA method call like
    /// findItem
    /// set
    /// chooseItem
    /// chooseSubItems
    /// </param>
    public static void FindSubItem(string refString, string subPath, Action<object> handleAction)
    {
        handleAction(refString + "." + subPath);
    }

    /// <summary>
    /// just forward a or b (which will most likely be item references) to simplify expressions
    /// don't use eval for this simple purpose because it looses the information of actual type.
    /// </summary>
    /// <param name="condition"> condition. If true item a is chosen </param>
    /// <param name="a"> returned if condition true </param>
    /// <param name="b"> returned if condition false </param>
    /// <param name="handleAction"> called with a or b </param>
    public static void ChooseItem(bool condition, string a, string b, Action<string> handleAction) => handleAction(condition ? a : b);

    /// <summary>
    /// Appends the index as a dotted suffix, so refString list with subIndex 3 yields list.3; like
    /// FindItem, nothing is sent.
    /// </summary>
    private static void ChooseSubItem(string refString, int subIndex, Action<string> handleAction)
    {
        handleAction(refString + "." + subIndex.ToString());
    }

    /// <summary>
    /// Works outside the transaction mechanism, so it is refused while a transaction is open; the
    /// handler receives RawData from the same command instance given to the provider, not from a
    /// returned one.
    /// </summary>
    private async Task ReadRawBinaryAsync(int offset, int length, Action<byte[]> handleAction)
    {
        if (this.inTransaction)
        {
            throw new InvalidOperationException("readRawBinary is not allowed inside a transaction");
        }

        var readCommand = new ReadRawBinaryChipCommand
        {
            Offset = offset,
            Length = length,
        };
        LogDebug(() => string.Format(CultureInfo.InvariantCulture, "ExecuteChipCommandAsync - {0} (Port: {1})", readCommand.GetType().Name, this.port));
        await this.chipControllerProvider.ExecuteChipCommandAsync(readCommand).ConfigureAwait(false);

        handleAction(readCommand.RawData);
    }

    /// <summary>
    /// Returns the provider's task directly, so a send failure surfaces when the caller awaits it;
    /// the transaction check throws before any command is built.
    /// </summary>
    private Task WriteRawBinaryAsync(int offset, byte[] value)
    {
        if (this.inTransaction)
        {
            throw new InvalidOperationException("writeRawBinary is not allowed inside a transaction");
        }

        var writeCommand = new WriteRawBinaryChipCommand
        {
            Offset = offset,
            RawData = value,
        };
        LogDebug(() => string.Format(CultureInfo.InvariantCulture, "ExecuteChipCommandAsync - {0} (Port: {1})", writeCommand.GetType().Name, this.port));
        return this.chipControllerProvider.ExecuteChipCommandAsync(writeCommand);
    }

    /// <summary>
    /// Repeats the identify command until its parameters contain key, matched case-insensitively by
    /// upper-casing both sides, for at most MaxRetries attempts. The found value is passed on as a
    /// one-element byte array, and Convert.ToByte throws OverflowException for values outside 0 to
    /// 255.
    /// </summary>
    private async Task ExecuteIdentifyChipCommandAsync(string key, Action<object> handleAction)
    {
        const int MaxRetries = 10;

        int retries = 0;

        Dictionary<string, int> parameters;

        do
        {
            var identifyChipCommand = (IdentifyChipCommand)await this.chipControllerProvider.ExecuteChipCommandAsync(new IdentifyChipCommand()).ConfigureAwait(false);

            // Keys are upper-cased with the invariant culture, and ToDictionary throws if two keys
            // differ only in case.
            parameters = identifyChipCommand.Parameters.ToDictionary(p => p.Key.ToUpperInvariant(), p => p.Value);

            if (parameters.TryGetValue(key.ToUpperInvariant(), out var value))
            {
                handleAction(new byte[] { Convert.ToByte(value) });
                break;
            }

            retries++;
        }
        while (retries < MaxRetries);

        // A success breaks out with retries equal to the number of failed attempts. Finding the
        // key on the third attempt leaves retries at 2 and logs a warning, while failing all ten
        // attempts leaves it at 10 and throws, listing only the keys of the last attempt.
        if (retries >= MaxRetries)
        {
            string availableKeysOrValues = parameters.Any() ? string.Join(", ", parameters.Select(p => "key: " + p.Key + " value: " + p.Value)) : "empty";
            throw new WorkflowRuntimeException($"{nameof(IdentifyChipCommand)} did not return the requested key: {key}. Available keys: '{availableKeysOrValues}'.");
        }
        else if (retries > 0)
        {
            logger?.Warn($"Used {retries} retries before identify returned parameter: {key}.");
        }
    }

    /// <summary>
    /// Exactly one chip parameter is expected, and Single throws otherwise; the commands from
    /// CreateReadChipCommand and CreateWriteChipCommand meet this. Outside a transaction the
    /// command is sent and the callback gets the returned value at once; inside one nothing is sent
    /// and the callback waits for ExecuteTransactionAsync.
    /// </summary>
    private async Task ExecuteChipCommandAsync(ChipCommand command, Action<object> resultDelegate = null)
    {
        var chipCommand = (ChipParameterChipCommand)command;
        var path = chipCommand.ChipParameters.Single().Path;
        if (this.inTransaction)
        {
            if (this.transactionChipCommand == null)
            {
                // Most transactions are started by prepareTransaction effect methds
                // where all chip parameters are aggregated.
                // However it is also allowed to start transactions with
                // set/setConv* methods.
                this.transactionChipCommand = new ChipParameterChipCommand
                {
                    Slot = chipCommand.Slot,
                    Destination = chipCommand.Destination,
                    Action = chipCommand.Action,
                    ChipParameters = chipCommand.ChipParameters.Select(DeepCopyChipParameter),
                    Persistence = chipCommand.Persistence,
                };
            }
            else
            {
                // Later commands must match the first in Action, Destination and Persistence. The
                // builders differ only in Action, so a get after a set in the same transaction, or
                // the reverse, is rejected here.
                if (this.transactionChipCommand.Action != chipCommand.Action)
                {
                    throw new InvalidOperationException("Mixing read and write are not allowed");
                }

                if (this.transactionChipCommand.Destination != chipCommand.Destination)
                {
                    throw new InvalidOperationException("All actions in the transaction must have the same destination (RAM/NVRAM)");
                }

                if (this.transactionChipCommand.Persistence != chipCommand.Persistence)
                {
                    throw new InvalidOperationException("Persistence mismatch");
                }

                // Deep copies are queued so that an array the caller changes after a set cannot
                // alter what the transaction later writes.
                this.transactionChipCommand.ChipParameters = this.transactionChipCommand.ChipParameters.Concat(chipCommand.ChipParameters.Select(DeepCopyChipParameter)).ToArray();
            }

            if (resultDelegate != null)
            {
                // Only reads register here; setters pass no delegate and leave this map untouched.
                this.resultActions.Add(path, resultDelegate);
            }
        }
        else
        {
            // In this immediate path the returned command's single parameter carries the value
            // handed to the callback.
            LogDebug(() => string.Format(CultureInfo.InvariantCulture, "ExecuteChipCommandAsync - {0} (Port: {1})", path, this.port));
            var chipCommandResult = (ChipParameterChipCommand)await this.chipControllerProvider.ExecuteChipCommandAsync(command).ConfigureAwait(false);
            resultDelegate?.Invoke(chipCommandResult.ChipParameters.Single().Value);
        }
    }

    /// <summary>
    /// Copies each field of the parameter as it is except Value, which DeepCopyValue duplicates.
    /// </summary>
    private static ChipParameter DeepCopyChipParameter(ChipParameter chipParameter) => new ChipParameter
    {
        Path = chipParameter.Path,
        ParameterType = chipParameter.ParameterType,
        Value = DeepCopyValue(chipParameter.Value),
        Format = chipParameter.Format,
    };

    /// <summary>
    /// Scalars, strings and DateTime come back as they are; arrays are copied, jagged arrays row by
    /// row, and key/value arrays recursively through their values. Any other type throws
    /// ArgumentException, so a set with such a value fails when queued in a transaction, while
    /// outside one no copy is made and the value is sent as given.
    /// </summary>
    private static object DeepCopyValue(object value) => value switch
    {
        bool b => b,
        string s => s,
        int i => i,
        uint ui => ui,
        double d => d,
        DateTime dt => dt,
        Version v => v.Clone(),
        string[] strArr => strArr.ToArray(),
        int[] intArr => intArr.ToArray(),
        double[] doubleArr => doubleArr.ToArray(),
        int[][] intMatrix => intMatrix.Select(row => row.ToArray()).ToArray(),
        double[][] doubleMatrix => doubleMatrix.Select(row => row.ToArray()).ToArray(),
        KeyValuePair<string, object>[] keyValuePairArray => keyValuePairArray.Select(innerKeyValuePair => new KeyValuePair<string, object>(innerKeyValuePair.Key, DeepCopyValue(innerKeyValuePair.Value))).ToArray(),
        null => null,
        _ => throw new ArgumentException($"Value type '{value.GetType()}' is not supported"),
    };

    /// <summary>
    /// A read request leaves Value unset and carries the default program slot, an undefined
    /// destination and MemoryAction.Read; Persistence keeps its default.
    /// </summary>
    private static ChipCommand CreateReadChipCommand(string path, ValueFormat format = ValueFormat.Undefined)
    {
        var chipParameter = new ChipParameter
        {
            Path = path,
            ParameterType = "Content",
            Format = format,
        };

        var chipParameterChipCommand = new ChipParameterChipCommand
        {
            Slot = ProgramSlot.Default.ToChipProgramSlot(),
            Destination = MemoryDestination.Undefined,
            Action = MemoryAction.Read,
            ChipParameters = new[] { chipParameter },
        };

        return chipParameterChipCommand;
    }

    /// <summary>
    /// Same as the read builder but with Value set and MemoryAction.Write, which is what lets
    /// ExecuteChipCommandAsync tell reads from writes.
    /// </summary>
    private static ChipCommand CreateWriteChipCommand(string path, object value, ValueFormat format = ValueFormat.Undefined)
    {
        var chipParameter = new ChipParameter
        {
            Path = path,
            ParameterType = "Content",
            Value = value,
            Format = format,
        };

        var chipParameterChipCommand = new ChipParameterChipCommand
        {
            Slot = ProgramSlot.Default.ToChipProgramSlot(),
            Destination = MemoryDestination.Undefined,
            Action = MemoryAction.Write,
            ChipParameters = new[] { chipParameter },
        };

        return chipParameterChipCommand;
    }

    /// <summary>
    /// Keeps the jagged shape and converts each row separately with the same ties-to-even rounding;
    /// an empty outer array gives an empty result, and a null row makes Select throw
    /// ArgumentNullException.
    /// </summary>
    private static int[][] ConvertToIntegerMatrix(double[][] data)
    {
        var intData = new int[data.Length][];
        for (int i = 0; i < data.Length; i++)
        {
            intData[i] = data[i].Select(s => Convert.ToInt32(s, CultureInfo.InvariantCulture)).ToArray();
        }

        return intData;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Only records the disposed flag; a repeated call returns at the guard in Dispose(bool).
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <inheritdoc />
    public void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;
    }

    /// <summary>
    /// Logs a debug message via the <see cref="ILogger"/> if debug logging is enabled.
    /// </summary>
    /// <param name="messageFunc">The message to log.</param>
    private void LogDebug(Func<string> messageFunc)
    {
        // The delegate reaches the logger only when debug logging was enabled at construction, so
        // the message text, including the LINQ in the transaction log, is otherwise never built.
        if (this.isDebugLoggingEnabled)
        {
            this.logger?.Debug(messageFunc);
        }
    }
}
