/*
 * Exposes acoustics operations keyed by a session id string, resolving each id through session
 * storage and passing the session data to the AcousticsManager implementation. Queries read the
 * session with GetSessionForRead and return null, an empty array or false when the id is empty or
 * unknown. Commands open a write transaction, let the implementation change its Session, then call
 * Commit before the using block disposes it. Methods that take a HipcConfiguration skip session
 * lookup and forward straight to the implementation. Each lookup failure is logged under the name
 * of the public method that asked.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

/// <summary>
/// Service wrapper for dependency injection and service mapping.
/// </summary>
[Export("Implementation", typeof(IAcousticsManager), IsSingleton = true)]
public sealed class AcousticsManagerWrapper : IAcousticsManager, IAcousticsManagerBase<string>, Galmeria.Phoenix.BusinessLogic.IRemappableService, Galmeria.Phoenix.ApplicationService.LoggingService.ILoggable
{
    private readonly AcousticsManager implementation;

    private readonly ISessionStorage sessionStorage;

    /// <summary>
    /// Optional and lazy: it is null when no logging service is supplied, and the logger is created
    /// only when Logging is first read.
    /// </summary>
    private readonly Lazy<ILogging<AcousticsManagerWrapper>>? logging;

    public ILogging? Logging => this.logging?.Value;

    /// <summary>
    /// Initializes a new instance of the <see cref="AcousticsManagerWrapper"/> class.
    /// </summary>
    /// <param name="implementation">The implementation instance to use.</param>
    /// <param name="sessionStorage">The session storage accessor.</param>
    /// <param name="logging">The logging service.</param>
    [ImportingConstructor]
    public AcousticsManagerWrapper(AcousticsManager implementation, ISessionStorage sessionStorage, [Instance(IsOptional = true)] Lazy<ILogging<AcousticsManagerWrapper>>? logging = null)
    {
        this.implementation = implementation;
        this.sessionStorage = sessionStorage;
        this.logging = logging;
    }

    /// <inheritdoc />
    public Sideable<AcousticsSetup>? GetAcousticsSetup(string session)
    {
        if (this.TryGetSessionDataForQuery(session, out var sessionData))
        {
            // The null-forgiving operator relies on TryGetSessionDataForQuery returning true only
            // after it has found a non-null session.
            return this.implementation.GetAcousticsSetup(sessionData!);
        }

        return null;
    }

    /// <inheritdoc />
    public AcousticsSetup? GetAcousticsSetup(string session, StrictSide side)
    {
        if (this.TryGetSessionDataForQuery(session, out var sessionData))
        {
            return this.implementation.GetAcousticsSetup(sessionData!, side);
        }

        return null;
    }

    /// <inheritdoc />
    public AcousticOption[] GetTaggedAcousticOptions(string session, StrictSide side, AcousticOptionTag tag)
    {
        if (this.TryGetSessionDataForQuery(session, out var sessionData))
        {
            return this.implementation.GetTaggedAcousticOptions(sessionData!, side, tag);
        }

        // On a failed lookup the result is an empty array, not null.
        return [];
    }

    /// <inheritdoc />
    public bool AreAcousticsVerified(string session)
    {
        // The && short-circuits, so the implementation is not called when the lookup fails and the
        // answer is then false.
        return this.TryGetSessionDataForQuery(session, out var sessionData) && this.implementation.AreAcousticsVerified(sessionData!);
    }

    /// <inheritdoc />
    public AcousticOption[] GetPossibleAcoustics(HipcConfiguration instrumentKey)
    {
        // No session is involved here, so an empty or unknown session id cannot affect these
        // instrument-key methods.
        return this.implementation.GetPossibleAcoustics(instrumentKey);
    }

    /// <inheritdoc />
    public AcousticOption[] GetSelectedAcoustics(HipcConfiguration instrumentKey)
    {
        return this.implementation.GetSelectedAcoustics(instrumentKey);
    }

    /// <inheritdoc />
    public HipcConfiguration GetUpdatedInstrumentKey(HipcConfiguration instrumentKey, params AcousticOption[] acousticOptions)
    {
        return this.implementation.GetUpdatedInstrumentKey(instrumentKey, acousticOptions);
    }

    /// <inheritdoc />
    public void SetAcousticOption(string session, StrictSide side, AcousticOption newOption)
    {
        // A failed lookup makes the command a no-op for the caller, and only the log records it.
        if (this.TryGetSessionDataForCommand(session, out var sessionDataTransaction))
        {
            using (sessionDataTransaction)
            {
                this.implementation.SetAcousticOption(sessionDataTransaction!.Session, side, newOption);
                // Commit is reached only if the implementation call returns normally; if that call
                // throws, the transaction is disposed without Commit having been called.
                sessionDataTransaction!.Commit();
            }
        }
    }

    /// <inheritdoc />
    public void SetAcousticOptions(string session, Sideable<AcousticsConfiguration> newAcoustics)
    {
        if (this.TryGetSessionDataForCommand(session, out var sessionDataTransaction))
        {
            using (sessionDataTransaction)
            {
                this.implementation.SetAcousticOptions(sessionDataTransaction!.Session, newAcoustics);
                sessionDataTransaction!.Commit();
            }
        }
    }

    /// <inheritdoc />
    public void SetAcousticsVerified(string session, bool verified)
    {
        if (this.TryGetSessionDataForCommand(session, out var sessionDataTransaction))
        {
            using (sessionDataTransaction)
            {
                this.implementation.SetAcousticsVerified(sessionDataTransaction!.Session, verified);
                sessionDataTransaction!.Commit();
            }
        }
    }

    /// <summary>
    /// CallerMemberName fills in the calling method's name, so a failed read from GetAcousticsSetup
    /// with id abc logs "GetAcousticsSetup: SessionData with 'abc' cannot be found."
    /// </summary>
    private bool TryGetSessionDataForQuery(
        string? fittingSessionId,
        out SessionData? sessionData,
        [CallerMemberName] string? callerMemberName = null)
    {
        // Null and empty ids are rejected before storage is consulted. The out value is set to
        // null because it must be assigned on every path.
        if (string.IsNullOrEmpty(fittingSessionId))
        {
            sessionData = null;
            this.Log().Error(callerMemberName + ": fittingSessionId cannot be null or empty.");
            return false;
        }

        sessionData = this.sessionStorage.GetSessionForRead(fittingSessionId);
        if (sessionData == null)
        {
            this.Log().Error(callerMemberName + ": SessionData with '" + fittingSessionId + "' cannot be found.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same id check as the query path, but it yields a write transaction that the caller must
    /// dispose and work through via its Session property.
    /// </summary>
    private bool TryGetSessionDataForCommand(
        string? fittingSessionId,
        out ISessionDataTransaction? sessionDataTransaction,
        [CallerMemberName] string? callerMemberName = null)
    {
        if (string.IsNullOrEmpty(fittingSessionId))
        {
            sessionDataTransaction = null;
            this.Log().Error(callerMemberName + ": fittingSessionId cannot be null or empty.");
            return false;
        }

        // The result follows the storage's own Try call, and callers then dereference the
        // transaction with the null-forgiving operator.
        if (!this.sessionStorage.TryGetSessionForWrite(fittingSessionId, out sessionDataTransaction))
        {
            this.Log().Error(callerMemberName + ": SessionData transaction '" + fittingSessionId + "' cannot be obtained.");
            return false;
        }

        return true;
    }
}
