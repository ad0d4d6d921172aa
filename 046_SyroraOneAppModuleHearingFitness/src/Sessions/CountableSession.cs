/*
 * Abstract record that adds wear time, charge time and a total read-time error bound to the base
 * session fields. Derived records pass their values through the explicit constructor, which sets
 * the three new properties and hands the rest to the base. Deconstruct returns all six values in
 * constructor order, so derived records can be taken apart positionally.
 */
using System;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

public abstract record CountableSession : SessionBase
{
    protected CountableSession(long SessionId,
        TimeSpan WearTime,
        TimeSpan ChargeTime,
        DateTimeOffset? SessionEnd,
        TimeSpan MaximumTotalReadTimeError, TimeSpan MaximumSessionEndReadTimeError) : base(
        SessionId: SessionId,
        MaximumSessionEndReadTimeError: MaximumSessionEndReadTimeError,
        SessionEnd: SessionEnd)
    {
        this.WearTime = WearTime;
        this.ChargeTime = ChargeTime;
        // Only the total bound is stored here; the session-end bound is kept by the base record.
        this.MaximumTotalReadTimeError = MaximumTotalReadTimeError;
    }

    public TimeSpan WearTime { get; init; }

    public TimeSpan ChargeTime { get; init; }

    public TimeSpan MaximumTotalReadTimeError { get; init; }

    public void Deconstruct(out long SessionId,
        out TimeSpan WearTime,
        out TimeSpan ChargeTime,
        out DateTimeOffset? SessionEnd,
        out TimeSpan MaximumTotalReadTimeError, out TimeSpan MaximumSessionEndReadTimeError)
    {
        SessionId = this.SessionId;
        WearTime = this.WearTime;
        ChargeTime = this.ChargeTime;
        SessionEnd = this.SessionEnd;
        MaximumTotalReadTimeError = this.MaximumTotalReadTimeError;
        MaximumSessionEndReadTimeError = this.MaximumSessionEndReadTimeError;
    }
}
