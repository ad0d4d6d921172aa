/*
 * Keeps one service state object per (session, port) pair and forwards each public call to it,
 * replacing the stored state with whatever activation or deactivation returns. The first lookup of
 * a pair creates an UninitializedState and a new callbacks object, so even IsActivated or
 * GetServiceCatalog on an unseen pair adds entries. Activation and deactivation of one pair run
 * one at a time under a per-pair SemaphoreSlim; the other calls take no lock. Events raised by the
 * states are passed on to this manager's own subscribers, and a medium-reassigned callback
 * deactivates every pair that reports itself activated.
 */
namespace Syrora.MpHal.MfDServiceManager;

using System.Collections.Concurrent;
using ChipService;
using ChipService.ChipCommands;
using HardwareAbstractionInterfaces;
using LoggingInterface;
using MfdServiceState;
using Processor;
using ServiceDeclarations;

public sealed class MfDServiceManager : IMfDServiceManager, IDisposable
{
  private readonly IUtlServiceContractProvider utlServiceContractProvider;
  private readonly IOperationResultProcessor operationResultProcessor;
  private readonly IRemoteNegotiatedVersionProvider versionProvider;
  /// <summary>
  /// Per-pair callbacks object, created in GetState together with the first state and kept for the
  /// pair's lifetime; ActivateAsync and DeactivateAsync attach and detach the medium-reassigned
  /// handler on it.
  /// </summary>
  private readonly ConcurrentDictionary<(string sessionId, string port), MfdEventChipCallbacks> mfDEventChipCallbacks = new();
  /// <summary>
  /// Current state of each pair; entries are added by GetState and replaced by UpdateState after
  /// each transition.
  /// </summary>
  private readonly ConcurrentDictionary<(string sessionId, string port), MfdServiceState.MfdServiceState> mfDServiceState = new();
  /// <summary>
  /// Locks exist only for pairs that ActivateAsync has seen; DeactivateAsync uses their absence to
  /// skip pairs that were never activated.
  /// </summary>
  private readonly ConcurrentDictionary<(string sessionId, string port), SemaphoreSlim> stateChangeLocks = new();
  private readonly ILogger logger;
  private readonly IChipService chipService;

  internal MfDServiceManager(
    ILogger<MfDServiceManager> logger,
    IChipService chipService,
    IUtlServiceContractProvider utlServiceContractProvider,
    IOperationResultProcessor operationResultProcessor,
    IRemoteNegotiatedVersionProvider versionProvider)
  {
    this.logger = logger;
    this.chipService = chipService;
    this.utlServiceContractProvider = utlServiceContractProvider;
    this.operationResultProcessor = operationResultProcessor;
    this.versionProvider = versionProvider;
  }

  public event EventHandler<ActivationStateChangedEventArgs>? ActivationStateChanged;

  public event EventHandler<EventReceivedEventArgs>? MfDEventReceived;

  public event EventHandler<CommunicationErrorEventArgs>? CommunicationError;

