/*
 * Countable session built when a counter's id is not exactly one above the previous one, or the
 * counter was interrupted by a fitting session; SessionsGap holds the id difference.
 */
using System;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

public sealed record NotStructuredSession(
    long SessionId,
    TimeSpan WearTime,
    TimeSpan ChargeTime,
    DateTimeOffset? SessionEnd,
    TimeSpan MaximumTotalReadTimeError,
    TimeSpan MaximumSessionEndReadTimeError,
    long SessionsGap) : CountableSession(
    SessionId,
    WearTime: WearTime,
    ChargeTime: ChargeTime,
    MaximumTotalReadTimeError: MaximumTotalReadTimeError,
    SessionEnd: SessionEnd,
    MaximumSessionEndReadTimeError: MaximumSessionEndReadTimeError);
