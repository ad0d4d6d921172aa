/*
 * Countable session for a counter whose id directly follows the previous one and was not
 * interrupted by a fitting session; its one read-time error serves as both bounds.
 */
using System;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

public sealed record SingularSession(
    long SessionId,
    TimeSpan WearTime,
    TimeSpan ChargeTime,
    DateTimeOffset? SessionEnd,
    TimeSpan MaximumTotalReadTimeError) : CountableSession(
    SessionId,
    WearTime: WearTime,
    ChargeTime: ChargeTime,
    MaximumTotalReadTimeError: MaximumTotalReadTimeError,
    SessionEnd: SessionEnd,
    MaximumSessionEndReadTimeError: MaximumTotalReadTimeError);