  public async Task ActivateAsync(string sessionId, string port)
  {
    using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IMfDServiceManager)}.{nameof(this.ActivateAsync)}", (sessionId, port)));

    this.ValidateSessionAndPort(sessionId, port);
    // A count of 1 lets one caller at a time change this pair's state; a new semaphore is built on
    // every call, but GetOrAdd keeps the existing one if present.
    var stateChangeLock = this.stateChangeLocks.GetOrAdd((sessionId, port), new SemaphoreSlim(1));
    await stateChangeLock.WaitAsync().ConfigureAwait(false);
    try
    {
      var state = this.GetState(sessionId, port);
      state.ActivationStateChanged += this.OnActivationStateChanged;
      // Checked before the transition because ActivateAsync returns a different object; the error
      // and event handlers are attached only when starting from UninitializedState, so they are
      // not added again on a repeated activation.
      var shouldSubscribe = state is UninitializedState;
      // The handlers go on the returned state, which is the one stored below.
      var updatedState = await state.ActivateAsync()
        .ConfigureAwait(false);
      if (shouldSubscribe)
      {
        updatedState.CommunicationError += this.OnCommunicationError;
        updatedState.MfDEventReceived += this.OnMfDEventReceived;
      }

      // The callbacks exist for any pair that has been through GetState, so the null check only
      // guards a missing entry.
      this.mfDEventChipCallbacks.TryGetValue((sessionId, port), out var eventChipCallbacks);
      if (eventChipCallbacks is not null)
      {
        eventChipCallbacks.MediumReassignedEvent += this.OnMediumReassigned;
      }

      this.UpdateState(sessionId, port, updatedState);
    }
    finally
    {
      stateChangeLock.Release();
    }
  }

  public async Task DeactivateAsync(string sessionId, string port)
  {
    using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IMfDServiceManager)}.{nameof(this.DeactivateAsync)}", (sessionId, port)));

    this.ValidateSessionAndPort(sessionId, port);

    // A pair that ActivateAsync never touched has no lock, and the call then does nothing.
    if (this.stateChangeLocks.TryGetValue((sessionId, port), out var stateChangeLock))
    {
      await stateChangeLock.WaitAsync().ConfigureAwait(false);
      try
      {
        var state = this.GetState(sessionId, port);
        // The error and event handlers are removed only from an activated state, matching the
        // states they were attached to.
        if (state is ActivatedState)
        {
          state.ActivationStateChanged += this.OnActivationStateChanged;
          state.CommunicationError -= this.OnCommunicationError;
          state.MfDEventReceived -= this.OnMfDEventReceived;
        }

        var updatedState = state.Deactivate();
        state.ActivationStateChanged -= this.OnActivationStateChanged;
        this.mfDEventChipCallbacks.TryGetValue((sessionId, port), out var eventChipCallbacks);
        if (eventChipCallbacks is not null)
        {
          eventChipCallbacks.MediumReassignedEvent -= this.OnMediumReassigned;
        }

        this.UpdateState(sessionId, port, updatedState);
      }
      finally
      {
        stateChangeLock.Release();
      }
    }
  }

  public bool IsActivated(string sessionId, string port)
  {
    using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IMfDServiceManager)}.{nameof(this.IsActivated)}", (sessionId, port)));

    this.ValidateSessionAndPort(sessionId, port);
    return this.GetState(sessionId, port).IsActivated();
  }

  public IMfDServiceOperationPackageBuilder CreateServiceOperationPackageBuilder(string sessionId, string port)
  {
    using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IMfDServiceManager)}.{nameof(this.CreateServiceOperationPackageBuilder)}", (sessionId, port)));

    this.ValidateSessionAndPort(sessionId, port);
    return this.GetState(sessionId, port).CreateServiceOperationPackageBuilder();
  }

  public Task ExecuteAsync(string sessionId, string port, IMfDServiceOperationPackage operationPackage)
  {
    using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IMfDServiceManager)}.{nameof(this.ExecuteAsync)}", (sessionId, port)));

    this.ValidateSessionAndPort(sessionId, port);
    return this.GetState(sessionId, port).ExecuteAsync(operationPackage);
  }

  public IMfDServiceCatalog GetServiceCatalog(string sessionId, string port)
  {
    using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IMfDServiceManager)}.{nameof(this.GetServiceCatalog)}", (sessionId, port)));

    this.ValidateSessionAndPort(sessionId, port);
    return this.GetState(sessionId, port).ServiceCatalog;
  }

  /// <summary>
  /// Null, empty and whitespace-only values are all rejected with ArgumentNullException naming the
  /// parameter.
  /// </summary>
  private void ValidateSessionAndPort(string sessionId, string port)
  {
    if (string.IsNullOrWhiteSpace(sessionId))
    {
      throw new ArgumentNullException(nameof(sessionId));
    }

    if (string.IsNullOrWhiteSpace(port))
    {
      throw new ArgumentNullException(nameof(port));
    }
  }

  /// <summary>
  /// On a miss, a new callbacks object and UninitializedState are created with the shared services
  /// and stored, so later calls for the pair get the same objects.
  /// </summary>
  private MfdServiceState.MfdServiceState GetState(string sessionId, string port)
  {
    if (this.mfDServiceState.ContainsKey((sessionId, port)))
    {
      return this.mfDServiceState[(sessionId, port)];
    }

    var mfdEventChipCallback = new MfdEventChipCallbacks(sessionId, port);
    this.mfDEventChipCallbacks.TryAdd((sessionId, port), mfdEventChipCallback);
    var state = new UninitializedState(
      mfdEventChipCallback,
      this.chipService,
      this.utlServiceContractProvider,
      this.operationResultProcessor,
      this.versionProvider,
      this.logger,
      sessionId,
      port);
    this.mfDServiceState.TryAdd((sessionId, port), state);
    return state;
  }

  private void UpdateState(string sessionId, string port, MfdServiceState.MfdServiceState state)
  {
    // Overwrites unconditionally; the value factory ignores the old state.
    this.mfDServiceState.AddOrUpdate((sessionId, port), state, (_, __) => state);
  }

  private Task OnMediumReassigned(object? sender, MfDConnectionStateEventArgs e)
  {
    return this.MediumReassigned(e);
  }

  /// <summary>
  /// Walks the live dictionary; each activated pair is deactivated through DeactivateAsync, which
  /// waits on that pair's lock.
  /// </summary>
  private async Task MediumReassigned(MfDConnectionStateEventArgs e)
  {
    foreach (var state in this.mfDServiceState)
    {
      if (this.IsActivated(state.Key.sessionId, state.Key.port))
      {
        await this.DeactivateAsync(state.Key.sessionId, state.Key.port).ConfigureAwait(false);
      }
    }
  }

  public Task SubscribeEventAsync(string sessionId, string port, params IMfDEventDeclaration[] eventDeclarations)
  {
    // The cast requires the state's builder to be the concrete MfDServiceOperationPackageBuilder;
    // any other implementation throws InvalidCastException here.
    var builder = (MfDServiceOperationPackageBuilder)this.CreateServiceOperationPackageBuilder(sessionId, port);
    return this.ExecuteAsync(sessionId, port, builder.AddSubscribeEventOperations(eventDeclarations).Build());
  }

  public Task UnsubscribeEventAsync(string sessionId, string port, params IMfDEventDeclaration[] eventDeclarations)
  {
    var builder = (MfDServiceOperationPackageBuilder)this.CreateServiceOperationPackageBuilder(sessionId, port);
    return this.ExecuteAsync(sessionId, port, builder.AddUnsubscribeEventOperations(eventDeclarations).Build());
  }

  public Task SubscribeEventAsync(string sessionId, string port, params string[] eventNames)
  {
    var catalog = this.GetServiceCatalog(sessionId, port);
    // Every name is resolved through the catalog before anything runs, so one unknown or malformed
    // path throws and nothing is executed.
    return this.SubscribeEventAsync(sessionId, port, eventNames.Select(catalog.FindEventWithPath).ToArray());
  }

  public Task UnsubscribeEventAsync(string sessionId, string port, params string[] eventNames)
  {
    var catalog = this.GetServiceCatalog(sessionId, port);
    return this.UnsubscribeEventAsync(sessionId, port, eventNames.Select(catalog.FindEventWithPath).ToArray());
  }

  /// <inheritdoc/>
  public void Dispose()
  {
    // Only the semaphores are disposed; they stay in the dictionary.
    foreach (var stateChangeLock in this.stateChangeLocks.Values)
    {
      stateChangeLock.Dispose();
    }
  }

  private void OnActivationStateChanged(object? sender, ActivationStateChangedEventArgs e)
  {
    this.RaiseEventToClient(() => this.ActivationStateChanged?.Invoke(sender, e), nameof(this.ActivationStateChanged));
  }

  private void OnMfDEventReceived(object? sender, EventReceivedEventArgs e)
  {
    this.RaiseEventToClient(() => this.MfDEventReceived?.Invoke(sender, e), nameof(this.MfDEventReceived));
  }

  private void OnCommunicationError(object? sender, CommunicationErrorEventArgs e)
  {
    this.RaiseEventToClient(() => this.CommunicationError?.Invoke(sender, e), nameof(this.CommunicationError));
  }

  /// <summary>
  /// Exceptions thrown by client handlers are logged and swallowed so they do not travel back into
  /// the state object that raised the event.
  /// </summary>
  private void RaiseEventToClient(Action action, string eventName)
  {
    try
    {
      action.Invoke();
    }
    catch (Exception ex)
    {
      this.logger?.Error($"An error occurred on client's side when triggering {eventName} event.", ex);
    }
  }
}
