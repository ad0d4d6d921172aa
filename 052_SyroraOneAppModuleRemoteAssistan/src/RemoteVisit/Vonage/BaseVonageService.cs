/*
 * Base for a session wrapper that keeps credentials, permissions, the subscriber list and change
 * notifications, leaving the platform work to derived classes through abstract hooks.
 * TryStartSessionAsync checks that all three credentials are non-blank and takes a single-slot
 * semaphore. It then tears down any current session and creates, subscribes to and connects a new
 * one on the ReactiveUI main-thread scheduler. EndSession runs the same teardown under the same
 * semaphore, so a start and an end never run at once.
 */
#nullable enable
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public abstract class BaseVonageService<TSession, TSubscriber, TPublisher> : IVonageService
    where TSession : class, IDisposable
    where TSubscriber : IDisposable
    where TPublisher : class
{
    protected Syrora.OneApp.Lib.Diagnostics.Contracts.IAppLogger? Logger;
    /// <summary>
    /// Held for the whole of each start or end, including the awaited main-thread work.
    /// </summary>
    private readonly SemaphoreSlim _sessionSemaphore = new(1, 1);

    protected readonly Subject<Unit> PublisherUpdateSubject = new();

    protected readonly Subject<Unit> SubscriberUpdateSubject = new();

    /// <summary>
    /// Backing list for Subscribers; the read-only wrapper is a live view, so changes here show up
    /// there.
    /// </summary>
    protected readonly Collection<TSubscriber> SubscribersInternal = [];

    protected readonly ConcurrentDictionary<string, IDisposable> SubscriberSubscriptions = new();

    /// <summary>
    /// Starts at false and gives its current value to each new subscriber of IsReconnecting.
    /// </summary>
    protected readonly ISubject<bool> IsReconnectingSubject = new BehaviorSubject<bool>(false);
    /// <summary>
    /// Not readonly because a disposed CompositeDisposable disposes anything added later, so
    /// teardown swaps in a fresh instance.
    /// </summary>
    protected CompositeDisposable PublisherSubscriptions = new();
    protected CompositeDisposable SessionSubscriptions = new();

    protected BaseVonageService()
    {
        IsReconnecting = IsReconnectingSubject.AsObservable();
        PublisherUpdated = PublisherUpdateSubject.AsObservable();
        SubscriberUpdated = SubscriberUpdateSubject.AsObservable();
        Subscribers = new ReadOnlyCollection<TSubscriber>(SubscribersInternal);
    }

    protected string ApiKey { get; private set; } = string.Empty;

    protected string SessionId { get; private set; } = string.Empty;

    protected string UserToken { get; private set; } = string.Empty;

    public IObservable<Unit> PublisherUpdated { get; }

    public IObservable<Unit> SubscriberUpdated { get; }

    /// <summary>
    /// Stores the values without checking them; blank values are caught only when
    /// TryStartSessionAsync runs.
    /// </summary>
    public void Initialize(string apiKey, string sessionId, string userToken)
    {
        ApiKey = apiKey;
        SessionId = sessionId;
        UserToken = userToken;
    }

    public void SetPermissions(bool hasCameraPermission, bool hasAudioPermission)
    {
        HasCameraPermission = hasCameraPermission;
        HasAudioPermission = hasAudioPermission;
    }

    public abstract bool IsVideoPublishingEnabled { get; set; }
    public abstract bool IsAudioPublishingEnabled { get; set; }
    public abstract bool IsVideoSubscriptionEnabled { get; set; }
    public abstract bool IsAudioSubscriptionEnabled { get; set; }
    public bool IsSessionStarted { get; set; }
    public bool IsPublishingStarted { get; set; }
    public ReadOnlyCollection<TSubscriber> Subscribers { get; }
    public IObservable<bool> IsReconnecting { get; }
    protected TSession? Session { get; set; }
    protected bool HasCameraPermission { get; private set; }
    protected bool HasAudioPermission { get; private set; }

    public TPublisher? PublisherKit { get; protected set; }

    public async Task<bool> TryStartSessionAsync()
    {
        // Returns false before waiting on the semaphore, so an empty token, for example, leaves
        // any running session untouched.
        if (string.IsNullOrWhiteSpace(ApiKey) || string.IsNullOrWhiteSpace(SessionId) || string.IsNullOrWhiteSpace(UserToken))
        {
            return false;
        }

        await _sessionSemaphore.WaitAsync();

        try
        {
            // Clears any existing session first, so calling start twice replaces the session
            // instead of adding a second one.
            EndSessionInternal();

            IsSessionStarted = true;
            var result = await StartSession();

            return result;
        }
        finally
        {
            // The semaphore is released even if teardown or StartSession throws past its Catch.
            _sessionSemaphore.Release();
        }
    }

    public async Task EndSession()
    {
        await _sessionSemaphore.WaitAsync();

        try
        {
            EndSessionInternal();
        }
        finally
        {
            _sessionSemaphore.Release();
        }
    }

    protected abstract void DisconnectSession(TSession session);

    protected abstract void ClearSubscriber(TSubscriber subscriber);
    protected abstract void ClearPublisher();

    private Task<bool> StartSession()
    {
        // Return plus ObserveOn moves creation, subscription and connection onto the main thread.
        // Catch logs any exception there and yields false, so the task completes with
        // ConnectSession's result or with false.
        return Observable.Return(Unit.Default)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Select(_ =>
            {
                Session = CreateSession();

                SubscribeToSession();

                return ConnectSession();
            })
            .Catch<bool, Exception>(ex =>
            {
                Logger?.Error(ex, "Failed to start Vonage session", nameof(StartSession));
                return Observable.Return(false);
            })
            .ToTask();
    }

    private void EndSessionInternal()
    {
        try
        {
            if (Session is not null)
            {
                // Each subscriber is released through the derived hook before the list is emptied.
                // Both update subjects then fire so observers see the emptied state.
                SubscribersInternal.ForEach(ClearSubscriber);

                SubscribersInternal.Clear();

                ClearPublisher();

                PublisherUpdateSubject.OnNext(Unit.Default);
                SubscriberUpdateSubject.OnNext(Unit.Default);

                // Disposing ends every session event subscription; a new container is needed for
                // the next session.
                SessionSubscriptions.Dispose();
                SessionSubscriptions = new CompositeDisposable();

                if (Session is null)
                {
                    return;
                }

                // using disposes the session even if DisconnectSession throws.
                using (Session)
                {
                    DisconnectSession(Session);
                }

                Session = null;
            }
        }
        finally
        {
            // Reset in finally, so both flags read false even when a hook above throws or no
            // session existed.
            IsSessionStarted = false;
            IsPublishingStarted = false;
        }
    }

    protected abstract TSession? CreateSession();

    protected abstract void SubscribeToSession();

    protected abstract bool ConnectSession();
}
