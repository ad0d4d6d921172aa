/*
 * Provides the abstract base for device programming protocols. Subclasses supply initialization,
 * identification, service discovery, physical-memory read/write and operation execution. The base
 * adds wrappers that read and write logical variables, plus a helper that runs HI commands and
 * turns the first failed operation into a NinjagoException. The variable wrappers map variables to
 * a PhysicalMemoryCollection and delegate to the abstract overloads; the read path then copies the
 * results back. HI commands reach the device either as operations built by CustomCommandFactory
 * (for Aurora protocols, or when no event factory is given) or through ExecuteWithRetry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Logging;
using Syrora.MpHal.Ninjago.Protocol;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Logical;

public abstract class ProgrammingProtocol : IDisposable
{
	public virtual IBufferManager BufferManager { get; protected set; }

	public abstract Task InitializeAsync();
	public abstract Task InitializeCommunicationParametersAsync();

	/// <summary>
	/// Default no-op; protocols without a close step inherit an already completed task.
	/// </summary>
	public virtual Task CloseAsync()
	{
		return Task.CompletedTask;
	}

	/// <summary>
	/// Default no-op, so a keep-alive period is ignored unless a subclass overrides this.
	/// </summary>
	public virtual Task SetKeepAlivePeriod(TimeSpan keepAlivePeriod)
	{
		return Task.CompletedTask;
	}

	public abstract Task<T> ExecuteAsync<T>(IOperation operation);

	protected abstract Task<IOperation[]> ExecuteWithRetry(IHICommandEventFactory commandEventFactory,
		CancellationToken cancellationToken, Func<int> getNextTransactionId, params IHICommand[] commands);

	public abstract Task<IOperation[]> ExecuteAsync(CancellationToken cancellationToken,
		Func<int> getNextTransactionId, params IOperation[] operations);

	public abstract Task<IOperation[]> ExecuteAsync(CancellationToken cancellationToken,
		params IOperation[] operations);

	public abstract ProgrammingProtocolVersions Version { get; }
	public abstract Task<Dictionary<string, int>> IdentifyAsync();
	public abstract bool IsExtendedIdentificationAvailable(Dictionary<string, int> identification);
	public abstract Task<ICollection<ServiceInfo>> ServiceDiscoveryAsync();

    public abstract Task ReadAsync(PhysicalMemoryCollection physicalMemory,
        IHICommandEventFactory commandEventFactory,
        Func<int> getNextTransactionId = null);

    public abstract Task ReadAsync(PhysicalMemoryCollection physicalMemory,
        IHICommandEventFactory commandEventFactory,
        IEnumerable<EndUserSettings> endUserSettings = null, Func<int> getNextTransactionId = null);

	/// <summary>
	/// Variables are mapped to physical memory without their values, filled by the abstract read,
	/// and only then copied back, so the copy must stay after the await.
	/// </summary>
	public async Task ReadAsync(IVariable[] variables,
		IHICommandEventFactory commandEventFactory, IEnumerable<EndUserSettings> endUserSettings = null,
		Func<int> getNextTransactionId = null)
	{
		var physicalMemory = variables.TransferLogicalToPhysical(false, false);
		await ReadAsync(physicalMemory, commandEventFactory, endUserSettings, getNextTransactionId)
			.ConfigureAwait(false);
		variables.TransferPhysicalToLogical(physicalMemory);
	}

	public abstract Task WriteAsync(PhysicalMemoryCollection physicalMemory,
	   IHICommandEventFactory commandEventFactory,
	   CancellationToken cancellationToken, Func<int> getNextTransactionId = null);

	public abstract Task WriteAsync(PhysicalMemoryCollection physicalMemory,
        IHICommandEventFactory commandEventFactory,
        CancellationToken cancellationToken,
        IEnumerable<EndUserSettings> endUserSettings = null, Func<int> getNextTransactionId = null);

    public Task WriteAsync(IVariable[] variables, CancellationToken cancellationToken,
        IHICommandEventFactory commandEventFactory,
        IEnumerable<EndUserSettings> endUserSettings = null, Func<int> getNextTransactionId = null)
    {
        // Writes from logical variables transfer their values, unlike the read path, which passes
        // false.
        var physicalMemory = variables.TransferLogicalToPhysical(transferValues: true);
        // Not async: an exception thrown while mapping the variables reaches the caller directly
        // instead of through the returned task.
        return WriteAsync(physicalMemory, commandEventFactory, cancellationToken, endUserSettings, getNextTransactionId);
    }

    /// <summary>
    /// Runs the commands without cancellation and returns normally only when no operation reports
    /// failure; otherwise it throws a NinjagoException built from the failure.
    /// </summary>
    public async Task ExecuteHiCommandsAsync(IHICommandEventFactory hiCommandEventFactory, Func<int> getNextTransactionId, params IHICommand[] commands)
    {
        // The logger is null when no LoggerProvider instance exists; it is passed along to the
        // logging calls as is.
        var logger = LoggerProvider.Instance?.GetLogger(this.GetType().FullName);
        var error = await TryExecuteHiCommandsAndReturnFirstErrorAsync(hiCommandEventFactory, commands, CancellationToken.None, logger, getNextTransactionId)
            .ConfigureAwait(false);
        if (error != null)
        {
            // For status code 133, the "session.open_transaction_pipeline" command is sent next;
            // whether or not it succeeds, the method still throws.
            if (error.Result.OperationStatusCode == 133)
            {
                var cmd = hiCommandEventFactory.CreateCommand("session.open_transaction_pipeline");
                var error2 = await TryExecuteHiCommandsAndReturnFirstErrorAsync(hiCommandEventFactory, new[] {cmd},
                        CancellationToken.None, logger, getNextTransactionId)
                    .ConfigureAwait(false);
                if (error2 == null)
                {
                    // The follow-up command succeeded, so a generic retryable client error is
                    // thrown in place of the original failure.
                    throw new NinjagoException(ErrorId.UtlClientError, true, "Application error");
                }

                // The follow-up command failed, so its own error id, retry flag and message are
                // reported instead of the original ones.
                throw new NinjagoException(error2.Result.ErrorId, error2.Result.Retry, error2.Result.Message);
            }

            if (error.Result != null)
            {
                // Any other failure is rethrown with the failing operation's error id, retry flag
                // and message.
                throw new NinjagoException(error.Result.ErrorId, error.Result.Retry,
                    error.Result.Message);
            }
        }
    }

    // If the commands are sent in a single package they must only execute until first non-success
    // else things will get out of sync. That is because if the first command fail, a subsequent command may succeed
    // and ExecuteWithRetry maps all commands to operations.
    private async Task<IOperation> TryExecuteHiCommandsAndReturnFirstErrorAsync(
        IHICommandEventFactory hiCommandEventFactory,
        IHICommand[] commands,
        CancellationToken cancellationToken, 
        ILogger logger, Func<int> getNextTransactionId)
    {
        IOperation[] res;
        // Aurora protocols always take the operation path, even when an event factory is supplied,
        // and log the start and end of the batch.
        if (this is AuroraProgrammingProtocol)
            {
                // OfType keeps only IInternalHICommand instances, so other command types are not
                // executed on this path.
                var operations = commands.OfType<IInternalHICommand>()
                    .Select(CustomCommandFactory.Create<IOperation>).ToArray();
                OperationsLogger.LogOperationsStart(logger, null, operations);
				res = await ExecuteAsync(cancellationToken, getNextTransactionId, operations).ConfigureAwait(false);
                OperationsLogger.LogOperationsEnd(logger, null,null, operations);
            }
            else if(hiCommandEventFactory != null)
            {
                // With an event factory on a non-Aurora protocol, the commands go to the
                // subclass's ExecuteWithRetry, which returns one operation per command.
                res = await ExecuteWithRetry(hiCommandEventFactory, cancellationToken, getNextTransactionId,
                        commands)
                    .ConfigureAwait(false);
            }
            else
            {
                // Same conversion as the Aurora branch, but without start and end logging.
                var operations = commands.OfType<IInternalHICommand>()
						.Select(CustomCommandFactory.Create<IOperation>).ToArray();
               res = await ExecuteAsync(cancellationToken, getNextTransactionId,  operations).ConfigureAwait(false);
            }

            // Returns the first operation whose Result is not a success, or null when all succeed
            // or no operations came back.
            return res.FirstOrDefault(o => !o.Result.Success);
    }

    /// <summary>
    /// Standard dispose pattern: subclasses release resources in Dispose(bool), and finalization is
    /// then suppressed.
    /// </summary>
    public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected abstract void Dispose(bool disposing);

	/// <summary>
	/// The default accessors discard handlers, so subscribers get no events unless a subclass
	/// overrides the event.
	/// </summary>
	public virtual event EventHandler<EventDataReceivedEventArgs> EventDataReceived
	{
		add { }
		remove { }
	}
}
